/*
 * Makes a trail renderer follow the pointer: the mouse while its left button is held when there
 * are no touches, otherwise the first touch. It registers in Awake and disables itself in Start,
 * so an enable that arrives before Start is undone.
 */
using UnityEngine;

namespace EndlessEngine
{
	public class EsSliceRenderer : MonoBehaviour, EsIInput
	{
		public const string INPUT_NAME = "slice renderer";
		
		[SerializeField] private TrailRenderer _trailRenderer;
		[SerializeField] private Camera _camera;
	
		private Transform _trailRendererTansform;
		
		private void Awake()
		{
			RegisterInput();
		}

		private void Start()
		{
			_trailRendererTansform = _trailRenderer.transform;
			Disable();
		}
		
		private void Update()
		{	
			if (Input.touchCount == 0)
			{
				if (Input.GetMouseButton (0))
				{
					// The screen point has z = 0, so ScreenToWorldPoint returns a point at the
					// camera's depth; adding Vector3.forward then moves it one world unit along z.
					_trailRendererTansform.transform.position =  _camera.ScreenToWorldPoint(Input.mousePosition) + Vector3.forward;
				}
			}
			else
			{
				Touch touch = Input.GetTouch(0);
				_trailRendererTansform.transform.position =  _camera.ScreenToWorldPoint(touch.position) + Vector3.forward;
			}
		}

		private void OnDestroy()
		{
			UnregisterInput();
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
