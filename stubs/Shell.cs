// Stand-in for the host shell's main window and its shell services (menus, toolbar, modal windows, saved state).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;
using MamClient2.Infrastructure.Interface;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.Services;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.CompositeUI.WinForms;

namespace MamClient2.Shell
{
    /// <summary>The main window: a menu, a toolbar and one tab page per station.</summary>
    public class ShellForm : Form, IStationShell
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };

        public ShellForm()
        {
            Text = "MamClient2";
            ClientSize = new Size(1200, 800);
            Menu = new MenuStrip();
            ToolBar = new ToolStrip();
            Controls.Add(_tabs);
            Controls.Add(ToolBar);
            Controls.Add(Menu);
            MainMenuStrip = Menu;
        }

        public WorkItem RootWorkItem { get; set; }

        public new MenuStrip Menu { get; }

        public ToolStrip ToolBar { get; }

        public void CreateWorkspace(string title)
        {
            TabPage page = new TabPage(title);
            DeckWorkspace ws = new DeckWorkspace { Dock = DockStyle.Fill, Name = title };
            page.Controls.Add(ws);
            _tabs.TabPages.Add(page);
            _tabs.SelectedTab = page;
            RootWorkItem.Workspaces.Add(ws, title);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (RootWorkItem != null)
                foreach (WorkItem wi in RootWorkItem.WorkItems)
                    wi.Save();
            base.OnFormClosed(e);
        }
    }

    public class ShellUIExtensionServiceProvider : IShellUIExtensionServiceProvider
    {
        private readonly ShellForm _shell;

        public ShellUIExtensionServiceProvider(ShellForm shell)
        {
            _shell = shell;
        }

        public IShellUIExtensionService CreateService(WorkItem workItem)
        {
            return new ShellUIExtensionService(_shell);
        }
    }

    /// <summary>Adds a station's menus and toolbar buttons to the shell, bound to its commands.</summary>
    public class ShellUIExtensionService : IShellUIExtensionService
    {
        private readonly ShellForm _shell;

        public ShellUIExtensionService(ShellForm shell)
        {
            _shell = shell;
        }

        public void AddTopMenu(string text)
        {
            TopMenu(text);
        }

        public void AddToolBarSeparator()
        {
            _shell.ToolBar.Items.Add(new ToolStripSeparator());
        }

        public void AddSubmenuItemAndButton(string menu, Command command, string text, Image image)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, image);
            ToolStripButton button = new ToolStripButton(text, image) { DisplayStyle = ToolStripItemDisplayStyle.ImageAndText };
            command.AddInvoker(item, "Click");
            command.AddInvoker(button, "Click");
            TopMenu(menu).DropDownItems.Add(item);
            _shell.ToolBar.Items.Add(button);
        }

        private ToolStripMenuItem TopMenu(string text)
        {
            ToolStripMenuItem menu = _shell.Menu.Items.OfType<ToolStripMenuItem>().FirstOrDefault(m => m.Text == text);
            if (menu == null)
            {
                menu = new ToolStripMenuItem(text);
                _shell.Menu.Items.Add(menu);
            }
            return menu;
        }
    }

    /// <summary>Shows each smart part in its own modal dialog; Show returns when the dialog closes.</summary>
    public class ModalWindowWorkspace : IWorkspace
    {
        private readonly IWin32Window _owner;
        private readonly Dictionary<object, Form> _forms = new Dictionary<object, Form>();

        public ModalWindowWorkspace(IWin32Window owner)
        {
            _owner = owner;
        }

        public void Show(object smartPart)
        {
            Control control = (Control)smartPart;
            Form form = new Form { Text = control.Text, StartPosition = FormStartPosition.CenterParent, ClientSize = control.Size };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            _forms[smartPart] = form;
            try
            {
                form.ShowDialog(_owner);
            }
            finally
            {
                _forms.Remove(smartPart);
                form.Dispose();
            }
        }

        public void Close(object smartPart)
        {
            Form form;
            if (_forms.TryGetValue(smartPart, out form))
                form.Close();
        }
    }

    /// <summary>Saves each work item state to "&lt;folder&gt;/&lt;id&gt;.state".</summary>
    public class FileStatePersistenceService : IStatePersistenceService
    {
        private readonly string _folder;

        public FileStatePersistenceService(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        public bool Contains(string id)
        {
            return File.Exists(PathOf(id));
        }

        public State Load(string id)
        {
            using (FileStream stream = File.OpenRead(PathOf(id)))
                return (State)new BinaryFormatter().Deserialize(stream);
        }

        public void Save(State state)
        {
            using (FileStream stream = File.Create(PathOf(state.ID)))
                new BinaryFormatter().Serialize(stream, state);
        }

        private string PathOf(string id)
        {
            return Path.Combine(_folder, id + ".state");
        }
    }
}
