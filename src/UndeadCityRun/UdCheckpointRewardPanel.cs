/*
 * Animates the run's cash into the player's coin total. DisplayResults reads the run cash and
 * doubles the added amount when a coin doubler item is owned. It shows the ConvertToCoins result,
 * then calls StashCash. After an intro delay it counts the run figure down to 0 while counting the
 * total up over _textDuration seconds. Hide stops the animation.
 */
using UnityEngine;
using UnityEngine.UI;
using PrideLin;

namespace UndeadCityRun
{
    public class UdCheckpointRewardPanel : UdPanelBase
    {
        [SerializeField]
        private KoAnimatedText _zombieAmountText;

        [SerializeField]
        private Text _cashPerKillText;

        [SerializeField]
        private KoAnimatedText _coinsAmountText;

        [SerializeField]
        private GameObject _coinsDoubler;

        [SerializeField]
        private float _introDelay = 1f;

        [SerializeField]
        private float _textDuration = 0.5f;

        private KoCoroutine _displayCoroutine;

        private void Awake()
        {
            _displayCoroutine = new KoCoroutine(this);
        }

        public override void Show()
        {
            base.Show();
            _displayCoroutine.Start(DisplayResults(), true);
        }

        public override void Hide()
        {
            base.Hide();
            if (_displayCoroutine != null)
            {
                _displayCoroutine.Stop();
            }
        }

        private System.Collections.IEnumerator DisplayResults()
        {
            bool hasCoinsDoubler = KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coin doubler") > 0;

            UdScoreManager scoreManager = KoSingletonComponent<UdScoreManager>.Instance;
            int coins = scoreManager.RunCash;
            // The run figure counts down from the undoubled cash, while the total grows by the
            // doubled amount.
            int coinsToDisplay = coins;
            if (hasCoinsDoubler)
            {
                coins *= 2;
            }
            _coinsDoubler.SetActive(hasCoinsDoubler);

            int coinsCollected = KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coins");
            int coinsToAdd = scoreManager.ConvertToCoins();
            _cashPerKillText.text = coinsToAdd.ToString();

            UpdateText(coinsToDisplay, coinsCollected, false);

            yield return new WaitForSeconds(_introDelay);

            float t = 0f;
            float duration = 0f;
            float coinsFloat = (float)coinsToDisplay;
            float cashCollectedFloat = (float)coinsCollected;
            float coinsTarget = 0f;
            float coinsCollectedTarget = cashCollectedFloat + coins;
            scoreManager.StashCash();

            // With 40 run cash, a doubler and 100 owned coins, the run text goes from 40 to 0 and
            // the total from 100 to 180. Lerp clamps t, so the last frame lands on the targets
            // even when duration overshoots.
            while (duration < _textDuration)
            {
                duration += Time.deltaTime;
                t = duration / _textDuration;
                float newCoinsFloat = Mathf.Lerp(coinsFloat, coinsTarget, t);
                float newCollectedFloat = Mathf.Lerp(cashCollectedFloat, coinsCollectedTarget, t);
                UpdateText(Mathf.FloorToInt(newCoinsFloat), Mathf.FloorToInt(newCollectedFloat),true);
                yield return null;
            }

            yield return new WaitForSeconds(0.25f);
        }

        /// <summary>
        /// Despite its name, the first parameter receives the run-cash countdown shown in
        /// _zombieAmountText.
        /// </summary>
        private void UpdateText(int pZombieAmount, int pCoinsAmount, bool pAnimate)
        {
            _zombieAmountText.UpdateText(pZombieAmount.ToString(), pAnimate);
            _coinsAmountText.UpdateText(pCoinsAmount.ToString(), pAnimate);
        }

    }


}
