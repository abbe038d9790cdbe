/*
 * Extends UdWeaponSettings (hits and damages) with a speed increase, which defaults to 0.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdSpecialWeaponSettings : UdWeaponSettings
	{
		[SerializeField]
		private float		_speedIncrease	= 0f;
		
		public float SpeedIncrease
		{
			get { return _speedIncrease; }
			set { _speedIncrease = value; }
		}
	}
}
