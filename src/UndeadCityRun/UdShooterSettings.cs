/*
 * Holds one shooter's firing tuning: safe zone (default 0), range, cooldown between shots and
 * bullet speed, each behind an unchecked get/set property. Instances are keyed by string in
 * UdShooterSettingsDictionary.
 */
using System;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdShooterSettings
	{
		[SerializeField]
		private float		_safeZone		= 0;
		[SerializeField]
		private float		_range			= 10f;
		[SerializeField]
		private float		_cooldown		= 1f;
		[SerializeField]
		private float		_bulletSpeed	= 20f;

		public float Range
		{
			get { return _range; }
			set { _range = value; }
		}

		public float Cooldown
		{
			get { return _cooldown; }
			set { _cooldown = value; }
		}

		public float BulletSpeed
		{
			get { return _bulletSpeed; }
			set { _bulletSpeed = value; }
		}

		public float SafeZone
		{
			get { return _safeZone; }
			set { _safeZone = value; }
		}
	}
}
