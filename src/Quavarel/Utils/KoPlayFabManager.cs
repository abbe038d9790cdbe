/*
 * Wraps the PlayFab client API for a Unity manager. It keeps local caches of the player's user
 * data, read-only data, title data, friends, leaderboards, statistics, catalogue and inventory,
 * and fills them from PlayFab responses. Most request methods store the caller's bool callback in
 * the callbacks dictionary under a RequestType and then fire the PlayFab call. A matching success
 * or failure handler then logs, updates the cache, routes errors through DealWithError and hands
 * the outcome to InvokeCallback. Login, link, display name, news and cloud script calls instead
 * run as coroutines on the KoPlayFabClient created by Initialize, which must run before any method
 * that touches ClientAPI. Each RequestType has one slot, so a second request of the same type
 * started before the first answers replaces the first one's callback.
 */
namespace Quavarel.Utils
{
	using global::PlayFab;
	using global::PlayFab.ClientModels;
	using Quavarel.Managers;
	using Quavarel.PlayFab;
	using Quavarel.Extensions;
	using PrideLin.Social;
	using System.Collections.Generic;
	using UnityEngine;

	/// <summary>
	/// Abstract base for a game's PlayFab manager; DerivedType is handed on to KoLoadableManager
	/// and must be a KoBaseMonoBehaviour that is also ILoadable. Being a MonoBehaviour is what lets
	/// it run the ClientAPI coroutines with StartCoroutine.
	/// </summary>
	public abstract class KoPlayFabManager<DerivedType> : KoLoadableManager<DerivedType>, ICloudSource, IOverlaySource where DerivedType : KoBaseMonoBehaviour, ILoadable
	{
		public const string CURRENCY_CODE_REAL_MONEY = "RM";
		public const string LOG_CATEGORY = "PlayFab";
		/// <summary>
		/// Event name that DealWithError dispatches whenever PlayFab reports AccountBanned for any
		/// request handled here, not only for logins.
		/// </summary>
		public const string LOGIN_FAILED_ACCOUNT_BANNED = "PlayFabLoginFailedAccountBanned";

		/// <summary>
		/// Keys of the callbacks dictionary; each value names one slot that holds at most one
		/// pending callback. The four leaderboard fetches all share GotLeaderboardData.
		/// </summary>
		protected enum RequestType
		{
			Login,
			SetDisplayName,
			LinkCustomID,
			GetUserInfo,
			DownloadNews,
			DownloadUserData,
			UploadUserData,
			DownloadReadOnlyUserData,
			DownloadTitleData,
			GotLeaderboardData,
			RunCloudScript,
			UploadScore,
			GetUserStatistics,
			GetCatalogueItems,
			GetInventoryItems,
			ConsumeInventoryItem,
			ValidateIOSReceipt,
			ValidateGooglePlayReceipt,
			GetFriends,
			AddFriend,
			RemoveFriend,
			SetFriendTags
		}

		[System.Obsolete("Use ClientAPI.RegisterPlayFabAccount instead")]
		public void RegisterPlayFabAccount(string username, string email, string password, System.Action<bool> callback = null)
		{
			// Five methods use the Login slot (this one and the four LogIn/LoginWith helpers), so
			// starting one before another answers replaces the earlier callback.
			callbacks[RequestType.Login] = callback;
			// StartCoroutine runs the client's request on this MonoBehaviour; ClientAPI is null
			// until Initialize runs, and calling through it before then throws a
			// NullReferenceException.
			StartCoroutine(ClientAPI.RegisterPlayFabAccount(username, email, password, OnLoginCallback));
		}

		[System.Obsolete("Use ClientAPI.LoginWithUsername instead")]
		public void LoginWithUsername(string username, string password, System.Action<bool> callback = null)
		{
			callbacks[RequestType.Login] = callback;
			StartCoroutine(ClientAPI.LoginWithUsername(username, password, OnLoginCallback));
		}

		[System.Obsolete("Use ClientAPI.LoginWithEmail instead")]
		public void LoginWithEmail(string email, string password, System.Action<bool> callback = null)
		{
			callbacks[RequestType.Login] = callback;
			StartCoroutine(ClientAPI.LoginWithEmail(email, password, OnLoginCallback));
		}

		[System.Obsolete("Use ClientAPI.LoginWithCustomID instead")]
		public void LogInStandalone(string customID = null, System.Action<bool> callback = null)
		{
			// A null customID is forwarded unchanged; what happens with it is decided inside
			// ClientAPI.LoginWithCustomID.
			callbacks[RequestType.Login] = callback;
			StartCoroutine(ClientAPI.LoginWithCustomID(customID, OnLoginCallback));
		}

		[System.Obsolete("Use ClientAPI.LoginWithKongregate instead")]
		public void LogInKongregate(System.Action<bool> callback = null)
		{
			// The Kongregate user ID and game auth token are read from KoKongregateMobileManager
			// at the moment of the call, so they must already be set for this login to use them.
			KoLogger.Log(LOG_CATEGORY, string.Format("Kong ID: {0}", KoKongregateMobileManager.userId));
			callbacks[RequestType.Login] = callback;
			StartCoroutine(ClientAPI.LoginWithKongregate(KoKongregateMobileManager.userId, KoKongregateMobileManager.gameAuthToken, OnLoginCallback));
		}

		[System.Obsolete("Use ClientAPI.LinkCustomID instead")]
		public void LinkCustomID(string customID, System.Action<bool> callback = null)
		{
			callbacks[RequestType.LinkCustomID] = callback;
			StartCoroutine(ClientAPI.LinkCustomID(customID, OnLinkCallback));
		}

		/// <summary>
		/// Completion handler for every Login-slot request; the returned PlayFab ID is ignored
		/// here, and success means only that error is null.
		/// </summary>
		protected void OnLoginCallback(string playFabID, PlayFabError error)
		{
			InvokeCallback(RequestType.Login, error == null);
		}

		/// <summary>
		/// Completion handler for LinkCustomID; reports success exactly when error is null.
		/// </summary>
		protected void OnLinkCallback(PlayFabError error)
		{
			InvokeCallback(RequestType.LinkCustomID, error == null);
		}

		/// <summary>
		/// Returns null for a missing key; the read-only cache stays empty until
		/// DownloadReadOnlyUserData or GetUserCombinedInfo fills it.
		/// </summary>
		public string GetReadOnlyUserData(string key)
		{
			string result = null;
			readonlyUserData.TryGetValue(key, out result);
			return result;
		}

		/// <summary>
		/// Returns null for a missing key; the title data cache is empty until DownloadTitleData
		/// succeeds.
		/// </summary>
		public string GetTitleData(string key)
		{
			string result = null;
			titleData.TryGetValue(key, out result);
			return result;
		}

		/// <summary>
		/// Requests every key of the player's data (Keys = null) and, on success, replaces the
		/// userData cache. When not logged in it logs and calls back false at once.
		/// </summary>
		public void DownloadUserData(System.Action<bool> callback = null)
		{
			if (IsLoggedIn)
			{
				GetUserDataRequest request = new GetUserDataRequest()
				{
					Keys = null,
					PlayFabId = playfabID
				};

				// The slot is written only after the login check passes, so a failed check leaves
				// any callback already pending in this slot untouched.
				callbacks[RequestType.DownloadUserData] = callback;
				PlayFabClientAPI.GetUserData(request, OnDownloadUserDataSuccessful, OnDownloadUserDataFailed);
			}
			else
			{
				KoLogger.LogError(LOG_CATEGORY, "[KoPlayFabManager] DownloadUserData: Not logged in");
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		/// <summary>
		/// Same flow as DownloadUserData, but it fills readonlyUserData from the player's read-only
		/// data.
		/// </summary>
		public void DownloadReadOnlyUserData(System.Action<bool> callback = null)
		{
			if (IsLoggedIn)
			{
				GetUserDataRequest request = new GetUserDataRequest()
				{
					Keys = null,
					PlayFabId = playfabID
				};

				callbacks[RequestType.DownloadReadOnlyUserData] = callback;
				PlayFabClientAPI.GetUserReadOnlyData(request, OnDownloadReadOnlyUserDataSuccessful, OnDownloadReadOnlyUserDataFailed);
			}
			else
			{
				KoLogger.LogError(LOG_CATEGORY, "[KoPlayFabManager] DownloadReadOnlyUserData: Not logged in");
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		/// <summary>
		/// Fetches all title data keys; the callback gets false at once if the player is not logged
		/// in.
		/// </summary>
		public void DownloadTitleData(System.Action<bool> callback = null)
		{
			if (IsLoggedIn)
			{
				GetTitleDataRequest request = new GetTitleDataRequest()
				{
					Keys = null
				};

				callbacks[RequestType.DownloadTitleData] = callback;
				PlayFabClientAPI.GetTitleData(request, OnDownloadTitleDataSuccessful, OnDownloadTitleDataFailed);
			}
			else
			{
				KoLogger.LogError(LOG_CATEGORY, "[KoPlayFabManager] DownloadTitleData: Not logged in");
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		/// <summary>
		/// Uploads customTitleData when one is given, otherwise the whole userData cache, as
		/// Private data. PushSaveAtPath and PushSaveData pass only the changed keys and a null
		/// callback, which overwrites any callback still pending in the UploadUserData slot.
		/// </summary>
		public void UploadUserData(System.Action<bool> callback = null, Dictionary<string, string> customTitleData = null)
		{
			if (IsLoggedIn)
			{
				UpdateUserDataRequest request = new UpdateUserDataRequest()
				{
					Data = customTitleData ?? userData,
					Permission = UserDataPermission.Private
				};

				callbacks[RequestType.UploadUserData] = callback;
				PlayFabClientAPI.UpdateUserData(request, OnUploadUserDataSuccessful, OnUploadUserDataFailed);
			}
			else
			{
				KoLogger.LogError(LOG_CATEGORY, "[KoPlayFabManager] UploadUserData: Not logged in");
				if (callback != null)
				{
					callback(false);
				}
			}
		}

		/// <summary>
		/// Reads only the local userData cache and makes no request, so the value is whatever the
		/// last download, push or combined-info result left there.
		/// </summary>
		public string GetSaveAtPath(string path)
		{
			string result = null;
			userData.TryGetValue(path, out result);
			return result;
		}

		/// <summary>
		/// Writes the value into the cache and uploads just that one key. Example: with the cache
		/// {a:1, b:2}, PushSaveAtPath("b", "3") leaves the cache as {a:1, b:3} and uploads only
		/// {b:3}. When not logged in nothing happens, and the cache is not written either.
		/// </summary>
		public void PushSaveAtPath(string path, string data)
		{
			if (IsLoggedIn)
			{
				userData[path] = data;

				// A fresh one-entry dictionary is built so the upload sends this key alone rather
				// than the whole cache.
				var customData = new Dictionary<string, string>();
				customData.Add(path, data);

				UploadUserData(null, customData);
			}
		}

		/// <summary>
		/// Merges data into the cache key by key, then uploads the caller's own dictionary, so only
		/// those keys are sent. Does nothing when not logged in.
		/// </summary>
		public void PushSaveData(Dictionary<string, string> data)
		{
			if (IsLoggedIn)
			{
				data.ForEach((key, value) => { userData[key] = value; });
				UploadUserData(null, data);
			}
		}

		/// <summary>
		/// Returns the live cache, not a copy, so a caller's edits change userData. A later
		/// download or combined-info result replaces the dictionary, and an earlier reference then
		/// stops tracking it.
		/// </summary>
		public Dictionary<string, string> GetSaveData()
		{
			return userData;
		}

		/// <summary>
		/// Overlay values come straight from the cached title data; derived managers can override
		/// this to use another source.
		/// </summary>
		public virtual string GetDataOverlay(string key)
		{
			return GetTitleData(key);
		}

		#region Download & Upload User Data
		/// <summary>
		/// Parses the PlayFab result items back into a Dictionary
		/// </summary>
		protected void OnDownloadUserDataSuccessful(GetUserDataResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully downloaded user data"));

			// A new dictionary replaces the old one, so keys the server no longer holds disappear
			// from the cache instead of lingering.
			userData = new Dictionary<string, string>();

			// for each successfully parse record you add to our data dictionary
			result.Data.ForEach((key, value) => { userData[key] = value.Value; });

			InvokeCallback(RequestType.DownloadUserData, true);
		}

		protected void OnDownloadUserDataFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to download user data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.DownloadUserData, false);
		}

		protected void OnDownloadTitleDataSuccessful(GetTitleDataResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully downloaded title"));

			// The result's dictionary becomes the cache itself, with no copy, and replaces all
			// earlier title data at once.
			titleData = result.Data;

			InvokeCallback(RequestType.DownloadTitleData, true);
		}

		protected void OnDownloadTitleDataFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to download title data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.DownloadTitleData, false);
		}

		protected void OnUploadUserDataSuccessful(UpdateUserDataResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully uploaded user data"));

			InvokeCallback(RequestType.UploadUserData, true);
		}

		protected void OnUploadUserDataFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to upload user data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.UploadUserData, false);
		}

		protected void OnDownloadReadOnlyUserDataSuccessful(GetUserDataResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully downloaded readonly user data"));

			// Built fresh, like userData, so read-only keys removed on the server drop out of the
			// cache.
			readonlyUserData = new Dictionary<string, string>();

			result.Data.ForEach((key, value) => { readonlyUserData[key] = value.Value; });

			InvokeCallback(RequestType.DownloadReadOnlyUserData, true);
		}

		protected void OnDownloadReadOnlyUserDataFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to download readonly user data. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.DownloadReadOnlyUserData, false);
		}
		#endregion

		#region Cloud Script
		public delegate void CloudScriptResultDelegate(ExecuteCloudScriptResult result);
		public delegate void CloudScriptErrorDelegate(PlayFabError error);
		/// <summary>
		/// Runs the named cloud script through ClientAPI as a coroutine, with no RequestType slot
		/// involved, so concurrent scripts keep their own callbacks. successCallback runs only when
		/// a result came back; otherwise errorCallback gets the error if there is one.
		/// </summary>
		public void RunCloudScript(string scriptName, object parameter = null, CloudScriptResultDelegate successCallback = null, CloudScriptErrorDelegate errorCallback = null)
		{
			StartCoroutine(ClientAPI.ExecuteCloudScript(scriptName, parameter, false, (ExecuteCloudScriptResult result, PlayFabError error) =>
			{
				// If a result exists but successCallback is null, control falls to the error
				// branch, which does nothing unless error is also set, so the outcome is dropped.
				if (result != null && successCallback != null)
				{
					successCallback(result);
				}
				else if (error != null && errorCallback != null)
				{
					errorCallback(error);
				}
			}));
		}
		#endregion

		#region Helper Functions

		/// <summary>
		/// Central error hook for every failure handler here and, through Initialize, for
		/// ClientAPI's ErrorOccuredEvent. A null error is ignored, and AccountBanned is the only
		/// code that dispatches an event. It is virtual so derived managers can react to further
		/// codes.
		/// </summary>
		protected virtual void DealWithError(PlayFabError error)
		{
			if(error == null)
			{
				return;
			}
			
			switch (error.Error)
			{
				case PlayFabErrorCode.AccountBanned:
					KoEvents.DispatchEvent(LOGIN_FAILED_ACCOUNT_BANNED);
					break;
			}
		}
		#endregion

		#region Get Friends
		/// <summary>
		/// Holds only the latest GetPlayFabIDsFromKongIDs callback; it is kept after use, and a
		/// second call replaces it.
		/// </summary>
		System.Action<List<KongregatePlayFabIdPair>> getKongIDsCallback;

		/// <summary>
		/// Maps Kongregate IDs to PlayFab IDs; the callback receives the result's pair list, or
		/// null on failure. No login check is made before sending.
		/// </summary>
		public void GetPlayFabIDsFromKongIDs(List<string> kongIDs, System.Action<List<KongregatePlayFabIdPair>> callback = null)
		{
			var request = new GetPlayFabIDsFromKongregateIDsRequest()
			{
				KongregateIDs = kongIDs
			};

			getKongIDsCallback = callback;
			PlayFabClientAPI.GetPlayFabIDsFromKongregateIDs(request, OnGetPlayFabIDsFromKongSuccessful, OnGetPlayFabIDsFromKongFailed);
		}

		protected void OnGetPlayFabIDsFromKongSuccessful(GetPlayFabIDsFromKongregateIDsResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully downloaded PlayFab IDs from Kong IDs"));

			if (getKongIDsCallback != null)
			{
				getKongIDsCallback(result.Data);
			}
		}

		protected void OnGetPlayFabIDsFromKongFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to PlayFab IDs from Kong IDs. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			if (getKongIDsCallback != null)
			{
				getKongIDsCallback(null);
			}
		}


		/// <summary>
		/// Replaced by the server's list on success and cleared on failure, so a failed fetch
		/// leaves no earlier friends behind.
		/// </summary>
		public List<FriendInfo> friends = new List<FriendInfo>();
		/// <summary>
		/// A null flag leaves that include option unset in the request.
		/// </summary>
		public void GetFriendsList(bool? includeSteamFriends = null, bool? includeFacebookFriends = null, System.Action<bool> callback = null)
		{
			var request = new GetFriendsListRequest()
			{
				IncludeSteamFriends = includeSteamFriends,
				IncludeFacebookFriends = includeFacebookFriends
			};
			
			callbacks[RequestType.GetFriends] = callback;
			PlayFabClientAPI.GetFriendsList(request, OnGetFriendsSuccessful, OnGetFriendsFailed);
		}

		/// <summary>
		/// The change is made on the server only; the local friends list stays as it was until
		/// GetFriendsList runs again.
		/// </summary>
		public void AddFriend(string friendPlayFabID, System.Action<bool> callback = null)
		{
			var request = new AddFriendRequest()
			{
				FriendPlayFabId = friendPlayFabID
			};
			
			callbacks[RequestType.AddFriend] = callback;
			PlayFabClientAPI.AddFriend(request, OnAddFriendSuccessful, OnAddFriendFailed);
		}

		/// <summary>
		/// Like AddFriend, this leaves the local friends list unchanged.
		/// </summary>
		public void RemoveFriend(string friendPlayFabID, System.Action<bool> callback = null)
		{
			var request = new RemoveFriendRequest()
			{
				FriendPlayFabId = friendPlayFabID
			};
			
			callbacks[RequestType.RemoveFriend] = callback;
			PlayFabClientAPI.RemoveFriend(request, OnRemoveFriendSuccessful, OnRemoveFriendFailed);
		}

		/// <summary>
		/// The tags are forwarded as given; the local friends list is not updated here.
		/// </summary>
		public void SetFriendTags(string friendPlayFabID, List<string> tags, System.Action<bool> callback = null)
		{
			var request = new SetFriendTagsRequest()
			{
				FriendPlayFabId = friendPlayFabID,
        		Tags = tags
			};
			
			callbacks[RequestType.SetFriendTags] = callback;
			PlayFabClientAPI.SetFriendTags(request, OnSetFriendTagsSuccessful, OnSetFriendTagsFailed);
		}

		protected void OnGetFriendsSuccessful(GetFriendsListResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully download friends list"));

			friends = result.Friends;

			InvokeCallback(RequestType.GetFriends, true);
		}
		
		protected void OnGetFriendsFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to download friends list. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			// Clears the existing list in place, so any caller holding a reference to it sees it
			// empty as well.
			friends.Clear();

			DealWithError(error);

			InvokeCallback(RequestType.GetFriends, false);
		}
		
		protected void OnAddFriendSuccessful(AddFriendResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully added friend"));

			InvokeCallback(RequestType.AddFriend, true);
		}
		
		protected void OnAddFriendFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to add friend. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.AddFriend, false);
		}
		
		protected void OnRemoveFriendSuccessful(RemoveFriendResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully removed friend"));

			InvokeCallback(RequestType.RemoveFriend, true);
		}
		
		protected void OnRemoveFriendFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to remove friend. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.RemoveFriend, false);
		}
		
		protected void OnSetFriendTagsSuccessful(SetFriendTagsResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully set friend tags"));

			InvokeCallback(RequestType.SetFriendTags, true);
		}
		
		protected void OnSetFriendTagsFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to set friend tags. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.SetFriendTags, false);
		}
		#endregion

		#region Leaderboard

		/// <summary>
		/// Each cache holds the last result of its own fetch method and stays null until that fetch
		/// succeeds.
		/// </summary>
		List<PlayerLeaderboardEntry> leaderboard;
		List<PlayerLeaderboardEntry> leaderboardAroundUser;
		List<PlayerLeaderboardEntry> friendLeaderboard;
		List<PlayerLeaderboardEntry> friendLeaderboardAroundUser;

		/// <summary>
		/// Set from the last GetUserStatistics result; null before then.
		/// </summary>
		public Dictionary<string, int> userStatistics;

		/// <summary>
		/// Each getter builds a fresh array on every access, or returns null before the first
		/// success, so callers cannot change the cached list.
		/// </summary>
		public PlayerLeaderboardEntry[] Leaderboard { get { return leaderboard != null ? leaderboard.ToArray() : null; } }
		public PlayerLeaderboardEntry[] LeaderboardAroundUser { get { return leaderboardAroundUser != null ? leaderboardAroundUser.ToArray() : null; } }
		public PlayerLeaderboardEntry[] FriendLeaderboard { get { return friendLeaderboard != null ? friendLeaderboard.ToArray() : null; } }
		public PlayerLeaderboardEntry[] FriendLeaderboardAroundUser { get { return friendLeaderboardAroundUser != null ? friendLeaderboardAroundUser.ToArray() : null; } }

		/// <summary>
		/// Sends a one-entry statistics update that sets the named statistic to score. Its handlers
		/// call the UploadScore slot directly rather than through InvokeCallback, so the callback
		/// stays in the slot after it runs.
		/// </summary>
		public void SubmitScore(string leaderboardName, int score, System.Action<bool> callback = null)
		{
			callbacks[RequestType.UploadScore] = callback;
			PlayFabClientAPI.UpdateUserStatistics(new UpdateUserStatisticsRequest() { UserStatistics = new Dictionary<string, int> { { leaderboardName, score } } }, OnScoreUploaded, OnScoreFailedToUpload);
		}

		/// <summary>
		/// All four leaderboard fetches share the GotLeaderboardData slot. Example: if
		/// GetLeaderboardAroundUser starts before GetLeaderboard answers, the first reply fills
		/// leaderboard and calls the second caller's callback, and the second reply calls that
		/// callback again.
		/// </summary>
		public void GetLeaderboard(string leaderboardName, int startingPosition = 0, int maxCount = 100, System.Action<bool> callback = null)
		{
			callbacks[RequestType.GotLeaderboardData] = callback;
			// With the defaults, StartPosition 0 and MaxResultsCount 100 ask for up to 100 entries
			// from the top.
			PlayFabClientAPI.GetLeaderboard(new GetLeaderboardRequest() { StatisticName = leaderboardName, StartPosition = startingPosition, MaxResultsCount = maxCount }, OnLeaderboardDataRetrieved, OnLeaderboardDataFailed);
		}

		public void GetLeaderboardAroundUser(string leaderboardName, int maxCount = 100, System.Action<bool> callback = null)
		{
			callbacks[RequestType.GotLeaderboardData] = callback;
			PlayFabClientAPI.GetLeaderboardAroundCurrentUser(new GetLeaderboardAroundCurrentUserRequest() { StatisticName = leaderboardName, MaxResultsCount = maxCount }, OnLeaderboardAroundUserRetrieved, OnLeaderboardDataFailed);
		}

		/// <summary>
		/// The friend flags default to true here, unlike GetFriendsList, where null leaves them
		/// unset.
		/// </summary>
		public void GetFriendLeaderboard(string leaderboardName, int startingPosition = 0, int maxCount = 100, bool includeFacebookFriends = true, bool includeSteamFriends = true, System.Action<bool> callback = null)
		{
			callbacks[RequestType.GotLeaderboardData] = callback;
			PlayFabClientAPI.GetFriendLeaderboard(new GetFriendLeaderboardRequest() { StatisticName = leaderboardName, StartPosition = startingPosition, MaxResultsCount = maxCount, IncludeFacebookFriends = includeFacebookFriends, IncludeSteamFriends = includeSteamFriends }, OnFriendLeaderboardDataRetrieved, OnLeaderboardDataFailed);
		}

		public void GetFriendLeaderboardAroundUser(string leaderboardName, int maxCount = 100, bool includeFacebookFriends = true, bool includeSteamFriends = true, System.Action<bool> callback = null)
		{
			callbacks[RequestType.GotLeaderboardData] = callback;
			PlayFabClientAPI.GetFriendLeaderboardAroundCurrentUser(new GetFriendLeaderboardAroundCurrentUserRequest() { StatisticName = leaderboardName, MaxResultsCount = maxCount, IncludeFacebookFriends = includeFacebookFriends, IncludeSteamFriends = includeSteamFriends }, OnFriendLeaderboardAroundUserRetrieved, OnLeaderboardDataFailed);
		}

		public void GetUserStatistics(System.Action<bool> callback = null)
		{
			var request = new GetUserStatisticsRequest();

			callbacks[RequestType.GetUserStatistics] = callback;
			PlayFabClientAPI.GetUserStatistics(request, OnGetUserStatisticsSuccessful, OnGetUserStatisticsFailed);
		}

		/// <summary>
		/// Reads the slot through the indexer; SubmitScore writes that key before sending, so it
		/// exists when this runs.
		/// </summary>
		private void OnScoreUploaded(UpdateUserStatisticsResult result)
		{
			KoLogger.Log(LOG_CATEGORY, "Score submitted");
			if (callbacks[RequestType.UploadScore] != null)
			{
				callbacks[RequestType.UploadScore](true);
			}
		}

		private void OnScoreFailedToUpload(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, "Score failed to submit: " + error.Error + " : " + error.ErrorMessage + " : " + error.ErrorDetails);
			DealWithError(error);
			if (callbacks[RequestType.UploadScore] != null)
			{
				callbacks[RequestType.UploadScore](false);
			}
		}

		/// <summary>
		/// Copies the entries into a new list, so the cache does not share the response's list.
		/// </summary>
		private void OnLeaderboardDataRetrieved(GetLeaderboardResult result)
		{
			leaderboard = new List<PlayerLeaderboardEntry>(result.Leaderboard);
			if (callbacks[RequestType.GotLeaderboardData] != null)
			{
				callbacks[RequestType.GotLeaderboardData](true);
			}
		}

		private void OnLeaderboardAroundUserRetrieved(GetLeaderboardAroundCurrentUserResult result)
		{
			leaderboardAroundUser = new List<PlayerLeaderboardEntry>(result.Leaderboard);
			if (callbacks[RequestType.GotLeaderboardData] != null)
			{
				callbacks[RequestType.GotLeaderboardData](true);
			}
		}

		private void OnFriendLeaderboardDataRetrieved(GetLeaderboardResult result)
		{
			friendLeaderboard = new List<PlayerLeaderboardEntry>(result.Leaderboard);
			if (callbacks[RequestType.GotLeaderboardData] != null)
			{
				callbacks[RequestType.GotLeaderboardData](true);
			}
		}

		private void OnFriendLeaderboardAroundUserRetrieved(GetFriendLeaderboardAroundCurrentUserResult result)
		{
			friendLeaderboardAroundUser = new List<PlayerLeaderboardEntry>(result.Leaderboard);
			if (callbacks[RequestType.GotLeaderboardData] != null)
			{
				callbacks[RequestType.GotLeaderboardData](true);
			}
		}

		/// <summary>
		/// Shared failure handler for all four leaderboard fetches; no cache is cleared, so earlier
		/// results stay readable.
		/// </summary>
		private void OnLeaderboardDataFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, "Leaderboard failed to load: " + error.Error + " : " + error.ErrorMessage + " : " + error.ErrorDetails);
			DealWithError(error);
			if (callbacks[RequestType.GotLeaderboardData] != null)
			{
				callbacks[RequestType.GotLeaderboardData](false);
			}
		}

		protected void OnGetUserStatisticsSuccessful(GetUserStatisticsResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully got user statistics"));

			userStatistics = result.UserStatistics;

			InvokeCallback(RequestType.GetUserStatistics, true);
		}

		protected void OnGetUserStatisticsFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to get user statistics. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.GetUserStatistics, false);
		}
		#endregion

		#region Inventory
		/// <summary>
		/// Stores the PlayFab Catalog items by the PlayFab Catalog version
		/// </summary>
		public Dictionary<string, List<CatalogItem>> catalogueItems = new Dictionary<string, List<CatalogItem>>();
		/// <summary>
		/// Replaced wholesale by GetInventoryItems, or by a non-empty inventory from
		/// GetUserCombinedInfo.
		/// </summary>
		public List<ItemInstance> inventoryItems = new List<ItemInstance>();

		/// <summary>
		/// Searches the catalogue for an item with a particular ID
		/// </summary>
		/// <returns>The catalogue item.</returns>
		/// <param name="itemID">Item ID.</param>
		/// <param name="catalogueID">Catalogue ID.</param>
		public CatalogItem FindCatalogueItem(string itemID, string catalogueID = null)
		{
			CatalogItem result = null;

			// With a catalogue ID, only that catalogue's list is scanned, and a missing catalogue
			// gives null. Example: if catalogues A and B both hold item sword,
			// FindCatalogueItem("sword", "B") returns B's entry.
			if (!string.IsNullOrEmpty(catalogueID))
			{
				List<CatalogItem> items = null;
				if (catalogueItems.TryGetValue(catalogueID, out items))
				{
					for (int index = 0; index < items.Count; ++index)
					{
						if (items[index].ItemId == itemID)
						{
							result = items[index];
							break;
						}
					}
				}
			}
			else
			{
				// Without an ID, every cached catalogue is scanned in the dictionary's enumeration
				// order and the first match wins, so with A and B both holding sword the result
				// depends on that order. The empty-string catalogue stored for a null version is
				// reachable only through this branch.
				foreach (var itemList in catalogueItems.Values)
				{
					// Stops moving on to further catalogues once the inner loop has found a match.
					if (result != null)
						break;

					for (int index = 0; index < itemList.Count; ++index)
					{
						if (itemList[index].ItemId == itemID)
						{
							result = itemList[index];
							break;
						}
					}
				}
			}
			return result;
		}


		/// <summary>
		/// Retrieves item data for all items in the catalogue with the provided name
		/// </summary>
		public void GetCatalogueItems(string catalogue, System.Action<bool> callback = null)
		{
			// A null catalogue name is sent as-is; the success handler then files that result
			// under the empty string.
			var request = new GetCatalogItemsRequest()
			{
				CatalogVersion = catalogue
			};

			callbacks[RequestType.GetCatalogueItems] = callback;
			PlayFabClientAPI.GetCatalogItems(request, OnGetCatalogueItemsSuccessful, OnGetCatalogueItemsFailed);
		}

		/// <summary>
		/// Retrieves all inventory items for the current user
		/// </summary>
		public void GetInventoryItems(System.Action<bool> callback = null)
		{
			var request = new GetUserInventoryRequest();

			callbacks[RequestType.GetInventoryItems] = callback;
			PlayFabClientAPI.GetUserInventory(request, OnGetInventoryItemsSuccessful, OnGetInventoryItemsFailed);
		}

		protected void OnGetCatalogueItemsSuccessful(GetCatalogItemsResult result)
		{
			// The catalogue name is read back from the request echoed in the result, because one
			// handler serves every GetCatalogueItems call. Fetches of different catalogues
			// therefore land under their own keys, though only the latest callback is kept.
			string catalogueName = (result.Request as GetCatalogItemsRequest).CatalogVersion;
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully downloaded catalogue items for catalogue \"{0}\"", catalogueName));

			// Null maps to the empty-string key because a Dictionary key cannot be null; fetching
			// the same catalogue again replaces its list.
			catalogueItems[catalogueName ?? string.Empty] = result.Catalog;

			InvokeCallback(RequestType.GetCatalogueItems, true);
		}

		protected void OnGetCatalogueItemsFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to download catalogue items. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.GetCatalogueItems, false);
		}

		protected void OnGetInventoryItemsSuccessful(GetUserInventoryResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully downloaded inventory items"));

			inventoryItems = result.Inventory;

			InvokeCallback(RequestType.GetInventoryItems, true);
		}

		protected void OnGetInventoryItemsFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to get inventory items. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.GetInventoryItems, false);
		}

		/// <summary>
		/// Reports through the ConsumeInventoryItem slot; the remaining-uses count is only logged,
		/// and the inventory cache is not touched.
		/// </summary>
		protected void OnConsumeInventoryItemSuccessful(ConsumeItemResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully consumed item {0}, {1} uses remaining", result.ItemInstanceId, result.RemainingUses));

			InvokeCallback(RequestType.ConsumeInventoryItem, true);
		}

		protected void OnConsumeInventoryItemFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to consume inventory item. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.ConsumeInventoryItem, false);
		}

		#region Receipts

		/// <summary>
		/// PurchasePrice is an int here, while the Google Play variant takes an optional uint; both
		/// are forwarded exactly as given.
		/// </summary>
		public void ValidateIOSReceipt(string receiptData, string currencyCode, int purchasePrice, System.Action<bool> callback = null)
		{
			var request = new ValidateIOSReceiptRequest()
			{
				ReceiptData = receiptData,
				CurrencyCode = currencyCode,
				PurchasePrice = purchasePrice
			};

			callbacks[RequestType.ValidateIOSReceipt] = callback;
			PlayFabClientAPI.ValidateIOSReceipt(request, OnValidateIOSReceiptSuccessful, OnValidateIOSReceiptFailed);
		}

		public void ValidateGooglePlayReceipt(string jsonReceipt, string signature, string currencyCode, uint? purchasePrice = null, System.Action<bool> callback = null)
		{
			var request = new ValidateGooglePlayPurchaseRequest()
			{
				ReceiptJson = jsonReceipt,
				Signature = signature,
				CurrencyCode = currencyCode,
				PurchasePrice = purchasePrice
			};

			callbacks[RequestType.ValidateGooglePlayReceipt] = callback;
			PlayFabClientAPI.ValidateGooglePlayPurchase(request, OnValidateAndroidReceiptSuccessful, OnValidateAndroidReceiptFailed);
		}

		protected void OnValidateIOSReceiptSuccessful(ValidateIOSReceiptResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully validated iOS Purchase Receipt"));

			InvokeCallback(RequestType.ValidateIOSReceipt, true);
		}

		protected void OnValidateIOSReceiptFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to validate iOS Purchase Receipt. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.ValidateIOSReceipt, false);
		}

		protected void OnValidateAndroidReceiptSuccessful(ValidateGooglePlayPurchaseResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Successfully validated Android Purchase Receipt"));

			InvokeCallback(RequestType.ValidateGooglePlayReceipt, true);
		}

		protected void OnValidateAndroidReceiptFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to validate Android Purchase Receipt. Error ({0}) \"{1}\"", error.Error, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.ValidateGooglePlayReceipt, false);
		}
		#endregion
		#endregion

		/// <summary>
		/// Set from a combined-info response that includes account title info; null until then.
		/// </summary>
		public UserTitleInfo TitleInfo { get; protected set; }
		/// <summary>
		/// Local cache of the player's private key/value data, shared by the download, upload and
		/// save-path methods.
		/// </summary>
		public Dictionary<string, string> userData = new Dictionary<string, string>();
		protected Dictionary<string, string> readonlyUserData = new Dictionary<string, string>();
		protected Dictionary<string, string> titleData = new Dictionary<string, string>();

		/// <summary>
		/// One pending callback per RequestType; InvokeCallback clears a slot before firing it, so
		/// through that path each stored callback runs at most once.
		/// </summary>
		protected Dictionary<RequestType, System.Action<bool>> callbacks = new Dictionary<RequestType, System.Action<bool>>();

		/// <summary>
		/// Null until Initialize runs; the properties below read login state, PlayFab ID, ban flag
		/// and news through it.
		/// </summary>
		public KoPlayFabClient ClientAPI { get; protected set; }
		public string TitleID { get { return titleID; } }
		/// <summary>
		/// Null while ClientAPI is null, so requests built before Initialize carry a null PlayFab
		/// ID.
		/// </summary>
		public string playfabID { get { return ClientAPI != null ? ClientAPI.PlayFabID : null; } }
		/// <summary>
		/// False before Initialize, so the download and upload methods report failure instead of
		/// calling into a null client.
		/// </summary>
		public bool IsLoggedIn { get { return ClientAPI != null && ClientAPI.IsLoggedIn; } }
		public bool IsBanned { get { return ClientAPI != null && ClientAPI.IsBanned; } }
		public TitleNewsItem[] TitleNews { get { return ClientAPI != null ? ClientAPI.TitleNews : null; } }

		// Required
		[Tooltip("Required. The PlayFab Title ID for this title")]
		public string titleID;

		// Optional
		[Tooltip("Optional. The PlayFab Title ID for this title")]
		public string developementTitleID;

		// Optional
		[Tooltip("Optional. The PlayFab secret developer key for Server and Admin requests")]
		public string secretKey;

		/// <summary>
		/// Creates the client for titleID and subscribes DealWithError to its error event, so
		/// coroutine-based calls get the same ban handling as the direct PlayFab calls. It must run
		/// before any method that uses ClientAPI.
		/// </summary>
		public virtual void Initialize()
		{
			ClientAPI = new KoPlayFabClient(TitleID);
			ClientAPI.ErrorOccuredEvent += DealWithError;
		}

		/// <summary>
		/// Always asks for account info, so that TitleInfo can be filled; other parts are requested
		/// only when their flag is set, and null leaves a flag unset. Unlike the download methods,
		/// this makes no login check.
		/// </summary>
		public void GetUserCombinedInfo(System.Action<bool> callback = null, bool? getInventory = null, bool? getUserData = null, bool? getVirtualCurrency = null, bool? getReadOnlyData = null)
		{
			var request = new GetUserCombinedInfoRequest()
			{
				PlayFabId = playfabID,
				GetInventory = getInventory,
				GetUserData = getUserData,
				GetVirtualCurrency = getVirtualCurrency,
				GetReadOnlyData = getReadOnlyData,
				GetAccountInfo = true
			};

			callbacks[RequestType.GetUserInfo] = callback;
			PlayFabClientAPI.GetUserCombinedInfo(request, OnGetUserCombinedInfoSuccessful, OnGetUserCombinedInfoFailed);
		}

		[System.Obsolete("Use ClientAPI.SetDisplayName instead")]
		public void SetDisplayName(string displayName, System.Action<bool> callback = null)
		{
			callbacks[RequestType.SetDisplayName] = callback;
			StartCoroutine(ClientAPI.SetDisplayName(displayName, OnSetDisplayNameCallback));
		}

		[System.Obsolete("Use ClientAPI.DownloadTitleNews instead")]
		public void DownloadTitleNews(System.Action<bool> callback = null)
		{
			callbacks[RequestType.DownloadNews] = callback;
			// The caller's callback stays in the DownloadNews slot and the client receives
			// OnDownloadTitleNewsCallback instead; the news itself is read afterward through
			// TitleNews.
			StartCoroutine(ClientAPI.DownloadTitleNews(callback: OnDownloadTitleNewsCallback));
		}

		/// <summary>
		/// Clears the slot of this request type, then fires its pending callback, so a later response
		/// of the same type cannot call it again. A missing slot or a null callback is skipped
		/// silently.
		/// </summary>
		protected void InvokeCallback(RequestType type, bool result)
		{
			System.Action<bool> action = null;
			if (callbacks != null && callbacks.TryGetValue(type, out action))
			{
				// The slot is cleared before the callback runs, so a callback that starts a new
				// request of the same type keeps its new callback.
				callbacks[type] = null;
				if (action != null)
				{
					action(result);
				}
			}
		}

		protected void OnSetDisplayNameCallback(string displayName, PlayFabError error)
		{
			// Updates the cached name only once combined info has supplied a TitleInfo; otherwise
			// just the callback reports the outcome.
			if (TitleInfo != null)
			{
				TitleInfo.DisplayName = displayName;
			}

			InvokeCallback(RequestType.SetDisplayName, error == null);
		}

		protected void OnDownloadTitleNewsCallback(TitleNewsItem[] titleNews, PlayFabError error)
		{
			InvokeCallback(RequestType.DownloadNews, error == null);
		}

		protected void OnGetUserCombinedInfoSuccessful(GetUserCombinedInfoResult result)
		{
			KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Downloaded user combined info successfully"));

			// Each section replaces its cache only when it is present and non-empty. Example: if
			// userData holds {a:1} and the response has an empty Data map, the cache keeps {a:1},
			// while a response with {b:2} leaves just {b:2}.
			if (result.Data != null
				&& result.Data.Count > 0)
			{
				KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Downloaded user's data"));

				userData = new Dictionary<string, string>();

				result.Data.ForEach((key, value) => { userData[key] = value.Value; });
			}

			if (result.ReadOnlyData != null
				&& result.ReadOnlyData.Count > 0)
			{
				KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Downloaded user's readonly data"));

				readonlyUserData = new Dictionary<string, string>();

				result.ReadOnlyData.ForEach((key, value) => { readonlyUserData[key] = value.Value; });
			}

			if (result.Inventory != null
				&& result.Inventory.Count > 0)
			{
				KoLogger.Log(LOG_CATEGORY, string.Format("[KoPlayFabManager] Downloaded user's inventory"));

				inventoryItems = result.Inventory;
			}

			if (result.VirtualCurrency != null
				&& result.VirtualCurrency.Count > 0)
			{
				// Virtual currency balances are noticed but not stored anywhere.
				KoLogger.LogWarning(LOG_CATEGORY, string.Format("[KoPlayFabManager] Downloaded user's virtual currencies but nothing is setup to use them"));
			}

			// The callback still reports true when title info is missing; only the error log
			// records that case.
			if (result.AccountInfo != null
				&& result.AccountInfo.TitleInfo != null)
			{
				TitleInfo = result.AccountInfo.TitleInfo;
			}
			else
			{
				KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Unable to extract user's title info from result"));
			}

			InvokeCallback(RequestType.GetUserInfo, true);
		}

		protected void OnGetUserCombinedInfoFailed(PlayFabError error)
		{
			KoLogger.LogError(LOG_CATEGORY, string.Format("[KoPlayFabManager] Failed to download user combined info. Error ({0}) \"{1}\"", error.HttpCode, error.ErrorMessage));

			DealWithError(error);

			InvokeCallback(RequestType.GetUserInfo, false);
		}
	}
}
