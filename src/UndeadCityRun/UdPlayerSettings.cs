/*
 * Holds the player's movement and zombie-mode tuning: jump, gravity and dive forces, duck length,
 * and the invulnerability flash and post-weapon timings. It also covers the brain meter's total,
 * per-human gain and drain curve, and the humans-per-score-boost values. The values live inside
 * UdSettings and pass through unchecked get/set properties.
 */
using System;
using UnityEngine;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdPlayerSettings
	{
		/// <summary>
		/// The four movement forces default to 0 and carry no tuning until the asset sets them.
		/// </summary>
		[SerializeField]
		private float			_minJumpSpeed			= 0f;
		[SerializeField]
		private float			_jumpForce				= 0f;
		[SerializeField]
		private float			_gravityForce			= 0f;
		[SerializeField]
		private float			_diveForce				= 0f;
		[SerializeField]
		private float			_duckDuration			= 0.7f;
		[SerializeField]
		private float			_invulnerableFlashTime	= 0.075f; // in seconds
		[SerializeField]
		private float			_postWeaponInvulnerableTime	= 1f; // in seconds
		/// <summary>
		/// With the defaults, the gain for one human (10) is a tenth of the total (100).
		/// </summary>
		[SerializeField]
		private float			_zombieTotalBrains		= 100f;
		[SerializeField]
		private float			_zombieBrainsGainedPerHuman = 10f;
		/// <summary>
		/// The drain is a whole EsCurveIncreaserSettings rather than a single number. UdSettings
		/// uses the same type for run speed and zombie speed.
		/// </summary>
		[SerializeField]
		private EsCurveIncreaserSettings	_zombieBrainDrain = new EsCurveIncreaserSettings();
		/// <summary>
		/// The defaults are 10 humans per boost, a needed-humans increase of 2 and a boost of 10.
		/// None of these is range-checked.
		/// </summary>
		[SerializeField]
		private int				_humansPerScoreMultiplierBoost	= 10;
		[SerializeField]
		private int				_neededHumansIncrease	= 2;
		[SerializeField]
		private float			_scoreMultiplierBoost	= 10f;
		
		public float MinJumpSpeed
		{
			get { return _minJumpSpeed; }
			set { _minJumpSpeed = value; }
		}
		
		public float JumpForce
		{
			get { return _jumpForce; }
			set { _jumpForce = value; }
		}
		
		public float GravityForce
		{
			get { return _gravityForce; }
			set { _gravityForce = value; }
		}

		public float DiveForce
		{
			get { return _diveForce; }
			set { _diveForce = value; }
		}
		
		public float DuckDuration
		{
			get { return _duckDuration; }
			set { _duckDuration = value; }
		}

		public float InvulnerabeFlashTime
		{
			get { return _invulnerableFlashTime; }
			set { _invulnerableFlashTime = value; }
		}
		
		public float PostWeaponInvulnerableTime
		{
			get { return _postWeaponInvulnerableTime; }
			set { _postWeaponInvulnerableTime = value; }
		}

		public float ZombieTotalBrains
		{
			get { return _zombieTotalBrains; }
			set { _zombieTotalBrains = value; }
		}

		public float ZombieBrainsGainedPerHuman
		{
			get { return _zombieBrainsGainedPerHuman; }
			set { _zombieBrainsGainedPerHuman = value; }
		}

		public EsCurveIncreaserSettings ZombieBrainDrain
		{
			get { return _zombieBrainDrain; }
			set { _zombieBrainDrain = value; }
		}
		
		public int HumansPerScoreMultiplierBoost
		{
			get { return _humansPerScoreMultiplierBoost; }
			set { _humansPerScoreMultiplierBoost = value; }
		}

		public int NeedHumansIncrease
		{
			get { return _neededHumansIncrease; }
			set { _neededHumansIncrease = value; }
		}

		public float ScoreMultiplierBoost
		{
			get { return _scoreMultiplierBoost; }
			set { _scoreMultiplierBoost = value; }
		}
	}
}
