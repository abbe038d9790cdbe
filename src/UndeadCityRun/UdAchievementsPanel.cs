/*
 * Fills the achievements panel each time it is enabled and empties it each time it is disabled.
 * OnEnable creates one UdAchievementTab per AchievementDB entry and pairs it with the player's
 * current value of that mission's stat. OnDisable destroys those tabs, so every reopening rebuilds
 * the rows from fresh stats.
 */
using UnityEngine;

using System.Collections.Generic;

using EndlessEngine;

using Quavarel.Managers;

namespace UndeadCityRun
{
    public class UdAchievementsPanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject achievmentTab;
        public const string TAB = "_Tab";

        /// <summary>
        /// Tabs created by the last OnEnable; OnDisable destroys and clears them so rows never pile
        /// up across openings.
        /// </summary>
        private List<GameObject> AchievementTabs = new List<GameObject>();

        #region Event Handlers
        private void OnAwake()
        {
            AchievementTabs = new List<GameObject>();
        }

        private void OnEnable()
        {
            // With no static data loaded, no tabs are built and the panel stays empty.
            if (KoSingletonManager<EsStaticData>.Instance != null)
            {
                for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.AchievementDB.Count; i++)
                {
                    UdMissionProgress mission = new UdMissionProgress();
                    mission.mission = KoSingletonManager<EsStaticData>.Instance.AchievementDB.Mission(i);
                    // Progress starts from the player's stored stat for this mission.
                    // UdPlayerData.Instance is used here without a null check.
                    mission.currentValue = UdPlayerData.Instance.getStatVal(mission.mission.stat);

                    GameObject newTab = Instantiate(achievmentTab) as GameObject;
                    newTab.name = mission.mission.missionId + TAB;
                    newTab.transform.SetParent(transform);
                    RectTransform rect = newTab.GetComponent<RectTransform>();
                    rect.localPosition = new Vector3(0, 0, 0);
                    rect.localScale = new Vector3(1, 1, 1);

                    UdAchievementTab achTab = newTab.GetComponent<UdAchievementTab>();
                    // The loop index doubles as the row position, which the tab uses for
                    // alternating backgrounds.
                    achTab.initializeTab(mission, i);

                    AchievementTabs.Add(newTab);
                }
            }
        }

        private void OnDisable()
        {
            for (int i = 0; i < AchievementTabs.Count; i++)
            {
                Destroy(AchievementTabs[i]);
            }
            AchievementTabs.Clear();
        }
        #endregion
    }
}
