/*
 * Runs the in-app store: it loads menu showcase data, registers store products from static data
 * with Ko_StoreManager, and takes one purchase at a time through the store, PlayFab receipt
 * validation and the award. PurchaseProduct subscribes PurchaseSucceeded and PurchaseFailed for
 * that purchase. ValidateTransaction checks a successful store event, then
 * RestorePurchasesFromPlayFab reads the PlayFab inventory and ConsumePlayFabInventory awards its
 * entries through AwardStoreProduct and saves. purchaseInProgress and purchaseCallback are shared
 * by these steps and cleared when the purchase ends either way. Store restore events go to
 * RestoreSucceeded, which validates and awards directly.
 */
using System.Collections.Generic;
using UnityEngine;
using Quavarel.Managers;
using System;
using EndlessEngine;
using Quavarel;
using System.Collections;
using PrideLin;
using PrideLin.StoreKit;

namespace UndeadCityRun
{
    public class UdShopManager : KoLoadableManager<UdShopManager>, ILoadable
    {
        //Events
        public const string PURCHASES_RESTORED = "purchasesRestored";
        /// <summary>
        /// Dispatched by AwardStoreProduct with the EsStoreProduct whose group was just added to
        /// the player's items.
        /// </summary>
        public const string PRODUCT_ADDED_TO_INVENTORY = "productAddedToInventory";
        
        /// <summary>
        /// Null until Initialize runs; until then both showcase lookups return null.
        /// </summary>
        protected List<MenuShowcaseData> menuShowcaseData;

        //Purchase related variables
        protected bool purchaseInProgress;
        /// <summary>
        /// Stored by PurchaseProduct for the current purchase, called once with the outcome, then
        /// reset to null by PurchaseFailed or by the validation callback in PurchaseSucceeded.
        /// </summary>
        protected Action<bool> purchaseCallback;

        /// <summary>
        /// Written by SetLoadResponse and handed out by GetLoadResponse.
        /// </summary>
        protected LoadResponse loadResponse;

        public UdShopManager()
        {
        }

        /// <summary>
        /// All setup happens synchronously in Initialize; the yield break only makes this an
        /// iterator that ends on its first step.
        /// </summary>
        public IEnumerator BeginLoad()
        {
            Initialize();

            //Signal we are loaded
            SetLoadResponse(true);
            IsLoaded = true;

            //Signal we are done loading
            yield break;
        }

        /// <summary>
        /// Routes the interface property to the IsLoaded inherited from the base manager.
        /// </summary>
        bool ILoadable.IsLoaded
        {
            get
            {
                return this.IsLoaded;
            }
            set
            {
                this.IsLoaded = value;
            }
        }

        public override int LoadPrority
        {
            get
            {
                return 2;
            }
        }

        /// <summary>
        /// Any call throws NotSupportedException.
        /// </summary>
        public void ResetData()
        {
            throw new NotSupportedException();
        }

        public LoadResponse GetLoadResponse()
        {
            return loadResponse;
        }

        public void SetLoadResponse(bool loadComplete, bool success = true, string message = "")
        {
            loadResponse.loadComplete = loadComplete;
            loadResponse.success = success;
            loadResponse.message = message;
        }

        /// <summary>
        /// Editor-side entry point that runs the same Initialize as BeginLoad.
        /// </summary>
        public void OnEditorAwake()
        {
            Initialize();
        }

        /// <summary>
        /// Must run before any purchase: it fills menuShowcaseData, hands the store manager its
        /// product list and subscribes RestoreSucceeded to store success events.
        /// </summary>
        public void Initialize()
        {
            //Grab the MenuShowcaseData
            this.menuShowcaseData = PrideLin.KoSingletonPrefab<PrideLin.KoAssetLoader>.Instance.LoadStaticDataAsList<MenuShowcaseData>("MenuShowcases");

            //Initialize the store manager
            EsStoreProductDatabase storePDB = KoSingletonManager<EsStaticData>.Instance.StoreDB;

            List<StoreProduct> products = new List<StoreProduct>();
            // Only entries with a non-empty iapId are passed to the store; the rest of the store
            // database is skipped.
            for (int i = 0; i < storePDB.Count; i++)    //Weed out the junk first
            {
                if (storePDB.StoreProduct(i).iapId != null && storePDB.StoreProduct(i).iapId != "")
                {
                    StoreProduct product = storePDB.StoreProduct(i);
                    // The product's iapId is replaced by its androidIapId, and items becomes a
                    // one-entry Hashtable mapping its rewardId to 1.
                    product.iapId = storePDB.StoreProduct(i).androidIapId;

                    product.items = new Hashtable();
                    product.items.Add(storePDB.StoreProduct(i).rewardId, 1);
                    products.Add(storePDB.StoreProduct(i));
                }


            }
            KoSingletonComponent<Ko_StoreManager>.Instance.Init(products);
            // RestoreSucceeded only acts on events flagged as restores; ordinary purchase
            // successes are left to PurchaseSucceeded.
            KoSingletonComponent<Ko_StoreManager>.Instance.purchaseSuccessListener += RestoreSucceeded;
        }

        //Retrieve menu showcase data by id.
        public MenuShowcaseData GetMenuShowcaseData(string menuShowcaseID)
        {
            // Linear scan for the first entry whose id equals menuShowcaseID; null entries are
            // skipped, and null is returned when data is not loaded or no id matches.
            if (this.menuShowcaseData != null)
            {
                for (int i = 0; i < this.menuShowcaseData.Count; i++)
                {
                    MenuShowcaseData showcaseData = this.menuShowcaseData[i];

                    if (showcaseData != null && showcaseData.id == menuShowcaseID)
                    {
                        return showcaseData;
                    }
                }
            }

            return null;
        }

        //Retrieve the first active menu showcase data
        public MenuShowcaseData GetFirstActiveMenuShowcaseData(int runsSinceLast, double hoursSinceLast)
        {
            // No showcase is offered until HasDoneTutorial is above zero; entries are tested in
            // list order and the first one that passes is returned.
            if (this.menuShowcaseData != null && PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.HasDoneTutorial>0)
            {
                for (int i = 0; i < this.menuShowcaseData.Count; i++)
                {
                    MenuShowcaseData showcaseData = this.menuShowcaseData[i];

                    if (showcaseData != null)
                    {
                        bool condition = true;

                        // A missing runs or hours limit counts as met, and an entry also needs an
                        // active store product. Example: runs = 3 with hours unset fails for
                        // runsSinceLast = 2, and passes for 3 if GetActiveStoreProduct is
                        // non-null.
                        condition &= (!showcaseData.runs.HasValue || runsSinceLast >= showcaseData.runs.Value);
                        condition &= (!showcaseData.hours.HasValue || hoursSinceLast >= showcaseData.hours.Value);
                        condition &= (showcaseData.GetActiveStoreProduct() != null);

                        if (condition)
                        {
                            return showcaseData;
                        }
                    }
                }
            }

            return null;
        }

        //Purchase Product
        public void PurchaseProduct(string iapID, Action<bool> callback = null)
        {
            //Check if there is already a purchase attempt in progress
            if (!this.purchaseInProgress)
            {
                //Initiate purchase
                PrideLin.KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseInProgress");

                // Set before anything can fail, so the PurchaseFailed call below (when PlayFab is
                // not logged in) clears it again and calls the callback with false.
                this.purchaseInProgress = true;
                this.purchaseCallback = callback;

                //Display product info
                PrideLin.StoreKit.StoreProduct iap = PrideLin.KoSingletonComponent<Ko_StoreManager>.Instance.GetProduct(iapID);
                // A missing product is only logged; the purchase still goes ahead with the given
                // id.
                if(iap != null)
                {
                    Debug.Log("Purchasing Product: " + iap.ToString());
                }
                else
                {
                    Debug.LogError(string.Format("Unable to find product information for \"{0}\"",iapID));
                }
                

                //Listen to successful/failed purchase events
                PrideLin.KoSingletonComponent<Ko_StoreManager>.Instance.purchaseSuccessListener += PurchaseSucceeded;
                // Both listeners belong to this purchase only; PurchaseSucceeded and
                // PurchaseFailed remove them when it ends.
                PrideLin.KoSingletonComponent<Ko_StoreManager>.Instance.purchaseFailureListener += PurchaseFailed;

                KoEvents.DispatchEvent("Purchase_Attempted", iapID);

                //Check for PlayFab login
                if (KoSingletonManager<UdPlayFabManager>.Get.IsLoggedIn)
                {
                    //Make purchase
                    PrideLin.KoSingletonComponent<Ko_StoreManager>.Instance.PurchaseProduct(iapID);
                }
                else
                {
                    KoLogger.LogError("Player is not logged into PlayFab so purchase validation is impossible. Declining transaction");
                    // Ends the attempt at once through the failure path: listeners removed,
                    // failure popup shown, callback told false, in-progress flag cleared.
                    this.PurchaseFailed(iapID, Ko_StoreManager.ErrorCode.VALIDATION_FAILED, string.Empty);
                }
            }
            else
            {
                // The second caller's callback is neither stored nor called.
                Debug.LogError("[UdShopManager] Purchase attempted when purchase is already in progress!");
            }
        }

        public void RestorePurchasesFromPlayFab()
        {
            // Nothing happens if the inventory request fails; on success the inventory is
            // processed in a coroutine on this component.
            KoSingletonManager<UdPlayFabManager>.Get.GetInventoryItems(delegate(bool successful)
            {
                if (successful)
                {
                    this.StartCoroutine(this.ConsumePlayFabInventory());
                }
            });
        }

        private IEnumerator ConsumePlayFabInventory()
        {
            bool requiresSave = false;

            //First wait until the Store is ready
            yield return new WaitUntil(() =>
            {
                // Waits until the store manager exists, has finished init and holds at least one
                // product, so GetProduct below can resolve PlayFab item ids.
                return (PrideLin.KoSingletonComponent<Ko_StoreManager>.Exists && PrideLin.KoSingletonComponent<Ko_StoreManager>.Get.InitCompleted && PrideLin.KoSingletonComponent<Ko_StoreManager>.Get.Products.Length > 0);
            });

            if (KoSingletonManager<UdPlayFabManager>.Get.inventoryItems != null)
            {
                for (int i = 0; i < KoSingletonManager<UdPlayFabManager>.Get.inventoryItems.Count; i++)
                {
                    PlayFab.ClientModels.ItemInstance item = KoSingletonManager<UdPlayFabManager>.Get.inventoryItems[i];
                    // The PlayFab ItemId is looked up as a store product id; items with no
                    // matching product are logged and skipped.
                    PrideLin.StoreKit.StoreProduct product = PrideLin.KoSingletonComponent<Ko_StoreManager>.Instance.GetProduct(item.ItemId);
                    KoLogger.Log("Store", string.Format("[UdShopManager] Item in PlayFab inventory \"{0}\"", item.ItemId));
                    if (product != null)
                    {
                        //If the items have Remaining Uses, they are consumable and should be consumed as they are restored
                        if (item.RemainingUses != null && item.RemainingUses > 0)
                        {
                            // Consumables lose one use each time and are awarded only when PlayFab
                            // reports the remaining uses with no error; this coroutine waits for
                            // each consume before moving to the next item.
                            yield return this.StartCoroutine(KoSingletonManager<UdPlayFabManager>.Get.ClientAPI.ConsumeInventoryItem(item.ItemInstanceId, 1, (int? usesRemaining, PlayFab.PlayFabError error) =>
                            {
                                if (usesRemaining.HasValue && error == null)
                                {
                                    KoLogger.Log("Store", string.Format("[UdShopManager] Consumed PlayFab Item \"{0}\", awarding", item.ItemId));
                                    this.AwardStoreProduct(product);

                                    requiresSave = true;
                                }
                                else
                                {
                                    KoLogger.LogError("Store", string.Format("[UdShopManager] Unable to consume PlayFab Item \"{0}\"", item.ItemId));
                                }
                            })); 
                        }
                        else 
                        {
                            KoLogger.Log("Store", string.Format("[UdShopManager] Nonconsumable PlayFab Item \"{0}\", awarding", item.ItemId));
                            // Items without remaining uses are awarded each time the inventory is
                            // read; repeats are limited only by the checks inside
                            // AwardStoreProduct.
                            this.AwardStoreProduct(product);

                            requiresSave = true;
                        }

                    }
                    else
                    {
                        KoLogger.LogError("Store", string.Format("[UdShopManager] Unable to find StoreProduct for PlayFab Item \"{0}\"", item.ItemId));
                    }
                }
            }

            // One save covers every item awarded in this pass.
            if (requiresSave)
            {
                KoLogger.Log("Store", string.Format("[UdShopManager] One or more items have been added to the player's inventory, saving"));
                UdSerializationManager.Get.SaveToLocalAndCloud();
            }
        }

        //Process the purchase restores
        private void RestoreSucceeded(string productID, string transactionID, string receipt, string signature, bool isRestore)
        {
            // Only restore events are handled here, and receipt validation must pass before
            // anything is awarded.
            if (isRestore)
            {
                StoreProduct product = KoSingletonComponent<Ko_StoreManager>.Instance.GetProduct(productID);

                if (product != null)
                {
                    this.StartCoroutine(this.ValidateTransaction(product, transactionID, receipt, (bool successful) =>
                    {
                        if (successful)
                        {
                            KoLogger.Log("Store", string.Format("[UdShopManager] Successfully restored \"{0}\"", productID));

                            //Passed receipt validation, award the products
                            this.AwardStoreProduct(product);

                            // A restored product is awarded straight from the store product,
                            // whereas the purchase path awards by reading back the PlayFab
                            // inventory.
                            KoEvents.DispatchEvent(PURCHASES_RESTORED, product);
                        }
                        else
                        {
                            KoLogger.LogError("Store", string.Format("[UdShopManager] Unable to restore \"{0}\", receipt validation failed", productID));
                        }
                    }));
                }
                else
                {
                    KoLogger.LogError("Store", string.Format("[UdShopManager] Unable to restore \"{0}\", unknown product", productID));
                }
            }
        }

        //process successful purchases
        private void PurchaseSucceeded(string productID, string transactionID = "", string receipt = "", string signature = "", bool restore = false)
        {
            // Restore events are ignored here; RestoreSucceeded handles them.
            if (!restore)
            {
                //Stop listeing to successful/failed purchase events sincr this purchase has now completed
                KoSingletonComponent<Ko_StoreManager>.Instance.purchaseSuccessListener -= PurchaseSucceeded;
                KoSingletonComponent<Ko_StoreManager>.Instance.purchaseFailureListener -= PurchaseFailed;

                KoEvents.DispatchEvent("Purchase_Made", productID, transactionID, receipt, signature);

                // A null product still works here: ValidateTransaction then reports failure at
                // once, which leads to PurchaseFailed.
                StoreProduct product = KoSingletonComponent<Ko_StoreManager>.Instance.GetProduct(productID);

                
                this.StartCoroutine(this.ValidateTransaction(product, transactionID, receipt, (bool successful) =>
                    {
                        if (successful)
                        {
                            // The product itself is not awarded here; RestorePurchasesFromPlayFab
                            // reads the PlayFab inventory and awards what it finds.
                            KoLogger.Log("Validation successful");
                            
                            //Passed receipt validation, award the products
                            RestorePurchasesFromPlayFab();
                            
                            KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseSucceeded");

                            if (this.purchaseCallback != null)
                            {
                                this.purchaseCallback(true);
                            }
                        }
                        else
                        {
                            KoLogger.LogError("Validation failed");
                            // PurchaseFailed calls the callback with false and resets
                            // purchaseCallback and purchaseInProgress, so the resets below only
                            // repeat them.
                            this.PurchaseFailed(productID, Ko_StoreManager.ErrorCode.VALIDATION_FAILED, string.Empty);
                        }

                        //Final operations
                        if(!string.IsNullOrEmpty(transactionID))
                        {
                            // The store transaction is finished on either outcome, but only when
                            // the event carried a transaction id.
                            KoSingletonComponent<Ko_StoreManager>.Instance.FinishTransaction(transactionID);
                        }
                        this.purchaseCallback = null;
                        this.purchaseInProgress = false;
                    }
                ));
            }
        }

        //Award the products in the Reward
        private void AwardStoreProduct(StoreProduct product)
        {
            
            // The store product's iapId is the key into the static store database.
            EsStoreProduct esProduct = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(product.iapId);
            Debug.Log("Award Store Product: " + esProduct.ToString());

            // A one-time product is skipped entirely once the player holds at least one of its
            // group. Example: NumItem(group) = 0 awards and raises the count to 1; a later restore
            // sees 1 and skips.
            if (!esProduct.oneTimePurchase || PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.NumItem(esProduct.group) <= 0) //Make sure to check for player already owning a one time purchase item then award once only
            {
                Hashtable prodTable = esProduct.items;
                ICollection products  = prodTable.Keys;

                foreach (object singleProduct in products)
                {
                    Debug.Log("Succeeded purchasing: " + product.iapId + " containing: " + singleProduct.ToString() + " amount: " + prodTable[singleProduct].ToString());
                    // Each key of items is awarded once through UdRewardManager, and its Hashtable
                    // value is only logged. A non-consumable product skips keys the player already
                    // holds.
                    if (product.consumable || (!product.consumable && PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.NumItem(singleProduct.ToString())<=0))
                    {
                        Debug.Log("Adding : " + singleProduct.ToString());
                        PrideLin.KoSingletonComponent<UdRewardManager>.Instance.Award(singleProduct.ToString(), "Purchase", "Main Shop");
                    }
                }

                // The group count rises on every award, and the one-time check above reads this
                // count.
                PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.AddItem(esProduct.group, 1, false);
                KoEvents.DispatchEvent(PRODUCT_ADDED_TO_INVENTORY, esProduct);
                
                Debug.Log(string.Format("Adding item \"{0}\", total in inventory: {1}",esProduct.group, PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.NumItem(esProduct.group)));

            }
            else
            {
                KoLogger.Log("Store", string.Format("[UdShopManager] Skipping awarding \"{0}\" because it is a one-time purchase and it is already in the inventory", product.iapId));
            }
        }

        //process failed purchases
        private void PurchaseFailed(string productId, PrideLin.StoreKit.Ko_StoreManager.ErrorCode errorCode, string errorMessage = "")
        {
            //Stop listeing to successful/failed purchase events since this purchase has now completed
            KoSingletonComponent<Ko_StoreManager>.Instance.purchaseSuccessListener -= PurchaseSucceeded;
            KoSingletonComponent<Ko_StoreManager>.Instance.purchaseFailureListener -= PurchaseFailed;

            // Reached from the store's failure event and directly from PurchaseProduct and
            // PurchaseSucceeded; each call ends the purchase and frees purchaseInProgress for the
            // next one.
            KoEvents.DispatchEvent("Purchase_Failed", productId, errorCode.ToString(), errorMessage);

            Debug.Log("Failed purchasing: " + productId + ". code: " + errorCode);
            PrideLin.KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseFailed");

            if (this.purchaseCallback != null)
                this.purchaseCallback(false);

            //Final operations
            this.purchaseCallback = null;
            this.purchaseInProgress = false;
        }

        //Validate the request with PlayFab
        private IEnumerator ValidateTransaction(StoreProduct product, string transactionID, string receipt, Action<bool> callback = null)
        {
            // Every failure branch below leaves result and isWaiting false, so the wait loop is
            // skipped and the callback receives false.
            bool result = false; //Default to Fail
            bool isWaiting = false;
            PlayFab.ClientModels.CatalogItem playFabItem = product != null ? KoSingletonManager<UdPlayFabManager>.Get.FindCatalogueItem(product.iapId) : null;

            if (product != null)
            {
                KoLogger.Log(string.Format("Validating product id: {0}", product.iapId));

                //Verify PlayFab is logged in
                if (KoSingletonManager<UdPlayFabManager>.Get.IsLoggedIn)
                {
                    if (playFabItem != null)
                    {
                        uint rmCost = 0;
                        // The catalog item must carry an "RM" virtual currency price; that price
                        // is passed on to the receipt check.
                        if (playFabItem.VirtualCurrencyPrices != null && playFabItem.VirtualCurrencyPrices.TryGetValue("RM", out rmCost))
                        {
                            PrideLin.StoreKit.AndroidReceiptInfo receiptInfo = null;

                            //Deseralze the AndroidReceiptInfo
                            try
                            {
                                // The receipt string is parsed as AndroidReceiptInfo JSON; any
                                // exception is swallowed and treated as missing receipt info.
                                receiptInfo = KoNewtonsoft.Json.JsonConvert.DeserializeObject<PrideLin.StoreKit.AndroidReceiptInfo>(receipt);
                            }
                            catch
                            {
                                receiptInfo = null;
                            }

                            if (receiptInfo != null)
                            {
                                // Only this branch waits: isWaiting stays true until PlayFab calls
                                // back with the result.
                                isWaiting = true;

                                KoSingletonManager<UdPlayFabManager>.Get.ValidateGooglePlayReceipt(receiptInfo.receiptJSON, receiptInfo.signature, "RM", rmCost, (bool successful) =>
                                {
                                    result = successful;
                                    isWaiting = false;
                                });
                            }
                            else
                            {
                                KoLogger.LogError(string.Format("The product \"{0}\" does not have receipt info", product.iapId));
                            }
                        }
                        else
                        {
                            KoLogger.LogError(string.Format("The product \"{0}\" does not have a RM cost", product.iapId));
                        }
                    }
                    else
                    {
                        KoLogger.LogError(string.Format("Unable to find PlayFab Item for IAP \"{0}\"", product.iapId));
                    }
                }
                else
                {
                    result = false;
                    KoLogger.LogWarning(string.Format("Unable to validate IAP because PlayFab is not logged in \"{0}\"", product.iapId));
                }
            }
            else
            {                
                KoLogger.LogError(string.Format("Unable to validate product because the product is null"));
                if(callback!=null)
                {
                    callback(false);
                }
                // Returns early so the callback runs only once.
                yield break;
            }

            while (isWaiting)
            {
                // Polls once per physics step until the PlayFab callback clears isWaiting.
                yield return new WaitForFixedUpdate();
            }
            
            if(callback != null)
            {callback(result);}
            yield break;
        }

        protected override void OnDestroy()
        {
            Ko_StoreManager sm = KoSingletonComponent<Ko_StoreManager>.Instance;

            // If the store manager instance is null, this returns without unsubscribing and
            // without calling base.OnDestroy.
            if (sm == null) //Don't do anything else if we are shutting down anyways
            {
                return;
            }

            KoSingletonComponent<Ko_StoreManager>.Instance.purchaseSuccessListener -= PurchaseSucceeded;
            KoSingletonComponent<Ko_StoreManager>.Instance.purchaseFailureListener -= PurchaseFailed;

            base.OnDestroy();
        }

        //Generic helper functions
        public static EsStoreProduct GetStoreProduct(string productID)
        {
            // Scans the whole store database without stopping, so with duplicate ids the last
            // match wins; returns null when static data is absent or nothing matches.
            EsStoreProduct product = null;

            if (KoSingletonManager<EsStaticData>.Exists && KoSingletonManager<EsStaticData>.Instance.StoreDB != null)
            {
                for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.StoreDB.Count; i++)
                {
                    EsStoreProduct sProduct = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(i);

                    if (sProduct != null && sProduct.id == productID)
                    {
                        product = sProduct;
                    }
                }
            }

            return product;
        }

        public static EsReward GetReward(string rewardID)
        {
            // Returns the first reward whose rewardId matches, or null when static data or its
            // RewardDB is missing.
            EsReward reward = null;

            if (KoSingletonManager<EsStaticData>.Exists && KoSingletonManager<EsStaticData>.Instance.RewardDB != null)
            {
                for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.RewardDB.Count; i++)
                {
                    EsReward sReward = KoSingletonManager<EsStaticData>.Instance.RewardDB.reward(i);

                    if (sReward != null && sReward.rewardId == rewardID)
                    {
                        reward = sReward;
                        break;
                    }
                }
            }

            return reward;
        }

        public static float GetRewardItemValue(EsReward reward, string itemID, string parameter = null)
        {
            // Sums the value of every item whose type equals itemID; a null parameter matches any
            // item parameter. Example: items (coins, null, 100) and (coins, "x", 50) give 150 for
            // parameter null and 50 for "x"; no match gives 0.
            float value = 0;

            if (reward != null && reward.items != null)
            {
                for (int i = 0; i < reward.items.Count; i++)
                {
                    EsRewardItem ri = reward.items[i];

                    if (ri != null && ri.type == itemID && (ri.parameter == parameter || parameter == null))
                    {
                        value += ri.value;
                    }
                }
            }

            return value;
        }
    }
}
