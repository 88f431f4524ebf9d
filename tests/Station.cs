/*
 * Builds a complete import station for one test. Its settings carry the ImportStation right, test
 * folders and templates, and a state folder inside its own temp directory, and it then creates the
 * root work item, loads the module and shows the shell. Helpers read the child work item, the
 * in-memory server, command states and the two material lists, write files under Dir and select
 * pending rows. Dispose terminates the work items, disposes the shell and deletes Dir.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Mam.Server;
using MamClient2.Example;
using MamClient2.Infrastructure.Interface;
using MamClient2.Shell;
using MaterialListPart;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MamClient2.ImportStation.Tests
{
    /// <summary>
    /// The import station opened as the example opens it, in a shown shell window, with its files
    /// and saved state in a folder of its own.
    /// </summary>
    internal sealed class Station : IDisposable
    {
        public readonly ShellForm Shell = new ShellForm();
        public readonly WorkItem Root;
        /// <summary>
        /// Unique per station; the default StateFolder lies inside it, so saved state is removed
        /// along with it on Dispose.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "station-" + Guid.NewGuid().ToString("N"));

        public Station(params string[] settings)
        {
            Directory.CreateDirectory(Dir);
            NameValueCollection s = new NameValueCollection
            {
                { "Rights", "ImportStation" }, { "CreateMaterialFolders", "1,2" },
                { "Folders", "1:新闻;2:体育;3:归档" }, { "Templates", "1:标准;2:高清" },
                { "EnableTapeless", "true" }, { "EdiusImportPatternId", "2" }, { "StateFolder", Path.Combine(Dir, "state") },
            };
            // Each extra setting is written as key=value and replaces or adds to the defaults; for
            // example, Rights=CreateMaterial takes away the ImportStation right.
            foreach (string kv in settings)
                s[kv.Split('=')[0]] = kv.Split('=')[1];
            Root = Program.CreateRootWorkItem(Shell, s);
            Root.Items.AddNew<Module>().Load();
            Shell.Show();
            // Lets the newly shown shell process its pending messages before a test inspects it.
            Application.DoEvents();
        }

        /// <summary>
        /// Null when the module created no work item, as happens without the ImportStation right.
        /// </summary>
        public WorkItem Item => Root.WorkItems.FirstOrDefault();

        public MemoryServer Server => Root.Services.Get<IClientEntrance>().ServerHandle.Server;

        /// <summary>
        /// Single throws unless exactly one list carries the tag.
        /// </summary>
        public MatListView List(string tag) => Item.SmartParts.OfType<MatListView>().Single(v => v.StringTag == tag);

        public CommandStatus Status(string command) => Item.Commands[command].Status;

        public string File(string name, string content = "data")
        {
            string path = Path.Combine(Dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, content);
            return path;
        }

        /// <summary>Selects the pending list's rows of these materials, as a user would.</summary>
        public void Select(params int[] ids)
        {
            // Rows whose id is not given are deselected, so the selection becomes exactly ids;
            // DoEvents then lets the selection handlers run.
            foreach (ListViewItem item in List(PartNames.ImportMats).ListView.Items)
                item.Selected = ids.Contains(((Mam.Entity.Material)item.Tag).Id);
            Application.DoEvents();
        }

        public List<int> Ids(string tag) => List(tag).ListView.Items.Cast<ListViewItem>().Select(i => ((Mam.Entity.Material)i.Tag).Id).ToList();

        /// <summary>Runs <paramref name="act"/> on the next modal window that opens, from inside its loop.</summary>
        public static void OnModal(Action<Form> act)
        {
            // Forms already open before the call are ignored, so only a newly opened modal window
            // triggers act.
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += delegate
            {
                Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => !before.Contains(f) && f.Visible && f.Modal);
                if (form == null)
                    return;
                // Disposed before act, so act runs only once even if it opens another modal loop
                // in which the timer could still tick.
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        public void Dispose()
        {
            // Child work items are terminated before the shell that hosts their views is disposed.
            foreach (WorkItem wi in Root.WorkItems)
                wi.Terminate();
            Shell.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
