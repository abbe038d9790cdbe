/*
 * Store panel for one upgradeable item. It reads the item's level from player data when the
 * upgrade is permanent, or from the score manager when it is not. It looks up the next level's
 * price from the matching upgrade settings table and draws the level bars, price, buy button and
 * max panel. Buying raises the level by one, reports an economy event and redraws the panel.
 */
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
    public class UdUpgradePanel : UdStoreItemBase
    {
		[SerializeField]
		protected UnityEngine.UI.Text _costText;
		[SerializeField]
		protected UnityEngine.UI.Image[] _upgradeBars;
		[SerializeField]
		protected GameObject _maxPanel;

        /// <summary>
        /// Chooses where the level is stored: UdPlayerData when true, UdScoreManager when false.
        /// </summary>
        [SerializeField]
        bool _isPermanentUpgrade;

		public UnityEngine.UI.Text CostText { get { return _costText; } }
		public UnityEngine.UI.Image[] UpgradeBars { get { return _upgradeBars; } }
		public GameObject MaxPanel { get { return _maxPanel; } }
		public E_StoreItem StoreItem { get { return _storeItem; } }		

		/// <summary>
		/// The event carries the level before the purchase and the price as a negative amount. For
		/// example, buying level 3 for 500 sends "Boombox 2" and -500.
		/// </summary>
		protected override void BuyItem()
		{
			int vCurLevel = GetUpgradeLevel();
			SetUpgradeLevel(vCurLevel + 1);

            KoEvents.DispatchEvent("In_Game_Economy", new object[] { "Upgrade Purchase", _storeItem.ToString() + " " + vCurLevel, -1 * _price, 0, "Main Store" });

			RefreshUI();
		}

		protected override void RefreshUI()
		{
			UdSettings settings = KoSingletonPrefab<UdGameManager>.Instance.Settings;

			string vUpgradeName = _storeItem.ToString();

			int vCurLevel = GetUpgradeLevel();
			
			// The price is read from the settings entry at the current level. For example, level 2
			// uses entry [2]. At max level the old _price is kept.
			if (vCurLevel < UdConstants.NB_UPGRADES) 
			{
				_price = GetUpgradeSettings()[vCurLevel].Price;
			} 

			RefreshItem(_upgradeBars, vCurLevel, _buyButton, _costText, _maxPanel);
            // The panel is dimmed to 0.6 alpha when the buy button is not interactable.
            if (_canvasGroup != null)
            {
                if (_buyButton.interactable)
                {
                    _canvasGroup.alpha = 1;
                }
                else
                {
                    _canvasGroup.alpha = 0.6f;
                }
            }
		}

		private int GetUpgradeLevel()
		{
			return _isPermanentUpgrade ? 
				KoSingletonPrefab<UdPlayerData>.Instance.GetItemUpgradeLevel(_storeItem.ToString()) : 
				KoSingletonComponent<UdScoreManager>.Instance.GetItemUpgradeLevel(_storeItem.ToString());
		}

		private void SetUpgradeLevel(int pLevel)
		{
			if (_isPermanentUpgrade) {
				KoSingletonPrefab<UdPlayerData>.Instance.SetItemUpgradeLevel (_storeItem.ToString (), pLevel);
			} else {
				KoSingletonComponent<UdScoreManager>.Instance.SetItemUpgradeLevel (_storeItem.ToString (), pLevel);
			}
		}

		/// <summary>
		/// The five power-up items share one table and Weapon has its own. Any other store item
		/// gets null.
		/// </summary>
		protected UdUpgradeSettings[] GetUpgradeSettings()
		{
			switch(_storeItem)
			{
			case E_StoreItem.Wheeled:
			case E_StoreItem.Boombox: 
			case E_StoreItem.DoubleKill: 
			case E_StoreItem.Shield:
			case E_StoreItem.Titanium:
				return KoSingletonPrefab<UdGameManager>.Instance.Settings.PowerUpsUpgradeSettings;
			case E_StoreItem.Weapon:
				return KoSingletonPrefab<UdGameManager>.Instance.Settings.WeaponUpgradeSettings;
			}

			return null;
		}


		protected void RefreshItem(UnityEngine.UI.Image[] pBars, int pUpgradeLevel, UnityEngine.UI.Button pButton, UnityEngine.UI.Text pPriceText, GameObject pMaxPanel)
		{
			// At NB_UPGRADES or above, the buy button is hidden and the max panel shown instead.
			bool vHasMax = pUpgradeLevel >= UdConstants.NB_UPGRADES;

			pButton.gameObject.SetActive(!vHasMax);
			pMaxPanel.SetActive(vHasMax);

			if(!vHasMax)
			{
                
				pPriceText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(_price);
                pButton.interactable = _price <= KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coins");
                pButton.interactable = true;

			}

			// The first pUpgradeLevel bars are lit. For example, level 3 with 5 bars colours bars
			// 0–2 active and 3–4 inactive.
			for(int i=0;i<pBars.Length;++i)
			{
				if(pUpgradeLevel > i)
				{
					pBars[i].color = activeColor;
				}
				else
				{
					pBars[i].color = inactiveColor;
				}
			}
        }

        [SerializeField]
        private Color activeColor;
        [SerializeField]
        private Color inactiveColor;
        [SerializeField]
        private Color disabledColor;

        [SerializeField]
        private CanvasGroup _canvasGroup;

        [SerializeField]
        private E_StoreItem _storeItem = E_StoreItem.Boombox;
    }
}
