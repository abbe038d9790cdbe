/*
 * Sends PlayFab admin and server requests and hands each reply to a caller's callback. Each public
 * method builds a request, stores the callback in the field for that kind of call, and copies the
 * title ID and secret key from PlayerPrefs into the static PlayFabSettings before sending. The
 * matching reply handler logs the outcome and calls the stored callback, passing data or null for
 * reads and true or false for writes. Because there is one callback field per kind of call, a
 * second call made before the first reply arrives replaces the first callback. The user data calls
 * read userAccountInfo, so it has to be set first.
 */
using PlayFab;
using PlayFab.ServerModels;
using UnityEngine;

using System;
using System.Collections.Generic;

using Quavarel.Extensions;

namespace Quavarel.Utils
{
    using PlayFab = global::PlayFab;
    [Obsolete("PlayFabTools is slowly becoming obsolete. Look for KoPlayFabClient, KoPlayFabServer and KoPlayFabAdmin")]
    public class PlayFabTools
    {
        /// <summary>
        /// Read by the user data get and update methods for the target PlayFabId; this class never
        /// assigns it, so a caller must set it, for example from a GetUserWith lookup result.
        /// </summary>
        public PlayFab.AdminModels.UserAccountInfo userAccountInfo;
        protected string userDisplayName;

        /// <summary>
        /// Each field holds only the most recent callback for its kind of call, and each reply
        /// handler calls whatever is stored when the reply arrives. Both user lookups share the
        /// first field.
        /// </summary>
        protected Action<PlayFab.AdminModels.UserAccountInfo> getUserWithDisplayNameCallback;
        protected Action<Dictionary<string, string>> getReadonlyUserDataCallback;
        protected Action<Dictionary<string, string>> getUserDataCallback;
        protected Action<Dictionary<string, string>> getTitleDataCallback;
        protected Action<bool> updateReadonlyUserDataCallback;
        protected Action<bool> updateUserDataCallback;
        protected Action<bool> setTitleDataCallback;

        /// <summary>
        /// Kept in PlayerPrefs and saved on each set, so it persists between sessions; each request
        /// copies it into PlayFabSettings at call time, so a change here applies to the next call.
        /// </summary>
        public string TitleID
        {
            get { return PlayerPrefs.GetString("PlayFabTitleID"); }
            set
            {
                PlayerPrefs.SetString("PlayFabTitleID", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Stored the same way as TitleID and copied into PlayFabSettings.DeveloperSecretKey before
        /// every request.
        /// </summary>
        public string SecretKey
        {
            get { return PlayerPrefs.GetString("PlayFabSecretKey"); }
            set
            {
                PlayerPrefs.SetString("PlayFabSecretKey", value);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Looks up the account by PlayFab ID through the admin API; the reply goes through
        /// OnGetAccountInfoSuccessful or OnGetAccountInfoFailed, and on failure the callback
        /// receives null.
        /// </summary>
        public void GetUserWithPlayFabID(string playFabID, Action<PlayFab.AdminModels.UserAccountInfo> callback)
        {
            PlayFab.AdminModels.LookupUserAccountInfoRequest getAccountInfoRequest = new PlayFab.AdminModels.LookupUserAccountInfoRequest();
            getAccountInfoRequest.PlayFabId = playFabID;

            getUserWithDisplayNameCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabAdminAPI.GetUserAccountInfo(getAccountInfoRequest, OnGetAccountInfoSuccessful, OnGetAccountInfoFailed);
        }


        /// <summary>
        /// Same lookup as GetUserWithPlayFabID, but keyed by title display name, and it uses the
        /// same callback field.
        /// </summary>
        public void GetUserWithDisplayName(string displayName, Action<PlayFab.AdminModels.UserAccountInfo> callback)
        {
            PlayFab.AdminModels.LookupUserAccountInfoRequest getAccountInfoRequest = new PlayFab.AdminModels.LookupUserAccountInfoRequest();
            getAccountInfoRequest.TitleDisplayName = displayName;

            getUserWithDisplayNameCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabAdminAPI.GetUserAccountInfo(getAccountInfoRequest, OnGetAccountInfoSuccessful, OnGetAccountInfoFailed);
        }

        /// <summary>
        /// Uses the PlayFabId from userAccountInfo. The callback gets a dictionary of plain
        /// strings, or null on failure, so null means failure and an empty dictionary means no
        /// data.
        /// </summary>
        public void GetReadonlyUserData(Action<Dictionary<string, string>> callback)
        {
            GetUserDataRequest getUserDataRequest = new GetUserDataRequest();
            getUserDataRequest.PlayFabId = userAccountInfo.PlayFabId;

            getReadonlyUserDataCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabServerAPI.GetUserReadOnlyData(getUserDataRequest, OnGetReadonlyUserDataSuccessful, OnGetReadonlyUserDataFailed);
        }

        public void GetUserData(Action<Dictionary<string, string>> callback)
        {
            GetUserDataRequest getUserDataRequest = new GetUserDataRequest();
            getUserDataRequest.PlayFabId = userAccountInfo.PlayFabId;

            getUserDataCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabServerAPI.GetUserData(getUserDataRequest, OnGetUserDataSuccessful, OnGetUserDataFailed);
        }

        /// <summary>
        /// When keys is null, the request's Keys filter is left unset. Any earlier title data
        /// callback still waiting for its reply is replaced.
        /// </summary>
        public void GetTitleData(Action<Dictionary<string, string>> callback, List<string> keys = null)
        {
            GetTitleDataRequest getTitleDataRequest = new GetTitleDataRequest();
            getTitleDataRequest.Keys = keys;

            getTitleDataCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabServerAPI.GetTitleData(getTitleDataRequest, OnGetTitleDataSuccessful, OnGetTitleDataFailed);
        }

        /// <summary>
        /// Writes the given key and value pairs as read-only data for the user in userAccountInfo,
        /// with Private permission; the callback receives true on success and false on failure.
        /// </summary>
        public void UpdateReadonlyUserData(Dictionary<string, string> userData, Action<bool> callback)
        {
            UpdateUserDataRequest updateUserDataRequest = new UpdateUserDataRequest();
            updateUserDataRequest.Data = userData;
            updateUserDataRequest.Permission = UserDataPermission.Private;

            updateUserDataRequest.PlayFabId = userAccountInfo.PlayFabId;

            updateReadonlyUserDataCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabServerAPI.UpdateUserReadOnlyData(updateUserDataRequest,
                OnUpdateReadonlyUserDataSuccessful,
                OnUpdateReadonlyUserDataFailed);
        }

        /// <summary>
        /// Same as UpdateReadonlyUserData but writes the user's ordinary data through
        /// UpdateUserData.
        /// </summary>
        public void UpdateUserData(Dictionary<string, string> userData, Action<bool> callback)
        {
            UpdateUserDataRequest updateUserDataRequest = new UpdateUserDataRequest();
            updateUserDataRequest.Data = userData;
            updateUserDataRequest.Permission = UserDataPermission.Private;

            updateUserDataRequest.PlayFabId = userAccountInfo.PlayFabId;

            updateUserDataCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabServerAPI.UpdateUserData(updateUserDataRequest,
                OnUpdateUserDataSuccessful,
                OnUpdateUserDataFailed);
        }

        /// <summary>
        /// Sets a single title data key; the callback receives true or false when the reply
        /// arrives.
        /// </summary>
        public void SetTitleData(string key, string value, Action<bool> callback)
        {
            SetTitleDataRequest setTitleDataRequest = new SetTitleDataRequest();
            setTitleDataRequest.Key = key;
            setTitleDataRequest.Value = value;

            setTitleDataCallback = callback;

            PlayFabSettings.TitleId = TitleID;
            PlayFabSettings.DeveloperSecretKey = SecretKey;

            PlayFabServerAPI.SetTitleData(setTitleDataRequest,
                OnSetTitleDataSuccessful,
                OnSetTitleDataFailed);
        }

        #region Reply Delegates

        /// <summary>
        /// Handles replies to both user lookups. The log reads the display name from
        /// result.UserInfo.TitleInfo, then the full UserInfo goes to the callback.
        /// </summary>
        protected void OnGetAccountInfoSuccessful(PlayFab.AdminModels.LookupUserAccountInfoResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully got account information for user \"{0}\"", result.UserInfo.TitleInfo.DisplayName));

            if (getUserWithDisplayNameCallback != null) getUserWithDisplayNameCallback(result.UserInfo);
        }

        /// <summary>
        /// Passes null so callers of either lookup can tell failure from success.
        /// </summary>
        protected void OnGetAccountInfoFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to get account info. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (getUserWithDisplayNameCallback != null) getUserWithDisplayNameCallback(null);
        }

        protected void OnGetReadonlyUserDataSuccessful(GetUserDataResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully got readonly data for user \"{0}\"", result.Request.PlayFabId));

            if (getReadonlyUserDataCallback != null)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                // Copies each record's Value into a new dictionary so callers get plain strings.
                // The dictionary ForEach here is an extension from Quavarel.Extensions.
                result.Data.ForEach((key, value) => { data[key] = value.Value; });
                getReadonlyUserDataCallback(data);
            }
        }

        protected void OnGetReadonlyUserDataFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to get readonly data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (getReadonlyUserDataCallback != null) getReadonlyUserDataCallback(null);
        }

        protected void OnGetUserDataSuccessful(GetUserDataResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully got data for user \"{0}\"", result.Request.PlayFabId));

            if (getUserDataCallback != null)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                // Converts the records to plain strings the same way as the read-only handler
                // above.
                result.Data.ForEach((key, value) => { data[key] = value.Value; });

                getUserDataCallback(data);
            }
        }

        /// <summary>
        /// Title data already arrives as a string dictionary, so it is passed on without copying.
        /// </summary>
        protected void OnGetTitleDataSuccessful(GetTitleDataResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully got title data"));

            if (getTitleDataCallback != null) getTitleDataCallback(result.Data);
        }

        protected void OnGetTitleDataFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to get data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (getTitleDataCallback != null) getTitleDataCallback(null);
        }

        protected void OnGetUserDataFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to get data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (getUserDataCallback != null) getUserDataCallback(null);
        }

        /// <summary>
        /// The log uses the PlayFabId echoed back in result.Request.
        /// </summary>
        protected void OnUpdateReadonlyUserDataSuccessful(UpdateUserDataResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully updated readonly data for user \"{0}\"", result.Request.PlayFabId));

            if (updateReadonlyUserDataCallback != null) updateReadonlyUserDataCallback(true);
        }

        /// <summary>
        /// Each stored callback is checked for null, so a caller may pass null and skip the result.
        /// </summary>
        protected void OnUpdateReadonlyUserDataFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to update readonly data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (updateReadonlyUserDataCallback != null) updateReadonlyUserDataCallback(false);
        }

        protected void OnUpdateUserDataSuccessful(UpdateUserDataResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully updated data for user \"{0}\"", result.Request.PlayFabId));

            if (updateUserDataCallback != null) updateUserDataCallback(true);
        }

        protected void OnUpdateUserDataFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to update data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (updateUserDataCallback != null) updateUserDataCallback(false);
        }

        /// <summary>
        /// Reports only success; the title data reply carries nothing else that is passed on.
        /// </summary>
        protected void OnSetTitleDataSuccessful(SetTitleDataResult result)
        {
            KoLogger.Log("PlayFab", string.Format("[PlayFabTools] Successfully updated title data"));

            if (setTitleDataCallback != null) setTitleDataCallback(true);
        }


        /// <summary>
        /// Shares its log text with the other data failure handlers, so the log alone does not say
        /// which call failed.
        /// </summary>
        protected void OnSetTitleDataFailed(PlayFabError error)
        {
            KoLogger.LogError("PlayFab", string.Format("[PlayFabTools] Failed to update data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

            if (setTitleDataCallback != null) setTitleDataCallback(false);
        }

        #endregion
    }
}
