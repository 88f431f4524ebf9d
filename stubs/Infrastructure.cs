// Stand-in for the host shell's MamClient2.Infrastructure.Interface: the interfaces, base classes and
// constants that the module uses. The shell's implementations of the services are in HostServices.cs
// and Shell.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mam.Entity;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using MamClient2.Infrastructure.Interface.PartHost;
using MamClient2.PartHostInterface;

namespace MamClient2.Infrastructure.Interface
{
    public interface IUserCanDoWhatService
    {
        bool Can(Mam.UserRights right);
        bool Can(int folderId, Mam.UserRights right);
    }

    public interface IShellUIExtensionServiceProvider
    {
        IShellUIExtensionService CreateService(WorkItem workItem);
    }

    public interface IShellUIExtensionService
    {
        void AddTopMenu(string text);
        void AddToolBarSeparator();
        void AddSubmenuItemAndButton(string menu, Command command, string text, Image image);
    }

    public interface IStationShell
    {
        void CreateWorkspace(string title);
    }

    public interface IMaterialService
    {
        Material CreateMaterial(string file, int folderId, int patternId, Material mat);
        Material CreateAttachment(string file, int folderId, int parentMatId);
    }

    public interface IMessageBoxService
    {
        void ShowError(string message);
    }

    public interface IFolderPatternDialogService
    {
        KeyValuePair<int, int> PickFolderAndPattern(IWin32Window owner, int folderId, int patternId);
        int PickFolder(IWin32Window owner, int folderId);
        int PickPattern(IWin32Window owner, int patternId);
    }

    public class Options
    {
        public int EdiusImportPatternId { get; set; }
    }

    public interface IOptionStoreService
    {
        Options Options { get; }
    }

    public interface IProcessReporter : IDisposable
    {
        void Next(string text);
        bool IsPendingCancel { get; }
    }

    public interface IProcessReporterService
    {
        IProcessReporter CreateReporter(string title, int count);
    }

    /// <summary>Registered only where a capture card is set up.</summary>
    public interface IPegasusCardService
    {
    }

    public interface IClientEntrance
    {
        Mam.Server.ServerHandle ServerHandle { get; }
        string GetAppSetting(string key, string defaultValue);
    }

    public interface IEdiusImportService
    {
    }

    public interface ITagHolder
    {
        string StringTag { get; set; }
    }

    public enum MaterialDetailPartMode { View, Edit }

    public static class PartNames
    {
        public const string ImportMats = "待应用素材";
        public const string AppliedImportMats = "已应用素材";
    }

    public class MamEventArgs<T> : EventArgs
    {
        public MamEventArgs(T data) { Data = data; }
        public T Data { get; }
    }

    public class FileCapturedEventArgs : EventArgs
    {
        public FileCapturedEventArgs(string file) { File = file; }
        public string File { get; }
        /// <summary>The capture's material data; null when the file comes from the editor.</summary>
        public object Mat { get; set; }
    }

    /// <summary>Commands for a material list's context menu, in order; a null caption is a separator.</summary>
    public class MatListCommandEventArgs : EventArgs
    {
        public MatListCommands Commands { get; } = new MatListCommands();
    }

    public class MatListCommands : List<KeyValuePair<string, string>>
    {
        public void Add(string name, string caption) { Add(new KeyValuePair<string, string>(name, caption)); }
    }

    public class Presenter<TView> : IDisposable
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public TView View { get; set; }

        public virtual void OnViewReady()
        {
        }

        /// <summary>Closes the view in whichever workspace shows it.</summary>
        protected void CloseView()
        {
            for (WorkItem wi = WorkItem; wi != null; wi = wi.Parent)
                foreach (IWorkspace ws in wi.Workspaces.Local)
                    ws.Close(View);
        }

        public virtual void Dispose()
        {
            WorkItem?.Items.Remove(this);
        }
    }

    public abstract class StationPresenter<TView> : Presenter<TView>
    {
        private LayoutManager _layoutManager;

        protected abstract string StationId { get; }

        protected LayoutManager LayoutManager
        {
            get
            {
                if (_layoutManager == null)
                {
                    _layoutManager = WorkItem.Items.AddNew<LayoutManager>();
                    _layoutManager.Manager = ((IStationView)View).SandDockMgr;
                }
                return _layoutManager;
            }
        }

        public override void OnViewReady()
        {
            base.OnViewReady();
            AddToolBarButtons();
        }

        protected virtual void AddToolBarButtons()
        {
        }

        protected virtual void SetCommandStatus(string tag)
        {
        }

        protected T ShowViewInWorkspace<T>(string workspaceName)
        {
            T view = WorkItem.SmartParts.AddNew<T>();
            WorkItem.Workspaces[workspaceName].Show(view);
            return view;
        }

        /// <summary>The selected materials of the material list tagged <paramref name="tag"/>; empty when none.</summary>
        protected List<Material> SelectedMatsOf(string tag)
        {
            MaterialListPart.MatListView list = WorkItem.SmartParts.OfType<MaterialListPart.MatListView>().FirstOrDefault(v => v.StringTag == tag);
            return list == null ? new List<Material>() : list.SelectedMaterials;
        }

        [EventSubscription("MaterialListSelectionChanged", ThreadOption.UserInterface)]
        public void OnMaterialListSelectionChanged(object sender, EventArgs e)
        {
            SetCommandStatus(((ITagHolder)sender).StringTag);
        }
    }

    public class WorkItemController
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public virtual void Run()
        {
        }

        protected T ShowViewInWorkspace<T>(string workspaceName)
        {
            T view = WorkItem.SmartParts.AddNew<T>();
            WorkItem.Workspaces[workspaceName].Show(view);
            return view;
        }
    }

    public class ControlledWorkItem<TController> : WorkItem where TController : WorkItemController
    {
        public TController Controller { get; private set; }

        protected override void OnInitialized()
        {
            base.OnInitialized();
            Controller = Items.AddNew<TController>();
        }
    }
}

namespace MamClient2.Infrastructure.Interface.Constants
{
    public class CommandNames
    {
        /// <summary>A new unique name at each read, for context menu separators.</summary>
        public static string RandomSeparatorName => "Separator" + Guid.NewGuid().ToString("N");
    }

    public class EventTopicNames
    {
    }

    public class UIExtensionSiteNames
    {
    }

    public class WorkspaceNames
    {
        public const string ModalWindows = "ModalWindows";
    }

    public class StationTitles
    {
        public const string ImportStation = "导入站";
    }
}

namespace MamClient2.PartHostInterface
{
    /// <summary>What a station's layout view gives the layout manager.</summary>
    public interface IStationView
    {
        TD.SandDock.SandDockManager SandDockMgr { get; }
    }
}
