/*
 * Asset holding a serialized list of stat names, edited through list-style members; OnEnable
 * creates the list when it was deserialized as null.
 */
namespace EndlessEngine {
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class EsStatsDatabase : ScriptableObject {
#region VARIABLES
	[SerializeField]
    private List<string> statsList;
#endregion

#region PROPERTIES
    public int Count {
      get { return statsList.Count; }
    }
#endregion

#region PUBLIC_FUNCTIONS
	private void OnEnable() {
		if(statsList == null) {
			statsList = new List<string>();
		}
	}

    public void Add(string stat) {
      // Duplicates are allowed; Remove deletes only the first match.
      statsList.Add(stat);
    }

    public void Remove(string stat) {
      statsList.Remove(stat);
    }

    public void RemoveAt(int index) {
      statsList.RemoveAt(index);
    }

    public string Stat(int index) {
      return statsList.ElementAt(index);
    }

    public void SortAlphabeticallyAtoZ() {
      // Culture-aware ordering; a null entry sorts first.
      statsList.Sort((x, y) => string.Compare(x, y));
    }

    public void Clear() {
      statsList.Clear();
    }
#endregion
  }
}
