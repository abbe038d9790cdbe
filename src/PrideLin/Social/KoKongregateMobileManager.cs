/*
 * Wraps the Kongregate mobile API. Initialize fills KongregateAPI.Settings from serialized fields,
 * or from the static fields of a KongregateConstants class when reflection finds one. It then
 * initialises the API and registers HandleKongregateEvent by name as its event listener. That
 * handler caches user and auth data, tracks the Kongregate window and receipt checks,
 * re-dispatches some events through KoEvents, and then acknowledges each event to the API. The
 * analytics and purchase helpers forward to the API only when KongregateAPI.GetAPI returns an
 * instance. The static properties read user details from the API when it exists and otherwise
 * return their last cached value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using Quavarel;
using Kongregate;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PrideLin.Social {
    public class KoKongregateMobileManager : MonoBehaviour {
        public const string NEW_SWRVE_VALUES = "NEW_SWRVE_VALUES";
        public const string KONG_AUTH_CHANGE = "KONG_AUTH_CHANGE";
        public const string KONG_UNAVAILABLE = "KONG_UNAVAILABLE";

        /// <summary>
        /// gameId and mobileApiKey are passed unchanged to KongregateAPI.Initialize.
        /// </summary>
        [SerializeField] protected long gameId;
        [SerializeField] protected string mobileApiKey;
        [SerializeField] protected string serverApiKey;
        /// <summary>
        /// Fallback API domain, used only when no KongregateConstants type is found.
        /// </summary>
        [SerializeField] protected string domainApiKey = "m.kongregate.com";
        [SerializeField] protected string googlePublicKey;
        [SerializeField] protected string keenProjectId;
        [SerializeField] protected string keenWriteId;
        [SerializeField] protected string appleAppId;
        [SerializeField] protected string adxId;

        [SerializeField] protected int debugSwrveId;
        [SerializeField] protected string debugSwrveApiKey;

        [SerializeField] protected int productionSwrveId;
        [SerializeField] protected string productionSwrveApiKey;

        [SerializeField] protected int iOSDebugSwrveId;
        [SerializeField] protected string iOSDebugSwrveApiKey;

        [SerializeField] protected int iOSProductionSwrveId;
        [SerializeField] protected string iOSProductionSwrveApiKey;

        [SerializeField] protected int androidDebugSwrveId;
        [SerializeField] protected string androidDebugSwrveApiKey;

        [SerializeField] protected int androidProductionSwrveId;
        [SerializeField] protected string androidProductionSwrveApiKey;

        [SerializeField] protected string adjustAppToken;
        [SerializeField] protected string adjustSaleEventToken;
        [SerializeField] protected string adjustInstallEventToken;
        [SerializeField] protected string adjustSessionEventToken;

        [SerializeField] protected bool deferAnalytics;
        [SerializeField] protected bool showKongDebugMessages;

        /// <summary>
        /// Filled by GetFriendsList. Each list is replaced separately, so one can be updated while
        /// the other keeps an older value.
        /// </summary>
        protected List<string> friendUsernames = new List<string>();
        protected List<string> friendIDs = new List<string>();

        private string mAuthToken;
        private long mUserId;
        private string mUsername;
        private bool mHasKongPlus;
        private bool mGuest;
        private bool mRecentPurchase;
        private bool mPurchaseReady;
        private bool mKongregateWindowOpen;
        /// <summary>
        /// Transactions awaiting receipt verification, keyed by transaction id. The
        /// verification-completed event keeps only the entries still processing.
        /// </summary>
        private Dictionary<string, object> mTransactionsInVerification = new Dictionary<string, object>();
        private Stopwatch mPlayTimer;

        /// <summary>
        /// The callback registered in SetCommonProps reads this field at call time, so reassigning
        /// it changes the properties the analytics callback returns.
        /// </summary>
        private Dictionary<string, object> CommonProps;

        #region statics
        /// <summary>
        /// Static, so the configuration runs once per process however many components call
        /// Initialize.
        /// </summary>
        static bool initialized = false;
        /// <summary>
        /// Caches behind the static properties below. They hold the last value read from the API
        /// and are returned unchanged while no API instance exists.
        /// </summary>
        static bool _isGuest = default(bool);
        static string _username = string.Empty;
        static string _userId = "0";
        static string _gameAuthToken = string.Empty;
        static Dictionary<string, int> afz;
        #endregion

        public bool Initialized {
            get {
                return initialized;
            }
        }

        /// <summary>
        /// Set true by either the auth-token event or the service-unavailable event. It means the
        /// API has reported a start-up outcome, not that the API is usable.
        /// </summary>
        public static bool IsReady {
            get;
            protected set;
        }

        /// <summary>
        /// Returns a copy, so callers cannot change the stored list.
        /// </summary>
        public string[] FriendIDs {
            get { return friendIDs.ToArray(); }
        }

        public string[] FriendUsernames {
            get { return friendUsernames.ToArray(); }
        }

        /// <summary>
        /// Every Settings value is assigned before KongregateAPI.Initialize, which receives the
        /// game id and mobile key. The listener is given as two strings, the second naming the
        /// handler method in this class, so renaming HandleKongregateEvent needs that string
        /// changed as well.
        /// </summary>
        public void Initialize() {
            if (!initialized) {
                KongregateAPI.Settings.WebEnabled = true;
                KongregateAPI.Settings.Debug = true;
                KongregateAPI.Settings.ButtonCalcScreenCoordinates = true;
                // Several of these getters prefer a KongregateConstants value when that type
                // exists.
                KongregateAPI.Settings.ApiDomain = GetAPIDomain();
                KongregateAPI.Settings.DeferAnalytics = deferAnalytics;
                KongregateAPI.Settings.SwrveAppId = GetSwrveAppId();
                KongregateAPI.Settings.SwrveApiKey = GetSwrveApiKey();
                KongregateAPI.Settings.AdjustAppToken = GetAdjustAppToken();
                KongregateAPI.Settings.AdjustEnvironment = "production";
                KongregateAPI.Settings.AdjustEventTokenMap = GetAdjustEventTokenMap();
                KongregateAPI.Settings.Debug = false;

                //initialize the api.
                var api = KongregateAPI.Initialize(GetGameId(), GetAPIKey());

                //register an event listener (ie; listen for API Events).
                api.SetEventListener("Kongregate", "HandleKongregateEvent");
                // Hides the Kongregate mobile button once the API exists. The window-closed event
                // hides it again.
                api.Mobile.ButtonHide();

                initialized = true;
            }
        }

        /// <summary>
        /// When no API instance exists, nothing is stored and the dictionary is dropped.
        /// </summary>
        public void SetCommonProps(Dictionary<string, object> commonProps) {
            var api = KongregateAPI.GetAPI();
            if (api != null) {
                CommonProps = commonProps;
                // The lambda returns the CommonProps field, not the argument, so a later call
                // swaps the properties and registers the callback again.
                api.Analytics.SetCommonPropsCallback(() => {
                    return CommonProps;
                });
            }
        }

        public void StartAnalytics() {
            var api = KongregateAPI.GetAPI();
            // Starts analytics only when deferAnalytics is set, which matches the DeferAnalytics
            // setting given in Initialize.
            if (api != null && deferAnalytics) {
                api.Analytics.Start();
            }
        }

        public void SendEvent(string eventId, Dictionary<string, object> eventMap) {
            var api = KongregateAPI.GetAPI();
            if (api != null) {
                api.Analytics.AddEvent(eventId, eventMap);
            }
        }

        public void StartPurchase(string productId, int quantity, Dictionary<string, object> eventMap) {
            var api = KongregateAPI.GetAPI();
            if (api != null) {
                api.Analytics.StartPurchase(productId, quantity, eventMap);
            }
        }

        public void FinishPurchase(bool successful, string transactionId, Dictionary<string, object> eventMap, string signature) {
            var api = KongregateAPI.GetAPI();
            if (api != null) {
                // A successful purchase is reported as "SUCCESS" with the store signature, and a
                // failure as "FAIL" without one.
                if (successful) {
                    api.Analytics.FinishPurchase("SUCCESS", transactionId, eventMap, signature);
                } else {
                    api.Analytics.FinishPurchase("FAIL", transactionId, eventMap);
                }
            }
        }

        /// <summary>
        /// Unity calls this with true when the app goes to the background and with false when it
        /// returns. The state is forwarded to the API as OnPause or OnResume.
        /// </summary>
        void OnApplicationPause(bool pausing) {
            Debug.Log("OnApplicationPause: " + pausing);

            var api = KongregateAPI.GetAPI();

            if (api != null) {
                if (pausing) {
                    api.OnPause();
                } else {
                    api.OnResume();
                }
            }
        }

        /// <summary>
        /// Receives API events by name. Names the switch does not match fall through and are still
        /// acknowledged through MessageReceived at the end. api is used without a null check, so
        /// the API is assumed to exist whenever an event arrives.
        /// </summary>
        private void HandleKongregateEvent(string eventName) {
            Debug.Log("HandleKongregateEvent: " + eventName);

            //get the Kongregate API singleton object
            var api = KongregateAPI.GetAPI();

            //very important to implement this switch statement based on event type, as several events will fire
            switch (eventName) {
                // Only logs; this class takes readiness from the auth-token or unavailable events.
                case "KONG_API_EVENT_READY":
                    Debug.Log("Kongregate API is ready");
                    Debug.Log("Kongregate Auto props as JSON: " + api.Analytics.GetAutoPropertiesJSON());
                    break;

                case "KONG_API_EVENT_USER_CHANGED":
                    //player user id and username are available, but network latency prevents that information
                    //from being passed into the non-async methods available from this class even in the same
                    //frame
                    mUserId = api.Services.GetUserId();
                    // These values are cached in fields only; no KoEvents event is sent for a user
                    // change.
                    mUsername = api.Services.GetUsername();
                    mGuest = api.Services.IsGuest();
                    mHasKongPlus = api.Services.HasKongPlus();
                    Debug.LogFormat("user {0} id {1} {2} a guest{3}", mUsername, mUserId, mGuest ? "is" : "is not", mHasKongPlus ? " and has Kong Plus" : String.Empty);
                    break;

                case "KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED":
                    //update your server session keys
                    mUserId = api.Services.GetUserId();
                    // KONG_AUTH_CHANGE listeners receive three arguments in this order: the guest
                    // flag, the user id as a string, and the auth token.
                    mAuthToken = api.Services.GetGameAuthToken();
                    mGuest = api.Services.IsGuest();
                    Debug.Log("user " + mUserId + " " + (mGuest ? "is" : "is not") + " a guest");
                    Debug.Log("game auth has changed");
                    IsReady = true;
                    KoEvents.DispatchEvent(KONG_AUTH_CHANGE, mGuest, mUserId.ToString(), mAuthToken);
                    break;

                // Opening and closing only record the window state; neither sends a KoEvents
                // event.
                case "KONG_API_EVENT_OPENING_KONGREGATE":
                    Debug.Log("Kongregate Window is opening - pausing logic and sound");
                    mKongregateWindowOpen = true;
                    break;

                case "KONG_API_EVENT_CLOSED_KONGREGATE":
                    Debug.Log("Kongregate Window is closed - resuming logic and sound");
                    mKongregateWindowOpen = false;
                    api.Mobile.ButtonHide();
                    break;

                case "KONG_API_EVENT_USER_INVENTORY":
                    break;

                case "KONG_API_EVENT_SERVICE_UNAVAILABLE":
                    Debug.Log("Kongregate Service Unavailable");

                    // IsReady is set here as well, so code waiting on it continues, and
                    // KONG_UNAVAILABLE tells listeners that the services are missing.
                    IsReady = true;
                    KoEvents.DispatchEvent(KONG_UNAVAILABLE);
                    // This will only occur if your game is served from the Kongregate CDN.
                    // There are 2 effective ways to handle this event:
                    // 1) Immediately disable any Kongregate functions that are not optional.
                    // 2) Exclude any Kongregate dependent code from required game logic, such
                    // that the game may function normally without Kongregate features, but
                    // Kongregate API calls will never have a player scored in a situation where
                    // they did not receive the expected value (item granted, notification
                    // presented, etc);
                    //
                    // This event does not cover all cases where the Kong API will be unavailable;
                    // for example, calling kongregateUnityAPI.Services.IsGuest() or similar user
                    // information functions without being signed into a Kongregate account will
                    // not fire a KONG_API_EVENT_SERVICE_UNAVAILABLE event, but will cause errors.
                    //
                    // Please make sure your game checks that the Kong API is available before
                    // calling any API methods that may return data unique to a logged-in account,
                    // such as game auth tokens and player specific statistics.
                    break;

                //purchase verification
                case "KONG_API_EVENT_RECEIPT_VERIFICATION_COMPLETED":
                    Debug.Log("A receipt has finished verification");
                    // Entries still processing are copied into a new dictionary that replaces the
                    // old one, which avoids changing the collection while its keys are enumerated.
                    // For example, with A verified and B still "PROCESSING", only B remains and
                    // mPurchaseReady becomes true.
                    var spin = new Dictionary<string, object>();
                    foreach (var transactionId in mTransactionsInVerification.Keys) {
                        var status = api.Mtx.ReceiptVerificationStatus(transactionId);
                        // Any status other than "PROCESSING" counts as finished, whether
                        // verification passed or failed.
                        if (status != "PROCESSING") {
                            mPurchaseReady = true;
                            Debug.Log("Verification for " + transactionId + " is " + status + " purchaseReady=" + mPurchaseReady);
                        } else {
                            Debug.Log("Still waiting on verification for " + transactionId);
                            spin[transactionId] = mTransactionsInVerification[transactionId];
                        }
                    }
                    mTransactionsInVerification = spin;
                    break;

                case "KONG_API_EVENT_SWRVE_RESOURCES_UPDATED":
                    // The event carries no arguments; listeners must fetch the updated values
                    // themselves.
                    KoEvents.DispatchEvent(NEW_SWRVE_VALUES);
                    break;
            }

            //important: unblock Kongregate Events so that they continue to function
            api.MessageReceived(eventName);
        }

        #region Settings


        /* interface */
        private long GetGameId() {
            return gameId;
        }

        /* interface */
        private string GetAPIKey() {
            return mobileApiKey;
        }

        /* interface */
        private string GetAPIDomain() {
            // Type.GetType with a bare name searches only the calling assembly and mscorlib, so
            // KongregateConstants must be a namespace-less type there. When it is found, the
            // static field is read with GetValue(null). The type must then declare the field, or
            // GetField returns null and GetValue throws. The other lookups below follow the same
            // pattern.
            Type c = Type.GetType("KongregateConstants");
            if (c == null) {
                return domainApiKey;
            }
            return (string)c.GetField("KONGREGATE_API_DOMAIN").GetValue(null);
        }

        /* interface */
        private string GetGooglePublicKey() {
            Type c = Type.GetType("KongregateConstants");
            if (c == null) {
                return googlePublicKey;
            }
            return (string)c.GetField("KONGREGATE_GOOGLE_PUBLIC_KEY").GetValue(null);
        }

        /* interface */
        private string GetKeenProjectId() {
            Type c = Type.GetType("KongregateConstants");
            if (c == null) {
                return keenProjectId;
            }
            return (string)c.GetField("KONGREGATE_KEEN_PROJECT_ID").GetValue(null);
        }

        /* interface */
        private string GetKeenWriteKey() {
            Type c = Type.GetType("KongregateConstants");
            if (c == null) {
                return keenWriteId;
            }
            return (string)c.GetField("KONGREGATE_KEEN_WRITE_KEY").GetValue(null);
        }

        /* interface */
        private string GetAppleId() {
            // Returns the serialized value directly, with no KongregateConstants lookup.
            return appleAppId;
        }

        private string GetAdxId() {
            Type type = Type.GetType("KongregateConstants");
            if (type == null) {
                return adxId;
            }
            return (string)type.GetField("KONGREGATE_ADX_ID").GetValue(null);
        }

        /* interface */
        public int GetSwrveAppId() {
            // Returns the Android production id on every platform. Initialize reads this together
            // with GetSwrveApiKey.
            return androidProductionSwrveId;
        }

        /* interface */
        public string GetSwrveApiKey() {
            return androidProductionSwrveApiKey;
        }

        /* interface */
        private string GetAdjustAppToken() {
            Type c = Type.GetType("KongregateConstants");
            if (c == null) {
                return adjustAppToken;
            }
            return (string)c.GetField("KONGREGATE_ADJUST_APP_TOKEN").GetValue(null);
        }

        /* interface */
        private Dictionary<string, object> GetAdjustEventTokenMap() {
            Type c = Type.GetType("KongregateConstants");
            if (c == null) {
                // Fallback map built from the serialized tokens under the keys "sale", "install"
                // and "session".
                return new Dictionary<string, object>
                {
                    {"sale", adjustSaleEventToken},
                    {"install", adjustInstallEventToken},
                    {"session", adjustSessionEventToken},
                };
            }
            // The constants field must hold a Dictionary<string, object>, or the cast throws
            // InvalidCastException.
            return (Dictionary<string, object>)c.GetField("KONGREGATE_ADJUST_EVENT_TOKEN_MAP").GetValue(null);
        }

        /**
         * The default implementation uses a public KongregateConstants class
         * written into the plugin when the Kongregate prefab is built into a game.
         * This preserves constants for development, but allows for secure keys to
         * be handled in different ways for publishing.
         */
        #endregion

        #region Statics
        public static bool isConnected {
            // True whenever an API instance exists; it does not check sign-in or network state.
            get {
                var api = KongregateAPI.GetAPI();
                return api != null;
            }
        }

        public static bool isGuest {
            get {
                var api = KongregateAPI.GetAPI();
                if (api != null) {
                    // Refreshes the cache from the API; before any API exists this returns false.
                    _isGuest = api.Services.IsGuest();
                }
                return _isGuest;
            }
        }

        public static string username {
            get {
                var api = KongregateAPI.GetAPI();
                if (api != null) {
                    _username = api.Services.GetUsername();
                }
                return _username;
            }
        }

        public static string userId {
            get {
                var api = KongregateAPI.GetAPI();
                if (api != null) {
                    // Converts the numeric id to text. Before any API exists the cached default
                    // "0" is returned.
                    _userId = api.Services.GetUserId().ToString();
                }
                return _userId;
            }
        }

        public static string gameAuthToken {
            get {
                var api = KongregateAPI.GetAPI();
                if (api != null) {
                    _gameAuthToken = api.Services.GetGameAuthToken();
                }
                return _gameAuthToken;
            }
        }

        #endregion

        #region helper functions
        /// <summary>
        /// Each line reads the static properties, so this also refreshes their caches. The auth
        /// token itself is not printed, only whether it is set.
        /// </summary>
        public static void displayKongConnectionInfo() {
            var str = "Is Connected: " + isConnected.ToString() + "\n" +
                      "Is Guest: " + isGuest.ToString() + "\n" +
                      "Username: " + username + "\n" +
                      "UserId: " + userId + "\n" +
                      "Game Authentication Token: " + (string.IsNullOrEmpty(gameAuthToken) ? "none" : "set") + "\n";
            Debug.LogError(str);
        }

        /// <summary>
        /// Coroutine: run it with StartCoroutine and wait for it to finish before reading FriendIDs
        /// or FriendUsernames. The username comes from the static property, so it is whatever the
        /// API reports at call time.
        /// </summary>
        public IEnumerator GetFriendsList() {
            string URL = string.Format("http://api.kongregate.com/api/user_info.json?username={0}&friends=true", username);
            // The using block disposes the WWW request once the response has been handled, on both
            // the success and error paths.
            using (WWW request = new WWW(URL)) {
                yield return request;
                if (string.IsNullOrEmpty(request.error)) {
                    try {
                        KoJsonNode node = new KoJsonNode(request.text);
                        KoJsonNode friendIDsNode = node["friend_ids"];
                        KoJsonNode friendNamesNode = node["friends"];
                        // A missing node leaves that list as it was, while the other list can
                        // still be replaced.
                        if (friendIDsNode != null) {
                            friendIDs = friendIDsNode.AsObject<List<string>>();
                        }
                        if (friendNamesNode != null) {
                            friendUsernames = friendNamesNode.AsObject<List<string>>();
                        }
                    } catch (Exception e) {
                        // Parse errors are logged and swallowed, so the coroutine ends normally
                        // and each list keeps whatever was assigned before the failure.
                        Debug.LogException(e);
                    }
                } else {
                    // On a transport error both lists are left unchanged.
                    Debug.LogError(string.Format("Encountered error requesting kongregate friends: {0}", request.error));
                }
            }
        }
        #endregion
    }
}
