/*
 * Serializable mission definitions. A mission holds text and icon identifiers, the stat it tracks
 * and its stages. Each stage has a target value, experience, a reward and three platform-specific
 * identifiers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
	[System.Serializable]
	public class EsMission
	{
		public String missionId;
		public String titleId;
		public String shortTitleId;
		public String descriptionId;
		public String descriptionPostId;
		public String iconId;
		public String barType;
		public String stat;
		public String statParam;
		public String bonus;
		public Boolean isSingleRun;
		public Boolean resetOnDamage;
		public List<EsMissionStage> stages;
		
		/// <summary>
		/// Strings start empty rather than null and the stage list starts empty. A new mission
		/// counts within a single run and does not reset on damage.
		/// </summary>
		public EsMission() {
			missionId = string.Empty;
			titleId = string.Empty;
			shortTitleId = string.Empty;
			descriptionId = string.Empty;
			descriptionPostId = string.Empty;
			iconId = string.Empty;
			barType = string.Empty;
			bonus = string.Empty;
			stat = string.Empty;
			statParam = string.Empty;
			isSingleRun = true;
			resetOnDamage = false;
			stages = new List<EsMissionStage>();
		}
	}

	[System.Serializable]
	public class EsMissionStage
	{
		public int missionStage;
		public int exp;
		public string rewardId;
		public float targetValue;
		public string missionIdIOS;
		public string missionIdGoogle;
		public string missionIdAmazon;
		
		public EsMissionStage() {
			missionStage = 0;
			exp = 0;
			rewardId = string.Empty;
			targetValue = 0f;
			missionIdIOS = string.Empty;
			missionIdGoogle = string.Empty;
			missionIdAmazon = string.Empty;
		}
	}
}
