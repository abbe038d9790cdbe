/*
 * Base for mission managers: it holds the slot-indexed progress trackers and the set of stat keys
 * it listens to, and routes stat events to the subclass. AddStatListener subscribes to
 * STAT_CHANGED_ plus the stat and parameter once per key, OnStatChanged unpacks each event and
 * hands it to UpdateMissionProgressForStat, and RemoveStatListener unsubscribes only when no
 * tracked mission still uses that pair. Start creates the key list, so it must run before any
 * listener is added, and destruction removes every subscription this object holds.
 */
using System.Collections.Generic;
using UnityEngine;
using Quavarel;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
    public abstract class UdMissionManager : MonoBehaviour, KoEventListener
    {
        #region Data//====================================
        /// <summary>
        /// Set when a save is requested during gameplay, marking that a save was put off.
        /// </summary>
        public bool IsSaveNeeded;
        protected List<UdMissionProgress> activeMissions;
        /// <summary>
        /// Keys are the stat and parameter joined with no separator, matching the event name
        /// suffix.
        /// </summary>
        protected List<string> trackedStats;
        #endregion
        public List<UdMissionProgress> ActiveMissions { get { return activeMissions; } }

        protected abstract List<UdMissionProgress> GetActiveMissions();

        protected UdMissionManager()
            : base()
        {
        }

        #region Unity Callbacks//====================================
        protected virtual void Start()
        {
            trackedStats = new List<string>();
        }

        private void OnDestroy()
        {
            KoEvents.RemoveListener(this);
        }
        #endregion CallbacksUnity//=====================================================

        #region EventsHandling//====================================
        /// <summary>
        /// Event payload order is stat id, value, parameter; an event with no stat id is dropped.
        /// </summary>
        protected void OnStatChanged(EventParamsInfo epi)
        {
            string statId = epi.GetObjectAtIndex<string>(0);
            float statValue = epi.GetObjectAtIndex<float>(1);
            string statParameter = epi.GetObjectAtIndex<string>(2);
            if (statId != null)
            {
                UpdateMissionProgressForStat(statId, statParameter, statValue);
            }
        }
        protected abstract void UpdateMissionProgressForStat(string statId, string statParameter, float statValue);

        #endregion EventsHandling//====================================

        /// <summary>
        /// Proceeds with mission reward according to current rewards logic
        /// </summary>
        /// <param name="rewardId"></param>
        public static bool GiveReward(string rewardId)
        {
            Debug.LogError("GIVING REWARD!");

            return true;
        }

        /// <summary>
        /// Saves state if not in soft protected mode
        /// </summary>
        protected void SaveIfNotInGameplay()
        {
            // During gameplay the save is only flagged in IsSaveNeeded; otherwise it is saved at
            // once through UdSerializationManager.
            if (KoSingletonPrefab<UdGameManager>.Instance.InGameplay == true)
            {
                IsSaveNeeded = true;
            }
            else
            {
                UdSerializationManager.Get.Save(0);
            }
        }

        //#############################
        // Single Run Missions
        //#############################

        public void ResetSingleRunMissions()
        {
            // Builds fresh progress objects, so zeroing them does not touch the tracked missions;
            // the list may also hold nulls, which this loop skips.
            List<UdMissionProgress> lActiveMissions = GetActiveMissions();

            for (int i = 0; i < lActiveMissions.Count; i++)
            {
                if (lActiveMissions[i] != null && lActiveMissions[i].mission.isSingleRun)
                {
                    lActiveMissions[i].currentValue = 0;
                }
            }
        }

        //#############################
        // Stat Listening
        //#############################

        protected void AddStatListener(string stat, string statParam)
        {
            // A key already in trackedStats is not subscribed again, so several missions on the
            // same stat share one listener, and each event reaches all of them through the
            // subclass loop.
            string key = stat + statParam;
            if (trackedStats.Contains(key) == false)
            {
                trackedStats.Add(key);
                KoEvents.RegisterEventListener("STAT_CHANGED_" + key, this, OnStatChanged);
            }
        }

        protected void RemoveStatListener(string stat, string statParam)
        {
            bool hasFoundSimilarMission = false;

            // Without activeMissions nothing is unsubscribed and an error is logged; callers null
            // the departing slot first so it does not count as a similar mission.
            if (activeMissions != null)
            {
                for (int i = 0; i < activeMissions.Count; i++)
                {
                    if (activeMissions[i] != null)
                    {
                        if (activeMissions[i].mission.stat == stat
                            && activeMissions[i].mission.statParam == statParam)
                        {
                            hasFoundSimilarMission = true;
                            break;
                        }
                    }
                }

                if (hasFoundSimilarMission == false)
                {
                    string key = stat + statParam;
                    trackedStats.Remove(key);
                    KoEvents.RemoveListener("STAT_CHANGED_" + key, this);
                }
            }
            else
            {
                Debug.LogError("[MissionManager] activeMissions not set");
            }
        }
    }
}
