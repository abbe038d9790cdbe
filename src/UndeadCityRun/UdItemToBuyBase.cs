/*
 * Shared base for checkpoint store items: subclasses supply the price and the purchase effect,
 * while this class keeps a bought flag that RefreshUI uses to swap the buy button for a check
 * panel.
 */
using PrideLin;
using UnityEngine;
using UnityEngine.UI;
namespace UndeadCityRun
{
    public abstract class UdItemToBuyBase : UdStoreItemBase
    {
        public const string REFRESH_UI = "REFRESH_UI";

        [SerializeField]
        protected Text _priceLabel;
        [SerializeField]
        protected GameObject _checkPanel;

        /// <summary>
        /// Set by BuyItem and cleared only by ResetHasBeenBought.
        /// </summary>
        protected bool _hasBeenBought;

        protected abstract int GetPrice();

        public void ResetHasBeenBought()
        {
            _hasBeenBought = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
        }

        protected override void BuyItem()
        {
            _hasBeenBought = true;
        }

        protected override void RefreshUI()
        {
            KoEvents.DispatchEvent(REFRESH_UI);

            _price = GetPrice();

            _priceLabel.text = _price.ToString();

            // Without an override the button is enabled; an override of false disables it, and an
            // override of true leaves it as it was.
            if (_hasOverride == false)
            {
                _buyButton.interactable = true;
            }
            else
            {
                if (_interactibleOverride == false)
                {
                    _buyButton.interactable = false;
                }
            }

            // Once bought, the buy button hides and the check panel shows.
            _buyButton.gameObject.SetActive(_hasBeenBought == false);
            _checkPanel.SetActive(_hasBeenBought);
        }
    }
}
