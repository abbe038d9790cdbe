/*
 * Keeps a label reading LOGIN or LOGOUT to match the Facebook login state, and toggles that state
 * on click. It rereads the state from KoFacebookManager on each loginComplete or fb_loggedOut
 * event, and removes its listeners on destroy.
 */
using PrideLin.Social;
using UnityEngine;
using UnityEngine.UI;
using PrideLin;

namespace PrideLin
{
	public class KoFacebookButton : MonoBehaviour, KoEventListener
	{
		[SerializeField] private Text text;
		
		void Start () 
		{
			KoEvents.RegisterEventListener("loginComplete", this, FBLoginStatusChanged);
			KoEvents.RegisterEventListener("fb_loggedOut", this, FBLoginStatusChanged);
			DisplayAppropriateButtonText();
		}	

		private void FBLoginStatusChanged(EventParamsInfo epi)
		{
			DisplayAppropriateButtonText();
		}

		private void DisplayAppropriateButtonText()
		{
			if (KoFacebookManager.Get.IsLoggedIn())
			{
				text.text = "LOGOUT";
			}
			else
			{
				text.text = "LOGIN";
			}
		}
		
		public void DoFacebookLoginAction()
		{
			if (KoFacebookManager.Get.IsLoggedIn())
			{
				KoFacebookManager.Get.Logout(true);
			} else {
				KoFacebookManager.Get.Login();
			}
			
		}
		
		void OnDestroy()
		{
			// any gui you register in here must be unregistered
			KoEvents.RemoveListener(this);
		}
	}
}
