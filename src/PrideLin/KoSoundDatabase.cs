/*
 * Keeps sound entries in a serialized list; SoundList returns that same list, so changes made
 * through it alter the asset's data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// Asset holding every sound entry.
    /// </summary>
    public class KoSoundDatabase : ScriptableObject
    {
        [SerializeField]
        private List<KoSoundEntry> soundList = new List<KoSoundEntry>();

        public List<KoSoundEntry> SoundList
        {
            get { return soundList; }
        }
    }
}
