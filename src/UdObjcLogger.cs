using UnityEngine;
using System.Runtime.InteropServices;

using PrideLin;

public class UdObjcLogger : MonoBehaviour
{
    private const string DLL_NAME = "__Internal";

# if !UNITY_EDITOR && UNITY_IPHONE
    [DllImport("__Internal")]
    private static extern void _LogMessage(string stackTrace, string type, string message);
# endif

	private void OnEnable()
	{
		Application.logMessageReceived += LogMessageReceived;
	}
	
	private void OnDisable()
	{
		Application.logMessageReceived -= LogMessageReceived;
		
	}
	
	private void LogMessageReceived(string logString, string stackTrace, LogType type)
	{
# if !UNITY_EDITOR && UNITY_IPHONE
        _LogMessage(stackTrace, type.ToString(), logString);
# endif
	}
}
