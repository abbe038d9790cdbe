// Stand-in for the Google Play Games plug-in (and the Play services Status type it names): answers as a signed-out player unless a test, or the setting
// GOOGLE_PLAY_USER ("<id> <name>"), names the player on the device.
using System;
using System.Collections.Generic;
using Sdk;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public class PlatformConfiguration
    {
    }
}

namespace GooglePlayGames.Native.Cwrapper
{
    internal static class Types
    {
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        private sealed class LocalUser : ILocalUser
        {
            public string userId;
            public string userName;
            public bool signedIn;

            public string id
            {
                get { return signedIn ? userId : string.Empty; }
            }

            public bool authenticated
            {
                get { return signedIn; }
            }

            public IUserProfile[] friends
            {
                get { return new IUserProfile[0]; }
            }

            /// <summary>
            /// Succeeds on a later frame only for the player on the device (a test's or the setting's).
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                StandInDispatcher.Post(() =>
                {
                    signedIn = userId != null;
                    callback?.Invoke(signedIn);
                });
            }

            public void LoadFriends(Action<bool> callback)
            {
                StandInDispatcher.Post(() => callback?.Invoke(signedIn));
            }
        }

        private static PlayGamesPlatform instance;
        private readonly LocalUser user = new LocalUser();
        // Each player's achievements as reported: id to progress (100 unlocks), by player id.
        private readonly Dictionary<string, Dictionary<string, double>> achievements = new Dictionary<string, Dictionary<string, double>>();

        private PlayGamesPlatform()
        {
            string[] account = StandInAccount.FromSetting("GOOGLE_PLAY_USER");
            if (account != null)
            {
                user.userId = account[0];
                user.userName = account[1];
            }
        }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get { return instance ?? (instance = new PlayGamesPlatform()); }
        }

        public ILocalUser localUser
        {
            get { return user; }
        }

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration configuration)
        {
            if (instance == null)
            {
                instance = new PlayGamesPlatform();
            }
        }

        public static PlayGamesPlatform Activate()
        {
            UnityEngine.Social.Active = Instance;
            return Instance;
        }

        /// <summary>
        /// Test hook: the Google player on the device (null id: nobody); the game still has to authenticate.
        /// </summary>
        public static void StandInSignIn(string userId, string userName)
        {
            Instance.user.userId = userId;
            Instance.user.userName = userName;
            Instance.user.signedIn = false;
        }

        public void Authenticate(Action<bool> callback)
        {
            user.Authenticate(callback);
        }

        public bool IsAuthenticated()
        {
            return user.signedIn;
        }

        public string GetUserId()
        {
            return user.id;
        }

        public string GetUserDisplayName()
        {
            return user.signedIn ? user.userName : string.Empty;
        }

        public void SignOut()
        {
            user.signedIn = false;
        }

        /// <summary>
        /// Keeps the signed-in player's progress on the achievement (never lowering it) and answers true on a later frame;
        /// signed out, answers false. A report of an achievement already unlocked is logged as such.
        /// </summary>
        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool signedIn = user.signedIn;
            if (signedIn)
            {
                if (!achievements.TryGetValue(user.userId, out Dictionary<string, double> kept))
                {
                    achievements[user.userId] = kept = new Dictionary<string, double>();
                }
                kept.TryGetValue(achievementID, out double before);
                kept[achievementID] = Math.Max(before, progress);
                UnityEngine.Debug.Log(string.Format("[PlayGames] {0} reports {1}: {2}%{3}", user.userId, achievementID, progress,
                    before >= 100 ? " (already unlocked)" : string.Empty));
            }
            StandInDispatcher.Post(() => callback?.Invoke(signedIn));
        }
    }
}

namespace Com.Google.Android.Gms.Common.Api
{
    public class Status
    {
    }
}
