/*
 * Runs the checkpoint shop: Show activates three store items, resets every powerup buy button and
 * sets up a rewarded video offer, while buying ammo or any powerup locks the rest until the next
 * Show. Besides the item at index 5, two items come from pickPowerup, which weights powerup types
 * by the bonus of each active mission and excludes those already chosen. The watch button
 * subscribes to the ads manager's callbacks and shows an ad; success recovers one health and
 * unsubscribes, failure only unsubscribes. _storeItems is indexed directly by E_CheckpointPowerups
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Quavarel.Managers;
using EndlessEngine;
using PrideLin;

using PrideLin.Social;
using PrideLin.NoAds;
using EndlessEngine.LeanAnalytics;


namespace UndeadCityRun
{
	public class UdCheckpointShopPanel : UdPanelBase 
	{
		public const string AMMO_PURCHASE = "Ammo";
		public const string WEAPON_PURCHASE = "Weapon";
		public const string BOOMBOX_PURCHASE = "Boombox";
		public const string SHIELD_PURCHASE = "Shield";
		public const string WHEELS_PURCHASE = "Wheels";
		public const string DOUBLEKILL_PURCHASE = "DoubleKill";
		public const string RANDOM_PURCHASE = "Random";
		
		/// <summary>
		/// Seven with the current enum; sizes possiblePurchases and bounds the loops and the
		/// fallback random range in pickPowerup.
		/// </summary>
		public static readonly int CHECKPOINT_POWERUPS_LENGTH = Enum.GetNames( typeof( E_CheckpointPowerups ) ).Length;
					
		/// <summary>
		/// Holds one powerup type and a weight that pickPowerup clears and rebuilds on every call.
		/// </summary>
		public class UdWeightedPurchase {
			public E_CheckpointPowerups type;
			public int weight;
			public float progress;
			
			public UdWeightedPurchase() {
				type = E_CheckpointPowerups.Ammo;
				weight = 0;
			}
		}
		
		/// <summary>
		/// Values double as indexes into possiblePurchases and _storeItems, so they have to stay
		/// contiguous from 0.
		/// </summary>
		public enum E_CheckpointPowerups {
			Ammo = 0,
			Weapon = 1,
			Boombox = 2,
			Shield = 3,
			Wheels = 4,
			DoubleKill = 5,
			Random = 6
			
		}
		
		/// <summary>
		/// Filled in Awake with one entry per enum value, at the index equal to that value;
		/// pickPowerup depends on this.
		/// </summary>
		private List<UdWeightedPurchase> possiblePurchases = new List<UdWeightedPurchase> ();
		
		private KoPlaylistedRandomNumber _randomItems;
		
		[SerializeField]
		private Button _watchAdButton;
		
		[SerializeField]
		private GameObject _checkPanel;
		
		[SerializeField]
		private GameObject _noInternetConnection;
		
		[SerializeField]
		private GameObject _fullHealth;
		
		[SerializeField]
		private GameObject[] _storeItems;
		
		[SerializeField]
		private UdItemToBuyBase[] _powerupButtons;

		[SerializeField]
		private Button _ammoButton;

		[SerializeField]
		private GameObject[] _tabs;
		[SerializeField]
		private GameObject[] _tabRing;
		public Button[] shopButtons;

		[SerializeField]
		private Sprite ringButton;
		[SerializeField]
		private Sprite origButton;

		private void Awake()
		{
			_watchAdButton.onClick.AddListener(() => {
				AddCheckpointListeners("CheckpointVideo");
			});

			_randomItems = new KoPlaylistedRandomNumber(0, _storeItems.Length -1);

			
			// Disable shop when store item is clicked
			_ammoButton.onClick.AddListener(() => {
				DisablePowerupStoreItems();
			});
			
			for ( int i = 0; i < _powerupButtons.Length; ++i )
			{
				_powerupButtons[i].SetInteractibleOverride( false, true );
				_powerupButtons[i].SetInteractible( true );
				
				// Each buy button locks all the others, so only one purchase happens per Show.
				_powerupButtons[i].BuyButton.onClick.AddListener(() => {
					DisablePowerupStoreItems();
				});
			}
					
			// load the list of powerups
			for ( int i = 0; i < CHECKPOINT_POWERUPS_LENGTH; ++i )
			{
				UdWeightedPurchase tmpPP = new UdWeightedPurchase ();
				tmpPP.type = (E_CheckpointPowerups)i;
				possiblePurchases.Add( tmpPP );
			}
		}

		/// <summary>
		/// Locks the ammo button and every powerup button after one purchase; Show undoes this on
		/// the next visit.
		/// </summary>
		private void DisablePowerupStoreItems()
		{
			_ammoButton.interactable = false;
			for ( int i = 0; i < _powerupButtons.Length; ++i )
			{
				_powerupButtons[i].SetInteractible( false );
				_powerupButtons[i].SetInteractibleOverride( true, false );
			}
		}
		
		public override void Show()
		{			
			base.Show();

			// Shows the watch button and hides the check panel; the next lines then override both
			// from ad readiness and the character's health.
			ShowAd (true);
			
			// Pick one store item
			UdPlayerCharacter c = KoSingletonPrefab<UdGameManager>.Instance.Character;
			bool hasLife = c.HasFullLife;

			// Offered only when an ad is ready and the character is not at full life; at full life
			// the check panel shows instead.
			_watchAdButton.gameObject.SetActive ( KoSingletonComponent<UdUnityAdsManager>.Get.IsAdReady() && !hasLife);
			_checkPanel.SetActive (hasLife); 
			_noInternetConnection.SetActive (!KoSingletonComponent<UdUnityAdsManager>.Get.IsAdReady() );
			
			List<int> tmpPicked = new List<int>();
			// Index 5 (DoubleKill) is shown on every visit, and putting it in the list first keeps
			// pickPowerup from choosing it again.
			tmpPicked.Add(5);

			// Each pick is added before the next call so that call excludes it, giving three
			// distinct items.
			tmpPicked.Add ( pickPowerup( tmpPicked ) );
			tmpPicked.Add ( pickPowerup( tmpPicked ) );
			
			// Enable shop
			_ammoButton.interactable = true;
			for ( int i = 0; i < _powerupButtons.Length; ++i )
			{
				_powerupButtons[i].SetInteractibleOverride( false, true );
				_powerupButtons[i].SetInteractible( true );
				_powerupButtons[i].ResetHasBeenBought();
			}
			
			// Disable all store item
			for (int i = 0; i < _storeItems.Length; i++)
			{			
				_storeItems[i].SetActive(false);
			}

			for (int i = 0; i < tmpPicked.Count; i++)
			{			
				_storeItems[tmpPicked[i]].SetActive(true);
			}

			ChangeTab (0);

		}
		
		public override void Hide ()
		{
			base.Hide ();
		}


		/// <summary>
		/// Example: active missions with bonuses "Shield", "Shield" and "Ammo" give weights Ammo 1
		/// and Shield 2, total 3; a draw of 1 stops at Ammo (running sum 1), a draw of 2 or 3 stops
		/// at Shield (running sum 3). Types already picked add no weight, so they cannot be chosen.
		/// </summary>
		private int pickPowerup ( List<int> pickedPowerups )
		{	
			int retVal = 0;
			int totalWeights = 0;
			
			// find potential powerups
			for ( int i = 0; i < CHECKPOINT_POWERUPS_LENGTH; ++i )
			{
				// Weights live on shared entries, so they are cleared on each call before
				// recounting.
				possiblePurchases[ i ].weight = 0;
			}
			int missionNumber = KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions.Count;

			for (int i = 0; i < missionNumber; ++i) 
			{
				if (KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions [i] != null) 
				{
					// tmpMP only serves as the out target for the mission lookup.
					UdMissionProgress tmpMP = new UdMissionProgress ();
					
					if ( UdChallengeManager.Instance.Missions.TryGetValue(KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions[ i ].missionId, out tmpMP.mission)) {
						switch ( tmpMP.mission.bonus ) 
							{
						case AMMO_PURCHASE:
							if ( !pickedPowerups.Contains((int)E_CheckpointPowerups.Ammo) ) {
								possiblePurchases[ (int)E_CheckpointPowerups.Ammo ].weight++;
								totalWeights++;
							}
							break;
						case WEAPON_PURCHASE:
							if ( !pickedPowerups.Contains((int)E_CheckpointPowerups.Weapon) ) {
								possiblePurchases[ (int)E_CheckpointPowerups.Weapon ].weight++;
								totalWeights++;
							}
							break;
						case BOOMBOX_PURCHASE:
							if ( !pickedPowerups.Contains((int)E_CheckpointPowerups.Boombox) ) {
								possiblePurchases[ (int)E_CheckpointPowerups.Boombox ].weight++;
								totalWeights++;
							}
							break;
						case SHIELD_PURCHASE:
							if ( !pickedPowerups.Contains((int)E_CheckpointPowerups.Shield) ) {
								possiblePurchases[ (int)E_CheckpointPowerups.Shield ].weight++;
								totalWeights++;
							}
							break;
						case WHEELS_PURCHASE:
							if ( !pickedPowerups.Contains((int)E_CheckpointPowerups.Wheels) ) {
								possiblePurchases[ (int)E_CheckpointPowerups.Wheels ].weight++;
								totalWeights++;
							}
							break;
						case DOUBLEKILL_PURCHASE:
							if ( !pickedPowerups.Contains((int)E_CheckpointPowerups.DoubleKill) ) {
								possiblePurchases[ (int)E_CheckpointPowerups.DoubleKill ].weight++;
								totalWeights++;
							}
							break;
						// Random is not filtered by pickedPowerups; choosing it sends the pick to
						// the uniform fallback below.
						case RANDOM_PURCHASE:
							possiblePurchases[ (int)E_CheckpointPowerups.Random ].weight++;
							totalWeights++;
							break;
						default:
							break;
						}
					}
					else
					{
						// Unknown mission ids are logged and skipped, adding no weight.
						Debug.LogError(string.Format("Unable to find mission with id \"{0}\"", KoSingletonPrefab<UdPlayerData>.Instance.ActiveMissions [ i ].missionId));
					}
				}
			}
			
			// pick a powerup weighted by the active missions
			if ( totalWeights > 0 ) 
			{
				int tmpLastWeight = 0;
				// The int overload excludes the upper bound, so the draw runs from 1 to
				// totalWeights inclusive.
				int pickNumber = UnityEngine.Random.Range( 1, totalWeights + 1 );
				for ( int i = 0; i < CHECKPOINT_POWERUPS_LENGTH; ++i )
				{
					tmpLastWeight += possiblePurchases[ i ].weight;
					// Zero-weight entries leave the running sum unchanged, so the sum can never
					// first reach the draw on one of them.
					if ( tmpLastWeight >= pickNumber ) 
					{
						retVal = i;
						break;
					}
				}
				
			}
			
			// if we didn't find any possible purchases, pick a random powerup from those that we haven't picked already
			if ( totalWeights == 0 || retVal == (int)E_CheckpointPowerups.Random ) 
			{	
				// Range(0, 5) yields 0 to 4, so neither DoubleKill nor Random comes out of the
				// fallback; it redraws until it finds an unpicked type, which ends as long as one
				// of 0 to 4 is not in the list.
				retVal = UnityEngine.Random.Range(0, CHECKPOINT_POWERUPS_LENGTH-2 );
				while ( pickedPowerups.Contains (retVal)) 
				{
					retVal = UnityEngine.Random.Range(0, CHECKPOINT_POWERUPS_LENGTH-2 );
				}
			}

			return retVal;
		}
		
		
		//--------------------------------------------------------
		//
		// Checkpoint functionality
		//
		//--------------------------------------------------------
		
		private void CheckpointAdStarted()
		{
			KoEvents.DispatchEvent ("AdStarted", true, "Video Ad", "Checkpoint");
		}
		
		private void CheckpointAdSucceeded()
		{
			// Unsubscribing first keeps these handlers from firing again on a later ad shown
			// elsewhere.
			RemoveCheckpointListeners();
			string ret = string.Empty;
			
			KoSingletonPrefab<UdGameManager>.Instance.Character.RecoverHealth(1);

			ret = "Armor";

			// Hides the watch button and shows the check panel, so the reward can be claimed once
			// until the next Show.
			ShowAd (false);
			KoEvents.DispatchEvent ("AdEnded", ret, "Video Ad", "Checkpoint");
		}

		private void ShowAd( bool pShow )
		{
			_watchAdButton.gameObject.SetActive ( pShow );
			_checkPanel.SetActive ( !pShow );
		}
		
		/// <summary>
		/// Only unsubscribes; the watch button stays visible, so the player can try again.
		/// </summary>
		private void CheckpointAdFailed()
		{
			RemoveCheckpointListeners();			
		}

		/// <summary>
		/// Callbacks are attached before ShowAd so any raised while the ad runs reach this panel;
		/// they are detached only in the success and failure handlers.
		/// </summary>
		public void AddCheckpointListeners( string placementName )
		{
			KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback += CheckpointAdFailed;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback += CheckpointAdSucceeded;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback += CheckpointAdStarted;

			KoSingletonComponent<UdUnityAdsManager>.Instance.ShowAd (placementName);
		}				
		
		private void RemoveCheckpointListeners()
		{
			KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback -= CheckpointAdFailed;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback -= CheckpointAdSucceeded;
			KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback -= CheckpointAdStarted;
		}

		/// <summary>
		/// Activates only the tab at index when index is below _tabs.Length (a negative index
		/// deactivates them all) and otherwise leaves tabs as they are; shop buttons are updated
		/// either way, the chosen one getting origButton and the rest ringButton.
		/// </summary>
		public void ChangeTab(int index)
		{

			if(_tabs.Length > index)
			{
				for(int i = 0; i < _tabs.Length; i ++)
				{
					
					_tabs[i].gameObject.SetActive(index == i);
				}
			}

			for (int i = 0; i < shopButtons.Length; ++i)
			{
				if (i != index) 
				{
					shopButtons [i].image.sprite = ringButton;
				} else 
				{
					shopButtons [i].image.sprite = origButton;
				}
			}

		}
	}
}
