/*
 * Menu switcher: on click it activates NewMenu and OthersToActivate, then deactivates OldMenus.
 * Start subscribes ShowSettings to the Button on this object unless autoAssignListener is off.
 */
using UnityEngine;
using System.Collections.Generic;
using PrideLin;
using UnityEngine.UI;

namespace UndeadCityRun
{
    public class UdPanelTransitionButton : MonoBehaviour
    {
        [SerializeField]
        private GameObject NewMenu;
        public List<GameObject> OthersToActivate = new List<GameObject>();
        [SerializeField]
        private List<GameObject> OldMenus = new List<GameObject>();
        public bool autoAssignListener = true;

        void Start()
        {
            if (autoAssignListener)
                GetComponent<Button>().onClick.AddListener(ShowSettings);
        }


        public void ShowSettings()
        {
            NewMenu.gameObject.SetActive(true);

            for (int i = 0; i < OthersToActivate.Count; i++)
            {
                OthersToActivate[i].gameObject.SetActive(true);
            }

            // Deactivation runs last, so an object in both lists ends up inactive.
            for (int i = 0; i < OldMenus.Count; i++)
            {
                OldMenus[i].gameObject.SetActive(false);
            }
        }
    }
}
