/*
 * Station command names, extending the shared set with two commands used by the file package
 * presenter.
 */
namespace MamClient2.ImportStation.Constants
{
    public class CommandNames : MamClient2.Infrastructure.Interface.Constants.CommandNames
    {
        public const string ToUpFolder = "ToUpFolder";
        public const string ClearItems = "ClearItems";
    }
}
