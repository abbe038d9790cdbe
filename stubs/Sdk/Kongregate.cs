// Stand-in for the Kongregate mobile SDK and its web API's user_info: answers as a signed-out guest unless a test signs a user in, or
// the setting KONGREGATE_USER ("<id> <name>") names the session kept on the device; analytics go to
// the analytics log (AnalyticsLog.cs); nothing leaves this machine.
using System;
using System.Collections.Generic;
using System.Reflection;
using Sdk;
using UnityEngine;

namespace Kongregate
{
    public class KongregateSettings
    {
        public bool WebEnabled;
        public bool Debug;
        public bool ButtonCalcScreenCoordinates;
        public bool DeferAnalytics;
        public string ApiDomain;
        public int SwrveAppId;
        public string SwrveApiKey;
        public string AdjustAppToken;
        public string AdjustEnvironment;
        public Dictionary<string, object> AdjustEventTokenMap;
    }
}

public class KongregateAPI
{
    public static readonly Kongregate.KongregateSettings Settings = new Kongregate.KongregateSettings();

    private static KongregateAPI instance;
    private static long userId;
    private static string username = string.Empty;
    private static string authToken = string.Empty;
    private static readonly Dictionary<string, List<KeyValuePair<long, string>>> Friends = new Dictionary<string, List<KeyValuePair<long, string>>>();

    static KongregateAPI()
    {
        // The session the SDK keeps on the device: the setting's user, else a guest.
        string[] account = StandInAccount.FromSetting("KONGREGATE_USER");
        if (account != null)
        {
            StandInSignIn(long.Parse(account[0]), account[1]);
        }
    }

    private string listenerObject;
    private string listenerMethod;

    public readonly ServicesApi Services = new ServicesApi();
    public readonly MobileApi Mobile = new MobileApi();
    public readonly AnalyticsApi Analytics = new AnalyticsApi();
    public readonly MtxApi Mtx = new MtxApi();

    public static KongregateAPI Initialize(long gameId, string apiKey)
    {
        instance = new KongregateAPI();
        return instance;
    }

    /// <summary>
    /// Null until Initialize has run.
    /// </summary>
    public static KongregateAPI GetAPI()
    {
        return instance;
    }

    /// <summary>
    /// Events go, as by SendMessage, to the named object's method; the service reports ready and the current user's token on a later frame.
    /// </summary>
    public void SetEventListener(string objectName, string methodName)
    {
        listenerObject = objectName;
        listenerMethod = methodName;
        Raise("KONG_API_EVENT_READY");
        Raise("KONG_API_EVENT_USER_CHANGED");
        Raise("KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED");
    }

    public void MessageReceived(string eventName)
    {
    }

    public void OnPause()
    {
    }

    public void OnResume()
    {
    }

    /// <summary>
    /// Test hook: signs a Kongregate user in (userId 0 signs out back to a guest, and forgets the friends) and raises the change events.
    /// </summary>
    public static void StandInSignIn(long id, string name)
    {
        if (id == 0)
        {
            Friends.Clear();
        }
        userId = id;
        username = id != 0 ? name : string.Empty;
        authToken = id != 0 ? Guid.NewGuid().ToString("N") : string.Empty;
        if (instance != null)
        {
            instance.Raise("KONG_API_EVENT_USER_CHANGED");
            instance.Raise("KONG_API_EVENT_GAME_AUTH_TOKEN_CHANGED");
        }
    }

    /// <summary>
    /// Test hook: makes friendName (friendId) a Kongregate friend of the user called username.
    /// </summary>
    public static void StandInAddFriend(string username, long friendId, string friendName)
    {
        if (!Friends.TryGetValue(username, out List<KeyValuePair<long, string>> list))
        {
            Friends[username] = list = new List<KeyValuePair<long, string>>();
        }
        list.Add(new KeyValuePair<long, string>(friendId, friendName));
    }

    /// <summary>
    /// The Kongregate web API's user_info answer for a user name with friends=true: the friends' ids and names.
    /// </summary>
    public static string StandInUserInfo(string username)
    {
        Friends.TryGetValue(username ?? string.Empty, out List<KeyValuePair<long, string>> list);
        list = list ?? new List<KeyValuePair<long, string>>();
        return new Newtonsoft.Json.Linq.JObject
        {
            ["username"] = username,
            ["friend_ids"] = new Newtonsoft.Json.Linq.JArray(list.ConvertAll(f => f.Key.ToString())),
            ["friends"] = new Newtonsoft.Json.Linq.JArray(list.ConvertAll(f => f.Value)),
        }.ToString();
    }

    /// <summary>
    /// Whether the ticket is the one issued to that signed-in user (the PlayFab stand-in checks Kongregate logins with it).
    /// </summary>
    internal static bool StandInTicketValid(string kongregateId, string ticket)
    {
        return userId != 0 && kongregateId == userId.ToString() && !string.IsNullOrEmpty(ticket) && ticket == authToken;
    }

    private void Raise(string eventName)
    {
        StandInDispatcher.Post(() =>
        {
            GameObject listener = listenerObject != null ? GameObject.Find(listenerObject) : null;
            if (listener == null)
            {
                return;
            }
            foreach (MonoBehaviour behaviour in listener.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethod(listenerMethod, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { typeof(string) }, null);
                if (method != null)
                {
                    method.Invoke(behaviour, new object[] { eventName });
                }
            }
        });
    }

    public class ServicesApi
    {
        public long GetUserId()
        {
            return userId;
        }

        public string GetUsername()
        {
            return username;
        }

        public bool IsGuest()
        {
            return userId == 0;
        }

        public bool HasKongPlus()
        {
            return false;
        }

        public string GetGameAuthToken()
        {
            return authToken;
        }
    }

    public class MobileApi
    {
        public void ButtonHide()
        {
        }

        public void OpenKongregateWindow(string target = null)
        {
        }
    }

    public class AnalyticsApi
    {
        public void SetCommonPropsCallback(Func<Dictionary<string, object>> callback)
        {
        }

        public void Start()
        {
        }

        public void AddEvent(string eventId, Dictionary<string, object> eventMap)
        {
            AnalyticsLog.Append("kongregate", "AddEvent", eventId, eventMap);
        }

        public void StartPurchase(string productId, int quantity, Dictionary<string, object> eventMap)
        {
            AnalyticsLog.Append("kongregate", "StartPurchase", productId, quantity, eventMap);
        }

        public void FinishPurchase(string result, string transactionId, Dictionary<string, object> eventMap, string signature = null)
        {
            AnalyticsLog.Append("kongregate", "FinishPurchase", result, transactionId, eventMap);
        }

        public string GetAutoPropertiesJSON()
        {
            return "{}";
        }
    }

    public class MtxApi
    {
        /// <summary>
        /// No receipt verifies here.
        /// </summary>
        public string ReceiptVerificationStatus(string transactionId)
        {
            return "FAIL";
        }
    }
}
