/*
 * Keeps one Facebook SDK session for the game as a MonoBehaviour singleton and reports its
 * progress as KoEvents string events. Awake records the instance and starts BeginLoad. BeginLoad
 * calls FB.Init, waits on the InitComplete flag, then restores a session if a PlayerPrefs flag
 * says the player signed in before. Login asks for read permissions, and LoginCompleteCallback
 * then requests the user record and friends, whose callbacks fill _user and the friend lists. The
 * Graph helpers first go through LoginIfNeeded, which starts a login and makes the helper return
 * without sending its request. SendScore also goes through DoPublishAction to obtain publish
 * rights.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using Quavarel;
using LitJson;
using UnityEngine;

namespace PrideLin.Social {
    public class KoFacebookManager : MonoBehaviour {
        public const string CONNECTED_TO_FB_EVENT = "connectedToFB";
        public const string FAILED_TO_CONNECT_TO_FB = "failedToConnectToFB";
        public const string LOGIN_COMPLETE = "loginComplete";
        public const string FIRST_TIME_LOGGED_IN = "firstTimeLoggedIn";
        public const string POST_COMPLETE = "fbPostComplete";
        public const string POST_FAILED = "fbPostFailed";
        public const string POPUP_DISMISS = "dismissFBPopup";
        public const string FB_LOSE_FOCUS = "fb_LoseFocus";
        public const string FB_REGAIN_FOCUS = "fb_RegainFocus";
        public const string LOGGED_OUT = "fb_loggedOut";
        public const string USER_LOADED = "fbUserLoaded";
        private const string PUBLISH_PERMISSION = "publish_actions";
        [SerializeField] private bool initOnAwake = true;

        [SerializeField] string pageID = string.Empty;
        [SerializeField] FBPermissions permissions;

        private List<FBFriend> friends = new List<FBFriend>();
        private List<FBFriend> friendsWithInstall = new List<FBFriend>();

        bool gotPageLikedCallback = false;
        bool pageLiked = false;

        static KoFacebookManager _instance = null;

        /// <summary>
        /// Creates a GameObject named "_FBManager" with this component when no instance exists.
        /// AddComponent runs Awake, which sets _instance and starts BeginLoad, so the first access
        /// also begins SDK initialisation.
        /// </summary>
        public static KoFacebookManager Get {
            get {
                if (_instance == null) {
                    var obj = new GameObject("_FBManager");
                    _instance = obj.AddComponent<KoFacebookManager>();
                }

                return _instance;
            }
        }

        public bool InitCompleted {
            get { return fbInitCompleted; }
        }

        public bool GotFriends {
            get { return gotFriends; }
        }

        public bool GotInstalledFriends {
            get { return gotInstalledFriends; }
        }

        public FBFriend GetUser() {
            return _user;
        }

        /// <summary>
        /// Unlike Name, this reads _user without a null check, so it throws NullReferenceException
        /// until MeLoadedCallback has set _user (the USER_LOADED event). FirstName and LastName
        /// have the same precondition.
        /// </summary>
        public string FacebookID {
            get { return _user.id; }
        }

        public string Name {
            get { return _user != null ? _user.name : string.Empty; }
        }

        public string FirstName {
            get { return _user.first_name; }
        }

        public string LastName {
            get { return _user.last_name; }
        }

        /// <summary>
        /// Reads the SDK's current token, so it needs a signed-in session.
        /// </summary>
        public string AccessToken {
            get { return Facebook.Unity.AccessToken.CurrentAccessToken.TokenString; }
        }

        /// <summary>
        /// Returns a new list on each call, so callers can reorder or clear it without touching the
        /// stored one. The FBFriend objects inside are the same shared instances.
        /// </summary>
        public List<FBFriend> Friends {
            get { return new List<FBFriend>(friends); }
        }

        [Obsolete("Facebook now only returns friend who also use the app.  Friends with install is redundant", false)]
        public List<FBFriend> FriendsWithInstall {
            get { return new List<FBFriend>(friendsWithInstall); }
        }

        private FBFriend _user;
        public bool IsLoggingIn {
            get {
                return isLoggingIn;
            }
        }

        /// <summary>
        /// Set by Login just before the SDK dialog opens and cleared when the login result arrives.
        /// While it is true, further Login calls return at once.
        /// </summary>
        bool isLoggingIn = false;

        public bool IsLoggedIn() {
            return FB.IsLoggedIn;
        }

        /// <summary>
        /// Becomes true once a login attempt has finished, whether or not it succeeded, and is
        /// reset only by Logout.
        /// </summary>
        bool loginCompleted = false;
        public bool IsLoginCompleted() {
            return loginCompleted;
        }

        bool fbInitCompleted = false;

        bool gotFriends = false;
        bool gotInstalledFriends = false;
        /// <summary>
        /// Set by MeLoadedCallback when the user request returns an error, so the wait loop in
        /// BeginLoad can stop. BeginLoad resets it before each restore attempt.
        /// </summary>
        bool meLoadFailed = false;

        /// <summary>
        /// PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install reads as false.
        /// </summary>
        private bool WasLoggedInBefore {
            get {
                return PlayerPrefs.GetInt("fb_loggedInBefore") == 1;
            }

            // Saves at once so the flag survives the app being killed before PlayerPrefs would
            // otherwise be written.
            set {
                PlayerPrefs.SetInt("fb_loggedInBefore", value ? 1 : 0);
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// Overwrites any earlier instance, so a second component placed in a scene replaces the
        /// one returned by Get and runs its own BeginLoad.
        /// </summary>
        void Awake() {
            _instance = this;
            StartCoroutine(BeginLoad());
        }

        /// <summary>
        /// Public coroutine run by Awake and by InitThenLogin. It ends by setting the load
        /// response, which callers can poll through GetLoadResponse.
        /// </summary>
        public IEnumerator BeginLoad() {
            FB.Init(InitComplete);

            // Polls once per frame until InitComplete sets the flag. There is no timeout, so a
            // stalled init keeps this coroutine waiting.
            while (!fbInitCompleted) {
                yield return new WaitForEndOfFrame();
            }

            // A session is restored only when the player signed in before and some network is
            // reachable. Otherwise the coroutine goes straight to the load response.
            if (WasLoggedInBefore && Application.internetReachability != NetworkReachability.NotReachable) {
                if (!IsLoggedIn()) {
                    meLoadFailed = false;
                    Login();
                    // Login sets _user only through MeLoadedCallback; a failed sign-in clears
                    // WasLoggedInBefore, and a failed user-details request sets meLoadFailed,
                    // either of which ends this wait instead of spinning forever.
                    while (_user == null && WasLoggedInBefore && !meLoadFailed) {
                        yield return new WaitForEndOfFrame();
                    }
                } else {
                    // FIRST_TIME_LOGGED_IN also serves as a PlayerPrefs key. An unset key reads 0,
                    // so the event fires on the first sign-in and stops once the key is set to 1
                    // below.
                    if (PlayerPrefs.GetInt(FIRST_TIME_LOGGED_IN).Equals(0)) {
                        KoEvents.DispatchEvent(FIRST_TIME_LOGGED_IN);
                    }

                    WasLoggedInBefore = true;
                    GetFacebookInfo();
                    GetFriends();
                    RefreshPageLiked();

                    KoEvents.DispatchEvent(CONNECTED_TO_FB_EVENT);

                    PlayerPrefs.SetInt(FIRST_TIME_LOGGED_IN, 1);

                    isLoggingIn = false;
                    loginCompleted = true;

                    KoEvents.DispatchEvent(LOGIN_COMPLETE);
                }
            }

            // Reached on every path once the waits end, and it reports success even when the
            // restore attempt failed. The login outcome is carried by the KoEvents events instead.
            SetLoadResponse(true);
        }

        LoadResponse loadResponse;
        public LoadResponse GetLoadResponse() {
            return loadResponse;
        }

        /// <summary>
        /// success defaults to true and message to empty, so SetLoadResponse(true) marks loading as
        /// done with no error text.
        /// </summary>
        public void SetLoadResponse(bool loadComplete, bool success = true, string message = "") {
            loadResponse.loadComplete = loadComplete;
            loadResponse.success = success;
            loadResponse.message = message;
        }

        public void RefreshPageLiked() {
        }

        public bool HasPageLikedRefreshed() {
            return gotPageLikedCallback;
        }

        /// <summary>
        /// Used by Login when the SDK is not yet initialised. BeginLoad calls FB.Init again and may
        /// itself start a login when a previous session is remembered. After it finishes, a login
        /// is started here only if no session exists by then.
        /// </summary>
        IEnumerator InitThenLogin() {
            Debug.Log("Facebook Manager.InitThenLogin");
            yield return StartCoroutine(BeginLoad());

            if (!IsLoggedIn()) {
                Login();
            }
        }

        /// <summary>
        /// Only sets the flag that BeginLoad polls. Init calls it directly when the SDK was already
        /// initialised.
        /// </summary>
        void InitComplete() {
            Debug.Log("FB INIT COMPLETE");
            fbInitCompleted = true;
        }

        void LoginCompleteCallback(ILoginResult response) {
            // Sent first, whatever the result, to pair with the FB_LOSE_FOCUS that Login
            // dispatched.
            KoEvents.DispatchEvent(FB_REGAIN_FOCUS);
            // On success the remembered flag is set so the next launch restores the session in
            // BeginLoad. The user record and friend list are then requested, and their results
            // arrive later in MeLoadedCallback and FriendsLoadedCallback.
            if (FB.IsLoggedIn) {

                if (PlayerPrefs.GetInt(FIRST_TIME_LOGGED_IN).Equals(0)) {
                    KoEvents.DispatchEvent(FIRST_TIME_LOGGED_IN);
                }

                Debug.LogError(Utilities.ToCommaSeparateList(Facebook.Unity.AccessToken.CurrentAccessToken.Permissions));
                WasLoggedInBefore = true;
                GetFacebookInfo();
                GetFriends();
                RefreshPageLiked();

                KoEvents.DispatchEvent(CONNECTED_TO_FB_EVENT);

                PlayerPrefs.SetInt(FIRST_TIME_LOGGED_IN, 1);
            } else {
                Debug.Log("LoginCompleteCallback: FB.IsLoggedIn is false");
                // Logout(false) drops the friend lists and stored flags without a LOGGED_OUT
                // event. Clearing WasLoggedInBefore also ends BeginLoad's wait loop when this was
                // a restore attempt.
                Logout(false);
                WasLoggedInBefore = false;
                KoEvents.DispatchEvent(FAILED_TO_CONNECT_TO_FB);
            }

            // Runs for both outcomes, so LOGIN_COMPLETE listeners must check IsLoggedIn to learn
            // whether the attempt worked.
            isLoggingIn = false;
            loginCompleted = true;

            KoEvents.DispatchEvent(LOGIN_COMPLETE);
        }

        /// <summary>
        /// Handles the reply to the /me request from GetFacebookInfo. On error _user keeps its
        /// previous value, which is still null on a first load.
        /// </summary>
        void MeLoadedCallback(IGraphResult response) {
            if (response.Error != null) {
                Debug.LogError("Error while loading user: " + response.Error);
                meLoadFailed = true;
                return;
            }

            // LitJson maps the JSON fields onto FBFriend members by name. Assigning _user here is
            // what releases the wait loop in BeginLoad.
            _user = JsonMapper.ToObject<FBFriend>(response.RawResult);


            _user.LoadScore();
            _user.LoadProfilePicture();
            KoEvents.DispatchEvent(USER_LOADED);
        }

        /// <summary>
        /// Default handler for GetFriends. It replaces the friend list with the response's data
        /// array and starts picture and score loads only for friends flagged installed. If the JSON
        /// fails to parse, JsonMapper throws before the flags below are set, so GotFriends stays
        /// false.
        /// </summary>
        void FriendsLoadedCallback(IGraphResult response) {
            Debug.Log("FRIENDS LOADED: " + response.RawResult);

            friends.Clear();
            friendsWithInstall.Clear();

            DeserializedFBFriendInfo deserialized = JsonMapper.ToObject<DeserializedFBFriendInfo>(response.RawResult);
            friends = new List<FBFriend>(deserialized.data);

            Debug.Log("Friends assigned : " + response.RawResult);
            for (int i = 0; i < friends.Count; i++) {
                if (friends[i].installed) {
                    Debug.Log("ADDING " + friends[i].name);
                    friends[i].LoadProfilePicture();
                    friends[i].LoadScore();
                }
            }
            Debug.Log("GOT " + Friends.Count + " FRIENDS");
            // Both GotFriends and GotInstalledFriends become true from this one response.
            gotFriends = true;
            gotInstalledFriends = true;
        }

        void ScoresLoadedCallback(IGraphResult response) {
            Debug.Log("Scores Data: " + response.RawResult);
        }

        void SentScoreCallback(IGraphResult response) {
            Debug.Log("SENT SCORE CALLBACK");
            if (response.Error == null) {
                Debug.Log("Sent Score: " + response.RawResult);
            } else {
                Debug.LogError("Error while sending score: " + response.Error);
            }
        }

        void ProfilePicLoadedCallback(IGraphResult response) {
            if (response.Error != null) {
                Texture2D profilePic = response.Texture;
            }
        }

        public string GetName() {
            return Name;
        }

        /// <summary>
        /// When init has already finished, this only re-runs InitComplete, which leaves the flag
        /// true. Otherwise it asks the SDK to initialise again.
        /// </summary>
        public void Init() {
            if (!fbInitCompleted) {
                FB.Init(InitComplete);
            } else {
                InitComplete();
            }
        }

        /// <summary>
        /// Returns true when no session exists, after calling Login, and callers take true as
        /// "abandon this request". Nothing re-sends that request once the login completes. Login
        /// may itself return without opening a dialog (no network, already logging in, init
        /// pending), and this still returns true.
        /// </summary>
        public bool LoginIfNeeded() {
            if (FB.IsLoggedIn) {
                return false;
            }

            Login();
            return true;
        }

        public void GetFacebookInfo() {
            if (LoginIfNeeded()) {
                return;
            }

            // The reply goes to MeLoadedCallback, which sets _user and dispatches USER_LOADED.
            FB.API("/me?fields=id,name,first_name,last_name", HttpMethod.GET, MeLoadedCallback);

        }

        public void Login() {
            Debug.Log("Facebook Manager.Login");
            // if internet isnt available, dont log in
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                Debug.Log("Internet Not Reachable...");
                return;
            }

            // if we are currently logging in, dont run this function again
            if (isLoggingIn) {
                Debug.Log("Already login in Ignoring additional login request");
                return;
            }

            // FB didnt init successfully...  try to start up again after init
            if (!fbInitCompleted) {
                StartCoroutine(InitThenLogin());
                return;
            }

            // Sent before the SDK dialog opens. LoginCompleteCallback sends FB_REGAIN_FOCUS when
            // the result comes back.
            KoEvents.DispatchEvent(FB_LOSE_FOCUS);

            Debug.Log("LOGGING IN");
            isLoggingIn = true;

            // With no FBPermissions asset assigned, the login is requested with an empty
            // permission list.
            List<string> permissions = new List<string>();
            if (this.permissions != null) {
                permissions = this.permissions.GenerateReadPermissionsList();
                for (int i = 0; i < permissions.Count; i++) {
                    Debug.LogError("perm " + (i + 1) + " = " + permissions[i]);
                }
            } else {
                Debug.LogError("permissions is null");
            }

            FB.LogInWithReadPermissions(permissions, LoginCompleteCallback);
        }

        /// <summary>
        /// Pass false to clear state without dispatching LOGGED_OUT, as the failed-login path does.
        /// </summary>
        public void Logout(bool fireEvent = true) {
            Debug.Log("LOGGING OUT");
            FB.LogOut();
            friends.Clear();
            friendsWithInstall.Clear();
            WasLoggedInBefore = false;
            loginCompleted = false;
            if (fireEvent) {
                KoEvents.DispatchEvent(LOGGED_OUT);
            }
        }

        /// <summary>
        /// A passed callback replaces FriendsLoadedCallback entirely, so that request does not
        /// update the stored friend list or GotFriends.
        /// </summary>
        public void GetFriends(FacebookDelegate<IGraphResult> callback = null) {
            if (LoginIfNeeded()) {
                return;
            }

            if (callback == null)
                callback = FriendsLoadedCallback;

            Debug.Log("GETTING FRIENDS");
            FB.API("/me/friends?fields=id,installed,name,first_name,last_name", HttpMethod.GET, callback);
        }

        public void GetScores(string id = "me", FacebookDelegate<IGraphResult> callback = null) {
            if (LoginIfNeeded()) {
                return;
            }

            if (callback == null)
                callback = ScoresLoadedCallback;

            Debug.Log("GETTING SCORE FOR " + id);
            // id becomes a path segment, so the default "me" requests
            // "/me/scores?fields=user,application,score". Unless a callback is passed, the reply
            // goes to ScoresLoadedCallback, which only logs it.
            FB.API(string.Format("/{0}/scores?fields=user,application,score", id), HttpMethod.GET, callback);
        }

        /// <summary>
        /// True only after the page-liked result has been received and it says liked; before that
        /// it reads false.
        /// </summary>
        public bool IsPageLiked() {
            return gotPageLikedCallback && pageLiked;
        }

        /// <summary>
        /// Opens the page for pageID in the external browser through Application.OpenURL. It does
        /// not change pageLiked or gotPageLikedCallback.
        /// </summary>
        public void LikePage() {
            string link = "http://www.facebook.com/" + pageID;

            Application.OpenURL(link);
        }

        private const string SUBMIT_SCORE_DATA_KEY = "score";
        /// <summary>
        /// Reads _user.score and _user.id, so the user record must already be loaded.
        /// </summary>
        public void SendScore(int score, FacebookDelegate<IGraphResult> callback = null) {
            if (LoginIfNeeded()) {
                return;
            }

            // Keeps the locally held score at the best value seen. For example, with a stored 50,
            // SendScore(40) leaves 50 locally but still posts 40, because the request uses the
            // argument.
            if (score > _user.score) {
                _user.score = score;
            }

            // The post runs directly when the token already carries publish permission, and
            // otherwise only after a publish-permission login grants it.
            DoPublishAction(() => {
                if (callback == null)
                    callback = SentScoreCallback;

                FB.API("/" + _user.id + "/scores", HttpMethod.POST, callback,
                    new Dictionary<string, string>() { { SUBMIT_SCORE_DATA_KEY, score.ToString() } });
            });
        }

        public void LoadProfilePicture(string id = "me", FacebookDelegate<IGraphResult> callback = null) {
            if (LoginIfNeeded()) {
                return;
            }

            if (callback == null)
                callback = ProfilePicLoadedCallback;

            // Requests "/{id}/picture", which defaults to the signed-in user when id is "me".
            FB.API(string.Format("/{0}/picture", id), HttpMethod.GET, callback);
        }

        public void SendScreenShot(Texture2D screenShot, string messageText) {
            if (LoginIfNeeded()) {
                return;
            }
        }

        public void PostFeedToSelf(string link = "", string linkName = "", string caption = "", string bodyText = "",
            string pictureURL = "", string mediaURL = "", FacebookDelegate<IGraphResult> callback = null) {
        }

        public void PostFeedToFriend(string friendID = "", string link = "", string linkName = "", string caption = "", string bodyText = "",
            string pictureURL = "", string mediaURL = "", FacebookDelegate<IGraphResult> callback = null) {
        }

        #region publishing permissions
        /// <summary>
        /// Copies the current token's permission names and checks them for publish_actions. It
        /// needs a current token, so call it only with a session.
        /// </summary>
        bool HasPublishPermissions() {
            List<string> permissions = new List<string>(Facebook.Unity.AccessToken.CurrentAccessToken.Permissions);
            bool hasPublishPermissions = false;
            hasPublishPermissions = permissions.Contains(PUBLISH_PERMISSION);
            return hasPublishPermissions;
        }

        /// <summary>
        /// The action runs at most once. If the player declines, or the session ends during the
        /// permission dialog, the action is dropped with an error log, and any callback it would
        /// have passed to the Graph request is never called.
        /// </summary>
        private void DoPublishAction(Action a) {
            if (HasPublishPermissions()) {
                // We already have permissions, so handle the action
                a();

            } else {
                // No permissions, so try to get them
                FB.LogInWithPublishPermissions(permissions != null ? permissions.GeneratePublishPermissionsList() : new List<string>(),
                    ILoginResult => {
                        // The SDK result object is ignored; the outcome is judged from the session
                        // state and a fresh permission check.
                        if (FB.IsLoggedIn) {

                            if (HasPublishPermissions()) { // Confirmation dialog let us publish
                                a();
                            } else { // User said "no"
                                Debug.LogError("No publish permission after re-auth attempt");
                            }
                        } else { // user logged out during the permissions process
                            Debug.LogError("Not logged in after re-auth attempt");
                        }
                    });
            }
        }
        #endregion
    }
}
