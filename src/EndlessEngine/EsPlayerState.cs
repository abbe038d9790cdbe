/*
 * Base for the player's physics states. Every hook is an empty virtual, so subclasses override
 * only the events they handle. EsPlayerPhysic forwards input, landings, lane changes, triggers and
 * fixed steps to whichever state is current, and its State setter calls Exit on the old state
 * before Enter on the new one. IsGrounded and IsDucking must be implemented because collision
 * handling reads them.
 */
using UnityEngine;

namespace EndlessEngine
{
    public abstract class EsPlayerState
    {
        public abstract bool IsGrounded { get; }
        /// <summary>
        /// EsPlayerPhysic lets Duck-tagged obstacles pass only while this is true. IsGrounded
        /// together with that tag selects the Duck death type.
        /// </summary>
        public abstract bool IsDucking { get; }
        public virtual void Enter(EsPlayerPhysic pPlayer, EsPlayerAnimatorControllerBase pAnimator)
        {
            
        }
        
        public virtual void Exit(EsPlayerPhysic pPlayer, EsPlayerAnimatorControllerBase pAnimator)
        {
        }
        
        public virtual void Land(EsPlayerPhysic pPlayer)
        {
            
        }
        
        /// <summary>
        /// When called from EsPlayerPhysic.Jump(), pJumpForce is the serialized jump force. Nothing
        /// moves unless an override applies it, for example through Jump(float).
        /// </summary>
        public virtual void Jump(EsPlayerPhysic pPlayer, float pJumpForce)
        {
            
        }
        
        public virtual void EndJump(EsPlayerPhysic pPlayer)
        {
            
        }

        public virtual void HoldJump(EsPlayerPhysic pPlayer)
        {
            
        }
        
        public virtual void ReleaseJump(EsPlayerPhysic pPlayer)
        {
            
        }

        public virtual void Duck(EsPlayerPhysic pPlayer)
        {
            
        }
        
        public virtual void EndDuck(EsPlayerPhysic pPlayer)
        {
            
        }

        public virtual void FixedUpdate(EsPlayerPhysic pPlayer, EsPlayerAnimatorControllerBase pAnimator, float pDeltaTime)
        {
            
        }

        public virtual void MoveLeft(EsPlayerAnimatorControllerBase pAnimator)
        {
            
        }

        public virtual void MoveRight(EsPlayerAnimatorControllerBase pAnimator)
        {
            
        }

        /// <summary>
        /// isEntering is true for OnTriggerEnter and false for each OnTriggerStay step.
        /// </summary>
        public virtual void ResolveTrigger(EsPlayerPhysic pPlayerPhysic, Collider pCollider, bool isEntering)
        {
            
        }
    }
}
