/*
 * Displays a price as label text with an optional currency icon. The numeric SetCost formats the
 * amount and hands the string to the string overload, which picks the icon: the coin sprite for
 * COINS, the sprite of the first TokenPair whose characterName equals the given character for
 * TOKENS, and none otherwise, in which case the icon object is hidden. The store-product overload
 * hides the icon and shows the product's price text, and SetAsAlreadyOwned shows a translated
 * label with no icon.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Quavarel;
using Quavarel.Managers;
using UndeadCityRun;
using PrideLin;
using EndlessEngine;

public class UdCostComponent : KoBaseMonoBehaviour 
{
	[SerializeField] protected Image 		costIcon;
	[SerializeField] protected Text 		costLabel;

	[Header("Sprites")]
	[SerializeField] protected Sprite 		coinSprite;

	[Serializable]
	public class TokenPair
	{
		
		public string characterName;
		public Sprite tokenSprite;
	}
	
	[SerializeField] protected List<TokenPair> tokenPairs;

	//--------------------------------------------------------
	//
	// public Methods
	//
	//--------------------------------------------------------
	/// <summary>
	/// The cost of the character was already bought, so we only set a text as "Already Owned"
	/// </summary>
	public void SetAsAlreadyOwned()
	{
		// NONE matches no case in the string overload, so no icon is chosen and the icon object is
		// deactivated.
		SetCost ( UdCharacterSettings.CharacterPriceType.NONE, KoSingletonPrefab<KoLocalizationManager>.Instance.Translate( "cost_already_owned" ), null );
	}
	
	
	/// <summary>
	/// Set the cost of the character.
	/// </summary>
	public void SetCost( EsStoreProduct product)
	{	
		if (costIcon)
			costIcon.gameObject.SetActive( false );

		if (costLabel)
			costLabel.text = product.price ?? string.Empty;

	}
	public void SetCost( UdCharacterSettings.CharacterPriceType priceType, string price, string characterForToken = null )
	{	
		Sprite currencyIcon = null;
		switch ( priceType )
		{
	        case UdCharacterSettings.CharacterPriceType.COINS:
				currencyIcon = coinSprite;
				break;
	        case UdCharacterSettings.CharacterPriceType.TOKENS:
				// With no matching pair the icon stays null and is hidden below, while the price
				// text still shows.
				TokenPair tp = FindTokenPair (characterForToken);
				if (tp != null)
					currencyIcon = tp.tokenSprite;
				break;
		}

		if( costLabel != null )
		{				
			costLabel.text = price ?? string.Empty;
		}
		
		if( costIcon != null )
		{				
			if( currencyIcon != null )
			{				
				costIcon.gameObject.SetActive ( true );
				costIcon.sprite = currencyIcon;
			}
			else
			{					
				// Reached for NONE, for types with no case above, or when the coin or token sprite
				// is unassigned.
				costIcon.gameObject.SetActive ( false );
			}
		}
	}
	public void SetCost( UdCharacterSettings.CharacterPriceType priceType, double priceAmount, string characterForToken = null )
	{	
		string stringAmount = null;
		switch ( priceType )
		{
	        case UdCharacterSettings.CharacterPriceType.COINS:
				stringAmount = KoSingletonPrefab<KoLocalizationManager>.Instance.Format( priceAmount );
				break;
	        case UdCharacterSettings.CharacterPriceType.TOKENS:
				int itemAmount = KoSingletonPrefab<UdPlayerData>.Instance.NumItem( characterForToken+"_token" );
				// Token prices drop any fraction by truncation toward zero, so 2.9 shows as "2",
				// and skip localized formatting; COINS and every other type go through Format.
				int wholeNumberAmount = (int)priceAmount;
				stringAmount = wholeNumberAmount.ToString();
				break;
			default:
				stringAmount = KoSingletonPrefab<KoLocalizationManager>.Instance.Format( priceAmount );
				break;
		}
		SetCost( priceType, stringAmount, characterForToken );
	}
	
	
	/// <summary>
	/// Finds  the token pair for the  character passed
	/// </summary>
	/// <param name="characterName">Character name.</param>
	public TokenPair FindTokenPair(string characterName)
	{
		TokenPair tmpTP = null;
		// Linear scan returning the first non-null entry whose characterName equals the argument
		// by ordinal string comparison; returns null when none matches, and a null name matches an
		// entry whose characterName is null.
		for( int i = 0; i < tokenPairs.Count; ++i )
		{
			TokenPair tmpCdTP = tokenPairs[ i ];
			
			if( tmpCdTP != null && tmpCdTP.characterName == characterName )
			{
				tmpTP = tmpCdTP;
				break;
			}
		}
		
		
		
		return tmpTP;
	}
	
	
}
