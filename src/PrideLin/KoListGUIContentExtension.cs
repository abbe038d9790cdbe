using UnityEngine;
using System.Collections.Generic;

namespace PrideLin{
	/// <summary>
	/// Static extention class for List of GUIContent.
	/// </summary>
	public static class KoListGUIContentExtension {

		/// <summary>
		/// Returns true if a GUIContent has the same text as the parameter.
		/// </summary>
		public static bool Contains(this List<GUIContent> tpGUIContents, string pText)
		{
			// Compares text only and ignores image and tooltip; the first match wins.
			return tpGUIContents.IndexOf(pText) != -1;
		}

		/// <summary>
		/// Returns the index of a GUIContent that has the same text as the parameter.
		/// </summary>
		public static int IndexOf(this List<GUIContent> tpGUIContents, string pText)
		{
			for(int i=0; i<tpGUIContents.Count; i++)
			{
				// Exact, case-sensitive string comparison; a null entry in the list would throw.
				if(tpGUIContents[i].text == pText)
					return i;
			}
			
			return -1;
		}
	}
}
