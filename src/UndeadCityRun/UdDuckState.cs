using UnityEngine;
using System.Collections;

namespace UndeadCityRun
{
    /// <summary>
    /// Grounded ducking state that lasts DuckDuration seconds of unpaused time and then switches to
    /// UdRunState. Enter resets speed, optionally applies a dive force, plays the duck animation
    /// (with an optional roll) and starts a timer coroutine owned by the player. Exit stops that
    /// coroutine, so a duck left early through a jump or a fall does not later force a run. In this
    /// state a jump skips the jump animation call.
    /// </summary>
    public class UdDuckState : EndlessEngine.EsPlayerState
    {
        #region Atributes

        /// <summary>
        /// True when the duck is entered from the air (UdFallState.Duck and UdJumpState.Duck pass
        /// true). It also turns off the fall check in FixedUpdate.
        /// </summary>
        private bool _addForce;
        private bool _playRoll;
        private PrideLin.KoCoroutine _duckCoroutine;

        #endregion

        #region Constructors

        public UdDuckState(bool pAddForce, bool pPlayRoll =false)
        {
            _addForce = pAddForce;
            _playRoll = pPlayRoll;
        }

        #endregion

        #region EsPlayerState Interface

        public override bool IsGrounded { get { return true; } }
        public override bool IsDucking { get { return true; } }

        public override void Enter(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Enter(pPlayer, pAnimator);

            pPlayer.ResetSpeed();

            if (_addForce)
            {
                pPlayer.Dive();
            }

            pAnimator.Duck(_playRoll);
            pAnimator.IsGrounded(true);

            _duckCoroutine = new PrideLin.KoCoroutine(pPlayer);
            _duckCoroutine.Start(UpdateDuck(pPlayer), true);
        }

        public override void Exit(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Exit(pPlayer, pAnimator);

            // Without this Stop, a duck left by jumping or falling would still call EndDuck when
            // its timer ran out and switch the player to run.
            _duckCoroutine.Stop();
        }

        public override void Jump(EndlessEngine.EsPlayerPhysic pPlayer, float pJumpForce)
		{
            // Passes pCallAnimation false, so UdJumpState does not trigger the jump animation when
            // it enters from a duck.
            pPlayer.State = new UdJumpState(pJumpForce, false, true);
		}

        public override void FixedUpdate(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator, float pDeltaTime)
        {
            if (!_addForce && pPlayer.CheckFall())
            {
                pPlayer.State = new UdFallState();
            }

            pPlayer.ApplyGravity(pDeltaTime);
        }

        #endregion

        #region Methods

        private IEnumerator UpdateDuck(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            float t = pPlayer.DuckDuration;

            // Paused frames do not count down. With a DuckDuration of 0.5, the duck ends after
            // about 0.5 s of unpaused play, checked once per frame.
            while (t > 0)
            {
                if(PrideLin.KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused)
                    t -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            EndDuck(pPlayer);
        }

        public override void EndDuck(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            pPlayer.State = new UdRunState();
        }

        public override void Land(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            pPlayer.ResetSpeed();
        }

        #endregion
    }
}
