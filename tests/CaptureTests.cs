/*
 * Feeds capture messages to the station's Edius agent and checks which materials the import
 * station creates from them. Open builds a station with folder 1 selected. Feed hands text lines
 * to a new EdiusAgentService through a StringReader. Files reads back the server's material files
 * in id order. The last test checks that the Capture menu and toolbar entries exist only for a
 * station built with "CaptureCard=true", and that its command opens a modal CaptureWindow in a
 * child work item, which is gone once the window closes.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using MamClient2.EdiusAgent;
using MamClient2.Infrastructure.Interface;
using Xunit;

namespace MamClient2.ImportStation.Tests
{
    public class CaptureTests
    {
        /// <summary>
        /// Selecting folder 1 in the single FolderPartView decides where captured files land, which
        /// is why the first test expects FolderId 1.
        /// </summary>
        static Station Open()
        {
            Station s = new Station();
            s.Item.SmartParts.OfType<FolderPart.FolderPartView>().Single().SelectFolder(1);
            return s;
        }

        /// <summary>
        /// A new agent service is added on every call, so one test can send messages in several
        /// batches, as the second test does.
        /// </summary>
        static void Feed(Station s, string lines) => s.Root.Items.AddNew<EdiusAgentService>().Listen(new StringReader(lines));

        static string[] Files(Station s) => s.Server.Materials.OrderBy(m => m.Id).Select(m => m.File).ToArray();

        [Fact]
        public void CapturedFileBecomesAPendingMaterialInTheSelectedFolder()
        {
            using (Station s = Open())
            {
                string a = s.File("a.mxf");
                // One begin/end pair for an existing file must give exactly one material, in
                // folder 1 with pattern 2, also listed in the ImportMats part.
                Feed(s, "BeginCaptureFile " + a + "\nEndCapture\n");
                Mam.Entity.Material m = s.Server.Materials.Single();
                Assert.Equal(new object[] { a, 1, 2 }, new object[] { m.File, m.FolderId, m.PatternId });
                Assert.Equal(new[] { m.Id }, s.Ids(PartNames.ImportMats));
            }
        }

        [Fact]
        public void EachExistingFileIsAnnouncedOnceWhenClosed()
        {
            using (Station s = Open())
            {
                string a = s.File("a.mxf"), b = s.File("b.mxf"), c = s.File("c.mxf");
                Feed(s, $"BeginCaptureFile {a}\nBeginCaptureFile {b}\nEndCapture\n");
                Assert.Equal(new[] { a, b }, Files(s));
                // A file that has only been opened is not announced yet, so the count stays at 2
                // until the close and save lines arrive in a later batch.
                Feed(s, "MXFOpenFile " + c);
                Assert.Equal(2, Files(s).Length);
                Feed(s, "MXFCloseFile\nMXFSaveFile\n");
                // gone.mxf was never created with s.File, so it must not become a material; only c
                // is added.
                Feed(s, $"BeginCaptureFile {s.Dir}/gone.mxf\nEndCapture\n");
                Assert.Equal(new[] { a, b, c }, Files(s));
            }
        }

        [Fact]
        public void CaptureEntryOnlyWithACardRunsTheWindowInAChildWorkItem()
        {
            using (Station s = new Station("CaptureCard=true"))
            {
                Assert.Contains(s.Shell.Menu.Items.OfType<ToolStripMenuItem>().Single(m => m.Text == Resources.Import).DropDownItems.Cast<ToolStripItem>(), i => i.Text == Resources.Capture);
                Assert.Contains(s.Shell.ToolBar.Items.Cast<ToolStripItem>(), i => i.Text == Resources.Capture);
                string name = null;
                int children = 0;
                // The handler runs while the dialog is modal, so it sees the child work item;
                // closing the form lets Execute return.
                Station.OnModal(f => { name = f.Name; children = s.Item.WorkItems.Count(); f.Close(); });
                s.Item.Commands["PopopCaptureWindow"].Execute();
                Assert.Equal(new object[] { "CaptureWindow", 1 }, new object[] { name, children });
                // The child work item exists only while the capture window is shown.
                Assert.Empty(s.Item.WorkItems);
            }
            // Without the setting, no menu or toolbar entry is named Capture.
            using (Station s = new Station())
            {
                Assert.DoesNotContain(s.Shell.Menu.Items.OfType<ToolStripMenuItem>().SelectMany(m => m.DropDownItems.Cast<ToolStripItem>()), i => i.Text == Resources.Capture);
                Assert.DoesNotContain(s.Shell.ToolBar.Items.Cast<ToolStripItem>(), i => i.Text == Resources.Capture);
            }
        }
    }
}
