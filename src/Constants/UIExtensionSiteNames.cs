/*
 * Station extension site names; it adds nothing to the shared set.
 */
namespace MamClient2.ImportStation.Constants
{
    public class UIExtensionSiteNames : MamClient2.Infrastructure.Interface.Constants.UIExtensionSiteNames
    {
        
    }

}
