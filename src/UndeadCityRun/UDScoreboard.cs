/*
 * Shows the end-of-run scoreboard. Enabling it resets the labels, shows the current character's
 * render and starts a coroutine that grants bonus coins, then counts score, coins, zombies and
 * humans up in turn with a pause between phases. Running it through the KoCoroutine made in Awake
 * lets OnDisable stop a tally in progress. The coroutine also records a new leaderboard high score
 * and finally sends END_GAME_COMPLETE.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Quavarel;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UDScoreboard : MonoBehaviour
    {
        [SerializeField]
        Text CoinScore;
        [SerializeField]
        Text DoubleCoin;
        [SerializeField]
        Text HumansKilled;
        [SerializeField]
        Text ZombiesKilled;
        [SerializeField]
        Text CurrentScore;
        public Image characterImage;

        [SerializeField]
        KoAnimatedText _scoreAmountText;
        [SerializeField]
        KoAnimatedText _coinsAmountText;
        [SerializeField]
        KoAnimatedText _zombieAmountText;
        [SerializeField]
        KoAnimatedText _humanAmountText;

        [SerializeField]
        float _introDelay = 1.0f;

        [SerializeField]
        float _pauseDelay = 0.5f;

        [SerializeField]
        float _textDuration = 0.5f;

        /// <summary>
        /// Created in Awake, which Unity runs before the first OnEnable uses it.
        /// </summary>
        KoCoroutine _displayCortoutine;

        void Awake()
        {
            _displayCortoutine = new KoCoroutine(this);
        }

        public void OnEnable()
        {
            RefreshScore();

            // Character settings and progression settings are merged into one list and sorted, and
            // CurrentCharacter is used as an index into that sorted list.
            List<UdCharacterSettings> characterArr = new List<UdCharacterSettings>();
            foreach(KeyValuePair<string, UdCharacterSettings> settings in UdGameManager.Instance.Settings.CharacterSettings)
            {
               characterArr.Add(settings.Value);
            }
            foreach(UdCharacterProgressionSettings progSettings in UdGameManager.Instance.Settings.ProgressionSettings)
            {
                characterArr.Add(progSettings);
            }
            characterArr.Sort(new UdCharacterSettingsComparer());

            int currCar = UdPlayerData.Instance.CurrentCharacter;

            // The sprite name is "character_" plus the lowercased IdName, so an IdName of "Runner"
            // loads "character_runner".
            characterImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(
               "Art/Atlas/CharacterRenderAtlas", 
               "character_" + characterArr[currCar].IdName.ToLower());
        }

        public void RefreshScore()
        {
            // Any held coin doubler shows the x2 marker.
            bool isCashDoubled = UdPlayerData.Instance.NumItem("coin doubler") > 0;

            // Plain labels are zeroed here; the animated texts are zeroed at the start of
            // DisplayResults.
            CoinScore.text = "0";
            ZombiesKilled.text = "0";
            HumansKilled.text = "0";
            CurrentScore.text = "0";

            // Started through the KoCoroutine, so a running tally is stopped before a new one
            // starts, and the Stop in OnDisable stops it.
            _displayCortoutine.Start(DisplayResults());

            if (isCashDoubled)
            {
                DoubleCoin.text = "x2";
            }
            else
            {
                DoubleCoin.text = string.Empty;
            }
        }

        public void OnDisable()
        {
            _displayCortoutine.Stop();
        }

        IEnumerator DisplayResults()
        {
            float startVal = 0f;
            _scoreAmountText.UpdateText(startVal.ToString(), false);
            _coinsAmountText.UpdateText(startVal.ToString(), false);
            _zombieAmountText.UpdateText(startVal.ToString(), false);
            _humanAmountText.UpdateText(startVal.ToString(), false);

            // The human score is the part counted in the first phase; the rest up to FinalScore is
            // added in the last phase.
            float scoreMid = KoSingletonComponent<UdScoreManager>.Get.HumanScore;
            float scoreFinal = KoSingletonComponent<UdScoreManager>.Get.FinalScore();
            // Bonus is run cash times (active coin_multiplier bonus + zombie score multiplier /
            // 100): 200 cash with a 0.5 bonus and a multiplier of 25 gives 200 * 0.75 = 150. It is
            // added to the player's coins before any animation runs.
            float bonusCoins = KoSingletonComponent<UdScoreManager>.Get.RunCash * (KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("coin_multiplier") + KoSingletonComponent<UdScoreManager>.Instance.ZombieScoreMultiplier / 100f);
            if (bonusCoins > 0)
            {
                // Convert.ToInt32 rounds to nearest with halves to even, so 150.5 becomes 150.
                UdPlayerData.Instance.AddItem("coins", Convert.ToInt32(bonusCoins));
                KoEvents.DispatchEvent("In_Game_Economy", "Bonus Run Cash", "coins", Convert.ToInt32(bonusCoins), 0, "Run Scoreboard");
            }
            float coinsMid = KoSingletonComponent<UdScoreManager>.Get.RunCash;
            float coinsFinal = KoSingletonComponent<UdScoreManager>.Get.RunCash + bonusCoins;
            float zombiesFinal = KoSingletonComponent<UdScoreManager>.Get.ZombieThisRunKilled;
            float humanFinal = KoSingletonComponent<UdScoreManager>.Get.HumanThisRunKilled;

            // Each later phase is skipped, pause included, when its target is zero.
            yield return new WaitForSeconds(_introDelay);

            float t        = 0.0f;
            float duration = 0.0f;

            if (scoreMid != startVal)
            {
                // The number sent with NUMBER_SPIN, 0 to 3, tells listeners which phase is
                // spinning.
                KoEvents.DispatchEvent("NUMBER_SPIN", 0);
                // Lerp clamps t to 1, so the last frame, where duration passes _textDuration,
                // shows exactly the target; 0.5 s at 60 fps is about 30 frames.
                while (duration < _textDuration)
                {
                    duration += Time.deltaTime;
                    t         = duration / _textDuration;

                    float displayedVal = Mathf.Lerp(startVal, scoreMid, t);

                    _scoreAmountText.UpdateText(KoLocalizationManager.Instance.Format(Mathf.FloorToInt(displayedVal)), true);

                    yield return new WaitForEndOfFrame();
                }
            }
            // Runs after the first phase and compares the full final score, not the counted part;
            // the stored value is truncated to an int.
            if(UdPlayerData.Instance.LastLeaderboardScore < scoreFinal)
            {
                UdPlayerData.Instance.LastLeaderboardScore = (int)scoreFinal;
                UdGameManager.Instance.highscore = true;
            }

            if (coinsMid != startVal)
            {
                yield return new WaitForSeconds(_pauseDelay);
                KoEvents.DispatchEvent("NUMBER_SPIN", 1);
                t = 0f;
                duration = 0f;
                while (duration < _textDuration)
                {
                    duration += Time.deltaTime;
                    t = duration / _textDuration;

                    float displayedVal = Mathf.Lerp(startVal, coinsMid, t);

                    // Coins use ToString rather than the localization formatter.
                    _coinsAmountText.UpdateText(Mathf.FloorToInt(displayedVal).ToString(), true);

                    yield return new WaitForEndOfFrame();
                }
            }

            if (zombiesFinal != startVal)
            {
                yield return new WaitForSeconds(_pauseDelay);
                KoEvents.DispatchEvent("NUMBER_SPIN", 2);
                t = 0f;
                duration = 0f;
                while (duration < _textDuration)
                {
                    duration += Time.deltaTime;
                    t = duration / _textDuration;

                    float displayedVal = Mathf.Lerp(startVal, zombiesFinal, t);

                    _zombieAmountText.UpdateText(KoLocalizationManager.Instance.Format(Mathf.FloorToInt(displayedVal)), true);

                    yield return new WaitForEndOfFrame();
                }
            }


            // Also runs when there are bonus coins or a score remainder, so the totals still reach
            // their final values with zero humans.
            if (humanFinal != startVal || coinsMid != coinsFinal || scoreMid != scoreFinal)
            {
                yield return new WaitForSeconds(_pauseDelay);
                // The last phase moves score from the human part to the final total, humans from
                // zero and coins from run cash to run cash plus bonus, all sharing one t.
                KoEvents.DispatchEvent("NUMBER_SPIN", 3);
                t = 0f;
                duration = 0f;
                while (duration < _textDuration)
                {
                    duration += Time.deltaTime;
                    t = duration / _textDuration;

                    float scoreVal = Mathf.Lerp(scoreMid, scoreFinal, t);
                    float displayedVal = Mathf.Lerp(startVal, humanFinal, t);
                    float displayedCoinVal = Mathf.Lerp(coinsMid, coinsFinal, t);

                    _scoreAmountText.UpdateText(KoLocalizationManager.Instance.Format(Mathf.FloorToInt(scoreVal)), true);
                    _humanAmountText.UpdateText(KoLocalizationManager.Instance.Format(Mathf.FloorToInt(displayedVal)), true);
                    _coinsAmountText.UpdateText(Mathf.FloorToInt(displayedCoinVal).ToString(), true);

                    yield return new WaitForEndOfFrame();
                }
            }

            // Sent once every phase has finished or been skipped.
            KoEvents.DispatchEvent("END_GAME_COMPLETE");
            

            yield return new WaitForSeconds(0.25f);
        }

    }
}
