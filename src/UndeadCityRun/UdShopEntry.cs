/*
 * Builds one store product's entry: Init fills price, title, description, reward amounts and
 * images, then sets whether the buy button can be pressed. The store manager supplies the live
 * price, and an entry it can't price stays disabled. The entry listens for
 * "productAddedToInventory" to recheck ownership and stops listening when destroyed; pressing buy
 * passes the product's IAP id to the callback given to Init.
 */
using System;
using EndlessEngine;
using Quavarel.Managers;
using PrideLin;
using PrideLin.StoreKit;
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun {
    public class UdShopEntry : MonoBehaviour, KoEventListener, IShopEnty {

        public const string ATLAS_PATH = "Art/Atlas/MainAtlas";

        public Image icon;
        public Image background;

        public Text title;
        public Text desc;
        public Text price;

        public Text coinText;
        public Text firstAidText;

        [SerializeField] private Button button;
        [HideInInspector] public string id = string.Empty;

        [HideInInspector] public UdStoreMenu store;
        [HideInInspector] private EsStoreProduct product;

        protected Action<string> purchaseCallback;

        /// <summary>
        /// False when the store manager has no priced product for this entry, which keeps the
        /// button disabled in every later refresh.
        /// </summary>
        private bool itemFound = true;

        public virtual void Init(EsStoreProduct product, Action<string> purchaseCallback) {
            string displayPrice = product.price;
            var storeProduct = KoSingletonComponent<Ko_StoreManager>.Instance.GetProduct(product.iapId);
            // The live price needs both a product and a non-empty price string; otherwise "?" is
            // shown and buying is blocked.
            if (storeProduct != null && !string.IsNullOrEmpty(storeProduct.price)) {
                displayPrice = storeProduct.price;
                itemFound = true;
                button.interactable = true;
            } else {
                displayPrice = "?";
                itemFound = false;
                button.interactable = false;
            }

            var reward = UdShopManager.GetReward(product.rewardId);
            var coins = UdShopManager.GetRewardItemValue(reward, "coins");
            var kit = UdShopManager.GetRewardItemValue(reward, "first aid kit");
            // Only the displayed coin amount is scaled: 1000 coins with a base credit multiplier
            // of 2 shows 2000.
            coins *= KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;

            if (coinText != null) {
                coinText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(coins);
            }
            if (firstAidText != null) {
                firstAidText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(kit);
            }

            // The replacements fill placeholders in the translated name and description.
            var replacements = product.ConstructReplacements();

            price.text = displayPrice;
            title.text = KoSingletonPrefab<KoLocalizationManager>.Instance.TranslateWithReplacements(product.name, replacements).ToUpper();
            desc.text = KoSingletonPrefab<KoLocalizationManager>.Instance.TranslateWithReplacements(product.description, replacements);

            id = product.iapId;
            this.purchaseCallback = purchaseCallback;
            this.product = product;

            Sprite sprite = null;

            // With a background image and icon name, the icon comes from the character render
            // atlas, and only if the background sprite loaded; otherwise it comes from the main
            // atlas.
            if (background && !string.IsNullOrEmpty(product.backgroundIcon)) {
                sprite = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/BackgroundAtlas", product.backgroundIcon);
                if (sprite) {
                    background.sprite = sprite;
                    sprite = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/CharacterRenderAtlas", product.descriptionIcon);
                    icon.sprite = sprite;
                }
            }
            else {
                sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, product.descriptionIcon);
                icon.sprite = sprite;
            }

            // Needs itemFound and product, so it runs after both are set.
            SetButtonOwnedState();

            KoEvents.RegisterEventListener("productAddedToInventory", this, OnProductAddedToInventory);
        }

        private void OnDestroy()
        {
            KoEvents.RemoveListener(this);
        }

        public void CleanUp() {
            Destroy(gameObject);
        }

        public virtual void Purchase() {
            purchaseCallback(id);
        }

        public virtual void Refresh() {
            SetButtonOwnedState();
        }

        private void OnProductAddedToInventory(EventParamsInfo epi)
        {
            Refresh();
        }

        private void SetButtonOwnedState()
        {
            // Unpriced products stay disabled and repeatable ones are enabled; one-time products
            // are disabled and labelled with the translated "ui_owned" once owned.
            if (itemFound)
            {
                if (product.oneTimePurchase)
                {
                    bool itemsOwned = CheckIfItemsOwned();
                    if (itemsOwned)
                    {
                        button.interactable = false;
                        price.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_owned");
                    }
                    else
                    {
                        button.interactable = true;
                    }
                }
                else
                {
                    button.interactable = true;
                }
            }
            else
            {
                button.interactable = false;
            }
        }

        private bool CheckIfItemsOwned()
        {
            bool success = true;

            // Looks the product up again in the static store data; if it is missing there the
            // result stays true and it counts as owned.
            EsStoreProduct iapProduct = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(product.iapId);

            // Owned means the player holds at least one item of the product's group.
            if (iapProduct != null && KoSingletonPrefab<UdPlayerData>.Instance.NumItem(iapProduct.group) <= 0)
            {
                success = false;
            }

            return success;
        }
    }
}
