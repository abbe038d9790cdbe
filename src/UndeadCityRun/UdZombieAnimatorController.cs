/*
 * Drives a zombie's animator through named trigger and float parameters. Each action sets its
 * trigger, and Kill, Die, Jump and Duck set a blend float before the trigger. Jump and Duck pick
 * variant indices from playlisted random lists of 0–3 and 0–1. The controller listens for the
 * pausedState event to pause or resume, and it unregisters when destroyed.
 */
using UnityEngine;
using PrideLin;

namespace UndeadCityRun
{
    public class UdZombieAnimatorController : KoAnimatorController, KoEventListener
    {
        /// <summary>
        /// Hashes are computed once per type; the strings must match the parameter names in the
        /// animator.
        /// </summary>
        public static readonly int TRIGGER_SLEEP            = Animator.StringToHash("Sleep");
        public static readonly int TRIGGER_WAKE_UP          = Animator.StringToHash("WakeUp");
        public static readonly int TRIGGER_ACQUIRE_TARGET   = Animator.StringToHash("AcquireTarget");
        public static readonly int TRIGGER_KILL             = Animator.StringToHash("Kill");
        public static readonly int TRIGGER_DIE              = Animator.StringToHash("Die");
        public static readonly int TRIGGER_ATTACK           = Animator.StringToHash("Attack");
        public static readonly int TRIGGER_BE_ATTACKED      = Animator.StringToHash("BeAttacked");
        public static readonly int TRIGGER_JUMP             = Animator.StringToHash("Jump");
        public static readonly int TRIGGER_DUCK             = Animator.StringToHash("Duck");

        public static readonly int BLEND_KILL           = Animator.StringToHash("KillBlend");
        public static readonly int BLEND_DIE            = Animator.StringToHash("DieBlend");
        public static readonly int BLEND_WAKE_UP        = Animator.StringToHash("WakeUpBlend");
        public static readonly int BLEND_JUMP           = Animator.StringToHash("JumpBlend");
        public static readonly int BLEND_DUCK           = Animator.StringToHash("DuckBlend");

        private KoPlaylistedRandomList<int> _jumpAnimations;
        private KoPlaylistedRandomList<int> _duckAnimations;

        private void Start()
        {
            // The lists are created in Start, so Jump or Duck called before Start would find them
            // null.
            _jumpAnimations = new KoPlaylistedRandomList<int>(new System.Collections.Generic.List<int>(new int[] { 0, 1, 2, 3 }));
            _duckAnimations = new KoPlaylistedRandomList<int>(new System.Collections.Generic.List<int>(new int[] { 0, 1 }));

            KoEvents.RegisterEventListener("pausedState", this, OnPause);
        }

        public void Sleep()
        {
            SetTrigger(TRIGGER_SLEEP);
        }

        public void WakeUp()
        {
            SetTrigger(TRIGGER_WAKE_UP);
        }

        public void AcquireTarget()
        {
            SetTrigger(TRIGGER_ACQUIRE_TARGET);
        }

        public void Attack()
        {
            SetTrigger(TRIGGER_ATTACK);
        }

        public void BeAttacked()
        {
            SetTrigger(TRIGGER_BE_ATTACKED);
        }

        public void Kill(float pBlendValue)
        {
            // The float is set before the trigger, so the transition it fires reads the new blend
            // value.
            SetFloat(BLEND_KILL, pBlendValue);
            SetTrigger(TRIGGER_KILL);
        }

        public void Die(float pBlendValue)
        {
            SetFloat(BLEND_DIE, pBlendValue);
            SetTrigger(TRIGGER_DIE);
        }

        public void SetWakeUpBlend(int pBlendValue)
        {
            // The int is stored as an animator float; UdZombie passes values such as 3 and 4.
            SetFloat(BLEND_WAKE_UP, pBlendValue);
        }

        public void Jump()
        {
            // The next jump variant from 0–3 selects the blend before the trigger fires.
            SetFloat(BLEND_JUMP, _jumpAnimations.Next());
            SetTrigger(TRIGGER_JUMP);
        }

        public void Duck()
        {
            SetFloat(BLEND_DUCK, _duckAnimations.Next());
            SetTrigger(TRIGGER_DUCK);
        }

        void OnPause(EventParamsInfo epi)
        {
            // The event's first argument is a bool: true pauses, false resumes.
            bool pause = epi.GetObjectAtIndex<bool>(0);
            if (pause)
            {
                Pause();
            } else
            {
                UnPause();
            }
        }

        private void OnDestroy()
        {
            // Removes every registration for this listener, including pausedState from Start.
            KoEvents.RemoveListener(this);
        }
    }
}
