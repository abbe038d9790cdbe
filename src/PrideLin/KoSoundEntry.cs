using System;
using UnityEngine;

namespace PrideLin
{
    /// <summary>
    /// One sound of the audio database. Its clip is loaded on first use, from assetBundle when one
    /// is named or from Resources otherwise, so GetClip returns null until a bundle load arrives.
    /// An auto-unloading clip is dropped once its lifetime runs out, and "&lt;soundName&gt;_unloaded"
    /// is dispatched with the sound name.
    /// </summary>
    [Serializable]
    public class KoSoundEntry : KoAudioEntry
    {
        public string assetBundle = string.Empty;
        /// <summary>
        /// The clip's path inside its bundle, or under Resources; empty means the sound name.
        /// </summary>
        public string assetPath = string.Empty;
        public bool isStreamingMusic;
        public bool shouldAutoUnload;
        /// <summary>
        /// Seconds a clip stays loaded after its last use, on top of its length.
        /// </summary>
        public float clipLifetime;
        public string mixer = string.Empty;
        public float volume = 1f;
        public float pitch = 1f;

        [NonSerialized]
        private AudioClip clip;
        [NonSerialized]
        private bool isLoadingClip;
        [NonSerialized]
        private float clipLife;

        public float Volume
        {
            get { return volume; }
        }

        public float Pitch
        {
            get { return pitch; }
        }

        /// <summary>
        /// Each call also keeps a loaded clip alive for at least its length plus clipLifetime.
        /// </summary>
        public AudioClip GetClip()
        {
            if (clip == null && !isLoadingClip)
            {
                string path = string.IsNullOrEmpty(assetPath) ? soundName : assetPath;

                if (string.IsNullOrEmpty(assetBundle))
                {
                    clip = Resources.Load<AudioClip>(path);
                }
                else
                {
                    isLoadingClip = true;
                    KoAssetLoader.Instance.LoadAsset<AudioClip>(assetBundle, path, OnClipLoaded);
                }
            }

            if (clip != null)
            {
                clipLife = Mathf.Max(clipLife, clip.length + clipLifetime);
            }

            return clip;
        }

        public bool ClipInMemory()
        {
            return clip != null;
        }

        public void IncreaseClipLifetime(float seconds)
        {
            clipLife += seconds;
        }

        public void UpdateClipLife()
        {
            if (clip != null)
            {
                clipLife -= Time.deltaTime;

                if (clipLife <= 0f)
                {
                    ClearClip();
                    KoEvents.DispatchEvent(soundName + "_unloaded", soundName);
                }
            }
        }

        /// <summary>
        /// Drops the clip; with keepClip (streaming music) only its audio data is unloaded and the
        /// clip stays ready to stream again.
        /// </summary>
        public void ClearClip(bool keepClip = false)
        {
            if (keepClip && clip != null)
            {
                clip.UnloadAudioData();
            }
            else
            {
                clip = null;
            }

            clipLife = 0f;
        }

        private void OnClipLoaded(AudioClip loadedClip, bool isNewAsset, AssetBundle bundle, bool isNewBundle)
        {
            isLoadingClip = false;
            clip = loadedClip;

            if (clip == null)
            {
                Debug.LogError(logPrefix + "Could not load clip " + soundName + " from " + assetBundle);
            }
        }
    }
}
