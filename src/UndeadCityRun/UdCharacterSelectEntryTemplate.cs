/*
 * Fills the single carousel entry for a character. SetInfo shows its name, its price in coins or
 * in owned and needed tokens, and its gun's sprite and stats, and also sets the HUD gun icon.
 * Launch and navigation buttons are exposed for the select screen to wire, while buy and
 * zombie-mode buttons are handled here. SetButtonStates runs from SetInfo and every Update,
 * deriving launch, buy and speech-bubble state from the inventory. Two popup events toggle a flag
 * that keeps the bubble hidden while a showcase popup is open.
 */
using UnityEngine;
using UnityEngine.UI;

using PrideLin;

namespace UndeadCityRun
{

    public class UdCharacterSelectEntryTemplate : MonoBehaviour, KoEventListener
    {
        /// <summary>
        /// Gun sprites load from Resources by the gun key, so key G loads Art/Sprites/Weapons/G.
        /// </summary>
        private const string WEAPON_NAME_FORMAT = "Art/Sprites/Weapons/{0}";

        /// <summary>
        /// The showcase event sets isPopupActive and the close event clears it.
        /// </summary>
        public const string POPUP_SHOWCASE ="POPUPSHOWCASE";
        public const string CLOSE_POPUP = "CLOSEPOPUP";

        [SerializeField]
        private GameObject _bubbleSpeech;

        [SerializeField]
        private Button _launchButton;

        [SerializeField]
        private Button _launchButton2;

        [SerializeField]
        private Button _buyButton;

        [SerializeField]
        private Button _zombieButton;

        [SerializeField]
        private UdPulseUI _zombiePulse;


        [SerializeField]
        private Image _cooldownImage; 

        [SerializeField]
        private Text _cooldownText;

        [SerializeField]
        private Text _characterPriceText;

        [SerializeField]
        private Image _characterPriceIcon;

        [SerializeField]
        private Image _characterTokenPriceIcon;

        [SerializeField]
        private Text _characterNameText;

        [SerializeField]
        private Image _gunImage;
    

        [SerializeField]
        private Text _gunNameText;

        [SerializeField]
        private Text _gunDescriptionText;

        [SerializeField]
        private Text _damageText;

        [SerializeField]
        private Text _rangeText;

        [SerializeField]
        private Text _bulletsText;


        [SerializeField]
        private Button _previousButton;

        [SerializeField]
        private Button _nextButton;

        [SerializeField]
        private GameObject _mostKillsPanel;

        /// <summary>
        /// While true, SetButtonStates keeps the speech bubble hidden even for an owned character.
        /// </summary>
        private bool isPopupActive = false;

        private UdCharacterSettings _characterSettings;

        public Button LaunchButton
        {
            get
            {
                return _launchButton;
            }

        }

        public Button LaunchButton2
        {
            get
            {
                return _launchButton2;
            }

        }

        public Button PreviousButton
        {
            get
            {
                return _previousButton;
            }
        }

        public Button NextButton
        {
            get
            {
                return _nextButton;
            }
        }

        void Start()
        {
            // The handlers only flip isPopupActive; the next SetButtonStates call applies it.
            KoEvents.RegisterEventListener(POPUP_SHOWCASE, this, disableSpeech);
            KoEvents.RegisterEventListener(CLOSE_POPUP, this, enablePopup);
            _buyButton.onClick.AddListener(BuyCharacter);
            // Zombie mode also records the current character as last played and deactivates the
            // object two levels above this entry.
            _zombieButton.onClick.AddListener(() =>
            {
                KoSingletonPrefab<UdGameManager>.Instance.PlayZombieMode();
                KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter = KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacter;
                transform.parent.parent.gameObject.SetActive(false);
            });

            bool hasAccessedZM = KoSingletonPrefab<UdPlayerData>.Instance.HasDoneTutorial == 1;
        }

        private void disableSpeech(EventParamsInfo epi)
        {
            isPopupActive = true;
        }

        private void enablePopup(EventParamsInfo epi)
        {
            isPopupActive = false;
        }

        void Update()
        {
            SetButtonStates();
        }

        public void SetInfo(UdCharacterSettings pCharacterSettings)
        {
            _characterSettings = pCharacterSettings;
            _characterNameText.text = _characterSettings.Name;


            // Only COINS and TOKENS are handled; any other price type leaves the price text and
            // icons as they were.
            if (_characterSettings.PriceType == UdCharacterSettings.CharacterPriceType.COINS)
            {
                _characterTokenPriceIcon.gameObject.SetActive(false);
                _characterPriceIcon.gameObject.SetActive(true);
                _characterPriceText.text = _characterSettings.Price.ToString();
            }
            else if (_characterSettings.PriceType == UdCharacterSettings.CharacterPriceType.TOKENS)
            {
                _characterTokenPriceIcon.gameObject.SetActive(true);
                _characterPriceIcon.gameObject.SetActive(false);
                // Shows owned and needed tokens from the item named Name plus "_token", so 3
                // tokens against a price of 10 shows "3 / 10".
                _characterPriceText.text = KoSingletonPrefab<UdPlayerData>.Instance.NumItem(_characterSettings.Name + "_token").ToString() + " / " +  _characterSettings.Price.ToString();

            }

            string gunName = _characterSettings.Gun;
            // When the gun key is not in GunSettings, the gun image and texts keep the previous
            // character's values.
            if (KoSingletonPrefab<UdGameManager>.Instance.Settings.GunSettings.ContainsKey(gunName))
            {
                UdGunSettings gunSettings = KoSingletonPrefab<UdGameManager>.Instance.Settings.GunSettings[gunName];

                string spritePath = string.Format(WEAPON_NAME_FORMAT, gunName);
                Sprite spriteToLoad = Resources.Load<Sprite>(spritePath);
                if (spriteToLoad != null)
                {
                    _gunImage.sprite = spriteToLoad;
                }
                else
                {
                    Debug.LogError("WEAPON AT " + spritePath + " IS NULL");
                }


                _gunNameText.text = gunSettings.Name;

                KoSingletonComponent<UdHudManager>.Instance.SetGunIcon(gunSettings.Icon);

                _gunDescriptionText.text = gunSettings.Description;
                // The "00" format pads to at least two digits: 7 shows as "07", 120 as "120".
                _damageText.text = gunSettings.Damages.ToString("00");
                _rangeText.text = gunSettings.Range.ToString("00");
                _bulletsText.text = gunSettings.Ammo.ToString("00");
            }

            SetButtonStates();
        }
        /// <summary>
        /// SubtactItem's result picks the branch. On success the character item is granted under
        /// Name, which SetButtonStates checks, and the economy event carries the price as a
        /// negative amount.
        /// </summary>
        private void BuyCharacter()
        {
            // Spends coins, or the character's tokens for a token-priced one; when the price can't be
            // met, a coin-pack popup opens with the price.
            if (KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem(_characterSettings.PriceType == UdCharacterSettings.CharacterPriceType.TOKENS ? _characterSettings.Name + "_token" : "coins", _characterSettings.Price))
            {
                KoSingletonPrefab<UdPlayerData>.Instance.AddItem(_characterSettings.Name, 1, false);
                // Zombie-mode playtime is keyed by IdName, while ownership here uses Name.
                KoSingletonPrefab<UdPlayerData>.Instance.setLastZombieModePlaytime(_characterSettings.IdName, System.DateTime.MinValue);
                KoEvents.DispatchEvent("In_Game_Economy", new object[] { "Character Purchase", _characterSettings.Name, -1 * _characterSettings.Price, 0, "Main Menu" });
            }
            else
            {
                EventParamsInfo epi = new EventParamsInfo(_characterSettings.Price);
                KoSingletonComponent<UdPopupManager>.Instance.ShowPopup("purchaseCoinPack", epi);

            }

            // Refreshes texts and buttons in either case, so a spent token count shows at once.
            SetInfo(_characterSettings);
        }

        private void SetButtonStates()
        {
            if (KoSingletonPrefab<UdPlayerData>.Instance != null && _characterSettings != null)
            {
                UdPlayerData data = KoSingletonPrefab<UdPlayerData>.Instance;
                // A character can be launched when the player owns an item named after its Name or
                // IdName, or the "all characters" item.
                bool canLaunch = (data.NumItem(_characterSettings.Name) > 0 || data.NumItem(_characterSettings.IdName) > 0 || data.NumItem("all characters") > 0);
                _launchButton.interactable = canLaunch;
                _launchButton2.interactable = canLaunch;
                
                _bubbleSpeech.SetActive(canLaunch);
                // Owned characters show the speech bubble, unowned ones the buy button instead.
                _buyButton.gameObject.SetActive(!canLaunch);

                if(isPopupActive)
                {
                    _bubbleSpeech.SetActive(!isPopupActive);
                }

                // Buy is clickable only when the balance covers the price, so price 500 with 499
                // coins leaves it disabled; other price types always leave it disabled.
                _buyButton.interactable = 
                    (_characterSettings.PriceType == UdCharacterSettings.CharacterPriceType.COINS && _characterSettings.Price <= data.NumItem("coins")) ||
                    (_characterSettings.PriceType == UdCharacterSettings.CharacterPriceType.TOKENS && (_characterSettings.Price <= data.NumItem(_characterSettings.Name + "_token")));
            }
        }
    }

}
