/*
 * Zombie-mode tutorial HUD that keeps the base behavior. After the base EndTutorial, it brings
 * back the in-game HUD and turns score counting back on. Every other override only calls the base.
 */
using UnityEngine;

using PrideLin;

namespace UndeadCityRun
{
    public class UdHudZombieTutorial : UdHudTutorialBase
    {
        public override void StartTutorial(CanvasGroup pPauseButton)
        {
            base.StartTutorial(pPauseButton);
        }

        public override void SwipeLeft()
        {
            base.SwipeLeft();
        }

        public override void SwipeRight()
        {
            base.SwipeRight();
        }

        public override void Jump()
        {
            base.Jump();
        }

        public override void Duck()
        {
            base.Duck();
        }

        public override void DoubleTap()
        {
            base.DoubleTap();
        }

        public override void EndTutorial()
        {
            base.EndTutorial();
            // This runs after base.EndTutorial, so the completion flag is already set and the
            // closing fade has already started.
            KoSingletonComponent<UdHudManager>.Instance.ShowHudInGame(true, true, false);
            KoSingletonComponent<UdScoreManager>.Instance.Enabled = true;
        }

        protected override void Reactivate()
        {
            base.Reactivate();
        }
    }

}
