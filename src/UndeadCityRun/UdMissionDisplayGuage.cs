/*
 * Mission gauge. DisplayGuage computes a fill from the progress of completed and active missions,
 * and a reward total from the first reward item of each mission stage. It then shows the reward as
 * a token icon, a score label, or an icon with an amount, depending on the player's reward mode.
 * DrainGauge and FillGauge recompute the total without touching visuals, then animate the reward
 * number down to zero or up from zero. Draining also empties the bar and, in cash mode, dispatches
 * an event with the amount.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;

using Quavarel.Managers;

using PrideLin;

namespace UndeadCityRun
{
    public class UdMissionDisplayGuage : MonoBehaviour
    {
        [SerializeField]
        Image guageFill;

        [SerializeField]
        Image rewardIcon;
        [SerializeField]
        PrideLin.KoAnimatedText rewardText;

        [SerializeField]
        Image scoreIcon;
        [SerializeField]
        Text scoreText;

        [SerializeField]
        GameObject tokenObject;

        [SerializeField]
        Sprite moneySprite;
        [SerializeField]
        Sprite firstAidSprite;

        /// <summary>
        /// Reset and recomputed on every DisplayGuage call; both animations read it immediately
        /// afterwards.
        /// </summary>
        private float currentRewardAmount;
        public float CurrentRewardAmount
        {
            get
            {
                return currentRewardAmount;
            } 
        }

        public void DisplayGuage( bool updateVisuals = true )
        {
            float total = 0;
            currentRewardAmount = 0;

            // Completed missions set their current value to the target, so each adds exactly 1 to
            // total.
            for (int missionIndex = 0, completedMissionCount = KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count; missionIndex < completedMissionCount; missionIndex++)
            {
                UdMissionProgress missionProgress = new UdMissionProgress();
                missionProgress.mission = UdChallengeManager.Instance.Missions[KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[missionIndex].missionId];
                int stage = KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[missionIndex].stage;
                missionProgress.currentValue = missionProgress.AdjustedTargetValue(stage);
                total += (missionProgress.currentValue / missionProgress.AdjustedTargetValue(stage));

                EndlessEngine.EsReward reward = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(missionProgress.mission.stages[stage].rewardId, true);

                if (reward.items[0].type == "coins")
                {
                    // Only the first reward item counts. Coins are scaled by the base credit
                    // multiplier, so 100 coins at 1.5 add 150.
                    currentRewardAmount += reward.items[0].value * KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;
                }
                else
                {
                    currentRewardAmount += reward.items[0].value;
                }
            }

            int activeMissionCount = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions.Count;
            for (int missionIndex = 0; missionIndex < activeMissionCount; missionIndex ++)
            {
                // Null slots add nothing to total but still count in activeMissionCount, which
                // divides the fill.
                if (KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[missionIndex] != null)
                {
                    UdMissionProgress missionProgress = new UdMissionProgress();
                    missionProgress.mission = UdChallengeManager.Instance.Missions[KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[missionIndex].missionId];
                    int stage = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[missionIndex].stage;

                    // Progress comes from the challenge manager while it is tracking missions.
                    // Otherwise multi-run missions use their saved progress, and single-run
                    // missions keep the value the new progress object starts with.
                    if (UdChallengeManager.Instance.TrackingMissions == true )
                    {
                        missionProgress.currentValue = UdChallengeManager.Instance.ActiveMissions[missionIndex].currentValue;
                    }
                    else if(missionProgress.mission.isSingleRun == false)
                    {
                        missionProgress.currentValue = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[missionIndex].progress;
                    }

                    // Each active mission adds its fraction of the stage target; for example, 30
                    // of 60 adds 0.5.
                    total += (missionProgress.currentValue / (missionProgress.AdjustedTargetValue(stage)));

                    EndlessEngine.EsReward reward = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(missionProgress.mission.stages[stage].rewardId, true);

                    if (reward.items[0].type == "coins")
                    {
                        currentRewardAmount += reward.items[0].value * KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;
                    }
                    else
                    {
                        currentRewardAmount += reward.items[0].value;
                    }
                }
            }

            if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.FirstAidKit)
            {
                // In first-aid mode, the challenge manager's first-aid kit count replaces the
                // computed total.
                currentRewardAmount = UdChallengeManager.Instance.numberFirstAidKit();
            }

            if (updateVisuals == true)
            {
                // Completed missions add to the total but only active slots count in the divisor.
                // One completed plus two active at 0.5 and 0.25 gives 1.75 / 2 = 0.875.
                guageFill.fillAmount = total / activeMissionCount;
            }

            // The visibility toggles below run even when updateVisuals is false; only the fill and
            // the reward icon and amount are skipped.
            if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.CharacterToken)
            {
                string tokenID = KoSingletonPrefab<UdPlayerData>.Instance.CurrentTokenCharacter;
                rewardText.gameObject.SetActive(false);
                rewardIcon.gameObject.SetActive(false);
                scoreIcon.gameObject.SetActive(false);
                tokenObject.SetActive(true);

                Image tempTokenImage = tokenObject.GetComponent<Image>();

                UdCharacterTokenSettings tokenSettings = KoSingletonComponent<UdTokenManager>.Get.GetToken(tokenID);
                if (tempTokenImage != null && tokenSettings != null)
                {
                    tempTokenImage.sprite = tokenSettings.Icon;
                }
            }
            else if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.ScorePercentage)
            {
                rewardText.gameObject.SetActive(true);
                // Score mode shows a translated label instead of an amount, and sets it regardless
                // of updateVisuals.
                rewardText.UpdateText(KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_score"), false);
                rewardIcon.gameObject.SetActive(false);
                scoreIcon.gameObject.SetActive(true);
                tokenObject.SetActive(false);
            }
            else
            {
                rewardText.gameObject.SetActive(true);
                rewardIcon.gameObject.SetActive(true);
                scoreIcon.gameObject.SetActive(false);
                tokenObject.SetActive(false);

                if (updateVisuals == true)
                {
                    if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.FirstAidKit)
                    {
                        rewardIcon.sprite = firstAidSprite;
                        rewardText.UpdateText("x" + currentRewardAmount.ToString(), false);
                    }
                    else
                    {
                        rewardIcon.sprite = moneySprite;
                        rewardText.UpdateText("x" + currentRewardAmount.ToString(), false);
                    }
                }
            }
        }

        public void DrainGauge(float drainTime)
        {
            DisplayGuage(false);
            if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.Cash)
            {
                // Convert.ToInt32 rounds to the nearest integer with halves going to even, so
                // 150.5 is sent as 150.
                KoEvents.DispatchEvent("ANIMATE_CASH_UPDATE", drainTime, System.Convert.ToInt32(currentRewardAmount));
            }
            StartCoroutine(AnimateGauge(drainTime, currentRewardAmount, 0, true));
        }

        public void FillGauge(float fillTime)
        {
            DisplayGuage(false);
            // Filling only counts the number up; the bar keeps whatever fill DisplayGuage last
            // set.
            StartCoroutine(AnimateGauge(fillTime, 0, currentRewardAmount, false));
        }

        /// <summary>
        /// Moves the reward text from start to target over animationTime seconds, rounded down each
        /// frame. When animateProgressBar is set, it also takes the bar from full to empty. A zero
        /// or negative time skips the loop, leaving the text at start.
        /// </summary>
        IEnumerator AnimateGauge(float animationTime, float start, float target, bool animateProgressBar)
        {
            float duration = 0;
            float percentage = duration / animationTime;

            UdPulseUI imagePulser = tokenObject.GetComponent<UdPulseUI>();
            // The text is set first to the start value, rounded down; the loop moves it towards the target.
            rewardText.UpdateText( Mathf.FloorToInt(start).ToString(), false);

            // The token only pulses while draining and while the token is visible.
            if (imagePulser != null && tokenObject.activeInHierarchy && animateProgressBar)
            {
                imagePulser.StartPulse();
            }

            while (duration < animationTime)
            {
                duration += Time.deltaTime;
                percentage = duration / animationTime;

                if (rewardText.gameObject.activeInHierarchy)
                {
                    // Lerp clamps, so the last frame lands on target even when elapsed time
                    // overshoots. Going from 150 to 0, 30% shows 105.
                    float currentAmount = Mathf.Lerp(start, target, percentage);
                    rewardText.UpdateText( Mathf.FloorToInt(currentAmount).ToString(), false);
                }

                if (animateProgressBar == true)
                {
                    // The bar is driven down from full regardless of its earlier fill.
                    guageFill.fillAmount = (1f - percentage);
                }

                yield return null;
            }
        }
    }
}
