/*
 * Wraps the human's Animator with named triggers: one per UdHumanMeat action, plus start, run,
 * death, hit and cower, each name hashed once into a static id. Start builds a two-entry list that
 * picks the cower variant and registers for pausedState events, which pause or resume the
 * animator. OnDestroy removes that listener.
 */
using UnityEngine;
using System.Collections.Generic;
using PrideLin;

namespace UndeadCityRun
{
	public class UdHumanMeatAnimator : KoAnimatorController, KoEventListener
	{
		#region Statics
		
		public static readonly int TRIGGER_START = Animator.StringToHash("Start");
		public static readonly int TRIGGER_WAKE_UP = Animator.StringToHash("WakeUp");
		public static readonly int TRIGGER_GO_LEFT = Animator.StringToHash("GoLeft");
		public static readonly int TRIGGER_GO_RIGHT = Animator.StringToHash("GoRight");
		public static readonly int TRIGGER_JUMP = Animator.StringToHash("Jump");
		public static readonly int TRIGGER_DUCK = Animator.StringToHash("Duck");
		public static readonly int TRIGGER_DIE = Animator.StringToHash("Die");
		public static readonly int TRIGGER_RUN = Animator.StringToHash("Run");
        public static readonly int TRIGGER_COWER = Animator.StringToHash("Cower");
		public static readonly int TRIGGER_HIT = Animator.StringToHash("Hit");
		/// <summary>
		/// Float parameter that selects the cower variant; Cower sets it to 0 or 1.
		/// </summary>
		public static readonly int BLEND_COWER = Animator.StringToHash("Blend");

        #endregion

		#region Attributes

		private KoPlaylistedRandomList<int> _cowerAnimations;
		
		#endregion

		#region Methods

		public void Start()
		{
			// The cower variants are the values 0 and 1, drawn through Next.
			_cowerAnimations = new KoPlaylistedRandomList<int>(new List<int>(new int[]{0,1}));
			KoEvents.RegisterEventListener( "pausedState", this, OnPause );
		}

		public void Begin()
		{
			SetTrigger( TRIGGER_START );
		}

		public void Run()
		{
			SetTrigger( TRIGGER_RUN );
		}

		public void WakeUp()
		{
			SetTrigger( TRIGGER_WAKE_UP );
		}

		public void GoLeft()
		{
			SetTrigger( TRIGGER_GO_LEFT );
		}

		public void GoRight()
		{
			SetTrigger( TRIGGER_GO_RIGHT );
		}
		
		public void Jump()
		{
			SetTrigger( TRIGGER_JUMP );
		}
		
		public void Duck()
		{
			SetTrigger( TRIGGER_DUCK );
		}

		public void Die()
		{
			SetTrigger( TRIGGER_DIE );
            // Both triggers are set, so the controller receives death and hit together.
            SetTrigger(TRIGGER_HIT);
		}

		public void Cower()
		{
            // Set before the trigger, so the chosen blend is in place when the cower state starts.
            SetFloat(BLEND_COWER, _cowerAnimations.Next());

            SetTrigger( TRIGGER_COWER );
		}

		private void OnPause( EventParamsInfo epi)
		{
			// The first event argument is the paused flag: true pauses and false resumes.
			bool pause = epi.GetObjectAtIndex<bool>( 0 );

			if ( pause )
			{
				Pause();
			}
			else
			{
				UnPause();
			}
		}

		private void OnDestroy()
		{
			// Unregisters so that pause events no longer reach this object after it is destroyed.
			KoEvents.RemoveListener(this);
		}

		#endregion
	}
}
