/*
 * Carries one queued voice line's settings and orders events by priority alone, so sorting them
 * puts lower values first.
 */
using System;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// A voice line waiting in the audio manager's queue; the lowest priority value plays first.
    /// </summary>
    public class KoAudioEvent : IComparable<KoAudioEvent>
    {
        public string audioID;
        public float priority;
        public float delay;
        public float? pitch;
        public float? volume;
        public bool is3D;
        public GameObject source;
        public float maxDistance;
        public string mixer;

        public KoAudioEvent(string audioID, float priority, float delay, float? pitch, float? volume, bool is3D, GameObject source, float? maxDistance, string mixer)
        {
            this.audioID = audioID;
            this.priority = priority;
            this.delay = delay;
            this.pitch = pitch;
            this.volume = volume;
            this.is3D = is3D;
            this.source = source;
            // A missing maxDistance becomes 0f, while a missing pitch or volume stays null.
            this.maxDistance = maxDistance.GetValueOrDefault();
            this.mixer = mixer;
        }

        public int CompareTo(KoAudioEvent other)
        {
            // Ties return 0, so events with equal priority have no set order, and a null other
            // throws.
            return priority.CompareTo(other.priority);
        }
    }
}
