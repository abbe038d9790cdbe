/*
 * Runs the revive prompt shown when the player dies. ShowSaveMe chooses which revive options are
 * visible: free revive, first aid kits or a rewarded ad. If HasRevivedOnce is not -1, it also
 * starts a countdown coroutine that ends in Die. Tapping the panel speeds the countdown up. The
 * free revive, first aid kit and ad success paths all end in UdGameManager.Revive. The ad path
 * subscribes to the ads manager callbacks before showing the ad and unsubscribes on success or
 * failure. Game time is frozen while the ad plays.
 */
using PrideLin;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using System;

namespace UndeadCityRun
{
public class UdSaveMePanel : MonoBehaviour, IPointerClickHandler
{
	#region Section - Fields

	[SerializeField]
	private Text _countdownText = null;
	[SerializeField]
	private Button _freeReviveButton = null;
	[SerializeField]
	private GameObject _otherButtonsPanel = null;
	[SerializeField]
	private GameObject _watchAdPanel = null;
	[SerializeField]
	private Button _saveMeButton = null;
    [SerializeField]
    private GameObject _noInternetConnection = null;
    [SerializeField]
    private CanvasGroup _firstAidCanvas = null;
    [SerializeField]
    private Button _firstAidKitButton = null;
	[SerializeField]
	private Text _firstAidKitValue = null;
    [SerializeField]
    private Animator _finger = null;
    [SerializeField]
    private GameObject _starBurst = null;
    [SerializeField]
    private GameObject _orObject = null;
    [SerializeField]
    private GameObject _firstAidReadout = null;
    
    
	/// <summary>
	/// Seconds left on the countdown; set in ShowSaveMe and decremented each frame by
	/// StartCountdown.
	/// </summary>
	private float _time;
	/// <summary>
	/// Countdown speed multiplier; reset to 1 in ShowSaveMe and raised by taps in OnPointerClick.
	/// </summary>
	private float _decreaseScalar = 1;
	/// <summary>
	/// Kept so HideSaveMe can stop a running countdown.
	/// </summary>
	private KoCoroutine _saveMeCoroutine;

	#endregion


	#region Section - Unity method

	void Awake()
	{
        _saveMeCoroutine = new KoCoroutine(this);

		_freeReviveButton.onClick.AddListener(FreeRevive);
		// Passes a null placement, so the ads manager gets no explicit placement name.
		_saveMeButton.onClick.AddListener(delegate { AddSaveMeListeners(); });
		_firstAidKitButton.onClick.AddListener (UseFirstAidKit);
	}

	/// <summary>
	/// Only revives when the player holds enough kits to cover the current cost. The cost doubles
	/// on every press, e.g. 1, then 2, then 4.
	/// </summary>
	void UseFirstAidKit()
	{
		UdGameManager gm = UdGameManager.Instance;
		
		if (KoSingletonPrefab<UdPlayerData>.Instance.SubtactItem("first aid kit", gm.FirstAidKitValue))
		{
			// The kit amount is reported as negative to log it as spent.
			KoEvents.DispatchEvent("In_Game_Economy", "Revive", "Revive", 0, -1 * gm.FirstAidKitValue, "Save Me");
			Revive ();
		}

		gm.FirstAidKitValue *= 2;
	}

	#endregion


	#region Section - Public methods

	//============================================================
	public void ShowSaveMe(float pDuration, bool pHasWatchedReviveVideo)
	{
		gameObject.SetActive(true);

		_time = pDuration;
		_decreaseScalar = 1.0f;
		UdPlayerData playerData = UdPlayerData.Instance;

		// When the free revive is offered, the other-buttons panel and the first-aid readout are
		// hidden.
		bool shouldShowFreeRevive = playerData.HasRevivedOnce == -1 || UdGameManager.Instance.NumFreeRevive > 0;

		_freeReviveButton.gameObject.SetActive (shouldShowFreeRevive);
		_finger.gameObject.SetActive (playerData.HasRevivedOnce == -1);

		bool isAdReady = KoSingletonComponent<UdUnityAdsManager>.Get.IsAdReady();

		_otherButtonsPanel.SetActive(!shouldShowFreeRevive);
        _firstAidReadout.SetActive(!shouldShowFreeRevive);
        // With no video watched, no free revive and an ad ready, the watch-ad panel, "or" label,
        // star burst and save-me button show and the no-internet notice hides; with no ad ready,
        // those two swap.
        _watchAdPanel.SetActive(!pHasWatchedReviveVideo);
        _orObject.SetActive(!pHasWatchedReviveVideo);
        _starBurst.SetActive(!pHasWatchedReviveVideo && !shouldShowFreeRevive);
        _saveMeButton.gameObject.SetActive(!pHasWatchedReviveVideo && !shouldShowFreeRevive && isAdReady);
		_noInternetConnection.SetActive(!pHasWatchedReviveVideo && !shouldShowFreeRevive && !isAdReady);

		int firstAidKitValue = UdGameManager.Instance.FirstAidKitValue;

		int currentFirstAidKitValue = playerData.NumItem("first aid kit");
		_firstAidKitValue.text = firstAidKitValue.ToString() + "x";

		// When kits are short of the cost, the first aid group is made non-interactable and dimmed
		// to 25% alpha.
		bool hasEnough = currentFirstAidKitValue >= firstAidKitValue;
		_firstAidCanvas.interactable = hasEnough;
		_firstAidCanvas.alpha = hasEnough ? 1 : 0.25f;

		// Start countdown routine if we've already died at least once.
		if (playerData.HasRevivedOnce != -1)
		{
			_saveMeCoroutine.Start(StartCountdown(pDuration));
		}
		else
		{
            // Just update to the max duration value now so that the text is correct if the routine doesn't run.
            int currentSeconds = Mathf.FloorToInt(pDuration + 0.999f);
            // N0 has no group separator below 1000, so UpdateClock can later int.Parse this text.
            _countdownText.text = currentSeconds.ToString("N0");
		}

		UdHudManager.Get.ShowReadouts (false);
	}

	//============================================================
	public void HideSaveMe()
	{
		// Stops the countdown before hiding so it cannot go on to call Die after a revive.
		if (_saveMeCoroutine != null)
		{
			_saveMeCoroutine.Stop();
		}

		gameObject.SetActive(false);
	}

	#endregion


	#region Section - Private methods

	//============================================================
	IEnumerator StartCountdown(float pDuration)
	{
        // Convert.ToInt32 rounds to nearest (4.6 gives 5, 4.5 gives 4), so the SAVE_ME_COUNT_DOWN
        // event fires on rounded seconds, not on the ceiling shown in the text.
        int lastTime = Convert.ToInt32(_time);
        // Adding 0.999 before flooring acts as a ceiling: 4.2 gives 5 and 5.0 gives 5.
        int nowSeconds = Mathf.FloorToInt(pDuration + 0.999f);

        _countdownText.text = nowSeconds.ToString("N0");

        // Decrement the timer until it has reached the end.
        while (_time >= 0)
		{
			UpdateClock(_time);

			// At the 8x cap, a 5 second countdown lasts about 0.625 seconds of real time.
			_time -= Time.deltaTime * _decreaseScalar;

            if (lastTime != Convert.ToInt32(_time))
            {
                lastTime = Convert.ToInt32(_time);
                KoEvents.DispatchEvent("SAVE_ME_COUNT_DOWN", lastTime);
            }

            yield return new WaitForEndOfFrame();
		}

        // Once the timer is done, clamp the time to 0 and disable the panel.
        _time = 0;

		UpdateClock(_time);

        Die();
	}

	//============================================================
	void UpdateClock(float pDuration, bool reset = false)
	{
        // Only lowers the displayed number, so the text never counts back up. It relies on the
        // text holding a plain integer.
        int currentSeconds = Mathf.FloorToInt(pDuration + 0.999f);
        int textSeconds = int.Parse(_countdownText.text); 

        // If our clock value changes, go ahead and update the clock.
        if (currentSeconds < textSeconds)
        {
            _countdownText.text = currentSeconds.ToString("N0");
        }
	}

	//============================================================
	public void OnPointerClick(PointerEventData pEventData)
	{
		// Successive taps give 1, 1.5, 2.25, 3.375, about 5.06, about 7.59, then 8.
		_decreaseScalar *= 1.5f;
		_decreaseScalar = Mathf.Min(_decreaseScalar, 8.0f);
	}

	//============================================================
	void FreeRevive()
	{
		Revive();
		
		// Setting this off -1 hides the finger hint and enables the countdown on the next
		// ShowSaveMe.
		KoSingletonPrefab<UdPlayerData>.Instance.HasRevivedOnce = 0;

		UdGameManager.Instance.NumFreeRevive--;
	}

	//============================================================
	void Revive()
	{
		UdGameManager.Instance.Revive();
	}

	//============================================================
	void Die()
	{
		// throw end level event because we're doing our own revive if this fails.
		KoEvents.DispatchEvent("LEVEL_END", "Death");

		HideSaveMe();

		UdGameManager.Instance.ChangeGameState(E_GameState.Menu);
		UdGameManager.Instance.PlayZombieMode();
		UdPlayerData.Instance.LastPlayedCharacter = UdPlayerData.Instance.CurrentCharacter;
	}

    void SaveMeAdStarted()
    {
        KoEvents.DispatchEvent("AdStarted", true, "Video Ad", "Save Me");
        
        // Success, failure and app pause each set timeScale back to 1.
        Time.timeScale = 0;
    }

	void SaveMeAdSucceeded()
	{
        Time.timeScale = 1;

		UdGameManager.Instance.HasWatchedReviveVideo = true;
		
		Revive();
		// Unsubscribing keeps a later ad shown elsewhere from triggering this revive.
		RemoveSaveMeListeners();
        KoEvents.DispatchEvent("AdEnded", "Revived", "Video Ad", "Save Me");
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			Time.timeScale = 1;
		}
	}

	void SaveMeAdFailed()
	{
        Time.timeScale = 1;

		RemoveSaveMeListeners();
	}

	//============================================================
    public void AddSaveMeListeners(string placementName = null)
	{
		KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback += SaveMeAdFailed;
		KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback += SaveMeAdSucceeded;
        KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback += SaveMeAdStarted;

        KoSingletonComponent<UdUnityAdsManager>.Instance.ShowAd(placementName);
	}

	//============================================================
	void RemoveSaveMeListeners()
	{
		KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback -= SaveMeAdFailed;
		KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback -= SaveMeAdSucceeded;
        KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback -= SaveMeAdStarted;
	}

	#endregion
}
}
