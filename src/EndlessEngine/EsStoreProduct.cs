/*
 * Serializable store entry that adds to StoreProduct an id per store plus display, pricing and
 * visibility settings. EsStoreProductDatabase holds a list of these and looks them up by
 * androidIapId.
 */
namespace EndlessEngine {
  using System;
  using UnityEngine;
  using PrideLin.StoreKit;

  [Serializable]
  public class EsStoreProduct : StoreProduct {
    public string id;
    public string iOSIapId;
    public string androidIapId;
    public string descriptionIcon;
    public string backgroundIcon;
    public int ranks;
    public string category;
    public string costIncrease;
    
    public string subCategory;
    public string currency;
    public bool visible;
    public string rewardId;
    public string type;
    public bool oneTimePurchase;
    public string preReward;
    
    public int visibleAfter;
    public int invisibleAfter;

    public string group;
    public bool hideAfterPurchase;

    /// <summary>
    /// The defaults give a single-rank, visible, one-time purchase that is not hidden after
    /// purchase, with empty strings and both visibleAfter and invisibleAfter at 0.
    /// </summary>
    public EsStoreProduct() {
      id = string.Empty;
      iOSIapId = string.Empty;
      androidIapId = string.Empty;
      descriptionIcon = string.Empty;
      ranks = 1;
      category = string.Empty;
      costIncrease = string.Empty;
      
      subCategory = string.Empty;
      currency = string.Empty;
      visible = true;
      rewardId = string.Empty;
      type = string.Empty;
      oneTimePurchase = true;
      preReward = string.Empty;
      
      visibleAfter = 0;
      invisibleAfter = 0;

      group = string.Empty;
      hideAfterPurchase = false;
    }
  }
}
