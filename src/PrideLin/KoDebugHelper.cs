using UnityEngine;

namespace PrideLin
{
	/// <summary>
	/// Helper for editor. Configure debug channels.
	/// </summary>
	public class KoDebugHelper : MonoBehaviour{

		/// <summary>
		/// Debug channels that can be activated independently
		/// </summary>
		[SerializeField]
		bool[] _debugChannels;

		/// <summary>
		/// Get/Set the debug channels
		/// </summary>
		public bool[] DebugChannels
		{
			get { return _debugChannels; }
			set { _debugChannels = value; }
		}

		/// <summary>
		/// Configure KoDebug.
		/// </summary>
		void Awake()
		{
			// Shares this array by reference, so toggling channels in the inspector at runtime
			// takes effect right away.
			KoDebug.DebugChannels = _debugChannels;
		}
	}
}
