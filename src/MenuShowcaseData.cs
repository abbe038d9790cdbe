/*
 * Describes one menu showcase entry and picks the store product it shows. GetActiveStoreProduct
 * scans the store database in order and returns the first product in group storeProductGroupID
 * that is visible on the player's current day. It returns null when none qualifies or the static
 * data is missing.
 */
using Quavarel.Managers;
using EndlessEngine;
using UndeadCityRun;
using PrideLin;

public class MenuShowcaseData 
{
	public string id;
	public string storeProductGroupID;
	public int? runs;
	public double? hours;
	public string menuIcon;
	public string shopPopup;
	public string popupTitle;
	public string popupDescription;
	public string popupBackground;
	public string popupCharacter;

	public EsStoreProduct GetActiveStoreProduct()
	{
		EsStoreProduct storeProduct = null;
		
		if (KoSingletonManager<EsStaticData>.Exists && KoSingletonManager<EsStaticData>.Instance.StoreDB != null)
		{
			for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.StoreDB.Count; ++i)
			{
				EsStoreProduct tempStoreProduct = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(i);
				bool tempAccepted = tempStoreProduct.group == storeProductGroupID;
				// A hideAfterPurchase product is skipped once the player holds any item of its
				// group.
				tempAccepted &= !tempStoreProduct.hideAfterPurchase || !(KoSingletonPrefab<UdPlayerData>.Instance.NumItem(tempStoreProduct.group) > 0);
				tempAccepted &= KoSingletonPrefab<UdPlayerData>.Instance.DaysSinceStart >= tempStoreProduct.visibleAfter;
				// An invisibleAfter of 0 means the product never expires. For example,
				// visibleAfter 3 and invisibleAfter 10 show the product on days 3 through 9.
				tempAccepted &= KoSingletonPrefab<UdPlayerData>.Instance.DaysSinceStart < tempStoreProduct.invisibleAfter || tempStoreProduct.invisibleAfter == 0;
				
				if (tempAccepted)
				{
					storeProduct = tempStoreProduct;
					break;
				}
			}
		}
		return storeProduct;
	}
}
