namespace MamClient2.ImportStation
{
    /// <summary>
    /// Implemented by the import station's layout view. The presenter calls no member of it.
    /// </summary>
    public interface ILayoutView
    {
    }
}
