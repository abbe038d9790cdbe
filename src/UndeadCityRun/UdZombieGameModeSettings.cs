/*
 * Holds the zombie game mode's ammo-to-add amount, which defaults to 1 and is not checked.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdZombieGameModeSettings
	{
		[SerializeField]
		private int		_ammoToAdd = 1;
		
		public int AmmoToAdd
		{
			get { return _ammoToAdd; }
			set { _ammoToAdd = value; }
		}
	}
}
