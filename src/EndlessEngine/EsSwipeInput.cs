/*
 * Swipe detector that passes left and right swipes to the input manager after the base handling
 * runs. Awake registers it under the name swipe and disables it, so it stays off until it is
 * enabled by name; OnDestroy unregisters it.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsSwipeInput : KoSwipeInput, EsIInput
	{
		public const string INPUT_NAME = "swipe";
		
		private void OnDestroy()
		{
			UnregisterInput();
		}
		
		private void Awake()
		{
			RegisterInput();
			Disable();
		}

		protected override void SwipeLeft ()
		{
			base.SwipeLeft ();
			EsInputManager.Instance.SwipeLeft ();
		}

		protected override void SwipeRight ()
		{
			base.SwipeRight ();
			EsInputManager.Instance.SwipeRight ();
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
