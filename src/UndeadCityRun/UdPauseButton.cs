/*
 * Wires the attached Button to the HUD manager's pause toggle in Awake. When parent is set, it is
 * also passed to the manager's UngregisterObject after each toggle.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    /// <summary>
    /// Contains data for the hud's pause button.
    /// </summary>
    public class UdPauseButton : MonoBehaviour
    {
        #region Properties
        public GameObject parent;
        #endregion

        #region Awake/Start/Update

        private void Awake()
        {
            GetComponent<UnityEngine.UI.Button>().onClick.AddListener(TogglePause);
        }

        public void TogglePause()
        {
            KoSingletonComponent<UdHudManager>.Instance.TogglePause();

            if (this.parent != null)
            {
                KoSingletonComponent<UdHudManager>.Instance.UngregisterObject(parent);
            }
        }
        #endregion
    }
}
