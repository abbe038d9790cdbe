/*
 * Asks listeners of the "ENVIRONMENTAL_AUDIO" event to play a sound on this game object, sending
 * all playback settings in one fixed-order object array. Start registers for "LEVEL_END" and plays
 * at once when playOnAwake is set. Level end and destruction both send "END_ENVIRONMENTAL_AUDIO".
 */
using UnityEngine;

namespace UndeadCityRun {
	public class UdAudioDispatcher : MonoBehaviour,KoEventListener {

		public bool playOnAwake = true;
		public UdAudioManager.Sound soundToPlay;
		public float delay;
		public bool looping;
		public float volumeOverride;
		public float pitchOverride;
		public float maxDistanceOverride;
		public float startVolume;
		public float fadeInTime;
		public bool useVolumeOverride;
		public bool usePitchOverride;
		public bool useMaxDistanceOverride;
		public bool fadeIn;
		public string mixer;
		
		// Use this for initialization
		void Start () {
			KoEvents.RegisterEventListener("LEVEL_END",this, OnLevelEnd);
			if(playOnAwake)
			{
				StartAudio();
			}
		}
		
		void OnDestroy(){
			// Unregistering keeps LEVEL_END from calling back into this destroyed component.
			KoEvents.RemoveListener(this);
			StopAudio();
		}
		
		public virtual void StartAudio(){
			// Values travel only by position, so their order must match what receivers of this
			// event read.
			KoEvents.DispatchEvent("ENVIRONMENTAL_AUDIO",new object[14]{gameObject, soundToPlay, looping, delay, useVolumeOverride, volumeOverride, usePitchOverride,pitchOverride,useMaxDistanceOverride, maxDistanceOverride, fadeIn,startVolume, fadeInTime, mixer});
		}
		
		public virtual void StopAudio(){
			KoEvents.DispatchEvent("END_ENVIRONMENTAL_AUDIO",new object[5]{gameObject, soundToPlay, looping, 0f, 0f});
		}

		protected void OnLevelEnd(EventParamsInfo epi){
			StopAudio();
		}
	}
}
