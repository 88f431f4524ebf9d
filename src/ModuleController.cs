/*
 * Sets up the import station work item in a fixed order. It assigns the ID, then registers
 * services, then applies state, then creates the workspace and shows the layout view. The ID must
 * be assigned before AddStatus, which uses it to look up persisted state.
 */
using System;
using System.Linq;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Services;
using MamClient2.Infrastructure.Interface;
using Mam;

namespace MamClient2.ImportStation
{
    public class ModuleController : WorkItemController
    {
        public override void Run()
        {
            WorkItem.ID = "ImportStationID"; 

            AddServices();
            ExtendMenu();
            ExtendToolStrip();
            AddStatus();
            AddViews();
        }

        /// <summary>
        /// 修改导入站点的状态
        /// </summary>
        private void AddStatus()
        {
            // Saved state is loaded first, so the fixed values set below always override any
            // loaded values for those keys.
            if (WorkItem.Services.Get<IStatePersistenceService>().Contains(WorkItem.ID))
            {
                WorkItem.Load();
            }
            WorkItem.State["MaterialDetailPartMode"] = MaterialDetailPartMode.Edit;
            WorkItem.State["AuditReadOnly"] = true;

            //开启进站场景元数据面板中的默认
            WorkItem.State["DefaultOpTime"] = Resources.Today;
            WorkItem.State["DefaultOpUser"] = Resources.Me;
            WorkItem.State["DefaultOpType"] = Resources.Import;
        }

        private void AddServices()
        {
            // The shell extension service is built by the provider specifically for this work
            // item.
            WorkItem.Services.Add<IShellUIExtensionService>(WorkItem.Services.Get<IShellUIExtensionServiceProvider>().CreateService(WorkItem));

            // AddNew has the work item build the service, which is how its event publication and
            // subscription attributes get connected. It is registered under IEdiusImportService.
            WorkItem.Services.AddNew<EdiusImportService, IEdiusImportService>();
        }

        //进站场景下不显示场景菜单
        private void ExtendMenu()
        {
        }

        /// <summary>
        /// Adds no toolbar items for this station.
        /// </summary>
        private void ExtendToolStrip()
        {
        }

        private void AddViews()
        {
            // The workspace has to exist before the view can be shown in it under the same title.
            WorkItem.Services.Get<IStationShell>().CreateWorkspace(Infrastructure.Interface.Constants.StationTitles.ImportStation);
            ShowViewInWorkspace<LayoutView>(Infrastructure.Interface.Constants.StationTitles.ImportStation);
        }
    }

}
