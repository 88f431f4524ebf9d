/*
 * Station workspace names; it adds nothing to the shared set.
 */
namespace MamClient2.ImportStation.Constants
{
    public class WorkspaceNames: MamClient2.Infrastructure.Interface.Constants.WorkspaceNames
    { 
    }

}
