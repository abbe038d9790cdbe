/*
 * Drives the main menu page: once loading ends it shows tutorial-dependent elements, the best
 * score, the last played character's face, a showcase offer button and the bonus wheel. Start
 * schedules initialization two seconds later on the game manager, while OnEnable starts it here if
 * the initialized flag is still false. That flag is set by initializeUI and by RefreshMenuShowcase
 * when no offer is active. The wheel is redrawn on RUN_BONUS_CHANGED and after a rewarded video,
 * whose callbacks are subscribed on spin and unsubscribed on each outcome.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using PrideLin;
using DG.Tweening;

using EndlessEngine;
using Quavarel.Managers;
using Quavarel.Configuration.Adapters;
using Quavarel;

namespace UndeadCityRun
{
	public class LandingPage : MonoBehaviour, KoEventListener
	{
		/// <summary>
		/// Character faces are looked up in this atlas by FACE_PREFIX plus the lower-cased
		/// character name.
		/// </summary>
		public const string ATLAS_PATH = "Art/Atlas/CharacterRenderAtlas";
		public const string FACE_PREFIX = "character_face_";
		[SerializeField]
		private GameObject MissionPage;
		[SerializeField]
		private Image _characterImage;
		[SerializeField]
		private GameObject _readouts;
		[SerializeField]
		private Image menuShowcaseButton;
		[SerializeField]
		private Button wheelButton;
		[SerializeField]
		private Button spinButton;
		[SerializeField]
		private GameObject wheelInactiveImage;
		[SerializeField]
		private GameObject bonusContainerImage;
		[SerializeField]
		private Image bonusImage;
		[SerializeField]
		private GameObject wheelPopup;
		[SerializeField]
		private GameObject wheelStar;
		[SerializeField]
		private GameObject highscore;
		[SerializeField]
		private KoLocalizedString highscoreText;

		/// <summary>
		/// Filled once by InitCoroutine with progression settings, then character settings, then
		/// sorted; LastPlayedCharacter indexes into it.
		/// </summary>
		private List<UdCharacterSettings> characterSettings = new List<UdCharacterSettings>();

		private MenuShowcaseData showcaseData;

		/// <summary>
		/// Once true, OnEnable no longer starts InitCoroutine.
		/// </summary>
		bool initialized = false;

		void Start()
		{
			// When a run starts automatically the menu is not initialized at all; only the parent
			// canvas is hidden.
			if(!KoSingletonPrefab<UdGameManager>.Instance.AutoStartRun)
			{
				KoSingletonPrefab<UDCrash>.Instance.SetUsername(UdPlayerData.UUID);
				StartCoroutine(WaitForFade());
				RefreshMenuShowcase();
				// Unregistered in OnDestroy through KoEvents.RemoveListener.
				KoEvents.RegisterEventListener ("RUN_BONUS_CHANGED", this, RefreshWheelButton);
			}
			else
			{
				Canvas c = transform.parent.GetComponent<Canvas>();

				if(c != null)
				{
					c.enabled = false;
				}
			}
		}

		public void RefreshMenuShowcase()
		{
            if (menuShowcaseButton)
            {
                // The shop manager picks the first active showcase from the runs and hours since
                // the last showcase item; null means no offer is shown.
                showcaseData = Quavarel.Managers.KoSingletonManager<UdShopManager>.Get.GetFirstActiveMenuShowcaseData(KoSingletonPrefab<UdPlayerData>.Instance.runsSinceLastMenuShowcaseItem, KoSingletonPrefab<UdPlayerData>.Instance.HoursSinceLastMenuShowcaseItem);

                if (showcaseData != null)
                {
                    menuShowcaseButton.gameObject.SetActive(true);
                    // The spin button is hidden while the offer button is up; InitWheel also
                    // checks this button's state before showing it.
                    spinButton.gameObject.SetActive(false);

                    Sprite icon = PrideLin.KoAssetLoader.LoadSpriteFromAtlas("Art/Atlas/MainAtlas", showcaseData.menuIcon);
                    menuShowcaseButton.sprite = icon;

                    // Showing an offer resets both values the shop receives for its next choice.
                    KoSingletonPrefab<UdPlayerData>.Instance.runsSinceLastMenuShowcaseItem = 0;
                    KoSingletonPrefab<UdPlayerData>.Instance.lastMenuShowcaseItemSeenTime = System.DateTime.Now;
                }
                else
                {
                    menuShowcaseButton.gameObject.SetActive(false);
                    // With no offer to show, later OnEnable calls skip InitCoroutine.
                    initialized = true;
                }
            }
		}

		public void RefreshWheelButton(EventParamsInfo epi)
		{
			InitWheel();
		}

		public void OnClickMenuShowcaseButton()
		{
			if(showcaseData != null)
			{
				GameObject ShopPopupPrefab = Resources.Load<GameObject>(showcaseData.shopPopup);

				// The event is dispatched even if the popup prefab fails to load.
				KoEvents.DispatchEvent("POPUPSHOWCASE");

				if(ShopPopupPrefab != null)
				{
					// Initialization of the popup.
					GameObject newPopup = Instantiate(ShopPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;
					newPopup.transform.SetParent(gameObject.transform.parent, false);
					newPopup.transform.SetAsLastSibling();
					// The prefab's root must carry a UdBaseShowcaseEntry; it receives the same
					// showcase data that set the button icon.
					newPopup.GetComponent<UdBaseShowcaseEntry>().Initialize(showcaseData);
				}

				if(menuShowcaseButton)
				{
					menuShowcaseButton.gameObject.SetActive(false);
				}
			}
		}

		public void OnClickSpinWheel()
		{
			if (KoSingletonComponent<UdUnityAdsManager>.Get.IsAdReady())
			{
				// Both buttons stay disabled until an ad callback calls InitWheel.
				wheelButton.interactable = false;
				spinButton.interactable = false;
				// Listeners are added on each click and removed in WheelAdSucceeded or
				// WheelAdFailed.
				AddWheelListeners("WheelVideo");
			}
		}
			
		void OnEnable()
		{
			if(!initialized)
			{
				StartCoroutine(InitCoroutine());
			}

			// This indexes characterSettings, which InitCoroutine fills only after loading ends,
			// so the face is set here only once the list is filled.
			if(characterSettings.Count > 0)
			{
				_characterImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, FACE_PREFIX + characterSettings[KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter].Name.ToLower());
			}
		}

		protected void OnDestroy()
		{
			KoEvents.RemoveListener (this);
		}

		IEnumerator WaitForFade()
		{
			yield return new WaitForSeconds(2.0f);

			// Started on the game manager, so this coroutine is tied to that object's lifetime
			// rather than this page's.
			KoSingletonPrefab<UdGameManager>.Instance.StartCoroutine(InitCoroutine());
		}
			
		void initializeUI()
		{
			if(KoSingletonPrefab<UdPlayerData>.Instance.HasDoneTutorial == 1)
			{
				MissionPage.SetActive(true);
				_readouts.SetActive(true);

				int highScore = KoSingletonPrefab<UdPlayerData>.Instance.LastLeaderboardScore;
				// The displayed score is the larger of the last leaderboard score and the local
				// HighScore stat; for example, 1200 and 950 show 1200.
				int playerHighscore = (int)KoSingletonPrefab<UdPlayerData>.Instance.getStatVal("HighScore");

				if(playerHighscore >= highScore)
				{
					highScore = playerHighscore;
				}

				Dictionary<string, string> p = new Dictionary<string, string>();

				p["amount"] = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(highScore);
				highscoreText.SetText("ui_highscore", p);
				highscoreText.GetComponentInChildren<Text>().gameObject.SetActive(true);

				highscore.SetActive(true);

				// A best score of zero or less hides the score widget entirely.
				if(highScore <= 0)
				{
					highscore.SetActive(false);
				}
			}
			else
			{
				MissionPage.SetActive(false);

				// Players who have not finished the tutorial get the FTUE menu camera once player
				// art is loaded.
				KoSingletonPrefab<UdGameManager>.Instance.StartCoroutine(InitCamera());
				_readouts.SetActive(false);
				highscore.SetActive(false);
			}

			initialized = true;
		}

		IEnumerator InitCoroutine()
		{
			// IF we are loading up, DO not do init, bad pause in the first menu.
			while(KoSingletonManager<KoLoader>.Get.IsLoading)
			{
				yield return new WaitForEndOfFrame();
			}

			initializeUI();

			InitWheel();

			// Guarded so a second run of this coroutine does not add every setting again.
			if(characterSettings.Count <= 0)
			{
				foreach (UdCharacterProgressionSettings cs in KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings)
					characterSettings.Add (cs);
				foreach (KeyValuePair<string, UdCharacterSettings> kvp in KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings) 
					characterSettings.Add(kvp.Value);

				// The comparer's order decides which character each LastPlayedCharacter index
				// selects.
				characterSettings.Sort(new UdCharacterSettingsComparer());
			}

			// Example: a character named "Ace" loads the sprite "character_face_ace" from the
			// character atlas.
			_characterImage.sprite = KoAssetLoader.LoadSpriteFromAtlas(ATLAS_PATH, FACE_PREFIX + characterSettings[KoSingletonPrefab<UdPlayerData>.Instance.LastPlayedCharacter].Name.ToLower());
		}

		IEnumerator InitCamera()
		{
			// Polled at the end of each frame until the game manager reports the player art
			// loaded.
			while(!KoSingletonPrefab<UdGameManager>.Instance.PlayerArtIsLoaded)
			{
				yield return new WaitForEndOfFrame();
			}

			KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.Menu_FTUE, false);
		}

		void InitWheel()
		{
			// Three states: tutorial not done hides everything; no run bonus yet shows the wheel
			// when an ad is ready; an active bonus shows its icon instead of the wheel.
			if(KoSingletonPrefab<UdPlayerData>.Instance.HasDoneTutorial == 1)
			{
				if(string.IsNullOrEmpty(KoSingletonComponent<UdRunBonusManager>.Instance.RunBonusPowerup))
				{
					if (KoSingletonComponent<UdUnityAdsManager>.Get.IsAdReady()) 
					{
						wheelStar.gameObject.SetActive(true);
						wheelButton.gameObject.SetActive(true);
						wheelButton.interactable = true;

						// activeInHierarchy is false when the offer button or any parent is
						// inactive, so the spin button appears only when no offer button is
						// visible.
						if (!menuShowcaseButton.gameObject.activeInHierarchy) 
						{
							spinButton.gameObject.SetActive(true);
							spinButton.interactable = true;
						} 
						else 
						{
							spinButton.gameObject.SetActive(false);
						}
						wheelInactiveImage.SetActive(false);
					}
					else
					{
						wheelStar.gameObject.SetActive(false);
						wheelInactiveImage.SetActive(true);
						wheelButton.gameObject.SetActive(false);
						spinButton.gameObject.SetActive(false);
					}
					bonusContainerImage.SetActive(false);
				}
				else
				{
					wheelStar.gameObject.SetActive(false);
					bonusContainerImage.SetActive(true);

					string atlasLocation = "Art/Atlas/MainAtlas";

					// An iconAtlas of "Character" or "Background" selects that atlas; any other
					// value keeps the main atlas.
					if ( KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[KoSingletonComponent<UdRunBonusManager>.Instance.RunBonusPowerup].iconAtlas == "Character")
					{
						atlasLocation = ATLAS_PATH;
					}
					else if ( KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[KoSingletonComponent<UdRunBonusManager>.Instance.RunBonusPowerup].iconAtlas == "Background")
					{
						atlasLocation = "Art/Atlas/BackgroundAtlas";
					}

					Sprite powerupSprite = KoAssetLoader.LoadSpriteFromAtlas( atlasLocation, KoSingletonComponent<UdRunBonusManager>.Instance.RunBonuses[KoSingletonComponent<UdRunBonusManager>.Instance.RunBonusPowerup].iconId);
					bonusImage.sprite = powerupSprite;

					wheelInactiveImage.SetActive(false);
					wheelButton.gameObject.SetActive(false);
					spinButton.gameObject.SetActive(false);
				}
			}
			else
			{
				wheelStar.gameObject.SetActive(false);
				bonusContainerImage.SetActive(false);
				wheelInactiveImage.SetActive(false);
				wheelButton.gameObject.SetActive(false);
				spinButton.gameObject.SetActive(false);
			}
		}

		void WheelAdStarted()
		{
			// Dispatched when the ads manager reports that the wheel video has started.
			KoEvents.DispatchEvent("AdStarted", true, "Video Ad", "Wheel Spin");
		}

		void WheelAdSucceeded()
		{
			// Unsubscribing first keeps a later ad from calling these handlers again.
			RemoveWheelListeners();

			KoEvents.DispatchEvent("AdEnded", "Wheel Bonus", "Video Ad", "Wheel Spin");

			InitWheel();
			// The wheel popup opens only after a successful video; InitWheel first redraws the
			// buttons from the current bonus state.
			wheelPopup.SetActive(true);
		}

		void WheelAdFailed()
		{
			RemoveWheelListeners();

			// A failed video re-enables the wheel through InitWheel if an ad is ready again.
			InitWheel();
		}

		public void AddWheelListeners(string placementName)
		{
			KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback += WheelAdFailed;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback += WheelAdSucceeded;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback += WheelAdStarted;

			// Callbacks are attached before ShowAd so an immediate result is not missed.
			KoSingletonComponent<UdUnityAdsManager>.Instance.ShowAd(placementName);
		}

		private void RemoveWheelListeners()
		{
			KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback -= WheelAdFailed;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback -= WheelAdSucceeded;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback -= WheelAdStarted;
		}
	}
}
