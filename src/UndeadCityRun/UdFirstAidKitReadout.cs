/*
 * Shows the player's "first aid kit" count as a localized number, refreshing it on Start, when
 * player data loads, and when an inventory change names that item. Listeners registered in Awake
 * are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using EndlessEngine;
using PrideLin;
using Quavarel.Managers;

namespace UndeadCityRun
{
	public class UdFirstAidKitReadout : MonoBehaviour, KoEventListener
	{
		[SerializeField]
		private Text text;

		private void Awake ()
		{
			KoEvents.RegisterEventListener("PLAYER_DATA_LOADED", this, DataInitializedListener);
			KoEvents.RegisterEventListener("INVENTORY_CHANGE", this, InventoryChangeListener);
		}
		
		private void Start()
		{
			UpdateFirstKitAmount();
		}

		protected void OnDestroy()
		{			
			KoEvents.RemoveListener(this);
		}
		
		private void DataInitializedListener(EventParamsInfo epi)
		{
			UpdateFirstKitAmount();
		}
		
		
		private void InventoryChangeListener(EventParamsInfo epi)
		{	
			// Changes to other items are ignored; the first event parameter is read as the item
			// name.
			if(epi.GetObjectAtIndex<string>(0).Equals("first aid kit"))
				UpdateFirstKitAmount();
		}
		
		
		private void UpdateFirstKitAmount()
		{
			if( text == null )
			{
				return;
			}
			
			text.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format( KoSingletonPrefab<UdPlayerData>.Instance.NumItem( "first aid kit" ));
		}
	}
}
