namespace UndeadCityRun
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;


	/// <summary>
	/// Needs a Toggle on the same object; each value change sends one sound event, picked by the
	/// new state.
	/// </summary>
	[RequireComponent(typeof(Toggle))]
	public class UdToggleAudio : MonoBehaviour 
	{
		[SerializeField]
		private UdAudioManager.ButtonSound onSound;
		[SerializeField]
		private UdAudioManager.ButtonSound offSound;

		/// <summary>
		/// Gets or sets the type of the on sound.
		/// </summary>
		/// <value>The type of the on sound.</value>
		public UdAudioManager.ButtonSound OnSound
		{
			get
			{
				return onSound;
			}

			set
			{
				onSound = value;
			}
		}

		/// <summary>
		/// Gets or sets the type of the off sound.
		/// </summary>
		/// <value>The type of the off sound.</value>
		public UdAudioManager.ButtonSound OffSound
		{
			get
			{
				return offSound;
			}

			set
			{
				offSound = value;
			}
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			var btn = gameObject.GetComponent<Toggle>();

			if(btn != null)
			{
				// onValueChanged fires on every change, including ones made from code, so those
				// also play a sound.
				btn.onValueChanged.AddListener(PlaySound);
			}
		}

		/// <summary>
		/// Plays the sound for the new toggle value.
		/// </summary>
		/// <param name="on">If set to <c>true</c> on.</param>
		private void PlaySound(bool on)
		{
			// The new state decides the sound: true sends OnSound and false sends OffSound,
			// through the same "BUTTON_AUDIO" event the buttons use.
			if(on)
			{
				KoEvents.DispatchEvent("BUTTON_AUDIO", this.gameObject, OnSound);
			}
			else
			{
				KoEvents.DispatchEvent("BUTTON_AUDIO", this.gameObject, OffSound);
			}
		}

	}
}
