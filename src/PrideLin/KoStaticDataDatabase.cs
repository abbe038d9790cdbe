/*
 * Stores key/value string pairs in a serialized list on an asset and hands them out by position:
 * callers loop from 0 to Count - 1 and read each entry with StaticDataValue.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Asset holding key/value string pairs (static settings or one language's strings).
    /// </summary>
    public class KoStaticDataDatabase : ScriptableObject
    {
        [SerializeField]
        private List<KoStaticDataValue> staticDataList = new List<KoStaticDataValue>();

        public int Count
        {
            get { return staticDataList.Count; }
        }

        public KoStaticDataValue StaticDataValue(int index)
        {
            // An index outside 0..Count-1 throws ArgumentOutOfRangeException, and nothing here
            // stops two entries from sharing a key.
            return staticDataList[index];
        }
    }

    [Serializable]
    public class KoStaticDataValue
    {
        public string key;
        public string value;
    }
}
