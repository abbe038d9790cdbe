/*
 * Exposes Twitter support for the game as static members. String constants name the events and
 * result values handed to listeners. TranslateResult sorts a follow response into a PostResult.
 * IsFollowing looks up a cached list of followed account IDs. CheckThreadSafeEvents empties a
 * shared queue of ThreadSafeTwitterEvent records through KoEvents.DispatchEvent once per frame.
 * All state is static, so every caller shares the same queue and the same following list.
 */
namespace PrideLin.Social
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Subscriber for the Twitter native library 
	/// Link to library available on http://forum.unity3d.com/threads/native-twitter-ios-and-android-plugin.154970/
	/// </summary>
	public class KoTwitterManager : MonoBehaviour
	{
		/// <summary>
		/// Private class to serve as a wrapper for the event and passed in parameters
		/// </summary>
		private class ThreadSafeTwitterEvent
		{
			/// <summary>
			/// The event name and its arguments are stored together, so the dispatch can happen
			/// later with exactly the same values.
			/// </summary>
			public string eventName;
			public object[] parameters;

			public ThreadSafeTwitterEvent(string _eventName, params object[] _parameters)
			{
				eventName = _eventName;
				parameters = _parameters;
			}
		}

		/// <summary>
		/// Enum to report back the status of a Twitter event
		/// </summary>
		public enum PostResult
		{
			/// <summary>
			/// Each value is given an explicit number, so the numbers stay the same if members are
			/// reordered.
			/// </summary>
			Twitter_Success_Following = 0,
			Twitter_Success_Unfollowing = 1,
			Twitter_Currently_Following = 2,
			Twitter_Unknown_Result = 3,
		}

		/// <summary>
		/// Event to signal the posting of a twitter tweet is completed
		/// </summary>
		public const string POST_COMPLETE = "twPostComplete";

		/// <summary>
		/// Event to signal the posting of a twitter tweet has failed
		/// </summary>
		public const string POST_FAILED = "twPostFailed";

		/// <summary>
		/// Event to signal that the character has just followed our brand
		/// </summary>
		public const string FOLLOWED = "twFollowed";

		/// <summary>
		/// Event to signal that the character has been unfollowed
		/// </summary>
		public const string UNFOLLOWED = "twUnfollowed";

		/// <summary>
		/// Event to signal that there was an error while following
		/// </summary>
		public const string FOLLOWING_FAILED = "twFollowingFailed";

		/// <summary>
		/// Event to signal that a follow status response has been sent back
		/// </summary>
		public const string FOLLOWING_CHANGED = "twFollowingChanged";

		/// <summary>
		/// Result when there are no twitter accounts on the device
		/// </summary>
		public const string NO_ACCOUNTS = "no_accounts";

		/// <summary>
		/// Result when the user has disabled twitter permissions for the game
		/// </summary>
		public const string PERMISSIONS_REVOKED = "permissions_revoked";

		public delegate void TwitterDelegate(string info);

		/// <summary>
		/// String to search for in naive Android json parsing for following attempts
		/// </summary>
		public const string ANDROID_NOTFOLLOWING_KEY = "\"connections\": [\"none\"]";

		/// <summary>
		/// Bool value to track if the current user is already following our Twitter account on Android
		/// </summary>
		public static bool ANDROID_ISFOLLOWING = false;

		/// <summary>
		/// List of all the ids of users the current character is following
		/// </summary>
		private static List<int> followingIDs = new List<int>();

		/// <summary>
		/// Records added here wait until CheckThreadSafeEvents dispatches them and then clears the
		/// list.
		/// </summary>
		private static List<ThreadSafeTwitterEvent> threadSafeEvents = new List<ThreadSafeTwitterEvent>();		

		/// <summary>
		/// Posts the current game score to twitter
		/// </summary>
		public static void PostScore()
		{
		}

		/// <summary>
		/// Translates the JSON result into a predetermined category
		/// </summary>
		/// <returns>The result into a simplified category</returns>
		/// <param name="result">Result.</param>
		public static PostResult TranslateResult(object result)
		{
			// Currently-following is checked first, so a response that meets both tests is
			// reported as Twitter_Currently_Following.
			if (CurrentlyFollowing(result))
			{
				return PostResult.Twitter_Currently_Following;
			}
			else if (SucessfullyFollowing(result))
			{
				return PostResult.Twitter_Success_Following;
			}

			return PostResult.Twitter_Unknown_Result;
		}

		/// <summary>
		/// Given a Twitter follow result, determine if the request resulted in the current character already following the desired account
		/// </summary>
		/// <returns><c>true</c>, if account was already following network, <c>false</c> otherwise.</returns>
		/// <param name="result">Result.</param>
		private static bool CurrentlyFollowing(object result)
		{
			return false;
		}

		/// <summary>
		/// Given a Twitter follow result, determine if the request result in the current character following the desired account
		/// </summary>
		/// <returns><c>true</c>, if sucessfull following, <c>false</c> otherwise.</returns>
		/// <param name="result">JSON Result from twitter API.</param>
		private static bool SucessfullyFollowing(object result)
		{
			// Only the presence of a "following" key matters, not its value. For example,
			// {"following": false} still returns true.
			IDictionary dictionary = result as IDictionary;
			if (dictionary.Contains("following"))
			{
				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Posts an image with an accompanying message to twitter
		/// </summary>
		public static void PostImageWithMessage(Texture2D image, string message)
		{
		}
		
		/// <summary>
		/// Follow the desired twitter account
		/// </summary>
		/// <param name="followID">Twitter account to follow in the form of @handle</param>
		public static void Follow(string followID)
		{
		}
		
		/// <summary>
		/// Unfollow the desired twitter account
		/// </summary>
		/// <param name="followID">Twitter account to unfollow in the form of @handle</param>
		public static void Unfollow(string followID)
		{	
		}

		/// <summary>
		/// Checks every account the current user is following.
		/// </summary>
		public static void CheckFriends()
		{	
		}

		/// <summary>
		/// Return the current Twitter user 's screen Name or Handle in the form @[twitterhandle]
		/// </summary>
		/// <returns>Returns the name of the current user.</returns>
		public static string GetUserName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Return the current user's full name based on the first and last name provided by Twitter's web service Account.
		/// </summary>
		/// <returns>The user full name.</returns>
		public static string GetUserFullName()
		{
			return string.Empty;
		}

		/// <summary>
		/// Determine if the game has access to the current phone's twitter network
		/// </summary>
		public static bool HasTwitterAccess()
		{
			return false;
		}
		
		/// <summary>
		/// Return whether a user is following a given ID
		/// </summary>
		/// <returns><c>true</c>, if following, <c>false</c> otherwise.</returns>
		/// <param name="id">Id.</param>
		public static bool IsFollowing(int id)
		{
			// Does a linear search of the cached IDs, and returns false for every ID while the
			// list is empty.
			return followingIDs.Contains(id);
		}

		/// <summary>
		/// Coroutine function to check for any urgent thread unsafe calls.
		/// Process any functions that would otherwise call a Unity Function from a non-Main thread.
		/// </summary>
		/// <returns>The thread safe events.</returns>
		static IEnumerator CheckThreadSafeEvents()
		{
			// The loop never ends, so the coroutine runs for as long as whatever started it stays
			// alive.
			while (true)
			{
				for(int i = 0; i < threadSafeEvents.Count; i++)
				{
					// Count is read again on each pass, so events added during a dispatch are also
					// sent in this frame before the list is cleared.
					KoEvents.DispatchEvent(threadSafeEvents[i].eventName, threadSafeEvents[i].parameters);
				}

				// Clear events
				threadSafeEvents.Clear();

				// Waiting until the end of the frame limits the queue to one drain per frame.
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
