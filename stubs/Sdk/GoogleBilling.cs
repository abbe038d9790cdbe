// Stand-in for the Google Play billing plug-in (GoogleIAB): answers unpaid; only a test's StandInGrantPurchase owns a product.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Sdk;
using UnityEngine;

public class GooglePurchase
{
    internal string orderId;
    public string productId;
    internal long purchaseTime;
    public string purchaseToken;
    public string developerPayload;
    public string originalJson;
    public string signature;
}

public class GoogleSkuInfo
{
    public string productId;
    public string title;
    public string description;
    public string price;
}

public static class GoogleIABManager
{
    public static event Action billingSupportedEvent;
    public static event Action<string> billingNotSupportedEvent;
    public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
    public static event Action<string> queryInventoryFailedEvent;
    public static event Action<GooglePurchase> purchaseSucceededEvent;
    public static event Action<string, int> purchaseFailedEvent;
    public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
    public static event Action<string> consumePurchaseFailedEvent;

    internal static void Forget()
    {
        billingSupportedEvent = null;
        billingNotSupportedEvent = null;
        queryInventorySucceededEvent = null;
        queryInventoryFailedEvent = null;
        purchaseSucceededEvent = null;
        purchaseFailedEvent = null;
        consumePurchaseSucceededEvent = null;
        consumePurchaseFailedEvent = null;
    }

    internal static void RaiseBillingSupported()
    {
        StandInDispatcher.Post(() => billingSupportedEvent?.Invoke());
    }

    internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        StandInDispatcher.Post(() => queryInventorySucceededEvent?.Invoke(purchases, skus));
    }

    internal static void RaisePurchaseFailed(string message, int response)
    {
        StandInDispatcher.Post(() => purchaseFailedEvent?.Invoke(message, response));
    }

    internal static void RaiseConsume(GooglePurchase purchase, string error)
    {
        StandInDispatcher.Post(() =>
        {
            if (purchase != null)
            {
                consumePurchaseSucceededEvent?.Invoke(purchase);
            }
            else
            {
                consumePurchaseFailedEvent?.Invoke(error);
            }
        });
    }
}

public static class GoogleIAB
{
    private const int RESPONSE_USER_CANCELED = 1;
    private const int RESPONSE_ITEM_ALREADY_OWNED = 7;

    private static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

    public static void enableLogging(bool shouldEnable)
    {
    }

    public static void init(string publicKey)
    {
        GoogleIABManager.RaiseBillingSupported();
    }

    /// <summary>
    /// Reports each SKU asked for, at the price the game's own product data (the stats bundle's store products) gives
    /// its Android id, as the developer lists it on Google Play; no title or description; and the ones the player owns.
    /// </summary>
    public static void queryInventory(string[] skus)
    {
        string file = Path.Combine(Application.streamingAssetsPath, "stats", "assets", "data", "stats", "purchasablesdb.asset.json");
        JToken[] listed = File.Exists(file) ? JObject.Parse(File.ReadAllText(file))["storeProductList"].ToArray() : new JToken[0];
        List<GoogleSkuInfo> infos = skus.Select(sku => new GoogleSkuInfo { productId = sku, title = string.Empty, description = string.Empty,
            price = (string)listed.FirstOrDefault(product => (string)product["androidIapId"] == sku)?["price"] ?? string.Empty }).ToList();
        GoogleIABManager.RaiseQueryInventorySucceeded(owned.Where(purchase => skus.Contains(purchase.productId)).ToList(), infos);
    }

    /// <summary>
    /// No payment can be made here: the purchase fails (as already owned when a test granted it).
    /// </summary>
    public static void purchaseProduct(string sku, string developerPayload = "")
    {
        if (owned.Exists(purchase => purchase.productId == sku))
        {
            GoogleIABManager.RaisePurchaseFailed("Item already owned", RESPONSE_ITEM_ALREADY_OWNED);
        }
        else
        {
            GoogleIABManager.RaisePurchaseFailed("No payment can be made here", RESPONSE_USER_CANCELED);
        }
    }

    public static void consumeProduct(string sku)
    {
        GooglePurchase purchase = owned.Find(p => p.productId == sku);
        owned.Remove(purchase);
        GoogleIABManager.RaiseConsume(purchase, purchase == null ? "Item not owned: " + sku : null);
    }

    /// <summary>
    /// Test hook: makes the player own a product, unsigned (so no receipt check accepts it).
    /// </summary>
    public static GooglePurchase StandInGrantPurchase(string productId)
    {
        GooglePurchase purchase = new GooglePurchase
        {
            orderId = "standin." + Guid.NewGuid().ToString("N"),
            productId = productId,
            purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            purchaseToken = Guid.NewGuid().ToString("N"),
            developerPayload = string.Empty,
            signature = string.Empty
        };
        purchase.originalJson = new JObject
        {
            ["orderId"] = purchase.orderId,
            ["productId"] = productId,
            ["purchaseTime"] = purchase.purchaseTime,
            ["purchaseState"] = 0,
            ["purchaseToken"] = purchase.purchaseToken
        }.ToString(Newtonsoft.Json.Formatting.None);
        owned.Add(purchase);
        return purchase;
    }

    /// <summary>
    /// Test hook: forgets every granted purchase and every listener of the billing events.
    /// </summary>
    public static void StandInReset()
    {
        owned.Clear();
        GoogleIABManager.Forget();
    }
}
