/*
 * End-of-run results screen. When shown, it pays out the run's coins to the player at once, then
 * animates the counters in two timed phases. First the kill count runs down to zero while the coin
 * total rises to the new balance. Then the multiplier runs down to zero while the score rises to
 * the final score. Hiding the screen stops the coroutine.
 */
using UnityEngine;
using System.Collections;
using PrideLin;
using UnityEngine.UI;


namespace UndeadCityRun
{
    public class UdZombieEndRunMenu : MonoBehaviour
    {
        [SerializeField]
        private KoAnimatedText _humanAmountText;
        [SerializeField]
        private KoAnimatedText _coinsAmountText;
        [SerializeField]
        private Text _buckPerKillValueText;

        [SerializeField]
        private KoAnimatedText _multiplierAmountText;
        [SerializeField]
        private KoAnimatedText _scoreAmountText;
        private KoCoroutine _displayCortoutine;

        [SerializeField]
        private float _introDelay = 1f;
        [SerializeField]
        private float _textDuration = 0.5f;
        
        private void Awake()
        {
            // The coroutine wrapper must exist before Show is called, which Awake guarantees.
            _displayCortoutine = new KoCoroutine(this);
        }

        /// <summary>
        /// Each time the screen is shown, the whole payout runs again through DisplayResults.
        /// </summary>
        public void Show(bool pShow)
        {
            gameObject.SetActive(pShow);

            if (pShow)
            {
                _displayCortoutine.Start(DisplayResults());
            }
            else
            {
                _displayCortoutine.Stop();
            }
        }

        private IEnumerator DisplayResults()
        {
            UdScoreManager scoreManager = KoSingletonComponent<UdScoreManager>.Instance;
            int humanKilled = scoreManager.ZombieKilled;
            // The balance is read before AddItem, so the animation starts from the old total.
            int coinsCollected = KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coins");
            int coinsToAdd = scoreManager.ConvertToCoins();

            // The payout is ConvertToCoins × kills. For example, 2 × 30 kills adds 60 coins, and
            // the counter goes from 100 to 160.
            KoSingletonPrefab<UdPlayerData>.Instance.AddItem("coins", coinsToAdd * humanKilled);

            KoEvents.DispatchEvent("In_Game_Economy", new object[] { "Run Cash", "coins", coinsToAdd * humanKilled, 0, KoSingletonPrefab<UdGameManager>.Instance.GameMode.ToString() });

            _buckPerKillValueText.text = KoSingletonPrefab<UdGameManager>.Instance.CoinsValue.ToString();
            
            int scoreMultiplier = scoreManager.ZombieScoreMultiplier;
            int score = scoreManager.HumanScore;

            // The starting values are set without animation so they appear before the intro delay.
            UpdateText(humanKilled, coinsCollected, false);
            UpdateScore(scoreMultiplier, score, false);

            yield return new WaitForSeconds(_introDelay);

            float t = 0;
            float duration = 0;

            float zombieKilledFloat = humanKilled;
            float coinsCollectedFloat = coinsCollected;
            float scoreMultiplierFloat = scoreMultiplier;
            float scoreFloat = score;

            // The kill counter counts down to zero as the coins it paid for are added.
            float zombieKilledTarget = 0;
            float coinsCollectedTarget = coinsCollectedFloat + (coinsToAdd * humanKilled);
            float scoreMultiplierTarget = 0;
            // The score animates from HumanScore to FinalScore, while the multiplier counts down
            // to zero.
            float scoreTarget = scoreManager.FinalScore();

            // Each frame advances t by deltaTime / _textDuration. Mathf.Lerp clamps t, so the last
            // frame lands exactly on the targets even if t passes 1.
            while (duration < _textDuration)
            {
                duration += Time.deltaTime;
                t = duration / _textDuration;

                float killedValue = Mathf.Lerp(zombieKilledFloat, zombieKilledTarget, t);
                float coinsValue = Mathf.Lerp(coinsCollectedFloat, coinsCollectedTarget, t);

                UpdateText(Mathf.FloorToInt(killedValue), Mathf.FloorToInt(coinsValue), true);

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(_introDelay);

            t = 0;
            duration = 0;

            while (duration < _textDuration)
            {
                duration += Time.deltaTime;
                t = duration / _textDuration;

                float scoreMultiplayValue = Mathf.Lerp(scoreMultiplierFloat, scoreMultiplierTarget, t);
                float scoreValue = Mathf.Lerp(scoreFloat, scoreTarget, t);

                UpdateScore(Mathf.FloorToInt(scoreMultiplayValue), Mathf.FloorToInt(scoreValue), true);

                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(0.25f);
        }

        private void UpdateText(int pZombieAmount, int pCoinsAmount, bool pAnimate)
        {
            _humanAmountText.UpdateText(pZombieAmount.ToString(), pAnimate);
            _coinsAmountText.UpdateText(pCoinsAmount.ToString(), pAnimate);
        }

        private void UpdateScore(int pMultiplierAmount, int pScoreAmount, bool pAnimate)
        {
            _multiplierAmountText.UpdateText(pMultiplierAmount.ToString(), pAnimate);
            _scoreAmountText.UpdateText(pScoreAmount.ToString(), pAnimate);
        }
    }
}
