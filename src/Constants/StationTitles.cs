namespace MamClient2.ImportStation.Constants
{
    /// <summary>
    /// Adds no titles of its own. Station titles come from the inherited class.
    /// </summary>
    public class StationTitles : MamClient2.Infrastructure.Interface.Constants.StationTitles
    {
    }
}
