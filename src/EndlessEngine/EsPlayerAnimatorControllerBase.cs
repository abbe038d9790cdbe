using UltimateRunFramework;
using UnityEngine;
using PrideLin;
using UndeadCityRun;

namespace EndlessEngine
{
    /// <summary>
    /// Parent player animator controller.
    /// </summary>
    public abstract class EsPlayerAnimatorControllerBase : KoAnimatorController
    {
        /// <summary>
        /// Enter the near miss state
        /// </summary>
        public abstract void NearMiss(E_Direction pPlayerDirection);
        
        /// <summary>
        /// Enter the specific die state based on the death type that is given
        /// </summary>
        public abstract void Die(E_DeathType pDeathType);
        
        /// <summary>
        /// Set falling state
        /// </summary>
        public abstract void IsFalling(bool pIsFalling);
        
        /// <summary>
        /// Make the player dive based on the given settings.
        /// Will bounce back to the previous jump if in the air or return to normal if on the ground.
        /// </summary>
        public abstract void Dive();
        
        /// <summary>
        /// Make the player duck if grounded, otherwise it will dive.
        /// Will bounce back to the previous jump if in the air or return to normal if on the ground.
        /// </summary>
        public abstract void Duck(bool pIsSpecialDuck);

        /// <summary>
        /// Set grounded to the given value
        /// </summary>
        public abstract void IsGrounded(bool pIsGrounded);
        
        /// <summary>
        /// Make the player jump without any restrictions
        /// </summary>
        public abstract void Jump(bool pIsSpecialJump);

        /// <summary>
        /// Called when the lane change begins to the left, through the current player state.
        /// </summary>
        public abstract void MoveLeft();
        
        public abstract void MoveRight();

        /// <summary>
        /// Restores the animator after a death; the physics side is reset separately by the player
        /// physic.
        /// </summary>
        public abstract void Revive();

        /// <summary>
        /// Initializes the player status controller with the given settings
        /// </summary>
        public virtual void Init(Animator pAnimator)
        {
            // The animator must be stored before registering state machines, since overrides may
            // rely on it.
            _animator = pAnimator;
            RegisterStateMachines(pAnimator);
        }

        /// <summary>
        /// Empty hook; subclasses attach their state machine behaviours here, once per Init.
        /// </summary>
        public virtual void RegisterStateMachines(Animator pAnimator)
        {

        }
    }
}
