/*
 * Build-wide constants: the chosen version string, bundle identifier and code, reference
 * resolution, atlas resource paths and the list of version strings that BUILD_VERSION picks from.
 */
using Quavarel;
using PrideLin;

public class UdBuildConstants
{
    public static readonly string BUILD_VERSION_FULL = BUILD_VERSION + "." + bundleVersionCode;
    public static readonly Version buildVersion = new Version(BUILD_VERSION);

    public const bool deviceSleep = false;
    
    public const string svnRevision = "2200";
    public const string BUILD_VERSION = VERSION_0_1_2;
    public const string BUNDLE_IDENTIFIER = "com.quavarel.undeadcity";
    
    public const int resolutionWidth = 1024;
    public const int resolutionHeight = 640;
    
    public const int bundleVersionCode = 63;

    public const string MAIN_ATLAS_PATH = "Art/Atlas/MainAtlas";
    public const string BACKGROUND_ATLAS_PATH = "Art/Atlas/BackgroundAtlas";
    public const string CHARACTER_ATLAS_PATH = "Art/Atlas/CharacterRenderAtlas";

    #region Versions
    public const string VERSION_0_1_2 = "0.1.2";
    public const string VERSION_0_1_1 = "0.1.1";
    public const string VERSION_0_1_0 = "0.1.0";
    public const string VERSION_0_0_2 = "0.0.2";
    public const string VERSION_0_0_1 = "0.0.1";
    #endregion Versions
}
