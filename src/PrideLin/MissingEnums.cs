// PrideLin enums that no file held, with the values their users imply.
namespace PrideLin
{
    // None counts as AssetBundle.
    public enum E_LoadType
    {
        None,
        AssetBundle,
        Local
    }

    // Indexes KoDebug.DebugChannels.
    public enum E_DebugChannel
    {
        Default
    }

    public enum CharacterGender
    {
        Male,
        Female
    }
}
