/*
 * Builds the store screen from the static store data. It filters products by prerequisite
 * ownership, purchase state and day-based visibility windows, groups them into category containers
 * under three tabs, and instantiates one entry prefab per product. Purchases go through the shop
 * manager, and a successful purchase clears and rebuilds the entries so the filters apply again.
 * Enabling the menu always opens tab 1 and builds the list; disabling it cleans up the entries.
 */
using Quavarel.Managers;
using EndlessEngine;
using PrideLin;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UndeadCityRun
{
	public class UdStoreMenu : MonoBehaviour
	{
        public static System.Action OnBuyItem { get; set; }

        const string CATEGORY_PREFIX = "ui_category_";
        [SerializeField]
        private GameObject[] _tabs;

        [SerializeField]
        private GameObject[] _tabRing;

        /// <summary>
        /// The selected tab's button shows origButton, and every other button shows ringButton.
        /// </summary>
        [SerializeField] Sprite ringButton;
        [SerializeField] Sprite origButton;

        public GameObject singleItemPrefab;
        public GameObject promotionalItemPrefab;
        public GameObject tierItemPrefab;
        public GameObject categoryPrefab;
        
        public Button[] shopButtons;

        private int _selectedTab = 0;

        /// <summary>
        /// Keyed by category + subCategory. ClearStore does not empty this, so category containers
        /// made on one refresh are reused on the next.
        /// </summary>
        private Dictionary<string, UdShopCategory> containers = new Dictionary<string, UdShopCategory>();
        private List<IShopEnty> entries = new List<IShopEnty>();

        private void Awake()
        {
            
        }

		private void OnEnable()
		{
            // Opens the "Upgrades" tab (index 1) each time the menu is shown.
            ChangeTab(1);
			RefreshStore();
		}

		private void OnDisable()
		{
			ClearStore();
		}

        public void Close()
        {
            KoSingletonComponent<UdHudManager>.Instance.CloseQueue();
        }
		
		/// <summary>
		/// A product is shown only when all three checks pass: its prerequisite reward is owned, it
		/// is not hidden by an earlier purchase, and its time window allows it.
		/// </summary>
		private void RefreshStore()
		{
            var vStoreData = KoSingletonManager<EsStaticData>.Get.StoreDB;
            for(int j = 0; j < vStoreData.Count; j++)
            {
                EsStoreProduct vItem = vStoreData.StoreProduct(j);
                bool bValid = true;
                bool hide = true;
                bool visibilityTime = vItem.visible;
                if(!string.IsNullOrEmpty(vItem.preReward))
                {
                    // Requires at least one of the preReward item.
                    bValid = KoSingletonPrefab<UdPlayerData>.Instance.NumItem(vItem.preReward) >= 1;
                }

                if(vItem.hideAfterPurchase)
                {
                    // Products with hideAfterPurchase stay visible only while none of their group
                    // is owned.
                    hide = (KoSingletonPrefab<UdPlayerData>.Instance.NumItem(vItem.group) == 0);
                }

                // The day windows override the visible flag. For example, with visibleAfter 3 on
                // day 5 the product shows. With invisibleAfter 7 from day 7 on, it hides, but only
                // if the visibleAfter branch did not match first.
                if (vItem.visibleAfter != 0 && vItem.visibleAfter < KoSingletonPrefab<UdPlayerData>.Instance.DaysSinceStart)
                {
                    visibilityTime = true;
                }
                else if (vItem.invisibleAfter != 0 && vItem.invisibleAfter <= KoSingletonPrefab<UdPlayerData>.Instance.DaysSinceStart)
                {
                    visibilityTime = false;
                }

                if (visibilityTime && bValid && hide)
                {
                    GameObject container = null;
                    string categoryKey = vItem.category + vItem.subCategory;
                    int tabIndex = 0;
                    // Categories other than "Currency", "Upgrades" and "Extra" fall into tab 0.
                    switch (vItem.category)
                    {
                        case "Currency":
                            tabIndex = 0;
                            break;
                        case "Upgrades":
                            tabIndex = 1;
                            break;
                        case "Extra":
                            tabIndex = 2;
                            break;
                        default:
                            break;
                    }

                    if (!containers.ContainsKey(categoryKey))
                    {
                        // A category container is created the first time its key appears. Its
                        // title is the localized, upper-cased subCategory.
                        GameObject go = GameObject.Instantiate(categoryPrefab, _tabs[tabIndex].transform.position, Quaternion.identity) as GameObject;
                        go.transform.SetParent(_tabs[tabIndex].transform, false);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;
                        if (vItem.category == "Upgrades")
                        {
                            // Upgrade categories are moved to the top of their tab.
                            go.transform.SetAsFirstSibling();
                        }
                        containers.Add(categoryKey, go.GetComponent<UdShopCategory>());
                        containers[categoryKey].categoryTitle.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate(CATEGORY_PREFIX + vItem.subCategory.ToLower()).ToUpper();
                    }

                    container = containers[categoryKey].container;
                    if (container != null)
                    {
                        GameObject prefabToUse = null;
                        // Single-rank products use the promotional prefab when they have a
                        // backgroundIcon, and the plain one otherwise. Multi-rank products use the
                        // tier prefab.
                        if (vItem.ranks == 1)
                        {
                            prefabToUse = string.IsNullOrEmpty(vItem.backgroundIcon) ? singleItemPrefab : promotionalItemPrefab;
                        }
                        else
                        {
                            prefabToUse = tierItemPrefab;
                        }

                        GameObject go = GameObject.Instantiate(prefabToUse, container.transform.position, Quaternion.identity) as GameObject;
                        go.transform.SetParent(container.transform, false);
                        go.transform.localPosition = Vector3.zero;
                        go.transform.localScale = Vector3.one;

                        IShopEnty ent = go.GetComponent<IShopEnty>();
                        // Each entry reports a purchase back through PurchaseProduct with its
                        // product ID.
                        ent.Init(vItem, PurchaseProduct);
                        entries.Add(ent);
                        
                    }
                }
            }
		}

        /// <summary>
        /// Only the entries are cleaned up. The category containers and their dictionary stay.
        /// </summary>
        private void ClearStore()
        {
            for (int j = 0; j < entries.Count; j++)
            {
                entries[j].CleanUp();
            }
            entries.Clear();
        }

        public void PurchaseProduct(string productID)
		{
			if (KoSingletonManager<UdShopManager>.Get != null)
			{
				KoSingletonManager<UdShopManager>.Get.PurchaseProduct(productID, CompletePurchase);
			}
			else
			{
				Debug.LogError("[UdStoreMenu] Shop not initialized.");
			}
		}

		/// <summary>
		/// Failed purchases leave the list untouched. Success rebuilds it so the ownership and hide
		/// rules are re-evaluated.
		/// </summary>
		public void CompletePurchase(bool result)
		{
            if (result)
            {
                ClearStore();
                RefreshStore();
            }
		}

        /// <summary>
        /// An index beyond the tab array leaves the tab visibility unchanged, but the button
        /// sprites are still updated.
        /// </summary>
        public void ChangeTab(int index)
        {
            if (_tabs.Length > index)
            {
                for (int j = 0; j < _tabs.Length; j++)
                {
                    // The object activated is three levels above each tab container, not the
                    // container itself.
                    _tabs[j].transform.parent.parent.parent.gameObject.SetActive(index == j);
                }
               
                
            }

            for (int j = 0; j < shopButtons.Length; j++)
            {
                if (j != index)
                {
                    shopButtons[j].image.sprite = ringButton;
                }
                else
                {
                    shopButtons[j].image.sprite = origButton;
                }
            }
        }

        public void ClosePopup(GameObject popup)
        {
            popup.SetActive(false);
        }
  	}
}
