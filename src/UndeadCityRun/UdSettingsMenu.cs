/*
 * Fills the settings screen on Start. It shows the PlayFab ID when that manager exists and is
 * logged in, otherwise the local UUID, plus the full build version, and hides the
 * restore-purchases button if one is assigned. ClickRestorePurchases forwards to the store
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;
using Quavarel.Managers;

namespace UndeadCityRun
{
    public class UdSettingsMenu : MonoBehaviour
    {
        public Text playerID;
        public Text buildNumber;
        public GameObject restorePurchasesButton;
        
        void Start()
		{
            if(KoSingletonManager<UdPlayFabManager>.Exists && UdPlayFabManager.Get.IsLoggedIn)
            {
                playerID.text = UdPlayFabManager.Get.playfabID;
            }
            else
            {
			    playerID.text = UdPlayerData.UUID;
            }

			buildNumber.text = UdBuildConstants.BUILD_VERSION_FULL;

			if (restorePurchasesButton){
				restorePurchasesButton.SetActive (false);
			}
        }

		public void ClickRestorePurchases()
		{
	    	PrideLin.KoSingletonComponent<PrideLin.StoreKit.Ko_StoreManager>.Instance.RestorePurchases();
		}
    }
}
