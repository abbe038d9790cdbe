/*
 * Runs a splash overlay that persists across scenes and is shown and hidden through the
 * SHOW_SPLASH and HIDE_SPLASH events. The first event parameter chooses a fade or an instant
 * change. splashShowing and splashFading hold the state. A request that arrives mid-fade stops
 * that fade and sets splashShowing opposite to the request, so the request still goes ahead. The
 * show path picks the zombie or normal image from the game mode. Fades keep advancing while
 * timeScale is 0.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PrideLin;
using PrideLin.StoreKit;

namespace UndeadCityRun
{
public class UdSplashImage : KoSingletonComponent<UdSplashImage>, KoEventListener
{
    public const string SHOW_SPLASH = "showSplashImage";
    public const string HIDE_SPLASH = "hideSplashImage";

    public const string HUMAN_MODE_SPLASH = "Art/Splash/splashScreen";

    [SerializeField]
    private GameObject normalSplash = null;
	[SerializeField]
	private Image normalSplashImage = null;

	[SerializeField]
	private GameObject zombieSpash = null;
	[SerializeField]
	private Image zombieSplashImage = null;

	[SerializeField]
	private GameObject loadProgress=null; 

	public bool SplashFading{ get { return splashFading; } }
	public bool SplashLoading{get{ return splashLoading; }}
	[SerializeField]
	private CanvasGroup splashImageGroup=null;
	[SerializeField] private Texture2D _kongSplash = null;
	private bool splashFading = false;
	private bool splashLoading = false;
	private Coroutine splashFadeRoutine = null;

	[SerializeField]
	private float splashFadeTime = 0.5f;
	/// <summary>
	/// Starts true, so a SHOW before any HIDE only logs a warning.
	/// </summary>
	private bool splashShowing = true;

	protected override void Awake ()
	{
		base.Awake ();
		// Keeps the overlay alive across scene loads so later show/hide events still reach it.
		DontDestroyOnLoad (this.gameObject);
		KoEvents.RegisterEventListener (SHOW_SPLASH, this, OnShowSplash);
		KoEvents.RegisterEventListener(HIDE_SPLASH, this, OnHideSplash);
	}

	protected override void Start ()
	{
		base.Start ();
	}
	
	private void OnShowSplash(EventParamsInfo epi)
	{
		gameObject.SetActive (true);
        // The show coroutine is hosted by the game manager, not by this object.
        KoSingletonPrefab<UdGameManager>.Instance.StartCoroutine(ShowSplashCoroutine(epi));
	}

	private IEnumerator ShowSplashCoroutine(EventParamsInfo epi)
	{
        bool isZombieGameMode = KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie;

        normalSplash.SetActive(!isZombieGameMode);
        zombieSpash.SetActive(isZombieGameMode);

        if(splashFading)
        {
        	// Stops the running fade and resets the splashFading flag; the splash is then
        	// treated as not yet shown.
        	StopCoroutine(splashFadeRoutine);
			splashFading = false;
			splashShowing = false;
        }

        if(splashShowing)
        {
        	Debug.LogWarning("Splash already showing");
        }
        else
        {
			// True fades in over splashFadeTime; false snaps alpha to 1.
			bool withFade = epi.GetObjectAtIndex<bool>(0);
			
			if(withFade)
			{
				// The handle is stored so a later show or hide can stop this fade.
				splashFadeRoutine = StartCoroutine(SplashFadeToShown());
			}
			else
			{
				splashImageGroup.alpha = 1;
				splashShowing = true;
			}
        }

        yield break;
	}

	private void OnHideSplash(EventParamsInfo epi)
	{
		if(splashFading)
        {
        	StopCoroutine(splashFadeRoutine);
			splashFading = false;
			splashShowing = true;
        }

        if(!splashShowing)
        {
        	Debug.LogWarning("Splash already hidden");
        }
        else
        {
			bool withFade = epi.GetObjectAtIndex<bool>(0);

			if(withFade)
			{
				// The handle is stored so a show arriving mid-fade can stop it.
				splashFadeRoutine = StartCoroutine(SplashFadeToHidden());
			}
			else
			{
				splashImageGroup.alpha = 0;
				splashShowing = false;

				// Without a fade, the object is deactivated at once; the fade path does this after
				// its last step.
				this.gameObject.SetActive(false);
			}
        }
	}

	IEnumerator SplashFadeToShown()
	{
		this.gameObject.SetActive(true);
		splashFading = true;
		float t = 0;

		// Alpha is t/splashFadeTime; with 0.5 seconds at 60 frames per second that is about 30
		// steps. The loop ends once t passes the fade time, and alpha is then set to exactly 1.
		while(t <= splashFadeTime)
		{
			splashImageGroup.alpha = (t/splashFadeTime);
			yield return new WaitForEndOfFrame();

			// deltaTime is 0 while timeScale is 0, so fixedDeltaTime keeps the fade moving during
			// a pause.
			if(Time.timeScale > 0)
			{
				t += Time.deltaTime;
			}
			else
			{
				t += Time.fixedDeltaTime;
			}
		}

		splashImageGroup.alpha = 1;
		
		splashFading = false;
		splashShowing = true;
	}

	IEnumerator SplashFadeToHidden()
	{
		splashFading = true;
		float t = 0;

		while(t <= splashFadeTime)
		{
			splashImageGroup.alpha = 1-(t/splashFadeTime);
			yield return new WaitForEndOfFrame();
			
			if(Time.timeScale > 0)
			{
				t += Time.deltaTime;
			}
			else
			{
				t += Time.fixedDeltaTime;
			}
		}

		splashImageGroup.alpha = 0;

		splashFading = false;
		splashShowing = false;

		// Also hides the load progress indicator, if one is assigned, along with the splash.
		if(loadProgress)
		{
			loadProgress.gameObject.SetActive(false);
		}

		this.gameObject.SetActive(false);
		// Unloads assets no longer referenced once the splash is gone.
		Resources.UnloadUnusedAssets();
	}
	}
}
