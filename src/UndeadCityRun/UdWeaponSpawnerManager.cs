/*
 * Keeps weapon tier spawners keyed by weapon name and forwards Spawn to the one registered under
 * pWeaponType; the spawners register themselves in their Start.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdWeaponSpawnerManager : KoEntityManager<UdWeaponSpawnerManager, string, UdWeaponTierSpawnerBase>
	{
		#region Methods
		public UdWeapon Spawn( string pWeaponType, Transform pTransform, KoPooledObject pFxs )
		{
			var tierSpawner = _entities[ pWeaponType ];
			return tierSpawner.Spawn(pTransform, pFxs);
		}
		#endregion
	}
}
