/*
 * Drives one row of the achievements list: it shows a mission's progress, the reward for its
 * current stage, one star per stage and a claim button. UdAchievementsPanel calls initializeTab
 * once per row. That call clones the star image for each extra stage and then calls
 * readyNextReward, which reads the current stage from UdPlayerData and fills in the row. When the
 * player claims, ClaimReward grants the reward, records the claim and calls readyNextReward again,
 * so the same row moves on to the next stage. The stage field is shared by these methods, and
 * ClaimReward relies on it still holding the stage that was shown.
 */
using UnityEngine;
using System.Collections.Generic;

using System.Linq;

using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using System;

using EndlessEngine;

using Quavarel.Managers;
using PrideLin;
using System.Diagnostics.CodeAnalysis;

namespace UndeadCityRun
{
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
    [SuppressMessage("Microsoft.Maintainability", "CA1501:AvoidExcessiveInheritance")]
    public class UdAchievementTab : MonoBehaviour
    {
        [SerializeField]
        private Image stageImage;

        [SerializeField]
        private Slider progress;
        [SerializeField]
        private GameObject progressFill;

        [SerializeField]
        private KoLocalizedString titleText;

        [SerializeField]
        private KoLocalizedString descriptionText;

        [SerializeField]
        private Text valueText;

        [SerializeField]
        private Image valueImage;
        [SerializeField]
        private GameObject valueGameObject;

        [SerializeField]
        private List<Sprite> trophySprites = new List<Sprite>();
        [SerializeField]
        private Image trophyImage;

        [SerializeField]
        private List<Sprite> trophyBGSprites = new List<Sprite>();
        [SerializeField]
        private Image trophyBGImage;

        [SerializeField]
        private Text progressText;

        [SerializeField]
        private Button claimButton;
        [SerializeField]
        private GameObject inactiveButton;

        [SerializeField]
        private KoLocalizedString claimString;

        /// <summary>
        /// Progress data supplied by the panel; must be set by initializeTab before readyNextReward
        /// or ClaimReward run.
        /// </summary>
        private UdMissionProgress achievement;

        private const string PROGRESS_TEXT_FORMAT = "{0}/{1}";

        /// <summary>
        /// Index into achievement.mission.stages for the reward now shown; set by readyNextReward
        /// and read again by ClaimReward.
        /// </summary>
        private int stage;

        [SerializeField]
        private Sprite fullStarSprite;

        [SerializeField]
        private Sprite firstAidSprite;
        [SerializeField]
        private Sprite moneySprite;
        [SerializeField]
        private Sprite scoreMultiplierSprite;

        /// <summary>
        /// One star Image per mission stage, in stage order; element 0 is the serialized stageImage
        /// and the rest are its clones.
        /// </summary>
        private List<Image> stageImages = new List<Image>();

        #region Public Methods

        /// <summary>
        /// Must be called once, right after the tab is instantiated; listPos is the row index and
        /// only its parity is used. Calling it again would append more stars to stageImages.
        /// </summary>
        public void initializeTab(UdMissionProgress newAchievement, int listPos)
        {
            achievement = newAchievement;

            stageImages.Add(stageImage);
            // The template star is reused as stage 0, so a mission with N stages ends up with N
            // stars, e.g. 3 stages gives the template plus clones 1 and 2.
            stageImage.gameObject.name = achievement.mission.missionId + " " + 0 + " Image";
            for (int i = 1; i < achievement.mission.stages.Count(); i++)
            {
                var newStageImage = Instantiate(stageImage.gameObject);
                newStageImage.name = achievement.mission.missionId + " " + i + " Image";
                // SetParent keeps the world position by default, so the local position and scale
                // are reset below to let the parent layout place the clone.
                newStageImage.transform.SetParent(stageImage.transform.parent);
                RectTransform rect = newStageImage.GetComponent<RectTransform>();
                rect.localPosition = new Vector3(0, 0, 0);
                rect.localScale = new Vector3(1, 1, 1);
                stageImages.Add(newStageImage.GetComponent<Image>());
            }

            //Set the color
            if (listPos % 2 == 0)
            {
                Image background = GetComponent<Image>();
                if (background != null)
                {
                    // Even rows lose their background image and odd rows keep it, which gives
                    // alternating row shading.
                    background.enabled = false;
                }
            }

            readyNextReward();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Does nothing unless player data exists and is initialized. If the reward lookup fails,
        /// it logs and returns early, so the texts, progress and buttons keep whatever they showed
        /// before.
        /// </summary>
        private void readyNextReward()
        {
            if ((UdPlayerData.Instance != null) && UdPlayerData.Instance.Initialized)
            {
                stage = UdPlayerData.Instance.nextReward(achievement.mission.missionId, false);

                EsReward rewards = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(achievement.mission.stages[stage].rewardId, true);
                if (rewards == null)
                {
                    Debug.LogError("No rewards found for RewardID: " + achievement.mission.stages[stage].rewardId);
                    return;
                }

                //Progress percentage
                float target = achievement.AdjustedTargetValue(stage);
                float adjCurrentValue = achievement.currentValue;
                // The fill is a plain ratio against the stage target, e.g. 30 of 120 gives 0.25.
                progress.value = adjCurrentValue / target;

                // Below 2% the fill object is hidden, e.g. 1 of 100 (0.01) shows an empty bar.
                if(progress.value < 0.02)
                    progressFill.SetActive(false);
                else
                    progressFill.SetActive(true);

                //Set mission name
                Dictionary<string, string> parameters = new Dictionary<string, string>() { { "amount", KoSingletonPrefab<KoLocalizationManager>.Instance.Format(achievement.AdjustedTargetValue(stage)) } };
                titleText.SetText(achievement.mission.titleId, parameters);

                Sprite value = KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/MainAtlas", rewards.iconId);
                valueImage.sprite = value;
                // The reward icon id picks the amount text: coin and medkit show the reward's
                // final counts, the ten-percent icon shows the translated score label, and any
                // other icon shows the single item's value, or "1" when there are zero or several
                // items.
                switch (rewards.iconId)
                {
                    case "ui_icon_coin":
                        {
                            valueText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(rewards.GetFinalCoinCount());
                            break;
                        }
                    case "ui_icon_medkit":
                        {
                            valueText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(rewards.GetFinalFirstAidKitCount());
                            break;
                        }
                    case "ui_ten_percent":
                        {
                            //Score multiplier
                            valueText.text = KoSingletonPrefab<KoLocalizationManager>.Instance.Translate("ui_score");
                            break;
                        }
                    default:
                        if (rewards.items.Count == 1)
                        {
                            valueText.text = rewards.items[0].value.ToString();
                        }
                        else
                        {
                            valueText.text = "1";
                        }
                        break;
                }

                //Check the stages that are completed
                for (int i = 0; i < achievement.mission.stages.Count(); i++)
                {
                    //If the completion is greater than the stage or the reward is claimed, set the star to filled in
                    if (i < stage || stage == achievement.mission.stages.Count() - 1 && achievement.completion(i) >= 1.0f && UdPlayerData.Instance.isMissionRewardClaimed(achievement.mission.missionId, stage) == true)
                    {
                        stageImages[i].sprite = fullStarSprite;

                        trophyImage.sprite = trophySprites[i + 1];
                        trophyBGImage.sprite = trophyBGSprites[i + 1];
                    }
                }

                //Show Progress text
                progressText.text = String.Format(PROGRESS_TEXT_FORMAT, KoSingletonPrefab<KoLocalizationManager>.Instance.Format(adjCurrentValue), KoSingletonPrefab<KoLocalizationManager>.Instance.Format(target));

                // Three outcomes: not completed shows the normal description with the button
                // disabled; completed but unclaimed shows the post-completion description and
                // enables claiming; claimed hides the reward value and relabels the button
                // "mis_claimed".
                if (UdPlayerData.Instance.isMissionCompleted(achievement.mission.missionId, stage) == false)
                {
                    //Set the description text
                    descriptionText.SetText(achievement.mission.descriptionId, parameters);

                    rewardReady(false);
                }
                else
                {
                    //Set the description text
                    descriptionText.SetText(achievement.mission.descriptionPostId, parameters);

                    if (UdPlayerData.Instance.isMissionRewardClaimed(achievement.mission.missionId, stage) == false)
                    {
                        rewardReady(true);

                        claimButton.onClick.AddListener(ClaimReward);
                    }
                    else
                    {
                        valueGameObject.SetActive(false);
                        claimString.SetText("mis_claimed", new Dictionary<string, string>());

                        rewardReady(false);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the claim button and its inactive overlay in opposite states: one is usable while
        /// the other is shown.
        /// </summary>
        private void rewardReady(bool ready)
        {
            claimButton.interactable = ready;

            inactiveButton.SetActive(!ready);
        }

        /// <summary>
        /// The listener is removed first so that a second click cannot award the same stage again.
        /// readyNextReward adds it back only if the newly computed stage is ready to claim.
        /// </summary>
        private void ClaimReward()
        {
            //Disable the button
            claimButton.onClick.RemoveListener(ClaimReward);

            //Collect reward
            KoSingletonComponent<UdRewardManager>.Instance.Award(achievement.mission.stages[stage].rewardId, "Achievement Reward", achievement.mission.missionId + "-" + stage);

            //Update Player data
            //Record which stage of the mission the player has reached
            UdPlayerData.Instance.missionRewardCollected(achievement.mission.missionId, stage);

            //Dispatch ClaimedReward Event to update UI
            KoEvents.DispatchEvent("REWARD_CLAIMED", achievement.mission.stages[stage].rewardId);

            //Ready the next tier up
            readyNextReward();
        }

        #endregion Private Methods
    }
}
