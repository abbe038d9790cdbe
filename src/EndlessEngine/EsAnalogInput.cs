/*
 * A virtual joystick that turns a press and drag on its panel into a steering vector for the input
 * manager. A press puts the back joystick under the finger and starts a drag in the manager. Each
 * drag event moves the front knob within the back joystick's radius. It also restarts a coroutine
 * that resends the newest direction on every physics step, so a finger held still keeps steering.
 * Release stops that coroutine, ends the drag and hides the joystick. The component stays
 * registered under "analog" for its whole life but starts disabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PrideLin;
using UnityEngine.EventSystems;

namespace EndlessEngine
{
	public class EsAnalogInput : MonoBehaviour, EsIInput, 
		IPointerDownHandler, IDragHandler, IPointerUpHandler 
	{

		public const string INPUT_NAME = "analog";
		
		[SerializeField]
		private RectTransform _backJoystick;
		[SerializeField]
		private RectTransform _frontJoystick;

		private RectTransform _panel;
		private Vector2 _analogCenter = Vector2.zero;

		private KoCoroutine _dragCoroutine;

		void OnDestroy()
		{
			UnregisterInput();
		}
		
		void Awake()
		{
			RegisterInput();
			_panel = GetComponent<RectTransform>();
			// Created in Awake so that Disable, which runs from Start, can already stop it.
			_dragCoroutine = new KoCoroutine( this );
		}
		
		void Start()
		{
			// Registration happened in Awake, so the manager knows this input while it stays off
			// until Enable is called.
			Disable();
		}
		
		public void Disable()
		{
			enabled = false;
			_backJoystick.gameObject.SetActive( false );
			_dragCoroutine.Stop();
		}
		
		public void Enable()
		{
			enabled = true;
		}
		
		public void RegisterInput()
		{
			KoSingleton<EsInputManager>.Instance.RegisterInput( INPUT_NAME, this );
		}
		
		public void UnregisterInput()
		{
			KoSingleton<EsInputManager>.Instance.UnregisterInput( INPUT_NAME );
		}

		public void OnPointerDown( PointerEventData pEventData )
		{
			_backJoystick.gameObject.SetActive( true );
			// The center of the joystick is at the position of the last touch.
			_analogCenter = pEventData.position;
			// Get real position on screen
			Vector2 rScreenPos = new Vector2( _analogCenter.x / Screen.width, 1 - _analogCenter.y / Screen.height );
			// A screen fraction times the panel size gives the anchored position, with y flipped
			// and negated so it counts down from the top. Example: a touch at (960, 270) on a
			// 1920x1080 screen gives (0.5, 0.75), which on an 800x600 panel becomes (400, -450).
			Vector2 rFinalPos = new Vector2( rScreenPos.x * _panel.rect.width, -rScreenPos.y * _panel.rect.height );
			_backJoystick.anchoredPosition = rFinalPos;
			_frontJoystick.anchoredPosition = Vector2.zero;
			KoSingleton<EsInputManager>.Instance.BeginDrag( false );
		}
		
		public void OnDrag( PointerEventData pEventData )
		{
			// We take the vector from the center of the joystick to the new touch position as current position.
			Vector2 rPos = pEventData.position - _analogCenter;
			// Convert as screen coordinates
			Vector2 rScreenPos = new Vector2( rPos.x / Screen.width, rPos.y / Screen.height );
			// Get real position on screen
			Vector2 rFinalPos = new Vector2( rScreenPos.x * _panel.rect.width, rScreenPos.y * _panel.rect.height );
			// Clamp the pos
			float rMaxDist = _backJoystick.rect.width / 2f;
			// rMaxDist is half the back joystick's width and is the bound passed to KoMath.Clamp,
			// which keeps the knob near the back joystick.
			rFinalPos = KoMath.Clamp( rFinalPos, rMaxDist );
			_frontJoystick.anchoredPosition = rFinalPos;
			// Normalize the final direction between [ -1, 1 ].
			rPos = Vector2.one * rMaxDist;
			// Each axis is divided by rMaxDist to get the stick range. With rMaxDist 100, a knob
			// offset of (50, -100) sends (0.5, -1).
			rScreenPos = new Vector2( rFinalPos.x / rPos.x, rFinalPos.y / rPos.y);
			_dragCoroutine.Start( HoldDrag( rScreenPos ), true );
		}

		public void OnPointerUp( PointerEventData pEventData )
		{
			_dragCoroutine.Stop();
			KoSingleton<EsInputManager>.Instance.EndDrag( false );
			_backJoystick.gameObject.SetActive( false );
		}

		/// <summary>
		/// Sends the same direction after every fixed step until it is stopped or a newer OnDrag
		/// starts it again.
		/// </summary>
		private IEnumerator HoldDrag( Vector2 pDelta )
		{
			while( true )
			{
				yield return new WaitForFixedUpdate();
				KoSingleton<EsInputManager>.Instance.Drag( pDelta, false );
			}
		}

		public void Stop()
		{
			_dragCoroutine.Stop();
		}

		public bool IsEnabled()
		{
			return enabled;
		}
	}
}
