/*
 * Central dispatcher between input sources and gameplay handlers. Sources call the action methods
 * such as SwipeLeft, Jump and Tap. Each action goes to InputAuthority when one is set and the call
 * is not forced; otherwise it invokes the handlers subscribed through the Register methods, but
 * only while _enabled is true. A separate registry maps names to EsIInput sources, so they can be
 * enabled, disabled or stopped by name or all at once. Disable turns dispatch off for a set time
 * through a coroutine run on a MonoBehaviour the caller supplies.
 */
using UnityEngine;
using System;
using PrideLin;
using System.Collections;
using System.Collections.Generic;

namespace EndlessEngine
{
	public class EsInputManager : KoSingleton<EsInputManager>
	{
		/// <summary>
		/// When set, non-forced actions go here instead of to the local handlers.
		/// </summary>
		public EsIInputAuthority InputAuthority { get; set; }
		/// <summary>
		/// Stopped after a locally dispatched swipe, jump or duck.
		/// </summary>
		public EsDoubleTapInput DoubleTapInput { get; set; }

		/// <summary>
		/// Source registry keyed by name, such as keyboard or swipe; each name can be registered
		/// once at a time.
		/// </summary>
		private Dictionary<string, EsIInput> _inputs = new Dictionary<string, EsIInput>();
		
		/// <summary>
		/// Multicast delegates: each Register call adds the handler's methods, so a handler
		/// registered twice fires twice until it is unregistered twice.
		/// </summary>
		private Action _onSwipeLeft;
		private Action _onSwipeRight;
		private Action _onJump;
		private Action _onHoldJump;
		private Action _onStopJump;
		private Action _onDuck;
		private Action<Vector3> _onBounce;
		private Action _onBeginDrag;
		private Action<Vector2> _onDrag;
		private Action _onEndDrag;
		
		private KoCoroutine _disableCoroutine;

		private Action _onTap;
		private Action _onDoubleTap;
		
		private Action<Vector3> _onTilt;

		/// <summary>
		/// Starts false, so no handler runs until Enabled is set or a Disable timer finishes.
		/// </summary>
		private bool _enabled;

		public bool Enabled
		{
			get{ return _enabled; }
			set{ _enabled = value; }
		}
		
		public void RegisterSwiper(EsISwiper pSwiper)
		{
			_onSwipeLeft += pSwiper.SwipeLeft;
			_onSwipeRight += pSwiper.SwipeRight;
		}
		
		public void UnregisterSwiper(EsISwiper pSwiper)
		{
			_onSwipeLeft -= pSwiper.SwipeLeft;
			_onSwipeRight -= pSwiper.SwipeRight;
		}
		
		public void RegisterJumper(EsIJumper pJumper)
		{
			_onJump += pJumper.Jump;
			_onHoldJump += pJumper.HoldJump;
			_onStopJump += pJumper.StopJump;
		}
		
		public void UnregisterJumper(EsIJumper pJumper)
		{
			_onJump -= pJumper.Jump;
			_onHoldJump -= pJumper.HoldJump;
			_onStopJump -= pJumper.StopJump;
		}
		
		public void RegisterDucker(EsIDucker pDucker)
		{
			_onDuck += pDucker.Duck;
		}
		
		public void UnregisterDucker(EsIDucker pDucker)
		{
			_onDuck -= pDucker.Duck;
		}
		
		public void RegisterBouncer(EsIBouncer pBouncer)
		{
			_onBounce += pBouncer.Bounce;
		}
		
		public void UnregisterBouncer(EsIBouncer pBouncer)
		{
			_onBounce -= pBouncer.Bounce;
		}
		
		public void RegisterDragHandler(EsIDragHandler pDragHandler)
		{
			_onBeginDrag += pDragHandler.BeginDrag;
			_onDrag += pDragHandler.Drag;
			_onEndDrag += pDragHandler.EndDrag;
		}
		
		public void UnregisterDragHandler(EsIDragHandler pDragHandler)
		{
			_onBeginDrag -= pDragHandler.BeginDrag;
			_onDrag -= pDragHandler.Drag;
			_onEndDrag -= pDragHandler.EndDrag;
		}

		public void RegisterTapHandler(EsITapHandler pTapHandler)
		{
			_onTap += pTapHandler.Tap;
		}

		public void UnregisterTapHandler(EsITapHandler pTapHandler)
		{
			_onTap -= pTapHandler.Tap;
		}

		public void RegisterDoubleTapHandler(EsIDoubleTapHandler pDoubleTapHandler)
		{
			_onDoubleTap += pDoubleTapHandler.DoubleTap;
		}
		
		public void UnregisterDoubleTapHandler(EsIDoubleTapHandler pDoubleTapHandler)
		{
			_onDoubleTap -= pDoubleTapHandler.DoubleTap;
		}

		public void RegisterTiltHandler (EsITiltHandler pTiltHandler)
		{
			_onTilt += pTiltHandler.Tilt;
		}

		public void UnregisterTiltHandler (EsITiltHandler pTiltHandler)
		{
			_onTilt -= pTiltHandler.Tilt;
		}

		/// <summary>
		/// pForce bypasses the authority but still requires _enabled.
		/// </summary>
		public void SwipeLeft(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.SwipeLeft();
				return;
			}
			else
			{
				if (_enabled && _onSwipeLeft != null)
					_onSwipeLeft();
			}
			if (DoubleTapInput != null){
				DoubleTapInput.Stop ();
			}
		}

		public void SwipeRight(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.SwipeRight();
				return;
			}
			else
			{
				if (_enabled && _onSwipeRight != null)
					_onSwipeRight();
			}
			if (DoubleTapInput != null){
				DoubleTapInput.Stop ();
			}
		}
		
		public void Jump(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.Jump();
				return;
			}
			else
			{
				if (_enabled && _onJump != null)
					_onJump();
			}
			if (DoubleTapInput != null){
				DoubleTapInput.Stop ();
			}
		}
		
		/// <summary>
		/// Held-jump, stop-jump, bounce, drag and tap actions follow the same routing but never
		/// stop the double-tap input.
		/// </summary>
		public void HoldJump(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.HoldJump();
			}
			else
			{
				if (_enabled && _onHoldJump != null)
					_onHoldJump();
			}
		}
		
		public void StopJump(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.StopJump();
			}
			else
			{
				if (_enabled && _onStopJump != null)
					_onStopJump();
			}
		}
		
		public void Duck(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.Duck();
				return;
			}
			else
			{
				if (_enabled && _onDuck != null)
					_onDuck();
			}
			if (DoubleTapInput != null){
				DoubleTapInput.Stop ();
			}
		}
		
		public void Bounce(Vector3 pPoint, bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.Bounce(pPoint);
			}
			else
			{
				if (_enabled && _onBounce != null)
					_onBounce(pPoint);
			}
		}
		
		public void BeginDrag(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.BeginDrag();
			}
			else
			{
				if (_enabled && _onBeginDrag != null)
					_onBeginDrag();
			}
		}
		
		public void Drag(Vector2 pDelta, bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.Drag(pDelta);
			}
			else
			{
				if (_enabled && _onDrag != null)
					_onDrag(pDelta);
			}
		}
		
		public void EndDrag(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.EndDrag();
			}
			else
			{
				if (_enabled && _onEndDrag != null)
					_onEndDrag();
			}
		}

		public void Tap(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.Tap();
			}
			else
			{
				if (_enabled && _onTap != null)
					_onTap();
			}
		}

		public void DoubleTap(bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
				InputAuthority.DoubleTap();
			}
			else
			{
				if (_enabled && _onDoubleTap != null)
					_onDoubleTap();
			}
		}

		public void Tilt(Vector3 pTiltValue, bool pForce = false)
		{
			if (!pForce && InputAuthority != null)
			{
			}
			else
			{
				if (_enabled && _onTilt != null)
					_onTilt(pTiltValue);
			}
		}
		
		/// <summary>
		/// A second call stops the running timer and starts a new one, so the latest duration wins:
		/// Disable(2) followed half a second later by Disable(1) re-enables one second after the
		/// second call.
		/// </summary>
		public void Disable(float pTime, MonoBehaviour pLauncher)
		{
			if (_disableCoroutine != null)
			{
				_disableCoroutine.Stop();
			}
			_disableCoroutine = new KoCoroutine(pLauncher);
			_disableCoroutine.Start(DisableCoroutine(pTime), true);
		}
		
		private IEnumerator DisableCoroutine(float pTime)
		{
			// Ends by setting _enabled to true even if it was false before Disable was called.
			_enabled = false;
			yield return new WaitForSeconds(pTime);
			_enabled = true;
		}
		
		/// <summary>
		/// Dictionary.Add throws ArgumentException for a name already present, so a source must
		/// unregister before another registers under the same name.
		/// </summary>
		public void RegisterInput(string pInputName, EsIInput pInput)
		{
			_inputs.Add(pInputName, pInput);
		}
		
		/// <summary>
		/// Removing an unknown name does nothing.
		/// </summary>
		public void UnregisterInput(string pInputName)
		{
			_inputs.Remove(pInputName);
		}
		
		/// <summary>
		/// Unknown names are ignored here and in DisableInput, and IsInputEnabled reports false for
		/// them.
		/// </summary>
		public void EnableInput(string pInputName)
		{
			if (_inputs.ContainsKey(pInputName))
				_inputs[pInputName].Enable();
		}
		
		public void DisableInput(string pInputName)
		{
			if (_inputs.ContainsKey(pInputName))
				_inputs[pInputName].Disable();
		}
		
		public void EnableAllInputs()
		{
			foreach (KeyValuePair<string, EsIInput> kvp in _inputs)
			{
				kvp.Value.Enable();
			}
		}
		
		public void DisableAllInputs()
		{
			foreach (KeyValuePair<string, EsIInput> kvp in _inputs)
			{
				kvp.Value.Disable();
			}
		}
		
		public void StopInputs()
		{
			foreach (KeyValuePair<string, EsIInput> kvp in _inputs)
			{
				kvp.Value.Stop();
			}
		}
		
		public bool IsInputEnabled(string pInputName)
		{
			bool enabled = false;

			if (_inputs.ContainsKey(pInputName))
				enabled = _inputs[pInputName].IsEnabled();

			return enabled;
		}
	}
}
