/*
 * Hands objectToClose to the HUD manager's SetCloseObject with either the callback, when it has
 * listeners assigned in the inspector, or else the destructive flag, both passed as a plain
 * object.
 */
using UnityEngine;
using UnityEngine.Events;
using Quavarel;
using UnityEngine.UI;
using PrideLin;

namespace UndeadCityRun{
	public class UdCloserAssigner : MonoBehaviour{

		public GameObject objectToClose;
		public bool destructive;

		public UnityEngine.Events.UnityEvent callback;

		public void AssignClose(){
			System.Object cb = destructive;
			if(callback.GetPersistentEventCount() > 0){
				cb = callback;
			}
			PrideLin.KoSingletonComponent<UdHudManager>.Instance.SetCloseObject(objectToClose, cb);
		}
	}
}
