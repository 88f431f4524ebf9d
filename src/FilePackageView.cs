/*
 * Lets the user gather local files and folders into a package, browse into the folders, and on OK
 * take a main file that the presenter finds in a root folder. Only the root entries are kept here.
 * Display lists either those entries or one folder's contents, and each row's Tag holds an
 * IFileRow that the handlers cast back. Object building must set Presenter and WorkItem after the
 * constructor has made the controls. OnLoad then hands control to the presenter, and OK or Cancel
 * later calls OnCloseView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace MamClient2.ImportStation
{
    /// <summary>
    /// Package dialog of the tapeless import: the user gathers files and folders in the root list,
    /// browses into folders, and OK picks the package's main file.
    /// </summary>
    [SmartPart]
    public class FilePackageView : DevExpress.XtraEditors.XtraUserControl, IFilePackageView
    {
        private FilePackageViewPresenter _presenter;
        /// <summary>
        /// Holds only the entries the user added; folder contents are read from IFolder each time
        /// Display browses into one and are never stored.
        /// </summary>
        private List<IBasicFile> _rootList = new List<IBasicFile>();

        private ListView fileList;
        private ToolStrip toolStrip;
        private ToolStripButton addFilesButton;
        private ToolStripButton addFolderButton;
        private ToolStripButton removeButton;
        private ToolStripButton upButton;
        private ToolStripButton clearButton;
        private Button okButton;
        private Button cancelButton;

        public FilePackageView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Assigning the presenter also hands it this view.
        /// </summary>
        [CreateNew]
        public FilePackageViewPresenter Presenter
        {
            set
            {
                this._presenter = value;
                this._presenter.View = this;
            }
        }

        /// <summary>
        /// The Up and Clear buttons run the work item's commands and follow their status.
        /// </summary>
        [ServiceDependency]
        public WorkItem WorkItem
        {
            // Injection runs after the constructor, so upButton and clearButton already exist;
            // InitializeComponent gives these two buttons no Click handler, so the commands are
            // their only action.
            set
            {
                value.Commands[Constants.CommandNames.ToUpFolder].AddInvoker(upButton, "Click");
                value.Commands[Constants.CommandNames.ClearItems].AddInvoker(clearButton, "Click");
            }
        }

        public DialogResult DialogResult { get; private set; }

        public string MainFile { get; private set; }

        /// <summary>
        /// Returns the live list rather than a copy, so a caller's edits show only after the next
        /// Display.
        /// </summary>
        public List<IBasicFile> RootList => _rootList;

        protected override void OnLoad(EventArgs e)
        {
            // The presenter is readied before ToRoot, and base.OnLoad runs last, so Load event
            // subscribers see the view after the presenter has set it up.
            _presenter.OnViewReady();
            _presenter.ToRoot();
            base.OnLoad(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _presenter != null)
            {
                _presenter.Dispose();
            }
            base.Dispose(disposing);
        }

        #region IFilePackageView Members

        public void Clear()
        {
            _rootList.Clear();
            Display(null);
        }

        /// <summary>
        /// Null shows the root list; a folder shows its subfolders, then its files.
        /// </summary>
        public void Display(IFolder folder)
        {
            List<IBasicFile> items = new List<IBasicFile>();
            if (folder == null)
            {
                items.AddRange(_rootList);
            }
            else
            {
                items.AddRange(folder.GetSubFolders());
                items.AddRange(folder.GetSubFiles());
            }

            fileList.BeginUpdate();
            fileList.Items.Clear();
            foreach (IBasicFile file in items)
            {
                // Anything that is not an IFolder must be an IFile, or the cast throws.
                IFileRow row = file is IFolder ? (IFileRow)new FolderRowBindWrapper((IFolder)file) : new FileRowBindWrapper((IFile)file);
                // The four values fill the four columns built in InitializeComponent; folders
                // leave the size blank, and a 1234567-byte file shows as 1,234,567 under an en-US
                // culture.
                ListViewItem item = new ListViewItem(new string[] { row.Name, file is IFolder ? "" : row.Size.ToString("N0"), row.Type, row.Location });
                // The row kept in Tag is how the double-click, drawing and remove handlers get
                // back to the file.
                item.Tag = row;
                fileList.Items.Add(item);
            }
            fileList.EndUpdate();
        }

        public void Add(IBasicFile file)
        {
            _rootList.Add(file);
            _presenter.ToRoot();
        }

        public void Remove(IBasicFile file)
        {
            _rootList.Remove(file);
            _presenter.ToRoot();
        }

        #endregion

        private void fileList_DoubleClick(object sender, EventArgs e)
        {
            if (fileList.SelectedItems.Count > 0)
                _presenter.ItemActive(((IFileRow)fileList.SelectedItems[0].Tag).File);
        }

        private void fileList_DrawSubItem(object sender, DrawListViewSubItemEventArgs e)
        {
            // Only the name column is custom drawn, with the icon 2 pixels in and the text 20
            // pixels in; for a cell at X 0 and width 200, the icon sits at X 2 and the text fills
            // X 20 to 200, ending in an ellipsis if it is too long.
            if (e.ColumnIndex != 0)
            {
                e.DrawDefault = true;
                return;
            }
            e.DrawBackground();
            if (e.Item.Selected)
                e.Graphics.FillRectangle(SystemBrushes.Highlight, e.Bounds);
            ((IFileRow)e.Item.Tag).DrawImage(e.Graphics, new Point(e.Bounds.X + 2, e.Bounds.Y));
            Rectangle text = new Rectangle(e.Bounds.X + 20, e.Bounds.Y, e.Bounds.Width - 20, e.Bounds.Height);
            TextRenderer.DrawText(e.Graphics, e.Item.Text, fileList.Font, text,
                e.Item.Selected ? SystemColors.HighlightText : fileList.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        private void addFilesButton_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                // Each chosen file is added on its own, so picking three files calls Add, and with
                // it ToRoot, three times.
                ofd.Multiselect = true;
                if (ofd.ShowDialog() != DialogResult.OK)
                    return;
                foreach (string filename in ofd.FileNames)
                    Add(new RealFile(null, filename));
            }
        }

        private void addFolderButton_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog fbd = new FolderBrowserDialog())
            {
                if (fbd.ShowDialog() == DialogResult.OK)
                    Add(new RealFolder(null, fbd.SelectedPath));
            }
        }

        /// <summary>
        /// Only an item of the root list can be taken off it.
        /// </summary>
        private void removeButton_Click(object sender, EventArgs e)
        {
            // While browsing inside a folder, the shown rows are not root entries, so Contains
            // fails and the click does nothing.
            if (fileList.SelectedItems.Count > 0 && _rootList.Contains(((IFileRow)fileList.SelectedItems[0].Tag).File))
                Remove(((IFileRow)fileList.SelectedItems[0].Tag).File);
        }

        /// <summary>
        /// The main file is the first one found among the root folders.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            // OK is recorded before the search, so it stands even when no main file is found, and
            // MainFile then keeps its earlier value, which is null at first.
            DialogResult = DialogResult.OK;
            foreach (IBasicFile file in _rootList)
            {
                string mainFile;
                // Plain files are skipped, and the first folder in list order for which
                // FindMainFile returns true wins: with [file a, folder B, folder C] where B and C
                // both qualify, B's main file is used.
                if (file is IFolder && _presenter.FindMainFile((IFolder)file, out mainFile))
                {
                    MainFile = mainFile;
                    break;
                }
            }
            _presenter.OnCloseView();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            _presenter.OnCloseView();
        }

        /// <summary>
        /// fileList is added to Controls first, so it is docked last and fills what the top tool
        /// strip and the bottom button panel leave; because OwnerDraw is on, the header handler
        /// asks for default drawing.
        /// </summary>
        private void InitializeComponent()
        {
            this.fileList = new ListView();
            this.toolStrip = new ToolStrip();
            this.addFilesButton = new ToolStripButton("添加文件");
            this.addFolderButton = new ToolStripButton("添加文件夹");
            this.removeButton = new ToolStripButton("移除");
            this.upButton = new ToolStripButton("上一级");
            this.clearButton = new ToolStripButton("清空");
            this.okButton = new Button();
            this.cancelButton = new Button();
            Panel buttonPanel = new Panel();
            this.SuspendLayout();
            // 
            // toolStrip
            // 
            this.toolStrip.Items.AddRange(new ToolStripItem[] { this.addFilesButton, this.addFolderButton, this.removeButton, new ToolStripSeparator(), this.upButton, this.clearButton });
            this.toolStrip.Name = "toolStrip";
            this.addFilesButton.Click += new EventHandler(this.addFilesButton_Click);
            this.addFolderButton.Click += new EventHandler(this.addFolderButton_Click);
            this.removeButton.Click += new EventHandler(this.removeButton_Click);
            // 
            // fileList
            // 
            this.fileList.Dock = DockStyle.Fill;
            this.fileList.Name = "fileList";
            this.fileList.View = View.Details;
            this.fileList.FullRowSelect = true;
            this.fileList.MultiSelect = false;
            this.fileList.OwnerDraw = true;
            this.fileList.Columns.Add("名称", 200);
            this.fileList.Columns.Add("大小", 90, HorizontalAlignment.Right);
            this.fileList.Columns.Add("类型", 100);
            this.fileList.Columns.Add("位置", 250);
            this.fileList.DrawColumnHeader += delegate (object sender, DrawListViewColumnHeaderEventArgs e) { e.DrawDefault = true; };
            this.fileList.DrawSubItem += new DrawListViewSubItemEventHandler(this.fileList_DrawSubItem);
            this.fileList.DoubleClick += new EventHandler(this.fileList_DoubleClick);
            // 
            // okButton, cancelButton
            // 
            this.okButton.Name = "okButton";
            this.okButton.Text = "确定";
            this.okButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.okButton.Location = new Point(440, 6);
            this.okButton.Click += new EventHandler(this.okButton_Click);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Text = "取消";
            this.cancelButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.cancelButton.Location = new Point(530, 6);
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            buttonPanel.Dock = DockStyle.Bottom;
            buttonPanel.Height = 36;
            buttonPanel.Size = new Size(620, 36);
            buttonPanel.Controls.Add(this.okButton);
            buttonPanel.Controls.Add(this.cancelButton);
            // 
            // FilePackageView
            // 
            this.Controls.Add(this.fileList);
            this.Controls.Add(this.toolStrip);
            this.Controls.Add(buttonPanel);
            this.Name = "FilePackageView";
            this.Text = Resources.ImportTapelessFile;
            this.Size = new Size(620, 400);
            this.ResumeLayout(false);
        }
    }
}
