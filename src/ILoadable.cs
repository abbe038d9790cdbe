/// <summary>
/// Loadable contract: enumerator-driven load, data reset, and a settable LoadResponse status.
/// </summary>
public interface ILoadable
{
    bool IsLoaded { get; set; }

    System.Collections.IEnumerator BeginLoad();

    void ResetData();

    LoadResponse GetLoadResponse();

    void SetLoadResponse(bool loadComplete, bool success = true, string message = "");
}
