using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Just a Simpel IComparer for RextTransforms
/// </summary>

namespace PrideLin
{
    /// <summary>
    /// Orders RectTransforms by local z descending, so the one with the highest z sorts first.
    /// </summary>
    public class KoDepthComparer : IComparer<RectTransform> {
    
        public int Compare(RectTransform pFirst, RectTransform pSecond)
        {
            return pSecond.localPosition.z.CompareTo(pFirst.localPosition.z);
        }
    }
}
