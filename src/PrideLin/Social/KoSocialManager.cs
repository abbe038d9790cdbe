/*
 * Runs this manager's load step. It signs the player in to Google Play Games, then loads the
 * player's friend list when sign-in worked. BeginLoad starts each request and then waits frame by
 * frame on a "waiting" flag. The matching callback clears that flag whether the request succeeded
 * or failed. BeginLoad only continues once the callback has run. The user name, ID, Authenticated
 * flag and Friends are filled in only by these callbacks, so read them after BeginLoad finishes.
 */
namespace PrideLin.Social
{
    using UnityEngine;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine.SocialPlatforms;
    using Quavarel.Managers;
    using GooglePlayGames;
    using GooglePlayGames.BasicApi;

    public class KoSocialManager : KoLoadableManager<KoSocialManager>, ILoadable
    {
        public const string LOG_CATEGORY = "Social";

        /// <summary>
        /// Is the user authorized for Social usage and whether we can use Social services.
        /// </summary>
        private bool _authenticated = false;

        /// <summary>
        /// The display name of the authorized user.
        /// </summary>
        private string _userName = string.Empty;

        /// <summary>
        /// The ID provided by Google Play services of the authorized user.
        /// </summary>
        private string _userID = string.Empty;


        /// <summary>
        /// A single record kept for the life of the manager; SetLoadResponse changes its fields in
        /// place.
        /// </summary>
        private LoadResponse loadResponse = new LoadResponse();

        public bool Authenticated
        {
            get
            {
                return _authenticated;
            }
        }

        public string UserName
        {
            get
            {
                return _userName;
            }
        }
        
        public string UserID
        {
            get
            {
                return _userID;
            }
        }

        public IUserProfile[] Friends
        {
            get;
            private set;
        }

        /// <summary>
        /// A fixed value of -10 that the base loader reads; nothing else in this class uses it.
        /// </summary>
        public override int LoadPrority
        {
            get
            {
                return -10;
            }
        }

        public string GoogleAccessToken
        {
            get;
            private set;
        }

        /// <summary>
        /// Set to true at the start of BeginLoad, and cleared by AuthenticateCallback on every
        /// outcome, including failure.
        /// </summary>
        public bool IsWaitingForAuthentication
        {
            get;
            private set;
        }

        /// <summary>
        /// Set to true only when a friend request is actually sent. If no request is made, it stays
        /// false, so the second wait in BeginLoad ends at once.
        /// </summary>
        public bool IsWaitingForFriends
        {
            get;
            private set;
        }
        
        public LoadResponse GetLoadResponse ( ) { 
            return loadResponse;
        }

        /// <summary>
        /// Every call overwrites all three fields, so leaving out the optional arguments resets
        /// success to true and message to empty.
        /// </summary>
        public void SetLoadResponse ( bool complete, bool success = true, string message = "" ) {
            loadResponse.loadComplete = complete;
            loadResponse.success = success;
            loadResponse.message = message;
        }

        /*
		 * Social Manager Loading flow
		 * 1) Attempt to authenticate with Social in case the user is logged in via the Social Accounts framework
		 * 2) If we are authenticated, attempt to grab the friend list of the current user.
		 * 3) When we have both of these are done, finish loading
		 */
        public IEnumerator BeginLoad()
        {
            KoLogger.Log(LOG_CATEGORY, "[KoSocialManager] Initializing");

            // Clear the Google-related Info
            GoogleAccessToken = string.Empty;

            // Perform Login
            IsWaitingForAuthentication = true;
            
            // Try authenticating if we aren't logged in.
            if (!PlayGamesPlatform.Instance.IsAuthenticated())
            {
                // BeginLoad waits until this callback runs; if it never fires, the load never
                // continues past the first wait.
                PlayGamesPlatform.Instance.Authenticate(AuthenticateCallback);
            }
            else
            {
                // Fire standard callback since we are already authenticated.
                AuthenticateCallback(true);
            }

            // Wait for a result.
            yield return new WaitWhile(() =>
            {
                // Checked again every frame until AuthenticateCallback clears the flag.
                return IsWaitingForAuthentication;
            });


            KoLogger.Log(LOG_CATEGORY, "[KoSocialManager] authenticated:" + this.Authenticated);
            
            //Login done, check to see if we are authenticated.
            if (Authenticated
                && Friends == null)
            {
                // Friends is only non-null after an earlier request succeeded. In that case the
                // request is skipped. After a failed request Friends stays null, so the next load
                // tries again.
                KoLogger.Log(LOG_CATEGORY, "[KoSocialManager] Requesting friends");
                IsWaitingForFriends = true;
                // The request goes through Social.localUser, but GetFriendsCallback reads the
                // result from PlayGamesPlatform.Instance.localUser.
                Social.localUser.LoadFriends(GetFriendsCallback);
            }

            // Wait for a result.
            yield return new WaitWhile(() =>
            {
                return IsWaitingForFriends;
            });

            KoLogger.Log(LOG_CATEGORY, "[KoSocialManager] All Actions Complete");
        }
        
        public void ResetData()
        {       
        }

        /// <summary>
        /// Runs either straight from BeginLoad, when the player is already signed in, or later as
        /// the platform's callback.
        /// </summary>
        private void AuthenticateCallback(bool success)
        {
            if (success)
            {
                if (PlayGamesPlatform.Instance.IsAuthenticated())
                {
                    _userName = PlayGamesPlatform.Instance.GetUserDisplayName();
                    _userID = PlayGamesPlatform.Instance.GetUserId();

                    // The player counts as signed in only if the platform returns a non-empty ID.
                    // For example, IsAuthenticated true with GetUserId returning "" leaves
                    // Authenticated false.
                    _authenticated = !string.IsNullOrEmpty(_userID);
                }
                else
                {
                    _userName = string.Empty;
                    _userID = string.Empty;

                    _authenticated = false;
                }
            }
            else
            {
                // When the callback reports failure, the name, ID and flag from any earlier load
                // are left unchanged.
                KoLogger.LogError(LOG_CATEGORY, "[KoSocialManager] Failed to authenticate user for Social services");
            }

            // Stop waiting for the authentication, we are done here, one way or another.
            IsWaitingForAuthentication = false;
        }

        /// <summary>
        /// Friends is assigned only on success, so a failed request keeps the earlier value, which
        /// is null if there was none.
        /// </summary>
        private void GetFriendsCallback(bool success)
        {
            if (success)
            {
                Friends = PlayGamesPlatform.Instance.localUser.friends;
            }
            else
            {
                KoLogger.LogError(LOG_CATEGORY, "[KoSocialManager] Failed to get friends for local user");
            }

            // Stop waiting for the friends callback, we are done here one way or another.
            IsWaitingForFriends = false;
        }

        /// <summary>
        /// The explicit interface member reads and writes the class's own IsLoaded, so the loader
        /// and the class share one flag.
        /// </summary>
        bool ILoadable.IsLoaded
        {
            get
            {
                return this.IsLoaded;
            }
            set
            {
                this.IsLoaded = value;
            }
        }
    }
}
