/// <summary>
/// Response that contains information obtained by various loading steps or third party libraries initialization calls.
/// </summary>
public struct LoadResponse
{
    /// <summary>
    /// A default instance is incomplete and unsuccessful with a null message, unlike the defaults
    /// of SetLoadResponse.
    /// </summary>
    public bool loadComplete;

    public bool success;

    public string message;
}
