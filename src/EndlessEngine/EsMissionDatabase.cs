/*
 * Asset storing an editable, sortable list of missions with index-based access.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EndlessEngine
{
	public class EsMissionDatabase : ScriptableObject {
		[SerializeField]
		private List<EsMission> missionList;
		
		/// <summary>
		/// A newly created asset has no serialized list, so one is made here before Add or Count
		/// can be used.
		/// </summary>
		private void OnEnable () {
			if (missionList == null) missionList = new List<EsMission>();
		}
		
		public void Add(EsMission mission) {
			missionList.Add (mission);
		}
		
		public void Remove(EsMission mission) {
			missionList.Remove(mission);
		}

		public void RemoveAt(int index) {
			missionList.RemoveAt(index);
		}
		
		public int Count {
			get { return missionList.Count; }
		}
		
		public EsMission Mission(int index) {
			// ElementAt throws ArgumentOutOfRangeException for an index outside 0 to Count - 1.
			return missionList.ElementAt(index);
		}
		
		public void SortAlphabeticallyAtoZ() {
			missionList.Sort(delegate(EsMission x, EsMission y) {
				// Orders by missionId using string.Compare, which is culture-sensitive and places
				// null ids first.
				return string.Compare(x.missionId, y.missionId);
			});
		}

		public void Clear()
		{
			missionList.Clear();
		}
	}
}
