// Stand-in for the PlayFab service: a local cloud kept in memory and in playfab.json under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using PlayFab.ClientModels;
using Sdk;
using UnityEngine;

namespace PlayFab
{
    public static class PlayFabStandIn
    {
        internal sealed class Record
        {
            public string Value;
            public bool Public;
        }

        internal sealed class User
        {
            public string PlayFabId, Username, Email, PasswordHash, DisplayName;
            public string CustomId, KongregateId, GoogleId, GameCenterId, AndroidDeviceId;
            public bool Banned;
            public Dictionary<string, Record> Data = new Dictionary<string, Record>();
            public Dictionary<string, Record> ReadOnlyData = new Dictionary<string, Record>();
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, List<string>> Friends = new Dictionary<string, List<string>>();
            // Held in memory only: playfab.json keeps no items, so none is restored from it at boot.
            [JsonIgnore]
            public List<ItemInstance> Inventory = new List<ItemInstance>();
        }

        internal sealed class Cloud
        {
            public Dictionary<string, string> TitleData = new Dictionary<string, string>();
            public List<TitleNewsItem> News = new List<TitleNewsItem>();
            public Dictionary<string, List<CatalogItem>> Catalogs = new Dictionary<string, List<CatalogItem>>();
            public List<User> Users = new List<User>();
            public long NextId = 1;
        }

        internal sealed class Failure : Exception
        {
            public readonly PlayFabError Error;

            public Failure(PlayFabError error) : base(error.ErrorMessage)
            {
                Error = error;
            }
        }

        /// <summary>
        /// The title this machine's cloud serves: server and admin calls name it and carry its secret key.
        /// </summary>
        public static string TitleId = "LOCAL", SecretKey = "local-secret-key";

        private static Cloud cloud;
        private static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playfab.json"); }
        }

        internal static Cloud State
        {
            get
            {
                if (cloud == null)
                {
                    // The cloud is read from playfab.json only on first use. Reload and Reset set
                    // it back to null, and the next access reads the file again or starts empty.
                    cloud = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Cloud>(File.ReadAllText(FilePath)) : new Cloud();
                }
                return cloud;
            }
        }

        /// <summary>
        /// Test hook: wipes the cloud (memory and file) and every session.
        /// </summary>
        public static void Reset()
        {
            Reload();
            cloud = new Cloud();
            if (File.Exists(FilePath))
            {
                File.Delete(FilePath);
            }
        }

        /// <summary>
        /// Test hook: forgets the in-memory cloud and sessions, as a restart does; the next call reads playfab.json.
        /// </summary>
        public static void Reload()
        {
            cloud = null;
            sessions.Clear();
            PlayFabClientAPI.ForgetSession();
        }

        /// <summary>
        /// Test hook standing for the title's console: sets (or, with null, removes) a title data key.
        /// </summary>
        public static void SetTitleData(string key, string value)
        {
            if (value == null)
            {
                State.TitleData.Remove(key);
            }
            else
            {
                State.TitleData[key] = value;
            }
            Save();
        }

        /// <summary>
        /// Test hook standing for the console: adds an item to a catalogue (null names the primary catalogue).
        /// </summary>
        internal static void AddCatalogItem(string catalogVersion, CatalogItem item)
        {
            string key = catalogVersion ?? string.Empty;
            if (!State.Catalogs.ContainsKey(key))
            {
                State.Catalogs[key] = new List<CatalogItem>();
            }
            State.Catalogs[key].Add(Copy(item));
            Save();
        }

        /// <summary>
        /// Test hook standing for the console: bans or unbans a player; a banned player cannot log in.
        /// </summary>
        public static void SetBanned(string playFabId, bool banned)
        {
            FindUser(playFabId).Banned = banned;
            Save();
        }

        internal static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(State));
        }

        /// <summary>
        /// Runs a request against the cloud now and hands its outcome to the callbacks on a later frame.
        /// </summary>
        internal static void Call<TRequest, TResult>(TRequest request, Action<TResult> resultCallback, Action<PlayFabError> errorCallback, Func<TResult> handler)
            where TResult : PlayFabResultCommon<TRequest>
        {
            TResult result = null;
            PlayFabError error = null;
            try
            {
                // The handler runs during the call itself rather than after a network round trip.
                // Only a Failure becomes an error callback; any other exception escapes to the
                // caller at once. Every successful call, a read included, rewrites playfab.json.
                result = handler();
                result.Request = request;
                Save();
            }
            catch (Failure failure)
            {
                error = failure.Error;
            }
            StandInDispatcher.Post(() =>
            {
                if (error != null)
                {
                    if (errorCallback != null)
                    {
                        errorCallback(error);
                    }
                }
                else if (resultCallback != null)
                {
                    resultCallback(result);
                }
            });
        }

        internal static Failure Fail(PlayFabErrorCode code, string message, int httpCode = 400)
        {
            return new Failure(new PlayFabError { HttpCode = httpCode, Error = code, ErrorMessage = message });
        }

        internal static T Copy<T>(T value)
        {
            return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(value));
        }

        internal static string Hash(string password)
        {
            return Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(password ?? string.Empty)));
        }

        internal static User FindUser(string playFabId)
        {
            User user = State.Users.Find(u => u.PlayFabId == playFabId);
            if (user == null || string.IsNullOrEmpty(playFabId))
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found", 404);
            }
            return user;
        }

        internal static User SessionUser(string ticket)
        {
            string playFabId;
            if (string.IsNullOrEmpty(ticket))
            {
                throw Fail(PlayFabErrorCode.NotAuthenticated, "Must be logged in to call this method", 401);
            }
            if (!sessions.TryGetValue(ticket, out playFabId))
            {
                throw Fail(PlayFabErrorCode.ExpiredAuthToken, "Session ticket is not valid or has expired", 401);
            }
            return FindUser(playFabId);
        }

        /// <summary>
        /// Finds the account matching the credentials, creating it when allowed, and opens a session.
        /// </summary>
        internal static LoginResult LogIn(string id, Func<User, bool> match, bool? createAccount, Action<User> fill)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
            }
            User user = State.Users.Find(u => match(u));
            if (user == null)
            {
                if (createAccount != true)
                {
                    throw Fail(PlayFabErrorCode.AccountNotFound, "User not found", 404);
                }
                user = NewUser();
                fill(user);
            }
            return new LoginResult { PlayFabId = user.PlayFabId, SessionTicket = StartSession(user) };
        }

        // Opens a session for the account found by name or email, when the password matches.
        internal static LoginResult PasswordLogIn(User user, string password, PlayFabErrorCode wrong, string wrongMessage)
        {
            if (user == null)
            {
                throw Fail(PlayFabErrorCode.AccountNotFound, "User not found", 404);
            }
            if (user.PasswordHash != Hash(password))
            {
                throw Fail(wrong, wrongMessage, 401);
            }
            return new LoginResult { PlayFabId = user.PlayFabId, SessionTicket = StartSession(user) };
        }

        internal static User NewUser()
        {
            // Ids here are sequential and predictable. With NextId 1 the id is 0x1000000000000000
            // + 7919, written "1000000000001EEF". The next one is "1000000000003DDE".
            User user = new User { PlayFabId = (0x1000000000000000L + State.NextId++ * 7919).ToString("X") };
            State.Users.Add(user);
            return user;
        }

        internal static string StartSession(User user)
        {
            if (user.Banned)
            {
                throw Fail(PlayFabErrorCode.AccountBanned, "The account making this request is currently banned", 403);
            }
            // Tickets here never expire. Only Reload or Reset clears them, so a ticket stays valid
            // for as long as the process keeps its sessions.
            string ticket = user.PlayFabId + "-" + Guid.NewGuid().ToString("N");
            sessions[ticket] = user.PlayFabId;
            return ticket;
        }

        internal static Dictionary<string, UserDataRecord> ReadData(Dictionary<string, Record> data, List<string> keys, bool publicOnly)
        {
            Dictionary<string, UserDataRecord> result = new Dictionary<string, UserDataRecord>();
            foreach (KeyValuePair<string, Record> pair in data)
            {
                if ((keys == null || keys.Contains(pair.Key)) && (pair.Value.Public || !publicOnly))
                {
                    result[pair.Key] = new UserDataRecord { Value = pair.Value.Value };
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the given keys; a null value removes its key.
        /// </summary>
        internal static void WriteData(Dictionary<string, Record> data, Dictionary<string, string> values, bool isPublic)
        {
            if (values != null)
            {
                foreach (KeyValuePair<string, string> pair in values)
                {
                    if (pair.Value == null)
                    {
                        data.Remove(pair.Key);
                    }
                    else
                    {
                        data[pair.Key] = new Record { Value = pair.Value, Public = isPublic };
                    }
                }
            }
        }

        internal static Dictionary<string, string> ReadTitleData(List<string> keys)
        {
            return State.TitleData.Where(pair => keys == null || keys.Contains(pair.Key)).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        internal static UserAccountInfo AccountInfo(User user, UserAccountInfo info)
        {
            info.PlayFabId = user.PlayFabId;
            info.TitleInfo = new UserTitleInfo { DisplayName = user.DisplayName };
            return info;
        }

        /// <summary>
        /// The players holding the statistic, highest first, each with its zero-based position.
        /// </summary>
        internal static List<PlayerLeaderboardEntry> Board(IEnumerable<User> users, string statistic)
        {
            List<PlayerLeaderboardEntry> board = new List<PlayerLeaderboardEntry>();
            foreach (User user in users.Where(u => u.Statistics.ContainsKey(statistic)).OrderByDescending(u => u.Statistics[statistic]))
            {
                // OrderByDescending keeps the Users order for equal values, so tied players still
                // get distinct, consecutive positions.
                board.Add(new PlayerLeaderboardEntry { PlayFabId = user.PlayFabId, DisplayName = user.DisplayName, StatValue = user.Statistics[statistic], Position = board.Count });
            }
            return board;
        }

        internal static List<PlayerLeaderboardEntry> Around(List<PlayerLeaderboardEntry> board, string playFabId, int? maxResults)
        {
            int max = maxResults ?? 10;
            int index = board.FindIndex(entry => entry.PlayFabId == playFabId);
            // The window is clamped to the board. With 20 entries and max 10, a player at index 18
            // gives min(13, 10) = 10, which is entries 10 to 19. A player who is not on the board
            // (index -1) gives start 0.
            int start = Math.Max(0, Math.Min(index - max / 2, board.Count - max));
            return board.Skip(start).Take(max).ToList();
        }

        internal static IEnumerable<User> WithFriends(User user)
        {
            return State.Users.Where(u => u == user || user.Friends.ContainsKey(u.PlayFabId));
        }
    }
}
