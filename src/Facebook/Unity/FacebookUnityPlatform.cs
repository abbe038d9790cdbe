/*
 * Platform identifiers; Unknown is first, so it is the default value.
 */
namespace Facebook.Unity {
    public enum FacebookUnityPlatform {
        Unknown,

        Android,

        IOS,

        WebGL,

        WebPlayer,
    }
}
