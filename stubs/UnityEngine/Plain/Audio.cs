// Stand-in for the Unity engine: AudioSource, AudioClip and the audio mixer (they keep what is set on them; no sound is made).
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField]
        private float m_Length;

        /// <summary>Length in seconds.</summary>
        public float length
        {
            get { return m_Length; }
        }

        /// <summary>There is no sample data to free; the clip stays usable.</summary>
        public bool UnloadAudioData()
        {
            return true;
        }
    }

    public enum AudioRolloffMode
    {
        Logarithmic = 0
    }

    /// <summary>Plays for the clip's length at its pitch (in real time), or until Stop when looping.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        private AudioClip m_Clip;

        [SerializeField]
        private AudioMixerGroup m_OutputAudioMixerGroup;

        [SerializeField]
        private float m_Volume = 1f;

        [SerializeField]
        private float m_Pitch = 1f;

        [SerializeField]
        private bool m_Loop;

        [SerializeField]
        private bool m_PlayOnAwake = true;

        [SerializeField]
        private bool m_BypassEffects;

        [SerializeField]
        private float m_PanStereo;

        [SerializeField]
        private float m_SpatialBlend;

        [SerializeField]
        private float m_ReverbZoneMix = 1f;

        [SerializeField]
        private float m_DopplerLevel = 1f;

        [SerializeField]
        private float m_MaxDistance = 500f;

        [SerializeField]
        private AudioRolloffMode m_RolloffMode;

        private bool playing;
        private float startTime;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public AudioMixerGroup outputAudioMixerGroup
        {
            get { return m_OutputAudioMixerGroup; }
            set { m_OutputAudioMixerGroup = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_Pitch; }
            set { m_Pitch = Mathf.Clamp(value, -3f, 3f); }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public bool playOnAwake
        {
            get { return m_PlayOnAwake; }
            set { m_PlayOnAwake = value; }
        }

        public bool bypassEffects
        {
            get { return m_BypassEffects; }
            set { m_BypassEffects = value; }
        }

        public float panStereo
        {
            get { return m_PanStereo; }
            set { m_PanStereo = Mathf.Clamp(value, -1f, 1f); }
        }

        public float spatialBlend
        {
            get { return m_SpatialBlend; }
            set { m_SpatialBlend = Mathf.Clamp01(value); }
        }

        public float reverbZoneMix
        {
            get { return m_ReverbZoneMix; }
            set { m_ReverbZoneMix = Mathf.Clamp(value, 0f, 1.1f); }
        }

        public float dopplerLevel
        {
            get { return m_DopplerLevel; }
            set { m_DopplerLevel = Mathf.Clamp(value, 0f, 5f); }
        }

        public float maxDistance
        {
            get { return m_MaxDistance; }
            set { m_MaxDistance = value; }
        }

        public AudioRolloffMode rolloffMode
        {
            get { return m_RolloffMode; }
            set { m_RolloffMode = value; }
        }

        public bool isPlaying
        {
            get
            {
                // Playback here ignores whether the source or its object is enabled, unlike Unity,
                // which stops a source when it or its object is disabled.
                if (!playing || m_Clip == null)
                {
                    return false;
                }
                if (m_Loop || m_Pitch == 0f)
                {
                    return true;
                }
                return Time.realtimeSinceStartup < startTime + m_Clip.length / Mathf.Abs(m_Pitch);
            }
        }

        public void Play()
        {
            PlayDelayed(0f);
        }

        public void PlayDelayed(float delay)
        {
            // Only Play and PlayDelayed start playback here, and nothing in this class reads
            // playOnAwake, unlike Unity, which plays the clip when a source with playOnAwake set
            // awakes.
            playing = m_Clip != null;
            startTime = Time.realtimeSinceStartup + delay;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>Nothing is mixed, so there is nothing to blend towards.</summary>
        public void TransitionTo(float timeToReach)
        {
        }
    }

    /// <summary>A mixer asset: the paths of its groups (such as "Master/Music") and the names of its snapshots.</summary>
    public class AudioMixer : Object
    {
        [SerializeField]
        private List<string> groups = new List<string>();

        [SerializeField]
        private List<string> snapshots = new List<string>();

        private readonly Dictionary<string, AudioMixerGroup> groupObjects = new Dictionary<string, AudioMixerGroup>();
        private readonly Dictionary<string, AudioMixerSnapshot> snapshotObjects = new Dictionary<string, AudioMixerSnapshot>();

        /// <summary>The groups whose path contains subPath.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            List<AudioMixerGroup> result = new List<AudioMixerGroup>();
            foreach (string path in groups)
            {
                if (!path.Contains(subPath ?? ""))
                {
                    continue;
                }
                AudioMixerGroup group;
                if (!groupObjects.TryGetValue(path, out group))
                {
                    group = new AudioMixerGroup { name = path.Substring(path.LastIndexOf('/') + 1) };
                    groupObjects[path] = group;
                }
                result.Add(group);
            }
            return result.ToArray();
        }

        /// <summary>The snapshot of that name, or null.</summary>
        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.Contains(name))
            {
                return null;
            }
            AudioMixerSnapshot snapshot;
            if (!snapshotObjects.TryGetValue(name, out snapshot))
            {
                snapshot = new AudioMixerSnapshot { name = name };
                snapshotObjects[name] = snapshot;
            }
            return snapshot;
        }
    }
}
