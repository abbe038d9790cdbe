namespace Quavarel
{
    /// <summary>
    /// Supplies remote values that override local data by key.
    /// </summary>
    public interface IOverlaySource
    {
        string GetDataOverlay(string key);
    }
}
