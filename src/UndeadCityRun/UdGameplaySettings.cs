/*
 * Holds run-wide tuning that Unity serializes as part of UdSettings: shop prices in coins, score
 * rates, zone counts before checkpoints and the murder van, invulnerability windows, checkpoint
 * timings and power-up upgrade durations. Each private field has a plain get/set property with no
 * checks, so any value is stored exactly as given, including negative prices or null arrays.
 * UdSettings hands the object out through GameplaySettings, and callers change it in place.
 */
using System;
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	[Serializable]
	public class UdGameplaySettings
	{
		/// <summary>
		/// Public fields are serialized by Unity without [SerializeField]. The four durations below
		/// share the 0.5 default and have no property wrapper.
		/// </summary>
		public bool			shouldShowDifficultyUpBanner	= false;
		public float		shieldInvulnerabilityDuration	= 0.5f; // In seconds
		public float		reviveInvulnerabilityDuration	= 0.5f;
		public float		weaponInvulnerabilityDuration	= 0.5f;
		public float		genericInvulnerabilityDuration	= 0.5f;

		[SerializeField]
		private string		_unlockedCharacter;
		[SerializeField]
		private int			_startingFirstAidKit	= 0;
		[SerializeField]
		private int			_ammoPackPrice			= 10; // Cost of an ammo pack to the player in coins
		[SerializeField]
		private int			_handedWeaponsPrice		= 10;
		[SerializeField]
		private int			_wheelsPrice			= 10;
		[SerializeField]
		private int			_powerUpPrice			= 10;
		[SerializeField]
		private int			_specialPowerUpPrice	= 10;
		[SerializeField]
		private int			_scoreMultiplierToAdd	= 10; // The amount to be added to the score multiplier when a meal is eaten
		[SerializeField]
		private float		_scorePerMeter			= 10.0f; // The score awarded per meter run
		[SerializeField]
		private int[]		_zonesBeforeCheckpoint	= new int[6] { 0, 0, 0, 0, 0, 0 };
		[SerializeField]
		private KoRandomRange[]	_zonesBeforeMurderVan = new KoRandomRange[6];
		[SerializeField]
		private float		_shieldSpeedIncrease		= 10.0f;
		[SerializeField]
		private int			_crossbowShots				= 10;
		[SerializeField]
		private float[]		_durationToAddPerPowerUpUpgrade			= new float[Enum.GetValues(typeof(E_PowerUpType)).Length];
		[SerializeField]
		private float		_durationToAddPerSpecialPowerUpUpgrade	= 1f;
		[SerializeField]
		private float		_checkpointPanelDuration					= 3f; // In Seconds
		[SerializeField]
		private float		_checkpointMissionDuration					= 5f; // In Seconds

		// Normal and Zombie Mode
		private int			_humanCoinsValue						= 10;
		[SerializeField]
		private int			_cashToAdd					= 1;

		public string UnlockedCharacter
		{
			get { return _unlockedCharacter; }
			set { _unlockedCharacter = value; }
		}

		public int AmmoPackPrice
		{
			get { return _ammoPackPrice; }
			set { _ammoPackPrice = value; }
		}
		
		public int HandedWeaponPrice
		{
			get { return _handedWeaponsPrice; }
			set { _handedWeaponsPrice = value; }
		}

		public int WheelsPrice
		{
			get { return _wheelsPrice; }
			set { _wheelsPrice = value; }
		}

		public int PowerUpPrice
		{
			get { return _powerUpPrice; }
			set { _powerUpPrice = value; }
		}
		
		public int SpecialPowerUpPrice
		{
			get { return _specialPowerUpPrice; }
			set { _specialPowerUpPrice = value; }
		}

		public int ScoreMultiplierToAdd
		{
			get { return _scoreMultiplierToAdd; }
			set { _scoreMultiplierToAdd = value; }
		}

		public float ScorePerMeter
		{
			get { return _scorePerMeter; }
			set { _scorePerMeter = value; }
		}
		
		public int[] ZonesBeforeCheckpoint
		{
			get { return _zonesBeforeCheckpoint; }
			set { _zonesBeforeCheckpoint = value; }
		}

		public KoRandomRange[] ZonesBeforeMurderVan
		{
			get { return _zonesBeforeMurderVan; }
			set { _zonesBeforeMurderVan = value; }
		}

		public float ShieldSpeedIncrease
		{
			get { return _shieldSpeedIncrease; }
			set { _shieldSpeedIncrease = value; }
		}

		public int CrossboxShots
		{
			get { return _crossbowShots; }
			set { _crossbowShots = value; }
		}

		public float[] DurationToAddPerPowerUpUpgrade
		{
			get { return _durationToAddPerPowerUpUpgrade; }
			set { _durationToAddPerPowerUpUpgrade = value; }
		}

		public float DurationToAddPerSpecialPowerUpUpgrade
		{
			get { return _durationToAddPerSpecialPowerUpUpgrade; }
			set { _durationToAddPerSpecialPowerUpUpgrade = value; }
		}
		
		public float CheckpointPanelDuration
		{
			get { return _checkpointPanelDuration; }
			set { _checkpointPanelDuration = value; }
		}
		
		public float CheckpointMissionDuration
		{
			get { return _checkpointMissionDuration; }
			set { _checkpointMissionDuration = value; }
		}
		
		/// <summary>
		/// The backing field has no [SerializeField] and is private, so Unity stores nothing for
		/// it. It holds 10 until this setter changes it.
		/// </summary>
		public int HumanCoinsValue
		{
			get { return _humanCoinsValue; }
			set { _humanCoinsValue = value; }
		}

		public int CashToAdd
		{
			get { return _cashToAdd; }
			set { _cashToAdd = value; }
		}

		public int StartingFirstAidKit
		{
			get { return _startingFirstAidKit; }
			set { _startingFirstAidKit = value; }
		}
	}
}
