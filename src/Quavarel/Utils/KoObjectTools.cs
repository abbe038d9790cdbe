using System.Collections.Generic;
using UnityEngine;

namespace Quavarel.Utils
{
  /// <summary>
  /// These are helpers for reusing pooled scene objects instead of destroying and re-creating them.
  /// </summary>
  public static class KoObjectTools
  {
    /// <summary>
    /// Log category used for log statements in the class. Made constant to decrease chance of typing error.
    /// </summary>
    public const string LOG_CATEGORY = "ObjectTools";


    /// <summary>
    /// Used to initialize a pooled object with certain properties. This allows the caller to control the initial
    /// state of all of the objects without using a lot of boilerplate code.
    /// </summary>
    /// <param name="pooledObject">Pooled object that needs to be initialized.</param>
    /// <param name="objectIndex">Index of the object in the pool. index for object 1 = 0, 2 = 1, etc. You can use this to
    /// differentiate some properties on thePooled objects.</param>
    public delegate void PooledObjectInitializer<T> (T pooledObject, int objectIndex);
    


    /// <summary>
    /// Instantiates a given number of prefabs in a container and either instantiates more or disables extra ones
    /// depending on the number currently available and the number required.
    /// </summary>
    /// <param name="action">Allows you to set properties and otherwise controller the objects after creation.</param>
    public static void ForEachPooledObject<T> (int numberOfObjects, GameObject prefab, Transform container,
      List<T> list, PooledObjectInitializer<T> action) where T:Component
    {
      // Instantiate or activate the correct # of objects
      for (int x = 0; x < numberOfObjects; x++)
      {
        // Instantiate more objects unless they're already there.
        if (x >= list.Count)
        {
          // A new object is made only when the list is too short. Earlier entries are reused so
          // that repeated calls do not keep allocating.
          GameObject go = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
          go.transform.SetParent(container, false);
          T script = go.GetComponent<T>();
          // The initializer runs before the null check, so it can be handed a null when the prefab
          // lacks T. Such an object is not added to the list, and it stays in the container.
          action.Invoke(script, x);
          // When an instance is skipped, the list stops lining up with the loop index. On the next
          // call, x can then point past items that were never added.
          if (script != null) { list.Add(script); }
          else {
            KoLogger.LogError(LOG_CATEGORY, string.Format("The object \"{0}\" did not have a component of type \"{1}\"",
              go, typeof(T).FullName));
          }
        } // End of if conditional
        else
        {
          list[x].gameObject.SetActive(true);
          list[x].transform.SetParent(container, false);
          // Moving each reused item to the end keeps the sibling order the same as the list order,
          // which matters to UI layout groups.
          list[x].transform.SetAsLastSibling();
          action.Invoke(list[x], x);
        }
        
      } // End of for loop

      // Disable the extras
      for (int x = numberOfObjects; x < list.Count; x++)
      {
        // Extra items are only disabled and are kept in the list, so a later call with a larger
        // count can bring them back.
        list[x].gameObject.SetActive(false);
      }
      

    } // End of ForEachPooledObject


    /// <summary>
    /// Checks to see if a file exists at the given path. This is the most reliable method I could find because we
    /// need to open and close a dirtpile of connections and those kind of either destroy performance or need specific
    /// implementation on certain platforms. 
    /// </summary>
    /// <param name="path">Path to the file to check.</param>
    /// <remarks>If we run into issues with this in certain contexts, we may need to do a platform dependent search.</remarks>
    /// <returns>true if the file exists, false otherwise.</returns>
    public static bool DoesFileExist (string path)
    {
      bool exists = false;
      if (!string.IsNullOrEmpty(path))
      {
        System.IO.FileInfo f = new System.IO.FileInfo(path.Replace("file://", string.Empty));
        exists = f != null && f.Exists;
      }
      return exists;
    }
  }
} // End of Quavarel.Utils namespace
