/*
 * Adds cash to the current run when collected. OnPicked sends CASH_AQUIRED with the collector and
 * takes the configured CashToAdd. It scales that by the character's bonus when the bonus type is
 * the coin multiplier, and by the player's base credit multiplier. It stores the rounded sum in
 * the score manager, then returns itself and its highlight effect to their pools.
 */
using UnityEngine;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
	public class UdCashPickUp : EsPickUp, UdIZombiePickUp
	{
		#region Attributes
		
		protected KoPooledObject _hightLight;
		
		#endregion
		#region Methods

		public void Init(KoPooledObject pFxs)
		{
			_hightLight = pFxs;
		}
		
		protected override void OnPicked( Collider pCollider )
		{
            KoEvents.DispatchEvent("CASH_AQUIRED", new object[] 
            {
                pCollider.gameObject
            });

			int runCash = KoSingletonComponent<UdScoreManager>.Instance.RunCash;
			int cashToAdd = KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.CashToAdd;
			// Stays 1 unless the current character's bonus is the coin multiplier, so other bonus
			// types leave the amount unscaled.
			float cashBonus = 1f;

			if (KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.COIN_COLLECTED_MULTIPLIER )
			{
				cashBonus = KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
			}

			// Example: CashToAdd 10, bonus 1.25 and multiplier 1 give 12.5, which Mathf.RoundToInt
			// makes 12 because halves round to the even integer; 10, 1.5 and 2 give 30.
			cashToAdd = Mathf.RoundToInt(cashToAdd * cashBonus * KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier);

			// Reads RunCash before adding and writes the total back, tagged as a pickup source.
			KoSingletonComponent<UdScoreManager>.Instance.setRunCash( runCash + cashToAdd, E_RuncashSource.Pickup );

			ReturnToPool();
		}

		public override void ReturnToPool()
		{
			// Cleared after release, so the effect is not returned twice.
			if ( _hightLight != null )
			{
				_hightLight.ReturnToPool();
				_hightLight = null;
			}
			
			base.ReturnToPool();
		}
		#endregion
	}
}
