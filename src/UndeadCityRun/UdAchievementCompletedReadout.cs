/*
 * Shows an indicator image while at least one achievement has a completed but unclaimed next
 * reward. It recomputes on the claimable and reward-claimed events, on re-enable, and once the
 * player data reports initialized.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace UndeadCityRun
{
    // Indicator to player that an achievement is available to be claimed
    public class UdAchievementCompletedReadout : MonoBehaviour, KoEventListener
    {
        // Public fields =======================================
        [SerializeField]
        private Image valueImage;


        // Private fields ======================================
        private bool initialized;


        // Public methods ======================================
        //------------------------------------------------------
        void Start()
        {

            // Both events share one handler that rechecks every achievement.
            KoEvents.RegisterEventListener("ACHIEVEMENT_CLAIMABLE", this, UpdateReadoutListener);
            KoEvents.RegisterEventListener("REWARD_CLAIMED", this, UpdateReadoutListener);

            StartCoroutine(WaitForPersistentDataLoaded());
        }

        //------------------------------------------------------
        IEnumerator WaitForPersistentDataLoaded()
        {
            // initialized is set before the wait, so it means Start has run rather than that the
            // data is ready; from then on OnEnable refreshes on each re-enable.
            initialized = true;

            // Polls at the end of each frame until UdPlayerData reports Initialized, then performs
            // the first refresh.
            while (!PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.Initialized)
            {
                yield return new WaitForEndOfFrame();
            }

            UpdateReadout();
        }

        //------------------------------------------------------
        void OnEnable()
        {
            // Unity calls OnEnable before Start on first activation, when initialized is still
            // false, so only later re-enables refresh here.
            if (initialized)
            {
                UpdateReadout();
            }
        }

        //------------------------------------------------------
        protected void OnDestroy()
        {
            KoEvents.RemoveListener(this);
        }


        // Private methods ====================================
        //------------------------------------------------------
        private void UpdateReadoutListener(EventParamsInfo epi)
        {
            UpdateReadout();
        }

        //------------------------------------------------------
        private void UpdateReadout()
        {
            // Without the image or the player data instance, the readout is left as it is.
            if (valueImage != null
                && PrideLin.KoSingletonPrefab<UdPlayerData>.Instance != null)
            {
                bool claimable = false;
                for (int i = 0; i < Quavarel.Managers.KoSingletonManager<EndlessEngine.EsStaticData>.Instance.AchievementDB.Count; i++)
                {
                    UdMissionProgress missionProgress = new UdMissionProgress();
                    missionProgress.mission = Quavarel.Managers.KoSingletonManager<EndlessEngine.EsStaticData>.Instance.AchievementDB.Mission(i);
                    missionProgress.currentValue = PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.getStatVal(missionProgress.mission.stat);
                    // For each mission only the next reward index returned by nextReward with
                    // false is checked; a completed, unclaimed reward there makes the indicator
                    // visible and ends the scan.
                    int reward = PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.nextReward(missionProgress.mission.missionId, false);

                    if(PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.isMissionCompleted(missionProgress.mission.missionId, reward)
                        && !PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.isMissionRewardClaimed(missionProgress.mission.missionId, reward))
                    {
                        claimable = true;
                        break;
                    }
                }
                // Hidden when no mission qualifies, including when the achievement list is empty.
                valueImage.gameObject.SetActive(claimable);
            }
        }
    }

}
