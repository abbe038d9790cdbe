/*
 * Share dialog modes; AUTOMATIC is zero, so it is the default.
 */
namespace Facebook.Unity {
    public enum ShareDialogMode {
        AUTOMATIC,

        NATIVE,

        WEB,

        FEED,
    }
}
