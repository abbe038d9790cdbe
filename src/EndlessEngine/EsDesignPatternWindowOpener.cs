/*
 * Runs its callbacks in edit mode only: Awake invokes the static OnAwake callback and OnDestroy
 * invokes OnClose, while in play mode both return early. All instances share the callbacks.
 */
using UnityEngine;

namespace EndlessEngine
{
	[ExecuteInEditMode]
	public class EsDesignPatternWindowOpener : MonoBehaviour
	{
		static System.Action			_onAwake = null;
		static System.Action			_onClose;

		public static System.Action		OnAwake
		{
			get { return _onAwake; }
			set { _onAwake = value; }
		}

		public static System.Action		OnClose
		{
			get { return _onClose; }
			set { _onClose = value; }
		}

		void	Awake()
		{
			if (Application.isPlaying == true)
				return;

			if (_onAwake != null) _onAwake();
		}

		void	OnDestroy()
		{
			if (Application.isPlaying == true)
				return;

            if (_onClose != null) _onClose();
		}
	}
}
