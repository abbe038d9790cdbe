// Stand-in for the Unity engine: Social with a local user who is never signed in (every request answers false).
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
                callback?.Invoke(false);
            }

            public void LoadFriends(Action<bool> callback)
            {
                callback?.Invoke(false);
            }
        }

        private static readonly ILocalUser user = new SignedOutUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback?.Invoke(false);
        }
    }
}
