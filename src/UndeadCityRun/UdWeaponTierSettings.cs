/*
 * Assigns one weapon entry an E_MeleeWeaponTier value, which defaults to that enum's zero value.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdWeaponTierSettings
	{
		[SerializeField]
		private E_MeleeWeaponTier _tier;
		
		public E_MeleeWeaponTier Tier
		{
			get { return _tier; }
			set { _tier = value; }
		}
	}
}
