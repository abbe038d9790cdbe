/*
 * Displays whatever string the caller passes on the assigned countdown Text component.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdPauseMenuCountdown : MonoBehaviour
    {
        [SerializeField]
        private UnityEngine.UI.Text _countdownText;

        public void SetCountdownText(string text)
        {
            _countdownText.text = text;
        }
    }
}
