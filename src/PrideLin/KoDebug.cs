using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace PrideLin
{
	/// <summary>
	/// Debug channel (used to group debug message by channel). Only log message to the debug channel passed by the user are displayed (others are discarded).
	/// </summary>
	public static class KoDebug
	{
		/// <summary>
		/// Debug channels that can be activated independently
		/// </summary>
		[SerializeField]
		static bool[] _debugChannels;

		/// <summary>
		/// Init debug channels
		/// </summary>
		static KoDebug()
		{
			// Assumes the enum values run from 0 to Length-1, since a channel is used directly as
			// an array index.
			int lEValuesLenth = System.Enum.GetValues(typeof(E_DebugChannel)).Length;
			_debugChannels = new bool[lEValuesLenth];
			for(int i = 0; i < lEValuesLenth; ++i)
			{
				// Every channel starts enabled until a KoDebugHelper or the setter replaces the
				// array.
				_debugChannels[i] = true;
			}
		}

		/// <summary>
		/// Get/Set the debug channels
		/// </summary>
		public static bool[] DebugChannels
		{
			get { return _debugChannels; }
			// The new array needs an entry for every channel value; a shorter one makes logging on
			// the missing channels throw.
			set { _debugChannels = value; }
		}
		
		/// <summary>
		/// Logs message to the Unity Console.
		/// </summary>
		/// <param name="pChannel">The channel to add the debug info.</param>
		/// <param name="pMessage">String or object to be converted to string representation for display.</param>
		[Conditional("DEBUG")]
		public static void Log(E_DebugChannel pChannel, object pMessage)
		{
			// With [Conditional("DEBUG")] the whole call, including building its arguments, is
			// removed from builds without DEBUG.
			if(_debugChannels[(int)pChannel])
				Debug.Log(string.Format("{0} - {1}", pChannel.ToString().ToUpper(), pMessage));
		}
		
		/// <summary>
		/// A variant of KoDebug.Log that logs a warning message to the console.
		/// </summary>
		/// <param name="pChannel">The channel to add the debug info.</param>
		/// <param name="pMessage">String or object to be converted to string representation for display.</param>
		[Conditional("DEBUG")]
		public static void LogWarning(E_DebugChannel pChannel, object pMessage)
		{
			if(_debugChannels[(int)pChannel])
				Debug.LogWarning(string.Format("{0} - {1}", pChannel.ToString().ToUpper(), pMessage));
		}
		
		/// <summary>
		/// A variant of KoDebug.Log that logs an error message to the console.
		/// </summary>
		/// <param name="pChannel">The channel to add the debug info.</param>
		/// <param name="pMessage">String or object to be converted to string representation for display.</param>
		[Conditional("DEBUG")]
		public static void LogError(E_DebugChannel pChannel, object pMessage)
		{
			if(_debugChannels[(int)pChannel])
				Debug.LogError(string.Format("{0} - {1}", pChannel.ToString().ToUpper(), pMessage));
		}
		
		/// <summary>
		/// A variant of KoDebug.Log that logs a formatted message.
		/// </summary>
		/// <param name="pChannel">The channel to add the debug info.</param>
		/// <param name="pFormat">A composite format string.</param>
		/// <param name="pArgs">Format arguments.</param>
		[Conditional("DEBUG")]
		public static void LogFormat(E_DebugChannel pChannel, string pFormat, params object[] pArgs)
		{
			// The channel prefix is put in front of the format string itself, so the arguments
			// still line up with {0}, {1}...
			if(_debugChannels[(int)pChannel])
				Debug.LogFormat(string.Format("{0} - {1}", pChannel.ToString().ToUpper(), pFormat), pArgs);
		}
		
		/// <summary>
		/// A variant of KoDebug.LogWarning that logs a formatted message.
		/// </summary>
		/// <param name="pChannel">The channel to add the debug info.</param>
		/// <param name="pFormat">A composite format string.</param>
		/// <param name="pArgs">Format arguments.</param>
		[Conditional("DEBUG")]
		public static void LogWarningFormat(E_DebugChannel pChannel, string pFormat, params object[] pArgs)
		{
			if (_debugChannels[(int)pChannel])
				Debug.LogWarningFormat(string.Format("{0} - {1}", pChannel.ToString().ToUpper(), pFormat), pArgs);
		}

		/// <summary>
		/// A variant of KoDebug.LogError that logs a formatted message.
		/// </summary>
		/// <param name="pChannel">The channel to add the debug info.</param>
		/// <param name="pFormat">A composite format string.</param>
		/// <param name="pArgs">Format arguments.</param>
		[Conditional("DEBUG")]
		public static void LogErrorFormat(E_DebugChannel pChannel, string pFormat, params object[] pArgs)
		{
			if (_debugChannels[(int)pChannel])
				Debug.LogErrorFormat(string.Format("{0} - {1}", pChannel.ToString().ToUpper(), pFormat), pArgs);
		}
		
		/// <summary>
		/// Logs message to the Unity Console.
		/// </summary>
		/// <param name="pException">Runtime Exception.</param>
		/// <param name="pChannel">The channel to add the debug info.</param>
		[Conditional("DEBUG")]
		public static void LogException(System.Exception pException, E_DebugChannel pChannel)
		{
			// The exception is logged without the channel prefix; the channel only decides whether
			// it appears.
			if(_debugChannels[(int)pChannel])
				Debug.LogException(pException);
		}
	}
}
