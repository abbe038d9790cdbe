/*
 * Turns arrow keys and space into input-manager actions each frame, and registers itself under the
 * name keyboard from Start until it is destroyed. Unlike the other sources it is not disabled at
 * start; Disable clears enabled, which stops Unity from calling Update.
 */
using UnityEngine;

namespace EndlessEngine
{
	public class EsKeyboardInput : MonoBehaviour, EsIInput
	{
		public const string INPUT_NAME = "keyboard";
		
		private void Start()
		{
			RegisterInput();
		}
		
		private void OnDestroy()
		{
			UnregisterInput();
		}
		
		public void Disable()
		{
			enabled = false;
		}
		
		public void Enable()
		{
			enabled = true;
		}
		
		public void RegisterInput()
		{
			EsInputManager.Instance.RegisterInput(INPUT_NAME, this);
		}
		
		public void UnregisterInput()
		{
			EsInputManager.Instance.UnregisterInput(INPUT_NAME);
		}

		private void Update()
		{
			EsInputManager inputManager = EsInputManager.Instance;

			if (Input.GetKeyDown(KeyCode.UpArrow))
				inputManager.Jump ();

			// GetKey is also true on the frame of the press, so that first frame sends both Jump
			// and HoldJump.
			if (Input.GetKey(KeyCode.UpArrow))
				inputManager.HoldJump ();

			if (Input.GetKeyUp(KeyCode.UpArrow))
				inputManager.StopJump ();

			if (Input.GetKeyDown (KeyCode.DownArrow))
				inputManager.Duck ();

			if (Input.GetKeyDown (KeyCode.LeftArrow))
				inputManager.SwipeLeft ();

			if (Input.GetKeyDown (KeyCode.RightArrow))
				inputManager.SwipeRight ();

			if (Input.GetKeyDown (KeyCode.Space))
				inputManager.SwipeRight ();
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
