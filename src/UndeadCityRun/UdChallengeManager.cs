/*
 * Assigns, tracks and completes the player's missions, keeping slot-indexed progress trackers in
 * step with the mission slots saved in UdPlayerData. A coroutine waits for persistent data, builds
 * the missionId lookup and subscribes to LEVEL_START and LEVEL_END. Each level start refills empty
 * slots when needed, builds trackers and subscribes to their stats; each level end saves multi-run
 * progress and drops those subscriptions. Stat changes add to a tracker, and when its stage
 * completion first reaches 1 the mission moves to the completed list, which also feeds
 * numberFirstAidKit. Each PickRandomMissions call also sets the reward mode.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EndlessEngine;
using PrideLin;
using Quavarel;
namespace UndeadCityRun {
    /// <summary>
    /// Manages missions. Note, that "Task" logic is not implemented.
    /// </summary>
    public class UdChallengeManager : UdMissionManager {
        //##########################
        // Events
        //##########################

        public const string GENERAL_MISSION_ASSIGNED = "GENERAL_MISSION_ASSIGNED"; //parameter: int stage number; string Id; UI will check mission progress info from UD_PlayerData.missionProgress, set by manager and stored in "General missions" part of persistent data
        public const string GENERAL_MISSION_COMPLETED = "GENERAL_MISSION_COMPLETED"; //parameter: string Id, int stage number; UI will check achieved score from UD_PlayerData.takenMissionStages (array with value >0), it's own saved variable index and stage number
        public const string GENERAL_MISSION_SET_COMPLETED = "GENERAL_MISSION_SET_COMPLETED"; //event us used to indicate that all general missions in current set are completed and new set is loaded
        public const string GENERAL_MISSION_UPDATE = "GENERAL_MISSION_UPDATE"; //dispatched when existing mission have new progress
        /// <summary>
        /// Dispatched with the slot's progress tracker, its current stage and the slot index
        /// whenever a slot starts being tracked, at level start or after a refill.
        /// </summary>
        public const string TRACK_MISSION = "TRACK_MISSION"; 

        //##########################
        // Data
        //##########################

        protected Dictionary<string, EsMission> missions;
        /// <summary>
        /// Missions satisfied since tracking last stopped; StopTracking sets it back to zero.
        /// </summary>
        protected int completedMissionCount;
        /// <summary>
        /// True from the end of OnLevelStart until the next StopTracking.
        /// </summary>
        protected bool trackingMissions;
        /// <summary>
        /// When set, slots are refilled on load, at every level start and right after each
        /// completed mission, rather than only when the set runs short.
        /// </summary>
        [SerializeField]
        protected bool autoRefill = false;

        // Temp fix for Singleton Bug
        [SerializeField]
        private bool _isSingle = true;

        #region Singleton

        /// <summary>
        /// Set by Awake; with _isSingle off every new instance overwrites it, with it on only the
        /// first one registers and survives scene loads.
        /// </summary>
        private static UdChallengeManager _instance = null;

        public static UdChallengeManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Clears the static reference only when the registered instance is destroyed, so a
        /// destroyed duplicate leaves Instance in place.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }

        protected virtual void Awake()
        {

            // A non-singleton instance always takes over the static reference; a singleton one
            // does so only when none is registered, and later duplicates just log an error and
            // stay alive.
            if (_isSingle == false || _instance == null)
            {
                _instance = GetComponent<UdChallengeManager>();

                if (_isSingle == true)
                {
                    DontDestroyOnLoad(gameObject);
                }
            }
            else
            {
                Debug.LogError("Instance of type : " + typeof(UdChallengeManager).ToString() + "already exist");
            }

        }

        #endregion Singleton

        public Dictionary<string, EsMission> Missions { get { return missions; } }
        public bool TrackingMissions { get { return trackingMissions; } }

        [SerializeField]
        private float _firstAidChance = 0.2f;

        [SerializeField]
        private float _scoreChance = 0.2f;

        /// <summary>
        /// Cash value of one kit in numberFirstAidKit; a value of zero makes Convert.ToInt32 throw
        /// OverflowException on the resulting infinity or NaN.
        /// </summary>
        [SerializeField]
        private float _cashPerKit = 50.0f;

        /// <summary>
        /// Sums the first reward item of the assigned stage of every active and completed mission
        /// and divides by _cashPerKit. Convert.ToInt32 rounds to nearest with ties to even, so
        /// rewards of 60 and 65 give 125 / 50 = 2.5, which becomes 2, while a total of 175 gives
        /// 3.5, which becomes 4.
        /// </summary>
        public int numberFirstAidKit()
        {
            int numberKit = 0;
            float cash = 0;
            for (int i = 0; i < UdPlayerData.Instance.ActiveMissions.Count; i++)
            {
                if (UdPlayerData.Instance.ActiveMissions[i] != null)
                {
                    // The lookup is read through the static Instance, so the registered manager
                    // must have built it; an id missing from it throws.
                    UdMissionProgress mProgress = new UdMissionProgress {
                        mission = Instance.Missions[UdPlayerData.Instance.ActiveMissions[i].missionId]
                    };
                    int stageID = UdPlayerData.Instance.ActiveMissions[i].stage;
                    EsReward reward = UdRewardManager.Instance.GetRewards(mProgress.mission.stages[stageID].rewardId, true);
                    // Only the first item of each reward counts, and its value is added as cash.
                    cash += reward.items[0].value;
                }
            }

            for (int i = 0; i < UdPlayerData.Instance.CompletedMissions.Count; i++)
            {
                if (UdPlayerData.Instance.CompletedMissions[i] != null)
                {
                    UdMissionProgress mProgress = new UdMissionProgress {
                        mission = Instance.Missions[UdPlayerData.Instance.CompletedMissions[i].missionId]
                    };
                    int stageID = UdPlayerData.Instance.CompletedMissions[i].stage;
                    EsReward reward = UdRewardManager.Instance.GetRewards(mProgress.mission.stages[stageID].rewardId, true);
                    cash += reward.items[0].value;
                }
            }
            numberKit = System.Convert.ToInt32(cash / _cashPerKit);
            return numberKit;
        }

        /// <summary>
        /// Choose missions randomly, generate ids, pass it to persistent data manager
        /// </summary>
        protected void PickRandomMissions()
        {
            // Expects UdPlayerData.ActiveMissions to hold at least missionsPerLevel slots, since
            // every index below that is read and written directly; only slots holding null are
            // filled, and occupied slots are left as they are.
            int missionsPerLevel = System.Convert.ToInt32(EsStaticData.Instance.StaticData["missionsPerLevel"]);

            // Fill open spots so that we've got a full mission set
            for (int i = 0; i < missionsPerLevel; i++)
            {
                if (UdPlayerData.Instance.ActiveMissions[i] == null)
                {
                    // Queued initial missions are used before any random pick; the first non-empty
                    // id is taken and removed, leaving any blank entries ahead of it in the list.
                    if (UdPlayerData.Instance.InitialMissions.Count > 0)
                    {
                        // Use an initial mission
                        string i_missionId = string.Empty;
                        for (int j = 0; j < UdPlayerData.Instance.InitialMissions.Count; j++)
                        {
                            if (string.IsNullOrEmpty(UdPlayerData.Instance.InitialMissions[j]) == false)
                            {
                                i_missionId = UdPlayerData.Instance.InitialMissions[j];
                                UdPlayerData.Instance.InitialMissions.RemoveAt(j);
                                break;
                            }
                        }

                        if (string.IsNullOrEmpty(i_missionId) == false)
                        {
                            UdPlayerData.UdActiveMission mission_i = new UdPlayerData.UdActiveMission();
                            mission_i.missionId = i_missionId;
                            mission_i.stage = UdPlayerData.Instance.nextStage(i_missionId, false);
                            mission_i.progress = 0f;

                            UdPlayerData.Instance.ActiveMissions[i] = mission_i;
                        }
                        else
                        {
                            Debug.LogError("Blank mission found in initial mission list.  Check static data");
                        }
                    }
                    else
                    {
                        // No initial missions, pick a random one
                        bool foundDupe = true;
                        // Draws random database indices until one gives a missionId no other slot
                        // holds, so a random pick never duplicates another slot's mission; slot i
                        // itself is skipped in the comparison.
                        while (foundDupe)
                        {
                            int missionToUse = UnityEngine.Random.Range(0, EsStaticData.Instance.MissionDB.Count);

                            foundDupe = false;

                            for (int j = 0; j < missionsPerLevel; j++)
                            {
                                if (UdPlayerData.Instance.ActiveMissions[j] != null && i != j) // Don't compare with itself
                                {
                                    // Got a dupe
                                    if (UdPlayerData.Instance.ActiveMissions[j].missionId == EsStaticData.Instance.MissionDB.Mission(missionToUse).missionId)
                                    {
                                        foundDupe = true;
                                        break;
                                    }
                                }
                            }

                            if (foundDupe == false)
                            {
                                UdPlayerData.UdActiveMission mission_i = new UdPlayerData.UdActiveMission();
                                mission_i.missionId = EsStaticData.Instance.MissionDB.Mission(missionToUse).missionId;
                                // Caps the stage at the last valid index, so a fully finished
                                // mission still yields an index that stages[] can serve.
                                mission_i.stage = Mathf.Min(UdPlayerData.Instance.nextStage(mission_i.missionId, false), EsStaticData.Instance.MissionDB.Mission(missionToUse).stages.Count() - 1);
                                mission_i.progress = 0f;

                                UdPlayerData.Instance.ActiveMissions[i] = mission_i;
                            }
                        }
                    }
                }
            }

            //=============================
            //REWARD GENERATION
            //=============================
            int tokenCount = System.Convert.ToInt32(UdPlayerData.Instance.getStatVal ("ChallengesCompleted")) / missionsPerLevel + 1;
            int firstTokenFreq = System.Convert.ToInt32(EsStaticData.Instance.StaticData["firstRamboToken"]);
            // Queued initial rewards take priority over the random roll: the first non-empty entry
            // is consumed and mapped to a mode, and any string that matches no case falls to Cash.
            if (UdPlayerData.Instance.InitialRewards.Count > 0)
            {

                string interimReward = string.Empty;

                for (int j = 0; j < UdPlayerData.Instance.InitialRewards.Count; j++)
                {
                    if (string.IsNullOrEmpty(UdPlayerData.Instance.InitialRewards[j]) == false)
                    {
                        interimReward = UdPlayerData.Instance.InitialRewards[j];
                        UdPlayerData.Instance.InitialRewards.RemoveAt(j);
                        break;
                    }
                }

                // Only the token cases set CurrentTokenCharacter; the other cases leave it as it
                // was.
                switch (interimReward)
                {
                    case "hipster token":
                        UdPlayerData.Instance.RewardMode = E_RewardMode.CharacterToken;
                        UdPlayerData.Instance.CurrentTokenCharacter = "Hipster";
                        break;
                    case "hockey token":
                        UdPlayerData.Instance.RewardMode = E_RewardMode.CharacterToken;
                        UdPlayerData.Instance.CurrentTokenCharacter = "HockeyGirl";
                        break;
                    case "john token":
                        UdPlayerData.Instance.RewardMode = E_RewardMode.CharacterToken;
                        UdPlayerData.Instance.CurrentTokenCharacter = "John";
                        break;
                    case "scoreMultiplier":
                        UdPlayerData.Instance.RewardMode = E_RewardMode.ScorePercentage;
                        break;
                    case "first aid kit":
                        UdPlayerData.Instance.RewardMode = E_RewardMode.FirstAidKit;
                        break;
                    default:
                        UdPlayerData.Instance.RewardMode = E_RewardMode.Cash;
                        break;
                }
            }
            else {
                // The roll is checked against cumulative thresholds: with the defaults of 0.2 and
                // 0.2, a roll of 0.15 gives FirstAidKit, 0.3 gives ScorePercentage, and 0.7 falls
                // through to a token roll. Random.Range with floats can return both ends, and a
                // roll of exactly 0.2 still counts as FirstAidKit.
                float chance = UnityEngine.Random.Range(0.0f, 1.0f);
                if (chance <= _firstAidChance)
                {
                    UdPlayerData.Instance.RewardMode = E_RewardMode.FirstAidKit;
                }
                else if (chance <= _firstAidChance + _scoreChance)
                {
                    UdPlayerData.Instance.RewardMode = E_RewardMode.ScorePercentage;
                }
                else
                {
                    bool hadTokenAvailable = false;
                    UdCharacterTokenSettings tokenCharacter = null;
                    // A token character is used only when UdTokenManager reports one was
                    // available; otherwise the mode becomes Cash and the token character is
                    // cleared.
                    hadTokenAvailable = UdTokenManager.Get.RollToken(out tokenCharacter);

                    if (hadTokenAvailable)
                    {
                        UdPlayerData.Instance.RewardMode = E_RewardMode.CharacterToken;
                        UdPlayerData.Instance.CurrentTokenCharacter = tokenCharacter.CharacterName;
                    }
                    else
                    {
                        UdPlayerData.Instance.RewardMode = E_RewardMode.Cash;
                        UdPlayerData.Instance.CurrentTokenCharacter = string.Empty;
                    }
                }
            }
        }

        /// <summary>
        /// Builds fresh trackers, one per slot up to missionsPerLevel, adding null for empty slots
        /// so list indices match UdPlayerData.ActiveMissions. Multi-run missions resume from their
        /// saved progress; single-run ones keep the constructor's zero. A slot whose missionId is
        /// not in the lookup throws.
        /// </summary>
        protected override List<UdMissionProgress> GetActiveMissions()
        {
            List<UdMissionProgress> progList = new List<UdMissionProgress>();

            int missionsPerLevel = System.Convert.ToInt32(EsStaticData.Instance.StaticData["missionsPerLevel"]);
            for (int i = 0; i < missionsPerLevel; i++)
            {
                if (UdPlayerData.Instance.ActiveMissions[i] != null)
                {
                    UdMissionProgress prog_i = new UdMissionProgress();
                    prog_i.mission = missions[UdPlayerData.Instance.ActiveMissions[i].missionId];

                    if (prog_i.mission.isSingleRun == false)
                    {
                        prog_i.currentValue = UdPlayerData.Instance.ActiveMissions[i].progress;
                    }

                    progList.Add(prog_i);
                }
                else
                {
                    progList.Add(null);
                }
            }

            return progList;
        }

        #region UnityCallbacks//=====================================================
        protected override void Start()
        {
            base.Start();
            // Mission setup runs in a coroutine because it needs UdPlayerData to have finished
            // loading.
            StartCoroutine(WaitForPersistentDataLoaded());
        }

        private IEnumerator WaitForPersistentDataLoaded()
        {
            // Checks once per frame, at end of frame, until persistent data is initialized;
            // everything below runs only after that.
            while (UdPlayerData.Instance.Initialized == false)
            {
                yield return new WaitForEndOfFrame();
            }

            missions = new Dictionary<string, EsMission>();
            for (int i = 0; i < EsStaticData.Instance.MissionDB.Count; i++)
                missions.Add(EsStaticData.Instance.MissionDB.Mission(i).missionId, EsStaticData.Instance.MissionDB.Mission(i));

            if (autoRefill)
            {
                PickRandomMissions();
            }

            //if game just started - we need to fill active mission array and load first level
            activeMissions = new List<UdMissionProgress>();

            // Level events are subscribed only after the lookup and the empty tracker list exist,
            // so OnLevelStart and StopTracking find both set.
            KoEvents.RegisterEventListener("LEVEL_START", this, OnLevelStart);
            KoEvents.RegisterEventListener("LEVEL_END", this, OnLevelEnd);
        }

        #endregion CallbacksUnity//=====================================================

        #region MissionTracking//=====================================================

        protected void OnLevelStart(EventParamsInfo epi)
        {
            // Clears whatever a previous level left tracked, saving its multi-run progress first,
            // before new trackers are built.
            StopTracking();

            int availableMissionCount = 0;
            for (int i = 0; i < UdPlayerData.Instance.ActiveMissions.Count; ++i)
            {
                if (UdPlayerData.Instance.ActiveMissions[i] != null)
                {
                    ++availableMissionCount;
                }
            }

            int missionsPerLevel = System.Convert.ToInt32(EsStaticData.Instance.StaticData["missionsPerLevel"]);
            // Completed missions count toward the set, so a refill happens only when slots are
            // short overall: with 3 missions per level, 1 active and 1 completed make 2, so
            // PickRandomMissions runs and fills every empty slot; 2 active and 1 completed make 3,
            // and nothing is picked unless autoRefill is set.
            int totalMissionCount = availableMissionCount + UdPlayerData.Instance.CompletedMissions.Count;

            if (autoRefill || totalMissionCount < missionsPerLevel)
            {
                PickRandomMissions();
            }

            activeMissions = GetActiveMissions();

            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (activeMissions[i] != null)
                {
                    //zero the missions that are singlerun
                    if (activeMissions[i].mission.isSingleRun)
                    {
                        // Single-run missions start every level from zero.
                        activeMissions[i].currentValue = 0;
                    }

                    // The stage is read from the player's slot with the same index, which lines up
                    // because GetActiveMissions builds one entry per slot in order.
                    KoEvents.DispatchEvent(TRACK_MISSION, activeMissions[i], UdPlayerData.Instance.ActiveMissions[i].stage, i);
                    // Missions sharing a stat and parameter share one subscription, since
                    // AddStatListener ignores a key already tracked.
                    AddStatListener(activeMissions[i].mission.stat, activeMissions[i].mission.statParam);
                }
            }

            trackingMissions = true;
        }


        protected void OnLevelEnd(EventParamsInfo epi)
        {
            StopTracking();
        }

        protected void StopTracking()
        {
            trackingMissions = false;
            completedMissionCount = 0;
            // Multi-run progress is copied back to the player's slot before the tracker is
            // dropped, so it carries into the next level; single-run progress is discarded.
            // Cleared slots stay in the list as null, keeping its length.
            for (int i = activeMissions.Count - 1; i >= 0; i--)
            {
                if (activeMissions[i] != null)
                {
                    if (activeMissions[i].mission.isSingleRun == false)
                    {
                        UdPlayerData.Instance.ActiveMissions[i].progress = activeMissions[i].currentValue;
                    }
                    ClearActiveMission(i);
                }
            }
        }

        protected void ClearActiveMission(int index)
        {
            // The stat pair is read before the slot is nulled, and the slot is nulled before
            // RemoveStatListener runs, so its scan for other missions on the same stat does not
            // find this one and the subscription goes away when no other slot needs it.
            string removeStat = activeMissions[index].mission.stat;
            string removeStatParam = activeMissions[index].mission.statParam;
            activeMissions[index] = null;
            RemoveStatListener(removeStat, removeStatParam);
        }

        #endregion Missons tracking //=====================================================

        #region Mission Progess//=====================================================

        protected override void UpdateMissionProgressForStat(string statId, string statParameter, float statValue)
        {
            // Stat changes count toward missions only while the tutorial flag equals 1; otherwise
            // they are ignored without logging.
            if (UdPlayerData.Instance.HasDoneTutorial == 1)
            {
                if (activeMissions != null)
                {
                    for (int i = 0; i < activeMissions.Count; i++)
                    {
                        //update value and check if mission satisfied
                        if (activeMissions[i] != null && activeMissions[i].mission.stat == statId && activeMissions[i].mission.statParam == statParameter)
                        {
                            int stageNum = UdPlayerData.Instance.ActiveMissions[i].stage;
                            // Completion is measured for the stage stored in the player's slot,
                            // before and after adding the value, and the mission is satisfied only
                            // on the update that crosses 1. With a target of 10 and a value of 8,
                            // completion is 0.8; adding 3 gives 11, clamped to 1, so
                            // SatisfyMission runs once, and later additions find completion
                            // already at 1. A stage whose target is 0 reports 0 and never crosses
                            // here.
                            float missionProgressBefore = activeMissions[i].completion(stageNum);

                            // The stat value is treated as an increment, not a total.
                            activeMissions[i].currentValue += statValue;

                            // The update event goes out before the completion check, so listeners
                            // see the new value even for the change that completes the mission.
                            KoEvents.DispatchEvent(GENERAL_MISSION_UPDATE, activeMissions[i], UdPlayerData.Instance.ActiveMissions[i].stage, i);

                            float missionProgressAfter = activeMissions[i].completion(stageNum);
                            if (missionProgressAfter >= 1 && missionProgressBefore < 1)
                            {
                                // SatisfyMission may put a new tracker at zero into slot i; the
                                // loop then moves on, so the new mission does not receive this
                                // same change.
                                SatisfyMission(i);
                            }

                        }
                    }
                }
                else
                {
                    Debug.LogError("[GeneralMissionManager] UpdateMissionProgressForStat: The active mission set is null");
                }
            }
        }

        protected void SatisfyMission(int missionIndex)
        {
            // The id and stage are read before the slot is nulled; the same record object then
            // moves to CompletedMissions, where numberFirstAidKit and the level-start count read
            // it.
            string missionId = UdPlayerData.Instance.ActiveMissions[missionIndex].missionId;
            int missionStage = UdPlayerData.Instance.ActiveMissions[missionIndex].stage;
            completedMissionCount++;
            UdPlayerData.Instance.misionCompleted(missionId, missionStage);
            UdPlayerData.Instance.CompletedMissions.Add(UdPlayerData.Instance.ActiveMissions[missionIndex]);
            UdPlayerData.Instance.ActiveMissions[missionIndex] = null;
            ClearActiveMission(missionIndex);

            // Dispatched with the id first and then the stage.
            KoEvents.DispatchEvent(GENERAL_MISSION_COMPLETED, missionId, missionStage);

            //fill empty missions
            if (autoRefill)
            {
                // PickRandomMissions fills every empty player slot and rolls a new reward mode,
                // but only this slot gets a new tracker and subscription here; the new tracker
                // starts at zero.
                PickRandomMissions();
                UdMissionProgress mProgress = new UdMissionProgress();
                mProgress.mission = missions[UdPlayerData.Instance.ActiveMissions[missionIndex].missionId];
                activeMissions[missionIndex] = mProgress;
                KoEvents.DispatchEvent(TRACK_MISSION, activeMissions[missionIndex], UdPlayerData.Instance.ActiveMissions[missionIndex].stage, missionIndex);
                AddStatListener(activeMissions[missionIndex].mission.stat, activeMissions[missionIndex].mission.statParam);
            }
        }

        #endregion Mission Progess//=====================================================
        /// <summary>
        /// Fills empty player slots and starts tracking the new missions, returning the slot
        /// indices that changed. Slots are recorded as empty before the pick so that only those
        /// newly filled and still untracked get a tracker; with slots 0 and 2 empty the result is
        /// [0, 2]. Only the first activeMissions.Count slots are checked.
        /// </summary>
        public List<int> RefillMissions()
        {
            List<int> changedSet = new List<int>();
            List<int> emptySlots = new List<int>();
            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (UdPlayerData.Instance.ActiveMissions[i] == null)
                {
                    emptySlots.Add(i);
                }
            }
            PickRandomMissions();
            for (int i = 0; i < activeMissions.Count; i++)
            {
                if (activeMissions[i] == null && emptySlots.Contains(i))
                {
                    UdMissionProgress progress = new UdMissionProgress();
                    progress.mission = missions[UdPlayerData.Instance.ActiveMissions[i].missionId];
                    activeMissions[i] = progress;
                    changedSet.Add(i);
                    KoEvents.DispatchEvent(TRACK_MISSION, activeMissions[i], UdPlayerData.Instance.ActiveMissions[i].stage, i);
                    AddStatListener(activeMissions[i].mission.stat, activeMissions[i].mission.statParam);
                }
            }
            return changedSet;
        }
    }
}
