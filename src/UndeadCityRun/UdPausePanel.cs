/*
 * Start-of-run intro that reuses the pause panel. StartRun hides the title and buttons, shows the
 * missions, and runs Display, which fades the panel in, holds it, fades it out, then restores the
 * pause layout and hands over to the HUD. Player input is off for the whole sequence and is turned
 * back on, together with scoring, only at the end.
 */
using UnityEngine;
using System.Collections;
using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdPausePanel : MonoBehaviour
    {
        [SerializeField]
        private GameObject _missionsPanel;
        [SerializeField]
        private GameObject _title;
        [SerializeField]
        private GameObject _buttonPanel;

        /// <summary>
        /// The CanvasGroup on this object, fetched in Awake; Display drives its alpha.
        /// </summary>
        private CanvasGroup _mainPanel;

        [SerializeField]
        private float _fadeInDuration = 1.0f;
        [SerializeField]
        private float _stayDuration = 1.0f;
        [SerializeField]
        private float _fadeOutDuration = 1.0f;

        private void Awake()
        {
            _mainPanel = GetComponent<CanvasGroup>();
        }

        public void StartRun(bool pIsTutorial)
        {
            Activate(false);

            // The object is activated before StartCoroutine, because Unity cannot start a
            // coroutine on an inactive GameObject.
            this.gameObject.SetActive(true);
            StartCoroutine(Display(pIsTutorial));
        }

        private void Activate(bool pActivate)
        {
            if (_missionsPanel != null)
            {
                _missionsPanel.SetActive(!pActivate);
            }
            if (_title != null)
            {
                _title.SetActive(pActivate);
            }
            if (_buttonPanel != null)
            {
                _buttonPanel.SetActive(pActivate);
            }
        }

        private IEnumerator Display(bool pIsTuto)
        {
            EsInputManager.Instance.Enabled = false;

            _mainPanel.alpha = 0.0f;
            #region FadeIn
            float time = _fadeInDuration;
            while (time > 0.0f)
            {
                // time counts down, so the ratio runs from 1 to 0 and alpha rises from 0 to 1;
                // with a 1 s fade and 0.25 s left, alpha is 0.75.
                _mainPanel.alpha = Mathf.Lerp(1, 0, time / _fadeInDuration);
                time -= Time.deltaTime;
                yield return null;
            }
            #endregion

            #region WaitTillOver
            yield return new WaitForSeconds(_stayDuration);
            #endregion

            #region FadeOut
            time = _fadeOutDuration;
            while (time > 0.0f)
            {
                // This mirrors the fade-in: alpha falls from 1 toward 0.
                _mainPanel.alpha = Mathf.Lerp(0, 1, time / _fadeOutDuration);
                time -= Time.deltaTime;
                yield return null;
            }
            #endregion

            _mainPanel.alpha = 0.0f;

            // Deactivating stops this coroutine at its next yield, but none follows, so the
            // remaining steps still run.
            this.gameObject.SetActive(false);
            Activate(true);

            // Alpha goes back to 1 while the panel is inactive, so it is fully visible the next
            // time it opens as a pause menu.
            _mainPanel.alpha = 1.0f;
            KoSingletonComponent<UdHudManager>.Instance.ShowHudInGame(true, true, true);
            if (pIsTuto)
            {
                UdHudTutorialBase hudTutorial = KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(true);
                hudTutorial.EndTutorial();
            }
            else
            {
                KoSingletonComponent<UdHudManager>.Instance.ShowTips();
            }

            KoSingletonComponent<UdScoreManager>.Instance.Enabled = true;
            EsInputManager.Instance.Enabled = true;
        }
    }
}
