/*
 * Keeps voice-over event entries in a private list that Unity serializes with the asset.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Asset holding every voice-over event entry.
    /// </summary>
    public class KoVOEventDatabase : ScriptableObject
    {
        [SerializeField]
        private List<KoAudioEventEntry> voEventList = new List<KoAudioEventEntry>();

        /// <summary>
        /// Hands out the stored list itself, so callers that change it change the asset's entries.
        /// </summary>
        public List<KoAudioEventEntry> VOEventList
        {
            get { return voEventList; }
        }
    }
}
