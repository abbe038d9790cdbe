/*
 * Binds a UI Toggle to the music setting of the KoAudioManager singleton, and writes toggle
 * changes back inverted, so on means music off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoMusicToggle : MonoBehaviour
	{
		private Toggle MusicToggle;	
		
		private void Awake () 
		{
			MusicToggle = gameObject.GetComponent<Toggle>();
			MusicToggle.isOn = KoSingletonComponent<KoAudioManager>.Instance.isMusicOn;
			MusicToggle.onValueChanged.AddListener(ChangeSettings);	
		}

		private void OnEnable ()
		{
			// The listener is detached first so that the isOn assignment below does not fire
			// ChangeSettings and write the value back.
			MusicToggle.onValueChanged.RemoveListener(ChangeSettings);
			if(KoSingletonComponent<KoAudioManager>.Instance != null)
			{
				MusicToggle.isOn = !KoSingletonComponent<KoAudioManager>.Instance.isMusicOn;
			}
			MusicToggle.onValueChanged.AddListener(ChangeSettings);
		}
		
		void ChangeSettings(bool state)
		{
			if(KoSingletonComponent<KoAudioManager>.Instance != null)
			{
				KoSingletonComponent<KoAudioManager>.Instance.setMusicState(!state);
			}
		}
	}
}
