/*
 * Serializable list of ints for next zones; the copy constructor builds a new list, so editing the
 * copy leaves the original list untouched.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EndlessEngine
{
	[System.Serializable]
	public class EsNextZone
	{
		[SerializeField]
		List<int> _nextZones = new List<int>();

		public EsNextZone()
		{
			_nextZones = new List<int>();
		}

		public EsNextZone(EsNextZone pOriginal)
		{
			_nextZones = new List<int>(pOriginal.NextZones);
		}

		public List<int> NextZones {
			get{
				return _nextZones;
			}
			set{
				_nextZones = value;
			}
		}
	}
}
