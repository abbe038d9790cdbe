/*
 * Shows the end-of-run screen: Show enables the panel and its buttons, and a coroutine waits two
 * seconds with the content hidden before revealing it, turning on the HUD cash and first-aid
 * readouts, printing the total score and sending it to Facebook when it beats the logged-in user's
 * stored score. The coin doubler is bought through the shop manager only while the player owns
 * none; a successful purchase doubles the run cash, refreshes the scoreboard and hides the button
 * once the item is owned.
 */
using UnityEngine;
using System.Collections;
using EndlessEngine;
using PrideLin;
using Quavarel.Externals;
using Quavarel.Managers;

using PrideLin.Social;
using UnityEngine.UI;
using PrideLin.Analytics;
using EndlessEngine.LeanAnalytics;

namespace UndeadCityRun
{
	public class UdEndRunPanel : MonoBehaviour 
	{
		public const string COIN_DOUBLER_PURCHASE_ID = "Coin Doubler";

		[SerializeField]
		
		private Text _zombieAmountText;	
		
		[SerializeField]
		private GameObject _doubleCoinButton;

		[SerializeField]
		private GameObject _panelParent;

		[SerializeField]
		private Button _homeButton;

		[SerializeField]
		private Button _playAgainButton;

		[SerializeField]
		private UDScoreboard _scoreboard;
		
		public void Show (bool pShow)
		{
			gameObject.SetActive(pShow);

			_homeButton.interactable = true;
			_playAgainButton.interactable = true;

			// Deactivating the object stops its coroutines, so hiding during the two-second wait
			// cancels the reveal.
			if(pShow)
				StartCoroutine(ShowCoroutine());
		}
		
		public void PurchaseCoinDoubler()
		{
			// An owned doubler, or a missing store product below, only logs an error and buys
			// nothing.
			if( KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coin doubler") <= 0)
			{
				EsStoreProduct thProduct = UdShopManager.GetStoreProduct(COIN_DOUBLER_PURCHASE_ID);
				if(thProduct != null)
				{
					KoSingletonManager<UdShopManager>.Get.PurchaseProduct(thProduct.iapId, OnPurchaseCoinDoublerCallback);
				}
				else
				{
					KoLogger.LogError("[UdEndRunPanel] PurchaseCoinDoubler: Unable to find coin doubler EsStoreProduct for id \"" + COIN_DOUBLER_PURCHASE_ID + "\"");
				}
			}
			else
			{
				KoLogger.LogError("[UdEndRunPanel] PurchaseCoinDoubler: Unable to purchase coin doubler, already owned");
			}
		}
		
		private void OnPurchaseCoinDoublerCallback( bool successful )
		{
			if ( successful )
			{
    		    // Run cash of 150 becomes 300, recorded under the Pickup source.
    		    KoSingletonComponent<UdScoreManager>.Instance.setRunCash((KoSingletonComponent<UdScoreManager>.Instance.RunCash)*2, E_RuncashSource.Pickup);
    			
    			if( _scoreboard )
    			{	
    				_scoreboard.RefreshScore();
    			}
    			
    			if( _doubleCoinButton )
    			{
    				// The button stays visible if the purchase has not put a "coin doubler" item
    				// in the inventory.
    				_doubleCoinButton.SetActive( KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coin doubler") <= 0 );
    			}
			}
		}


		private IEnumerator ShowCoroutine()
		{
			if( _panelParent )
			{
				_panelParent.SetActive(false);
			}

			if( _doubleCoinButton )
			{
				_doubleCoinButton.SetActive( KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coin doubler") <= 0 );
			}

			yield return new WaitForSeconds(2f);
			
			KoSingletonComponent<UdHudManager>.Instance.Cash.SetActive(true);
			KoSingletonComponent<UdHudManager>.Instance.FirstAidKit.SetActive(true);

			if( _panelParent )
			{
				_panelParent.SetActive(true);
			}

			UdScoreManager scoreManager = KoSingletonComponent<UdScoreManager>.Instance;

			int totalScore = scoreManager.TotalScore;
			_zombieAmountText.text = totalScore.ToString();

			if ( KoFacebookManager.Get.IsLoggedIn() )
			{
				// Only a score higher than the user's stored one is submitted.
				if(totalScore > KoFacebookManager.Get.GetUser().score)
				{
					KoFacebookManager.Get.SendScore(totalScore, null);
				}
			}	
		}

	}
}
