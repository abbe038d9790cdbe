/*
 * Serializable powerup definition: identifier, type, description, icon, rarity, reward, and a
 * numeric value with its type. The constructor makes every string empty instead of null and sets
 * the value to 0.
 */
using System;
using UnityEngine;

namespace EndlessEngine
{
	[System.Serializable]
	public class EsPowerup
	{
		public String powerupId;
		public String powerupType;
		public String descriptionId;
		public String iconAtlas;
		public String iconId;
		public String iconColor;
		public String iconText;
		public String rarity;
		public String rewardId;
		public Single value;
		public String valueType;
		
		public EsPowerup() {
			powerupId = string.Empty;
			powerupType = string.Empty;
			iconAtlas = string.Empty;
			descriptionId = string.Empty;
			iconId = string.Empty;
			iconColor = string.Empty;
			iconText = string.Empty;
			rarity = string.Empty;
			rewardId = string.Empty;
			value = 0f;
			valueType = string.Empty;
		}

	}
}
