/*
 * Asset that stores rewards in a serialized list and exposes list operations for editing it.
 * OnEnable creates the list when deserialization left it null, so the other members can assume it
 * exists.
 */
namespace EndlessEngine {
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class EsRewardDatabase : ScriptableObject {
#region VARIABLES
	[SerializeField]
    private List<EsReward> rewardList;
#endregion

#region PROPERTIES
    public int Count {
      get { return rewardList.Count; }
    }
#endregion

#region PUBLIC_FUNCTIONS
	private void OnEnable() {
		if(rewardList == null) {
			rewardList = new List<EsReward>();
		}
	}

    public void Add(EsReward reward) {
      rewardList.Add(reward);
    }

    public void Remove(EsReward reward) {
      rewardList.Remove(reward);
    }

    public void RemoveAt(int index) {
      rewardList.RemoveAt(index);
    }

    public EsReward reward(int index) {
      // Throws for an index outside 0 to Count - 1.
      return rewardList.ElementAt(index);
    }

    public void SortAlphabeticallyAtoZ() {
      // Orders by rewardId using culture-aware comparison; a null id sorts first.
      rewardList.Sort((x, y) => string.Compare(x.rewardId, y.rewardId));
    }

    public void Clear() {
      rewardList.Clear();
    }
#endregion
  }
}
