/*
 * Holds the bonus coins for one zombie-mode enemy entry, as a float defaulting to 0.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdZombieEnemiesSettings
	{
		[SerializeField]
		private float		_bonusCoins	= 0;
		
		public float BonusCoins
		{
			get { return _bonusCoins; }
			set { _bonusCoins = value; }
		}
	}
}
