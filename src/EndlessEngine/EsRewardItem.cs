/*
 * Serializable type, parameter and value triple that EsReward holds in its items list; a new item
 * starts with empty strings and a value of 0.
 */
namespace EndlessEngine {
  using System;

  [Serializable]
  public class EsRewardItem {
#region VARIABLES
    public string type;
    public string parameter;
    public float value;
#endregion

#region CONSTRUCTORS
    public EsRewardItem() {
      type = string.Empty;
      parameter = string.Empty;
      value = 0f;
    }
#endregion
  }
}
