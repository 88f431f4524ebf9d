/*
 * Hosts the import station's screen as a CAB smart part, built from SandDock containers that hold
 * named deck workspaces. InitializeComponent builds three containers. Two docked on the left hold
 * the player with tabbed material info and history, and the folder tree. A filling container tabs
 * the imported and applied material lists. The injected presenter gets this view as its own, is
 * told when the control loads, and is disposed along with it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;
using SandDockThemeLib;
using MamClient2.Infrastructure.Interface;
using MamClient2.Infrastructure.Interface.PartHost;
using TD.SandDock;
using TD.SandDock.Rendering;
using Microsoft.Practices.ObjectBuilder;
using MamClient2.EdiusAgent;
using MamClient2.PartHostInterface;

namespace MamClient2.ImportStation
{
    [SmartPart]
    public class LayoutView : DevExpress.XtraEditors.XtraUserControl, ILayoutView, IStationView
    {
        private LayoutViewPresenter _presenter;

        private System.ComponentModel.IContainer components = null;
        private DeckWorkspace _workspaceMaterial;
        private DockableWindow dockableWindow3;
        private DeckWorkspace _workspacePlayer;
        private DockableWindow dockableWindow8;
        private DeckWorkspace _workspaceMatDetail;
        private SandDockManager sandDockManager1;
        private DockableWindow dockableWindow2;
        private DeckWorkspace _workspaceFolder;
        private DockContainer dockContainer5;
        private DockableWindow dockableWindow6;
        private DeckWorkspace _workspaceMediaAuditHistory;
        private DeckWorkspace _applyedMatWorkspace;
        private DockContainer dockContainer1;
        private DockContainer dockContainer2;
        private DockableWindow importMatsDockWindow;
        private DockableWindow appliedMatsWindow;

        public LayoutView()
        {
            InitializeComponent();

            // Set after InitializeComponent so it replaces the Office2007Renderer chosen there.
            sandDockManager1.Renderer = new EdiusStyleRenderer();

            // These names replace the field names that InitializeComponent gave the workspaces, so
            // they must be set after it runs.
            _workspaceFolder.Name = "FolderPartWorkspace";
            _workspaceMaterial.Name = "MaterialListPartWorkspace";
            _workspacePlayer.Name = "PlayerPartWorkpace";
            _workspaceMediaAuditHistory.Name = "MediaAuditHistoryPartWorkspace";
            _workspaceMatDetail.Name = "MaterialDetailPartWorkspace";
            _applyedMatWorkspace.Name = "FinishedMaterialListPartWorkspace";

            importMatsDockWindow.Text = PartNames.ImportMats;
            appliedMatsWindow.Text = PartNames.AppliedImportMats;
        }

        /// <summary>
        /// CreateNew has ObjectBuilder build a fresh presenter and inject it here. The setter then
        /// links the presenter back to this view, so both exist before OnLoad.
        /// </summary>
        [CreateNew]
        public LayoutViewPresenter Presenter
        {
            set
            {
                this._presenter = value;
                this._presenter.View = this;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            // The presenter is told the view is ready before base.OnLoad raises the Load event to
            // other handlers.
            _presenter.OnViewReady();
            base.OnLoad(e);
        }

        public SandDockManager SandDockMgr
        {
            get
            {
                return this.sandDockManager1;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The presenter is disposed only when disposing is true, together with the
                // designer components.
                if (_presenter != null)
                {
                    _presenter.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended on every container and window while they are built, and resumed at
        /// the end.
        /// </summary>
        private void InitializeComponent()
        {
            TD.SandDock.DockingRules dockingRules1 = new TD.SandDock.DockingRules();
            TD.SandDock.DockingRules dockingRules2 = new TD.SandDock.DockingRules();
            TD.SandDock.DockingRules dockingRules3 = new TD.SandDock.DockingRules();
            TD.SandDock.DockingRules dockingRules4 = new TD.SandDock.DockingRules();
            TD.SandDock.DockingRules dockingRules5 = new TD.SandDock.DockingRules();
            TD.SandDock.DockingRules dockingRules6 = new TD.SandDock.DockingRules();
            this._workspaceMaterial = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this.dockableWindow3 = new TD.SandDock.DockableWindow();
            this._workspacePlayer = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this.dockableWindow8 = new TD.SandDock.DockableWindow();
            this._workspaceMatDetail = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this.sandDockManager1 = new TD.SandDock.SandDockManager();
            this.dockableWindow2 = new TD.SandDock.DockableWindow();
            this._workspaceFolder = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this.dockContainer5 = new TD.SandDock.DockContainer();
            this.dockableWindow6 = new TD.SandDock.DockableWindow();
            this._workspaceMediaAuditHistory = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this._applyedMatWorkspace = new Microsoft.Practices.CompositeUI.WinForms.DeckWorkspace();
            this.dockContainer1 = new TD.SandDock.DockContainer();
            this.importMatsDockWindow = new TD.SandDock.DockableWindow();
            this.appliedMatsWindow = new TD.SandDock.DockableWindow();
            this.dockContainer2 = new TD.SandDock.DockContainer();
            this.dockableWindow3.SuspendLayout();
            this.dockableWindow8.SuspendLayout();
            this.dockableWindow2.SuspendLayout();
            this.dockContainer5.SuspendLayout();
            this.dockableWindow6.SuspendLayout();
            this.dockContainer1.SuspendLayout();
            this.importMatsDockWindow.SuspendLayout();
            this.appliedMatsWindow.SuspendLayout();
            this.dockContainer2.SuspendLayout();
            this.SuspendLayout();
            // 
            // _workspaceMaterial
            // 
            this._workspaceMaterial.Dock = System.Windows.Forms.DockStyle.Fill;
            this._workspaceMaterial.Location = new System.Drawing.Point(0, 0);
            this._workspaceMaterial.Name = "_workspaceMaterial";
            this._workspaceMaterial.Size = new System.Drawing.Size(361, 504);
            this._workspaceMaterial.TabIndex = 1;
            this._workspaceMaterial.Text = "deckWorkspace4";
            // 
            // dockableWindow3
            // 
            this.dockableWindow3.Controls.Add(this._workspacePlayer);
            dockingRules1.AllowDockBottom = true;
            dockingRules1.AllowDockLeft = true;
            dockingRules1.AllowDockRight = true;
            dockingRules1.AllowDockTop = true;
            dockingRules1.AllowFloat = false;
            dockingRules1.AllowTab = true;
            this.dockableWindow3.DockingRules = dockingRules1;
            this.dockableWindow3.Guid = new System.Guid("79f9351c-37e7-4d8a-9383-6eafc1d59c84");
            this.dockableWindow3.Location = new System.Drawing.Point(0, 22);
            this.dockableWindow3.Name = "dockableWindow3";
            this.dockableWindow3.ShowOptions = false;
            this.dockableWindow3.Size = new System.Drawing.Size(407, 227);
            this.dockableWindow3.TabIndex = 2;
            this.dockableWindow3.Text = Resources.Player;
            // 
            // _workspacePlayer
            // 
            this._workspacePlayer.Dock = System.Windows.Forms.DockStyle.Fill;
            this._workspacePlayer.Location = new System.Drawing.Point(0, 0);
            this._workspacePlayer.Name = "_workspacePlayer";
            this._workspacePlayer.Size = new System.Drawing.Size(407, 227);
            this._workspacePlayer.TabIndex = 3;
            this._workspacePlayer.Text = "deckWorkspace1";
            // 
            // dockableWindow8
            // 
            this.dockableWindow8.Controls.Add(this._workspaceMatDetail);
            dockingRules2.AllowDockBottom = true;
            dockingRules2.AllowDockLeft = true;
            dockingRules2.AllowDockRight = true;
            dockingRules2.AllowDockTop = true;
            dockingRules2.AllowFloat = false;
            dockingRules2.AllowTab = true;
            this.dockableWindow8.DockingRules = dockingRules2;
            this.dockableWindow8.Guid = new System.Guid("858f69d4-8026-4a76-9a87-94f41de80e99");
            this.dockableWindow8.Location = new System.Drawing.Point(0, 0);
            this.dockableWindow8.Name = "dockableWindow8";
            this.dockableWindow8.ShowOptions = false;
            this.dockableWindow8.Size = new System.Drawing.Size(407, 226);
            this.dockableWindow8.TabIndex = 0;
            this.dockableWindow8.Text = Resources.MatInfo;
            // 
            // _workspaceMatDetail
            // 
            this._workspaceMatDetail.Dock = System.Windows.Forms.DockStyle.Fill;
            this._workspaceMatDetail.Location = new System.Drawing.Point(0, 0);
            this._workspaceMatDetail.Name = "_workspaceMatDetail";
            this._workspaceMatDetail.Size = new System.Drawing.Size(407, 226);
            this._workspaceMatDetail.TabIndex = 0;
            this._workspaceMatDetail.Text = "deckWorkspace1";
            // 
            // sandDockManager1
            // 
            this.sandDockManager1.DockSystemContainer = this;
            this.sandDockManager1.EnableEmptyEnvironment = true;
            this.sandDockManager1.EnableTabbedDocuments = false;
            this.sandDockManager1.MaximumDockContainerSize = 1500;
            this.sandDockManager1.OwnerForm = null;
            this.sandDockManager1.Renderer = new TD.SandDock.Rendering.Office2007Renderer();
            // 
            // dockableWindow2
            // 
            this.dockableWindow2.Controls.Add(this._workspaceFolder);
            dockingRules3.AllowDockBottom = true;
            dockingRules3.AllowDockLeft = true;
            dockingRules3.AllowDockRight = true;
            dockingRules3.AllowDockTop = true;
            dockingRules3.AllowFloat = false;
            dockingRules3.AllowTab = true;
            this.dockableWindow2.DockingRules = dockingRules3;
            this.dockableWindow2.Guid = new System.Guid("d50766c3-e153-4536-b1a4-6ccbaed8a75c");
            this.dockableWindow2.Location = new System.Drawing.Point(0, 22);
            this.dockableWindow2.Name = "dockableWindow2";
            this.dockableWindow2.ShowOptions = false;
            this.dockableWindow2.Size = new System.Drawing.Size(200, 504);
            this.dockableWindow2.TabIndex = 1;
            this.dockableWindow2.Text = Resources.Folder;
            // 
            // _workspaceFolder
            // 
            this._workspaceFolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this._workspaceFolder.Location = new System.Drawing.Point(0, 0);
            this._workspaceFolder.Name = "_workspaceFolder";
            this._workspaceFolder.Size = new System.Drawing.Size(200, 504);
            this._workspaceFolder.TabIndex = 3;
            this._workspaceFolder.Text = "deckWorkspace3";
            // 
            // dockContainer5
            // 
            this.dockContainer5.ContentSize = 407;
            this.dockContainer5.Controls.Add(this.dockableWindow3);
            this.dockContainer5.Controls.Add(this.dockableWindow8);
            this.dockContainer5.Controls.Add(this.dockableWindow6);
            this.dockContainer5.Dock = System.Windows.Forms.DockStyle.Left;
            this.dockContainer5.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(250F, 400F), System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
                new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 400F), new TD.SandDock.DockControl[] {
                    this.dockableWindow3}, this.dockableWindow3),
                new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 400F), new TD.SandDock.DockControl[] {
                    this.dockableWindow8,
                    this.dockableWindow6}, this.dockableWindow6)});
            this.dockContainer5.Location = new System.Drawing.Point(0, 0);
            this.dockContainer5.Manager = this.sandDockManager1;
            this.dockContainer5.Name = "dockContainer5";
            this.dockContainer5.Size = new System.Drawing.Size(411, 551);
            this.dockContainer5.TabIndex = 16;
            // 
            // dockableWindow6
            // 
            this.dockableWindow6.Controls.Add(this._workspaceMediaAuditHistory);
            dockingRules4.AllowDockBottom = true;
            dockingRules4.AllowDockLeft = true;
            dockingRules4.AllowDockRight = true;
            dockingRules4.AllowDockTop = true;
            dockingRules4.AllowFloat = false;
            dockingRules4.AllowTab = true;
            this.dockableWindow6.DockingRules = dockingRules4;
            this.dockableWindow6.Guid = new System.Guid("8351161f-3847-4ca8-9454-79696ce77b8b");
            this.dockableWindow6.Location = new System.Drawing.Point(0, 300);
            this.dockableWindow6.Name = "dockableWindow6";
            this.dockableWindow6.ShowOptions = false;
            this.dockableWindow6.Size = new System.Drawing.Size(407, 226);
            this.dockableWindow6.TabIndex = 5;
            this.dockableWindow6.Text = Resources.OpHistory;
            // 
            // _workspaceMediaAuditHistory
            // 
            this._workspaceMediaAuditHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this._workspaceMediaAuditHistory.Location = new System.Drawing.Point(0, 0);
            this._workspaceMediaAuditHistory.Name = "_workspaceMediaAuditHistory";
            this._workspaceMediaAuditHistory.Size = new System.Drawing.Size(407, 226);
            this._workspaceMediaAuditHistory.TabIndex = 6;
            this._workspaceMediaAuditHistory.Text = "deckWorkspace5";
            // 
            // _applyedMatWorkspace
            // 
            this._applyedMatWorkspace.Dock = System.Windows.Forms.DockStyle.Fill;
            this._applyedMatWorkspace.Location = new System.Drawing.Point(0, 0);
            this._applyedMatWorkspace.Name = "_applyedMatWorkspace";
            this._applyedMatWorkspace.Size = new System.Drawing.Size(361, 504);
            this._applyedMatWorkspace.TabIndex = 0;
            this._applyedMatWorkspace.Text = "deckWorkspace1";
            // 
            // dockContainer1
            // 
            this.dockContainer1.ContentSize = 200;
            this.dockContainer1.Controls.Add(this.dockableWindow2);
            this.dockContainer1.Dock = System.Windows.Forms.DockStyle.Left;
            this.dockContainer1.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(250F, 400F), System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
                new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(151.6927F, 400F), new TD.SandDock.DockControl[] {
                    this.dockableWindow2}, this.dockableWindow2)});
            this.dockContainer1.Location = new System.Drawing.Point(411, 0);
            this.dockContainer1.Manager = this.sandDockManager1;
            this.dockContainer1.Name = "dockContainer1";
            this.dockContainer1.Size = new System.Drawing.Size(204, 551);
            this.dockContainer1.TabIndex = 19;
            // 
            // importMatsDockWindow
            // 
            this.importMatsDockWindow.Controls.Add(this._workspaceMaterial);
            dockingRules5.AllowDockBottom = true;
            dockingRules5.AllowDockLeft = true;
            dockingRules5.AllowDockRight = true;
            dockingRules5.AllowDockTop = true;
            dockingRules5.AllowFloat = false;
            dockingRules5.AllowTab = true;
            this.importMatsDockWindow.DockingRules = dockingRules5;
            this.importMatsDockWindow.Guid = new System.Guid("1f29af28-58cf-4264-a14b-04fcba857d88");
            this.importMatsDockWindow.Location = new System.Drawing.Point(0, 22);
            this.importMatsDockWindow.Name = "importMatsDockWindow";
            this.importMatsDockWindow.ShowOptions = false;
            this.importMatsDockWindow.Size = new System.Drawing.Size(361, 504);
            this.importMatsDockWindow.TabIndex = 0;
            this.importMatsDockWindow.Text = Resources.ImportedMats;
            // 
            // appliedMatsWindow
            // 
            this.appliedMatsWindow.Controls.Add(this._applyedMatWorkspace);
            dockingRules6.AllowDockBottom = true;
            dockingRules6.AllowDockLeft = true;
            dockingRules6.AllowDockRight = true;
            dockingRules6.AllowDockTop = true;
            dockingRules6.AllowFloat = false;
            dockingRules6.AllowTab = true;
            this.appliedMatsWindow.DockingRules = dockingRules6;
            this.appliedMatsWindow.Guid = new System.Guid("b50c960e-5c9f-41de-be27-94803c79c905");
            this.appliedMatsWindow.Location = new System.Drawing.Point(0, 22);
            this.appliedMatsWindow.Name = "appliedMatsWindow";
            this.appliedMatsWindow.ShowOptions = false;
            this.appliedMatsWindow.Size = new System.Drawing.Size(361, 504);
            this.appliedMatsWindow.TabIndex = 1;
            this.appliedMatsWindow.Text = Resources.AppliedMats;
            // 
            // dockContainer2
            // 
            this.dockContainer2.ContentSize = 200;
            this.dockContainer2.Controls.Add(this.importMatsDockWindow);
            this.dockContainer2.Controls.Add(this.appliedMatsWindow);
            this.dockContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockContainer2.LayoutSystem = new TD.SandDock.SplitLayoutSystem(new System.Drawing.SizeF(250F, 400F), System.Windows.Forms.Orientation.Horizontal, new TD.SandDock.LayoutSystemBase[] {
                new TD.SandDock.ControlLayoutSystem(new System.Drawing.SizeF(250F, 400F), new TD.SandDock.DockControl[] {
                    this.importMatsDockWindow,
                    this.appliedMatsWindow}, this.importMatsDockWindow)});
            this.dockContainer2.Location = new System.Drawing.Point(615, 0);
            this.dockContainer2.Manager = this.sandDockManager1;
            this.dockContainer2.Name = "dockContainer2";
            this.dockContainer2.Size = new System.Drawing.Size(361, 551);
            this.dockContainer2.TabIndex = 20;
            // 
            // LayoutView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dockContainer2);
            this.Controls.Add(this.dockContainer1);
            this.Controls.Add(this.dockContainer5);
            this.Name = "LayoutView";
            this.Size = new System.Drawing.Size(976, 551);
            this.dockableWindow3.ResumeLayout(false);
            this.dockableWindow8.ResumeLayout(false);
            this.dockableWindow2.ResumeLayout(false);
            this.dockContainer5.ResumeLayout(false);
            this.dockableWindow6.ResumeLayout(false);
            this.dockContainer1.ResumeLayout(false);
            this.importMatsDockWindow.ResumeLayout(false);
            this.appliedMatsWindow.ResumeLayout(false);
            this.dockContainer2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
