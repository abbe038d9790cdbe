/*
 * Airborne falling state. Enter marks the animator ungrounded and falling, and Exit clears the
 * falling flag. While unpaused, FixedUpdate applies gravity and clamps fall speed. For normal
 * falls it also tells the animator the player is grounded once, as soon as ground is detected
 * ahead of the actual landing. Land goes to a duck with roll after a big jump and to run
 * otherwise, and Duck goes to a forced duck or a dive.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public class UdFallState : EndlessEngine.EsPlayerState
    {
        /// <summary>
        /// Ensures IsGrounded(true) is sent at most once per fall state, even though CheckForLand
        /// is polled every step.
        /// </summary>
        private bool _hasStartAnimation;
        private bool _fromBigJump;
        /// <summary>
        /// UdJumpState passes its jump-pad flag here, so pFromBigJump is true for falls that follow
        /// a jump-pad jump.
        /// </summary>
        public UdFallState(bool pFromBigJump = false)
        {
            _fromBigJump = pFromBigJump;
        }

        #region EsPlayerState Interface

        public override bool IsGrounded { get { return false; } }
        public override bool IsDucking { get { return false; } }

        public override void Enter(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Enter(pPlayer, pAnimator);

            pAnimator.IsGrounded(false);
            pAnimator.IsFalling(true);
        }

        public override void Exit(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Exit(pPlayer, pAnimator);

            pAnimator.IsFalling(false);
        }

        public override void Duck(EndlessEngine.EsPlayerPhysic pPlayer)
		{
            if (pPlayer.CheckForLand())
            {
                pPlayer.State = new UdDuckState(true);
            }
            else
            {
                pPlayer.State = new UdDiveState();
            }
        }

        public override void FixedUpdate(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator, float pDeltaTime)
        {
            if (PrideLin.KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Paused)
                return;

            pPlayer.ApplyGravity(pDeltaTime);
            pPlayer.ClampFallingSpeed();

            // Big-jump falls skip the early grounded cue; their landing goes into a duck with roll
            // instead.
            if (_fromBigJump) return;

            if (!_hasStartAnimation && pPlayer.CheckForLand())
            {
                _hasStartAnimation = true;
                pAnimator.IsGrounded(true);
            }
        }

        public override void Land(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            if (_fromBigJump)
                pPlayer.State = new UdDuckState(false, true);
            else
                pPlayer.State = new UdRunState();
        }

        #endregion
    }
}
