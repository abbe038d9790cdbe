/*
 * Holds zombie tuning: health odds, score per hit, coin value and its increase, and the brain
 * meter drain on a near miss. Every value sits behind an unchecked get/set property.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UndeadCityRun
{
	[Serializable]
	public class UdZombieSettings
	{
		/// <summary>
		/// Starts empty, and the getter hands out the list itself. Callers that add or remove odds
		/// therefore change these settings directly.
		/// </summary>
		[SerializeField]
		private List<UdZombieHealthOdds>	_zombieHealthOdds	= new List<UdZombieHealthOdds>();
		[SerializeField]
		private int							_scorePerHit		= 1;
		[SerializeField]
		private int							_coinsValue			= 1;
		[SerializeField]
		private int							_increaseCoinsValue	= 1;
		[SerializeField]
		private float						_zombieNearMissBrainMeterDrain	= 20.0f;
		
		public List<UdZombieHealthOdds> ZombieHealthOdds
		{
			get { return _zombieHealthOdds; }
			set { _zombieHealthOdds = value; }
		}

		public int ScorePerHit
		{
			get { return _scorePerHit; }
			set { _scorePerHit = value; }
		}

		public int CoinsValue
		{
			get { return _coinsValue; }
			set { _coinsValue = value; }
		}

		public int IncreaseCoinsValue
		{
			get { return _increaseCoinsValue; }
			set { _increaseCoinsValue = value; }
		}

		public float ZombieNearMissBrainMeterDrain
		{
			get { return _zombieNearMissBrainMeterDrain; }
			set { _zombieNearMissBrainMeterDrain = value; }
		}
	}
}
