/*
 * Character token pickup. Init stores the highlight effect and strips the clone suffix from the
 * object's name. OnPicked sends RESOURCE_AQUIRED with the CharacterToken type, adds one item to
 * the player's data under that name, and pools itself and the effect.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdCharacterTokenPickUp : EsPickUp, UdIZombiePickUp
	{	
		#region Attributes
		protected KoPooledObject _hightLight;
		
		#endregion
		#region Methods

		public void Init(KoPooledObject pFxs)
		{
			_hightLight = pFxs;

			// Drops the last seven characters, the length of "(Clone)", so "Token(Clone)" becomes
			// "Token"; the item key depends on this.
			if( name.Contains("(Clone)"))
			{
				name = name.Substring( 0, name.Length - 7);
			}
		}
		
		protected override void OnPicked(Collider pCollider)
		{
			KoEvents.DispatchEvent("RESOURCE_AQUIRED", new object[] 
			{
					E_ZombieItemType.CharacterToken, pCollider.gameObject										                                   
			});
			// The trimmed object name is the item key, so renaming the prefab changes which item
			// is granted.
			KoSingletonPrefab<UdPlayerData>.Instance.AddItem(name, 1);
			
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
