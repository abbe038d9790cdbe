/*
 * Default grounded running state. Enter marks the animator grounded and resets speed, and Exit
 * clears the grounded flag. A jump goes to UdJumpState with its animation, and a duck goes to
 * UdDuckState without dive force. FixedUpdate switches to UdFallState when CheckFall reports
 * missing ground. Lane-change input is passed straight to the animator, and Land only resets
 * speed.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public class UdRunState : EndlessEngine.EsPlayerState
    {
        #region EsPlayerState Interface

        public override bool IsGrounded { get { return true; } }
        public override bool IsDucking { get { return false; } }

        public override void Enter(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Enter(pPlayer, pAnimator);

            pAnimator.IsGrounded(true);
            pPlayer.ResetSpeed();
        }

        public override void Exit(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Exit(pPlayer, pAnimator);

            pAnimator.IsGrounded(false);
        }

        public override void Jump(EndlessEngine.EsPlayerPhysic pPlayer, float pJumpForce)
        {
            pPlayer.State = new UdJumpState(pJumpForce,false);
        }

        public override void Duck(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            pPlayer.State = new UdDuckState(false);
        }

        public override void FixedUpdate(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator, float pDeltaTime)
        {
            // After the switch to UdFallState, this method still applies gravity for the current
            // step.
            if (pPlayer.CheckFall())
            {
                pPlayer.State = new UdFallState();
            }

            pPlayer.ApplyGravity(pDeltaTime);
        }

        public override void MoveLeft(EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            pAnimator.MoveLeft();
        }

        public override void MoveRight(EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            pAnimator.MoveRight();
        }

        public override void Land(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            pPlayer.ResetSpeed();
        }

        #endregion
    }
}
