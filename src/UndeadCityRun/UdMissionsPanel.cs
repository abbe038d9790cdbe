/*
 * End-of-run mission panel. Each enable rebuilds one UdMissionTab per completed mission, shown as
 * full, and one per active mission. It then decides whether every active mission is done, and
 * either shows a claim button or claims automatically when autoClaim is set. ClaimMissionsCO
 * drives the payout: it drains the gauge, flies the reward popup, completes the tabs one per
 * interval, grants the mode-specific reward, refills missions, adds tabs for the new ones, and
 * only then re-enables the continue button. Tabs live in MissionTabs and missionNumber numbers
 * them; OnDisable destroys the tabs and resets both, so the next enable starts from current player
 * data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using EndlessEngine;
using PrideLin;
using UndeadCityRun;
using SimpleJSON;

namespace UndeadCityRun
{
    /// <summary>
    /// Mission Panel display for a skippable completion mission display.
    /// </summary>
    public class UdMissionsPanel : UdPanelBase
    {
        public const string TAB = "_Tab";
        #region Properties
        [SerializeField]
        private bool displayCompletedMissions = true;
        [SerializeField]
        private bool missionsClaimable = false;
        [SerializeField]
        private bool autoClaim = false;
        [SerializeField]
        private GameObject missionTab;
        [SerializeField]
        private UdMissionDisplayGuage gauge;
        [SerializeField]
        private Transform _missionPanel;
        [SerializeField]
        private float _missionDisplayTime = 1.0f;
        [SerializeField]
        private bool showClaimButton = false;
        [SerializeField]
        private Button _claimButton;
        [SerializeField]
        private Button _continueButton;
        [SerializeField]
        private CanvasGroup[] _rewards = null;
        [SerializeField]
        private UdAwardUI _popRewardUI;
        [SerializeField]
        private KoFloatingUI _popReward;
        [SerializeField]
        private RectTransform _destinationRect;

        public GameObject continueButton;

        /// <summary>
        /// Holds every tab created by AddMission, in creation order; ClaimMissionsCO and
        /// completeNextMission walk it in that order.
        /// </summary>
        List<GameObject> MissionTabs = new List<GameObject>();
        public UdCheckpointPanel cpPanel;
        /// <summary>
        /// Start and end anchored positions for the reward popup's flight, captured in Awake.
        /// </summary>
        private Vector2 _from = Vector2.zero;
        private Vector2 _to = Vector2.zero;
        /// <summary>
        /// True when at least one mission is active and the completed count is at least the active
        /// count. It is set in OnEnable and read by Show and ClaimMissions.
        /// </summary>
        private bool missionObjectiveCompleted = false;

        #endregion

        #region Awake/Start/Update
        private void OnAwake()
        {
            MissionTabs = new List<GameObject>();
        }

        private void Awake()
        {
            if (showClaimButton)
            {
            }
            else
            {
                // With the claim flow off, the claim button is hidden; claiming then comes from
                // autoClaim or an outside call to ClaimMissions.
                _claimButton.gameObject.SetActive(false);
            }
            if (_popReward != null)
            {
                // Both positions are read only when _popReward is assigned, and _destinationRect
                // must be set alongside it.
                _from = _popReward.GetComponent<RectTransform>().anchoredPosition;
                _to = _destinationRect.anchoredPosition;
            }
        }

        public override void Show()
        {
            // base.Show activates the object, which runs OnEnable first if it was inactive, so the
            // flag below has already been recomputed for the current missions.
            base.Show();
            _claimButton.gameObject.SetActive(missionObjectiveCompleted);
            continueButton.SetActive(!missionObjectiveCompleted);
        }

        /// <summary>
        /// The 1-based label of the last tab added. It is reset on enable, on disable and at the
        /// start of ClaimMissionsCO, so tabs added after a refill are numbered from 1 again.
        /// </summary>
        private int missionNumber = 0;
        private void OnEnable()
        {
            missionNumber = 0;
            int totalCompletedMissions = KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count;
            int totalActiveMissions    = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions.Count;

            if (UdChallengeManager.Instance != null && KoSingletonPrefab<UdPlayerData>.Instance != null)
            {
                // Completed missions are added first, so they take the lowest row numbers.
                if (displayCompletedMissions)
                {
                    for (int i = 0; i < totalCompletedMissions; ++i)
                    {
                        UdMissionProgress mission = new UdMissionProgress();
                        mission.mission = UdChallengeManager.Instance.Missions[KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].missionId];
                        // make sure that it is set to the max of this mission stage
                        mission.currentValue = mission.AdjustedTargetValue(KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].stage);
                        AddMission(mission, KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].stage);
                    }
                }
                for (int i = 0; i < totalActiveMissions; ++i)
                {
                    if (KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[i] != null)
                    {
                        UdMissionProgress mission = new UdMissionProgress();

                        // TryGetValue writes the definition straight into mission.mission. An
                        // unknown id logs an error and skips that row without using up a row
                        // number.
                        if (UdChallengeManager.Instance.Missions.TryGetValue(KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[i].missionId, out mission.mission))
                        {
                            // During a run, the challenge manager's live value is used, read at
                            // the same index i, so its ActiveMissions list must line up with the
                            // player data's. Outside tracking, only multi-run missions carry
                            // stored progress, and single-run ones keep the value
                            // UdMissionProgress starts with.
                            if (UdChallengeManager.Instance.TrackingMissions)
                            {
                                mission.currentValue = UdChallengeManager.Instance.ActiveMissions[i].currentValue;
                            }
                            else if(mission.mission.isSingleRun == false)
                            {
                                mission.currentValue = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[i].progress;
                            }
                            AddMission(mission, KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[i].stage);

                        }
                        else
                        {
                            Debug.LogError(string.Format("Unable to find mission with id \"{0}\"", KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[i].missionId));
                        }
                    }
                }
                if (gauge != null)
                {
                    gauge.DisplayGuage(true);
                }

                // if the total active missions is more than completed then we still have missions to complete
                missionObjectiveCompleted = ((totalActiveMissions != 0) && ((totalActiveMissions - totalCompletedMissions) <= 0));

                if (showClaimButton)
                {
                    if (_claimButton)
                    {
                        _claimButton.gameObject.SetActive(missionObjectiveCompleted);
                    }
                    if (continueButton)
                    {
                        continueButton.SetActive(!missionObjectiveCompleted);
                    }
                }
                else
                {
                    // With the claim button off, autoClaim starts the payout immediately;
                    // ClaimMissions still does nothing unless the objective is completed.
                    if (autoClaim)
                    {
                        ClaimMissions();
                    }
                }
            }
        }

        public void Continue()
        {
            // Hands off to the checkpoint panel, which must be assigned in the scene.
            cpPanel.ContinueCP();
        }

        private void AddMission(UdMissionProgress missionProgress, int stage)
        {
            GameObject newTab = GameObject.Instantiate(missionTab) as GameObject;
            // The tab is named after its mission, for example "m1_Tab". SetParent keeps world
            // position by default, so local position and scale are reset afterwards to place the
            // tab at the panel's origin at unit scale.
            newTab.name = missionProgress.mission.missionId + TAB;
            newTab.transform.SetParent(_missionPanel);
            RectTransform rectTransform = newTab.GetComponent<RectTransform>();
            rectTransform.localPosition = new Vector3(0, 0, 0);
            rectTransform.localScale = new Vector3(1, 1, 1);
            // The counter is bumped before initializeTab, so the first tab shows 1.
            missionNumber++;
            UdMissionTab scriptHolder = newTab.GetComponent<UdMissionTab>();
            scriptHolder.initializeTab(missionProgress, stage, missionsClaimable, missionNumber);
            MissionTabs.Add(newTab);
        }

        public override void Hide()
        {
            base.Hide();
        }

        private void OnDisable()
        {
            for (int i = 0; i < MissionTabs.Count; ++i)
            {
                // Tabs already destroyed by CompleteMission compare equal to null in Unity and are
                // skipped.
                if (MissionTabs[i] != null)
                {
                    GameObject.Destroy(MissionTabs[i]);
                }
            }
            MissionTabs.Clear();
            missionNumber = 0;
        }
        #endregion

        /// <summary>
        /// Call this function when you want the mission completion sequence to play through
        /// the remaining mission completion tabs.
        /// </summary>
        public void ClaimMissions()
        {
            // When not every active mission is complete, nothing happens, including the button
            // swap.
            if (missionObjectiveCompleted)
            {
                if (showClaimButton)
                {
                    _claimButton.gameObject.SetActive(false);
                    continueButton.SetActive(true);
                    // The continue button is shown but locked until ClaimMissionsCO reaches its
                    // last line.
                    continueButton.GetComponent<Button>().interactable = false;
                }
                StartCoroutine(ClaimMissionsCO());
            }
        }

        private void ShowReward(bool pShow)
        {
            float alpha = pShow ? 1f : 0f;
            for (int i = 0; i < _rewards.Length; i++)
            {
                _rewards[i].alpha = alpha;
            }
        }

        public IEnumerator ClaimMissionsCO()
        {
            float perMissionDuration = _missionDisplayTime;
            missionNumber = 0;
            int numFirstAidKit = 0;

            if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.FirstAidKit)
            {
                // The first-aid-kit count is read before any tab is completed, and it is used for
                // the grant after the loop.
                numFirstAidKit = UdChallengeManager.Instance.numberFirstAidKit();
            }

            // The gauge drains over the whole tab sequence; for example, 1 s per tab with 3 tabs
            // gives 3 s.
            gauge.DrainGauge(_missionDisplayTime * MissionTabs.Count);

            ShowReward(false);
			// The popup is filled from gauge.CurrentRewardAmount and flown from the captured start
			// position to the destination; the reward canvas groups stay hidden until after the
			// grant.
			_popRewardUI.RefreshUI (gauge.CurrentRewardAmount);
            _popReward.Show(_from, _to);

            float duration;

            foreach (GameObject missionTabGO in MissionTabs)
            {
                duration = perMissionDuration;

                // This is a frame-time countdown, so each tab waits at least perMissionDuration; a
                // 1 s interval at 60 fps takes about 60 frames.
                while (duration > 0.0f)
                {
                    duration -= Time.deltaTime;
                    yield return null;
                }

                UdMissionTab missionTab = missionTabGO.GetComponent<UdMissionTab>();
                // Tabs whose stage is not complete stay in place, because CompleteMission returns
                // false for them. The reward sound is dispatched for every tab either way.
                missionTab.CompleteMission();
                
                KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.Reward);
            }

            // Only one of these mode rewards is granted per claim, however many tabs completed.
            // Cash-mode payouts happen per tab inside CompleteMission instead.
            if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.CharacterToken)
            {
                string tokenCharacterName = KoSingletonPrefab<UdPlayerData>.Instance.CurrentTokenCharacter;
                // The item id is the current token character's name plus "_token", for example
                // "X_token".
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem(string.Format("{0}_token", tokenCharacterName), 1);
            }
            else if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.FirstAidKit)
            {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem("first aid kit", numFirstAidKit);
                KoEvents.DispatchEvent("In_Game_Economy", new object[] { "Mission Reward", "first aid kit", 0, numFirstAidKit, "Checkpoint Menu" });
            }
            else if (KoSingletonPrefab<UdPlayerData>.Instance.RewardMode == E_RewardMode.ScorePercentage)
            {
                KoSingletonComponent<UdScoreManager>.Instance.ChangeScoreMultiplier(KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.ScoreMultiplierToAdd);
            }

            // Waiting after the reward was awarded to display mission panels again
            duration = perMissionDuration;

            while (duration > 0.0f)
            {
                duration -= Time.deltaTime;
                yield return null;
            }

            ShowReward(true);

            // clean up our display... must be after we move the mission stage to a completed state
            KoEvents.DispatchEvent("GENERAL_MISSION_SET_COMPLETED");

            // RefillMissions returns indices into the active-mission lists for the slots it
            // filled. Each one gets a new tab, using the same value rules as OnEnable, with one
            // interval between tabs.
            List<int> newMissions = UdChallengeManager.Instance.RefillMissions();
            gauge.DisplayGuage(true);

            for (int i = 0; i < newMissions.Count; ++i)
            {
                UdMissionProgress mission = new UdMissionProgress();
                mission.mission = UdChallengeManager.Instance.Missions[KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[newMissions[i]].missionId];
                if (UdChallengeManager.Instance.TrackingMissions)
                {
                    mission.currentValue = UdChallengeManager.Instance.ActiveMissions[newMissions[i]].currentValue;
                }
                else if (mission.mission.isSingleRun == false)
                {
                    mission.currentValue = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[newMissions[i]].progress;
                }
                AddMission(mission, KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[newMissions[i]].stage);

                duration = perMissionDuration;

                while (duration > 0.0f)
                {
                    duration -= Time.deltaTime;
                    yield return null;
                }
            }

            // The button is re-enabled only here, after all refill tabs are shown. A claim with 3
            // tabs, 2 refills and a 1 s interval takes about 3 + 1 + 2 = 6 s.
            continueButton.GetComponent<Button>().interactable = true;
        }

        /// <summary>
        /// Completes at most one tab: the first, in list order, whose stage is done. It returns
        /// false when none are done, and tabs already destroyed read as null and are skipped.
        /// </summary>
        public bool completeNextMission()
        {
            bool completedMissionReward = false;
            // give the player its reward
            for (int i = 0; i < MissionTabs.Count; ++i)
            {
                if (MissionTabs[i] != null)
                {
                    UdMissionTab missionTab = MissionTabs[i].GetComponent<UdMissionTab>();
                    completedMissionReward = missionTab.CompleteMission();
                    if (completedMissionReward == true)
                    {
                        // do a sound for the reward
                        KoEvents.DispatchEvent("BUTTON_AUDIO", gameObject, UdAudioManager.ButtonSound.Reward);
                        break;
                    }
                }
            }

            return completedMissionReward;
        }
    }
}
