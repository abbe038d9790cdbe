/*
 * Asset holding a serialized list of store products, edited through list-style members. OnEnable
 * creates the list when deserialization left it null. Products can be fetched by position or by
 * store id.
 */
namespace EndlessEngine {
  using UnityEngine;
  using System;
  using System.Collections.Generic;
  using System.Linq;

  public class EsStoreProductDatabase : ScriptableObject {
#region VARIABLES
	[SerializeField]
    private List<EsStoreProduct> storeProductList;
#endregion

#region PROPERTIES
    public int Count {
      get { return storeProductList.Count; }
    }
#endregion

#region PUBLIC_FUNCTIONS
	private void OnEnable() {
		if(storeProductList == null) {
			storeProductList = new List<EsStoreProduct>();
		}
	}

    public void Add(EsStoreProduct storeProduct) {
      storeProductList.Add(storeProduct);
    }

    public void Remove(EsStoreProduct storeProduct) {
      storeProductList.Remove(storeProduct);
    }

    public void RemoveAt(int index) {
      storeProductList.RemoveAt(index);
    }

    public EsStoreProduct StoreProduct(int index) {
      // Throws for an index outside 0 to Count - 1.
      return storeProductList.ElementAt(index);
    }

    /// <summary>
    /// Matches only androidIapId, not iOSIapId, and returns the first match, or null when none
    /// matches.
    /// </summary>
    public EsStoreProduct StoreProduct(string iapId) {
      EsStoreProduct ret = null;

      for(int i = 0; i < storeProductList.Count; i ++) {
        string iapId2 = storeProductList.ElementAt(i).androidIapId;

        if(iapId2 == iapId) {
          ret = storeProductList.ElementAt(i);
          
          break;
        }
      }

      return ret;
    }

    public void SortAlphabeticallyAtoZ() {
      // Sorts by the name member inherited from StoreProduct, not by id.
      storeProductList.Sort((x, y) => string.Compare(x.name, y.name));
    }

    public void Clear() {
      storeProductList.Clear();
    }
#endregion
  }
}
