/*
 * Runs the in-game HUD as a singleton. It shows and hides the run, checkpoint, save-me, pause and
 * end-of-run panels, and passes score, health, ammo and mode readouts to child HUD components. It
 * also plays the screen flash and the three-second countdown coroutines. Update handles Escape.
 * During play it pauses or unpauses; otherwise it closes the top panel of a stack that
 * SetCloseObject fills, each panel paired with its own close action. DoPause records the game
 * state, and the unpause countdown restores it. ReturnToMainMenu removes the popup manager, shows
 * the splash image and loads the main menu scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EndlessEngine;
using Quavarel;
using PrideLin;
using QuavarelExtention;
using UnityEngine.EventSystems;

namespace UndeadCityRun
{
    /// <summary>
    /// Derives from KoSingletonComponent, so other code reaches this HUD through
    /// UdHudManager.Instance, the same way this class reaches UdMainMenu and UdRunBonusManager.
    /// </summary>
    public class UdHudManager : KoSingletonComponent<UdHudManager>
    {
        [Header("Popups")]
        [SerializeField] private GameObject _popupManagerPrefab = null;
        /// <summary>
        /// The copy of _popupManagerPrefab that StartHudPopManager places under this HUD;
        /// ReturnToMainMenu destroys it.
        /// </summary>
        private GameObject _popupManagerInstance = null;
        /// <summary>
        /// Set by StartRun so that a later run does not start a second popup coroutine.
        /// ReturnToMainMenu clears it, which also makes a still-waiting StartHudPopManager stop
        /// without creating anything.
        /// </summary>
        private bool usingHudPopup = false;

        /// <summary>
        /// Durations are in seconds. The shake values go straight to ShakeCamera.BeginShake in
        /// FadeIn. _saveMeCountdown is passed to the save-me panel as its countdown length.
        /// </summary>
        [Header("General")]
        [SerializeField]
        float _fadeInDuration = 0.5f, _fadeOutDuration = 0.5f, _shakeDuration = 0.5f, _shakeFrequency = 0.05f, _shakeRadius = 1f, _saveMeCountdown = 10f;

        /// <summary>
        /// ShowTipsCoroutine uses _tipsDelay and _tipsDuration. FadePanel uses _fadeDelay and
        /// _fadeDuration for the difficulty banner.
        /// </summary>
        [SerializeField]
        float _tipsDelay =  2, _tipsDuration = 1, _fadeDelay = 1, _fadeDuration = 1;

        /// <summary>
        /// Activate and ShowHud switch every object in _parents together, so a null entry would
        /// throw partway through the loop.
        /// </summary>
        [SerializeField]
        GameObject[] _parents = null, _hideParentsAfterUnpause = null;

        [SerializeField] GameObject _pauseMenu = null;
        /// <summary>
        /// Each widget is hidden in Start. PickPowerUp hands them out by power-up type.
        /// </summary>
        [SerializeField] UdHudPowerUp _powerUpBoombox = null, _powerUpDoubleKill = null, _powerUpShield = null, _powerUpTitanium = null, _powerUpPusher = null, _powerUpRollerBlades = null, _powerUpMurderVan = null;
        [SerializeField] UdScoreUI _score = null;
        [SerializeField] UdHudPlayer _hudPlayer = null;
        [SerializeField] UdHudZombie _hudZombie = null;
        [SerializeField] GameObject _zombieModeHeadFlash = null;
        [SerializeField] public Color _zombieModeFlashColor = new Color();
        [SerializeField] UnityEngine.UI.Text _zombieModeText = null;
        [SerializeField] CircleOutline _zombieModeCircleOutline = null;
        [SerializeField] CanvasGroup _flash = null;
        [SerializeField] UdSaveMePanel _saveMePanel;
        [SerializeField] UdEndRunPanel _endRunPanel;
        [SerializeField] UdZombieEndRunMenu _zombieEndRunPanel;
        [SerializeField] UdCheckpointPanel _checkpointPanel;
        [SerializeField] GameObject _cash, _firstAidKit;
        [SerializeField] CanvasGroup _tips = null;
        [SerializeField] UdHudCheckpointProgression _checkpointProgression = null;
        [SerializeField] GameObject _pauseMissionPanel;
        [SerializeField] UdMissionsPanel _pauseMissionsPanel;
        [SerializeField] UdPausePanel _pausePanel;
        [SerializeField] UdPauseMenuCountdown _pauseCountdown;

        [SerializeField]
        GameObject _humanHudTutorialPrefab = null;

        [SerializeField]
        GameObject _zombieHudTutorialPrefab = null;

        [SerializeField]
        CanvasGroup _pauseButton = null;

        [SerializeField]
        GameObject _hudInGame = null;

        [SerializeField]
        GameObject _specialHudInGame = null;

        [SerializeField]
        GameObject _gunHUD = null;

        [SerializeField]
        UdCashRunReadout _cashRunReadout = null;

        [SerializeField]
        CanvasGroup _difficultyUpPanel = null;

        [SerializeField]
        KoPool _floatingTextPool = null;

        [SerializeField] GameObject _gunPanel = null;
        [SerializeField] GameObject _murderVanTiltIcon;
        [SerializeField] Animator _murderVanTiltIconAnimator;

        public GameObject GunPanel { get { return _gunPanel; } }
        [SerializeField] PrideLin.KoPool _floatingVest;

        /// <summary>
        /// Holds the state that DoPause saw just before it switched to Paused. UnPauseCoroutine
        /// puts this state back when its countdown ends.
        /// </summary>
        float _previousTimeScale;
        bool _previousInputState;
        E_GameState _previousGameState;
        /// <summary>
        /// Taken from this object in Start. ShowFloatingText uses it as the canvas that world
        /// positions are converted into.
        /// </summary>
        RectTransform _rootTransform;

		[SerializeField]
		GameObject _pauseButtonGO;

		public UdShakeCamera ShakeCamera { get; set; }

        public GameObject Cash
        {
            get { return _cash; }
        }

        public GameObject FirstAidKit
        {
            get { return _firstAidKit; }
        }

        public UdHudCheckpointProgression CheckpointProgression
        {
            get { return _checkpointProgression; }
        }

        public void Activate(bool pActivate)
        {
            foreach (GameObject lObject in _parents)
                lObject.SetActive(pActivate);
        }

        Color flashColor = Color.white;

        public GameObject MainMenu { get; set; }

        public UnityEngine.UI.Text zombieModeText { get { return _zombieModeText; } }
        public CircleOutline zombieModeCircleOutline { get { return _zombieModeCircleOutline; } }

        /// <summary>
        /// Created in Start. While any holder keeps it locked, Update ignores Escape completely.
        /// </summary>
        public Quavarel.MultiLock backButtonLock { get; protected set; }
        
        /// <summary>
        /// A back-button stack of open panels, with the most recent panel at the end.
        /// </summary>
        List<GameObject> objectsToClose = new List<GameObject>();
        /// <summary>
        /// Runs parallel to objectsToClose: entry i is the close action for panel i. It holds a
        /// bool (true destroys the panel, false deactivates it), a UnityEvent or an Action. Both
        /// lists must always change together, or the actions drift onto the wrong panels.
        /// </summary>
        List<object> objectsDestructive = new List<object>();

        UdHudTutorialBase _hudTutorial = null;

        /// <summary>
        /// Pushes a panel, or moves it to the top if it is already registered. Its old pair is
        /// removed at the same index from both lists, and it is appended with the new action.
        /// Example: stack [A, B, C] followed by SetCloseObject(A, x) gives [B, C, A], with x as A's
        /// close action. A null panel is ignored.
        /// </summary>
        public void SetCloseObject(GameObject go, object destructive)
        {
            if (go != null)
            {
                if (objectsToClose.Contains(go))
                {
                    // The index is read before Remove, because Remove shifts later entries down
                    // and the action list must lose the matching slot.
                    int queue = objectsToClose.IndexOf(go);
                    objectsToClose.Remove(go);

                    objectsDestructive.RemoveAt(queue);
                }

                objectsToClose.Add(go);
                objectsDestructive.Add(destructive);
            }
        }

        /// <summary>
        /// Drops a panel and its action from the stack. Null and unregistered panels leave both
        /// lists untouched.
        /// </summary>
        public void UngregisterObject(GameObject go)
        {
            if(go != null)
            {
                if (objectsToClose.Contains(go))
                {
                    int queue = objectsToClose.IndexOf(go);
                    objectsToClose.Remove(go);

                    objectsDestructive.RemoveAt(queue);
                }
            }
        }

        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape) && !this.backButtonLock.IsLocked)
            {
                // In any state other than Run, MurderVan or Paused, the back button closes
                // the top panel instead of pausing.
                if (UdGameManager.Instance.currentGameState != E_GameState.Run && UdGameManager.Instance.currentGameState != E_GameState.MurderVan && UdGameManager.Instance.currentGameState != E_GameState.Paused)
                {
                    CloseQueue();
                }
                else if (UdGameManager.Instance.currentGameState == E_GameState.Run || UdGameManager.Instance.currentGameState == E_GameState.MurderVan)
                {
                    DoPause();
                }
                else if (UdGameManager.Instance.currentGameState == E_GameState.Paused)
                {
                    DoUnPause();
                }
            }
        }

        /// <summary>
        /// Called by Update for Escape outside play. It closes only the top panel, using that
        /// panel's paired action. An empty stack, or a top panel whose name contains "landing" in
        /// any letter case, does not close anything. Instead it opens the main menu's close-game
        /// panel and pushes it with a false action, so the next back press just hides it again.
        /// </summary>
        public void CloseQueue()
        {
            // A panel the game destroyed itself (the rate popup's review, a coin pack bought) leaves the stack first.
            for (int i = objectsToClose.Count - 1; i >= 0; i--)
            {
                if (objectsToClose[i] == null)
                {
                    objectsToClose.RemoveAt(i);
                    objectsDestructive.RemoveAt(i);
                }
            }

            if (objectsToClose.Count > 0)
            {
                GameObject obj = objectsToClose[objectsToClose.Count - 1];

                if (obj != null)
                {
                    // The landing screen is the bottom of the menu flow, so backing out of it asks
                    // about quitting instead of hiding it.
                    if(obj.name.ToLower().Contains("landing"))
                    {
                        if (KoSingletonComponent<UdMainMenu>.Instance != null && KoSingletonComponent<UdMainMenu>.Instance.closeGame != null)
                        {
                            this.SetCloseObject(KoSingletonComponent<UdMainMenu>.Instance.closeGame, false);
                            KoSingletonComponent<UdMainMenu>.Instance.closeGame.SetActive(true);
                        }
                        
                        return;
                    }

                    // The stored type picks the close behaviour. Any value that is neither a bool
                    // nor a UnityEvent is cast to Action, and a value of another type fails that
                    // cast. A null action makes GetType throw.
                    if (objectsDestructive[objectsDestructive.Count - 1].GetType() == typeof(bool))
					{
                        if ((bool)objectsDestructive[objectsDestructive.Count - 1])
                        {
                            GameObject.Destroy(obj);
                        }
                        else
                        {
                            obj.SetActive(false);
                        }
					}
                    else if(objectsDestructive[objectsDestructive.Count - 1].GetType() == typeof(UnityEngine.Events.UnityEvent))
					{
                        UnityEngine.Events.UnityEvent someDelayedAction = ((UnityEngine.Events.UnityEvent)objectsDestructive[objectsDestructive.Count - 1]);
                        someDelayedAction.Invoke();
					}
					else
					{
                        Action someDelayedAction = ((Action)objectsDestructive[objectsDestructive.Count - 1]);
                        someDelayedAction.Invoke();
					}

                    // Unregistered only after the close action has run; an action that unregisters the
                    // panel itself (UseLocalSave) leaves nothing more to remove.
                    UngregisterObject(obj);
                }
            }
            else
            {
                // With nothing left to close, the back button offers the quit panel, as on the
                // landing screen.
                if (KoSingletonComponent<UdMainMenu>.Instance != null && KoSingletonComponent<UdMainMenu>.Instance.closeGame != null)
                {
                    this.SetCloseObject(KoSingletonComponent<UdMainMenu>.Instance.closeGame, false);
                    KoSingletonComponent<UdMainMenu>.Instance.closeGame.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Puts every panel into its hidden starting state. backButtonLock is created here, so
        /// Update relies on Start having run. Turning off navigation events stops arrow keys and
        /// gamepads from moving the UI selection; EventSystem.current must exist by now.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            backButtonLock = new Quavarel.MultiLock();
            _rootTransform = GetComponent<RectTransform>();
            HideAllPowerUps();
            ShowPauseMenu(false);
            _endRunPanel.gameObject.SetActive(false);
            _zombieEndRunPanel.gameObject.SetActive(false);
            _flash.gameObject.SetActive(false);
            ShowSaveMePanel(false, false);
            ShowCheckpointPanel(false);
            ShowHud(false);
            _tips.gameObject.SetActive(false);
            _cash.gameObject.SetActive(false);
            _firstAidKit.gameObject.SetActive(false);
            ShowHudInGame(false, false, false);

            // Init hides cash and the first-aid kit again once player data has finished loading.
            StartCoroutine(Init());

            _pauseButtonGO.SetActive(false);
            EventSystem.current.sendNavigationEvents = false;
        }

        /// <summary>
        /// Polls once per frame until UdPlayerData reports Initialized, then hides the two
        /// readouts.
        /// </summary>
        IEnumerator Init()
        {
            UdPlayerData playerData = UdPlayerData.Instance;
            while (!playerData.Initialized)
                yield return null;

            _cash.gameObject.SetActive(false);
            _firstAidKit.gameObject.SetActive(false);
        }

        /// <summary>
        /// Human mode gets the human tutorial prefab, and every other mode gets the zombie one. The
        /// prefab must carry a UdHudTutorialBase. The tutorial receives the pause button's
        /// CanvasGroup.
        /// </summary>
        private void InstantiateTutorial()
        {
            GameObject tutorialPrefab = UdGameManager.Instance.GameMode == E_GameMode.Human ? _humanHudTutorialPrefab : _zombieHudTutorialPrefab;
            _hudTutorial = Instantiate(tutorialPrefab).GetComponent<UdHudTutorialBase>();

            _hudTutorial.StartTutorial(_pauseButton);
        }

        /// <summary>
        /// Zombie mode passes both multipliers and the animate flag to the score widget. Every
        /// other mode passes only pValue, so secondValue and animate have no effect there.
        /// </summary>
        public void UpdateScoreMultiplier(int pValue, int secondValue = 0, bool animate = false)
        {
            if (UdGameManager.Instance.GameMode == E_GameMode.Zombie)
            {
                _score.UpdateZombieScoreMultiplier(pValue, secondValue, animate);
            }

            else
            {
                _score.UpdateScoreMultiplier(pValue);
            }
        }

        /// <summary>
        /// Switches the main in-game HUD and the special in-game HUD on or off.
        /// </summary>
        public void ShowHudInGame(bool pShowHud, bool pShowSpecialHud, bool pShowGun)
        {
            _hudInGame.SetActive(pShowHud);
            _specialHudInGame.SetActive(pShowSpecialHud);
        }

        public void ShowTips()
        {
        }

        /// <summary>
        /// time counts down from _tipsDuration, so time/_tipsDuration goes from 1 to 0. In the
        /// first loop Lerp(1, 0, ratio) therefore raises alpha from 0 to 1; for example, with a
        /// duration of 1 and time at 0.25, alpha is 0.75. The second loop swaps the ends and fades
        /// the tips back out. Both loops use scaled time.
        /// </summary>
        IEnumerator ShowTipsCoroutine()
        {
            _tips.gameObject.SetActive(true);
            _tips.alpha = 0f;

            float time = _tipsDuration;
            while (time > 0f)
            {
                _tips.alpha = Mathf.Lerp(1f, 0f, time / _tipsDuration);
                time -= Time.deltaTime;

                yield return null;
            }

            yield return new WaitForSeconds(_tipsDelay);

            time = _tipsDuration;
            while (time > 0f)
            {
                _tips.alpha = Mathf.Lerp(0f, 1f, time / _tipsDuration);
                time -= Time.deltaTime;

                yield return null;
            }

            _tips.alpha = 0f;
            _tips.gameObject.SetActive(false);
        }

        public void UpdateRunCash(int pAmount)
        {
            _cashRunReadout.UdpateCash(pAmount);
        }

        /// <summary>
        /// Sets up the HUD for a new run in the current game mode. It removes the MainMenu object
        /// given to this HUD, turns on the parents and in-game HUD, and resets score, flash and
        /// readouts. It then either starts the regular run or starts the tutorial.
        /// </summary>
        public void StartRun()
        {
            KoEvents.DispatchEvent("StartRun");

            bool isZombie = UdGameManager.Instance.GameMode == E_GameMode.Zombie;
            _difficultyUpPanel.alpha = 0f;
            Destroy(MainMenu);
            Activate(true);
            _previousInputState = true;

            _cash.gameObject.SetActive(false);
            _firstAidKit.gameObject.SetActive(false);

            UdPlayerData playerData = UdPlayerData.Instance;

            ShowHudInGame(true, true, true);

            _score.StartRun();

            _cashRunReadout.gameObject.SetActive(!isZombie);

            _flash.alpha = 0f;
            _flash.gameObject.SetActive(false);
            UdScoreManager.Instance.StartRun();

            // A value of 1 means the mode tutorial is done. Human runs then get the checkpoint bar
            // and the mission start; zombie runs get scoring enabled straight away.
            if (playerData.HasDoneGameModeTutorial == 1)
            {
				_pauseButtonGO.SetActive(true);
				_checkpointProgression.gameObject.SetActive(!isZombie);
                if (!isZombie)
                {
                    _checkpointProgression.StartRun();
                    // ShowMissions hides the in-game HUD that was shown a few lines above, while
                    // the pause panel shows the run's missions.
                    ShowMissions(false);
                }
                else
                {
                    UdScoreManager.Instance.Enabled = true;
                }
            }
            else
            {
                // Tutorial runs hide the checkpoint bar, the special HUD, the pause button and the
                // gun panel, leaving the tutorial overlay to guide the player.
                InstantiateTutorial();
                _checkpointProgression.gameObject.SetActive(false);
                _specialHudInGame.SetActive(false);
				_pauseButtonGO.SetActive(false);
				_gunPanel.SetActive(false);
            }

            _score.ShowMultiplier(!isZombie);
            
            if(_pauseMissionPanel != null)
                _pauseMissionPanel.SetActive(!isZombie);

            _hudPlayer.gameObject.SetActive(!isZombie);
            _hudZombie.gameObject.SetActive(isZombie);
            _hudPlayer.UpdateDurability(0, false);
            _endRunPanel.gameObject.SetActive(false);
            _zombieEndRunPanel.gameObject.SetActive(false);

            // Human mode rounds the total multiplier to an int for display; for example, 1.6 shows
            // as 2. Zombie mode shows the player's multiplier together with the score manager's
            // zombie multiplier.
            if (isZombie)
            {
                UpdateScoreMultiplier(UdPlayerData.Instance.ScoreMultiplier, UdScoreManager.Instance.ZombieScoreMultiplier, false);
            }
            else
            {
                UpdateScore(0, false);
                UpdateScoreMultiplier(Mathf.RoundToInt(UdScoreManager.Instance.CreateTotalScoreMultiplier()));
            }

            // Starts the popup coroutine only once and only when a prefab is assigned.
            // usingHudPopup stays true until ReturnToMainMenu.
            if (!this.usingHudPopup && this._popupManagerPrefab)
            {
                usingHudPopup = true;
                this.StartCoroutine(StartHudPopManager());
            }
        }

        /// <summary>
        /// Waits at the end of each frame while another UdPopupManager exists, and gives up if
        /// usingHudPopup is cleared in the meantime. It then creates the HUD's own popup manager as
        /// a child of this HUD. Anchors from 0 to 1 with zero size delta and position make it
        /// stretch to fill the HUD exactly.
        /// </summary>
        IEnumerator StartHudPopManager()
        {
            while ( UdPopupManager.Exists)
            {
                if (!this.usingHudPopup)
                {
                    yield break;
                }
                yield return new WaitForEndOfFrame();
            }

            _popupManagerInstance = GameObject.Instantiate(_popupManagerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            _popupManagerInstance.transform.SetParent(this.transform,false);
            RectTransform rect = _popupManagerInstance.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.localScale = Vector3.one;
            rect.localPosition = Vector3.zero;
            rect.sizeDelta = Vector2.zero;
            rect.anchoredPosition = Vector2.zero;

        }

        public void ShowReadouts(bool pShow)
        {
            _cash.gameObject.SetActive(pShow);
            _firstAidKit.gameObject.SetActive(pShow);
        }

        /// <summary>
        /// Hands the start of the run to the pause panel and hides the in-game HUD. StartRun passes
        /// false here for human runs after the tutorial.
        /// </summary>
        public void ShowMissions(bool pIsTutorial)
        {
            _pausePanel.StartRun(pIsTutorial);

            ShowHudInGame(false, false, false);
        }

        /// <summary>
        /// Shows the checkpoint bar again only in Human mode, and only then tells it that the
        /// tutorial ended.
        /// </summary>
        public void EndTutorial()
        {
            bool isHuman = UdGameManager.Instance.GameMode == E_GameMode.Human;
            _checkpointProgression.gameObject.SetActive(isHuman);
            if (isHuman)
                _checkpointProgression.EndTutorial();
        }

        /// <summary>
        /// The banner plays only when the gameplay settings ask for it.
        /// </summary>
        public void ShowDifficultyUp()
        {
            if (UdGameManager.Instance.Settings.GameplaySettings.shouldShowDifficultyUpBanner == true)
            {
                StartCoroutine(FadePanel(_difficultyUpPanel));
            }
        } 

        /// <summary>
        /// Shows the panel at full alpha, holds it for _fadeDelay, then fades it out. Because
        /// time/_fadeDuration falls from 1 to 0, Lerp(0, 1, ratio) lowers alpha. The final
        /// assignment sets exactly 0, because the loop can stop a little above it.
        /// </summary>
        IEnumerator FadePanel(CanvasGroup pCanvas)
        {
            pCanvas.alpha = 1f;
            yield return new WaitForSeconds(_fadeDelay);

            float time = _fadeDuration;
            while (time > 0f)
            {
                pCanvas.alpha = Mathf.Lerp(0f, 1f, time / _fadeDuration);
                time -= Time.deltaTime;

                yield return null;
            }

            pCanvas.alpha = 0f;
        }

        void HideAllPowerUps()
        {
            _powerUpBoombox.gameObject.SetActive(false);
            _powerUpDoubleKill.gameObject.SetActive(false);
            _powerUpShield.gameObject.SetActive(false);
            _powerUpTitanium.gameObject.SetActive(false);
            _powerUpPusher.gameObject.SetActive(false);
            _powerUpRollerBlades.gameObject.SetActive(false);
            _powerUpMurderVan.gameObject.SetActive(false);
        }

        public void ShowHud(bool pShow)
        {
            foreach (GameObject lObject in _parents)
                lObject.SetActive(pShow);
        }

        /// <summary>
        /// Paused goes to the countdown unpause. Every other state goes through DoPause, which
        /// itself refuses while the player is Dead.
        /// </summary>
        public void TogglePause()
        {
            bool isPaused = UdGameManager.Instance.currentGameState == E_GameState.Paused;
            if (isPaused)
                DoUnPause();
            else
                DoPause();
        }

        /// <summary>
        /// Dead runs cannot be paused. Otherwise the current state (Run or MurderVan when it comes
        /// from Update) is kept so that UnPauseCoroutine can return to it.
        /// </summary>
        public void DoPause()
        {
            if (UdGameManager.Instance.currentGameState == E_GameState.Dead)
                return;

            _previousGameState = UdGameManager.Instance.currentGameState;

            UdGameManager.Instance.ChangeGameState( E_GameState.Paused);
        }

        /// <summary>
        /// Resuming is delayed by the three-second countdown; the game state changes only at its
        /// end.
        /// </summary>
        public void DoUnPause()
        {
            StartCoroutine(UnPauseCoroutine());
        }

        /// <summary>
        /// Counts real time with unscaledDeltaTime, so it runs whatever Time.timeScale is. The
        /// shown digit is floor(t + 1): t = 2.4 shows 3, t = 1.9 shows 2, and t = 0.3 shows 1. The
        /// sound event fires with 3 at the start, again on each change of digit, and with 0 at the
        /// end.
        /// </summary>
        IEnumerator UnPauseCoroutine()
        {
            ShowPauseMenu(false);

            _pauseCountdown.SetCountdownText("3");
            _pauseCountdown.gameObject.SetActive(true);

            float t = 3f;
            int lastTime = 3;

            KoEvents.DispatchEvent("COUNT_DOWN_SOUND", lastTime);

            do
            {
                t -= Time.unscaledDeltaTime;
                int time = Mathf.FloorToInt(t + 1);
                _pauseCountdown.SetCountdownText(time.ToString());

                if (time != lastTime)
                {
                    KoEvents.DispatchEvent("COUNT_DOWN_SOUND", time);
                    lastTime = time;
                }

                yield return new WaitForEndOfFrame();
            }
            while (t - Time.deltaTime > 0);

            KoEvents.DispatchEvent("COUNT_DOWN_SOUND", 0);

            _pauseCountdown.gameObject.SetActive(false);
            UdGameManager.Instance.ChangeGameState(_previousGameState);
        }

        /// <summary>
        /// The same three-second countdown as UnPauseCoroutine, but it does not hide the pause menu
        /// or change the game state. It runs the optional callback once the countdown panel has
        /// closed. Callers must start it as a coroutine.
        /// </summary>
        public IEnumerator ShowCountdown(System.Action callback = null)
        {
            _pauseCountdown.gameObject.SetActive(true);

            float t = 3f;
            int lastTime = 3;

            KoEvents.DispatchEvent("COUNT_DOWN_SOUND", lastTime);

            do
            {
                t -= Time.unscaledDeltaTime;
                int time = Mathf.FloorToInt(t + 1);
                _pauseCountdown.SetCountdownText(time.ToString());

                if (time != lastTime)
                {
                    KoEvents.DispatchEvent("COUNT_DOWN_SOUND", time);
                    lastTime = time;
                }

                yield return new WaitForEndOfFrame();
            }
            while (t - Time.deltaTime > 0);

            KoEvents.DispatchEvent("COUNT_DOWN_SOUND", 0);

            _pauseCountdown.gameObject.SetActive(false);

            if (callback != null)
                callback();
        }

        /// <summary>
        /// The pause menu and the in-game HUD are shown alternately. Any tutorial overlay is
        /// destroyed whether the menu opens or closes. Zombie mode returns before the cash and kit
        /// readouts and the missions panel, so those follow the pause menu only in other modes.
        /// </summary>
        public void ShowPauseMenu(bool pShow)
        {
            _pauseMenu.SetActive(pShow);

            ShowHudInGame(!pShow, !pShow, !pShow);

            if (_hudTutorial != null)
                Destroy( _hudTutorial.gameObject);

            if (UdGameManager.Instance.GameMode == E_GameMode.Zombie)
                return;

            ShowReadouts(pShow);

            if (pShow)
            {
                if (_pauseMissionsPanel != null)
                    _pauseMissionsPanel.Show();
            }
            else
            {
                if(_pauseMissionsPanel != null)
                    _pauseMissionsPanel.Hide();
            }
        }

        /// <summary>
        /// Maps Boombox, DoubleKill, Shield and MurderVan to their widgets. Any other type returns
        /// null, so callers must check the result.
        /// </summary>
        public UdHudPowerUp PickPowerUp(E_PowerUpType pPowerUpType)
        {
            switch (pPowerUpType)
            {
                case E_PowerUpType.Boombox:
                    return _powerUpBoombox;

                case E_PowerUpType.DoubleKill:
                    return _powerUpDoubleKill;

                case E_PowerUpType.Shield:
                    return _powerUpShield;

                case E_PowerUpType.MurderVan:
                    return _powerUpMurderVan;
            }

            return null;
        }

        public UdHudPowerUp GetHudPowerUpMurderVan()
        {
            return _powerUpMurderVan;
        }

        /// <summary>
        /// Only RollerBlades has a widget here; every other special weapon returns null.
        /// </summary>
        public UdHudPowerUp PickPowerUp(E_SpecialWeaponType pPowerUpType)
        {
            switch (pPowerUpType)
            {
                case E_SpecialWeaponType.RollerBlades:
                    return _powerUpRollerBlades;
            }

            return null;
        }

        /// <summary>
        /// ShakeCamera must be assigned before this is called. Fade runs with pPlayFadeOut set, so
        /// when the flash reaches full white it calls FadeOut, which fades back over
        /// _fadeOutDuration and deactivates the flash.
        /// </summary>
        public void FadeIn()
        {
            ShakeCamera.BeginShake(_shakeDuration, _shakeFrequency, _shakeRadius);

            _flash.gameObject.SetActive(true);
            _flash.alpha = 0f;

            StartCoroutine(Fade(_fadeInDuration, 0f, 1f, false, true));
        }

        public void FadeOut()
        {
            StartCoroutine(Fade(_fadeOutDuration, 1f, 0f, true));
        }

        public delegate void FadeAction();
        /// <summary>
        /// Splits flashDuration evenly between the two halves; for example, 1 second gives 0.5 s up
        /// and 0.5 s down. midPointAction runs at full white, for a change hidden behind it. The
        /// flash object stays active at alpha 0 afterwards.
        /// </summary>
        public void DoFlash(float flashDuration, FadeAction midPointAction = null, FadeAction finishedAction = null)
        {
            StartCoroutine(DoFlashCoroutine(flashDuration, midPointAction, finishedAction));
        }

        /// <summary>
        /// Each frame moves alpha a fraction deltaTime × speed of the remaining distance, so it
        /// eases in and stops above 0.99. When that fraction reaches 1, Lerp clamps and alpha jumps
        /// straight to 1. With speed 0 alpha stays at 0 and the first loop does not finish. The
        /// fade-out works the same way with fadeOutSpeed, down to below 0.01.
        /// </summary>
        public IEnumerator DoFastFlash(float speed, float waitUntilFadeOut = 0.4f, float fadeOutSpeed = 5f)
        {
            _flash.gameObject.SetActive(true);
            _flash.alpha = 0f;

            while (_flash.alpha <= 0.99f)
            {
                _flash.alpha = Mathf.Lerp(_flash.alpha, 1f, Time.deltaTime * speed);
                yield return null;
            }

            yield return new WaitForSeconds(waitUntilFadeOut);

            while (_flash.alpha >= 0.01f)
            {
                _flash.alpha = Mathf.Lerp(_flash.alpha, 0f, Time.deltaTime * fadeOutSpeed);
                yield return null;
            }

            _flash.gameObject.SetActive(false);

            yield return null;
        }

        /// <summary>
        /// Tints the flash Image with fadeColor for this flash, then puts it back to white at the
        /// end for the other flash methods.
        /// </summary>
        public IEnumerator DoFastFlashWithColorChange(float speed, Color fadeColor, float waitUntilFadeOut = 0.4f, float fadeOutSpeed = 5f)
        {
            _flash.gameObject.GetComponent<UnityEngine.UI.Image>().color = fadeColor;
            _flash.gameObject.SetActive(true);
            _flash.alpha = 0f;

            while (_flash.alpha <= 0.99f)
            {
                _flash.alpha = Mathf.Lerp(_flash.alpha, 1f, Time.deltaTime * speed);
                yield return null;
            }

            yield return new WaitForSeconds(waitUntilFadeOut);

            while (_flash.alpha >= 0.01f)
            {
                _flash.alpha = Mathf.Lerp(_flash.alpha, 0f, Time.deltaTime * fadeOutSpeed);
                yield return null;
            }

            _flash.gameObject.SetActive(false);
            _flash.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            yield return null;
        }

        public delegate bool WaitUntilFadeoutCheckDelegate();
        /// <summary>
        /// After the hold, it also waits until UdGameManager reports the player loaded before
        /// fading out, so the flash covers the loading.
        /// </summary>
        public IEnumerator DoFastFlashWithColorChange(float speed, Color fadeColor, WaitUntilFadeoutCheckDelegate waitUntilFadeoutCheck, float waitUntilFadeOutTime = 0.4f, float fadeOutSpeed = 5f )
        {
            _flash.gameObject.GetComponent<UnityEngine.UI.Image>().color = fadeColor;
            _flash.gameObject.SetActive(true);
            _flash.alpha = 0f;

            while (_flash.alpha <= 0.99f)
            {
                _flash.alpha = Mathf.Lerp(_flash.alpha, 1f, Time.deltaTime * speed);
                yield return null;
            }

            yield return new WaitForSeconds(waitUntilFadeOutTime);

            while (!UdGameManager.Instance.PlayerIsLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            while (_flash.alpha >= 0.01f)
            {
                _flash.alpha = Mathf.Lerp(_flash.alpha, 0f, Time.deltaTime * fadeOutSpeed);
                yield return null;
            }

            _flash.gameObject.SetActive(false);
            _flash.gameObject.GetComponent<UnityEngine.UI.Image>().color = Color.white;

            yield return null;
        }

        /// <summary>
        /// Forces the zombie-mode text and its outline to full opacity, then shows the head flash
        /// for 3 scaled seconds.
        /// </summary>
        public IEnumerator ShowZombieHead()
        {
            Color color = zombieModeText.color;
            color.a = 1f;
            zombieModeText.color = color;

            color = zombieModeCircleOutline.effectColor;
            color.a = 1f;
            zombieModeCircleOutline.effectColor = color;

            _zombieModeHeadFlash.SetActive(true);

            yield return new WaitForSeconds(3);
            _zombieModeHeadFlash.SetActive(false);

            yield break;
        }

        /// <summary>
        /// The two halves run in sequence because each Fade is yielded before the next step.
        /// </summary>
        IEnumerator DoFlashCoroutine(float flashDuration, FadeAction midPointAction, FadeAction finishedAction)
        {
            _flash.gameObject.SetActive(true);
            _flash.alpha = 0f;

            yield return StartCoroutine(Fade(flashDuration / 2, 0f, 1f, false));

            if (midPointAction != null)
                midPointAction();

            yield return StartCoroutine(Fade(flashDuration / 2, 1f, 0f, false));

            if (finishedAction != null)
                finishedAction();
        }

        /// <summary>
        /// time counts down, so 1 − time/pDuration rises from 0 to 1. For example, with pDuration
        /// 0.5 and 0.2 s gone, time is 0.3, the ratio is 0.4 and a 0-to-1 fade shows 0.4. The final
        /// assignment lands exactly on pTo; a duration of 0 or less skips the loop and jumps
        /// straight there.
        /// </summary>
        IEnumerator Fade(float pDuration, float pFrom, float pTo, bool pDeactivate, bool pPlayFadeOut = false)
        {
            float time = pDuration;
            while (time > 0f)
            {
                _flash.alpha = Mathf.Lerp(pFrom, pTo, 1f - time / pDuration);
                time -= Time.deltaTime;

                yield return null;
            }

            _flash.alpha = pTo;

            if (pDeactivate == true)
                _flash.gameObject.SetActive(false);

            if (pPlayFadeOut == true)
                FadeOut();
        }

        public void UpdateScore(int pScore, bool pAnimate)
        {
            _score.UpdateScore(pScore, pAnimate);
        }

        /// <summary>
        /// Tells the progression bar whether the player is at a checkpoint. While the panel is
        /// open, cash and the first-aid kit are shown and both in-game HUDs are hidden; the third
        /// argument is always true.
        /// </summary>
        public void ShowCheckpointPanel(bool pShow)
        {
            _checkpointProgression.IsOnCheckpoint = pShow;

            if (pShow)
            {
                _checkpointPanel.Show();
            }
            else
            {
                _checkpointPanel.Hide();
            }

            _cash.gameObject.SetActive(pShow);
            _firstAidKit.gameObject.SetActive(pShow);

            ShowHudInGame(!pShow, !pShow, true);
        }

        /// <summary>
        /// Only zombie mode switches _endRunPanel and the readouts here. In every mode the in-game
        /// HUDs are hidden, even when pShow is false.
        /// </summary>
        public void ShowEndRunMenu(bool pShow)
        {
            if (UdGameManager.Instance.GameMode == E_GameMode.Zombie)
            {
                _endRunPanel.Show(pShow);

                ShowReadouts(pShow);
            }
			ShowHudInGame(false, false, false);
		}

        /// <summary>
        /// After ShowReadouts, cash and the kit are set again to match pShow, so they are visible
        /// only while the save-me panel is up. The special HUD stays on in both cases, and the main
        /// HUD is shown only when the panel closes.
        /// </summary>
        public void ShowSaveMePanel(bool pShow, bool pHasWatchedReviveVideo)
        {
            if (pShow)
            {
                ShowReadouts(false);
                _cash.gameObject.SetActive(pShow);
                _firstAidKit.gameObject.SetActive(pShow);
                _saveMePanel.ShowSaveMe(_saveMeCountdown, pHasWatchedReviveVideo);
            }
            else
            {
                ShowReadouts(true);
                _cash.gameObject.SetActive(pShow);
                _firstAidKit.gameObject.SetActive(pShow);
                _saveMePanel.HideSaveMe();
            }

            ShowHudInGame(!pShow, true, !pShow);
        }

        public void UpdateHasTitanium(bool pHasTitanium)
        {
            _hudPlayer.UpdateHasTitanium(pHasTitanium);
        }

        /// <summary>
        /// Weapon updates go to the player HUD's durability display.
        /// </summary>
        public void UpdateWeapon(int pAmount, bool pAnimate)
        {
            _hudPlayer.UpdateDurability(pAmount, pAnimate);
        }

        public void UpdateAmmo(int pAmount, bool pAnimate = false, bool pWarn = false)
        {
            _hudPlayer.UpdateAmmo(pAmount, pAnimate, pWarn);
        }

        public void PickWeapon(UdWeapon pWeapon)
        {
            _hudPlayer.PickWeapon(pWeapon);
        }

        public void UpdateHealth(int pAmount)
        {
            _hudPlayer.UpdateHealth(pAmount);
        }

        public void UpdateBrainometer(float pAmount)
        {
            _hudZombie.UpdateBrainometer(pAmount);
        }

        public void ZombieBrainPulseAnimation()
        {
            _hudZombie.BrainPulse();
        }

        public void GoShopping()
        {
            _checkpointPanel.ShowShop();
        }

        /// <summary>
        /// Sets the store as the next menu screen before the normal return.
        /// </summary>
        public void ReturnToStore()
        {
            UdGameManager.Instance.NextMainMenu = E_MainMenuScreen.Store;
            ReturnToMainMenu();
        }

        /// <summary>
        /// Removes the HUD popup manager immediately and clears its flag, clears the run bonus
        /// power-up, and hands control to UdGameManager. Players past the tutorial get a start
        /// level index of 2. Player input is then turned off, and the splash coroutine loads the
        /// menu scene.
        /// </summary>
        public void ReturnToMainMenu(bool autoStartRun = false)
        {
            if (_popupManagerInstance != null)
            {
                usingHudPopup = false;
                DestroyImmediate(_popupManagerInstance);
            }

            KoSingletonComponent<UdRunBonusManager>.Instance.RunBonusPowerup = string.Empty;

            ShowReadouts(false);
            
            Debug.Log("RETURN TO MAIN MENU");
            UdGameManager.Instance.ReturnToMainMenu(autoStartRun);

            Debug.Log("SETTING PLAYER HAS DONE TUTORIAL");
            // User has played beyond tutorial, start at level index 2
            
            if (UdPlayerData.Instance.HasDoneTutorial == 1)
            {
                EsLevelManager.Instance.StartIndexOverride = 2;
            }

			Debug.Log("GETTING INPUTMANAGER");
			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;

			Debug.Log("SETTING INPUTMANAGER.ENABLED TO false");
			inputManager.Enabled = false;

			Debug.Log("SHOWING SPLASH SCREEN COROUTINE");
			StartCoroutine(SplashScreenThenReturnToMain());
        }

		/// <summary>
		/// Asks for the splash image, waits a quarter second, then polls each frame until the
		/// splash is neither fading nor loading. The time scale is set back to 1 before the scene
		/// loads, so the menu does not start frozen after a pause.
		/// </summary>
		IEnumerator SplashScreenThenReturnToMain()
		{
			KoEvents.DispatchEvent("showSplashImage", true);
			yield return new WaitForSeconds(0.25f);
			while (KoSingletonComponent<UdSplashImage>.Instance.SplashFading || KoSingletonComponent<UdSplashImage>.Instance.SplashLoading)
			{
				yield return new WaitForEndOfFrame();
			}

			yield return new WaitForEndOfFrame();

			Time.timeScale = 1f;
			ShowEndRunMenu(false);
			_cash.SetActive(false);
			_firstAidKit.gameObject.SetActive(false);
			Application.LoadLevel("Main Menu");
		}

        /// <summary>
        /// Needs a tutorial created by InstantiateTutorial and not yet destroyed by ShowPauseMenu;
        /// returns it so the caller can keep driving it.
        /// </summary>
        public UdHudTutorialBase ShowTutorial(bool pShow)
        {
            _hudTutorial.gameObject.SetActive(pShow);
            return _hudTutorial;
        }

        public void SetGunIcon(Sprite pIcon)
        {
            _hudPlayer.GunIcon = pIcon;
        }

        public void ShowFloatingText(string pValue, Vector3 pFrom, Vector3 pTo)
        {
            ShowFloatingText(pValue, _floatingTextPool, pFrom, pTo);
        }

        /// <summary>
        /// The vest pool always shows the text "-1".
        /// </summary>
        public void ShowFloatVest(Vector3 pFrom, Vector3 pTo)
        {
            ShowFloatingText("-1", _floatingVest, pFrom, pTo);
        }

        /// <summary>
        /// Both world points are converted into canvas space of this HUD's root, and then a pooled
        /// KoFloatingText moves from one to the other showing pValue.
        /// </summary>
        private void ShowFloatingText( string pValue, KoPool pPool, Vector3 pFrom, Vector3 pTo)
        {
            Vector2 from = KoScreen.WorldSpaceToCanvasSpace(pFrom, _rootTransform);
            Vector2 to = KoScreen.WorldSpaceToCanvasSpace(pTo, _rootTransform);

            KoFloatingText lFloatingText = pPool.Spawn<KoFloatingText>();
            lFloatingText.Show(from, to, pValue);
        }

        public void ShowMurderVanTiltIcon(bool show)
        {
            Debug.LogError("SHOW MURDER VAN TILT ICON: " + show);
            _murderVanTiltIcon.SetActive(show);
        }

        public void AnimateMurderVanTiltIcon(bool show)
        {
            // Turning the Animator on or off starts or freezes the icon's animation without hiding
            // it.
            _murderVanTiltIconAnimator.enabled = show;
        }

        /// <summary>
        /// Toggles the object of the _pauseButton CanvasGroup, which is a separate field from
        /// _pauseButtonGO that StartRun and Start switch.
        /// </summary>
        public void ShowPauseButton(bool show)
        {
            _pauseButton.gameObject.SetActive(show);
        }
    }
}
