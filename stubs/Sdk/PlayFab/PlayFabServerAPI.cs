// Stand-in for the PlayFab SDK: the server and admin calls the game's tools make, answered by the local cloud.
using System;
using PlayFab.ServerModels;
using User = PlayFab.PlayFabStandIn.User;

namespace PlayFab
{
    /// <summary>
    /// Unlike the SDK, which sends each call over the network to the PlayFab service, these calls
    /// run at once against PlayFabStandIn's in-memory cloud and report through the callbacks on a
    /// later frame. Only the title named by PlayFabStandIn.TitleId, with its SecretKey, is served.
    /// </summary>
    public static class PlayFabServerAPI
    {
        /// <summary>
        /// Server and admin calls go to the title PlayFabSettings.TitleId names, with its PlayFabSettings.DeveloperSecretKey.
        /// </summary>
        internal static void CheckSecret()
        {
            if (PlayFabSettings.TitleId != PlayFabStandIn.TitleId)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.ServiceUnavailable, "No title \"" + PlayFabSettings.TitleId + "\" is served on this machine", 503);
            }
            if (PlayFabSettings.DeveloperSecretKey != PlayFabStandIn.SecretKey)
            {
                throw PlayFabStandIn.Fail(PlayFabErrorCode.NotAuthenticated, "Must have PlayFabSettings.DeveloperSecretKey set to the title's secret key to call this method", 401);
            }
        }

        private static User Target(string playFabId)
        {
            CheckSecret();
            return PlayFabStandIn.FindUser(playFabId);
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserDataRequest, GetUserDataResult>(request, resultCallback, errorCallback, () =>
                new GetUserDataResult { Data = PlayFabStandIn.ReadData(Target(request.PlayFabId).Data, request.Keys, false) });
        }

        public static void GetUserReadOnlyData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetUserDataRequest, GetUserDataResult>(request, resultCallback, errorCallback, () =>
                new GetUserDataResult { Data = PlayFabStandIn.ReadData(Target(request.PlayFabId).ReadOnlyData, request.Keys, false) });
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<UpdateUserDataRequest, UpdateUserDataResult>(request, resultCallback, errorCallback, () =>
            {
                PlayFabStandIn.WriteData(Target(request.PlayFabId).Data, request.Data, request.Permission == UserDataPermission.Public);
                return new UpdateUserDataResult();
            });
        }

        public static void UpdateUserReadOnlyData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<UpdateUserDataRequest, UpdateUserDataResult>(request, resultCallback, errorCallback, () =>
            {
                PlayFabStandIn.WriteData(Target(request.PlayFabId).ReadOnlyData, request.Data, request.Permission == UserDataPermission.Public);
                return new UpdateUserDataResult();
            });
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<GetTitleDataRequest, GetTitleDataResult>(request, resultCallback, errorCallback, () =>
            {
                CheckSecret();
                return new GetTitleDataResult { Data = PlayFabStandIn.ReadTitleData(request.Keys) };
            });
        }

        /// <summary>
        /// A null value removes the key.
        /// </summary>
        public static void SetTitleData(SetTitleDataRequest request, Action<SetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<SetTitleDataRequest, SetTitleDataResult>(request, resultCallback, errorCallback, () =>
            {
                CheckSecret();
                if (string.IsNullOrEmpty(request.Key))
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                }
                PlayFabStandIn.SetTitleData(request.Key, request.Value);
                return new SetTitleDataResult();
            });
        }
    }

    public static class PlayFabAdminAPI
    {
        /// <summary>
        /// Finds one player by PlayFab id or title display name.
        /// </summary>
        public static void GetUserAccountInfo(AdminModels.LookupUserAccountInfoRequest request, Action<AdminModels.LookupUserAccountInfoResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandIn.Call<AdminModels.LookupUserAccountInfoRequest, AdminModels.LookupUserAccountInfoResult>(request, resultCallback, errorCallback, () =>
            {
                PlayFabServerAPI.CheckSecret();
                User user = PlayFabStandIn.State.Users.Find(u => (request.PlayFabId != null && u.PlayFabId == request.PlayFabId)
                    || (request.TitleDisplayName != null && u.DisplayName == request.TitleDisplayName));
                if (user == null)
                {
                    throw PlayFabStandIn.Fail(PlayFabErrorCode.AccountNotFound, "User not found", 404);
                }
                return new AdminModels.LookupUserAccountInfoResult { UserInfo = (AdminModels.UserAccountInfo)PlayFabStandIn.AccountInfo(user, new AdminModels.UserAccountInfo()) };
            });
        }
    }
}
