// Stand-in for the docking library TD.SandDock: dock containers that show closable, captioned windows as tabs in splits.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TD.SandDock.Rendering;

namespace TD.SandDock
{
    /// <summary>
    /// Nothing in this stub reads these flags, and it offers no dragging or floating at all, so a
    /// window only ever shows where its layout system puts it; in SandDock these rules limit where
    /// the user may dock, float or tab a window.
    /// </summary>
    public class DockingRules
    {
        public bool AllowDockBottom { get; set; }
        public bool AllowDockLeft { get; set; }
        public bool AllowDockRight { get; set; }
        public bool AllowDockTop { get; set; }
        public bool AllowFloat { get; set; }
        public bool AllowTab { get; set; }
    }

    /// <summary>A captioned panel around its content; the × on the caption closes it.</summary>
    public class DockControl : Control
    {
        private readonly Panel _caption;
        private readonly Label _title;

        public DockControl()
        {
            _title = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
            Label close = new Label { Text = "×", Dock = DockStyle.Right, Width = 20, TextAlign = ContentAlignment.MiddleCenter, Cursor = Cursors.Hand };
            close.Click += delegate { BeginInvoke((MethodInvoker)Close); };
            _caption = new Panel { Dock = DockStyle.Top, Height = 20, BackColor = SystemColors.GradientInactiveCaption };
            _caption.Controls.Add(_title);
            _caption.Controls.Add(close);
            Controls.Add(_caption);
            IsOpen = true;
        }

        public DockingRules DockingRules { get; set; }

        public Guid Guid { get; set; }

        public bool ShowOptions { get; set; }

        public bool IsOpen { get; private set; }

        internal DockContainer OwnerContainer { get; set; }

        public void Close()
        {
            SetOpen(false);
        }

        public void Open()
        {
            SetOpen(true);
        }

        private void SetOpen(bool open)
        {
            if (IsOpen == open)
            {
                return;
            }
            IsOpen = open;
            if (OwnerContainer != null)
            {
                OwnerContainer.OnOpenChanged();
            }
            else
            {
                Visible = open;
            }
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);
            // The caption stays last so that it docks first, above filled content.
            if (e.Control != _caption)
            {
                _caption.SendToBack();
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            _title.Text = Text;
            if (Parent is TabPage)
            {
                Parent.Text = Text;
            }
        }
    }

    public class DockableWindow : DockControl
    {
    }

    public abstract class LayoutSystemBase
    {
        protected LayoutSystemBase(SizeF workingSize)
        {
            WorkingSize = workingSize;
        }

        public SizeF WorkingSize { get; set; }

        internal abstract IEnumerable<DockControl> AllControls { get; }

        /// <summary>Builds the controls that show the open windows; null when none is open.</summary>
        internal abstract Control Build(DockContainer container);
    }

    public class SplitLayoutSystem : LayoutSystemBase
    {
        public SplitLayoutSystem(SizeF workingSize, Orientation splitMode, LayoutSystemBase[] layoutSystems)
            : base(workingSize)
        {
            SplitMode = splitMode;
            LayoutSystems = layoutSystems;
        }

        public Orientation SplitMode { get; private set; }

        public LayoutSystemBase[] LayoutSystems { get; private set; }

        internal override IEnumerable<DockControl> AllControls
        {
            get { return LayoutSystems.SelectMany(s => s.AllControls); }
        }

        internal override Control Build(DockContainer container)
        {
            List<Control> parts = new List<Control>();
            List<float> weights = new List<float>();
            foreach (LayoutSystemBase system in LayoutSystems)
            {
                Control part = system.Build(container);
                if (part != null)
                {
                    parts.Add(part);
                    weights.Add(SplitMode == Orientation.Horizontal ? system.WorkingSize.Height : system.WorkingSize.Width);
                }
            }
            return Split(parts, weights, 0);
        }

        private Control Split(List<Control> parts, List<float> weights, int first)
        {
            if (first >= parts.Count)
            {
                return null;
            }
            if (first == parts.Count - 1)
            {
                return parts[first];
            }
            float total = weights.Skip(first).Sum();
            float ratio = total > 0 ? weights[first] / total : 0.5f;
            SplitContainer split = new SplitContainer { Orientation = SplitMode, Size = new Size(1000, 1000) };
            split.SplitterDistance = (int)(ratio * 1000);
            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(parts[first]);
            split.Panel2.Controls.Add(Split(parts, weights, first + 1));
            return split;
        }
    }

    public class ControlLayoutSystem : LayoutSystemBase
    {
        private readonly List<DockControl> _controls;

        /// <summary>The windows show as tabs, the selected one first.</summary>
        public ControlLayoutSystem(SizeF workingSize, DockControl[] windows, DockControl selectedControl)
            : base(workingSize)
        {
            _controls = new List<DockControl>(windows);
            if (selectedControl != null && _controls.Remove(selectedControl))
            {
                _controls.Insert(0, selectedControl);
            }
            SelectedControl = selectedControl;
        }

        public DockControl SelectedControl { get; set; }

        internal override IEnumerable<DockControl> AllControls
        {
            get { return _controls; }
        }

        internal override Control Build(DockContainer container)
        {
            List<DockControl> open = _controls.Where(c => c.IsOpen).ToList();
            if (open.Count == 0)
            {
                return null;
            }
            TabControl tabs = new TabControl { Dock = DockStyle.Fill, ContextMenuStrip = container.WindowMenu };
            foreach (DockControl window in open)
            {
                TabPage page = new TabPage(window.Text);
                window.Dock = DockStyle.Fill;
                page.Controls.Add(window);
                tabs.TabPages.Add(page);
            }
            if (open.Contains(SelectedControl))
            {
                tabs.SelectedIndex = open.IndexOf(SelectedControl);
            }
            tabs.SelectedIndexChanged += delegate
            {
                if (!tabs.Disposing && !tabs.IsDisposed && tabs.SelectedIndex >= 0)
                {
                    SelectedControl = open[tabs.SelectedIndex];
                }
            };
            return tabs;
        }
    }

    /// <summary>Lays its windows out by its LayoutSystem; its context menu closes and reopens them.</summary>
    public class DockContainer : Control
    {
        private readonly ContextMenuStrip _menu = new ContextMenuStrip();
        private LayoutSystemBase _layoutSystem;
        private SandDockManager _manager;
        private Control _host;

        public DockContainer()
        {
            _menu.Opening += OnMenuOpening;
            ContextMenuStrip = _menu;
        }

        public int ContentSize { get; set; }

        public LayoutSystemBase LayoutSystem
        {
            get { return _layoutSystem; }
            set
            {
                _layoutSystem = value;
                foreach (DockControl window in DockControls)
                {
                    window.OwnerContainer = this;
                }
                BuildLayout();
            }
        }

        public SandDockManager Manager
        {
            get { return _manager; }
            set
            {
                _manager?.Containers.Remove(this);
                _manager = value;
                _manager?.Containers.Add(this);
            }
        }

        internal IEnumerable<DockControl> DockControls
        {
            get { return _layoutSystem == null ? Enumerable.Empty<DockControl>() : _layoutSystem.AllControls; }
        }

        internal ContextMenuStrip WindowMenu
        {
            get { return _menu; }
        }

        internal void OnOpenChanged()
        {
            BuildLayout();
            _manager?.OnDockControlsChanged();
        }

        private void BuildLayout()
        {
            Control host = _layoutSystem?.Build(this);
            foreach (DockControl window in DockControls)
            {
                if (!window.IsOpen && window.Parent != null)
                {
                    window.Parent.Controls.Remove(window);
                }
            }
            if (_host != null)
            {
                Controls.Remove(_host);
                _host.Dispose();
            }
            _host = host;
            if (host != null)
            {
                Controls.Add(host);
            }
        }

        private void OnMenuOpening(object sender, CancelEventArgs e)
        {
            _menu.Items.Clear();
            foreach (DockControl window in DockControls)
            {
                DockControl target = window;
                ToolStripMenuItem item = new ToolStripMenuItem(window.Text) { Checked = window.IsOpen };
                item.Click += delegate
                {
                    if (target.IsOpen)
                    {
                        target.Close();
                    }
                    else
                    {
                        target.Open();
                    }
                };
                _menu.Items.Add(item);
            }
            // Only the tab strip offers the menu, not a right-click that a window's content left unhandled.
            TabControl tabs = _menu.SourceControl as TabControl;
            e.Cancel = _menu.Items.Count == 0 || (tabs != null && tabs.DisplayRectangle.Contains(tabs.PointToClient(Control.MousePosition)));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Closed windows have no parent to dispose them.
                foreach (DockControl window in DockControls.Where(c => c.Parent == null).ToList())
                {
                    window.Dispose();
                }
                Manager = null;
                _menu.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>Knows the windows of the containers it manages and tells when one is closed or opened.</summary>
    public class SandDockManager
    {
        internal readonly List<DockContainer> Containers = new List<DockContainer>();

        public event EventHandler DockControlsChanged;

        public Control DockSystemContainer { get; set; }

        public bool EnableEmptyEnvironment { get; set; }

        public bool EnableTabbedDocuments { get; set; }

        public int MaximumDockContainerSize { get; set; }

        public Form OwnerForm { get; set; }

        public RendererBase Renderer { get; set; }

        public IEnumerable<DockControl> GetDockControls()
        {
            return Containers.SelectMany(c => c.DockControls).ToArray();
        }

        internal void OnDockControlsChanged()
        {
            DockControlsChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace TD.SandDock.Rendering
{
    /// <summary>Renderers only name a look; they draw nothing.</summary>
    public class RendererBase
    {
    }

    public class Office2007Renderer : RendererBase
    {
    }
}

namespace SandDockThemeLib
{
    public class EdiusStyleRenderer : TD.SandDock.Rendering.RendererBase
    {
    }
}
