namespace PrideLin.StoreKit
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	public class Ko_StoreManager : KoSingletonComponent<Ko_StoreManager>
    {

        [SerializeField]
        private string storePublicKey;
        private string currentProduct;

        [SerializeField]
        private Ko_IAPSettings iapSettings;

        public enum ErrorCode
        {
            UNKNOWN,
            CLIENT_INVALID,
            PAYMENT_INVALID,
            PAYMENT_NOT_ALLOWED,
            USER_CANCELLED,
            VALIDATION_FAILED
        }

        private delegate void InitCompleteCallback(string validProducts, string invalidProducts);
        public delegate void PurchaseSuccessDelegate(string productID, string transactionID = "", string receipt = "", string signature = "", bool restore = false); //restore is only for Google Play

        public delegate void PurchaseFailedDelegate(string productID, ErrorCode errorCode, string errorMessage = "");
        private delegate void IAP_ErrorCallback(string info, int errorCode);
        private delegate void IAP_Callback(string info);

        public PurchaseSuccessDelegate purchaseSuccessListener;
        public PurchaseFailedDelegate purchaseFailureListener;

        private bool initCompleted;
        private StoreProduct[] products;
        public StoreProduct[] Products { get { return this.products; } }

        private string[] invalidProductIDs;

        public Ko_StoreManager() : base()
        {
            this.products = new StoreProduct[0];
            this.invalidProductIDs = new string[0];
            this.storePublicKey = string.Empty;
            this.currentProduct = string.Empty;
        }

        public bool InitCompleted
        {
            get
            {
                return this.initCompleted;
            }
        }

        public void Init(List<StoreProduct> productsList = null)
        {
            if (productsList != null)
            {
                iapSettings = new Ko_IAPSettings();
                for (int i = 0; i < productsList.Count; i++)
                {
                    if (!String.IsNullOrEmpty(productsList[i].iapId))
                    {
                        Ko_IAPDefinition iapDef = new Ko_IAPDefinition();
                        iapDef.Description = productsList[i].description;
                        iapDef.Identifier = productsList[i].iapId;
                        iapDef.Consumable = productsList[i].consumable;
                        if (productsList[i].items != null)
                        {
                            iapDef.Payload = KoNewtonsoft.Json.JsonConvert.SerializeObject(productsList[i].items);
                        }
                        else
                        {
                            iapDef.Payload = string.Empty;
                        }
                        iapDef.DefaultPrice = productsList[i].price;
                        iapDef.Consumable = productsList[i].consumable;

                        iapSettings.IAPDefinitions.Add(iapDef);
                    }
                }
            }

            Debug.Log(@"CALLING PLATFORM SPECIFIC INIT");
            this.PlatformSpecificInit();
            this.LoadProductIDs();
        }

        public void PurchaseProduct(string productID)
        {
#if UNITY_ANDROID
            GoogleIAB.purchaseProduct(productID);
            currentProduct = productID;

#endif
        }

        public void RestorePurchases()
        {
        }

        public StoreProduct GetProduct(string productID)
        {
            StoreProduct product = null;
            for (int i = 0; i < this.products.Length; i++)
            {
                if (this.products[i].iapId.Equals(productID))
                {
                    product = this.products[i];
                    break;
                }
            }
            return product;
        }

        private void PlatformSpecificInit()
        {
            this.SetCallbacks();
#if UNITY_ANDROID
            GoogleIAB.enableLogging(true);
            GoogleIAB.init(this.storePublicKey);
#endif
        }

        private void GetProductInfo()
        {
            Debug.Log("IAPDefinitions");

            for (int i = 0; i < iapSettings.IAPDefinitions.Count; i++)
            {
                Ko_IAPDefinition iap = iapSettings.IAPDefinitions[i];

                if (iap != null)
                {
                    Debug.Log(iap.ToString());
                }
            }

            for (int i = 0; i < this.products.Length; i++)
            {
                StoreProduct p = this.products[i];
                string data = p.iapId;
                try
                {
                    for (int j = 0; j < iapSettings.IAPDefinitions.Count; j++)
                    {
                        Ko_IAPDefinition iap = iapSettings.IAPDefinitions[j];
                        if (iap != null && iap.Identifier.Equals(data))
                        {
                            p.consumable = iap.Consumable;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.LogError("error assigning product info for: " + data);
                    Debug.LogError(e.Message);
                }
            }
        }

        private void LoadProductIDs()
        {
            string[] productIds = new string[iapSettings.IAPDefinitions.Count];
            for (int i = 0; i < productIds.Length; i++)
            {
                productIds[i] = iapSettings.IAPDefinitions[i].Identifier;
            }
#if UNITY_ANDROID
            GoogleIAB.queryInventory(productIds);
#endif
        }
        
        public void FinishTransaction(string transactionID)
        {
        }

        #region Android Callbacks

        private void SetCallbacks()
        {
            //This event is fired when the billing system was succesfully initialized and can be used
            GoogleIABManager.billingSupportedEvent += InitSuccessCallback;

            //This event is fired when the initialization of the billing system wasn't successfull
            GoogleIABManager.billingNotSupportedEvent += InitFailedCallback;

            //Fired when the purchase is complete and was successfull
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceededCallback;

            //Fired when the purchase was unsuccessfull
            GoogleIABManager.purchaseFailedEvent += PurchaseFailedCallback;

            GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchaseSucceededCallback;
            //Fired when the consume has failed
            GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchaseFailedCallback;

            //Fired when the product query was successfull
            GoogleIABManager.queryInventorySucceededEvent += QueryInventorySucceededCallback;

            //Fired when the product query failed
            GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFailedCallback;
        }


        /// <summary>
        /// Fired when the init has finished successfully
        /// </summary>
        private void InitSuccessCallback()
        {     
            Debug.LogError("Init success!");
            this.initCompleted = true;

        }
        /// <summary>
        /// Fired when he init has failed
        /// </summary>
        private void InitFailedCallback(string error)
        {
            Debug.LogError("Init Error: " + error);
        }

        private void ConsumePurchaseSucceededCallback(GooglePurchase purchase)
        {
            AndroidReceiptInfo androidPurchaseInfo = new AndroidReceiptInfo();
            androidPurchaseInfo.receiptJSON = purchase.originalJson;
            androidPurchaseInfo.signature = purchase.signature;
            string purchaseInfo = KoNewtonsoft.Json.JsonConvert.SerializeObject(androidPurchaseInfo);

            Debug.Log("Consume purchase succeded:\n" + purchase.productId + "\n" + purchase.originalJson + "\n" + purchase.developerPayload);

            this.purchaseSuccessListener(purchase.productId, "", purchaseInfo, purchase.signature);
        }

        private void ConsumePurchaseFailedCallback(string errorMessage)
        {
            Debug.LogError("Error consume purchase: " + errorMessage);
        }
        
        private void PurchaseSucceeded(GooglePurchase purchase, bool restored)
        {
            string productId = purchase.productId;
            StoreProduct temp = GetProduct(productId);
            if (temp != null)
            {
                Debug.Log("Successfully purchased product: " + temp.ToString());
            }
            if (temp.consumable)
            {
                Debug.Log("consuming product");
                GoogleIAB.consumeProduct(productId);
            }
            else
            {

                AndroidReceiptInfo androidPurchaseInfo = new AndroidReceiptInfo();
                androidPurchaseInfo.receiptJSON = purchase.originalJson;
                androidPurchaseInfo.signature = purchase.signature;
                string purchaseInfo = KoNewtonsoft.Json.JsonConvert.SerializeObject(androidPurchaseInfo);

                Debug.Log("Purchase succeded:\n" + purchase.productId + "\n" + purchase.originalJson + "\n" + purchase.developerPayload);

                this.purchaseSuccessListener(purchase.productId, purchase.purchaseToken, purchaseInfo, purchase.signature, restored);
            }
        }

        /// <summary>
        /// Called when the purchase succeeded
        /// </summary>        
        private void PurchaseSucceededCallback (GooglePurchase purchase)
        {  
            PurchaseSucceeded(purchase, false);
        }

        private void PurchaseFailedCallback(string message, int response)
        {
            if (response == 7)
            {
                StoreProduct temp = GetProduct(currentProduct);
                if (temp.consumable)
                {
                    GoogleIAB.consumeProduct(currentProduct);

                }
            }
            Debug.LogError("PURCHASE FAILED WITH MESSAGE: " + message + ", AND RESPONSE: " + response);
            this.purchaseFailureListener(string.Empty, ErrorCode.UNKNOWN, message);
        }

        private void QueryInventorySucceededCallback(List<GooglePurchase> purchases, List<GoogleSkuInfo> productDetails)
        {
            this.products = new StoreProduct[productDetails.Count];
            for (int i = 0; i < productDetails.Count; i++)
            {
                Debug.Log(productDetails[i].ToString());
                this.products[i] = new StoreProduct(productDetails[i]);
            }
            GetProductInfo();

            for (int i = 0; i < this.products.Length; i++)
            {
                Debug.Log(this.products[i].ToString());
            }
            this.StartCoroutine(WaitToRestorePurchases(purchases));
        }

        private IEnumerator WaitToRestorePurchases(List<GooglePurchase> purchases)
        {
            UnityEngine.Debug.Log("Waiting to restore google purchases");
            yield return new WaitWhile(() => Quavarel.Managers.KoLoader.Get.IsLoading || !UdSerializationManager.Get.IsLoaded || !UndeadCityRun.UdPlayerData.Exists);
            Debug.Log(string.Format("Done waiting, restore {0} purchases", purchases.Count));
            for (int i = 0; i < purchases.Count; i++)
            {
                PurchaseSucceeded(purchases[i], true);
            }
        }


        private void QueryInventoryFailedCallback(string error)
        {
        }

        #endregion

    }


}
