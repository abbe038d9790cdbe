/*
 * Holds one player's name, ID, score and profile picture for social lists. It tracks whether the
 * score and picture have arrived and orders players by score. Subclasses override
 * LoadProfilePicture and LoadScore to fetch data. Assigning score marks the score as loaded, and
 * IsLoaded needs both that flag and a picture. The nested comparers let List.Sort use the score
 * order in either direction.
 */
namespace PrideLin.Social
{
	using UnityEngine;
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Class to track player data for social features.
	/// </summary>
	public class SocialFriend : IComparable
	{
		/// <summary>
		/// Path to default profile picture.
		/// </summary>
		protected const string NoProfilePicLocation = "Art/no_pic";

		/// <summary>
		/// Default Profile Picture.
		/// </summary>
		protected static Texture2D NoProfilePic;

		protected string _name;

		protected string _firstname;

		protected string _lastname;

		protected string _id;

		protected int _score;

		protected Texture2D _profilePic;

		protected bool _scoreLoaded;

		/// <summary>
		/// Class to track player data for social features.
		/// </summary>
		public SocialFriend()
		{
		}

		public string name 
		{
			get 
			{
				return _name;
			}
			set 
			{
				_name = value;
			}
		}

		public string first_name 
		{
			get 
			{
				return _firstname;
			}
			set 
			{
				_firstname = value;
			}
		}

		public string last_name 
		{
			get 
			{
				return _lastname;
			}
			set 
			{
				_lastname = value;
			}
		}

		public string id 
		{
			get 
			{
				return _id;
			}
			set 
			{
				_id = value;
			}
		}

		public int score 
		{
			get 
			{
				return _score;
			}
			set
			{
				// Any assignment marks the score as loaded, including a score of 0.
				_scoreLoaded = true;
				_score = value;
			}
		}
		
		/// <summary>
		/// Gets the profile picture.
		/// </summary>
		/// <returns>The profile picture.</returns>
		public Texture2D ProfilePic()
		{
			// Returns null until a picture has been assigned, so callers must handle null.
			if (_profilePic != null)
			{
				return _profilePic;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Check if the user has their score loaded
		/// </summary>
		/// <returns><c>true</c>, if score loaded, <c>false</c> otherwise.</returns>
		public bool IsScoreLoaded()
		{
			return _scoreLoaded;
		}

		/// <summary>
		/// Check if the user has both their picture and score loaded
		/// </summary>
		public bool IsLoaded
		{
			get { return _scoreLoaded && _profilePic != null; }
		}

		/// <summary>
		/// Gets the name of the friend.
		/// </summary>
		/// <returns>The name of the friend.</returns>
		public string GetName()
		{
			return name;
		}

		/// <summary>
		/// Loads the profile picture.
		/// </summary>
		public virtual void LoadProfilePicture()
		{
		}

		/// <summary>
		/// Loads the score.
		/// </summary>
		public virtual void LoadScore()
		{
			// The base version only clears the loaded flag. IsLoaded then stays false until a
			// subclass assigns score again.
			_scoreLoaded = false;
		}

		public override string ToString ()
		{
			// Prints the stored score even while IsScoreLoaded is false, for example the old value
			// after LoadScore.
			return _name + " " + _id + " " + this.score;
		}

		public int CompareTo(object obj)
		{
			// A non-SocialFriend argument throws InvalidCastException, and a null argument throws
			// when other.score is read.
			SocialFriend other = (SocialFriend)obj;
			// For example, with this score 10 and the other 20 the result is -1, so lower scores
			// sort first.
			if(other.score > score)
			{
				return -1;
			}
			else if(other.score < score)
			{
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// Comparer to sort lists of SocialFriend objects by their scores in ascending order
		/// </summary>
		public class ScoreComparer : IComparer<SocialFriend>
		{
			public int Compare(SocialFriend lhs, SocialFriend rhs)
			{
				return lhs.CompareTo(rhs);
			}
		}

		/// <summary>
		/// Comparer to sort lists of SocialFriend objects by their scores in descending order
		/// </summary>
		public class DescendingScoreComparer : IComparer<SocialFriend>
		{		
			public int Compare(SocialFriend lhs, SocialFriend rhs)
			{
				// Negating the result reverses the order. With scores 10 and 20 this returns +1,
				// so higher scores sort first.
				return -lhs.CompareTo(rhs);
			}
		}
	}
}
