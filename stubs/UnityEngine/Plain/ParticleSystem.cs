// Stand-in for the Unity engine: ParticleSystem (plays for its duration in scaled game time, or until Stop when looping; nothing is emitted).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        private float m_Duration = 5f;

        [SerializeField]
        private bool m_Looping = true;

        [SerializeField]
        private float m_PlaybackSpeed = 1f;

        private bool playing;
        private float startTime;

        /// <summary>Length of one cycle in seconds.</summary>
        public float duration
        {
            get { return m_Duration; }
        }

        public float playbackSpeed
        {
            get { return m_PlaybackSpeed; }
            set { m_PlaybackSpeed = value; }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing)
                {
                    return false;
                }
                return m_Looping || m_PlaybackSpeed <= 0f || Time.scaled < startTime + m_Duration / m_PlaybackSpeed;
            }
        }

        public void Play()
        {
            playing = true;
            startTime = Time.scaled;
        }

        public void Stop()
        {
            playing = false;
        }
    }
}
