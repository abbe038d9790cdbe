/*
 * Handles the ammo pickup. When collected, it sends a RESOURCE_AQUIRED event with the Ammo item
 * type and the collector, and gives the game manager's character an ammo pack. It then calls
 * DrawGun(false) and returns itself and its highlight effect to their pools.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdAmmoPickUp : EsPickUp, UdIZombiePickUp
	{
		#region Attributes
		
		/// <summary>
		/// Highlight effect handed in by Init; it is released and cleared together with this
		/// pickup.
		/// </summary>
		protected KoPooledObject _hightLight;
		
		#endregion
		#region Methods

		public void Init(KoPooledObject pFxs)
		{
			_hightLight = pFxs;
		}
		
		protected override void OnPicked( Collider pCollider )
		{
			Debug.Log("UdAmmoPickUp");
			KoEvents.DispatchEvent("RESOURCE_AQUIRED", new object[] 
			{
				E_ZombieItemType.Ammo, pCollider.gameObject
			});
			KoSingletonPrefab<UdGameManager>.Instance.Character.Gun.PickAmmoPack();
			KoSingletonPrefab<UdGameManager>.Instance.Character.DrawGun( false );

			ReturnToPool();
		}

		public override void ReturnToPool()
		{
			// Cleared after release, so a second ReturnToPool does not return the effect again.
			if ( _hightLight != null )
			{
				_hightLight.ReturnToPool();
				_hightLight = null;
			}
			
			base.ReturnToPool();
		}
		#endregion
	}
}
