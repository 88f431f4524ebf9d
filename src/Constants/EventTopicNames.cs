/*
 * Station event topic names; it adds nothing to the shared set.
 */
namespace MamClient2.ImportStation.Constants
{
    public class EventTopicNames : MamClient2.Infrastructure.Interface.Constants.EventTopicNames
    {
    }
}
