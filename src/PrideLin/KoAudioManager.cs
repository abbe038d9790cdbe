/*
 * Plays and manages game audio through a Unity singleton: background music with timed fades,
 * one-shot and looping 2D effects, positional 3D effects on caller objects, and a priority queue
 * of voice events played one at a time. Sound and event definitions are registered by
 * initializeAudio and initializeVoices, after which Update drives per-frame clip lifetime updates
 * and polls the voice queue. Each play path looks up a KoSoundEntry by ID, checks its cooldown,
 * picks or creates an AudioSource, retries clip loading a bounded number of times, routes to a
 * mixer group and plays. Looping sounds are tracked in loopsPlaying and counted in refCount so
 * their clips can be unloaded when the last loop stops, and the music and SFX switches can be
 * persisted in PlayerPrefs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using UnityEngine.Audio;
using System;

namespace PrideLin
{
	/// <summary>
	/// Singleton through KoSingletonComponent; implementing KoEventListener lets it receive the
	/// per-sound "_unloaded" events registered in RegisterListeners.
	/// </summary>
	public class KoAudioManager : KoSingletonComponent<KoAudioManager> , KoEventListener
	{
		#region Fields
		/// <summary>
		/// Values for AudioSource.panStereo, whose range runs from -1 (full left) to 1 (full
		/// right); used to hard-pan the two music sources when monoMusicToStereo is set.
		/// </summary>
		protected const float LEFT_SPEAKER = -1;
		protected const float RIGHT_SPEAKER = 1;

		/// <summary>
		/// Seconds between polls while waiting for another music fade to finish, and between clip
		/// load retries in FadeInMusicCR.
		/// </summary>
		protected const float FADE_WAIT_DURATION = 0.5f;
		/// <summary>
		/// Bound on clip load retries; the 2D, 3D and voice paths retry once per frame, so a clip
		/// that never loads is dropped after about ten frames, while FadeInMusicCR waits
		/// FADE_WAIT_DURATION per retry, about five seconds.
		/// </summary>
		public const int MAX_LOAD_ATTEMPTS = 10;

		/// <summary>
		/// PlayerPrefs keys holding 1 for on and 0 for off; only written when saveInPlayerPrefs is
		/// set.
		/// </summary>
		protected const string MUSIC_PREFS = "MusicState";
		protected const string SFX_PREFS = "SFXState";

		/// <summary>
		/// Equal-tempered pitch ratio between adjacent semitones, about the twelfth root of two,
		/// raised to a power in semiTonalStep.
		/// </summary>
		protected const float SEMI_TONE = 1.05946f;

		/// <summary>
		/// Character key tried when an audio event has no variant for the requested character.
		/// </summary>
		protected const string DEFAULT_CHARACTER = "default";

		/// <summary>
		/// Mixer group names looked up with FindMatchingGroups; Music and AltMusic feed musicSource
		/// and musicSource2 respectively.
		/// </summary>
		protected const string MASTER_MIXER = "Master";
		protected const string SFX_MIXER = "SFX";
		protected const string MUSIC_MIXER = "Music";
		protected const string ALT_MUSIC_MIXER = "AltMusic";

		// The audio source for the music
		public AudioSource musicSource;
		/// <summary>
		/// Used only when monoMusicToStereo is set: it plays the same clip slightly delayed and
		/// panned right while musicSource is panned left.
		/// </summary>
		public AudioSource musicSource2;

		// A list of audio sources used for one-off sound effects
		public List<AudioSource> sfxSources;
		// A list of audio sources used for looping sound effects
		public List<AudioSource> loopingSources;
		/// <summary>
		/// Looping sources started by this manager, both pooled 2D loops and 3D loops on other
		/// objects; StopAllLoopingSFX and ResumeAllLoopingSFX walk this list when SFX is toggled.
		/// </summary>
		private List<AudioSource> loopsPlaying = new List<AudioSource>();

		// Audio Mixers
		[SerializeField]
		protected AudioMixer mainMixer;

		/// <summary>
		/// When true, music is played on both music sources and split across the speakers instead
		/// of centred on one source.
		/// </summary>
		[SerializeField]
		private bool monoMusicToStereo = false;

		/// <summary>
		/// Seconds by which musicSource2 starts after musicSource.
		/// </summary>
		[SerializeField]
		private float secondMusicSourceDelay = 0.1f;

		// list of all sounds entries
		Dictionary<string, KoSoundEntry> soundEntries = new Dictionary<string, KoSoundEntry>();

		// dictionary of all sound event entries
		Dictionary<string, KoAudioEventEntry> audioEventEntries = new Dictionary<string, KoAudioEventEntry>();

		// priority queue holding voice over audio events
		KoPriorityQueue<KoAudioEvent> voicePQ = new KoPriorityQueue<KoAudioEvent>();

		/// <summary>
		/// Enumerator over soundEntries.Values, created once in initializeAudio and reset each
		/// frame by UpdateClipLives rather than allocated anew.
		/// </summary>
		private IEnumerator soundEnumerator;

		/// <summary>
		/// Count of active loops per sound, keyed by soundName and seeded at zero for every entry;
		/// loop starts increment it, while stops, unload events and UnloadAudioFile decrement it,
		/// never below zero.
		/// </summary>
		private Dictionary<string, int> refCount = new Dictionary<string, int>();

		/// <summary>
		/// True while a queued voice clip plus its delay is considered playing; PlayEvents dequeues
		/// nothing until TrackAudioPlayTime clears it.
		/// </summary>
		private bool voPlaying = false;

		/// <summary>
		/// Enables reading the switches in Start and writing them in setSFXState and setMusicState.
		/// </summary>
		[SerializeField]
		protected bool saveInPlayerPrefs;

		[UnityEngine.SerializeField]
		protected float MusicFadeInDuration = 0.5f;
		[UnityEngine.SerializeField]
		protected float MusicFadeOutDuration = 1f;
		/// <summary>
		/// Update only touches soundEnumerator and the voice queue once these are set by the two
		/// initialize methods.
		/// </summary>
		protected bool initialized = false;
		protected bool voInitialized = false;
		#endregion Fields

		#region SFX/Music Settings
		protected bool sfxOn = true;

		protected bool musicOn = true;

		/// <summary>
		/// Lock shared by FadeInMusicCR and FadeOutMusicCR so only one coroutine changes the music
		/// sources at a time; each waits in polling intervals while it is set.
		/// </summary>
		protected bool modifyingMusic = false;
		/// <summary>
		/// Last track that finished fading in, or that was requested while music was off;
		/// setMusicState(true) restarts it and FadeInMusicCR uses it to skip restarting the same
		/// track.
		/// </summary>
		protected string cachedMusicId;
		#endregion SFX/Music Settings

		#region Internal Cooldown Management
		/// <summary>
		/// Cooldown group names currently cooling down; every entry sharing a listed group is
		/// blocked.
		/// </summary>
		List<string> groupsOnCooldown = new List<string>();
		#endregion

		protected string logPrefix = "";
		/// <summary>
		/// A missing key counts as on; only a stored 0 turns a channel off, and the setters then
		/// write the value back and save.
		/// </summary>
		protected override void Start()
		{
			// Wrapped in Unity rich-text colour markup so this manager's log lines stand out in
			// the console.
			logPrefix = "<color=#F0A804>[" + this.GetType().Name + "]</color> ";
			if (saveInPlayerPrefs)
			{
				bool initState = true;
				if (PlayerPrefs.HasKey(MUSIC_PREFS) && PlayerPrefs.GetInt(MUSIC_PREFS) == 0)
				{
					initState = false;
				}
				setMusicState(initState);

				bool sfxInitState = true;
				if (PlayerPrefs.HasKey(SFX_PREFS) && PlayerPrefs.GetInt(SFX_PREFS) == 0)
				{
					sfxInitState = false;
				}
				setSFXState(sfxInitState);
			}
		}

		/// <summary>
		/// Completes at once with success; being virtual and a coroutine, an override can spread
		/// loading over frames and report through SetLoadResponse.
		/// </summary>
		public virtual IEnumerator BeginLoad() {
			SetLoadResponse (true);
			yield break;
		}
		LoadResponse loadResponse;

		public LoadResponse GetLoadResponse()
		{
			return loadResponse;
		}

		/// <summary>
		/// Omitted arguments report success with an empty message.
		/// </summary>
		public void SetLoadResponse(bool loadComplete, bool success = true, string message = "") {
			loadResponse.loadComplete = loadComplete;
			loadResponse.success = success;
			loadResponse.message = message;
		}
		/// <summary>
		/// Registers each sound by soundName, seeds its refCount at zero, and for streaming music
		/// in an asset bundle calls GetClip up front, discarding the result. Dictionary.Add throws
		/// on a duplicate soundName, so names must be unique and this must run only once.
		/// initialized is set last because Update only walks soundEnumerator once it is true.
		/// </summary>
		protected void initializeAudio(List<KoSoundEntry> soundsList) {
			for(int i =0; i < soundsList.Count; i++) {
				soundEntries.Add(soundsList[i].soundName, soundsList[i]);
				refCount.Add(soundsList[i].soundName, 0);

				if(!string.IsNullOrEmpty(soundsList[i].assetBundle))
				{
					if(soundsList[i].isStreamingMusic) {
						AudioClip clip = soundsList[i].GetClip();
					}
				}
			}

			soundEnumerator = soundEntries.Values.GetEnumerator();


			RegisterListeners();

			initialized = true;
		}

		/// <summary>
		/// Each voice entry builds its own lookup before registration; a duplicate soundName throws
		/// as in initializeAudio. Setting voInitialized makes Update start polling the voice queue.
		/// </summary>
		protected void initializeVoices(List<KoAudioEventEntry> voList) {
			for(int i = 0; i < voList.Count; i++) {
				voList[i].initializeDictionary();
				audioEventEntries.Add(voList[i].soundName, voList[i]);
			}

			voInitialized = true;
		}

		/// <summary>
		/// Subscribes to a "&lt;soundName&gt;_unloaded" event for every registered sound, so
		/// raising it drops that sound's refCount by one through DecreaseRefCountEvent; it must run
		/// after refCount is filled.
		/// </summary>
		private void RegisterListeners()  {
			IEnumerator soundEnum = refCount.Keys.GetEnumerator();

			while(soundEnum.MoveNext()) {
				KoEvents.RegisterEventListener((string)soundEnum.Current + "_unloaded", this, DecreaseRefCountEvent);
			}


		}

		/// <summary>
		/// Once voices are initialized a new PlayEvents coroutine starts every frame; each one ends
		/// at once unless the queue has items and voPlaying is false.
		/// </summary>
		private void Update() {

			if(initialized) {
				UpdateClipLives();

			}

			if(voInitialized) {
				StartCoroutine(PlayEvents());
			}
		}

		/// <summary>
		/// Only entries marked shouldAutoUnload get UpdateClipLife each frame; the rest are
		/// released through refCount and the explicit unload paths below.
		/// </summary>
		private void UpdateClipLives() {
			soundEnumerator.Reset();
			while(soundEnumerator.MoveNext()) {
				KoSoundEntry entry = (KoSoundEntry) soundEnumerator.Current;

				if(entry.shouldAutoUnload) {
					entry.UpdateClipLife();
				}
			}
		}

		/// <summary>
		/// Unregisters from KoEvents before the singleton teardown so no unload event reaches a
		/// destroyed manager.
		/// </summary>
		protected override void OnDestroy() {
			KoEvents.RemoveListener(this);

			base.OnDestroy();
		}




		#region SFX/Music Functions
		/// <summary>
		/// Turning SFX off stops tracked loops but keeps them in loopsPlaying, so turning it on
		/// again replays the same sources. PlayerPrefs.Save runs on every call, even when nothing
		/// was written.
		/// </summary>
		public void setSFXState(bool state)
		{
			sfxOn = state;
			if (sfxOn)
			{
				ResumeAllLoopingSFX();
				if (saveInPlayerPrefs)
				{
					PlayerPrefs.SetInt(SFX_PREFS, 1);
				}
			}
			else
			{
				StopAllLoopingSFX();
				if (saveInPlayerPrefs)
				{
					PlayerPrefs.SetInt(SFX_PREFS, 0);
				}
			}
			PlayerPrefs.Save();
		}

		public bool isSFXOn
		{
			get { return sfxOn; }
		}


		/// <summary>
		/// Turning music on replays cachedMusicId; turning it off fades the current track out but
		/// leaves cachedMusicId intact for later.
		/// </summary>
		public void setMusicState(bool state)
		{
			musicOn = state;
			if (musicOn)
			{
				if(!string.IsNullOrEmpty(cachedMusicId))
				{
					FadeInMusic(cachedMusicId);
				}
				if (saveInPlayerPrefs)
				{
					PlayerPrefs.SetInt(MUSIC_PREFS, 1);
				}
			}
			else
			{
				FadeOutMusic();
				if (saveInPlayerPrefs)
				{
					PlayerPrefs.SetInt(MUSIC_PREFS, 0);
				}
			}
			PlayerPrefs.Save();
		}

		public bool isMusicOn
		{
			get { return musicOn; }
		}
		#endregion SFX/Music Functions

		#region Play Audio
		/// <summary>
		/// sfxMusic lets a track play under the SFX switch while music is off. When neither switch
		/// allows it, the current track fades out and the ID is cached so setMusicState(true)
		/// starts it later.
		/// </summary>
		public void FadeInMusic(string musicId, bool sfxMusic = false)
		{
			if(musicOn || (sfxMusic && sfxOn))
			{
				StartCoroutine(FadeInMusicCR(musicId));
			}
			else
			{
				FadeOutMusic();
				cachedMusicId = musicId;
			}
		}

		private IEnumerator FadeInMusicCR(string musicId) 
		{
			// if already in the middle of a fade, wait until that's done
			while(modifyingMusic) {
				// Waits on wall-clock UtcNow rather than Time.deltaTime, so Time.timeScale has no
				// effect; the outer loop rechecks the lock every FADE_WAIT_DURATION seconds.
				float timeElapsed = 0;
				DateTime startTime = DateTime.UtcNow;

				while(timeElapsed < FADE_WAIT_DURATION) {
					timeElapsed = (float)(DateTime.UtcNow - startTime).TotalSeconds;
					yield return null;
				}
			}
			// The lock is claimed before the early exit below, and every path clears it again.
			modifyingMusic = true;
			// if it's already playing the desired music, don't restart things
			if(musicSource != null && musicSource.isPlaying && musicId == cachedMusicId) {
				modifyingMusic = false;
				yield break;
			} 

			// if something is playing, fade out
			if(musicSource != null && musicSource.isPlaying) {
				
				// With MusicFadeOutDuration 1 and a starting volume of 0.8, a frame at 0.5 s gives
				// progress 0.5 and volume 0.4; Mathf.Lerp clamps progress above 1, so an
				// overshooting last frame still yields 0.
				float totalTime = MusicFadeOutDuration;
				float timeElapsed = 0;
				float progress = 0;
				float startingVolume = musicSource.volume;
				float currentVolume = musicSource.volume;

				DateTime startTime = DateTime.UtcNow;

				while(timeElapsed < totalTime) {
					timeElapsed = (float)(DateTime.UtcNow - startTime).TotalSeconds;
					progress = timeElapsed / totalTime;
					currentVolume = Mathf.Lerp(startingVolume, 0, progress);

					musicSource.volume = currentVolume;
					if(monoMusicToStereo && musicSource2 != null) {
						musicSource2.volume = currentVolume;
					}


					yield return null;
				}

				musicSource.volume = 0;
				// CleanupSource stops the source, detaches its clip and unloads it by clip name
				// before the new track is looked up.
				CleanupSource(musicSource);

				if(monoMusicToStereo && musicSource2 != null) {
					musicSource2.volume = 0;
					CleanupSource(musicSource2);
				}
			}
			// Retries up to MAX_LOAD_ATTEMPTS times, waiting FADE_WAIT_DURATION after each retry,
			// so a missing track is given up after 11 lookups and about 5 s; the wait still runs
			// once after a retry that succeeds.
			int loadAttempts = 0;
			AudioClip NewMusic = FindClip(musicId);
			while(NewMusic == null && loadAttempts < MAX_LOAD_ATTEMPTS) {
				loadAttempts++;
				NewMusic = FindClip(musicId);

				#region CountUpTimeForLoad
				float timeElapsed = 0;

				DateTime startTime = DateTime.UtcNow;

				while(timeElapsed < FADE_WAIT_DURATION) {
					timeElapsed = (float)(DateTime.UtcNow - startTime).TotalSeconds;
					yield return null;
				}
				#endregion CountUp
			}
			// start new one, and fade up.
			if(musicSource != null && NewMusic != null) {
				
				float totalTime = MusicFadeInDuration;
				float timeElapsed = 0;
				float progress = 0;
				float startingVolume = 0;
				float currentVolume = 0;

				DateTime startTime = DateTime.UtcNow;

				musicSource.loop = true;
				musicSource.clip = NewMusic;
				musicSource.bypassEffects = false;
				musicSource.volume = startingVolume;
				// Indexing [0] requires mainMixer to contain a group matching "Music" (and
				// "AltMusic" below); an empty match array would throw here.
				musicSource.outputAudioMixerGroup = mainMixer.FindMatchingGroups(MUSIC_MIXER)[0];
				musicSource.Play();


				if(monoMusicToStereo && musicSource2 != null) {
					musicSource2.loop = true;
					musicSource2.clip = NewMusic;
					musicSource2.bypassEffects = false;
					musicSource2.volume = startingVolume;
					musicSource2.outputAudioMixerGroup = mainMixer.FindMatchingGroups(ALT_MUSIC_MIXER)[0];
					// Starting secondMusicSourceDelay seconds later makes the same mono clip reach
					// the two speakers offset in time.
					musicSource2.PlayDelayed(secondMusicSourceDelay);

					// hard pan
					musicSource.panStereo = LEFT_SPEAKER;
					musicSource2.panStereo = RIGHT_SPEAKER;
				}
				else {
					musicSource.panStereo = 0;
				}

				while(timeElapsed < totalTime) {
					timeElapsed = (float)(DateTime.UtcNow - startTime).TotalSeconds;
					progress = timeElapsed / totalTime;
					// The target volume is re-read from the entry each frame; with
					// MusicFadeInDuration 0.5 and an entry volume of 1, a frame at 0.25 s sets
					// 0.5.
					currentVolume = Mathf.Lerp(startingVolume, FindVolume(musicId), progress);

					musicSource.volume = currentVolume;
					if(monoMusicToStereo && musicSource2 != null) {
						musicSource2.volume = currentVolume;
					}
					yield return null;
				}

				// Sets the exact target after the loop, since the last frame may have stopped
				// short of it.
				currentVolume = FindVolume(musicId);

				musicSource.volume = currentVolume;
				if(monoMusicToStereo && musicSource2 != null) {
					musicSource2.volume = currentVolume;
				}
				// Recorded only after the fade-in; if the clip never loads, cachedMusicId keeps
				// its old value and the lock is simply released.
				cachedMusicId = musicId;

			}

			modifyingMusic = false;
		}

		/// <summary>
		/// Fades whatever is playing without changing cachedMusicId.
		/// </summary>
		public void FadeOutMusic()
		{
			StartCoroutine(FadeOutMusicCR());
		}


		/// <summary>
		/// Waits for the lock with WaitForSeconds, which follows scaled time, while the fade itself
		/// uses wall-clock time like FadeInMusicCR.
		/// </summary>
		private IEnumerator FadeOutMusicCR()
		{
			// if already in the middle of a fade, wait until that's done
			while(modifyingMusic) {
				yield return new WaitForSeconds(FADE_WAIT_DURATION);
			}

			modifyingMusic = true;

			if(musicSource != null && musicSource.isPlaying) {
				
				float totalTime = MusicFadeOutDuration;
				float timeElapsed = 0;
				float progress = 0;
				float startingVolume = musicSource.volume;
				float currentVolume = musicSource.volume;

				DateTime startTime = DateTime.UtcNow;

				while(timeElapsed < totalTime) {
					timeElapsed = (float)(DateTime.UtcNow - startTime).TotalSeconds;
					progress = timeElapsed / totalTime;
					currentVolume = Mathf.Lerp(startingVolume, 0, progress);

					musicSource.volume = currentVolume;
					if(monoMusicToStereo && musicSource2 != null) {
						musicSource2.volume = currentVolume;
					}


					yield return null;
				}

				musicSource.volume = 0;
				CleanupSource(musicSource);

				if(monoMusicToStereo && musicSource2 != null) {
					musicSource2.volume = 0;
					CleanupSource(musicSource2);
				}
			}

			modifyingMusic = false;
		}



		/// <summary>
		/// Plain SFX need sfxOn and music-SFX need musicOn. The cooldown starts now, before the
		/// delay, so repeat calls during the delay are dropped; unknown IDs are logged by
		/// FindSoundEntry and ignored.
		/// </summary>
		public void Play2DAudioOneShot(string audioID, float delay = 0, float? pitchOverride = null, float? volumeOverride = null,string mixer = "", bool musicSFX = false) {
			if(!musicSFX && sfxOn ||(musicSFX && musicOn)) {
				KoSoundEntry sound = FindSoundEntry(audioID);
				if(sound != null && !soundOnCooldown(sound)) {
					BeginCooldown(audioID);
					StartCoroutine(Play2DAudioWithDelay(sound, audioID, delay, pitchOverride, volumeOverride, mixer));

				}


			}

		}



		/// <summary>
		/// Takes the first idle pooled source or adds a new AudioSource to this object, so
		/// sfxSources grows to the largest number of overlapping one-shots; spatialBlend 0 makes
		/// the sound fully 2D.
		/// </summary>
		private IEnumerator Play2DAudioWithDelay(KoSoundEntry sound, string audioID, float delay, float? pitchOverride, float? volumeOverride, string mixer) {
			yield return new WaitForSeconds(delay);

			AudioSource sourceToUse = FindOrCreateEmptySource(sfxSources);
			sourceToUse.volume = volumeOverride.HasValue ? volumeOverride.Value : FindVolume(audioID);
			sourceToUse.pitch = pitchOverride.HasValue ? pitchOverride.Value : FindPitch(audioID);
			sourceToUse.bypassEffects = true;
			sourceToUse.spatialBlend = 0;
			sourceToUse.loop = false;
			sourceToUse.playOnAwake = false;
			// An explicit mixer argument wins over the entry's mixer; an empty result leaves
			// whatever group a reused source had before, and an unknown name is only logged.
			string mixerToUse = string.IsNullOrEmpty(mixer) ? FindMixer(audioID) : mixer;
			if(!string.IsNullOrEmpty(mixerToUse)) {
				AudioMixerGroup[] AudioMixers = mainMixer.FindMatchingGroups(mixerToUse);
				if(AudioMixers.Length > 0) {
					sourceToUse.outputAudioMixerGroup = AudioMixers[0];
				}
				else {
					Debug.LogError("Unknown audio mixer: " + mixerToUse);
				}
			}




			// Retries once per frame for up to MAX_LOAD_ATTEMPTS frames; if the clip is still null
			// the source stays idle and nothing plays.
			sourceToUse.clip = FindClip(audioID);
			int loadAttempts = 0;
			while(sourceToUse.clip == null && loadAttempts < MAX_LOAD_ATTEMPTS) {
				sourceToUse.clip = FindClip(audioID);
				yield return new WaitForEndOfFrame();
				loadAttempts++;
			}
			if(sourceToUse.clip != null) {

				// Clip names are expected to equal sound IDs, because Get3DLoop, StopLoopingAudio
				// and CleanupSource identify sounds by clip.name; a mismatch is only logged.
				if(sourceToUse.clip.name != audioID) {
					Debug.Log(logPrefix  + " This shouldn't happen - Clip: " + sourceToUse.clip.name + " - AudioId: " + audioID);
				}
				sourceToUse.Play();
			}
		}
		/// <summary>
		/// Only sfxOn gates looping 2D sounds; a duration stops the loop automatically after that
		/// many seconds of scaled time.
		/// </summary>
		public void Play2DAudioLooping(string audioID, float? duration = null, float? pitchOverride = null, float? volumeOverride = null,string mixer = "") {
			if(sfxOn) {
				StartCoroutine(Play2DAudioLoopingCO(audioID, duration, pitchOverride, volumeOverride, mixer));
			}
		}

		/// <summary>
		/// Unlike the one-shot path, the cooldown starts only once the clip has loaded, and each
		/// started loop increments refCount and joins loopsPlaying so it can be paused with SFX,
		/// stopped and unloaded later.
		/// </summary>
		public IEnumerator Play2DAudioLoopingCO(string audioID, float? duration, float? pitchOverride, float? volumeOverride, string mixer) {
			KoSoundEntry sound = FindSoundEntry(audioID);
			if(sound != null && !soundOnCooldown(sound)) {
				AudioSource sourceToUse = new AudioSource();

				bool hasBeenFound = false;
				// Reuses the first idle looping source; otherwise a new component is added and
				// kept in loopingSources for later reuse.
				for(int i =0; i < loopingSources.Count; i++) {
					if(!loopingSources[i].isPlaying) {
						hasBeenFound = true;
						sourceToUse = loopingSources[i];
						break;
					}
				}	


				if(!hasBeenFound) {
					sourceToUse = gameObject.AddComponent<AudioSource>();
					loopingSources.Add(sourceToUse);
				}


				sourceToUse.volume = volumeOverride.HasValue ? volumeOverride.Value : FindVolume(audioID);
				sourceToUse.pitch = pitchOverride.HasValue ? pitchOverride.Value : FindPitch(audioID);
				sourceToUse.loop = true;
				sourceToUse.spatialBlend = 0;
				string mixerToUse = string.IsNullOrEmpty(mixer) ? FindMixer(audioID) : mixer;
				if(!string.IsNullOrEmpty(mixerToUse)) {
					AudioMixerGroup[] AudioMixers = mainMixer.FindMatchingGroups(mixerToUse);
					if(AudioMixers.Length > 0) {
						sourceToUse.outputAudioMixerGroup = AudioMixers[0];
					}
					else {
						Debug.LogError("Unknown audio mixer: " + mixerToUse);
					}
				}
				sourceToUse.clip = FindClip(audioID);

				int loadAttempts = 0;
				while(sourceToUse.clip == null && loadAttempts < MAX_LOAD_ATTEMPTS) {
					sourceToUse.clip = FindClip(audioID);
					yield return new WaitForEndOfFrame();
					loadAttempts++;
				}


				if(sourceToUse.clip != null) {
					BeginCooldown(audioID);
					sourceToUse.Play();

					IncreaseRefCount(audioID);

					

					loopsPlaying.Add(sourceToUse);

					// The timed stop goes through StopLoopingAudio, which stops every pooled
					// looping source holding this ID, not only this one.
					if(duration.HasValue) {
						StartCoroutine(UnloadLoopAfterTime(audioID, duration.Value));
					}
				}
			}
		}


		/// <summary>
		/// Plays on an AudioSource attached to sourceGO, so the sound follows that object; gated
		/// only by sfxOn.
		/// </summary>
		public void Play3DAudio(string audioID, GameObject sourceGO, float maxDistance, bool looping = false,  float delay = 0, float? pitchOverride = null, float? volumeOverride = null,string mixer = "", bool fadeIn = false, float startVolume = 0, float fadeTime = 0) {
			if(sfxOn) {
				StartCoroutine(Play3DAudioCO(audioID, sourceGO, maxDistance, looping, delay, pitchOverride, volumeOverride, mixer, fadeIn, startVolume, fadeTime));
			}
		}

		/// <summary>
		/// Source choice: an object with KoPooledSfx uses its first AudioSource and is started
		/// through the pool component; otherwise a looping request first reuses a source already
		/// holding this clip, then any idle source, and finally a newly added AudioSource.
		/// </summary>
		public IEnumerator Play3DAudioCO(string audioID, GameObject sourceGO, float maxDistance, bool looping, float delay, float? pitchOverride, float? volumeOverride, string mixer, bool fadeIn, float startVolume, float fadeTime) {
			yield return new WaitForSeconds(delay);
			KoSoundEntry soundEntry = FindSoundEntry(audioID);
			if(soundEntry != null && !soundOnCooldown(soundEntry)) {
				AudioSource sourceToUse = null;
				AudioSource[] sources = sourceGO.GetComponents<AudioSource>();

				bool exisitingLoopFound = false;

				KoPooledSfx pooledSfx = sourceGO.gameObject.GetComponent<KoPooledSfx>();
				float finalVolume = 0;

				if(pooledSfx != null) {
					sourceToUse = sourceGO.GetComponent<AudioSource>();
				}
				else if(sources.Length > 0) {
					if(looping) {
						sourceToUse = Get3DLoop(audioID, sources);
					}
					if(sourceToUse == null) {
						for(int i = 0; i < sources.Length; i++) {
							if(!sources[i].isPlaying) {
								sourceToUse = sources[i];
								break;
							}
						}
					}
					else {
						// A reused loop is not counted again in refCount or loopsPlaying further
						// down.
						exisitingLoopFound = true;
					}

				}
				else {
					sourceToUse = sourceGO.AddComponent<AudioSource>();
				}

				if(sourceToUse == null) {
					sourceToUse = sourceGO.AddComponent<AudioSource>();
				}

				// With fadeIn the source starts at startVolume and finalVolume holds the target
				// reached over fadeTime.
				if(!fadeIn) {
					sourceToUse.volume = volumeOverride.HasValue ? volumeOverride.Value : FindVolume(audioID);
				}
				else {
					finalVolume = volumeOverride.HasValue ? volumeOverride.Value : FindVolume(audioID);
					sourceToUse.volume = startVolume;
				}
				sourceToUse.pitch = pitchOverride.HasValue ? pitchOverride.Value : FindPitch(audioID);
				sourceToUse.loop = looping;
				// Logarithmic rolloff out to maxDistance, no Doppler shift and full 3D spatial
				// blend.
				sourceToUse.rolloffMode = AudioRolloffMode.Logarithmic ;
				sourceToUse.maxDistance = maxDistance;
				sourceToUse.dopplerLevel = 0f;
				sourceToUse.spatialBlend = 1;
				sourceToUse.reverbZoneMix = 1f;
				sourceToUse.playOnAwake = false;

				#region Mixers
				string mixerToUse = string.IsNullOrEmpty(mixer) ? FindMixer(audioID) : mixer;
				if(!string.IsNullOrEmpty(mixerToUse)) {
					AudioMixerGroup[] AudioMixers = mainMixer.FindMatchingGroups(mixerToUse);
					if(AudioMixers.Length > 0) {
						sourceToUse.outputAudioMixerGroup = AudioMixers[0];
					}
					else {
						Debug.LogError("Unknown audio mixer: " + mixerToUse);
					}
				}
				#endregion
				sourceToUse.clip = FindClip(audioID);

				int loadAttempts = 0;
				while(sourceToUse.clip == null && loadAttempts < MAX_LOAD_ATTEMPTS) {
					sourceToUse.clip = FindClip(audioID);
					yield return new WaitForEndOfFrame();
					loadAttempts++;
				}


				if(sourceToUse.clip != null) {
					if(pooledSfx == null) {
						sourceToUse.Play();
					}
					else {
						pooledSfx.Play();
					}

					// Only a newly started 3D loop is counted and tracked, so toggling SFX pauses
					// it and Stop3DLoop can release it.
					if(looping && !exisitingLoopFound) {
						IncreaseRefCount(audioID);
						loopsPlaying.Add(sourceToUse);
					}

					BeginCooldown(audioID);



					// One-shot 3D sounds get a watcher that waits for playback to end and may
					// unload the clip.
					if(!looping) {
						StartCoroutine(ClearAudioSource(audioID, sourceToUse));
					}

					// The fade stops early if the source is destroyed or stops playing; with
					// startVolume 0, a final volume of 1 and fadeTime 2, a frame at 0.5 s sets
					// 0.25.
					if(fadeIn) {
						float totalTime = fadeTime;
						float timeElapsed = 0;
						float progress = 0;
						float currentVolume = startVolume;

						DateTime startTime = DateTime.UtcNow;

						while(sourceToUse != null && sourceToUse.isPlaying &&  timeElapsed < totalTime) {
							timeElapsed = (float)(DateTime.UtcNow - startTime).TotalSeconds;
							progress = timeElapsed / totalTime;
							currentVolume = Mathf.Lerp(startVolume, finalVolume, progress);

							sourceToUse.volume = currentVolume;

							yield return null;
						}

						if(sourceToUse != null) {
							sourceToUse.volume = finalVolume;
						}
					}
				}
			}
		}

		/// <summary>
		/// Picks a random variant for the character, falls back to the default character, and plays
		/// it at once instead of queueing it. A variant delay replaces the delay argument, and its
		/// pitch and volume override the entry's. With is3D, source and maxDistance must be
		/// supplied, since maxDistance.Value is read.
		/// </summary>
		public void PlayAudioEvent(string audioEventID, string character, float delay = 0, bool is3D = false, GameObject source = null, float? maxDistance = null,string mixer = "") {
			KoAudioEventEntry audioEvent = FindAudioEventEntry(audioEventID);
			if(audioEvent != null && !soundOnCooldown(audioEvent)) {
				KoRandomAudioInfo info = new KoRandomAudioInfo();
				string audioID = audioEvent.getRandomAudioID(character, out info);

				if(string.IsNullOrEmpty(audioID)) {
					audioID = audioEvent.getRandomAudioID(DEFAULT_CHARACTER, out info);
				}

				if(!string.IsNullOrEmpty(audioID)) {
					#region MixerAssignment
					float activeDelay = 0;
					string mixerToUse;
					activeDelay = !info.delay.HasValue ? delay : info.delay.Value;

					mixerToUse = string.IsNullOrEmpty(mixer) ? audioEvent.mixer : mixer;	
					#endregion

					if(is3D) {

						Play3DAudio(audioID, source, maxDistance.Value, false, activeDelay, info.pitch, info.volume, mixerToUse);
					}
					else {
						Play2DAudioOneShot(audioID, activeDelay, info.pitch, info.volume, mixerToUse);

					}


				}




				// The event's cooldown starts even when no variant was found, and is separate from
				// the chosen sound's own cooldown started by the play call.
				BeginCooldown(audioEventID, SoundType.soundEvent);

			}
		}

		/// <summary>
		/// Same variant selection as PlayAudioEvent, but the result is enqueued by the event's
		/// priority and played later by PlayEvents one at a time.
		/// </summary>
		public void QueueAudioEvent(string audioEventID, string character, float delay = 0, bool is3D = false, GameObject source = null, float? maxDistance = null,string mixer = "") {
			KoAudioEventEntry audioEvent = FindAudioEventEntry(audioEventID);
			if(audioEvent != null && !soundOnCooldown(audioEvent)) {
				KoRandomAudioInfo info = new KoRandomAudioInfo();
				string audioID = audioEvent.getRandomAudioID(character, out info);


				if(string.IsNullOrEmpty(audioID)) {
					audioID = audioEvent.getRandomAudioID(DEFAULT_CHARACTER, out info);
				}

				if(!string.IsNullOrEmpty(audioID)) {
					float activeDelay = 0;
					string mixerToUse;
					activeDelay = !info.delay.HasValue ? delay : info.delay.Value;

					mixerToUse = string.IsNullOrEmpty(mixer) ? audioEvent.mixer : mixer;



					KoAudioEvent newEvent = new KoAudioEvent(audioID, audioEvent.priority, activeDelay, info.pitch, info.volume, is3D, source, maxDistance, mixerToUse);

					voicePQ.Enqueue(newEvent);
				}

				BeginCooldown(audioEventID, SoundType.soundEvent);
			}
		}

		/// <summary>
		/// Takes the highest-priority event only when no voice is playing. If the clip never loads
		/// the event is dropped and voPlaying stays false, so the next event can start on a later
		/// frame.
		/// </summary>
		private IEnumerator PlayEvents() {
			if(voicePQ.Count() > 0 && !voPlaying) {
				KoAudioEvent audioEvent = voicePQ.Dequeue();

				//Play Event
				AudioClip clip = FindClip(audioEvent.audioID);
				int loadAttempts = 0;
				while(clip == null && loadAttempts < MAX_LOAD_ATTEMPTS) {
					clip = FindClip(audioEvent.audioID);
					yield return new WaitForEndOfFrame();
					loadAttempts++;
				}
				if(clip != null) {

					// StartCoroutine runs TrackAudioPlayTime up to its first yield at once, so
					// voPlaying is set before the sound starts; a 2.5 s clip with a 0.5 s delay
					// holds the queue for 3 s.
					StartCoroutine(TrackAudioPlayTime(clip.length + audioEvent.delay));

					if(audioEvent.is3D) {
						Play3DAudio(audioEvent.audioID, audioEvent.source, audioEvent.maxDistance, false, audioEvent.delay, audioEvent.pitch, audioEvent.volume, audioEvent.mixer);
					}
					else {
						Play2DAudioOneShot(audioEvent.audioID, audioEvent.delay, audioEvent.pitch, audioEvent.volume, audioEvent.mixer);
					}
				}


			}


		}

		/// <summary>
		/// Counts scaled Time.deltaTime, so a zero timeScale also holds the voice queue.
		/// </summary>
		public IEnumerator TrackAudioPlayTime(float duration) {
			voPlaying = true;
			float currentPlayTime = 0;
			while(currentPlayTime < duration) {
				currentPlayTime += Time.deltaTime;
				yield return null;
			}
			voPlaying = false;
		}



		#endregion Play Audio

		#region Find Components
		#region Sound Entry
		/// <summary>
		/// Fetching the clip extends the entry's lifetime by lifetimeIncrease, 0 by default; an
		/// unknown ID is logged and returns null, which the callers' retry loops keep retrying
		/// until their limit.
		/// </summary>
		private AudioClip FindClip(string audioID, float lifetimeIncrease = 0) {
			KoSoundEntry entry;
			if(soundEntries.TryGetValue(audioID, out entry)) {
				AudioClip clip = entry.GetClip();
				entry.IncreaseClipLifetime(lifetimeIncrease);
				return clip;

			}
			else {
				
				Debug.LogError(logPrefix + "SoundEntries dictionary does not contain key: "+ audioID);
				return null;
			}
		}

		/// <summary>
		/// A null ID is logged instead of reaching TryGetValue, which throws on a null key.
		/// </summary>
		private KoSoundEntry FindSoundEntry(string audioID) {
			if(audioID != null) {
				KoSoundEntry entry;
				if(soundEntries.TryGetValue(audioID, out entry)) {
					return entry;

				}
				else {
					Debug.LogError( logPrefix + "SoundEntries dictionary does not contain key: "+ audioID);
					return null;
				}
			}
			else {
				Debug.LogError(logPrefix + "Audio ID is null: " + audioID);
				return null;
			}

		}
		#endregion

		#region Sound Event Entry
		private KoAudioEventEntry FindAudioEventEntry(string audioEventID) {
			if(audioEventID != null) {
				KoAudioEventEntry entry;
				if(audioEventEntries.TryGetValue(audioEventID, out entry)) {
					return entry;

				}
				else {
					Debug.LogError( logPrefix + "audioEventEntries dictionary does not contain key: "+ audioEventID);
					return null;
				}
			}
			else {
				Debug.LogError(logPrefix + "Audio Event ID is null: " + audioEventID);
				return null;
			}
		}
		#endregion
		#region Sources
		/// <summary>
		/// Returns the first non-playing source in list order, or null when all are busy or the
		/// list is empty.
		/// </summary>
		private AudioSource FindEmptySource(List<AudioSource> sources) {
			for(int i =0; i < sources.Count; i++) {
				if(!sources[i].isPlaying) {
					return sources[i];
				}
			}
			return null;
		}

		/// <summary>
		/// Grows the given pool by adding a component to this manager's object when every source is
		/// busy.
		/// </summary>
		private AudioSource FindOrCreateEmptySource(List<AudioSource> sources) {
			AudioSource returnValue = FindEmptySource(sources);

			if(returnValue == null) {
				returnValue = gameObject.AddComponent<AudioSource>();
				sources.Add(returnValue);
			}

			return returnValue;
		}

		/// <summary>
		/// Matches by clip name, so it finds a source whose current clip is this sound whether or
		/// not it is playing.
		/// </summary>
		public AudioSource Get3DLoop(string audioID, AudioSource[] sources) {

			AudioSource returnValue = null;

			for(int i = 0; i < sources.Length; i++) {
				if(sources[i].clip != null && sources[i].clip.name == audioID) {
					returnValue = sources[i];
					break;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Unknown IDs are logged and yield 0 here and in FindPitch, while FindMixer yields an
		/// empty string, which leaves a reused source on its previous group.
		/// </summary>
		private float FindVolume(string audioID) {
			KoSoundEntry entry;
			if(soundEntries.TryGetValue(audioID, out entry)) {
				return entry.Volume;

			}
			else {
				Debug.LogError(logPrefix + "SoundEntries dictionary does not contain key: "+ audioID);
				return 0;
			}
		}

		private float FindPitch(string audioID) {
			KoSoundEntry entry;
			if(soundEntries.TryGetValue(audioID, out entry)) {
				return entry.Pitch;

			}
			else {
				Debug.LogError(logPrefix + "SoundEntries dictionary does not contain key: "+ audioID);
				return 0;
			}
		}

		private string FindMixer(string audioID) {
			KoSoundEntry entry;
			if(soundEntries.TryGetValue(audioID, out entry)) {
				return entry.mixer;
			}
			else {
				Debug.LogError(logPrefix + "SoundEntries dictionary does not contain key: "+ audioID);
				return string.Empty;
			}
		}
		#endregion
		#endregion Find Components

		#region Clear AudioSource Components
		/// <summary>
		/// Polls each frame until the one-shot ends or the source is destroyed. For entries not
		/// auto-unloaded, the clip is unloaded only when refCount for its name is exactly 1;
		/// otherwise it stays loaded.
		/// </summary>
		private IEnumerator ClearAudioSource(string audioID, AudioSource source) {
			while(source && source.isPlaying) {
				yield return new WaitForEndOfFrame();
			}
			KoSoundEntry soundEntry = null;
			if(source != null && source.clip != null) {
				soundEntry = FindSoundEntry(audioID);
			}

			// refCount is indexed by clip name here and by audioID elsewhere; the two agree only
			// when clips are named after their sound IDs.
			if(soundEntry != null && !soundEntry.shouldAutoUnload &&refCount[source.clip.name] == 1) {
				UnloadAudioFile(audioID);
				DecreaseRefCount(audioID);
			}

		}

		/// <summary>
		/// Unloads by clip.name, so it also relies on clip names matching sound IDs; the clip is
		/// detached from the source before unloading.
		/// </summary>
		public void CleanupSource(AudioSource source) {
			if(source != null) {
				source.Stop();
				if(source.clip != null) {
					string audioID = source.clip.name;
					source.clip = null;
					UnloadAudioFile( audioID);
				}
			}
		}

		/// <summary>
		/// Unloads only entries that are not auto-unloaded, and only at a count of exactly 1; a
		/// missing refCount key is logged.
		/// </summary>
		private void ClearLoopingAudioSource(string audioID, AudioSource source) {
			KoSoundEntry soundEntry = null;
			if(source != null && source.clip != null) {
				soundEntry = FindSoundEntry(audioID);
			}

			if(soundEntry != null && !soundEntry.shouldAutoUnload) {
			
				if(refCount.ContainsKey(audioID)) {
					if(refCount[audioID] == 1) {
						UnloadAudioFile(audioID);
						DecreaseRefCount(audioID);
					}
				}
				else {
					Debug.LogError(logPrefix + " refCount does not contain audioID: " + audioID);
				}
			}
		}
		#endregion

		#region Looking Loops
		/// <summary>
		/// Walks backwards so RemoveAt does not skip elements. Without clearList, stopped sources
		/// stay listed for ResumeAllLoopingSFX; with it, clips are detached and the list is
		/// emptied. Destroyed sources are pruned either way.
		/// </summary>
		public void StopAllLoopingSFX(bool clearList = false) {
			for(int i = loopsPlaying.Count -1; i >= 0; i--) {
				if(loopsPlaying[i] != null) {
					loopsPlaying[i].Stop();
					if(clearList && loopsPlaying[i].clip != null) {
						loopsPlaying[i].clip = null;
					}
				}
				if(loopsPlaying[i] == null || clearList) {
					loopsPlaying.RemoveAt(i);
				}
			}
		}
		/// <summary>
		/// Replays each tracked source from the start of its clip and prunes destroyed ones,
		/// walking backwards for the same reason as StopAllLoopingSFX.
		/// </summary>
		public void ResumeAllLoopingSFX() {
			for(int i = loopsPlaying.Count - 1; i >= 0; i--) {
				if(loopsPlaying[i] == null) {
					loopsPlaying.RemoveAt(i);
				}
				else {
					loopsPlaying[i].Play();
				}
			}
		}

		/// <summary>
		/// Affects only the manager's own loopingSources whose clip name matches. At a count of 1
		/// the clip is unloaded through ClearLoopingAudioSource; above that the count just drops by
		/// one. Clearing the clip last lets Play2DAudioLoopingCO reuse the source.
		/// </summary>
		public void StopLoopingAudio(string audioID) {

			for(int i = 0; i < loopingSources.Count; i++) {
				if(loopingSources[i].clip != null && loopingSources[i].clip.name == audioID) {
					loopingSources[i].Stop();
					loopsPlaying.Remove(loopingSources[i]);
					if(refCount[audioID] == 1) {
						ClearLoopingAudioSource(audioID, loopingSources[i]);
					}
					else {
						DecreaseRefCount(audioID);
					}
					loopingSources[i].clip = null;
				}

			}
		}

		/// <summary>
		/// Counts scaled time before stopping, so the stop is delayed while timeScale is zero.
		/// </summary>
		public IEnumerator UnloadLoopAfterTime(string audioID, float duration) {
			float currentPlayTime = 0;
			while(currentPlayTime < duration) {
				currentPlayTime += Time.deltaTime;
				yield return null;
			}

			StopLoopingAudio(audioID);
		}

		/// <summary>
		/// Returns whether any given source held this clip. With fadeTime above 0 the stop is
		/// handed to FadeOutSingleLoop, with fadeAmount lowering the end volume; otherwise it stops
		/// at once and releases refCount like StopLoopingAudio, but only for entries not
		/// auto-unloaded.
		/// </summary>
		public bool Stop3DLoop(string audioID, AudioSource[] sources, float fadeTime = 0, float fadeAmount = 0) {
			bool returnValue = false;
			if(sources.Length == 0) {
				return returnValue;
			}
			for(int i = 0; i < sources.Length; i++) {
				if(sources[i].clip != null && sources[i].clip.name == audioID) {
					returnValue = true;
					if(fadeTime > 0) {
						float originalVolume = sources[i].volume;
						StartCoroutine(FadeOutSingleLoop(audioID, sources[i], originalVolume * fadeAmount, originalVolume, fadeTime));
					}
					else {
						sources[i].Stop();
						loopsPlaying.Remove(sources[i]);
						KoSoundEntry soundEntry = FindSoundEntry(audioID);
						if(soundEntry != null && !soundEntry.shouldAutoUnload) {
							if(refCount[audioID] <= 1) {
								ClearLoopingAudioSource(audioID, sources[i]);
							}
							else {
								DecreaseRefCount(audioID);
							}
						}
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Stops without touching refCount, loopsPlaying or clip memory, so a tracked loop stopped
		/// here is restarted by ResumeAllLoopingSFX.
		/// </summary>
		public void StopSounds(string audioID, AudioSource[] sources) {
			if(sources.Length == 0) {
				return;
			}
			for(int i = 0; i < sources.Length; i++) {
				if(sources[i].clip != null && sources[i].clip.name == audioID) {
					sources[i].Stop();
				}
			}
		}
		#endregion loop functions

		#region Fade Functions
		/// <summary>
		/// Elapsed time grows by scaled deltaTime after each yield, so the first frame keeps the
		/// original volume, and every step checks that the source still exists. After the fade it
		/// stops and releases the loop as an immediate Stop3DLoop would.
		/// </summary>
		private IEnumerator FadeOutSingleLoop(string audioID, AudioSource source, float targetVolumePercent, float originalVolume, float fadeTime){
			float progress = 0;
			float elapsedTime = 0;

			float targetVolume = originalVolume * targetVolumePercent;
			while(elapsedTime < fadeTime) {
				progress = elapsedTime/fadeTime;

				if(source) {
					source.volume = Mathf.Lerp(originalVolume,targetVolume,progress);
				}
				yield return null;

				elapsedTime += Time.deltaTime;
			}

			if(source) {
				source.Stop();
				loopsPlaying.Remove(source);
				KoSoundEntry sound = FindSoundEntry(audioID);
				if(sound != null && !sound.shouldAutoUnload) {
					if(refCount[audioID] <= 1) {
						ClearLoopingAudioSource(audioID, source);
					}
					else {
						DecreaseRefCount(audioID);
					}
				}
			}
		}
		#endregion

		#region manage snds
		#region Cooldown management
		/// <summary>
		/// Does nothing when the entry is already cooling down or its maxCooldown is 0 or less.
		/// Grouped entries block every entry of the group through HandleGroupCooldown; others run
		/// their own UpdateCooldown coroutine.
		/// </summary>
		protected void BeginCooldown(string audioID, SoundType stype = SoundType.sound) {
			KoAudioEntry source;
			if(stype == SoundType.soundEvent) {
				source = FindAudioEventEntry(audioID);
			}
			else {
				source = FindSoundEntry(audioID);
			}
			if(!soundOnCooldown(source) && source.maxCooldown > 0) {
				if(!string.IsNullOrEmpty(source.cooldownGroup)) {
					StartCoroutine(HandleGroupCooldown(source));
				}
				else {
					StartCoroutine(source.UpdateCooldown());
				}	
			}
		}

		/// <summary>
		/// An entry counts as cooling down when its own flag is set or when its group is listed in
		/// groupsOnCooldown.
		/// </summary>
		private bool soundOnCooldown(KoAudioEntry sound) {
			bool returnValue = sound.onCooldown;

			if(!string.IsNullOrEmpty(sound.cooldownGroup) && !returnValue) {
				returnValue = groupsOnCooldown.Contains(sound.cooldownGroup);
			}

			return returnValue;
		}

		/// <summary>
		/// Accumulates scaled time into currentCooldown; with maxCooldown 0.3 at 60 fps it lasts
		/// about 18 frames. The group is added to a list, and the final Remove takes out one
		/// occurrence.
		/// </summary>
		private IEnumerator HandleGroupCooldown(KoAudioEntry source) {
			groupsOnCooldown.Add(source.cooldownGroup);

			source.onCooldown = true;

			while(source.currentCooldown < source.maxCooldown) {
				source.currentCooldown += Time.deltaTime;
				yield return null;
			}

			source.currentCooldown = 0;
			source.onCooldown = false;

			groupsOnCooldown.Remove(source.cooldownGroup);
		}
		#endregion

		/// <summary>
		/// Non-streaming clips are cleared and decrement refCount; streaming music is cleared with
		/// true and leaves the count alone. An unknown ID or an already empty clip is only logged.
		/// </summary>
		public void UnloadAudioFile(string audioID) {
			KoSoundEntry entry;
			if(soundEntries.TryGetValue(audioID, out entry)) {
				if(entry.ClipInMemory()) {
					if(!entry.isStreamingMusic) {
						entry.ClearClip();
						DecreaseRefCount(audioID);
					}
					else {
						entry.ClearClip(true);
					}
				}
				else {
					Debug.Log(logPrefix + audioID + " Clip to unload was null. This is odd, but shouldn't be dangerous.");
				}
			}
			else {
				Debug.Log(logPrefix + audioID + " KoSoundEntry to unload was null. There is probably a naming issue somewhere in the audio logic.");
			}
		}
		#endregion manage snds
		#region manage refcounting
		/// <summary>
		/// Indexing throws KeyNotFoundException for an ID never registered by initializeAudio,
		/// unlike DecreaseRefCount, which checks the key.
		/// </summary>
		public void IncreaseRefCount(string audioID) {
			refCount[audioID]++;
		}

		/// <summary>
		/// Floors at zero, so several unload paths decrementing the same sound cannot push the
		/// count negative.
		/// </summary>
		public void DecreaseRefCount(string audioID) {

			if(refCount.ContainsKey(audioID)) {
				if(refCount[audioID] > 0) {
					refCount[audioID]--;
				}
			}
			else {
				Debug.LogError(logPrefix + " refCount does not contain audioID: " + audioID);
			}
		}

		/// <summary>
		/// Handler for the "_unloaded" events; the first event parameter carries the sound ID.
		/// </summary>
		public void DecreaseRefCountEvent(EventParamsInfo epi) {
			string audioID = epi.GetObjectAtIndex<string>(0);

			DecreaseRefCount(audioID);
		}
		#endregion

		#region SEMITONE Calculator
		/// <summary>
		/// Pitch multiplier for a shift of semiTone steps: 0 gives 1, 12 gives about 2 (an octave
		/// up) and -12 about 0.5; the result suits pitchOverride.
		/// </summary>
		public static float semiTonalStep(int semiTone) {

			return Mathf.Pow (SEMI_TONE, semiTone);
		}
		#endregion 

		#region Test Functions
		/// <summary>
		/// Logs every sound whose name no voice entry's charAudioList references, so sounds played
		/// directly by ID are also reported; the cost grows with sounds times all variant entries.
		/// </summary>
		protected void usedAudio(List<KoSoundEntry> soundsList, List<KoAudioEventEntry> voList) {
			for(int i = 0; i < soundsList.Count; i++){
				bool hasBeenFound = false;
				for(int j = 0; j < voList.Count; j++) {
					for(int k = 0; k < voList[j].charAudioList.Count; k++) {
						if(soundsList[i].soundName == voList[j].charAudioList[k].audioID) {
							hasBeenFound = true;
							break;
						}
					}
				}
				if(!hasBeenFound) {
					Debug.Log("Unused audio id: " + soundsList[i].soundName);
				}
			}

		}
		#endregion print unused audio
	}

}
