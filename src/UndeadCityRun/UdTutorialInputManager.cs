/*
 * Singleton input authority used between tutorial steps. While installed on EsInputManager, it
 * forwards a gesture only when the matching Can flag is set, and it drops hold, drag and tap
 * input. StartTutorial installs it with every gesture blocked. EndTutorial removes it and tells
 * the HUD manager that the tutorial is over. Bounce passes through without any check.
 */
using UnityEngine;

using PrideLin;
using EndlessEngine;

namespace UndeadCityRun
{
    public class UdTutorialInputManager : KoSingleton<UdTutorialInputManager>, EsIInputAuthority
    {
        public bool CanSwipeLeft { get; set; }

        public bool CanSwipeRight { get; set; }

        public bool CanJump { get; set; }

        public bool CanDuck { get; set; }

        public bool CanDoubleTap { get; set; }

        public void StartTutorial()
        {
            // Every gesture stays blocked until a caller sets the matching Can property to true.
            KoSingleton<EsInputManager>.Instance.InputAuthority = this;
            CanSwipeLeft = false;
            CanSwipeRight = false;
            CanJump = false;
            CanDuck = false;
            CanDoubleTap = false;
        }

        public void EndTutorial()
        {
            // Clearing the authority removes this object as the gesture filter before the HUD is
            // told the tutorial has ended.
            KoSingleton<EsInputManager>.Instance.InputAuthority = null;
            KoSingletonComponent<UdHudManager>.Instance.EndTutorial();
        }


        public void SwipeLeft()
        {
            // Each gesture method follows this pattern: if its flag is false, the input is
            // dropped.
            if (!CanSwipeLeft)
            {
                return;
            }
            KoSingleton<EsInputManager>.Instance.SwipeLeft(true);
        }

        public void SwipeRight()
        {
            if (!CanSwipeRight)
            {
                return;
            }
            KoSingleton<EsInputManager>.Instance.SwipeRight(true);
        }

        public void Jump()
        {
            if (!CanJump)
            {
                return;
            }
            KoSingleton<EsInputManager>.Instance.Jump(true);
        }

        public void Duck()
        {
            if (!CanDuck)
            {
                return;
            }
            KoSingleton<EsInputManager>.Instance.Duck(true);
        }

        public void DoubleTap()
        {
            if (!CanDoubleTap)
            {
                return;
            }

            KoSingleton<EsInputManager>.Instance.DoubleTap(true);
        }

        #region Implementation of IInputAuthority

        /// <summary>
        /// Held-jump, drag and tap input is discarded while this authority is installed.
        /// </summary>
        public void HoldJump()
        {
        }

        public void StopJump()
        {
        }

        public void Bounce(Vector3 pPoint)
        {
            // Unlike the five gestures, Bounce is forwarded with no flag check.
            KoSingleton<EsInputManager>.Instance.Bounce(pPoint, true);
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
