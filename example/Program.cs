// The start: plays the host shell that loads the import station module, with the stand-ins of stubs/.
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Windows.Forms;
using MamClient2.EdiusAgent;
using MamClient2.ImportStation;
using MamClient2.Infrastructure.Interface;
using MamClient2.Shell;
using Mam.Server;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Services;

namespace MamClient2.Example
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Visual styles must be enabled before any control is created, which is why this comes
            // before the shell form.
            Application.EnableVisualStyles();
            ShellForm shell = new ShellForm();
            WorkItem root = CreateRootWorkItem(shell, ConfigurationManager.AppSettings);
            // AddNew builds the module inside root, so its dependencies are looked up among the
            // services added in CreateRootWorkItem; it must run after that call.
            root.Items.AddNew<Module>().Load();
            root.Items.AddNew<EdiusAgentService>().Start(Console.In);
            // Run blocks until the shell form closes.
            Application.Run(shell);
        }

        /// <summary>The root work item holding the shell's services, set from the settings.</summary>
        public static WorkItem CreateRootWorkItem(ShellForm shell, NameValueCollection settings)
        {
            WorkItem root = new WorkItem();
            shell.RootWorkItem = root;
            // One server instance is shared by the client entrance, the material service and the
            // folder pattern dialog service.
            MemoryServer server = MemoryServer.FromSettings(settings);
            root.Services.Add<IUserCanDoWhatService>(new UserCanDoWhatService(settings));
            root.Services.Add<IClientEntrance>(new ClientEntrance(server, settings));
            root.Services.Add<IMaterialService>(new MaterialService(server));
            root.Services.Add<IMessageBoxService>(new MessageBoxService());
            root.Services.Add<IFolderPatternDialogService>(new FolderPatternDialogService(server));
            root.Services.Add<IOptionStoreService>(new OptionStoreService(settings));
            root.Services.Add<IProcessReporterService>(new ProcessReporterService());
            // NameValueCollection gives null for a missing key, so without a StateFolder setting
            // the service is given the relative name state.
            root.Services.Add<IStatePersistenceService>(new FileStatePersistenceService(settings["StateFolder"] ?? "state"));
            root.Services.Add<IStationShell>(shell);
            root.Services.Add<IShellUIExtensionServiceProvider>(new ShellUIExtensionServiceProvider(shell));
            // The comparison is ordinal and case-sensitive, so a value of True or 1 leaves the
            // capture card service unregistered, and so does a missing key.
            if (settings["CaptureCard"] == "true")
                root.Services.Add<IPegasusCardService>(new PegasusCardService());
            // The workspace is registered under the name ModalWindows, which is the key it is
            // looked up by.
            root.Workspaces.Add(new ModalWindowWorkspace(shell), "ModalWindows");
            return root;
        }
    }
}
