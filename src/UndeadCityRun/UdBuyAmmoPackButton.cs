/*
 * Sells an ammo pack from the checkpoint menu. Awake hooks the buy button once, and each enable
 * shows the button again with the current price. A successful purchase deducts coins, reloads and
 * draws the character's gun, and shows a check mark. A failed purchase opens the coin pack popup.
 */
using UnityEngine.UI;

using PrideLin;
using UnityEngine;

namespace UndeadCityRun {
    public class UdBuyAmmoPackButton : MonoBehaviour {

        /// <summary>
        /// Broadcast on every refresh so that other UI can update after a purchase attempt.
        /// </summary>
        public const string REFRESH_UI = "REFRESH_UI";
        [SerializeField]
        private Button _buyButton;
        [SerializeField]
        private GameObject _fullGunGO;
        [SerializeField]
        private Text _ammoPackCostText;
        [SerializeField]
        private GameObject _checkPanel;

        private void Awake() {
            _buyButton.onClick.AddListener(BuyAmmoPack);
        }

        private void OnEnable() {
            // Each time the menu opens, the buy button is visible again and the check panel is
            // hidden, whatever the last purchase did.
            _buyButton.gameObject.SetActive(true);
            _checkPanel.SetActive(false);

            RefreshUI();
        }

        private void BuyAmmoPack() {

            UdPlayerData playerData = UdPlayerData.Instance;

            int cost = UdGameManager.Instance.Settings.GameplaySettings.AmmoPackPrice;

            // SubtactItem reports whether the coins were taken; only then are the gun changes and
            // analytics applied.
            if (playerData.SubtactItem("coins", cost)) {
                UdGameManager.Instance.Character.Gun.Reload(false);
                UdGameManager.Instance.Character.DrawGun(true);

                _checkPanel.SetActive(true);
                _buyButton.gameObject.SetActive(false);

                // Analytics event that records the spend as a negative coin amount.
                KoEvents.DispatchEvent("In_Game_Economy", "Ammo Purchase", "Gun Reload", -1 * cost, 0, "Checkpoint Menu");

                UdStoreMenu.OnBuyItem.Invoke();
            }
            else
            {
                // The popup receives the required cost.
                EventParamsInfo eventInfo = new EventParamsInfo(cost);
                KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseCoinPack", eventInfo);
            }

            // Runs on both success and failure, so REFRESH_UI fires after every press.
            RefreshUI();
        }

        private void RefreshUI() {
            KoEvents.DispatchEvent(REFRESH_UI);

            int cost = UdGameManager.Instance.Settings.GameplaySettings.AmmoPackPrice;

            _ammoPackCostText.text = cost.ToString();
        }

    }
}
