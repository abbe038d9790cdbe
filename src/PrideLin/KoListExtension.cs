using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Static extention class for List.
	/// </summary>
	public static class KoListExtension {

		/// <summary>
		/// Read the last element of the list. If it's empty, it returns the default value.
		/// </summary>
		public static T Last<T>(this List<T> tpList) 
		{
			int lCount = tpList.Count;
			// Returns default(T) on an empty list, which for value types can't be told apart from
			// a real last element.
			return (lCount == 0) ? default(T) : tpList[lCount - 1];
		}
	}
}
