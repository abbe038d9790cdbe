/*
 * Shows one in-app purchase entry. Awake runs a wait on the store manager until its init
 * completes. Then it fills the name, price and description for iapID, or disables the button and
 * shows "No Internet" when no product is found. For non-consumable products it swaps the buy
 * button for an owned marker once every item in the product is held. Ownership is rechecked on
 * each INVENTORY_CHANGE.
 */
using UnityEngine;
using UnityEngine.UI;
using PrideLin;
using PrideLin.StoreKit;
using System.Collections;

namespace UndeadCityRun
{
public class UdStoreIAPPurchasable : MonoBehaviour, KoEventListener
{
	[SerializeField]
	private UdStoreMenu storeMenu = null;

	[SerializeField]
	private Text nameText = null;

	[SerializeField]
	private Text priceText = null;

	[SerializeField]
	private Text descriptionText = null;

	[SerializeField]
	private string iapID = string.Empty;

	[SerializeField]
	private GameObject button = null;

	[SerializeField]
	private GameObject ownedButton = null;

	private StoreProduct product;

	void Awake()
	{
		// The wait runs on the store manager rather than on this object.
		KoSingletonComponent<Ko_StoreManager>.Instance.StartCoroutine(GetDataFromStore());
		KoEvents.RegisterEventListener("INVENTORY_CHANGE", this, InventoryChanged);
	}

	private IEnumerator GetDataFromStore()
	{
		while (!KoSingletonComponent<Ko_StoreManager>.Instance.InitCompleted)
		{
			yield return new WaitForEndOfFrame();
		}
		
		product = KoSingletonComponent<Ko_StoreManager>.Instance.GetProduct(iapID);

		if(product == null)
		{
			button.GetComponent<Button>().interactable = false;
			priceText.text = "No Internet";
		}
		else
		{
			// Store text carries literal "\n" sequences, turned here into real line breaks.
			nameText.text = product.name.Replace("\\n", "\n");
			priceText.text = product.price;
			descriptionText.text = product.description.Replace("\\n", "\n");
		
			SetButtonOwnedState();
		}
	}

	void InventoryChanged(EventParamsInfo epi)
	{
		SetButtonOwnedState();
	}

	private void SetButtonOwnedState()
	{
		if(product != null && !product.consumable)
		{
			bool itemsOwned = CheckIfItemsOwned();

			// Only switches to the owned state; nothing here switches back.
			if(itemsOwned)
			{
				button.SetActive(false);
				ownedButton.SetActive(true);
			}
		}
	}

	private bool CheckIfItemsOwned()
	{
		bool itemsOwned = true;
		// Owned means each item key has a count above 0; a product with no items counts as owned.
		foreach (object key in product.items.Keys)
		{
			if(KoSingletonPrefab<UdPlayerData>.Instance.NumItem(key.ToString()) <= 0)
			{
				itemsOwned = false;
				break;
			}
		}
		return itemsOwned;
	}
	public void DoPurchase()
	{
		storeMenu.PurchaseProduct(iapID);
	}

	void OnDestroy()
	{
		// Unregisters from INVENTORY_CHANGE so a destroyed entry is not called back.
		KoEvents.RemoveListener(this);
	}
}
}
