// Stand-in for the host's other parts shown by the station: material lists, filters, folders, detail panels and capture.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mam;
using Mam.Entity;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace SearchFilterLib
{
    /// <summary>include: only the given states pass; otherwise all but them.</summary>
    public class MaterialStateFilter
    {
        private readonly MaterialState[] _states;
        private readonly bool _include;

        public MaterialStateFilter(MaterialState[] states, bool include)
        {
            _states = states;
            _include = include;
        }

        public bool Accept(Material mat)
        {
            return _states.Contains(mat.State) == _include;
        }
    }

    public class FixedMatStateAlter : MaterialStateFilter
    {
        public FixedMatStateAlter(MaterialState[] states, bool include) : base(states, include)
        {
        }
    }
}

namespace MaterialListPart
{
    [SmartPart]
    public class MatListView : UserControl, ITagHolder
    {
        private ContextMenuStrip _menu;
        private bool _quiet;
        private Mam.Server.MemoryServer _server;

        public MatListView()
        {
            ListView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, MultiSelect = true, HideSelection = false };
            foreach (string column in new[] { "id", "名称", "状态", "文件夹", "模板", "父素材" })
                ListView.Columns.Add(column, 100);
            ListView.SelectedIndexChanged += delegate { if (!_quiet) FireSelectionChanged(); };
            ListView.MouseUp += OnListMouseUp;
            Controls.Add(ListView);
        }

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        [ServiceDependency]
        public IClientEntrance ClientEntrance
        {
            set { _server = value?.ServerHandle.Server; }
        }

        public ListView ListView { get; }

        public string StringTag { get; set; }

        public SearchFilterLib.FixedMatStateAlter SearchAlter { get; set; }

        public SearchFilterLib.MaterialStateFilter MatFilter { get; set; }

        public List<Material> SelectedMaterials
        {
            get { return ListView.SelectedItems.Cast<ListViewItem>().Select(i => (Material)i.Tag).ToList(); }
        }

        [EventPublication("MaterialListSelectionChanged", PublicationScope.WorkItem)]
        public event EventHandler SelectionChanged;

        [EventPublication("RequireMaterialListContextMenuCommands", PublicationScope.WorkItem)]
        public event EventHandler<MatListCommandEventArgs> RequireContextMenuCommands;

        [EventSubscription("MaterialChanged", ThreadOption.UserInterface)]
        public void OnMaterialChanged(object sender, MamEventArgs<Material> e)
        {
            Material mat = e.Data;
            ListViewItem item = ListView.Items[mat.Id.ToString()];
            bool selected = item != null && item.Selected;
            _quiet = true;
            if (MatFilter == null || MatFilter.Accept(mat))
            {
                string[] cells = Cells(mat);
                if (item == null)
                    item = ListView.Items.Add(new ListViewItem(cells) { Name = mat.Id.ToString() });
                else
                    for (int i = 0; i < cells.Length; i++)
                        item.SubItems[i].Text = cells[i];
                item.Tag = mat;
            }
            else if (item != null)
            {
                item.Remove();
            }
            _quiet = false;
            if (selected)
                FireSelectionChanged();
        }

        [EventSubscription("MaterialRemoved", ThreadOption.UserInterface)]
        public void OnMaterialRemoved(object sender, MamEventArgs<int> e)
        {
            ListViewItem item = ListView.Items[e.Data.ToString()];
            if (item == null)
                return;
            bool selected = item.Selected;
            _quiet = true;
            item.Remove();
            _quiet = false;
            if (selected)
                FireSelectionChanged();
        }

        /// <summary>Asks for the context menu commands; null when none came back.</summary>
        public ContextMenuStrip BuildContextMenu()
        {
            MatListCommandEventArgs args = new MatListCommandEventArgs();
            RequireContextMenuCommands?.Invoke(this, args);
            if (args.Commands.Count == 0)
                return null;
            _menu?.Dispose();
            _menu = new ContextMenuStrip();
            foreach (KeyValuePair<string, string> command in args.Commands)
            {
                if (command.Value == null)
                {
                    _menu.Items.Add(new ToolStripSeparator());
                    continue;
                }
                ToolStripMenuItem item = new ToolStripMenuItem(command.Value);
                WorkItem.Commands[command.Key].AddInvoker(item, "Click");
                _menu.Items.Add(item);
            }
            return _menu;
        }

        private void OnListMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right)
                return;
            ContextMenuStrip menu = BuildContextMenu();
            if (menu != null)
                menu.Show(ListView, e.Location);
        }

        private void FireSelectionChanged()
        {
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        private string[] Cells(Material mat)
        {
            string folder = _server?.Folders.FirstOrDefault(f => f.Id == mat.FolderId)?.Name ?? mat.FolderId.ToString();
            string pattern;
            if (_server == null || !_server.Patterns.TryGetValue(mat.PatternId, out pattern))
                pattern = mat.PatternId.ToString();
            return new[] { mat.Id.ToString(), mat.Name, mat.State.ToString(), folder, pattern, mat.ParentMatId > 0 ? mat.ParentMatId.ToString() : "" };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _menu?.Dispose();
            base.Dispose(disposing);
        }
    }
}

namespace FolderPart
{
    [SmartPart]
    public class FolderPartView : UserControl
    {
        private readonly ListBox _list = new ListBox { Dock = DockStyle.Fill, DisplayMember = "Name" };

        public FolderPartView()
        {
            _list.SelectedIndexChanged += delegate { FireFolderSelected(); };
            Controls.Add(_list);
        }

        [ServiceDependency]
        public IClientEntrance ClientEntrance
        {
            set
            {
                _list.Items.Clear();
                if (value != null)
                    _list.Items.AddRange(value.ServerHandle.Server.Folders.ToArray());
            }
        }

        [EventPublication("FolderSelected", PublicationScope.WorkItem)]
        public event EventHandler<MamEventArgs<MamFolder>> FolderSelected;

        /// <summary>Selects the folder with this id, which publishes FolderSelected.</summary>
        public void SelectFolder(int id)
        {
            int index = _list.Items.Cast<MamFolder>().ToList().FindIndex(f => f.Id == id);
            if (index >= 0 && index == _list.SelectedIndex)
                FireFolderSelected();
            else if (index >= 0)
                _list.SelectedIndex = index;
        }

        private void FireFolderSelected()
        {
            MamFolder folder = _list.SelectedItem as MamFolder;
            if (folder != null)
                FolderSelected?.Invoke(this, new MamEventArgs<MamFolder>(folder));
        }
    }
}

namespace MaterialDetailPart
{
    /// <summary>A plain panel that only names the part it stands in for.</summary>
    public class PlainPart : UserControl
    {
        protected PlainPart(string name)
        {
            Controls.Add(new Label { Text = name, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
        }
    }

    [SmartPart]
    public class MaterialView : PlainPart
    {
        public MaterialView() : base("素材信息")
        {
        }
    }
}

namespace MaterialOperationHistoryPart
{
    [SmartPart]
    public class MatOpHistoryView : MaterialDetailPart.PlainPart
    {
        public MatOpHistoryView() : base("操作历史")
        {
        }
    }
}

namespace PlayerPart
{
    [SmartPart]
    public class PlayerView : MaterialDetailPart.PlainPart
    {
        public PlayerView() : base("播放器")
        {
        }
    }
}

namespace PegasusCapturePart
{
    public class PegasusCaptrueController : WorkItemController
    {
        /// <summary>Shows the capture window modally and returns when it closes.</summary>
        public override void Run()
        {
            using (Form form = new Form { Name = "CaptureWindow", Text = "采集", StartPosition = FormStartPosition.CenterScreen, ClientSize = new Size(360, 160) })
            {
                Button close = new Button { Text = "关闭", Dock = DockStyle.Bottom };
                close.Click += delegate { form.Close(); };
                form.Controls.Add(new Label { Text = "此窗口代替采集卡的采集界面。", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                form.Controls.Add(close);
                form.ShowDialog();
            }
        }
    }
}
