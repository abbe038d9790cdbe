/*
 * Each trigger collider pauses the game at one tutorial step. On entry, it makes itself the input
 * authority, sets Time.timeScale to 0 and shows the tutorial HUD with the gesture hint its flags
 * choose. Only a gesture whose flag is set is accepted. That gesture resumes time, is forwarded,
 * hides the HUD, and hands authority to UdTutorialInputManager until the next trigger. A trigger
 * with no flag set ends or wraps up the tutorial instead. Every entry dispatches a TutorialStep
 * event with the step name and whether the tutorial has ended.
 */
using UnityEngine;

using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdTutorialTrigger : MonoBehaviour, EsIInputAuthority, KoINestedComponent
    {
        /// <summary>
        /// The hint checks the flags in the order right, left, jump, duck, double tap, but each
        /// input method checks only its own flag. For example, with _swipeLeft and _jump both set,
        /// the hint says Go Left, yet a jump also resumes play.
        /// </summary>
        [SerializeField]
        private bool _swipeLeft;

        [SerializeField]
        private bool _swipeRight;

        [SerializeField]
        private bool _jump;

        [SerializeField]
        private bool _duck;

        [SerializeField]
        private bool _doubleTap;

        void OnTriggerEnter(Collider pCollider)
        {
            // Any collider entering runs this; pCollider is not checked.
            KoSingleton<EsInputManager>.Instance.InputAuthority = this;
            // A scale of 0 freezes scaled time and physics until an accepted gesture or the
            // no-flag branch sets it back to 1.
            Time.timeScale = 0F;
            string _TutorialStep = string.Empty;
            bool _HasEnded = false;
            // ShowTutorial(true) returns the HUD whose gesture method then fires the hint
            // animation.
            UdHudTutorialBase _Tutorial = KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(true);

            if (_swipeRight)
            {
                _Tutorial.SwipeRight();
                _TutorialStep = "Go Right";
            } else if (_swipeLeft)
            {
                _Tutorial.SwipeLeft();
                _TutorialStep = "Go Left";
            } else if (_jump)
            {
                _Tutorial.Jump();
                _TutorialStep = "Jump";
            } else if (_duck)
            {
                _Tutorial.Duck();
                _TutorialStep = "Duck";
            } else if (_doubleTap)
            {
                _Tutorial.DoubleTap();
                _TutorialStep = "Use Weapon";
            } else
            {
                // No gesture flag: input and time are restored at once. Human mode hides the
                // tutorial and shows missions instead of ending it. Other modes end it here.
                KoSingleton<EsInputManager>.Instance.InputAuthority = null;
                Time.timeScale = 1F;
                if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Human)
                {
                    _Tutorial.gameObject.SetActive(false);
                    KoSingletonComponent<UdHudManager>.Instance.ShowMissions(true);
                    _TutorialStep = "Show Missions";
                } else
                {
                    _Tutorial.EndTutorial();
                    _TutorialStep = "End Tutorial";
                }
                _HasEnded = true;
            }

            // _HasEnded is true only in the no-flag branch; every gesture step reports false.
            KoEvents.DispatchEvent("TutorialStep", _TutorialStep, _HasEnded);
        }

        #region Implementation of KoINestedComponent

        public void CopyValues(KoINestedComponent pOriginal)
        {
            // pOriginal must be a UdTutorialTrigger, or the null cast throws on the first field
            // read.
            UdTutorialTrigger _Component = (pOriginal as UdTutorialTrigger);

            _swipeLeft = _Component._swipeLeft;
            _swipeRight = _Component._swipeRight;
            _jump = _Component._jump;
            _duck = _Component._duck;
            _doubleTap = _Component._doubleTap;
            // Copying values also hides the tutorial HUD as a side effect.
            KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(false);
        }

        #endregion

        #region Implementation of IInputAuthority

        public void SwipeLeft()
        {
            if (!_swipeLeft)
            {
                return;
            }
            // The same order holds in all five gesture methods: restore time, forward the gesture,
            // hide the HUD, then hand authority to the tutorial input manager.
            Time.timeScale = 1F;
            EsInputManager _InputManager = KoSingleton<EsInputManager>.Instance;
            _InputManager.SwipeLeft(true);

            KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(false);

            UdTutorialInputManager _Authority = KoSingleton<UdTutorialInputManager>.Instance;
            // After this hand-off, the trigger no longer receives input. Later gestures are
            // filtered by UdTutorialInputManager's Can flags.
            _InputManager.InputAuthority = _Authority;
        }

        public void SwipeRight()
        {
            if (!_swipeRight)
            {
                return;
            }
            Time.timeScale = 1F;
            EsInputManager _InputManager = KoSingleton<EsInputManager>.Instance;
            _InputManager.SwipeRight(true);

            KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(false);

            UdTutorialInputManager _Authority = KoSingleton<UdTutorialInputManager>.Instance;
            _InputManager.InputAuthority = _Authority;
        }

        public void Jump()
        {
            if (!_jump)
            {
                return;
            }
            Time.timeScale = 1F;
            EsInputManager _InputManager = KoSingleton<EsInputManager>.Instance;
            _InputManager.Jump(true);

            KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(false);

            UdTutorialInputManager _Authority = KoSingleton<UdTutorialInputManager>.Instance;
            _InputManager.InputAuthority = _Authority;
        }

        public void Duck()
        {
            if (!_duck)
            {
                return;
            }
            Time.timeScale = 1F;
            EsInputManager _InputManager = KoSingleton<EsInputManager>.Instance;
            _InputManager.Duck(true);

            KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(false);

            UdTutorialInputManager _Authority = KoSingleton<UdTutorialInputManager>.Instance;
            _InputManager.InputAuthority = _Authority;
        }

        public void DoubleTap()
        {
            if (!_doubleTap)
            {
                return;
            }
            Time.timeScale = 1F;
            EsInputManager _InputManager = KoSingleton<EsInputManager>.Instance;
            _InputManager.DoubleTap(true);

            KoSingletonComponent<UdHudManager>.Instance.ShowTutorial(false);

            UdTutorialInputManager _Authority = KoSingleton<UdTutorialInputManager>.Instance;
            _InputManager.InputAuthority = _Authority;
        }

        /// <summary>
        /// While the trigger holds authority, the remaining inputs are ignored, including Bounce,
        /// which UdTutorialInputManager does forward.
        /// </summary>
        public void HoldJump()
        {
        }

        public void StopJump()
        {
        }

        public void Bounce(Vector3 pPoint)
        {
        }

        public void BeginDrag()
        {
        }

        public void Drag(Vector2 pDelta)
        {
        }

        public void EndDrag()
        {
        }

        public void Tap()
        {
            
        }

        #endregion
    }
}
