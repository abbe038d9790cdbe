/*
 * Holds a weapon's total hits and damages, both defaulting to 0. UdSpecialWeaponSettings builds on
 * it by adding a speed increase.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdWeaponSettings
	{
		[SerializeField]
		private int		_totalHits	= 0;
		[SerializeField]
		private int		_damages	= 0;
		
		public int TotalHits
		{
			get { return _totalHits; }
			set { _totalHits = value; }
		}
		
		public int Damages
		{
			get { return _damages; }
			set { _damages = value; }
		}
	}
}
