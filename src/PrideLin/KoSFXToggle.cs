/*
 * Binds a UI Toggle to the sound-effects setting of the KoAudioManager singleton, and writes
 * toggle changes back inverted, so on means effects off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoSFXToggle : MonoBehaviour
	{
		Toggle SFXToggle;	
		
		// Use this for initialization
		void Awake () 
		{
			SFXToggle = gameObject.GetComponent<Toggle>();
			SFXToggle.isOn = KoSingletonComponent<KoAudioManager>.Instance.isSFXOn;
			SFXToggle.onValueChanged.AddListener(ChangeSettings);	
		}
		
		void OnEnable ()
		{
			// The listener is detached first so that the isOn assignment below does not fire
			// ChangeSettings and write the value back.
			SFXToggle.onValueChanged.RemoveListener(ChangeSettings);
			if(KoSingletonComponent<KoAudioManager>.Instance != null)
			{
				SFXToggle.isOn = !KoSingletonComponent<KoAudioManager>.Instance.isSFXOn;
			}
			SFXToggle.onValueChanged.AddListener(ChangeSettings);
		}
		
		void ChangeSettings(bool state)
		{
			if(KoSingletonComponent<KoAudioManager>.Instance != null)
			{
				KoSingletonComponent<KoAudioManager>.Instance.setSFXState(!state);
			}
		}
		
	}
}
