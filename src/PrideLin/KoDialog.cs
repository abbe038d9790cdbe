/*
 * Runs a dialog with a title, status text and an optional cancel button, which closes on cancel,
 * on a named KoEvents event, or through ShutDown. Values assigned before Start are pushed to the
 * UI in Start; after that the property setters update the UI directly. Every close path goes
 * through KillDialog, which broadcasts DIALOG_CLOSED with the instance ID before destroying the
 * GameObject. OnDestroy then removes the dialog's KoEvents listeners.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

namespace PrideLin
{
	public class KoDialog : MonoBehaviour, KoEventListener
	{

		public const string DIALOG_CLOSED = "DIALOG_CLOSED";

		[SerializeField]
		protected Text _titleText;

		[SerializeField]
		protected Text _statusText;

		[SerializeField]
		protected Button _cancelButton;

		protected string _title;

		protected string _status;

		protected bool _canCancel;

		protected string _closeOnEvent;

		/// <summary>
		/// This only fills the backing fields; Start copies them to the UI.
		/// </summary>
		public KoDialog(string title, string status, bool canCancel, string closeOnEvent = "")
		{
			this._title = title;
			this._status = status;
			this._canCancel = canCancel;
			this._closeOnEvent = closeOnEvent;
		}

		public KoDialog()
		{
		}

		public string Title {
			get {
				return _title;
			}
			set {
				_title = value;
				if (_titleText != null) {
					_titleText.text = _title;
				}
			}
		}

		public string Status {
			get {
				return _status;
			}
			set {
				_status = value;
				if (_statusText != null) {
					_statusText.text = _status;
				}
			}
		}

		public bool CanCancel {
			get {
				return _canCancel;
			}
			set {
				_canCancel = value;
				if (_cancelButton != null) {
					_cancelButton.gameObject.SetActive(_canCancel);
				}
			}
		}

		public string CloseOnEvent {
			get {
				return _closeOnEvent;
			}
			set {
				_closeOnEvent = value;
				// The listener is swapped only when _statusText is assigned and the new name is
				// non-empty; otherwise just the field changes.
				if (_statusText != null && !string.IsNullOrEmpty (_closeOnEvent)) {
					KoEvents.RemoveListener (this);
					KoEvents.RegisterEventListener (_closeOnEvent, this, HandleCloseEvent);
				}
			}
		}


		// Use this for initialization
		protected virtual void Start () {
			if (_titleText != null) {
				_titleText.text = _title;
			}

			if (_statusText != null) {
				_statusText.text = _status;
			}

			if (_cancelButton != null) {
				_cancelButton.onClick.AddListener (Cancel);
				_cancelButton.gameObject.SetActive(_canCancel);
			}

			// An empty name, which is the constructor default, means no event closes the dialog.
			if (!string.IsNullOrEmpty (_closeOnEvent)) {
				KoEvents.RegisterEventListener (_closeOnEvent, this, HandleCloseEvent);
			}
		}
		

		//Clear events when the dialog is destroyed.
		protected void OnDestroy() {
			KoEvents.RemoveListener(this);
		}

		protected virtual void KillDialog() {
			// The instance ID lets listeners tell which dialog closed. Destroying the GameObject
			// then triggers OnDestroy.
			KoEvents.DispatchEvent(DIALOG_CLOSED, GetInstanceID());
			UnityEngine.Object.Destroy(this.gameObject);
		}

		/// <summary>
		/// Shuts down the dialog.
		/// </summary>
		/// <param name="manualCancel">If set to <c>true</c> shows cancel button and waits for user to take action.</param>
		/// <param name="delay">Delay, in seconds, before dialog disappears. If null, dialog is deleted at once unless manualCancel is set.</param>
		public virtual void ShutDown(bool manualCancel = false, float? delay = null) {
			if (manualCancel) {
				// This can only switch the cancel button on; passing false leaves its current
				// state alone.
				this._canCancel = manualCancel;
				if (this._cancelButton != null) {
					_cancelButton.gameObject.SetActive(_canCancel);
				}
			}

			// A delay closes the dialog after that many scaled seconds (WaitForSeconds), even if
			// manualCancel also showed the button. With neither a delay nor manualCancel, the
			// dialog closes at once.
			if (delay != null) {
				StartCoroutine(KillAfterDelay((float)delay));
			} else if (!manualCancel) {
				KillDialog();
			}
		}

		public void Cancel() {
			KillDialog();
		}

		/// <summary>
		/// The event parameters are ignored; any dispatch of the registered event closes the
		/// dialog.
		/// </summary>
		protected void HandleCloseEvent(EventParamsInfo epi) {
			KillDialog();
		}

		protected IEnumerator KillAfterDelay(float delay) {
			yield return new WaitForSeconds(delay);
			KillDialog();
		}


	}
}
