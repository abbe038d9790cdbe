// Stand-in for the PlayFab SDK: settings, error type and error codes.
using System.Collections.Generic;

namespace PlayFab
{
    public static class PlayFabSettings
    {
        public static string TitleId;
        public static string DeveloperSecretKey;
    }

    /// <summary>
    /// The members take default numbers from zero, unlike the SDK's fixed codes.
    /// </summary>
    public enum PlayFabErrorCode
    {
        Unknown,
        InvalidParams,
        AccountNotFound,
        AccountBanned,
        InvalidUsernameOrPassword,
        InvalidEmailOrPassword,
        UsernameNotAvailable,
        EmailAddressNotAvailable,
        NameNotAvailable,
        LinkedAccountAlreadyClaimed,
        NotAuthenticated,
        ExpiredAuthToken,
        ServiceUnavailable,
        ItemNotFound,
        NoRemainingUses,
        UsersAlreadyFriends,
        InvalidReceipt
    }

    public class PlayFabError
    {
        public int HttpCode;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;
    }
}
