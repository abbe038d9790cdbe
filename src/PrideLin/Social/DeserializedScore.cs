/*
 * Targets for JSON mapping of a score list: each entry holds a user, an integer score and an
 * application map whose "name" entry identifies it.
 */
using System.Collections.Generic;

namespace PrideLin.Social
{
	public class DeserializedFBScoreContainer
	{
		public FBScore[] data;
	}
	
	public class FBScore
	{		
		public FBFriend user;
		
		public int score;
		
		public Dictionary<string, string> application;
		
		public FBScore ()
		{
			
		}

		public bool ScoreBelongsToApplication (string applicationName)
		{
			return application ["name"].Equals (applicationName);
		}
	}
}
