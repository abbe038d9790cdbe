/*
 * Forwards crash-reporting calls to CrittercismAndroid through a singleton prefab. Awake
 * initializes it with the Android app ID. Init sets the initialize flag that every other method
 * checks, so exceptions, breadcrumbs, usernames and values sent before Init are silently dropped.
 */
using UnityEngine;
using EndlessEngine;
using Quavarel.Managers;
using Quavarel.Analytics;
using PrideLin;

public class UDCrash : KoSingletonPrefab<UDCrash>, KoEventListener
{
	[SerializeField]
	private string appIOSID;
	
	[SerializeField]
	private string appAndroidID;
	
	[SerializeField]
	private string appWebID;
	
	bool initialize = false;
	
	protected override void Awake()
    {
        base.Awake();
		Init(appAndroidID);
    }
	
	public void Init(string appID)
	{
		initialize = true;
		CrittercismAndroid.Init(appID);
	}
	
	public void LogHandledException(System.Exception e)
	{
		if (initialize)
		{
			CrittercismAndroid.LogHandledException(e);
		}
	}
	
	public void SetUsername(string name)
	{
		if (initialize)
		{
			CrittercismAndroid.SetUsername(name);
		}
	}
	
	/// <summary>
	/// Arguments are passed on in the same order: value first, then key.
	/// </summary>
	public void SetValue(string val, string key)
	{
		if (initialize)
		{
			CrittercismAndroid.SetValue(val, key);
		}
	}
	
	public void LeaveBreadcrumbs(string breadcrumb)
	{
		if (initialize)
		{
			CrittercismAndroid.LeaveBreadcrumb(breadcrumb);
		}
	}
	
}
