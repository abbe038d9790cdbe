// Stand-in for the Unity engine: Social, whose local user and reports are the activated platform's, else one never signed in (every request answers false).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }

        IUserProfile[] friends { get; }

        void Authenticate(Action<bool> callback);

        void LoadFriends(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }

        void ReportProgress(string achievementID, double progress, Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class SignedOutUser : ILocalUser
        {
            public string id
            {
                get { return "0"; }
            }

            public bool authenticated
            {
                get { return false; }
            }

            public IUserProfile[] friends
            {
                get { return new IUserProfile[0]; }
            }

            public void Authenticate(Action<bool> callback)
            {
                // Signing in always answers false in this stub, unlike Unity's default Local
                // platform, whose Authenticate marks the user signed in and answers true.
                callback?.Invoke(false);
            }

            public void LoadFriends(Action<bool> callback)
            {
                callback?.Invoke(false);
            }
        }

        private static readonly ILocalUser user = new SignedOutUser();

        // The platform a plug-in activates; without one the local user stays signed out.
        public static ISocialPlatform Active { get; set; }

        public static ILocalUser localUser
        {
            get { return Active != null ? Active.localUser : user; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (Active != null)
            {
                Active.ReportProgress(achievementID, progress, callback);
            }
            else
            {
                callback?.Invoke(false);
            }
        }
    }
}
