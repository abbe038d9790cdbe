/*
 * A row of per-mission indicators plus a check mark, showing how many missions the player has
 * completed. It redraws when a mission completes or a reward is claimed, once player data finishes
 * loading, and again on each later enable. The listener registered in Start is removed in
 * OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PrideLin;

namespace UndeadCityRun
{
    /// <summary>
    /// Displays mission progression.
    /// </summary>
    public class UdMissionsCompletedReadout : MonoBehaviour, KoEventListener
    {
        [SerializeField]
        GameObject[] valueImage;
        [SerializeField]
        GameObject checkMark;
        [SerializeField]
        Text[] numbers;

        private bool initialized;

        private void Start()
        {
            KoEvents.RegisterEventListener("GENERAL_MISSION_COMPLETED", this, UpdateReadoutListener);
            KoEvents.RegisterEventListener("REWARD_CLAIMED", this, UpdateReadoutListener);

            StartCoroutine(WaitForPersistentDataLoaded());
        }

        IEnumerator WaitForPersistentDataLoaded()
        {
            // initialized is set before the wait, so re-enabling the object while data is still
            // loading already calls UpdateReadout.
            initialized = true;
            while (!KoSingletonPrefab<UdPlayerData>.Instance.Initialized)
            {
                // Polls once per frame until UdPlayerData reports Initialized.
                yield return new WaitForEndOfFrame();
            }
            UpdateReadout();
        }

        private void OnEnable()
        {
            // Skips the first enable, which Unity runs before Start; the coroutine handles that
            // first draw.
            if (initialized)
                UpdateReadout();
        }

        protected void OnDestroy()
        {
            KoEvents.RemoveListener(this);
        }

        private void UpdateReadoutListener(EventParamsInfo epi)
        {
            UpdateReadout();
        }

        private void UpdateReadout()
        {
             if(valueImage != null && KoSingletonPrefab<UdPlayerData>.Instance != null)
             {
                 for(int i = 0; i < valueImage.Length; ++i)
                 {
                     valueImage[i].SetActive(false);
                 }

                 if (KoSingletonPrefab<UdGameManager>.Instance.GameMode != E_GameMode.Zombie)
                 {
                     int completed = KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count;
                     int active = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions.Count;
                 }
                 // With zero completed missions this loop does not run, so all slots stay hidden
                 // and the check mark keeps its current state.
                 for (int i = 0; i < KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count; ++i )
                 {
                    // When completed missions reach or exceed the slot count (for example, 3 of 3
                    // slots), every slot is hidden and the check mark replaces them. Below that
                    // (for example, 2 of 3), slots 0 and 1 are shown according to
                    // isMissionCompleted and labelled "1" and "2".
                    if (KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions.Count >= valueImage.Length)
                    {
                        if (i < valueImage.Length)
                            valueImage[i].SetActive(false);
                        checkMark.SetActive(true);
                    }

                    else
                    {
                        checkMark.SetActive(false);
                        valueImage[i].SetActive(KoSingletonPrefab<UdPlayerData>.Instance.isMissionCompleted(KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].missionId, KoSingletonPrefab<UdPlayerData>.Instance.CompletedMissions[i].stage));
                        numbers[i].text = (1+i).ToString();
                    }
                 }
             }
        }
    }
}
