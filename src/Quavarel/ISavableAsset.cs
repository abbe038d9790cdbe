namespace Quavarel
{
    /// <summary>
    /// A value saved as its ToString text and read back through a public static FromString(string).
    /// </summary>
    public interface ISavableAsset
    {
    }
}
