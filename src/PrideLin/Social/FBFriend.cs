/*
 * Facebook friend data and permission settings. FBFriend adds an installed flag to SocialFriend
 * and fetches its profile picture and score through KoFacebookManager.Get, whose callbacks fill
 * the inherited fields once the Graph responses arrive. FBPermissions keeps inspector-editable
 * toggles and turns the enabled ones into permission names, either as a list or as one
 * comma-joined string.
 */
using System;
using Facebook;
using Facebook.Unity;
using LitJson;
using UnityEngine;

namespace PrideLin.Social
{	
	/// <summary>
	/// Target for JSON mapping of a friend list response: the entries in data plus the raw paging
	/// block.
	/// </summary>
	public class DeserializedFBFriendInfo
	{
		//Normal data array
		public FBFriend[] data;
		
		public System.Collections.Generic.Dictionary<object, object> paging;	
	}

	public class FBFriend : SocialFriend
	{
		/// <summary>
		/// Only the three-argument constructor or the installed property sets this, so it stays
		/// false otherwise.
		/// </summary>
		private bool _installed;

		public FBFriend ()
		{
			
		}
		
		public FBFriend (string name, string id)
		{
			_name = name;
			_id = id;
		}
		
		public FBFriend (string name, string id, bool installed)
		{
			_name = name;
			_id = id;
			_installed = installed;
		}
		
		public bool installed
		{
			get{return _installed;}
			set{_installed = value;}
		}
		
		/// <summary>
		/// Does nothing when no manager instance exists; otherwise the picture arrives later in
		/// ProfilePictureLoaded.
		/// </summary>
		public override void LoadProfilePicture ()
		{
			if(KoFacebookManager.Get != null)
			{
				KoFacebookManager.Get.LoadProfilePicture (id, ProfilePictureLoaded);
			}
		}
		
		public override void LoadScore ()
		{
			if(KoFacebookManager.Get != null)
			{
				// Reset before the request so a reader can see the score is pending; the callback
				// sets it back to true whether or not the request failed.
				_scoreLoaded = false;
				KoFacebookManager.Get.GetScores (_id, ScoresLooaded);
			}
		}
		
		/// <summary>
		/// Of the three branches, only a response with no error and a non-null texture changes
		/// _profilePic; the other two only log.
		/// </summary>
		private void ProfilePictureLoaded (IGraphResult response)
		{
			if (response.Error != null)
			{
				Debug.LogError (response.Error);
			}
			else if(response.Texture != null)
			{
				Debug.Log ("Got profile picture for: " + name);
				_profilePic = response.Texture;
			}
			else
			{
				Debug.LogWarning ("No profile pic loaded");
			}
		}
		
		private void ScoresLooaded (IGraphResult response)
		{
			// Flag and score are set before the error check, so a failed request still ends as
			// "loaded" with a score of 0.
			_scoreLoaded = true;
			_score = 0;
			if (response.Error != null)
			{
				Debug.LogError ("ERROR LOADING SCORE " + response.Error);
			}else{
				Debug.Log ("SCORE LOADED " + response.RawResult);
				// The raw JSON is mapped into the container and only the first entry's score is
				// used; an empty data array leaves the score at 0.
				DeserializedFBScoreContainer deserializedScores = JsonMapper.ToObject<DeserializedFBScoreContainer>(response.RawResult);
				if(deserializedScores.data.Length > 0)
					score = deserializedScores.data[0].score;
				Debug.Log ("Score for " + name + " = " + score);
			}			
		}
		
		public override string ToString()
		{
			// For example, a friend named Ann with id 42 who has the app installed gives "NAME:
			// Ann, ID: 42, INSTALLED: True".
			return string.Format ("NAME: {0}, ID: {1}, INSTALLED: {2}", _name, _id, _installed);
		}
	}
	
	/// <summary>
	/// Serializable, with private fields marked SerializeField, so Unity shows and stores these
	/// toggles in the inspector, grouped under the two headers.
	/// </summary>
	[Serializable]
	public class FBPermissions
	{
		private const string NEWS_FEED = "read_stream";
		private const string ONLINE_PRESENCE = "user_online_presence";
		private const string FRIENDS_ONLINE_PRESENCE = "friends_online_presence";
		private const string GAMES_ACTIVITY = "user_games_activity";
		private const string FRIENDS_GAMES_ACTIVITY = "friends_games_activity";
		private const string PUBLISH_ACTIONS = "publish_actions";
		private const string LOCATION = "user_location";
		private const string FRIENDS_LOCATION = "friends_location";
		private const string USER_PHOTOS = "user_photos";
		private const string FRIENDS_PHOTOS = "friends_photos";
		private const string STATUS = "user_status";
		private const string FRIENDS_STATUS = "friends_status";
		private const string USER_LIKES = "user_likes";
		private const string USER_FRIENDS = "user_friends";

		#region Read Permissions
		[SerializeField]
		[Header("Read Permissions")]
		private bool UserFriends;
		[SerializeField]
		private bool NewsFeed;
		[SerializeField]
		private bool OnlinePresence;
		[SerializeField]
		private bool FriendsOnlinePresence;
		[SerializeField]
		private bool GamesActivity;
		[SerializeField]
		private bool FriendsGamesActivity;
		[SerializeField]
		private bool Location;
		[SerializeField]
		private bool FriendsLocation;
		[SerializeField]
		private bool UserPhotos;
		[SerializeField]
		private bool FriendsPhotos;
		[SerializeField]
		private bool Status;
		[SerializeField]
		private bool FriendsStatus;
		[SerializeField]
		private bool UserLikes;
		#endregion Read Permissions

		#region Publish Permissions
		[Header("Publish Permissions")]
		[SerializeField]
		private bool PublishActions;
		#endregion Publish Permissions

		
		#region Construction
		public FBPermissions ()
		{
			
		}
		#endregion Construction
		
		
		#region Public Methods
		/// <summary>
		/// Holds at most one name, publish_actions, when PublishActions is on; otherwise the list
		/// is empty.
		/// </summary>
		public System.Collections.Generic.List<string> GeneratePublishPermissionsList ()
		{
			System.Collections.Generic.List<string> permsList = new System.Collections.Generic.List<string> ();
			if (PublishActions)
			{
				permsList.Add (PUBLISH_ACTIONS);	
			}

			return permsList;
		}

		/// <summary>
		/// Each enabled toggle adds one name, in the order of these checks, so the list order never
		/// depends on the order the toggles were set.
		/// </summary>
		public System.Collections.Generic.List<string> GenerateReadPermissionsList ()
		{
			System.Collections.Generic.List<string> permsList = new System.Collections.Generic.List<string> ();

			if (UserFriends)
			{
				permsList.Add (USER_FRIENDS);
			}if (NewsFeed)
			{
				permsList.Add (NEWS_FEED);	
			}if (OnlinePresence)
			{
				permsList.Add (ONLINE_PRESENCE);	
			}if (FriendsOnlinePresence)
			{
				permsList.Add (FRIENDS_ONLINE_PRESENCE);	
			}if (GamesActivity)
			{
				permsList.Add (GAMES_ACTIVITY);	
			}if (FriendsGamesActivity)
			{
				permsList.Add (FRIENDS_GAMES_ACTIVITY);	
			}if (Location)
			{
				permsList.Add (LOCATION);	
			}if (FriendsLocation)
			{
				permsList.Add (FRIENDS_LOCATION);	
			}if (UserPhotos)
			{
				permsList.Add (USER_PHOTOS);	
			}if (FriendsPhotos)
			{
				permsList.Add (FRIENDS_PHOTOS);	
			}if (Status)
			{
				permsList.Add (STATUS);	
			}if (FriendsStatus)
			{
				permsList.Add (FRIENDS_STATUS);	
			}if (UserLikes)
			{
				permsList.Add (USER_LIKES);	
			}

			return permsList;
		}

		public string GeneratePublishPermissionsString ()
		{
			// Despite its name, this flag is false until a first name is written;
			// AppendCommaIfNeeded uses it to put commas only between names.
			bool firstPerm = false;
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			if (PublishActions)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (PUBLISH_ACTIONS);	
			}
			
			string permsStr = sb.ToString();
			// permsStr is already a separate immutable string, so clearing the builder leaves the
			// returned value intact.
			sb.Length = 0;	//Clear the string builder
			
			Debug.Log ("PERMS STRING: " + permsStr);
			return permsStr;
		}

		public string GenerateReadPermissionsString ()
		{
			// For example, with only UserFriends and Location on, the result is
			// "user_friends,user_location"; with nothing on it is an empty string.
			bool firstPerm = false;
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			if (UserFriends)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (USER_FRIENDS);
			}if (NewsFeed)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (NEWS_FEED);	
			}if (OnlinePresence)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (ONLINE_PRESENCE);	
			}if (FriendsOnlinePresence)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (FRIENDS_ONLINE_PRESENCE);	
			}if (GamesActivity)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (GAMES_ACTIVITY);	
			}if (FriendsGamesActivity)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (FRIENDS_GAMES_ACTIVITY);	
			}if (Location)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (LOCATION);	
			}if (FriendsLocation)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (FRIENDS_LOCATION);	
			}if (UserPhotos)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (USER_PHOTOS);	
			}if (FriendsPhotos)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (FRIENDS_PHOTOS);	
			}if (Status)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (STATUS);	
			}if (FriendsStatus)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (FRIENDS_STATUS);	
			}if (UserLikes)
			{
				AppendCommaIfNeeded (sb, ref firstPerm);
				sb.Append (USER_LIKES);	
			}

			string permsStr = sb.ToString();
			sb.Length = 0;	//Clear the string builder
			
			Debug.Log ("PERMS STRING: " + permsStr);
			return permsStr;
		}
		#endregion Public Methods
		
		/// <summary>
		/// Must be called just before each name is appended: it writes a comma only when a name
		/// came earlier, then marks that one has now been written.
		/// </summary>
		private void AppendCommaIfNeeded (System.Text.StringBuilder sb, ref bool firstPerm)
		{
			if (firstPerm)
			{
				sb.Append (",");	
			}
			
			firstPerm = true;
		}
	}
}
