/*
 * Drives the tapeless package dialog through the station's ImportTapelessFile command, and checks
 * both its main-file search and the materials it imports. Run starts a 50 ms timer before
 * executing the command, so its ticks fire inside each modal window's own message loop and can act
 * on that window. Press, Rows and Open stand in for a button click, a read of the list and a
 * double-click. The tests build real folders on disk, in a private temp folder or in the Station's
 * folder. They then read the results back from the in-memory server, the pending list and the
 * written manifest.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI.Commands;
using Xunit;

namespace MamClient2.ImportStation.Tests
{
    public class PackageTests
    {
        /// <summary>
        /// Reaches non-public instance members: the protected OnDoubleClick and the view's private
        /// upButton field.
        /// </summary>
        const BindingFlags Any = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Searches all nested controls and clicks the first match; a missing name throws an index
        /// error, and a control that is not a button throws a cast error.
        /// </summary>
        static void Press(Control c, string name) => ((Button)c.Controls.Find(name, true)[0]).PerformClick();

        /// <summary>
        /// Sorted, so assertions do not depend on the order in which the view lists its items.
        /// </summary>
        static string[] Rows(ListView l) => l.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(t => t).ToArray();

        static void Open(ListView l, string name)
        {
            // Leaves only the named item selected, since the view acts on the current selection
            // when it is double-clicked.
            foreach (ListViewItem i in l.Items)
                i.Selected = i.Text == name;
            // OnDoubleClick is protected, so it is invoked by reflection to raise DoubleClick as a
            // user's double-click would.
            typeof(Control).GetMethod("OnDoubleClick", Any).Invoke(l, new object[] { EventArgs.Empty });
        }

        // Runs the package command, answering each modal window as it opens; returns the names of the others (closed).
        static List<string> Run(Station s, Action<FilePackageView> pack, Action<Form> pick = null)
        {
            HashSet<Form> seen = new HashSet<Form>();
            List<string> others = new List<string>();
            Exception err = null;
            using (Timer t = new Timer { Interval = 50 })
            {
                t.Tick += delegate
                {
                    // Takes one new visible modal form per tick; seen.Add runs only for visible
                    // modal forms and returns false for ones already handled, so a window that is
                    // still closing is never handled twice.
                    Form f = Application.OpenForms.Cast<Form>().FirstOrDefault(x => x.Visible && x.Modal && seen.Add(x));
                    if (f == null)
                        return;
                    // A window holding a FilePackageView is treated as the package dialog,
                    // whatever its name.
                    FilePackageView v = f.Controls.OfType<FilePackageView>().FirstOrDefault();
                    try
                    {
                        if (v != null)
                            pack(v);
                        else if (f.Name == "FolderPatternDialog" && pick != null)
                            pick(f);
                        else
                        {
                            others.Add(f.Name);
                            f.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are caught here instead of thrown from the tick; the first one
                        // is kept and the window is closed so that its modal loop ends and Execute
                        // returns, and Assert.Null then reports it.
                        err = err ?? e;
                        f.Close();
                    }
                };
                t.Start();
                // Blocks while the dialogs are shown; the timer is disposed only after this call
                // returns.
                s.Item.Commands["ImportTapelessFile"].Execute();
            }
            Assert.Null(err);
            return others;
        }

        [Fact]
        public void FindMainFileTakesTheFirstMxfOfAVideoOrClipFolder()
        {
            // A unique temp root keeps runs apart, and finally removes it even when the assertion
            // fails.
            string root = Path.Combine(Path.GetTempPath(), "pkg-" + Guid.NewGuid().ToString("N"));
            Func<string, string> mk = p => { p = Path.Combine(root, p); Directory.CreateDirectory(Path.GetDirectoryName(p)); File.WriteAllText(p, "x"); return p; };
            // Each case is rendered as found:path, so a failed search shows as False: with nothing
            // after it.
            Func<string, string> find = d => { string m; bool ok = new FilePackageViewPresenter().FindMainFile(new RealFolder(null, Path.Combine(root, d)), out m); return ok + ":" + m; };
            try
            {
                // These cases are found: an MXF directly in VIDEO, a lower-case .mxf in a Clip
                // folder, VIDEO nested under CARD/CONTENTS, and D.MXF two levels below a VIDEO
                // folder that itself holds only E.XML.
                string a = mk("v/VIDEO/A.MXF"), b = mk("c/Clip/B.mxf"), c = mk("d/CARD/CONTENTS/VIDEO/C.MXF"), d = mk("e/VIDEO/SUB/CLIP/D.MXF");
                // Folder n has an MXF at its top and one under OTHER, plus a VIDEO folder holding
                // only XML, so no file there qualifies.
                mk("e/VIDEO/E.XML"); mk("n/N.MXF"); mk("n/OTHER/O.MXF"); mk("n/VIDEO/V.XML");
                Assert.Equal(new[] { "True:" + a, "True:" + b, "True:" + c, "True:" + d, "False:" },
                    new[] { "v", "c", "d", "e", "n" }.Select(find));
            }
            finally { Directory.Delete(root, true); }
        }

        [Fact]
        public void PackageDialogBrowsesFoldersAndCancelImportsNothing()
        {
            using (Station s = new Station())
            {
                s.File("card/CONTENTS/VIDEO/A.MXF");
                s.File("card/note.txt");
                Assert.Empty(Run(s, v =>
                {
                    ListView list = (ListView)v.Controls.Find("fileList", true)[0];
                    // upButton is private, so its Enabled state is read straight from the field.
                    ToolStripButton up = (ToolStripButton)typeof(FilePackageView).GetField("upButton", Any).GetValue(v);
                    v.Add(new RealFolder(null, Path.Combine(s.Dir, "card")));
                    // At the top level the list shows the added folder itself, and up is off.
                    Assert.Equal(new[] { "card" }, Rows(list));
                    Assert.False(up.Enabled);
                    Open(list, "card");
                    Assert.Equal(new[] { "CONTENTS", "note.txt" }, Rows(list));
                    Assert.True(up.Enabled);
                    Open(list, "CONTENTS");
                    Open(list, "VIDEO");
                    // Opening a file leaves the list on its folder; the third column holds the
                    // file's type.
                    Open(list, "A.MXF");
                    Assert.Equal(new[] { "A.MXF", "MXF File" }, new[] { list.Items[0].Text, list.Items[0].SubItems[2].Text });
                    // Up from VIDEO's content shows CONTENTS's content. Two more ups pass through
                    // card's content and return to the top level.
                    up.PerformClick();
                    Assert.Equal(new[] { "VIDEO" }, Rows(list));
                    up.PerformClick();
                    up.PerformClick();
                    Assert.Equal(new[] { "card" }, Rows(list));
                    // The ToUpFolder command follows the button and is Disabled at the top level.
                    Assert.Equal(CommandStatus.Disabled, s.Status("ToUpFolder"));
                    Open(list, "card");
                    // Clearing while inside card empties the list and switches up off again.
                    s.Item.Commands["ClearItems"].Execute();
                    Assert.Empty(list.Items);
                    Assert.False(up.Enabled);
                    Press(v, "cancelButton");
                }));
                // Cancel leaves the server with no materials.
                Assert.Empty(s.Server.Materials);
            }
        }

        [Fact]
        public void OkImportsTheMainFileWithTheOthersAndAManifestAsAttachments()
        {
            using (Station s = new Station())
            {
                string mxf = s.File("card/CONTENTS/VIDEO/A.MXF"), xml = s.File("card/CONTENTS/CLIP/A.XML"), txt = s.File("card/readme.txt"), note = s.File("note.txt");
                string card = Path.Combine(s.Dir, "card");
                // Chooses the second folder and the first pattern; the asserts below find these as
                // FolderId 2 and PatternId 1.
                Action<Form> pick = f =>
                {
                    ((ListBox)f.Controls["folderList"]).SelectedIndex = 1;
                    ((ListBox)f.Controls["patternList"]).SelectedIndex = 0;
                    Press(f, "okButton");
                };
                // The folder and a loose file are added together; the single other window shown
                // after the import is the one counted in boxes.
                List<string> boxes = Run(s, v => { v.Add(new RealFolder(null, card)); v.Add(new RealFile(null, note)); Press(v, "okButton"); }, pick);
                Assert.Single(boxes);
                // The main material is created first, so it has the lowest Id and comes first
                // here.
                List<Mam.Entity.Material> mats = s.Server.Materials.OrderBy(m => m.Id).ToList();
                Mam.Entity.Material main = mats[0];
                Assert.Equal(new object[] { mxf, 2, 1, 0 }, new object[] { main.File, main.FolderId, main.PatternId, main.ParentMatId });
                // Every other material is attached to the main one and placed in the same folder.
                Assert.All(mats.Skip(1), m => Assert.Equal(new[] { main.Id, 2 }, new[] { m.ParentMatId, m.FolderId }));
                string man = mats.Single(m => m.File.EndsWith("DIRFILE.MAM")).File;
                // The attachments are the XML, both text files and the manifest; the MXF is not
                // attached to itself.
                Assert.Equal(new[] { xml, txt, note, man }.OrderBy(p => p), mats.Skip(1).Select(m => m.File).OrderBy(p => p));
                Assert.Contains(main.Id, s.Ids(PartNames.ImportMats));
                XElement x = XElement.Load(man);
                Assert.Equal(mxf, (string)x.Element("MainFile"));
                // FileNumber gives the count of the File0, File1 and following entries, which list
                // all four files, the main one included, but not the manifest.
                List<string> files = Enumerable.Range(0, (int)x.Element("FileNumber")).Select(k => (string)x.Element("File" + k)).ToList();
                Assert.Equal(new[] { mxf, xml, txt, note }.OrderBy(p => p), files.OrderBy(p => p));
                // Each DirK is the top item the file was added through: card for files inside it,
                // and the station folder for the loose note.
                Assert.Equal(files.Select(p => p == note ? s.Dir : card), files.Select((p, k) => (string)x.Element("Dir" + k)));

                // CLIP holds only XML, so with no main file the dialog ends with no folder dialog,
                // no other window and no new material.
                Assert.Empty(Run(s, v => { v.Add(new RealFolder(null, Path.GetDirectoryName(xml))); Press(v, "okButton"); }));
                Assert.Equal(mats.Count, s.Server.Materials.Count());

                // A main file that fails leaves nothing to attach to: its error alone is shown.
                Assert.Single(Run(s, v => { v.Add(new RealFolder(null, card)); Press(v, "okButton"); }, f => { File.Delete(mxf); pick(f); }));
                Assert.Equal(mats.Count, s.Server.Materials.Count());
            }
        }
    }
}
