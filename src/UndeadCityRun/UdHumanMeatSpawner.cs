/*
 * At Start, spawns one human from UdHumanMeatSpawnerManager and initializes it at this transform
 * with the configured speed factor, a sight range and the _stationary flag.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdHumanMeatSpawner : MonoBehaviour
	{
		#region Attributes
		
		[SerializeField]
		bool _stationary = false;
		[SerializeField]
		private float _sightRangeOverride;

		#endregion
		#region Methods

		private void Start()
		{
			var human = KoSingletonComponent<UdHumanMeatSpawnerManager>.Instance.SpawnMeat();

			var settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.HumanMeatSettings;

			float range;

			// Only a positive override is used; 0 or below falls back to SightRange from the
			// settings.
			if ( _sightRangeOverride > 0f )
			{
				range = _sightRangeOverride;
			}
			else
			{
				range = settings.SightRange;
			}
			
			human.Init( transform, settings.SpeedFactor, range, _stationary );
		}

		#endregion
	}
}
