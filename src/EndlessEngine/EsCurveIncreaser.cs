/*
 * Drives a float from a minimum to a maximum and sends it to a single listener every frame. It
 * holds the minimum for a start delay, then ramps along an AnimationCurve over a set duration,
 * then sends the maximum forever. The values come from the inspector or from Init with a settings
 * object. Start, Init or Reset must create the coroutine wrapper before StartIncrease runs.
 * Enabled pauses the timeline without losing progress, while Dispatch only silences the
 * notifications.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using PrideLin;

namespace EndlessEngine
{
	public class EsCurveIncreaser : MonoBehaviour
	{
		/** Minimum value to apply. */
		[SerializeField]
		private float _min;

		/** Maximum value ot apply. */
		[SerializeField]
		private float _max;

		/** Delay before starting to increase. */
		[SerializeField]
		private float _startDelay;

		/** How long should it takes from start to end. */
		[SerializeField]
		private float _duration;

		/** Customize the progression. */
		[SerializeField]
		private AnimationCurve _increaseCurve;

		private KoCoroutine _increaseCoroutine;

		/// <summary>
		/// Set by Init so that a later Start keeps any Enabled or Dispatch value chosen after Init.
		/// </summary>
		private bool _initialized;

		private float _value;

		public System.Action<float> UpdateValue { get; set; }

		public float CurrentValue
		{
			get
			{
				return _value;
			}
		}

		public bool Enabled
		{
			get;
			set;
		}

		public bool Dispatch
		{
			get;
			set;
		}

		private void Start ()
		{
			if( !_initialized )
			{
				Enabled = true;
				Dispatch = true;
			}
			if( _increaseCoroutine == null )
			{
				_increaseCoroutine = new KoCoroutine( this );
			}
		}

		/// <summary>
		/// Also clears the listener, so UpdateValue has to be assigned again before a restart.
		/// </summary>
		public void Stop()
		{
			_increaseCoroutine.Stop();
			UpdateValue = null;
		}

		/// <summary>
		/// Zeroes the range, the delay and the duration, but keeps the curve, Enabled and Dispatch.
		/// </summary>
		public void Reset()
		{
			UpdateValue = null;
			_value = 0;
			_min = 0;
			_max = 0;
			_startDelay = 0;
			_duration = 0;
			if( _increaseCoroutine != null )
			{
				_increaseCoroutine.Stop();
			}
			_increaseCoroutine = new KoCoroutine( this );
		}

		public void Init( EsCurveIncreaserSettings pSettings )
		{
			_min = pSettings.Min;
			_max = pSettings.Max;

			_startDelay = pSettings.StartDelay;
			_duration = pSettings.Duration;

			// Keeps the settings' AnimationCurve object itself, so later edits to that curve
			// change this ramp.
			_increaseCurve = pSettings.IncreaseCurve;
			_initialized = true;

			if( _increaseCoroutine != null )
			{
				_increaseCoroutine.Stop();
			}
			_increaseCoroutine = new KoCoroutine( this );

			Enabled = true;
			Dispatch = true;
		}

		public void StartIncrease()
		{
			_increaseCoroutine.Start( Increase(), true );
		}

		private IEnumerator Increase()
		{
			_value = _min;
			if( Enabled )
			{
				Notify( _value );
			}

			float time = _startDelay;

			// time only goes down while Enabled is true, so disabling freezes the delay instead of
			// skipping it.
			while( time > 0 )
			{
				if( Enabled )
				{
					Notify( _value );
					time -= Time.deltaTime;
				}

				yield return null;
			}

			time = _duration;

			// With a duration of 0 this loop is skipped and the value jumps straight to _max.
			while( time > 0 )
			{
				if( Enabled )
				{
					// The fraction 1 - time / _duration rises from 0 toward 1. Example: min 10,
					// max 20 and duration 4 with 1 second left give 0.75, which a linear curve
					// turns into 17.5.
					_value = _min + ( _max - _min ) * _increaseCurve.Evaluate( 1 - time / _duration );

					Notify( _value );

					time -= Time.deltaTime;
				}

				yield return null;
			}

			// Set here because the last ramp frame usually stops short of a fraction of 1.
			_value = _max;

			while( true )
			{
				if( Enabled )
				{
					Notify( _value );
				}

				yield return null;
			}
		}

		/// <summary>
		/// Sends nothing while Dispatch is false. With no listener it logs a warning on each call,
		/// which is every frame while Enabled is true.
		/// </summary>
		private void Notify( float pValue )
		{
			if( Dispatch )
			{
				if( UpdateValue != null )
				{
					UpdateValue( _value );
				}
				else
				{
					Debug.LogWarning( "No one to notify" );
				}
			}
		}
	}

	/// <summary>
	/// A serializable set of ramp values passed to Init. Its curve starts as an empty
	/// AnimationCurve, not null.
	/// </summary>
	[System.Serializable]
	public class EsCurveIncreaserSettings
	{
		/** Minimum value to apply. */
		[SerializeField]
		private float _min;

		/** Maximum value ot apply. */
		[SerializeField]
		private float _max;

		/** Delay before starting to increase. */
		[SerializeField]
		private float _startDelay;

		/** How long should it takes from start to end. */
		[SerializeField]
		private float _duration;

		/** Customize the progression. */
		[SerializeField]
		private AnimationCurve _increaseCurve = new AnimationCurve();

		public float Min
		{
			get
			{
				return _min;
			}
			set
			{
				_min = value;
			}
		}

		public float Max
		{
			get
			{
				return _max;
			}
			set
			{
				_max = value;
			}
		}

		public float StartDelay
		{
			get
			{
				return _startDelay;
			}
			set
			{
				_startDelay = value;
			}
		}

		public float Duration
		{
			get
			{
				return _duration;
			}
			set
			{
				_duration = value;
			}
		}

		public AnimationCurve IncreaseCurve
		{
			get
			{
				return _increaseCurve;
			}
			set
			{
				_increaseCurve = value;
			}
		}
	}
}
