/*
 * One mission row in a mission list. initializeTab fills in the progress bar, the localized
 * description, the "current/target" text, the row number, and a check or cross for the given
 * mission stage. CompleteMission later pays out and removes the row once that stage is done. The
 * owning panel creates one tab per mission, calls initializeTab right after instantiating it, and
 * calls CompleteMission while claiming. CompleteMission reads missionProgress, which stays unset
 * if initializeTab skipped its work because player data was not yet initialized.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PrideLin;
using EndlessEngine;
using VacuumShaders.CurvedWorld;

namespace UndeadCityRun
{
    /// <summary>
    /// Controls the functionality of a mission reward to be claimed at the end of a run.
    /// </summary>
    public class UdMissionTab : MonoBehaviour
    {
        private const string PROGRESS_TEXT_FORMAT = "{0}/{1}";
        #region Properties
        [SerializeField]
        private Image progress;             // how much WORK has been completed
        [SerializeField]
        private Text progressText;          // what is the PROGRESS text
        [SerializeField]
        private KoLocalizedString descriptionText;
        [SerializeField]
        private Image checkImage;
        [SerializeField]
        private Image crossImage;
        [SerializeField]
        private Text missionNumber;

        /// <summary>
        /// These are set by initializeTab; stage indexes missionProgress.mission.stages.
        /// </summary>
        private UdMissionProgress missionProgress;
        int stage;
        bool claimable;
        #endregion

        #region Awake/Start/Update
        public void initializeTab(UdMissionProgress newMission, int newStage, bool missionClaimable = true, int missionNum = 1)
        {
            if (KoSingletonPrefab<UdPlayerData>.Instance != null && KoSingletonPrefab<UdPlayerData>.Instance.Initialized)
            {
                missionProgress = newMission;
                stage = newStage;
                claimable = missionClaimable;

                // find the reward
                EsReward reward = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(missionProgress.mission.stages[stage].rewardId);
                // A missing reward stops initialization here, after missionProgress and stage have
                // been stored but before any UI is filled.
                if (reward == null)
                {
                    Debug.LogError("No rewards found for RewardID: " + missionProgress.mission.stages[stage].rewardId);
                    return;
                }

                float amount = missionProgress.AdjustedTargetValue(stage);
                float prog = missionProgress.currentValue;

                if (progress != null)
                {
                    // This is the fraction of the stage target reached; for example, 30 of 120
                    // gives a bar that is 0.25 full.
                    progress.fillAmount = prog / amount;
                }

                // When the challenge-adjusted target is nonzero, it is the number placed in the
                // description's amount placeholder; otherwise the plain adjusted target is used.
                if (missionProgress.AdjustedTargetValueForChallengesWithProgress(stage) != 0)
                {
                    Dictionary<String, String> replacements = new Dictionary<String, string> { { "amount", KoSingletonPrefab<KoLocalizationManager>.Instance.Format(missionProgress.AdjustedTargetValueForChallengesWithProgress(stage)) } };
                    descriptionText.SetText(missionProgress.mission.descriptionId, replacements);
                }
                else
                {
                    Dictionary<String, String> replacements = new Dictionary<String, string> { { "amount", KoSingletonPrefab<KoLocalizationManager>.Instance.Format(missionProgress.AdjustedTargetValue(stage)) } };
                    descriptionText.SetText(missionProgress.mission.descriptionId, replacements);
                }

                missionNumber.text = missionNum.ToString();

                switch (reward.iconId)
                {
                    case "ui_icon_coin":
                        break;
                    case "ui_icon_medkit":
                        break;
                }

                // Shows text such as "30/120", with both numbers formatted by the localization
                // manager.
                progressText.text = string.Format(PROGRESS_TEXT_FORMAT,
                    KoSingletonPrefab<KoLocalizationManager>.Instance.Format(prog),
                    KoSingletonPrefab<KoLocalizationManager>.Instance.Format(amount));

                // Completion below 1 shows the cross; 1 or more shows the check.
                if (missionProgress.completion(stage) < 1.0f)
                    rewardReady(false);
                else
                    rewardReady(true);
            }
        }

        private void rewardReady(bool ready)
        {
            if (checkImage != null)
                checkImage.gameObject.SetActive(ready);
            if (crossImage != null)
                crossImage.gameObject.SetActive(!ready);
        }

        private void ClaimReward()
        {
            // Switches to the cross before claiming; a successful claim then destroys the whole
            // tab.
            rewardReady(false);
            CompleteMission();
        }
        #endregion

        /// <summary>
        /// Only a stage whose completion is at least 1 is paid out. Otherwise nothing changes and
        /// false is returned, which completeNextMission in the panel uses to move on to the next
        /// tab.
        /// </summary>
        public bool CompleteMission()
        {
            bool success = false;
            if (missionProgress.completion(stage) >= 1.0f)
            {
                // only want to award main currency coins if we are using ZA coins
                if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.Cash)
                {
                    // The transaction key joins mission id and stage; for example, mission "m1" at
                    // stage 2 gives "m1-2".
                    KoSingletonComponent<UdRewardManager>.Instance.Award(missionProgress.mission.stages[stage].rewardId, "Mission Reward", missionProgress.mission.missionId + "-" + stage);
                }

                KoSingletonPrefab<UdPlayerData>.Instance.missionRewardCollected(missionProgress.mission.missionId, stage);

                // finished this mission
                for (int i = 0; i < KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count; i++)
                {
                    // Only the first completed-mission entry with the same id and stage is
                    // removed, because the break stops the loop after it.
                    if (KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].missionId == missionProgress.mission.missionId && KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].stage == stage)
                    {
                        KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.RemoveAt(i);
                        break;
                    }
                }
                // REWARD_CLAIMED is one of the events the completed-missions readout listens to,
                // so it redraws.
                KoEvents.DispatchEvent("REWARD_CLAIMED", new object[] { missionProgress.mission.stages[stage].rewardId });
                // Unity destroys the object at the end of the frame; owners holding it in a list
                // keep the reference until they clear it.
                Destroy(this.gameObject);
                success = true;
            }

            return success;
        }

    }
}
