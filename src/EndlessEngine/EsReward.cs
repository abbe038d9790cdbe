/*
 * Serializable reward record made of four string ids and a list of items. The default constructor
 * fills in empty strings and an empty list, so a new reward has no null fields. The copy
 * constructor builds new EsRewardItem objects field by field, so editing the copy's items leaves
 * the source's items untouched.
 */
namespace EndlessEngine {
  using UnityEngine;
  using System;
  using System.Collections.Generic;

  [Serializable]
  public class EsReward {
#region VARIABLES
    public string rewardId;
    public string titleId;
    public string iconId;
    public string descriptionId;
    
    public List<EsRewardItem> items;
#endregion

#region CONSTRUCTORS
    public EsReward() {
      rewardId = string.Empty;
      titleId = string.Empty;
      iconId = string.Empty;
      descriptionId = string.Empty;

      items = new List<EsRewardItem>();     
    }

    public EsReward(EsReward oldReward) {
      rewardId = oldReward.rewardId;
      titleId = oldReward.titleId;
      iconId = oldReward.iconId;
      descriptionId = oldReward.descriptionId;
      
      items = new List<EsRewardItem>();

      // oldReward and its items list must be non-null, or this throws.
      for(int i = 0; i < oldReward.items.Count; i++) {
        EsRewardItem ri = new EsRewardItem();
        
        ri.type = oldReward.items[i].type;
        ri.parameter = oldReward.items[i].parameter;
        ri.value = oldReward.items[i].value;

        items.Add(ri);
      }
    }
#endregion
  }
}
