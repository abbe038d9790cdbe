/*
 * Runs the tutorial HUD overlay. StartTutorial dims and locks the pause button and fades out the
 * instruction panel; Reactivate then shows the background and gesture animator and hides this
 * object. The gesture methods fire animator triggers. EndTutorial releases tutorial input, records
 * completion for the current game mode, restores the pause button and fades the closing panel.
 * After that fade, this object is destroyed. Both paths share the Fade coroutine, and its
 * pReactivate flag chooses which ending runs.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;

using PrideLin;

namespace UndeadCityRun
{
    public abstract class UdHudTutorialBase : KoAnimatorController
    {
        #region Animation triggers

        /// <summary>
        /// Trigger ids are hashed once, and each string must match an Animator parameter name.
        /// </summary>
        public static readonly int TRIGGER_SWIPE_LEFT = Animator.StringToHash("SwipeLeft");

        public static readonly int TRIGGER_SWIPE_RIGHT = Animator.StringToHash("SwipeRight");

        public static readonly int TRIGGER_JUMP = Animator.StringToHash("Jump");

        public static readonly int TRIGGER_DUCK = Animator.StringToHash("Duck");

        public static readonly int TRIGGER_DOUBLE_TAP = Animator.StringToHash("DoubleTap");

        #endregion

        [SerializeField]
        protected CanvasGroup _followInstructions;

        [SerializeField]
        protected CanvasGroup _ownYourOwn;

        [SerializeField]
        protected Image _background;

        /// <summary>
        /// _fadeDelay is how many seconds a panel stays fully visible; _fadeDuration is how long it
        /// then takes to fade out.
        /// </summary>
        [SerializeField]
        protected float _fadeDelay = 2F;

        [SerializeField]
        protected float _fadeDuration = 1F;

        protected CanvasGroup _pauseButton;

        public virtual void StartTutorial(CanvasGroup pPauseButton)
        {
            _pauseButton = pPauseButton;
            _pauseButton.interactable = false;
            _pauseButton.alpha = 0.25F;
            // The object is activated before StartCoroutine, because Unity cannot start a
            // coroutine on an inactive GameObject.
            gameObject.SetActive(true);
            _background.enabled = false;
            _animator.gameObject.SetActive(false);
            _ownYourOwn.gameObject.SetActive(false);
            StartCoroutine(Fade(_followInstructions, true));
        }

        public virtual void SwipeLeft()
        {
            SetTrigger(TRIGGER_SWIPE_LEFT);
        }

        public virtual void SwipeRight()
        {
            SetTrigger(TRIGGER_SWIPE_RIGHT);
        }

        public virtual void Jump()
        {
            SetTrigger(TRIGGER_JUMP);
        }

        public virtual void Duck()
        {
            SetTrigger(TRIGGER_DUCK);
        }

        public virtual void DoubleTap()
        {
            SetTrigger(TRIGGER_DOUBLE_TAP);
        }

        public virtual void EndTutorial()
        {
            // Input goes back through the tutorial input manager before the background and
            // animator are hidden.
            KoSingleton<UdTutorialInputManager>.Instance.EndTutorial();
            _background.enabled = false;
            _animator.gameObject.SetActive(false);

            UdPlayerData _PlayerData = KoSingletonPrefab<UdPlayerData>.Instance;
            UdGameManager _GameManager = KoSingletonPrefab<UdGameManager>.Instance;
            // Human mode sets HasDoneTutorial and reloads the gun. Every other mode sets
            // HasDoneZombieTutorial instead.
            if (_GameManager.GameMode == E_GameMode.Human)
            {
                Debug.LogError("SETTING TUTORIAL DONE");
                _PlayerData.HasDoneTutorial = (int)E_Boolean.True;
                
                KoSingletonPrefab<UdGameManager>.Instance.Character.Gun.Reload(true);
            }
            else
            {
                _PlayerData.HasDoneZombieTutorial = (int)E_Boolean.True;
            }

            // The pause button is restored right away, not after the fade. Fade with false ends by
            // destroying this object.
            StartCoroutine(Fade(_ownYourOwn, false));

            this._pauseButton.interactable = true;
            this._pauseButton.alpha = 1.0F;
            this._pauseButton.gameObject.SetActive(true);
        }

        public IEnumerator Fade(CanvasGroup pCanvas, bool pReactivate)
        {
            pCanvas.gameObject.SetActive(true);
            pCanvas.alpha = 1.0F;
            
            // WaitForSeconds and Time.deltaTime both follow Time.timeScale, so while time is
            // scaled to 0, neither the delay nor the fade advances.
            yield return new WaitForSeconds(_fadeDelay);

            float time = _fadeDuration;
            while (time > 0f)
            {
                // Lerp(0, 1, x) is x, so alpha falls from 1. For example, with a duration of 1 and
                // 0.25 s elapsed, time is 0.75 and alpha is 0.75. The panel is deactivated once
                // time drops to 0 or below.
                pCanvas.alpha = Mathf.Lerp(0F, 1F, time / _fadeDuration);
                time -= Time.deltaTime;
                yield return null;
            }

            pCanvas.gameObject.SetActive(false);
            if (pReactivate)
            {
                Reactivate();
            } else
            {
                Destroy(gameObject);
            }
        }

        protected virtual void Reactivate()
        {
            // The background and animator are shown before this object is deactivated.
            _background.enabled = true;
            _animator.gameObject.SetActive(true);
            gameObject.SetActive(false);
        }
    }
}
