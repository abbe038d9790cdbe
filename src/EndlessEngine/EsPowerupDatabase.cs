/*
 * Asset storing a list of powerups with add, remove, index lookup and sorting, laid out the same
 * way as the mission database.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace EndlessEngine
{
	public class EsPowerupDatabase : ScriptableObject {
		[SerializeField]
		private List<EsPowerup> powerupList;
		
		private void OnEnable () 
	    {
			// Creates the list for a newly made asset so the other members do not hit a null list.
			if (powerupList == null) powerupList = new List<EsPowerup>();
		}
		
		public void Add(EsPowerup powerup) {
			powerupList.Add (powerup);
		}
		
		public void Remove(EsPowerup powerup) {
			powerupList.Remove(powerup);
		}
		
		public void RemoveAt(int index) {
			powerupList.RemoveAt(index);
		}
		
		public int Count {
			get { return powerupList.Count; }
		}
		
		public EsPowerup Powerup(int index) {
			return powerupList.ElementAt(index);
		}
		
		public void SortAlphabeticallyAtoZ()
	    {
			powerupList.Sort(delegate(EsPowerup x, EsPowerup y) {
				// Sorts by powerupId using culture-sensitive string.Compare; null ids come first.
				return string.Compare(x.powerupId, y.powerupId);
			});
		}

		public void Clear() 
	    {
			powerupList.Clear();
		}
	}
}
