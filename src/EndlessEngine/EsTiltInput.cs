/*
 * Reads the device accelerometer every physics step and passes it to the input manager as a tilt,
 * optionally mirrored on x. Awake registers it as tiltInput and disables it, which stops
 * FixedUpdate until it is enabled by name.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsTiltInput : MonoBehaviour, EsIInput
	{
		public const string INPUT_NAME = "tiltInput";
		
		[SerializeField] bool flipInputAxis;
		
		private void OnDestroy()
		{
			UnregisterInput();
		}
		
		private void Awake()
		{
			RegisterInput();
			Disable();
		}

		private Vector3 FlipInputAxisIfNeeded(Vector3 input)
		{
			if (flipInputAxis)
			{
				// With flipping on, (0.3, -0.9, 0.1) becomes (-0.3, -0.9, 0.1).
				input.x *= -1f;
			}
			return input;
		}

		private void FixedUpdate()
		{
			Vector3 input = Input.acceleration;
			input = FlipInputAxisIfNeeded(input);

			EsInputManager.Instance.Tilt(input);
		}

		public void RegisterInput()
		{
			EsInputManager.Instance.RegisterInput(INPUT_NAME, this);
		}
		
		public void UnregisterInput()
		{
			EsInputManager.Instance.UnregisterInput(INPUT_NAME);
		}
		
		public void Enable()
		{
			enabled = true;
		}
		
		public void Disable()
		{
			enabled = false;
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
