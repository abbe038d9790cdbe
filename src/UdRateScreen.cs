/*
 * Rating prompt with a row of star icons. Enabling it resets to zero stars, and SetStarCount
 * lights the first N stars and unlocks the confirm control. Yes broadcasts the chosen count, then
 * sends four or five stars to the store review page and lower scores to the email view. Both exit
 * paths set the player's remindersShown to the static-data reminderLimit before destroying the
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.UI;
using EndlessEngine;
using PrideLin;
using Quavarel.Managers;
using SimpleJSON;

public class UdRateScreen : MonoBehaviour {

	#region Data

	public const string USER_RATED_GAME_INTERNALLY = "userRatedGameInternally";

	[SerializeField]
	protected GameObject rateUsRoot;

	[SerializeField]
	protected GameObject emailUsRoot;

	[SerializeField]
	protected Selectable offUntilRated;

	[SerializeField]
	protected Sprite offStarSprite;

	[SerializeField]
	protected Sprite onStarSprite;

	[SerializeField]
	protected List<Image> starIcons;

	#endregion

	#region Variables

	protected int starCount;

	#endregion

    #region MonoBehaviour

    public void OnEnable()
    {
        SetStarCount(0);
    }

    #endregion

    #region Callbacks

    public void No () {
		Destroy(this.gameObject);
	}

	public void Yes () {
		KoEvents.DispatchEvent( USER_RATED_GAME_INTERNALLY, new object[] { starCount } );

		// Four stars or more go straight to the store. One to three stars swap the rating view for
		// the email view, and the screen stays open.
		if ( starCount >= 4 )
		{
			SubmitReview();
		}
		else
		{
			rateUsRoot.SetActive( false );
			emailUsRoot.SetActive( true );
		}
	}

	public void SendUsEmail () {
        // This is the same reminder-limit write as SubmitReview; only after it does the support
        // window open and the screen get destroyed.
        KoSingletonPrefab<UndeadCityRun.UdPlayerData>.Instance.remindersShown = int.Parse(KoSingletonManager<EsStaticData>.Instance.StaticData["reminderLimit"]);
        KongregateAPI.GetAPI().Mobile.OpenKongregateWindow("support");
        Destroy(this.gameObject);
	}

	public void SubmitReview () {
		KoSingletonPrefab<UndeadCityRun.UdPlayerData>.Instance.remindersShown = int.Parse(KoSingletonManager<EsStaticData>.Instance.StaticData["reminderLimit"]);
		Application.OpenURL( "market://details?id=com.example.mobile.game" );
		Destroy(this.gameObject);
	}

	#endregion

	#region Functions

	public void SetStarCount ( int starCount ) {
		rateUsRoot.SetActive( true );
		emailUsRoot.SetActive( false );

		for ( int i=0; i<starIcons.Count; ++i )
		{
			// Stars fill from the left: with 5 icons and starCount 3, indices 0 to 2 get
			// onStarSprite and 3 to 4 get offStarSprite; 0 leaves all off, and values above the
			// icon count light them all.
			starIcons[i].sprite = (i <= starCount - 1) ? onStarSprite : offStarSprite;
		}

		// The confirm control is usable only once at least one star is chosen.
		offUntilRated.interactable = starCount > 0;

		this.starCount = starCount;
	}

	#endregion
}
