using UnityEngine;
using System;
using PrideLin;

namespace EndlessEngine
{
	public class EsStepIncreaser : MonoBehaviour
	{
		[SerializeField]
		private float[] _steps;
		private int _currentIndex;

		public System.Action<int, float> UpdateValue { get; set; }

		public void Stop()
		{
			_currentIndex = 0;
			UpdateValue = null;
		}

		/// <summary>
		/// Advances one step when pValue reaches the next threshold; with steps {0,5,10} and
		/// value 6, index goes 0 to 1. Stops at the last index.
		/// </summary>
		public void OnValueUpdated( float pValue )
		{
			if( _currentIndex >= _steps.Length - 1 || _steps[ _currentIndex + 1 ] > pValue )
			{
				return;
			}

			_currentIndex++;
			// Throws if no handler is set, since UpdateValue is not null-checked.
			UpdateValue( _currentIndex, pValue );
		}
	}
}
