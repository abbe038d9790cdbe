/*
 * Writes the player's stored high score stat into a label once, at Start, as "HIGH SCORE" followed
 * by the value; later changes to the stat are not shown.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UndeadCityRun
{
    public class UdHudMostKills : MonoBehaviour
    {
        [SerializeField]
        private Text _mostKillsText;

        void Start()
        {
            UpdateText(PrideLin.KoSingletonPrefab<UdPlayerData>.Instance.getStatVal("HighScore").ToString());
        }

        private void UpdateText(string pValue)
        {
            _mostKillsText.text = string.Format("HIGH SCORE {0}", pValue);
        }
    }
}
