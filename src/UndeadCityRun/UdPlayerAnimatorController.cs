/*
 * Turns gameplay actions such as running, jumping, ducking, lane changes, deaths, attacks and
 * weapon changes into hashed trigger, bool and float parameters on the player's Animator, using
 * the base class setters. SetRunCycle must come before Init, because Init calls Run, which reads
 * the run playlist. Init also records the starting controller and subscribes to "pausedState", so
 * pause events reach the base Pause and UnPause. Picking up a weapon swaps in another
 * RuntimeAnimatorController, and DropWeapon restores the recorded one. In both cases the state
 * machines are registered again. OnDestroy removes the event subscription.
 */
using UnityEngine;
using System.Collections.Generic;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun {
    public class UdPlayerAnimatorController : EsPlayerAnimatorControllerBase, KoEventListener {

        public const int NO_SPECIAL_DEATH = -1;
        public const int DEATH_PUSHER = 5;
        public const int NO_THROW_AWAY = 3;
        
        /// <summary>
        /// The hashes are computed once so that each setter call avoids a string lookup. The
        /// strings must match the parameter names in every controller this class swaps in.
        /// </summary>
        public static readonly int TRIGGER_JUMP = Animator.StringToHash("Jump");
        public static readonly int TRIGGER_DUCK = Animator.StringToHash("Duck");
        public static readonly int TRIGGER_LEFT= Animator.StringToHash("Left");
        public static readonly int TRIGGER_RIGHT= Animator.StringToHash("Right");
        public static readonly int TRIGGER_PICK_UP_WEAPON= Animator.StringToHash("PickUpWeapon");
        public static readonly int TRIGGER_DIE= Animator.StringToHash("Die");
        public static readonly int TRIGGER_DIE_OBSTACLE = Animator.StringToHash("HitBarrier");
        public static readonly int TRIGGER_ATTACK= Animator.StringToHash("Attack");
        public static readonly int TRIGGER_BE_ATTACKED= Animator.StringToHash("Hit");
        public static readonly int TRIGGER_REVIVE= Animator.StringToHash("Revive");

        public static readonly int BOOL_IS_SHOPPING = Animator.StringToHash("IsShopping");
        public static readonly int BOOL_IS_GROUNDED= Animator.StringToHash("IsGrounded");
        public static readonly int BOOL_IS_FALLING = Animator.StringToHash("IsFalling");

        public static readonly int BLEND_JUMP = Animator.StringToHash("JumpBlend");
        public static readonly int BLEND_DUCK = Animator.StringToHash("DuckBlend");
        public static readonly int BLEND_RUN = Animator.StringToHash("RunBlend");
        public static readonly int BLEND_FALL = Animator.StringToHash("FallBlend");
        public static readonly int BLEND_DIE = Animator.StringToHash("DieBlend");
        public static readonly int BLEND_DIE_ZOMBIE = Animator.StringToHash("ZombieDieBlend");
        public static readonly int BLEND_ATTACK = Animator.StringToHash("AttackBlend");

        public static readonly int NEARMISS_LEFT = Animator.StringToHash("StaggerLeft");
        public static readonly int NEARMISS_RIGHT = Animator.StringToHash("StaggerRight");

        /// <summary>
        /// Stays null until SetRunCycle runs. Run, and so Init, IsGrounded and DropWeapon, fails
        /// without it.
        /// </summary>
        private KoPlaylistedRandomList<int> _randomRun;
        private KoPlaylistedRandomNumber _randomDuck = new KoPlaylistedRandomNumber(0, 3);
        /// <summary>
        /// The static playlists are shared by every instance, so their sequences carry on across
        /// players rather than restarting for each one.
        /// </summary>
        private static KoPlaylistedRandomNumber _randomHitByVehicle = new KoPlaylistedRandomNumber(2,3);
        private static KoPlaylistedRandomNumber _randomObstacleDeath = new KoPlaylistedRandomNumber(0,1);

        /// <summary>
        /// The controller active at Init. DropWeapon restores it after a weapon controller has
        /// replaced it.
        /// </summary>
        private RuntimeAnimatorController _normalAnimatorController;

        /// <summary>
        /// Each call replaces the whole playlist. The list's int values become the run blend
        /// values.
        /// </summary>
        public void SetRunCycle (List<int> pRandomRuns) {
            _randomRun = new KoPlaylistedRandomList<int>(pRandomRuns);
        }
        
        public override void Init(Animator pAnimator) {
            base.Init(pAnimator);
            // This is read before any weapon swap, so it holds the baseline controller.
            _normalAnimatorController = pAnimator.runtimeAnimatorController;
            Run();
            KoEvents.RegisterEventListener("pausedState", this, OnPause);
        }

        private void Run () {
            float blendValue = _randomRun.Next(false);
            SetFloat (BLEND_RUN, blendValue);
        }

        /// <summary>
        /// Obstacle and Duck use the obstacle death blend. MovingObstacle also dispatches
        /// HIT_SCREEN with this game object and uses the vehicle blend. ZombieStarve takes the
        /// separate zombie death path. Any other type sets no blend, but it still fires HitBarrier
        /// with whatever DieBlend was last set.
        /// </summary>
        public override void Die (E_DeathType pDeathType) {
            // This stays true for every type except ZombieStarve, which uses the Die trigger
            // instead of HitBarrier.
            bool hitObstacle = true;
            switch (pDeathType) {
                case E_DeathType.Obstacle:
                case E_DeathType.Duck:
                    SetFloat(BLEND_DIE, _randomObstacleDeath.Next(false));
                    break;
                case E_DeathType.MovingObstacle:
                    KoEvents.DispatchEvent ("HIT_SCREEN", gameObject);
                    SetFloat (BLEND_DIE, _randomHitByVehicle.Next(false));
                    break;
                case E_DeathType.ZombieStarve:
                    hitObstacle = false;
                    // Unity's float Random.Range includes both ends, so the blend lies anywhere in
                    // 0 to 1.
                    float blendValue = Random.Range(0f, 1f);
                    Die(blendValue);
                    break;
            }

            if (hitObstacle) {
                SetTrigger(TRIGGER_DIE_OBSTACLE);
            }
        }

        /// <summary>
        /// The zombie death drives ZombieDieBlend and Die, not the DieBlend and HitBarrier pair
        /// that the other deaths use.
        /// </summary>
        public void Die (float pBlendValue) {
            SetFloat(BLEND_DIE_ZOMBIE, pBlendValue);
            SetTrigger(TRIGGER_DIE);
        }

        public void Attack (float pBlendValue = 0) {
            SetFloat(BLEND_ATTACK, pBlendValue);
            SetTrigger(TRIGGER_ATTACK);
        }

        /// <summary>
        /// A dive always uses fall blend 0 and sets the falling flag. IsGrounded is what clears it.
        /// </summary>
        public override void Dive () {
            SetFloat(BLEND_FALL, 0);
            SetBool(BOOL_IS_FALLING, true);
        }

        public override void Duck (bool pIsSpecialDuck) {
            // A new duck variant is drawn on every duck.
            int blendValue = _randomDuck.Next(false);
            SetFloat(BLEND_DUCK, blendValue);
            SetTrigger(TRIGGER_DUCK);
        }

        public override void IsFalling (bool pIsFalling) {
            SetBool(BOOL_IS_FALLING, pIsFalling);
        }
        
        public override void IsGrounded (bool pIsGrounded) {
            // On landing, a new run variant is picked and falling is cleared before the grounded
            // flag is set.
            Run();
            SetBool(BOOL_IS_FALLING, false);
            SetBool(BOOL_IS_GROUNDED, pIsGrounded);
        }

        public override void Jump (bool pIsSpecialJump) {
            // The jump blend is whatever int the character's Jump call returns, so calling this
            // also invokes that method.
            int blendValue = UdGameManager.Instance.Character.Jump();
            SetFloat (BLEND_JUMP, blendValue);
            SetTrigger(TRIGGER_JUMP);
        }

        public override void MoveLeft () {
            SetTrigger(TRIGGER_LEFT);
        }
        
        public override void MoveRight () {
            SetTrigger(TRIGGER_RIGHT);
        }

        /// <summary>
        /// Every direction other than Left, not only Right, plays the right stagger.
        /// </summary>
        public override void NearMiss (E_Direction pPlayerDirection) {
            if (pPlayerDirection == E_Direction.Left) {
                SetTrigger(NEARMISS_LEFT);
            } else {
                SetTrigger(NEARMISS_RIGHT);
            }
        }

        /// <summary>
        /// After the controller is replaced, the state machines are registered again on the same
        /// Animator so that the base class works with the new controller's behaviours.
        /// </summary>
        public void ChangeAnimator (RuntimeAnimatorController pAnimatorController) {
            _animator.runtimeAnimatorController = pAnimatorController;
            RegisterStateMachines(_animator);
        }

        public void PickUpWeapon (RuntimeAnimatorController pAnimatorController, bool pPlayAnimation, bool pIsShopping) {
            // The swap comes first so that the shopping bool and the pickup trigger are set on the
            // new controller rather than the one being replaced.
            ChangeAnimator(pAnimatorController);
            IsShopping(pIsShopping);
            
            if (pPlayAnimation) {
                SetTrigger(TRIGGER_PICK_UP_WEAPON);
            } 
        }

        public void BeAttacked () {
            SetTrigger(TRIGGER_BE_ATTACKED);
        }

        public override void Revive () {
            SetTrigger(TRIGGER_REVIVE);
        }

        public void DropWeapon () {
            // After the original controller is restored, Run sets a run blend on it again.
            _animator.runtimeAnimatorController = _normalAnimatorController;
            RegisterStateMachines(_animator);
            Run();
        }

        public void IsShopping (bool pIsShopping) {
            SetBool(BOOL_IS_SHOPPING, pIsShopping);
        }

        private void OnPause (EventParamsInfo epi) {
            // The event is expected to carry the paused flag as a bool at index 0.
            bool isPaused = epi.GetObjectAtIndex<bool>(0);

            if (isPaused) {
                Pause();
            } else {
                UnPause();
            }
        }

        private void OnDestroy() {
            // This unsubscribes from all events so that no pause callback reaches a destroyed
            // component.
            KoEvents.RemoveListener(this);
        }
    }
}
