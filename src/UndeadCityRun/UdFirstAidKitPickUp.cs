/*
 * First aid kit pickup. Collecting it sends RESOURCE_AQUIRED with the FirstAidKit type, adds one
 * "first aid kit" item to the player's data and raises the run's first aid count by one. It then
 * pools itself and its highlight effect.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdFirstAidKitPickUp : EsPickUp, UdIZombiePickUp
	{
		#region Attributes

		protected KoPooledObject _hightLight;
		
		#endregion
		#region Methods

		public void Init(KoPooledObject pFxs)
		{
			_hightLight = pFxs;
		}
		
		protected override void OnPicked( Collider pCollider )
		{
			KoEvents.DispatchEvent("RESOURCE_AQUIRED", new object[] 
			{
				E_ZombieItemType.FirstAidKit, pCollider.gameObject									                                   
			});
			
            KoSingletonPrefab<UdPlayerData>.Instance.AddItem("first aid kit", 1);
			// Counts kits picked up during this run, separately from the item count kept in the
			// player's data.
			++KoSingletonComponent<UdScoreManager>.Instance.RunFirstAid;
			
			ReturnToPool();
		}

		public override void ReturnToPool()
		{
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
