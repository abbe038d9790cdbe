/*
 * Airborne jump state. Enter starts a cooldown coroutine that blocks landing for JumpCooldown
 * seconds of unpaused time. It also marks the animator ungrounded, optionally triggers the jump
 * animation, applies the jump force and calls BeginJump on the game manager. Exit calls EndJump
 * and stops the coroutine, so each jump state pairs one BeginJump with one EndJump. Land goes to
 * run once the cooldown is over, and the animator's EndJump goes to fall carrying the jump-pad
 * flag. Duck goes to a forced duck or a dive.
 */
using System.Collections;
using EndlessEngine;
using PrideLin;
using UnityEngine;

namespace UndeadCityRun
{
    public class UdJumpState : EndlessEngine.EsPlayerState
    {
        #region Atributes
        private float _jumpForce;
        /// <summary>
        /// Cleared by JumpCooldown and set again when it ends. A Land call during the cooldown is
        /// ignored, not queued, so the state persists until a later Land or EndJump.
        /// </summary>
        private bool _canLand = true;
        private PrideLin.KoCoroutine _jumpCooldownCoroutine;
        bool _isJumpPadJump = false;
        /// <summary>
        /// False when the jump comes from UdDuckState, which then skips pAnimator.Jump.
        /// </summary>
        bool _callAnimation = true;

        #endregion

        #region Constructors

        public UdJumpState(float pJumpForce, bool pIsJumpPadJump, bool pCallAnimation = true)
        {
            _jumpForce = pJumpForce;
            _isJumpPadJump = pIsJumpPadJump;
            _callAnimation = pCallAnimation;
        }

        #endregion

        #region EsPlayerState Interface

        public override bool IsGrounded { get { return false; } }
        public override bool IsDucking { get { return false; } }

        public override void Enter(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Enter(pPlayer, pAnimator);

            // Cooldown logic
            _jumpCooldownCoroutine = new PrideLin.KoCoroutine(pPlayer);
            _jumpCooldownCoroutine.Start(JumpCooldown(pPlayer.JumpCooldown), true);

            pAnimator.IsGrounded(false);
            if (_callAnimation)
                pAnimator.Jump(false);
            pPlayer.Jump(_jumpForce);
            KoSingletonPrefab<UdGameManager>.Instance.BeginJump();
        }

        public override void Exit(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator)
        {
            base.Exit(pPlayer, pAnimator);

            KoSingletonPrefab<UdGameManager>.Instance.EndJump();
            _jumpCooldownCoroutine.Stop();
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

        public override void Land(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            if (!_canLand)
            {
                return;
            }

            pPlayer.State = new UdRunState();
        }

        public override void FixedUpdate(EndlessEngine.EsPlayerPhysic pPlayer, EndlessEngine.EsPlayerAnimatorControllerBase pAnimator, float pDeltaTime)
        {
            if (PrideLin.KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Paused)
                return;
			
            pPlayer.ApplyGravity(pDeltaTime);
        }

        #endregion


        #region EsAnimatorStateMachine Interface
        /// <summary>
        /// Forwarding the jump-pad flag makes the following fall land into a duck with roll instead
        /// of a run.
        /// </summary>
        public override void EndJump(EndlessEngine.EsPlayerPhysic pPlayer)
        {
            pPlayer.State = new UdFallState(_isJumpPadJump);
        }
        #endregion

        #region Private Methods

        private System.Collections.IEnumerator JumpCooldown(float pDuration)
        {
            _canLand = false;
            float t = pDuration;
            // Paused frames do not count. With a JumpCooldown of 0.2 at 60 fps, landing is allowed
            // again after about 12 unpaused frames.
            while (t > 0)
            {
				if(PrideLin.KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused)
                	t -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            _canLand = true;
        }
        #endregion
    }
}
