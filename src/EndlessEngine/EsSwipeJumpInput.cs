/*
 * Swipe detector that turns an upward swipe into Jump and a downward swipe into Duck on the input
 * manager, after the base handling runs. Awake registers it as swipe_jump and disables it, so it
 * stays off until it is enabled by name.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsSwipeJumpInput : KoSwipeInput, EsIInput
	{
		public const string INPUT_NAME = "swipe_jump";
		
		private void OnDestroy()
		{
			UnregisterInput();
		}
		
		private void Awake()
		{
			RegisterInput();
			Disable();
		}

		protected override void SwipeUp()
		{
			base.SwipeUp ();
			EsInputManager.Instance.Jump ();
		}

		protected override void SwipeDown()
		{
			base.SwipeDown ();
			EsInputManager.Instance.Duck ();
		}
		
		public void RegisterInput()
		{
			EsInputManager.Instance.RegisterInput(INPUT_NAME, this);
		}
		
		public void UnregisterInput()
		{
			EsInputManager.Instance.UnregisterInput(INPUT_NAME);
		}
		
		public void Disable()
		{
			enabled = false;
		}
		
		public void Enable()
		{
			enabled = true;
		}
		
		public void Stop()
		{
			
		}
		
		public bool IsEnabled()
		{
			return enabled;
		}
	}
}
