using System.Collections;
using System.Collections.Generic;
using Quavarel;
using PrideLin;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using PrideLin.Social;
using Quavarel.Extensions;
using Quavarel.Managers;
using Quavarel.PlayFab;
using Quavarel.Values;
using Quavarel.Utils;
using UndeadCityRun;

    public class UdPlayFabManager : KoPlayFabManager<UdPlayFabManager>, KoEventListener, ILoadable{
        public const string SHOW_CLOUD_CONFLICT_SCREEN = "ShowCloudConflictScreen";

        //	Kongregate Mobile Manager to retrieve Kongregate user account info
        [SerializeField]
        protected KoKongregateMobileManager mobileManager;

        protected GameObject uuidSimpleWaitPopup;

        protected LoadResponse loadResponse; //	Load Response

        protected override void DealWithError (PlayFabError error){
			base.DealWithError (error);
			if (error.Error == PlayFabErrorCode.ExpiredAuthToken || error.Error == PlayFabErrorCode.ServiceUnavailable) {
				if (Application.internetReachability != NetworkReachability.NotReachable) {
					KoLogger.LogError (LOG_CATEGORY, "[UdPlayFabManager] DealWithError: Session expired, attempting to relogin");
					StartCoroutine (PlatformSpecificLogin ());
				}
			}
		}

        public FriendInfo GetFriendInfoByPlayFabID(string friendPlayFabID){
            FriendInfo friendInfo = null;
            if(friends != null){
                for(int i = 0; i < friends.Count; i++){
                    FriendInfo current = friends[i];
                    if(current.FriendPlayFabId == friendPlayFabID){
                        friendInfo = current;
                        break;
                    }
                }
            }
            return friendInfo;
        }

        //	Adds default friends found in the current social network
        protected IEnumerator CoroutineRegisterDefaultFriends(){
            if(IsLoggedIn){
                bool isWaiting = false;
                List<string> friendIDs = new List<string>();
                if(mobileManager != null && !string.IsNullOrEmpty(KoKongregateMobileManager.username) && !KoKongregateMobileManager.isGuest){
                    if(mobileManager.FriendIDs == null || mobileManager.FriendIDs.Length == 0){
                        yield return StartCoroutine(mobileManager.GetFriendsList());
                    }
                    if(mobileManager.FriendIDs != null && mobileManager.FriendIDs.Length != 0){
                        List<string> kongIDs = new List<string>(mobileManager.FriendIDs);
                        List<KongregatePlayFabIdPair> pairs = null;
                        isWaiting = true;
                        GetPlayFabIDsFromKongIDs(kongIDs, delegate(List<KongregatePlayFabIdPair> result) {
                            isWaiting = false;
                            pairs = result;
                        });
                        while (isWaiting) {
                            yield return new WaitForEndOfFrame();
                        }
                        if (pairs != null) {
                            for (int i = 0; i < pairs.Count; i++) {
                                friendIDs.Add(pairs[i].PlayFabId);
                            }
                        }
                    }
                }
                else if(KoSingletonManager<KoSocialManager>.Exists && KoSingletonManager<KoSocialManager>.Get.Friends != null){
                    KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Trying to add Social friends");
                    List<string> gameCenterIDs = new List<string>();
                    for(int i = 0; i < KoSingletonManager<KoSocialManager>.Get.Friends.Length; i++) {
                        gameCenterIDs.Add(KoSingletonManager<KoSocialManager>.Get.Friends [i].id);
                    }
                    yield return StartCoroutine(ClientAPI.GetPlayFabIDsFromGameCenter(gameCenterIDs, delegate(List<KeyValuePair<string, string>> pairs, PlayFabError errors) {
                        if(pairs != null && errors == null){
                            pairs.ForEach(delegate(KeyValuePair<string, string> pair) {
                                friendIDs.Add(pair.Value);
                            });
                        }
                    }));
                }
                if(friendIDs.Count > 0){
                    yield return StartCoroutine(CoroutineGetFriendsList());
                    for (int i = 0; i < friendIDs.Count; i++) {
                        string friendPlayFabID = friendIDs[i];
                        FriendInfo friendInfo = GetFriendInfoByPlayFabID(friendPlayFabID);
                        if (!string.IsNullOrEmpty (friendPlayFabID) && friendInfo == null) {
                            isWaiting = true;
                            KoLogger.Log(LOG_CATEGORY, string.Format("[UdPlayFabManager] Adding {0} as a friend", friendPlayFabID));
                            AddFriend(friendPlayFabID, delegate(bool successful) {
                                isWaiting = false;
                            });
                            while (isWaiting) {
                                yield return new WaitForEndOfFrame();
                            }
                        }
                        else if (friendInfo != null) {
                            KoLogger.Log(LOG_CATEGORY, string.Format("[UdPlayFabManager] Skipping {0} because they are already a friend", friendInfo.FriendPlayFabId));
                        }
                        else {
                            KoLogger.LogError (LOG_CATEGORY, "[UdPlayFabManager] FriendInfo is null and friend playfab ID is empty!");
                        }
                    }
                }
            }
        }

        //	Blocking method until friends list is retrieved
        protected IEnumerator CoroutineGetFriendsList() {
            bool isWaiting = true;
            System.Action<bool> callback = delegate (bool successful){
                isWaiting = false;
            };
            GetFriendsList(null, null, callback);
            while (isWaiting) {
                yield return new WaitForEndOfFrame();
            }
        }

        //	Returns the display name without the UUID
        public string ShortDisplayName{
            get{ return GetShortDisplayName (FullDisplayName); }
        }

        //	Returns the player's display name without the UUID, or null when not logged in
        public string FullDisplayName{
            get{
                string displayName = null;
                if (IsLoggedIn && TitleInfo != null) {
                    displayName = GetShortDisplayName(TitleInfo.DisplayName);
                }
                return displayName;
            }
        }

        public string GetDefaultShortDisplayName(){
            string result = KoSingletonPrefab<KoLocalizationManager>.Instance.TranslateWithReplacements ("ui_default_display_name", new string[]{"uuid", UdPlayerData.UUID});
            if(!KoKongregateMobileManager.isGuest && !string.IsNullOrEmpty(KoKongregateMobileManager.username)){
                result = KoKongregateMobileManager.username;
            }
            else if(KoSingletonManager<KoSocialManager>.Exists && !string.IsNullOrEmpty(KoSingletonManager<KoSocialManager>.Get.UserName)){
                result = KoSingletonManager<KoSocialManager>.Get.UserName;
            }
            return result;
        }

        public void SetDisplayNameIfDifferent(string shortDisplayName, System.Action<bool> callback = null){
            string displayNameToTry = string.Format ("{0}--{1}", shortDisplayName, UdPlayerData.UUID);

            if (string.IsNullOrEmpty (shortDisplayName)) {
                displayNameToTry = string.Format ("{0}--{1}", GetDefaultShortDisplayName(), UdPlayerData.UUID);
            }

            if (IsLoggedIn && TitleInfo != null) {
                if (!string.IsNullOrEmpty (displayNameToTry)) {
                    if (TitleInfo.DisplayName != displayNameToTry) {
                        SetDisplayName (displayNameToTry, callback);
                    } else if (callback != null) {
                        KoLogger.Log(LOG_CATEGORY, string.Format ("[UdPlayFabManager] Not changing display name because same. Display Name: {0}", displayNameToTry));
                        callback.Invoke(false);
                    }
                } else if (callback != null) {
                    KoLogger.Log(LOG_CATEGORY, string.Format ("[UdPlayFabManager] Not changing display name because display name is empty. Display Name: {0}", displayNameToTry));
                    callback.Invoke(false);
                }
            } else if (callback != null) {
                KoLogger.LogWarning(LOG_CATEGORY, string.Format ("[UdPlayFabManager] Not changing display name because not logged in. Display Name: {0}", displayNameToTry));
                callback.Invoke (false);
            }
        }

        public static string GetShortDisplayName(string fullDisplayName){
            string displayName, uuid;
            SplitDisplayName(fullDisplayName, out displayName, out uuid);
            return displayName;
        }

        public static void SplitDisplayName (string fullDisplayName, out string displayName, out string uuid){
            displayName = null;
            uuid = null;
            if (!string.IsNullOrEmpty (fullDisplayName)) {
                string[] result = fullDisplayName.Split (new string[] { "--" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (result != null) {
                    if (result.Length > 0) {
                        displayName = result [0];
                    }
                    if (result.Length > 1) {
                        uuid = result [1];
                    }
                }
            } else {
                displayName = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate ("ui_unknown_display_name");
                uuid = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate ("ui_unknown_uuid");
            }
        }

        #region Loadable Object Methods
        public IEnumerator BeginLoad(){
            KoEvents.RegisterEventListener("UUIDChanged", this, OnUUIDChanged);
            Initialize();
            PlayFabSettings.TitleId = TitleID;
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Logging In");
            yield return StartCoroutine(PlatformSpecificLogin());
            if (IsLoggedIn) {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Getting catalogue items");
                yield return StartCoroutine (CoroutineGetCatalogueItems ());
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Getting user info");
                yield return StartCoroutine (CoroutineGetUserInfo ());
            }
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Downloading title data");
            DownloadTitleData (null);
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Starting UUID Listener");
            StartCoroutine (CheckUUIDForChanges ());
            if (IsLoggedIn) {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Restoring Purchases");
                KoSingletonManager<UdShopManager>.Get.RestorePurchasesFromPlayFab ();
            }
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] All Actions Complete");
            SetLoadResponse(true);
            IsLoaded = true;
        }

        public void ResetData(){
            throw new System.NotSupportedException();
        }

        public LoadResponse GetLoadResponse(){
            return loadResponse;
        }

        public void SetLoadResponse(bool loadComplete, bool success = true, string message = ""){
            loadResponse.loadComplete = loadComplete;
            loadResponse.success = success;
            loadResponse.message = message;
        }
        #endregion Loadble Object Methods

        #region Helper Methods
        protected void OnUseLocalSave(){
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Using local save");
			UdSerializationManager.Get.SaveLock.Unlock (UdSerializationManager.Get);
			UdSerializationManager.Get.lastSavedCloudTime = default(System.DateTime);
            UdSerializationManager.Get.previousUUID = null;
            UdSerializationManager.Get.SaveToLocalAndCloud ();
        }

        protected void OnUseCloudSave(){
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Using cloud save");
			UdSerializationManager.Get.Reset (true, false);
            KoSingletonPrefab<UdGameManager>.Instance.RestartGame (false);
        }

        protected void OnUUIDChanged (EventParamsInfo epi){
            uuidSimpleWaitPopup = KoSingletonComponent<UdPopupManager>.Get.ShowPopup ("simpleWait");
            StartCoroutine (CoroutineUUIDChanged (epi.GetObjectAtIndex<string> (0), epi.GetObjectAtIndex<string> (1)));
		}

		protected System.Collections.IEnumerator CoroutineUUIDChanged (string oldUUID, string newUUID){
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Logging in with new UUID");
            string oldPlayFabID = playfabID;
            UdPlayFabChangeContext context = null;

            yield return StartCoroutine(PlatformSpecificLogin());

            if (IsLoggedIn) {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Getting user data");
                yield return StartCoroutine(CoroutineGetUserInfo());

                if (userData != null && userData.Count > 0){
                    Dictionary<string, string> saveData = new Dictionary<string, string>();
                    List<string> saveKeys = UdSerializationManager.Get.SaveGroupFactory.GetRegisteredKeys();
                    saveKeys.Add(UdSerializationManager.Get.SaveGroupFactory.miscSaveKey);

                    for(int i = 0; i < saveKeys.Count; i++){
                        string key = saveKeys [i];
                        string data;
                        if (userData.TryGetValue(key, out data)) {
                            try{
                                if (UdSerializationManager.Get.Decryptor != null) {
                                    data = UdSerializationManager.Get.Decryptor.Decrypt(data);
                                }
                                data = KoTextTools.Unzip(data);
                                Dictionary<string, string> extractedData = KoNewtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(data);

                                extractedData.ForEach(delegate(string eKey, string eValue) {
                                    saveData[eKey] = eValue;
                                });
                                KoLogger.Log(LOG_CATEGORY, string.Format("[UdPlayFabManager] Successfully extracted save data for save group \"{0}\"", key));
                            }
                            catch{
                                KoLogger.LogError(LOG_CATEGORY, string.Format("[UdPlayFabManager] Unable to extract save data for save group \"{0}\"", key));
                            }
                        }
                    }

                    KoLoadingContext loadingContext = new KoLoadingContext(saveData);
                    context = new UdPlayFabChangeContext (oldPlayFabID, playfabID, oldUUID, newUUID, loadingContext, OnUseLocalSave, OnUseCloudSave);
                }
                else{
                    KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Unable to get user data");
                    OnUseLocalSave();
                }
            }
            else {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Could not login");
                context = new UdPlayFabChangeContext (oldPlayFabID, playfabID, oldUUID, newUUID, null, OnUseLocalSave, OnUseCloudSave);
            }

            if (uuidSimpleWaitPopup) {
                Destroy (uuidSimpleWaitPopup);
                uuidSimpleWaitPopup = null;
            }
            KoEvents.DispatchEvent (SHOW_CLOUD_CONFLICT_SCREEN, context);
        }
        #endregion Helper Methods

        #region Coroutine Methods
        protected IEnumerator PlatformSpecificLogin(){
            bool didLogIn = false;
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
            KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Waiting to login");
            string platform = "Standalone";
#if UNITY_ANDROID
            platform = "Android";
#elif UNITY_IOS
            platform = "iOS";
#endif
            mobileManager.Initialize();
            yield return endOfFrame;
            while (!KoKongregateMobileManager.IsReady) {
                yield return endOfFrame;
            }
            yield return new WaitForSeconds(2);
            if (!didLogIn && !KoKongregateMobileManager.isGuest && !string.IsNullOrEmpty(KoKongregateMobileManager.gameAuthToken)) {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Trying to log into Kongregate");
                yield return StartCoroutine(ClientAPI.LoginWithKongregate(KoKongregateMobileManager.userId, KoKongregateMobileManager.gameAuthToken, delegate(string playFabID, PlayFabError error) {
                    didLogIn = error == null && !string.IsNullOrEmpty (this.playfabID);
                }));
            }
            if (!didLogIn && KoSingletonManager<KoSocialManager>.Exists && KoSingletonManager<KoSocialManager>.Get.Authenticated && !string.IsNullOrEmpty (KoSingletonManager<KoSocialManager>.Get.UserID)) {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Trying to log into GameCenter/GooglePlay");
                yield return StartCoroutine(ClientAPI.LoginWithGameCenter(platform + KoSingletonManager<KoSocialManager>.Get.UserID, delegate(string playFabID, PlayFabError error) {
					didLogIn = error == null && !string.IsNullOrEmpty (this.playfabID);
                }));
            }
            if (!didLogIn) {
                KoLogger.Log(LOG_CATEGORY, "[UdPlayFabManager] Trying to login with custom ID");
                yield return StartCoroutine(ClientAPI.LoginWithCustomID(null, delegate(string playfabID, PlayFabError error) {
					didLogIn = error == null && !string.IsNullOrEmpty (playfabID);
                }));
            }
			if (IsLoggedIn) {
				KoLogger.Log (LOG_CATEGORY, "[UdPlayFabManager] Registering default friends");
				StartCoroutine (CoroutineRegisterDefaultFriends ());
			}
		}

        //	Blocking method until catalogue items are retrieved
        protected IEnumerator CoroutineGetCatalogueItems() {
            bool isWaiting = true;
            System.Action<bool> callback = delegate (bool successful){
                isWaiting = false;
            };
            GetCatalogueItems(null, callback);
            while (isWaiting) {
                yield return new WaitForEndOfFrame();
            }
        }

        //	Blocking method until user info is retrieved
        protected IEnumerator CoroutineGetUserInfo() {
            bool isWaiting = true;
            System.Action<bool> callback = delegate (bool successful){
                isWaiting = false;
            };
            GetUserCombinedInfo(callback, null, true, null, true);
            while (isWaiting) {
                yield return new WaitForEndOfFrame();
            }
        }

        protected IEnumerator CheckUUIDForChanges(){
            while(true) {
                if (KoSingletonManager<KoSerializationManager>.Exists) {
                    UdSerializationManager.Get.CheckUUIDForChanges();
                }
                yield return new WaitForSeconds(1f);
            }
        }
        #endregion Coroutine Methods
    }
