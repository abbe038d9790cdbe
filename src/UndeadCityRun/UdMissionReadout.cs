/*
 * On every enable, shows a checkmark when the completed mission count is at least the active
 * count; for example, 3 and 3, or 0 and 0, both show it.
 */
using UnityEngine;
using UnityEngine.UI;

using EndlessEngine;

namespace UndeadCityRun
{
    public class UdMissionReadout : MonoBehaviour
    {
        [SerializeField]
        private GameObject _checkmark;

        void OnEnable()
        {
            UdPlayerData playerData = PrideLin.KoSingletonPrefab<UdPlayerData>.Instance;

            int completed = playerData.CompletedMissions.Count;
            int active = playerData.ActiveMissions.Count;

            _checkmark.SetActive( ( active <= completed ) );
        }


    }
}
