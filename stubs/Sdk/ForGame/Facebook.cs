// Stand-in for the Facebook SDK for Unity (FB, AccessToken, Utilities): answers as a signed-out user unless a test, or the
// setting FACEBOOK_USER ("<id> <name>"), names the user on the device; no network.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sdk;
using UnityEngine;

namespace Facebook.Unity
{
    public interface IFacebookCallbackHandler
    {
    }

    public class AccessToken
    {
        public AccessToken(string tokenString, string userId, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = permissions.ToList();
        }

        /// <summary>
        /// Null while no user is logged in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string TokenString { get; private set; }

        public string UserId { get; private set; }

        public IEnumerable<string> Permissions { get; private set; }
    }

    public static class Utilities
    {
        public static string ToCommaSeparateList(IEnumerable<string> list)
        {
            return list == null ? string.Empty : string.Join(",", list);
        }
    }

    public static class FB
    {
        private sealed class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
            public string RawResult { get; set; }
            public bool Cancelled { get; set; }
            public AccessToken AccessToken { get; set; }
            public IList<object> ResultList { get; set; }
            public Texture2D Texture { get; set; }
        }

        private static string accountId;
        private static string accountName;
        private static readonly Dictionary<string, int> scores = new Dictionary<string, int>();

        static FB()
        {
            string[] account = StandInAccount.FromSetting("FACEBOOK_USER");
            if (account != null)
            {
                StandInSignIn(account[0], account[1]);
            }
        }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>
        /// Test hook: a Facebook user signed in on the device, who accepts the game's login requests (null id: nobody).
        /// </summary>
        public static void StandInSignIn(string userId, string name)
        {
            accountId = userId;
            accountName = name;
            if (userId == null)
            {
                LogOut();
            }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            StandInDispatcher.Post(() => onInitComplete?.Invoke());
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            // Shows no dialog, because both login calls share LogIn, while the SDK opens its login
            // dialog for the user to accept or cancel.
            LogIn(permissions, callback);
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        /// <summary>
        /// Without a signed-in user the login dialog is cancelled; with one, the asked permissions are granted.
        /// </summary>
        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> asked = permissions != null ? permissions.ToList() : new List<string>();
            StandInDispatcher.Post(() =>
            {
                Result result = new Result { Cancelled = accountId == null };
                if (accountId != null)
                {
                    IEnumerable<string> granted = AccessToken.CurrentAccessToken != null ? AccessToken.CurrentAccessToken.Permissions.Union(asked) : asked;
                    AccessToken.CurrentAccessToken = new AccessToken(Guid.NewGuid().ToString("N"), accountId, granted);
                    result.AccessToken = AccessToken.CurrentAccessToken;
                }
                Answer(result, new JObject { ["cancelled"] = result.Cancelled });
                callback?.Invoke(result);
            });
        }

        /// <summary>
        /// A local graph: the logged-in user's profile, no friends, and scores posted here.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            StandInDispatcher.Post(() =>
            {
                Result result = new Result();
                string[] path = query.Split('?')[0].Trim('/').Split('/');
                string id = path[0] == "me" && IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : path[0];
                string edge = path.Length > 1 ? path[1] : null;
                if (!IsLoggedIn)
                {
                    result.Error = "An active access token must be used to query information about the current user.";
                }
                else if (edge == "scores" && method == HttpMethod.POST)
                {
                    string score;
                    int value;
                    if (id == accountId && formData != null && formData.TryGetValue("score", out score) && int.TryParse(score, out value))
                    {
                        scores[id] = value;
                        Answer(result, new JObject { ["success"] = true });
                    }
                    else
                    {
                        result.Error = "Invalid score request";
                    }
                }
                else if (edge == "scores")
                {
                    JArray data = new JArray();
                    if (scores.ContainsKey(id))
                    {
                        data.Add(new JObject { ["score"] = scores[id], ["user"] = new JObject { ["id"] = id, ["name"] = id == accountId ? accountName : null } });
                    }
                    Answer(result, new JObject { ["data"] = data });
                }
                else if (edge == "friends")
                {
                    Answer(result, new JObject { ["data"] = new JArray() });
                }
                else if (edge == null && id == accountId)
                {
                    string[] names = (accountName ?? string.Empty).Split(new[] { ' ' }, 2);
                    Answer(result, new JObject { ["id"] = id, ["name"] = accountName, ["first_name"] = names[0], ["last_name"] = names.Length > 1 ? names[1] : string.Empty });
                }
                else if (edge == "picture")
                {
                    // A picture request gives an empty body and a null Texture here, while the SDK
                    // fills Texture when the Graph API returns an image.
                    Answer(result, new JObject());
                }
                else
                {
                    result.Error = "Unsupported get request: " + query;
                }
                if (result.Error != null)
                {
                    Answer(result, new JObject { ["error"] = new JObject { ["message"] = result.Error } });
                }
                callback?.Invoke(result);
            });
        }

        private static void Answer(Result result, JObject body)
        {
            result.RawResult = body.ToString(Newtonsoft.Json.Formatting.None);
            result.ResultDictionary = body.ToObject<Dictionary<string, object>>();
        }
    }
}
