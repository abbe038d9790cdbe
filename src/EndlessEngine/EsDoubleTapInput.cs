/*
 * Detects two touch starts that come close together and reports them to the input manager as a
 * double tap. It registers and disables itself in Awake, then names itself the manager's
 * DoubleTapInput in Start. Update, and so detection, runs only while the component is enabled.
 */
using UnityEngine;
using PrideLin;

namespace EndlessEngine
{
	public class EsDoubleTapInput : MonoBehaviour, EsIInput
	{

		public const string INPUT_NAME = "double_tap";

		[SerializeField]
		private float _doubleTapTime = 0.3f;
		private float _lastTimeTap;
		private int _tapCount;

		void OnDestroy()
		{
			UnregisterInput();
			EsInputManager rInputManager = KoSingleton<EsInputManager>.Instance;
			if( rInputManager != null )
			{
				rInputManager.DoubleTapInput = null;
			}
		}
		
		void Awake()
		{
			RegisterInput();
			Disable();
		}

		void Start() 
		{
			KoSingleton<EsInputManager>.Instance.DoubleTapInput = this;
		}

		public void RegisterInput()
		{
			KoSingleton<EsInputManager>.Instance.RegisterInput( INPUT_NAME, this );
		}
		
		public void UnregisterInput()
		{
			KoSingleton<EsInputManager>.Instance.UnregisterInput( INPUT_NAME );
		}
		
		public void Disable()
		{
			enabled = false;
		}
		
		public void Enable()
		{
			enabled = true;
		}

		void Update()
		{
			// Only the first touch is read, and only its Began phase counts as a tap.
			if( Input.touchCount == 0 )
			{
				return;
			}

			Touch rCurrentTouch = Input.touches[ 0 ];

			switch( rCurrentTouch.phase )
			{
			case TouchPhase.Began :
				Tap();
				break;
			}
		}

		private void Tap()
		{
			// Real time is used, so Time.timeScale does not stretch the window.
			float rCurrentTime = Time.realtimeSinceStartup;
			++_tapCount;

			if( _tapCount >= 2 )
			{
				// Example with a 0.3 window: taps at 1.0 and 1.2 make a double tap. Taps at 1.0
				// and 1.5 reset the count to 1, and 1.5 becomes the first tap of a new pair.
				float rTimeElasped = rCurrentTime - _lastTimeTap;
				if( rTimeElasped <= _doubleTapTime )
				{
					// Resets the counters so a third quick tap starts a new pair instead of firing
					// again.
					Stop();
					KoSingleton<EsInputManager>.Instance.DoubleTap( false );
					return;
				}
				else
				{
					_tapCount = 1;
				}
			}

			_lastTimeTap = rCurrentTime;
		}

		public void Stop()
		{
			_tapCount = 0;
			_lastTimeTap = 0;
		}

		public bool IsEnabled()
		{
			return enabled;
		}
	}
}
