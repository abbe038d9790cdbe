/*
 * Main menu singleton that switches between screen objects by enum index. It also shows popups for
 * a banned account and for restored purchases. Listeners for both events are registered in Awake
 * and removed together in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

using EndlessEngine;
using PrideLin;
using Quavarel.Managers;


namespace UndeadCityRun
{
    public class UdMainMenu : KoSingletonComponent<UdMainMenu>, KoEventListener
    {
        [Header("Popups")]
        [SerializeField]
        private GameObject accountBannedPopup;
        [SerializeField]
        private GameObject restoredPurchasesPopup;

        [SerializeField]
        [Header("Menus")]
        private GameObject[] _menus;

        private GameObject objectToClose;
        private bool closeDestructivly;

        public GameObject closeGame;
        public Button shopButton;

        protected override void Awake()
        {
            base.Awake();

            // A ban known before Awake shows the popup at once, because the listener registered
            // below only catches bans reported after it.
            if(KoSingletonManager<UdPlayFabManager>.Get.IsBanned == true)
            {
                OnLoginFailedBecauseBanned(new EventParamsInfo());
            }

            KoEvents.RegisterEventListener("PlayFabLoginFailedAccountBanned", this, OnLoginFailedBecauseBanned);
            KoEvents.RegisterEventListener("purchasesRestored", this, OnPurchasesRestored);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KoEvents.RemoveListener(this);

        }

        protected void OnLoginFailedBecauseBanned(EventParamsInfo epi)
        {
            if (accountBannedPopup)
            {
                accountBannedPopup.SetActive(true);
            }
        }
    
        public void SwapMenu( E_MainMenuScreen newScreen )
        {
            // The enum value is used directly as an index into _menus, so the array order must
            // match E_MainMenuScreen.
            int screenIndex = (int)newScreen;

            for( int i = 0; i < _menus.Length; i++ )
            {
                if( i == screenIndex && _menus[i] != null)
                {
                    _menus[i].SetActive(true);
                }
                else
                {
                    _menus[i].SetActive(false);
                }
            }

            // Opening the store also runs the shop button's click handlers, so whatever that
            // button does happens as well.
            if (newScreen == E_MainMenuScreen.Store)
            {
              shopButton.onClick.Invoke();
            }
        }

        private void OnPurchasesRestored(EventParamsInfo epi)
        {
            // Skipped while the popup is already visible, so repeated restore events do not
            // register it with the HUD manager again.
            if(restoredPurchasesPopup && !restoredPurchasesPopup.activeInHierarchy)
            {
                UdHudManager.Get.SetCloseObject(restoredPurchasesPopup, false);
                restoredPurchasesPopup.SetActive(true);
            }
        }
    }
}
