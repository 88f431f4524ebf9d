/*
 * Module entry point that creates the import station only for users holding the ImportStation
 * right. When the right is present, it adds a controlled child work item under the root and runs
 * its ModuleController.
 */
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.ObjectBuilder;
using MamClient2.Infrastructure.Interface;

namespace MamClient2.ImportStation
{
    public class Module : ModuleInit
    {
        private WorkItem _rootWorkItem;

        [InjectionConstructor]
        public Module([ServiceDependency]WorkItem rootWorkItem)
        {
            this._rootWorkItem = rootWorkItem;
        }

        public override void Load()
        {
            base.Load();

            if (!_rootWorkItem.Services. Get<IUserCanDoWhatService>().Can(Mam.UserRights.ImportStation))
            {
                // Without the right, no work item, services or views are created for this station.
                return;
            }

            ControlledWorkItem<ModuleController> importStationItem = _rootWorkItem.WorkItems.AddNew<ControlledWorkItem<ModuleController>>();
            importStationItem.Controller.Run();
        }
    }
}
