/*
 * Registers itself with UdWeaponSpawnerManager under WeaponName at Start and unregisters on
 * destroy. Start also builds one pool playlist per sub-spawner and a list that holds each
 * sub-spawner's index NbInTiers times. Spawn draws a sub-spawner index from that list, pairs it
 * with that sub-spawner's playlist and asks it for a weapon at tier 1. Spawn depends on Start
 * having built both.
 */
using UnityEngine;
using System.Collections.Generic;
using PrideLin;

namespace UndeadCityRun
{
	public abstract class UdWeaponTierSpawnerBase : MonoBehaviour
	{
		#region Attributes

		[SerializeField]
		protected UdWeaponSpawnerBase[] _spawners;

		private KoPlaylistedRandomNumber[] _weaponPlaylists;
		private KoPlaylistedRandomList<int> _tierSpawner;

		#endregion
		#region Properties

		public abstract string WeaponName { get; }
		public abstract int WeaponType { get; }
		protected abstract int NbInTiers { get; }
		#endregion
		#region Methods

		private void Start()
		{
			var weaponSpawnerManager = KoSingleton<UdWeaponSpawnerManager>.Instance;

			weaponSpawnerManager.Register( WeaponName.ToString(), this );
			
			var nb = _spawners.Length;
			_weaponPlaylists = new KoPlaylistedRandomNumber[ nb ];
			var uniqueSpawners = new List<int>();
			for( int i = 0; i < nb; ++i )
			{
				// Bounds 0 and PoolCount - 1 match the indices of that spawner's pools.
				_weaponPlaylists[ i ] = new KoPlaylistedRandomNumber( 0, _spawners[ i ].PoolCount - 1 );
				// Example: two spawners with NbInTiers 3 give the list 0,0,0,1,1,1.
				for ( int j = 0; j < NbInTiers; ++j )
				{
					uniqueSpawners.Add( i );
				}
			}

			_tierSpawner = new KoPlaylistedRandomList<int>( uniqueSpawners );
		}

		private void OnDestroy()
		{
			var weaponSpawnerManager = KoSingleton<UdWeaponSpawnerManager>.Instance;
			// Unregisters only while a manager instance exists.
			if ( weaponSpawnerManager != null )
			{
				weaponSpawnerManager.Unregister( WeaponName.ToString() );
			}
		}

		public UdWeapon Spawn(Transform pTransform, KoPooledObject pFxs)
		{
			int index = _tierSpawner.Next();
			var spawner = _spawners[ index ];
			var weaponPlaylist = _weaponPlaylists[ index ];
			// Always requests tier 1, which the spawner turns into the key "Tier 1".
			return spawner.Spawn( pTransform, 1, WeaponType, ref weaponPlaylist, pFxs );
		}

		#endregion
	}
}
