/*
 * Turns the first touch into at most one swipe event per touch. Start converts percentages of the
 * screen size into pixel thresholds. On each Moved or Ended phase, the distance from the touch's
 * start point is tested against those thresholds, and the winning axis raises left, right, up or
 * down. Once a swipe fires, _hasRiseEvent ignores the rest of the touch until the next Began.
 * Listeners attach through the properties or RegisterObserver, and subclasses can hook OnStart,
 * OnEnd and the Swipe methods.
 */
using System;
using UnityEngine;

namespace PrideLin
{
	public class KoSwipeInput:MonoBehaviour
	{
		[SerializeField]
		private Vector2 _percentageDrag = Vector2.zero;
		protected Vector2 _drag = Vector2.zero;
		protected Vector2 _accumulatedDrag = Vector2.zero;
		private Vector2 _startPosition = Vector2.zero;
		private bool _hasRiseEvent;
		private Action _onSwipeLeft;
		private Action _onSwipeRight;
		private Action _onSwipeUp;
		private Action _onSwipeDown;

		public Action OnSwipeLeft
		{
			get{return _onSwipeLeft;}
			set { _onSwipeLeft = value; }
		}

		public Action OnSwipeRight
		{
			get{return _onSwipeRight;}
			set { _onSwipeRight = value; }
		}

		public Action OnSwipeUp
		{
			get{return _onSwipeUp;}
			set { _onSwipeUp = value; }
		}

		public Action OnSwipeDown
		{
			get{return _onSwipeDown;}
			set { _onSwipeDown = value; }
		}

		protected virtual void Start()
		{
			// Thresholds are percentages of the screen size: on a 1080x1920 screen with
			// _percentageDrag (10, 5), _drag becomes (108, 96).
			_drag.x = Screen.width * _percentageDrag.x / 100;
			_drag.y = Screen.height * _percentageDrag.y / 100;

			// A zero or negative axis copies the other, so setting one percentage gives both axes
			// the same pixel threshold; if both are zero, both stay zero.
			if(_drag.x <= 0)
			{
				_drag.x = _drag.y;
			}
			
			if(_drag.y <= 0)
			{
				_drag.y = _drag.x;
			}
		}

		public void RegisterObserver(KoISwipeObserver pSwipeObserver)
		{
			// Uses += so several observers can share one input. Unregister with the same object to
			// remove its handlers; assigning a property directly replaces every handler on it.
			OnSwipeLeft += pSwipeObserver.OnSwipeLeft;
			OnSwipeRight += pSwipeObserver.OnSwipeRight;
			OnSwipeUp += pSwipeObserver.OnSwipeUp;
			OnSwipeDown += pSwipeObserver.OnSwipeDown;
		}
		
		public void UnregisterObserver(KoISwipeObserver pSwipeObserver)
		{
			OnSwipeLeft -= pSwipeObserver.OnSwipeLeft;
			OnSwipeRight -= pSwipeObserver.OnSwipeRight;
			OnSwipeUp -= pSwipeObserver.OnSwipeUp;
			OnSwipeDown -= pSwipeObserver.OnSwipeDown;
		}
		
		private void Update()
		{
			if(Input.touchCount == 0)
			{
				return;
			}
			
			Touch swipeTouch = Input.touches[0];
			
			switch(swipeTouch.phase)
			{
			
			case TouchPhase.Began:
				// Only the first touch is read; Began clears the one-event flag and records the
				// point that distances are measured from.
				_hasRiseEvent = false;
				_startPosition = swipeTouch.position;
				OnStart();
				break;
			
			case TouchPhase.Moved:
				if(_hasRiseEvent)
				{
					return;
				}
				
				CheckSwipe(swipeTouch.position);
				break;
			
			// An Ended touch that already raised a swipe returns here, so OnEnd runs only for
			// touches that end without one.
			case TouchPhase.Ended:
				if(_hasRiseEvent)
				{
					return;
				}
				
				CheckSwipe(swipeTouch.position);
				OnEnd();
				break;
			}

		}

		protected virtual void OnStart()
		{}

		protected virtual void OnEnd()
		{}

		/// <summary>
		/// Compares absolute distances from the start point with the per-axis thresholds and raises
		/// at most one axis.
		/// </summary>
		private void CheckSwipe(Vector2 pPosition)
		{
			float horDist 				= Mathf.Abs(pPosition.x - _startPosition.x);
			float verDist 				= Mathf.Abs(pPosition.y - _startPosition.y);
			bool isValidHorDist 		= horDist >= _drag.x;
			bool isValidVerDist 		= verDist >= _drag.y;
			bool isValidSwipe 			= isValidHorDist && isValidVerDist;
		
			float maxValidDist 			= Mathf.Max(horDist, verDist);
			
			// If only one axis passes, that axis wins; if both pass, the longer distance wins, and
			// vertical takes a tie. With thresholds of 100, a move of (150, 120) passes both, and
			// 150 is larger, so it is horizontal.
			if(isValidVerDist)
				if(!isValidSwipe || verDist == maxValidDist)
				{
					OnVertictalSwipe(pPosition);
					return;
				}
			
			if(isValidHorDist)
				if(!isValidSwipe || horDist == maxValidDist)
					OnHorizontalSwipe(pPosition);
			
		}

		private void OnHorizontalSwipe(Vector2 pPosition)
		{
			// A zero offset raises no direction callback, but OnSwipe still marks the touch as
			// handled.
			float distance = pPosition.x - _startPosition.x;
			
			if(distance > 0)
			{
				SwipeRight();
			}
			else if(distance < 0)
			{
				SwipeLeft();
			}
			
			OnSwipe();
			
		}
		
		private void OnVertictalSwipe(Vector2 pPosition)
		{
			float distance = pPosition.y - _startPosition.y;
			
			if(distance > 0)
			{
				SwipeUp();
			}
			else if(distance < 0)
			{
				SwipeDown();
			}
			
			OnSwipe();
			
		}

		private void Check()
		{
			if(Mathf.Abs(_accumulatedDrag.x) >= _drag.x)
			{
				OnHorizontalSwipe();
			}
			else if(Mathf.Abs(_accumulatedDrag.y) >= _drag.y)
			{
				OnVertictalSwipe();
			}
			
		}
		
		private void OnHorizontalSwipe()
		{
			if(_accumulatedDrag.x > 0)
			{
				SwipeRight();
			}
			else if(_accumulatedDrag.x < 0)
			{
				SwipeLeft();
			}
			
			OnSwipe();
			
		}
		
		private void OnVertictalSwipe()
		{
			if(_accumulatedDrag.y > 0)
			{
				SwipeUp();
			}
			else if(_accumulatedDrag.y < 0)
			{
				SwipeDown();
			}
			
			OnSwipe();
			
		}
		
		/// <summary>
		/// Setting _hasRiseEvent makes later Moved and Ended phases of the same touch return early
		/// until the next Began.
		/// </summary>
		private void OnSwipe()
		{
			_accumulatedDrag = Vector2.zero;
			_hasRiseEvent = true;
		}

		protected virtual void SwipeLeft()
		{
			if(_onSwipeLeft != null)
			{
				_onSwipeLeft();
			}
		}

		protected virtual void SwipeRight()
		{
			if(_onSwipeRight != null)
			{
				_onSwipeRight();
			}
		}

		protected virtual void SwipeUp()
		{
			if(_onSwipeUp != null)
			{
				_onSwipeUp();
			}
		}

		protected virtual void SwipeDown()
		{
			if(_onSwipeDown != null)
			{
				_onSwipeDown();
			}
		}
	}
}
