/*
 * Keeps a text label in step with the player's coin count. Awake subscribes to data-loaded,
 * inventory-change and animate events. Inventory changes redraw the label at once, except while
 * AnimateReadout is counting up, because the animating flag blocks them. When the count-up ends,
 * the label snaps to the stored coin count. OnDestroy removes the subscriptions.
 */
using PrideLin;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.Collections;

namespace UndeadCityRun {
    public class UdCashReadout : MonoBehaviour, KoEventListener {
        public const string ANIMATE_CASH_UPDATE = "ANIMATE_CASH_UPDATE";

        [SerializeField] private Text text;

        /// <summary>
        /// True while AnimateReadout runs; stops inventory events from overwriting the counting
        /// text.
        /// </summary>
        private bool animating;

        private void Awake() {
            KoEvents.RegisterEventListener("PLAYER_DATA_LOADED", this, DataInitializedListener);

            KoEvents.RegisterEventListener("INVENTORY_CHANGE", this, InventoryChangeListener);

            KoEvents.RegisterEventListener(ANIMATE_CASH_UPDATE, this, AnimateUpdate);
        }

        private void Start() {
            UpdateCoinAmount();
        }

        protected void OnDestroy() {
            KoEvents.RemoveListener(this);
        }

        private void DataInitializedListener(EventParamsInfo epi) {
            UpdateCoinAmount();
        }

        private void InventoryChangeListener(EventParamsInfo epi) {
            // Only the "coins" inventory entry, at event index 0, triggers a redraw.
            if (epi.GetObjectAtIndex<string>(0).Equals("coins") == true && animating == false) {
                UpdateCoinAmount();
            }
        }

        private void UpdateCoinAmount() {
            if (text == null)
            {
                return;
            }

            text.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(UdPlayerData.Instance.NumItem("coins"));
        }

        /// <summary>
        /// The event carries the duration at index 0 and the coins to add at index 1. The count
        /// starts from the current stored coins, so this is meant to be sent before those coins are
        /// added.
        /// </summary>
        private void AnimateUpdate(EventParamsInfo epi) {
            float animationTime = epi.GetObjectAtIndex<float>(0);
            int coinAmount = epi.GetObjectAtIndex<int>(1);

            int startCoins = UdPlayerData.Instance.NumItem("coins");

            int totalCoins = startCoins + coinAmount;

            StartCoroutine(AnimateReadout(animationTime, startCoins, totalCoins));
        }

        private IEnumerator AnimateReadout(float animationTime, float start, float target) {
            animating = true;

            float duration = 0f;

            float percentage = duration / animationTime;

            KoAnimatedText animatedText = text.gameObject.GetComponent<KoAnimatedText>();

            // With a duration of zero or less the loop is skipped and the label snaps straight to
            // the stored value. For example, going from 500 to 700 over 2 s shows 600 at 1 s,
            // floored to an integer.
            while (duration < animationTime) {
                duration += Time.deltaTime;

                percentage = duration / animationTime;

                float currentAmount = Mathf.Lerp(start, target, percentage);

                string textValue = (Mathf.FloorToInt(currentAmount)).ToString();
                // Uses KoAnimatedText when it exists and is active in the hierarchy; otherwise it
                // sets the plain Text.
                if ((animatedText != null) && animatedText.gameObject.activeInHierarchy) {
                    animatedText.UpdateText(textValue, true);
                }
                else {
                    text.text = textValue;
                }

                yield return null;
            }

            animating = false;

            // Replaces the last interpolated value with the real stored coin count.
            UpdateCoinAmount();
        }
    }
}
