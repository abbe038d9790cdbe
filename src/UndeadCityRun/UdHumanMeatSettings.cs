/*
 * Holds two tuning values, a speed factor (default 0.5) and a sight range (default 10), each
 * behind an unchecked get/set property.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdHumanMeatSettings
	{
		[SerializeField]
		private float		_speedFactor	= 0.5f;
		[SerializeField]
		private float		_sightRange		= 10;
		
		public float SpeedFactor
		{
			get { return _speedFactor; }
			set { _speedFactor = value; }
		}
		
		public float SightRange
		{
			get { return _sightRange; }
			set { _sightRange = value; }
		}
	}
}
