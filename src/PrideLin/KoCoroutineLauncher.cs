/*
 * Runs a delegate on a timer from code that is not a MonoBehaviour. A static constructor creates
 * one persistent host object. Each Launch overload builds an iterator that waits pPreWaitingTime
 * seconds, calls the delegate with its stored arguments, waits pWaitingTime after each call, and
 * finally calls pCallback. Launch only returns the iterator; nothing runs until a caller passes it
 * to StartCoroutine, for example on Instance. The overloads for zero to four arguments share the
 * same loop.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System;

namespace PrideLin
{
	/// <summary>
	/// Allow to launch a stored coroutine into a other class than MonoBehaviour (like an abstract)
	/// </summary>
	public class KoCoroutineLauncher : MonoBehaviour
	{
		//-------------------------------------------------------------------------------------------------------
		static private KoCoroutineLauncher _instance;

		//-------------------------------------------------------------------------------------------------------
		static KoCoroutineLauncher()
		{
			// Runs once, the first time the type is touched. DontDestroyOnLoad keeps the host
			// across scene loads, so coroutines started on it survive them.
			GameObject lGameObject = new GameObject("Coroutine Launcher");
			_instance = lGameObject.AddComponent<KoCoroutineLauncher>();
			DontDestroyOnLoad(lGameObject);
		}

		//-------------------------------------------------------------------------------------------------------
		static public KoCoroutineLauncher Instance { get { return _instance; } }

		//-------------------------------------------------------------------------------------------------------
		virtual protected void OnDestroy()
		{
			// The static constructor does not run again, so Instance reads null from here on.
			_instance = null;
		}
		
		//-------------------------------------------------------------------------------------------------------
		public static IEnumerator Launch(UnityAction pMethod, Action pCallback = null, int pCounter = 0, float pPreWaitingTime = 0, float pWaitingTime = 0)
		{
			yield return new WaitForSeconds(pPreWaitingTime);

			int lCurrentCounter = 0;
			// A pCounter of 0 repeats without end, so pCallback is never reached. A negative
			// pCounter makes no calls and goes straight to pCallback.
			while(pCounter == 0 || lCurrentCounter < pCounter)
			{
				lCurrentCounter++;
				pMethod();
				// The wait follows every call, including the last one. With pCounter 3 and
				// pWaitingTime 1, the calls land at 0, 1 and 2 seconds after the pre-wait, and
				// pCallback at 3.
				yield return new WaitForSeconds(pWaitingTime);
			}

			if(pCallback != null)
				pCallback();
		}
		
		//-------------------------------------------------------------------------------------------------------
		public static IEnumerator Launch<T1>(Action<T1> pMethod, T1 pParam1, Action pCallback = null, int pCounter = 0, float pPreWaitingTime = 0, float pWaitingTime = 0)
		{
			// Same schedule as the parameterless overload; pParam1 is captured when the iterator
			// is created and passed unchanged on every call.
			yield return new WaitForSeconds(pPreWaitingTime);

			int lCurrentCounter = 0;
			while(pCounter == 0 || lCurrentCounter < pCounter)
			{
				lCurrentCounter++;
				pMethod(pParam1);
				yield return new WaitForSeconds(pWaitingTime);
			}

			if(pCallback != null)
				pCallback();
		}
		
		//-------------------------------------------------------------------------------------------------------
		public static IEnumerator Launch<T1, T2>(Action<T1, T2> pMethod, T1 pParam1, T2 pParam2, Action pCallback = null, int pCounter = 0, float pPreWaitingTime = 0, float pWaitingTime = 0)
		{
			yield return new WaitForSeconds(pPreWaitingTime);

			int lCurrentCounter = 0;
			while(pCounter == 0 || lCurrentCounter < pCounter)
			{
				lCurrentCounter++;
				pMethod(pParam1, pParam2);
				yield return new WaitForSeconds(pWaitingTime);
			}

			if(pCallback != null)
				pCallback();
		}

		//-------------------------------------------------------------------------------------------------------
		public static IEnumerator Launch<T1, T2, T3>(Action<T1, T2, T3> pMethod, T1 pParam1, T2 pParam2, T3 pParam3, Action pCallback = null, int pCounter = 0, float pPreWaitingTime = 0, float pWaitingTime = 0)
		{
			yield return new WaitForSeconds(pPreWaitingTime);

			int lCurrentCounter = 0;
			while(pCounter == 0 || lCurrentCounter < pCounter)
			{
				lCurrentCounter++;
				pMethod(pParam1, pParam2, pParam3);
				yield return new WaitForSeconds(pWaitingTime);
			}

			if(pCallback != null)
				pCallback();
		}

		//-------------------------------------------------------------------------------------------------------
		public static IEnumerator Launch<T1, T2, T3, T4>(Action<T1, T2, T3, T4> pMethod, T1 pParam1, T2 pParam2, T3 pParam3, T4 pParam4, Action pCallback = null, int pCounter = 0, float pPreWaitingTime = 0, float pWaitingTime = 0)
		{
			yield return new WaitForSeconds(pPreWaitingTime);

			int lCurrentCounter = 0;
			while(pCounter == 0 || lCurrentCounter < pCounter)
			{
				lCurrentCounter++;
				pMethod(pParam1, pParam2, pParam3, pParam4);
				yield return new WaitForSeconds(pWaitingTime);
			}

			if(pCallback != null)
				pCallback();
		}
	}
}
