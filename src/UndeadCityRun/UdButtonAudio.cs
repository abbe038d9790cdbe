namespace UndeadCityRun
{
	using UnityEngine;
	using UnityEngine.UI;
	using UnityEngine.Events;


	/// <summary>
	/// Needs a Button on the same object; Start subscribes to its onClick, so without one no sound
	/// is ever sent.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class UdButtonAudio : MonoBehaviour 
	{
		[SerializeField]
		private UdAudioManager.ButtonSound buttonType;

		/// <summary>
		/// Gets or sets the type of the button.
		/// </summary>
		/// <value>The type of the button.</value>
		public UdAudioManager.ButtonSound ButtonType
		{
			get
			{
				return this.buttonType;
			}

			set
			{
				this.buttonType = value;
			}
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		private void Start()
		{
			var btn = gameObject.GetComponent<Button>();

			if(btn != null)
			{
				btn.onClick.AddListener(PlaySound);
			}
		}

		/// <summary>
		/// Plays the sound.
		/// </summary>
		private void PlaySound()
		{
			// Sound playback is left to whatever listens for "BUTTON_AUDIO"; the sender object and
			// the sound type travel with the event.
			KoEvents.DispatchEvent("BUTTON_AUDIO", this.gameObject, buttonType);
		}
	}
}
