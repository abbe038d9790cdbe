/*
 * Base for spawners that own several weapon pools. Spawn draws a pool index from the caller's
 * playlist and spawns a UdWeapon from that pool. It parents the weapon at the given transform with
 * zero local position and rotation, builds the tier key, and leaves type-specific setup to the
 * subclass's ApplySettings.
 */
using UnityEngine;
using PrideLin;
using System.Text;

namespace UndeadCityRun
{
	public abstract class UdWeaponSpawnerBase : MonoBehaviour
	{
		#region Attributes

		[SerializeField]
		protected KoPool[] _weaponPools;
		
		#endregion
		#region Properties

		public int PoolCount
		{
			get
			{
				return _weaponPools.Length;
			}
		}
		#endregion
		#region Methods
		
		public UdWeapon Spawn(Transform pTransform, int pTier, int pWeaponType, ref KoPlaylistedRandomNumber rpWeaponPlaylist, KoPooledObject pFxs)
		{
			// The playlist's range must stay within the pool array; UdWeaponTierSpawnerBase builds
			// it from PoolCount.
			var pool = _weaponPools[ rpWeaponPlaylist.Next() ];
			
			// Tier key: pTier 1 gives "Tier 1", which is used as a settings lookup key.
			var sb = new StringBuilder( "Tier ");
			sb.Append( pTier );

			var weaponGameObject = pool.Spawn<UdWeapon>( pTransform, false );
			var weaponTransform = weaponGameObject.transform;
			// Parented and zeroed again after spawning, so the weapon sits exactly on pTransform.
			weaponTransform.SetParent( pTransform );
			weaponTransform.localPosition = Vector3.zero;
			weaponTransform.localRotation = Quaternion.identity;
			
			ApplySettings( weaponTransform, pWeaponType, sb.ToString(), pFxs, pool.ObjectToPool.name );

			return weaponGameObject;
		}

		protected abstract void ApplySettings( Transform pTransform, int pWeaponType, string pTier, KoPooledObject pFxs, string pWeaponName );

		#endregion
	}
}
