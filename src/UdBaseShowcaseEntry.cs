/*
 * Base for showcase popups: Initialize keeps the showcase data and its active store product,
 * registers the popup's object with the HUD manager, then calls Refresh, which subclasses override
 * to fill the view. Buying goes through the shop manager and refreshes again when the result
 * arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using Quavarel;
using Quavarel.Managers;
using PrideLin;
using EndlessEngine;
using UndeadCityRun;

public class UdBaseShowcaseEntry : KoBaseMonoBehaviour
{
    protected MenuShowcaseData showcaseData;
    protected EsStoreProduct storeProduct;

    public virtual void Initialize(MenuShowcaseData showcaseData)
    {
        this.showcaseData = showcaseData;

        storeProduct = showcaseData.GetActiveStoreProduct();

        KoSingletonComponent<UdHudManager>.Get.SetCloseObject(
            gameObject,
            true);

        Refresh();
    }

    public virtual void Refresh()
    {
        
    }

    public virtual void BuyShowcase()
    {
        // Nothing is bought unless Initialize ran and the showcase had an active product.
        if (showcaseData != null &&
            storeProduct != null)
        {
            KoSingletonManager<UdShopManager>.Get.PurchaseProduct(storeProduct.iapId, OnPurchaseShowcaseResult);
        }
    }

    /// <summary>
    /// Refreshes whether or not the purchase succeeded.
    /// </summary>
    public virtual void OnPurchaseShowcaseResult(bool successful)
    {
        Refresh();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    protected override void OnDestroy()
    {
        showcaseData = null;
        storeProduct = null;

        base.OnDestroy();
    }
}
