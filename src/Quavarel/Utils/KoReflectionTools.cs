using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Quavarel.Utils
{
  /// <summary>
  /// These are helpers for finding types by name at run time.
  /// </summary>
  public static class KoReflectionTools
  {

    /// <summary>
    /// Returns an array of all loaded assemblies on the current context for the application. Assemblies are conainters for our
    /// types and generally are analagous to library files.
    /// </summary>
    /// <returns>An Assembly[] with all loaded assemblies for our current sandbox.</returns>
    public static Assembly[] GetAllLoadedAssemblies ()
    {
      return System.AppDomain.CurrentDomain.GetAssemblies();
    }


    /// <summary>
    /// Generally bad. This is trying to convert something that is a string into a type you can use to do reflection.
    /// All assemblies are evaluated for the given name and the first match will be returned. If no type matches
    /// the name, null is returned.
    /// </summary>
    /// <param name="fullName">The fully qualified name for the type. Must be the full namespace. ex: "Quavarel.Utils.KoReflectionTools"</param>
    /// <returns>Type that has a confirmed name, or null if the type doesn't exist.</returns>
    public static System.Type GetTypeByName (string fullName, bool ignoreCase = false)
    {
      // The first matching assembly wins, in the order GetAssemblies returns them. If two
      // assemblies define the same full name, which one is found depends on the load order.
      System.Type returnType = null;
      Assembly[] assemblies = GetAllLoadedAssemblies();
      // The loop stops as soon as a type is found. It returns null when no assembly has the name.
      for (int x = 0; x < assemblies.Length && returnType == null; x++)
      {
        // Passing false means a missing type gives null instead of throwing.
        returnType = assemblies[x].GetType(fullName, false, ignoreCase);
      }
      return returnType;
    }

  } // End of class KoReflectionTools
} // End Of Quavarel.Utils namespace
