/*
 * Click handler that opens the Kongregate mobile window when KongregateAPI.GetAPI returns an
 * instance, and does nothing otherwise.
 */
using UnityEngine;
using PrideLin;

namespace PrideLin
{
	public class KoKongregateButton : MonoBehaviour, KoEventListener {

		public void DoKongLoginAction()
		{
			KongregateAPI kongAPI = KongregateAPI.GetAPI();
			if(kongAPI != null)
			{
				kongAPI.Mobile.OpenKongregateWindow();
			}
			
		}
	}
}
