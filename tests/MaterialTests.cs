/*
 * Runs the import station's material commands from start to end. Each test executes a command by
 * name through Run and answers each modal window it raises with a scripted action: the file
 * dialog, the folder and template picker, or a message box. Afterwards the test checks the
 * server's materials and the ids shown in the ImportMats and AppliedImportMats list parts. Run and
 * Answer share static state. run numbers the runs so that handlers left over from earlier runs
 * ignore new forms, left counts the dialogs still expected, and error keeps the first failure. A
 * five-second timer closes any modal window that no action answered, so the test fails instead of
 * hanging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FolderPart;
using Mam;
using Mam.Entity;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Xunit;

namespace MamClient2.ImportStation.Tests
{
    public class MaterialTests
    {
        /// <summary>
        /// Records the material id of every MaterialChanged event. It is added to a work item's
        /// items so that its subscription is wired, and is delivered on the UI thread.
        /// </summary>
        public class Spy
        {
            public readonly List<int> Ids = new List<int>();
            [EventSubscription("MaterialChanged", ThreadOption.UserInterface)]
            public void On(object sender, MamEventArgs<Material> e) { Ids.Add(e.Data.Id); }
        }

        /// <summary>
        /// Holds only the first failure of a run; later ones are dropped by the ?? in Answer and in
        /// the timer.
        /// </summary>
        static Exception error;
        static int run, left;

        /// <summary>
        /// Walks the control tree depth first, each control followed by its descendants, so that
        /// controls nested in panels of a dialog can be found.
        /// </summary>
        static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

        // Answers the next modal windows in turn, each registered before the previous one acts; stale ones of an earlier run do nothing.
        static void Answer(Action<Form>[] acts, int r)
        {
            // With three acts, the first modal form runs act 0 and also registers the handler for
            // acts 1 and 2, so every dialog has a handler waiting before any act can open it.
            if (acts.Length > 0)
                Station.OnModal(f =>
                {
                    // Run bumps run in its finally block, so a handler from an earlier run returns
                    // here without touching left or the form.
                    if (r != run)
                        return;
                    left--;
                    Answer(acts.Skip(1).ToArray(), r);
                    // A failing act has its form closed so that the modal loop ends and Execute
                    // can return; Run rethrows the kept error afterwards.
                    try { acts[0](f); }
                    catch (Exception e) { error = error ?? e; f.Close(); }
                });
        }

        static void Run(Station s, string command, params Action<Form>[] acts)
        {
            error = null;
            // left starts at the number of acts and drops by one per answered dialog; anything
            // above zero at the end means a dialog never appeared.
            left = acts.Length;
            Answer(acts, ++run);
            // This WinForms timer ticks on the UI thread and keeps ticking inside a dialog's modal
            // loop. After 5000 ms it closes every modal form still open and records the first one
            // as unanswered.
            Timer guard = new Timer { Interval = 5000 };
            guard.Tick += delegate
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    error = error ?? new Exception("unanswered " + f.Text);
                    f.Close();
                }
            };
            guard.Start();
            try { s.Item.Commands[command].Execute(); }
            finally { guard.Dispose(); run++; }
            // Processes messages still queued after the command returns, before the checks below.
            Application.DoEvents();
            // The first error wins; without one, unused acts are reported, e.g. three acts with
            // only two dialogs shown throws "1 dialog(s) not shown".
            if (error != null || left > 0)
                throw error ?? new Exception(left + " dialog(s) not shown");
        }

        // Mono's file dialog: type the folder and press Open, then the names ("a" "b" for several) and Open.
        static Action<Form> Files(Station s, params string[] names) => f =>
        {
            // The exact-type test skips controls derived from ComboBox, and the DropDown style
            // skips read-only lists; Single throws unless exactly one such box remains.
            ComboBox name = All(f).OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            // The first text is the folder. The second is the file names: one name as it is,
            // several quoted and joined by spaces, so a.mpg and b.mpg give "a.mpg" "b.mpg" with
            // the quotes.
            foreach (string text in new[] { s.Dir, names.Length == 1 ? names[0] : string.Join(" ", names.Select(n => "\"" + n + "\"")) })
            {
                name.Text = text;
                f.AcceptButton.PerformClick();
            }
        };

        static readonly Action<Form> Cancel = f => f.CancelButton.PerformClick();

        /// <summary>
        /// first runs before anything is selected. A key of 0 leaves that list as it is. Otherwise
        /// the item with that key is selected, and FindIndex gives -1, clearing the selection, when
        /// no item has the key.
        /// </summary>
        static Action<Form> Pick(int folder, int pattern, Action first = null) => f =>
        {
            first?.Invoke();
            foreach (var p in new[] { Tuple.Create("folderList", folder), Tuple.Create("patternList", pattern) })
                if (p.Item2 > 0)
                {
                    ListBox list = (ListBox)f.Controls[p.Item1];
                    list.SelectedIndex = list.Items.Cast<KeyValuePair<int, string>>().ToList().FindIndex(i => i.Key == p.Item2);
                }
            f.AcceptButton.PerformClick();
        };

        static Action<Form> Box(List<string> seen) => f =>
        {
            // Records "title|text", reading the text from the private field msgbox_text. Where
            // that field doesn't exist, ?. skips GetValue and nothing follows the bar.
            seen.Add(f.Text + "|" + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f));
            f.Close();
        };

        static List<int> Import(Station s, int folder, int pattern, params string[] names)
        {
            List<int> before = s.Server.Materials.Select(m => m.Id).ToList();
            // Names starting with "empty" get empty content and all others get "data", which is
            // how a corrupted material is produced.
            foreach (string n in names)
                s.File(n, n.StartsWith("empty") ? "" : "data");
            Run(s, "ImportFile", Files(s, names), Pick(folder, pattern));
            // Returns only the ids that were not on the server before the run, in the server's
            // order.
            return s.Server.Materials.Select(m => m.Id).Except(before).ToList();
        }

        static Material Mat(Station s, int id) => s.Server.GetMaterial(id);

        [Fact]
        public void ImportFileMakesOnePendingMaterialPerPickedFileInTheChosenFolderAndTemplate()
        {
            using (Station s = new Station())
            {
                s.Item.SmartParts.OfType<FolderPartView>().Single().SelectFolder(2);
                // Folder 0 leaves the picker's folder list alone, and the checks expect folder 2,
                // the folder selected just above.
                Import(s, 0, 2, "a.mpg", "b.mp4", "c.wav");
                List<Material> mats = s.Server.Materials.OrderBy(m => m.Name).ToList();
                Assert.Equal(new[] { "a", "b", "c" }, mats.Select(m => m.Name));
                // Every material must be top level (ParentMatId 0), in folder 2 with template 2,
                // and Available.
                Assert.All(mats, m => Assert.Equal(Tuple.Create(2, 2, 0, MaterialState.Available), Tuple.Create(m.FolderId, m.PatternId, m.ParentMatId, m.State)));
                Assert.Equal(Path.Combine(s.Dir, "b.mp4"), mats[1].File);
                Assert.Equal(mats.Select(m => m.Id), s.Ids(PartNames.ImportMats).OrderBy(i => i));
                Assert.Empty(s.Ids(PartNames.AppliedImportMats));
            }
        }

        [Fact]
        public void ImportFileShowsAFileTheServerRefusesAndImportsTheOthers()
        {
            using (Station s = new Station())
            {
                foreach (string n in new[] { "a.mpg", "b.mpg", "c.mpg" })
                    s.File(n);
                List<string> seen = new List<string>();
                // b.mpg is deleted after the file dialog picked it but before the picker accepts,
                // so the server refuses it and a message box follows, which Box records.
                Run(s, "ImportFile", Files(s, "a.mpg", "b.mpg", "c.mpg"), Pick(1, 1, () => File.Delete(Path.Combine(s.Dir, "b.mpg"))), Box(seen));
                // Only the part before the first carriage return is compared: the title
                // ImportFileError and b's full path.
                Assert.Equal(Resources.ImportFileError + "|" + Path.Combine(s.Dir, "b.mpg"), seen.Single().Split('\r')[0]);
                Assert.Equal(new[] { "a", "c" }, s.Server.Materials.Select(m => m.Name).OrderBy(n => n));
                Assert.Equal(s.Server.Materials.Select(m => m.Id), s.Ids(PartNames.ImportMats));
            }
        }

        [Fact]
        public void CancellingEitherDialogOrLeavingOutTheTemplateCreatesNothing()
        {
            using (Station s = new Station())
            {
                s.File("a.mpg");
                Run(s, "ImportFile", Cancel);
                // Cancelling the picker after a file was chosen must also create nothing.
                Run(s, "ImportFile", Files(s, "a.mpg"), Cancel);
                // Template 0 accepts the picker with no template chosen; no further dialog may
                // appear, or the timer would fail the run.
                Run(s, "ImportFile", Files(s, "a.mpg"), Pick(1, 0));
                Assert.Empty(s.Server.Materials);
                Assert.Empty(s.Ids(PartNames.ImportMats));
            }
        }

        [Fact]
        public void ImportAttachmentsAddsFilesToTheOneSelectedTopLevelMaterialAndIsOnlyEnabledForSuch()
        {
            using (Station s = new Station())
            {
                List<int> ids = Import(s, 2, 1, "a.mpg", "b.mpg");
                // The command is disabled with no selection, still disabled with two materials
                // selected, and enabled only with exactly one top-level material.
                Assert.Equal(CommandStatus.Disabled, s.Status("ImportAttachments"));
                s.Select(ids.ToArray());
                Assert.Equal(CommandStatus.Disabled, s.Status("ImportAttachments"));
                s.Select(ids[0]);
                Assert.Equal(CommandStatus.Enabled, s.Status("ImportAttachments"));
                s.File("x.txt");
                s.File("y.doc");
                Run(s, "ImportAttachments", Files(s, "x.txt", "y.doc"));
                List<Material> atts = s.Server.Materials.Where(m => m.ParentMatId != 0).OrderBy(m => m.Name).ToList();
                Assert.Equal(new[] { "x", "y" }, atts.Select(m => m.Name));
                // Attachments point to the selected material and take its folder 2, although they
                // were imported without a picker.
                Assert.All(atts, m => Assert.Equal(Tuple.Create(ids[0], 2), Tuple.Create(m.ParentMatId, m.FolderId)));
                Assert.Equal(ids.Concat(atts.Select(m => m.Id)).OrderBy(i => i), s.Ids(PartNames.ImportMats).OrderBy(i => i));
                s.Select(atts[0].Id);
                Assert.Equal(CommandStatus.Disabled, s.Status("ImportAttachments"));
            }
        }

        [Fact]
        public void ApplyApprovesTheSelectedMaterialsIntoTheAppliedList()
        {
            using (Station s = new Station())
            {
                List<int> ids = Import(s, 1, 1, "a.mpg", "b.mpg", "c.mpg");
                s.Select(ids[0], ids[2]);
                Run(s, "ApplyImportedFile");
                // Only the selected materials a and c become Approved and move to the applied
                // list; b stays Available and pending.
                Assert.Equal(new[] { MaterialState.Approved, MaterialState.Available, MaterialState.Approved }, ids.Select(i => Mat(s, i).State).ToArray());
                Assert.Equal(new[] { ids[1] }, s.Ids(PartNames.ImportMats));
                Assert.Equal(new[] { ids[0], ids[2] }, s.Ids(PartNames.AppliedImportMats).OrderBy(i => i));
            }
        }

        [Fact]
        public void ApplySkipsAttachmentsAndIsDisabledByACorruptedMaterial()
        {
            using (Station s = new Station())
            {
                List<int> ids = Import(s, 1, 1, "a.mpg", "empty.mpg");
                // The file written empty becomes a Corrupted material.
                Assert.Equal(MaterialState.Corrupted, Mat(s, ids[1]).State);
                s.Select(ids[0]);
                s.File("x.txt");
                Run(s, "ImportAttachments", Files(s, "x.txt"));
                int att = s.Ids(PartNames.ImportMats).Except(ids).Single();
                s.Select(att);
                // An attachment alone disables Apply, and so does any corrupted material in the
                // selection; a top-level material plus an attachment enables it.
                Assert.Equal(CommandStatus.Disabled, s.Status("ApplyImportedFile"));
                s.Select(ids[0], ids[1]);
                Assert.Equal(CommandStatus.Disabled, s.Status("ApplyImportedFile"));
                s.Select(ids[0], att);
                Assert.Equal(CommandStatus.Enabled, s.Status("ApplyImportedFile"));
                Run(s, "ApplyImportedFile");
                Assert.Equal(MaterialState.Approved, Mat(s, ids[0]).State);
                // Apply approves only the top-level material and leaves the attachment Available
                // in the pending list.
                Assert.Equal(MaterialState.Available, Mat(s, att).State);
                Assert.Equal(new[] { ids[1], att }, s.Ids(PartNames.ImportMats));
                Assert.Equal(new[] { ids[0] }, s.Ids(PartNames.AppliedImportMats));
            }
        }

        [Fact]
        public void ApplyShowsTheErrorOfAMaterialBeingUpdatedAndGoesOn()
        {
            using (Station s = new Station())
            {
                List<int> ids = Import(s, 1, 1, "a.mpg", "b.mpg");
                // Holding an update on ids[0] makes Apply fail for it. The box must end with the
                // same message that a second StartUpdateMaterial throws, and ids[1] is still
                // approved.
                s.Server.StartUpdateMaterial(ids[0]);
                s.Select(ids.ToArray());
                List<string> seen = new List<string>();
                Run(s, "ApplyImportedFile", Box(seen));
                Assert.EndsWith("|" + Assert.Throws<InvalidOperationException>(() => s.Server.StartUpdateMaterial(ids[0])).Message, seen.Single());
                Assert.Equal(new[] { MaterialState.Available, MaterialState.Approved }, ids.Select(i => Mat(s, i).State).ToArray());
                Assert.Equal(new[] { ids[0] }, s.Ids(PartNames.ImportMats));
                Assert.Equal(new[] { ids[1] }, s.Ids(PartNames.AppliedImportMats));
            }
        }

        [Fact]
        public void SetTemplateAndMoveChangeTheSelectedMaterialsSkippingThoseAlreadyThere()
        {
            using (Station s = new Station())
            {
                // a and b sit in folder 1 with template 1, and c in folder 2 with template 2, so c
                // already has the target values below.
                List<int> ids = Import(s, 1, 1, "a.mpg", "b.mpg").Concat(Import(s, 2, 2, "c.mpg")).ToList();
                Spy spy = s.Item.Items.AddNew<Spy>();
                s.Select(ids.ToArray());
                Run(s, "SetMaterialPattern", Cancel);
                Run(s, "MoveMaterial", Cancel);
                // Cancelling either picker must change nothing and so raise no MaterialChanged
                // event.
                Assert.Empty(spy.Ids);
                Run(s, "SetMaterialPattern", Pick(0, 2));
                // Only a and b raise events; c already had template 2 and is skipped, though all
                // three end with template 2.
                Assert.Equal(ids.Take(2), spy.Ids);
                Assert.All(ids, i => Assert.Equal(2, Mat(s, i).PatternId));
                spy.Ids.Clear();
                Run(s, "MoveMaterial", Pick(2, 0));
                Assert.Equal(ids.Take(2), spy.Ids);
                Assert.All(ids, i => Assert.Equal(2, Mat(s, i).FolderId));
                // Every row must show the same texts in columns 3 and 4, since all rows now share
                // folder 2 and template 2.
                foreach (ListViewItem row in s.List(PartNames.ImportMats).ListView.Items)
                    Assert.Equal(new[] { "体育", "高清" }, new[] { row.SubItems[3].Text, row.SubItems[4].Text });
            }
        }

        [Fact]
        public void DeleteRemovesTheSelectedMaterialsFromTheServerAndTheList()
        {
            using (Station s = new Station())
            {
                List<int> ids = Import(s, 1, 1, "a.mpg", "b.mpg", "c.mpg");
                s.Select(ids[0], ids[1]);
                Run(s, "DeleteMaterial");
                Assert.Equal(new[] { ids[2] }, s.Server.Materials.Select(m => m.Id));
                Assert.Equal(new[] { ids[2] }, s.Ids(PartNames.ImportMats));
            }
        }

        [Theory]
        [InlineData("TRUE", true)]
        [InlineData("false", false)]
        public void ThePendingListsContextMenuHoldsTheMaterialCommandsAndTheAppliedListsNone(string tapeless, bool shown)
        {
            // "TRUE" in upper case must count as true, which inserts the tapeless entry at index
            // 2, after ImportAttachments; the applied list must have no context menu at all.
            using (Station s = new Station("EnableTapeless=" + tapeless))
            {
                ContextMenuStrip menu = s.List(PartNames.ImportMats).BuildContextMenu();
                List<string> expected = new List<string> { Resources.ImportFile, Resources.ImportAttachments, "-", Resources.MoveMat, Resources.SetMatPattern, "-", Resources.Apply, Resources.Delete };
                if (shown)
                    expected.Insert(2, Resources.ImportTapelessFile);
                Assert.Equal(expected, menu.Items.Cast<ToolStripItem>().Select(i => i is ToolStripSeparator ? "-" : i.Text));
                Assert.Null(s.List(PartNames.AppliedImportMats).BuildContextMenu());
            }
        }
    }
}
