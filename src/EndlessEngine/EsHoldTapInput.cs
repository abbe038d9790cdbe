/*
 * Turns a press held past a delay into repeated HoldJump calls for the input manager, and sends
 * StopJump on release. When a drag begins, or when the player jumps or ducks, _canHold is cleared
 * so the hold loop ends. Only OnEndDrag sets it back to true. Unlike the other inputs, this one
 * registers in Start, after creating the coroutine that Disable needs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PrideLin;
using UnityEngine.EventSystems;

namespace EndlessEngine
{
	public class EsHoldTapInput : MonoBehaviour, EsIJumper, EsIDucker, EsIInput, 
		IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IEndDragHandler
	{

		public const string INPUT_NAME = "hold_tap";
		
		[SerializeField]
		private float _delay = 0.5f;
		/// <summary>
		/// Created in Start before Disable, which stops it.
		/// </summary>
		private KoCoroutine _holdCoroutine;
		private bool _canHold;

		void OnDestroy()
		{
			UnregisterInput();
		}
		
		void Start () 
		{
			_canHold = true;
			_holdCoroutine = new KoCoroutine( this );
			RegisterInput();
			Disable();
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
			_holdCoroutine.Start( Hold(), true );
		}

		public void OnPointerUp( PointerEventData pEventData )
		{
			_holdCoroutine.Stop();
			KoSingleton<EsInputManager>.Instance.StopJump( false );
		}

		/// <summary>
		/// _canHold is checked only after the delay and before each repeat, so a drag that starts
		/// during the delay means no HoldJump is sent.
		/// </summary>
		private IEnumerator Hold()
		{
			yield return new WaitForSeconds( _delay );
			while( _canHold )
			{
				KoSingleton<EsInputManager>.Instance.HoldJump( false );
				yield return new WaitForFixedUpdate();
			}
		}

		public void Disable()
		{
			enabled = false;
			_holdCoroutine.Stop();
		}
		
		public void Enable()
		{
			enabled = true;
		}

		public void Stop()
		{
			_holdCoroutine.Stop();
		}

		public void OnBeginDrag( PointerEventData pEventData )
		{
			_canHold = false;
		}

		public void OnEndDrag( PointerEventData pEventData )
		{
			_canHold = true;
		}

		/// <summary>
		/// Called as the jumper. It ends any hold, and holding stays off until the next OnEndDrag.
		/// </summary>
		public void Jump()
		{
			_holdCoroutine.Stop();
			_canHold = false;
		}

		/// <summary>
		/// Left empty; this input reacts only to Jump and Duck.
		/// </summary>
		public void HoldJump()
		{
		}

		public void StopJump()
		{
		}

		public void Duck()
		{
			_holdCoroutine.Stop();
			_canHold = false;
		}

		public bool IsEnabled()
		{
			return enabled;
		}
	}
}
