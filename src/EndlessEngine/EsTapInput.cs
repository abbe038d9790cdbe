/*
 * Sends a Tap to the input manager for each pointer click the event system reports on this object.
 * Start registers it as tap and disables it; the event system delivers clicks only to enabled
 * components, so taps are ignored until it is enabled by name.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace EndlessEngine
{
	public class EsTapInput : MonoBehaviour, EsIInput , IPointerClickHandler
	{
		public const string INPUT_NAME = "tap";
		
		private void OnDestroy()
		{
			UnregisterInput();
		}
		
		private void Start()
		{
			RegisterInput();
			Disable();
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

		public void OnPointerClick(PointerEventData eventData)
		{
			EsInputManager.Instance.Tap ();
		}

		public bool IsEnabled()
		{
			return enabled;
		}
	}
}
