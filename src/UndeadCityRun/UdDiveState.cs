/*
 * Airborne player state for ducking while not over ground. Enter plays the dive animation, resets
 * speed and starts the player's dive, and FixedUpdate applies gravity. Land leads to a duck with
 * roll when ground is found, and otherwise replaces this state with a new dive.
 */
using UnityEngine;

namespace UndeadCityRun
{
    public class UdDiveState : EndlessEngine.EsPlayerState
    {
        #region EsPlayerState Interface

        public override bool IsGrounded { get { return false; } }
        public override bool IsDucking { get { return false; } }

        public override void Enter(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Enter(pPlayer, pAnimator);

            pAnimator.Dive();
            pPlayer.ResetSpeed();
            pPlayer.Dive();
        }

        public override void Exit(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Exit(pPlayer, pAnimator);

            pAnimator.IsFalling(false);
        }

        /// <summary>
        /// When CheckForLand fails, a fresh UdDiveState is assigned, which runs Enter again: the
        /// dive animation, the speed reset and Dive are all repeated.
        /// </summary>
        public override void Land(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            if (pPlayer.CheckForLand())
            {
                pPlayer.State = new UdDuckState(false, true);
            }
            else
            {
                pPlayer.State = new UdDiveState();
            }
        }

        public override void FixedUpdate(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator, float pDeltaTime)
        {
            pPlayer.ApplyGravity(pDeltaTime);
        }

        #endregion
    }
}
