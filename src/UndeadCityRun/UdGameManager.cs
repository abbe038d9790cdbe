/*
 * Runs the game loop of an endless runner in human and zombie modes: it loads the settings asset,
 * builds the level through the level manager, switches between menu, run, checkpoint, dead,
 * murder-van and paused state objects, and settles every player–zombie collision. Start hooks the
 * level manager's level-start and player-created callbacks and the start-state-exit and
 * player-art-loaded events. OnLevelStart then resets per-level state and, in zombie mode, starts a
 * run by itself. StartRun does nothing until the player art is loaded and its animator is in a
 * menu pose. KillPlayer, Revive, the checkpoint and shopping methods and ReturnToMainMenu drive
 * the rest through shared fields such as the tiers, the killer references and the speed increaser.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using PrideLin;
using Quavarel.Managers;

using EndlessEngine;
using VacuumShaders.CurvedWorld;

namespace UndeadCityRun
{
	/// <summary>
	/// Singleton prefab that also listens for KoEvents; its event registrations are made in Start
	/// and removed in OnDestroy.
	/// </summary>
	public class UdGameManager : KoSingletonPrefab<UdGameManager>, KoEventListener
	{
		/// <summary>
		/// Exposed only through the read-only ZombieSmash getters below; this class does not read
		/// the three smash values itself.
		/// </summary>
		[SerializeField] private float _zombieSmashSpeed = 40;
		[SerializeField] private float _zombieSmashJumpForce = 10;
		[SerializeField] private float _zombieSmashGravityForce = 10;

		/// <summary>
		/// Passed to EsLevelManager.InitLevel as the starting difficulty each time CreateLevel
		/// builds a level.
		/// </summary>
		[SerializeField][Range(0, 2)] private int _startDifficulty;

		/// <summary>
		/// The inspector range starts at 1, but OnLevelStart, StartRun and Reset set this to 0, and
		/// IncrementTier caps it at UdConstants.MAX_TIER.
		/// </summary>
		[SerializeField][Range(1, 6)] private int _weaponTier = 1;
		/// <summary>
		/// Must stay at least 1, because ZombieHealthOdds indexes its array with _zombieTier - 1.
		/// Reset returns it to 1 and IncrementTier caps it at UdConstants.MAX_TIER.
		/// </summary>
		[SerializeField][Range(1, 6)] private int _zombieTier = 1;
		/// <summary>
		/// Holds 5 until the first StartRun. After that it is rolled from the settings range at the
		/// current checkpoint tier, at run start and at each checkpoint passed.
		/// </summary>
		private int _zonesBeforeMurderVan = 5;

		[SerializeField] protected GameObject _playerPrefab;

		[SerializeField] protected EsLevelData _levelData;
		[SerializeField] protected EsLevelData _zombieLevelData;
		[SerializeField] private RuntimeAnimatorController _zombieController;

		[SerializeField][KoAssetName("Assets/Prefabs/Characters/", ".prefab")] private string _characterName;
		[SerializeField] private GameObject _menuArtTile;

		[SerializeField] private EsCurveIncreaser _playerSpeedIncreaser;

		[SerializeField] private UdSettings _settings;

		[SerializeField] private Material _titaniumMaterial;
		[SerializeField] private Material _weaponMaterial;

        public bool highscore;

		private bool _autoStartRun;

		/// <summary>
		/// Supplies the player death animation through GetDeathBlend for regular, tall and armored
		/// zombies.
		/// </summary>
		private KoPlaylistedRandomNumber _randomPlayerDeath = new KoPlaylistedRandomNumber(0, 3);
		/// <summary>
		/// Supplies the player attack animation index each time AttackZombie runs with
		/// pPlayPlayerAnimation set.
		/// </summary>
		private KoPlaylistedRandomNumber _randomPlayerAttack = new KoPlaylistedRandomNumber(0, 1);
		/// <summary>
		/// Supplies the zombie death animation when AttackZombie is given -1.
		/// </summary>
		private KoPlaylistedRandomNumber _randomZombieDeath = new KoPlaylistedRandomNumber(0, 3);

		/// <summary>
		/// Index into the ZonesBeforeCheckpoint and ZonesBeforeMurderVan settings arrays. StartRun
		/// and Reset set it to 0, and OnPassCheckpoint raises it but clamps it at 5, so both arrays
		/// need at least six entries.
		/// </summary>
		private int _checkpointTier;

		/// <summary>
		/// Enum mirror of _gameState. ChangeGameState writes it only after the new state's Enter
		/// has run.
		/// </summary>
		private E_GameState _currentGameState = E_GameState.Menu;
		private UdIGameState _gameState;

		/// <summary>
		/// The five callbacks below are single delegates set through their properties, and each is
		/// null-checked before it is invoked.
		/// </summary>
		private System.Action<int> _onWeaponChanged;
		private System.Action<Material, bool> _onPickTitanium;
		private System.Action<Material, bool> _onDropTitanium;
		private System.Action _onPlayerDie;
		private System.Action _onPlayerRevive;

		/// <summary>
		/// Set true by StartRun and false by EndRun.
		/// </summary>
		private bool _inGameplay;

		/// <summary>
		/// The zombie that killed the player. While it is set, ResolveCombat deactivates every
		/// other colliding zombie without fighting. OnLevelStart clears it, and Revive returns it
		/// to its pool and clears it.
		/// </summary>
		private UdZombie _zombieKiller;
		/// <summary>
		/// Set from outside through ObstacleKiller. Revive spawns smoke at it and clears it.
		/// </summary>
		private Transform _obstacleKiller;
		private int _obstacleInvunrability;

		private EsSplineMover _splineMover;

		private Animator _playerAnimator;

		/// <summary>
		/// Step for the zombie coin value. StartRun, OnLevelStart and Reset set it to ZombieTier,
		/// and each checkpoint passed adds 1 with no upper limit.
		/// </summary>
		public int _zombieCoinsTier = 1;
		private E_DeathType _lastDeathType;

		/// <summary>
		/// Read and cleared by OnPassCheckpoint, which may draw the gun when it is set.
		/// </summary>
		public bool ShouldDrawGun = false;

		private E_MainMenuScreen _nextMainMenu;

		/// <summary>
		/// Wraps HideMenuArtTile so ReturnToMainMenu can stop a pending hide before it shows the
		/// tile again.
		/// </summary>
		private KoCoroutine _hideMenuArtCoroutine;

        public UdCharacterSettings currentCharacterSettings;

        /// <summary>
        /// True from RespawnCharacter until SetToMenu finishes or CharacterRespawned is called.
        /// While it is true, PlayerIsLoaded and PlayerArtIsLoaded both report false.
        /// </summary>
        private bool _doingCharacterRespawn = false;

		/// <summary>
		/// Stops ResetFromMurdervan from overlapping itself across its yields. StartRun and
		/// ReturnToMainMenu also clear it.
		/// </summary>
		private bool resettingFromMurderVan = false;

        public GameObject getPlayerPrefab()
        {
            return _playerPrefab;
        }

		public RuntimeAnimatorController ZombieController
		{
			get { return _zombieController; }
		}
		public string CharacterName
		{
			get{ return _characterName; }
			set{ _characterName = value; }
		}

		public EsCurveIncreaser PlayerSpeedIncreaser
		{
			get { return _playerSpeedIncreaser; }
		}

		public float ZombieSmashSpeed
		{
			get { return _zombieSmashSpeed; }
		}

		public float ZombieSmashJumpForce
		{
			get { return _zombieSmashJumpForce; }
		}

		public float ZombieSmashGravityForce
		{
			get { return _zombieSmashGravityForce; }
		}

		public UdSettings Settings
		{
			get { return _settings; }
		}

        [SerializeField]
        public EsCurveIncreaserSettings SpeedSettings
		{
            get
            {
                // Picks the human or zombie speed curve from GameMode. StartRun and
                // ReturnToMainMenu pass it to the speed increaser, so GameMode has to be set
                // before either runs.
                return GameMode == E_GameMode.Human ? _settings.SpeedSettings : _settings.ZombieSpeedSettings;
            }
		}

		public Material TitaniumMaterial
		{
			get{ return _titaniumMaterial; }
		}

		public Material WeaponMaterial
		{
			get{ return _weaponMaterial; }
		}

		public bool AutoStartRun
		{
			get{ return _autoStartRun; }
		}

		public bool IsDeadOnCorner{ get; set; }

		public UdTurnNode TurnNode{ get; set; }

		public int WeaponTier
		{
			get{ return _weaponTier; }
		}

		public int ZombieTier
		{
			get{ return _zombieTier; }
		}
		public int ZonesBeforeCheckpoint
		{
			// Indexed by _checkpointTier, which stays between 0 and 5.
			get{ return _settings.GameplaySettings.ZonesBeforeCheckpoint[_checkpointTier]; }
		}

		public int ZonesBeforeMurderVan
		{
			get{ return _zonesBeforeMurderVan; }
		}

		public UdZombieHealthOdds ZombieHealthOdds
		{
			// A tier of 1 reads element 0 of the odds array.
			get{ return _settings.ZombieSettings.ZombieHealthOdds[_zombieTier - 1]; }
		}

		public UdPlayerCharacter Character{ get; set; }

		public System.Action<int> OnWeaponChanged
		{
			get{ return _onWeaponChanged; }
			set{ _onWeaponChanged = value; }
		}

		public System.Action<Material, bool> OnPickTitanium
		{
			get{ return _onPickTitanium; }
			set{ _onPickTitanium = value; }
		}

		public System.Action<Material, bool> OnDropTitanium
		{
			get{ return _onDropTitanium; }
			set{ _onDropTitanium = value; }
		}

		public System.Action OnPlayerDie
		{
			get{ return _onPlayerDie; }
			set{ _onPlayerDie = value; }
		}

		public System.Action OnPlayerRevive
		{
			get{ return _onPlayerRevive; }
			set{ _onPlayerRevive = value; }
		}

		public bool HasWatchedReviveVideo{ get; set; }

		public bool InGameplay
		{
			get{ return _inGameplay; }
			set{ _inGameplay = value; }
		}

		public GameObject Sun{ get; set; }

		public bool IsShopping{ get; set; }

		public Transform ObstacleKiller
		{
			get{ return _obstacleKiller; }
			set{ _obstacleKiller = value; }
		}

		public int ObstacleInvunrability
		{
			get{ return _obstacleInvunrability; }
			set{ _obstacleInvunrability = value; }
		}

		int _ZombieCoinsValue
		{
			// Grows linearly with the coin tier. For example, a base of 10, an increase of 5 and
			// tier 3 give 10 + 5 * 2 = 20.
			get{ return _settings.ZombieSettings.CoinsValue + _settings.ZombieSettings.IncreaseCoinsValue * (_zombieCoinsTier - 1); }
		}

		public int CoinsValue
		{
			// In human mode, killing zombies pays the tiered zombie value, scaled by the
			// character's bonus when its bonus type is COINS_FROM_ZOMBIE_BONUS. For example, 20
			// with a bonus of 1.5 rounds to 30. Zombie mode pays the flat HumanCoinsValue instead,
			// and currentCharacterSettings is read only in human mode.
			get
			{
				int c = 0;
				if (GameMode == E_GameMode.Human)
				{
                    c = _ZombieCoinsValue;
                    float c_bonus = 1f;
                    if(currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.COINS_FROM_ZOMBIE_BONUS){
                        c_bonus = currentCharacterSettings.BonusAmount;
                    }

                    c = Mathf.RoundToInt(c * c_bonus);
				}
				else
				{
					c = _settings.GameplaySettings.HumanCoinsValue;
				}
				return c;
			}
		}

		public Animator PlayerAnimator
		{
			get{ return _playerAnimator; }
		}

		public E_GameState currentGameState
		{
			get{ return _currentGameState; }
		}

		public E_DeathType LastDeathType
		{
			get
			{
				return _lastDeathType;
			}
		}

		public E_MainMenuScreen NextMainMenu
		{
			get { return _nextMainMenu; }
			set { _nextMainMenu = value; }
		}

        public bool PlayerArtIsLoaded
        {
            get
            {
                // True only when no respawn is pending, the animator and gun exist, and base layer
                // 0 is in HoldGun, the character's select animation or LookAround. Because of
                // short-circuiting, Character is not touched while the animator is null.
                return !_doingCharacterRespawn && _playerAnimator != null && Character.Gun != null
                && (_playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("HoldGun") || _playerAnimator.GetCurrentAnimatorStateInfo(0).IsName(currentCharacterSettings.characterSelectAnimation) || _playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("LookAround"));
            }
        }

        public bool PlayerIsLoaded
        {
            get
            {
                // Same as PlayerArtIsLoaded but without the animator-state check.
                return !_doingCharacterRespawn && _playerAnimator != null && Character.Gun != null;
            }
        }

		public float PlayerSpeed
		{
			get{ return _playerSpeedIncreaser.CurrentValue; }
		}

        public E_GameMode GameMode { get; set; }

		/// <summary>
		/// SetCheckpointSpeed chooses between these two speeds.
		/// </summary>
		public float NormalCheckpointSpeed { get; set; }
		public float MissionCompletedCheckpointSpeed { get; set; }
		/// <summary>
		/// StartRun resets this to 1 for every run.
		/// </summary>
		public int FirstAidKitValue { get; set; }
        /// <summary>
        /// Recounted from 0 at every StartRun.
        /// </summary>
        public int NumFreeRevive { get; set; }

		protected override void OnDestroy()
		{
			// Undoes the subscriptions made in Start. The null check covers a level manager whose
			// Instance is already gone.
			base.OnDestroy();

			EsLevelManager instance = KoSingletonComponent<EsLevelManager>.Instance;
			if (instance != null)
			{
				instance.OnLevelStart -= OnLevelStart;
                instance.OnPlayerCreated -= OnPlayerCreated;
			}
			KoEvents.RemoveListener(this);
		}

		protected override void Awake()
		{
			base.Awake();
            
            // Settings arrive asynchronously. Until AsyncSettingsLoadedHandler runs, _settings
            // keeps its serialized value.
            StartCoroutine(WaitForPersistentDataLoaded());

            _hideMenuArtCoroutine = new KoCoroutine(this);

            GameMode = E_GameMode.Human;
		}

        private IEnumerator WaitForPersistentDataLoaded()
        {
            // Waits a fixed second, then checks once per frame until the static data reports
            // DataLoaded, and only then requests the settings asset.
            yield return new WaitForSeconds(1.0f);

            while(!KoSingletonManager<EsStaticData>.Instance.DataLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            // Loads the settings from the "data" bundle. The loader delivers the result to
            // AsyncSettingsLoadedHandler.
            KoSingletonPrefab<KoAssetLoader>.Instance.LoadPersistentAsset<UdSettings>("data", "Assets/Data/Settings.asset", AsyncSettingsLoadedHandler);
        }

		public void AsyncSettingsLoadedHandler(UdSettings pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle)
		{
			_settings = pAsset;
			// A failed load leaves _settings null after logging, and Load is called only on an
			// asset that did arrive.
			if (_settings == null)
			{
				Debug.LogError("[StaticData] Failed to load Game Settings");
				return;
			}

			_settings.Load();
		}

		public void CreateLevel()
		{
			bool isZombieMode = GameMode == E_GameMode.Zombie;
			// GameMode decides which level data is built, so callers must set it before calling.
			EsLevelData levelData = isZombieMode ? _zombieLevelData : _levelData;
            
            KoSingletonComponent<EsLevelManager>.Instance.InitLevel(_playerPrefab, levelData, false, _startDifficulty);
		}

		public void PlayZombieMode()
		{
            // Hides the HUD readouts, then stops every coroutine running on this component before
            // the zombie-mode sequence starts.
            KoSingletonComponent<UdHudManager>.Instance.ShowReadouts(false);

            StopAllCoroutines();
            StartCoroutine(StartZombieMode());
		}

        private IEnumerator StartZombieMode()
        {
            _menuArtTile.SetActive(true);
            // Clearing the animator makes PlayerArtIsLoaded false until GetAnimators finds the new
            // art. The flash callback and FadeZombieText both wait on that.
            _playerAnimator = null;

            // Set before CreateLevel so the zombie level data, and later the zombie speed curve,
            // are chosen.
            GameMode = E_GameMode.Zombie;

            KoSingletonComponent<UdHudManager>.Instance.ShowHudInGame(false, false, false);
            KoSingletonComponent<UdHudManager>.Get.StartCoroutine(KoSingletonComponent<UdHudManager>.Instance.ShowZombieHead());
            KoSingletonComponent<UdHudManager>.Get.StartCoroutine(KoSingletonComponent<UdHudManager>.Get.DoFastFlashWithColorChange(3.0f, KoSingletonComponent<UdHudManager>.Instance._zombieModeFlashColor, ()=>{ return PlayerArtIsLoaded; }, 1.25f, 2.0f));
            KoSingletonComponent<UdHudManager>.Get.StartCoroutine(FadeZombieText(3.0f, 1.25f, 2.0f));

            KoSingletonComponent<EsLevelManager>.Instance.CleanWorld();

            EsCameraManager cameraManager = KoSingleton<EsCameraManager>.Instance;
            // Waits one frame at a time until the camera manager has zero cameras before building
            // the new level.
            while (cameraManager.Count > 0)
            {
                yield return null;
            }

            // The level starts at index 1 once the zombie tutorial is marked done (value 1),
            // otherwise at 0.
            KoSingletonComponent<EsLevelManager>.Instance.StartIndexOverride = KoSingletonPrefab<UdPlayerData>.Instance.HasDoneZombieTutorial == 1 ? 1 : 0;

            CreateLevel();

            KoSingletonPrefab<UdPlayerData>.Instance.setLastZombieModePlaytime(KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId, System.DateTime.Now);

            // Announces the switch with the ZOMBIFIED event once the level has been created.
            KoEvents.DispatchEvent("ZOMBIFIED");
        }

        private IEnumerator FadeZombieText(float fadeInSpeed, float waitTime, float fadeOutSpeed)
        {
            Debug.LogError("Waiting for " + waitTime);
            // Waits waitTime, then until the player art is loaded, and then fades the text and its
            // outline together.
            yield return new WaitForSeconds(waitTime);

            while (!PlayerArtIsLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            Color textColour = KoSingletonComponent<UdHudManager>.Instance.zombieModeText.color;
            Color outlineColour = KoSingletonComponent<UdHudManager>.Instance.zombieModeCircleOutline.effectColor;

            // Each frame, each alpha moves toward 0 by deltaTime * fadeOutSpeed of what remains.
            // For example, alpha 1 at dt 0.016 and speed 2 becomes 0.968. The loop ends once both
            // alphas are at or below 0.01.
            while (textColour.a > 0.01f || outlineColour.a > 0.01f)
            {
                textColour = KoSingletonComponent<UdHudManager>.Instance.zombieModeText.color;
                textColour.a = Mathf.Lerp(textColour.a, 0, Time.deltaTime * fadeOutSpeed);
                KoSingletonComponent<UdHudManager>.Instance.zombieModeText.color = textColour;

                outlineColour = KoSingletonComponent<UdHudManager>.Instance.zombieModeCircleOutline.effectColor;
                outlineColour.a = Mathf.Lerp(outlineColour.a, 0, Time.deltaTime * fadeOutSpeed);
                KoSingletonComponent<UdHudManager>.Instance.zombieModeCircleOutline.effectColor = outlineColour;

                yield return new WaitForEndOfFrame();
            }
        }

		private void Start()
		{
			// The level manager's callbacks, player-settings provider and zone picker are wired
			// here. Input stays disabled until StartRun turns it on.
			EsLevelManager instance = KoSingletonComponent<EsLevelManager>.Instance;
			if (instance != null)
			{
				instance.OnLevelStart += OnLevelStart;
                instance.OnPlayerCreated += OnPlayerCreated;
				instance.GetPlayerSettings = GetPlayerSettings;
				instance.ZonePicker = new UdZonePicker();
			}
			KoEvents.RegisterEventListener("startRunningStateExit", this, OnStartStateExited);
			KoEvents.RegisterEventListener("playerArtLoaded", this, OnPlayerArtCreated);

			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
			if (inputManager != null) inputManager.Enabled = false;

			// Reset assigns another UdZonePicker, replacing the one set just above.
			Reset();
		}

		private void GetPlayerSettings(ref float rpMovingSpeed, ref float rpJumpForce, ref float rpGravity)
		{
			// Speed never drops below MinJumpSpeed.
			rpMovingSpeed = Mathf.Max(_playerSpeedIncreaser.CurrentValue, _settings.PlayerSettings.MinJumpSpeed);
			rpJumpForce = _settings.PlayerSettings.JumpForce;
			// Subtracts the negative Physics.gravity.y. With Unity's default -9.81 and a
			// GravityForce of 10, this gives 19.81.
			rpGravity = _settings.PlayerSettings.GravityForce - Physics.gravity.y;
		}

		private void OnPlayerCreated(GameObject pPlayer, EsSplineMover pSplineMover)
		{
			// Kept for OnStartStateExited and ResetFromMurdervan, which move this mover directly.
			_splineMover = pSplineMover;
		}

		private void OnPlayerArtCreated(EventParamsInfo epi)
		{
			GameObject playerArt = epi.GetObjectAtIndex<GameObject>(0);

			// Hides every renderer, including ones on inactive children, so the art stays
			// invisible until SetToMenu has it in the HoldGun pose.
			Renderer[] renderers = playerArt.GetComponentsInChildren<Renderer>(true);
			for(int i = 0; i < renderers.Length; ++i)
			{
				renderers[i].enabled = false;
			}

			StartCoroutine(PlayerArtCreatedCorotuine(playerArt));
		}

		private IEnumerator PlayerArtCreatedCorotuine(GameObject playerArt)
		{
			// GetAnimators must finish first so SetToMenu drives the new art's animator.
			yield return StartCoroutine(GetAnimators(playerArt));
			yield return StartCoroutine(SetToMenu());
		}

		private IEnumerator GetAnimators(GameObject playerArt)
		{
			// Retries each frame until the found Animator sits on playerArt itself. Since
			// GetComponentInChildren checks the root first, the loop ends only when the root
			// object carries an Animator.
			while (_playerAnimator == null || _playerAnimator.gameObject != playerArt)
			{
				_playerAnimator = playerArt.GetComponentInChildren<Animator>();
				yield return new WaitForEndOfFrame();
			}
		}

		public IEnumerator SetToMenu()
		{
			yield return new WaitForEndOfFrame();

			// Only the Menu and Checkpoint states pose the character. In any other state the
			// method goes straight to clearing the respawn flag.
			if (_currentGameState == E_GameState.Menu || _currentGameState == E_GameState.Checkpoint)
			{
                while(_playerAnimator != null && !_playerAnimator.GetCurrentAnimatorStateInfo(0).IsName("HoldGun"))
				{
					// Sets the Menu bool only when the animator's object is active and has a
					// controller. The outer loop repeats until the animator is in HoldGun.
					if(_playerAnimator != null && _playerAnimator.gameObject.activeInHierarchy && _playerAnimator.runtimeAnimatorController != null)
					{
						yield return new WaitForEndOfFrame();
						_playerAnimator.SetBool("Menu", true);
                    }
                    yield return new WaitForEndOfFrame();
				}

				// If the animator went missing, the method exits early, so the renderers stay
				// hidden and _doingCharacterRespawn stays set.
				if(_playerAnimator == null)
				{
					yield break;
				}

				Character.ActivateGunForMenu();

				Renderer[] renderers = _playerAnimator.gameObject.GetComponentsInChildren<Renderer>(true);
				for(int i = 0; i < renderers.Length; ++i)
				{
					renderers[i].enabled = true;
				}
			}

            _doingCharacterRespawn = false;

			// _autoStartRun is set by ReturnToMainMenu(true) and cleared by StartRun.
			if (AutoStartRun)
			{
				Debug.LogError("AutoStartRun");
				StartRun();
			}
		}
		private void OnLevelStart(EsLevelData pLevelData)
		{
			// Clears per-level combat and death state so the new level begins without any stored
			// killer or pending corner turn.
			HasWatchedReviveVideo = false;

			UdArrow.ResetShots();

			_zombieKiller = null;
			_obstacleKiller = null;
			IsDeadOnCorner = false;
			TurnNode = null;

			_weaponTier = 0;
			_zombieCoinsTier = ZombieTier;

			EsCamera runCamera = KoSingleton<EsCameraManager>.Instance[E_CameraType.Run];
			// Configures the run camera from the settings.
			runCamera.Init(_settings.CameraSettings);

            ChangeGameState(E_GameState.Menu);

			// The curved-world pivot follows the main camera.
			CurvedWorld_Controller.get.pivotPoint = Camera.main.transform;

            // Menu music loads only when no auto-start is pending and the mode is human.
            if(!AutoStartRun)
            {
                if(GameMode != E_GameMode.Zombie)
                    KoEvents.DispatchEvent("LOAD_LEVEL_AUDIO", "MainMenu");
            }

			// Sun must be assigned before the level starts, because it is reparented onto the
			// spline mover here.
			Sun.transform.SetParent(KoSingletonComponent<EsLevelManager>.Instance.SplineMover.transform);

            if (KoSingletonComponent<UdMainMenu>.Instance != null)
			{
				// Always passes through the landing page before switching to NextMainMenu.
				KoSingletonComponent<UdMainMenu>.Instance.SwapMenu(E_MainMenuScreen.LandingPage);
				KoSingletonComponent<UdMainMenu>.Instance.SwapMenu(NextMainMenu);
			}

            // Human mode waits for the art and may show an ad. Zombie mode starts running by
            // itself.
            if(GameMode != E_GameMode.Zombie){
                UdMurderVan.CacheVan(null);
                StartCoroutine(WaitForPlayerArt());
            }

            if(GameMode == E_GameMode.Zombie){
                StartCoroutine(StartZombieRun());
            }

            System.GC.Collect();
        }

		private IEnumerator WaitForPlayerArt()
		{
			// The wait ends as soon as the player art is loaded or a menu art tile exists.
			while (!PlayerArtIsLoaded && _menuArtTile == null)
			{
				yield return null;
			}

            // Counts human level starts. For example, with runsPerInterstitial at 3, counts 1, 2
            // and 3 lead to an ad on the third, and the counter goes back to 0.
            int runsPerInterstitial = Convert.ToInt32(KoSingletonManager<EsStaticData>.Instance.StaticData["runsPerInterstitial"]);
            KoSingletonPrefab<UdPlayerData>.Instance.TimesRun++;
            if(KoSingletonPrefab<UdPlayerData>.Instance.TimesRun >= runsPerInterstitial)
            {
                KoSingletonPrefab<UdPlayerData>.Instance.TimesRun = 0;
                AddInterstitialListeners();
            }

			KoEvents.DispatchEvent("hideSplashImage", true);
		}

		private IEnumerator WaitForMenuArtTile()
		{
			// Loads a fixed city street tile and places it at z = -60. The coroutine ends at once,
			// and _menuArtTile is assigned later, when the loader callback fires.
			string theme = "City";
			string decor = "Streets";

			string bundleName = "city/streets";
			string assetName = EsArtSpawner.GetAssetPath(E_ArtSource.Theme, E_ArtType.Track, theme, decor) + "city_tile_01.prefab";
			KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>(bundleName, assetName,
			(GameObject go, bool newGo, AssetBundle bundle, bool newBundle) => {
				_menuArtTile = Instantiate(go);
				_menuArtTile.transform.position = new Vector3(0, 0, -60.0f);
				_menuArtTile.transform.rotation = Quaternion.identity;
			});

			yield break;
		}

        private IEnumerator StartZombieRun()
        {
            // Waits for the art, hides the splash, waits for the splash fade and a further second,
            // then checks the art again before StartRun, whose own art check would otherwise
            // return without starting.
            while (!PlayerArtIsLoaded)
            {
                yield return null;
            }

            KoEvents.DispatchEvent("hideSplashImage", true);

            while (KoSingletonComponent<UdSplashImage>.Instance.SplashFading)
            {
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(1f);

            while (!PlayerArtIsLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            StartRun();
        }

        public bool doingCharacterRespawn{
            get{ return _doingCharacterRespawn; }
        }

        public void CharacterRespawned(){
            _doingCharacterRespawn = false;
        }

        public void RespawnCharacter(string newCharacterName){
            RespawnCharacter(newCharacterName, 0);
        }
        public void RespawnCharacter(string newCharacterName, LayerMask overrideLayer){
            // Turns a LayerMask into a layer index through log base 2. For example, a mask with
            // only layer 8 set (value 256) gives 8.
            RespawnCharacter(newCharacterName, Mathf.RoundToInt(Mathf.Log((uint)overrideLayer.value, 2)));
        }
        public void RespawnCharacter(string newCharacterName, int overrideLayer){
            // The flag makes PlayerIsLoaded false, which blocks StartRun until SetToMenu or
            // CharacterRespawned clears it.
            _doingCharacterRespawn = true;

            Character.SpawnCharacterArt(overrideLayer);
        }

		public void RestartGame(bool clearSave)
		{
            // When clearSave is set, the save is reset and the save lock taken before the scene
            // reloads.
            if(clearSave)
            {
                UdSerializationManager.Get.Reset(true);
                UdSerializationManager.Get.SaveLock.Lock(this);
            }

			UnityEngine.SceneManagement.SceneManager.LoadScene("Cobble");
		}

		public void StartRun()
		{
            // StartRun does nothing while the debug console is open or the player art is not
            // ready.
            if(EsDebugConsole.ConsoleActive){
                return;
            }

            if(!PlayerArtIsLoaded)
            {
                Debug.LogError("PLAYER ART NOT LOADED");
                return;
            }

			IsShopping = false;
			_nextMainMenu = E_MainMenuScreen.LandingPage;

			HasWatchedReviveVideo = false;
            FirstAidKitValue = 1;

			_inGameplay = true;
            bool isZombieMode = GameMode == E_GameMode.Zombie;

            // Up to three free revives: one from the character bonus, one from owning a "free
            // revive" item and one from an active free_revive run bonus. For example, the bonus
            // plus the item gives 2.
            NumFreeRevive = 0;
            if(currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.FREE_REVIVE)
            {
                NumFreeRevive++;
            }
            if(KoSingletonPrefab<UdPlayerData>.Instance.NumItem("free revive") > 0)
            {
                NumFreeRevive++;
            }
            if(Convert.ToInt32(KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("free_revive")) > 0)
            {
                NumFreeRevive++;
            }

			EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;
			inputManager.Enabled = true;
			inputManager.EnableAllInputs();

			// Only human mode enables the double_tap gun input.
			EnableGun(!isZombieMode);

            if(KoSingletonPrefab<UdPlayerData>.Instance.HasDoneGameModeTutorial != 1)
            {
                KoSingleton<UdTutorialInputManager>.Instance.StartTutorial();
            }

            KoEvents.DispatchEvent("LOAD_LEVEL_AUDIO", "MainGame");

			// Per-run tiers restart here. The murder-van zone count is then rolled from the tier-0
			// range.
			_weaponTier = 0;
			_checkpointTier = 0;
			_zombieCoinsTier = ZombieTier;

			_zonesBeforeMurderVan = _settings.GameplaySettings.ZonesBeforeMurderVan[_checkpointTier].GetRandomIntValue();

			KoSingletonComponent<EsLevelManager>.Instance.Path.StartZonePicker();

			// The increaser is reset, paired with the spline mover through a new EsSpeedIncreaser,
			// loaded with the mode's curve and only then started.
			_playerSpeedIncreaser.Reset();
			new EsSpeedIncreaser(KoSingletonComponent<EsLevelManager>.Instance.SplineMover, _playerSpeedIncreaser);
            _playerSpeedIncreaser.Init(SpeedSettings);
			_playerSpeedIncreaser.StartIncrease();

			EnableSpeedIncreaser(true);

			// Leaves the menu pose and starts the run animation. Movement along the track begins
			// in OnStartStateExited, when the startRunningStateExit event arrives.
			_playerAnimator.SetBool("Menu", false);
			_playerAnimator.SetTrigger("Start");

			// The menu tile is hidden three seconds later, unless ReturnToMainMenu stops the
			// coroutine first.
			_hideMenuArtCoroutine.Start(HideMenuArtTile());

			KoEvents.DispatchEvent("LEVEL_START", "MainLevel");

			KoSingletonComponent<UdHudManager>.Instance.StartRun();

            // Only Keep track of number of Runs with playing Humans
            if(!isZombieMode)
            {
                KoSingletonPrefab<UdPlayerData>.Instance.runsSinceLastMenuShowcaseItem++;

                KoSingletonComponent<UdHudManager>.Instance.UpdateAmmo(0, false, false);
                // Armor is restored by the active extra_armor run bonus value.
                Character.RecoverHealth(Convert.ToInt32(KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("extra_armor")));
                StartCoroutine(ShowChasingZombies());
            }

            resettingFromMurderVan = false;
			// Clearing the flag keeps later level starts from starting a run by themselves.
			_autoStartRun = false;
		}

        private IEnumerator ShowChasingZombies()
        {
            // After a quarter-second delay, starts the near-miss cooldown and shows the chasing
            // zombies.
            yield return new WaitForSeconds(0.25f);
            StartCoroutine(KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.NearMissCooldown());
            ChasingZombiesManager.Instance.NearMiss(true, false);
        }

		private IEnumerator HideMenuArtTile()
		{
			yield return new WaitForSeconds(3.0f);
			_menuArtTile.SetActive(false);
		}

		public void EndRun()
		{
            _inGameplay = false;

			// Scores are sent and the run is closed at once, while the end-run menu appears two
			// seconds later.
			KoSingletonComponent<UdScoreManager>.Instance.SendLeaderboardScore();
			KoSingletonComponent<UdScoreManager>.Instance.RunComplete();

			StartCoroutine(DelayedShowEndRunMenu());
            UdSerializationManager.Get.SaveToLocalAndCloud();

			KoEvents.DispatchEvent("LEVEL_END", "Death");
		}

		private IEnumerator DelayedShowEndRunMenu()
		{
			yield return new WaitForSeconds(2.0f);
			KoSingletonComponent<UdHudManager>.Instance.ShowEndRunMenu(true);
		}

		private void Reset()
		{
            // Returns to human mode. Note that the weapon tier goes to 0, below the inspector's
            // range.
            GameMode = E_GameMode.Human;

			_zombieTier = 1;
			_weaponTier = 0;
			_checkpointTier = 0;
			_zombieCoinsTier = ZombieTier;

			KoSingletonComponent<EsLevelManager>.Instance.ZonePicker = new UdZonePicker();
		}

		private void OnStartStateExited(EventParamsInfo epi)
		{
            // The gun is put away, the Run state and a fall physics state begin, and the spline
            // mover starts on spline 0 of the current track. It needs _splineMover from
            // OnPlayerCreated.
            Character.DeactivateGunForMenu();

			ChangeGameState(E_GameState.Run);
			KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.State = new UdFallState(false);
			_splineMover.enabled = true;
            _splineMover.StartLevel(KoSingletonComponent<EsLevelManager>.Instance.Path.CurrentTrack.GetSpline(0));
		}

		public void IncrementTier()
		{
			// Both tiers are capped at MAX_TIER, while the level manager's difficulty is raised
			// with no cap.
			_weaponTier++;
			if (_weaponTier > UdConstants.MAX_TIER) _weaponTier = UdConstants.MAX_TIER;

			_zombieTier++;
			if (_zombieTier > UdConstants.MAX_TIER) _zombieTier = UdConstants.MAX_TIER;

			KoSingletonComponent<EsLevelManager>.Instance.Difficulty++;
		}

		public void ChangeGameState(E_GameState pGameState)
		{
			// The previous state gets Exit before the new one is built. Every call builds a fresh
			// state object, even when the state is unchanged.
			if(_gameState!=null) _gameState.Exit();

			switch (pGameState)
			{
			case E_GameState.Run :
				{
					_gameState = new UdRunGameState();
					break;
				}
			case E_GameState.Checkpoint:
				{
					_gameState = new UdCheckpointGameState();
					break;
				}
			case E_GameState.Dead:
				{
					_gameState = new UdDeadGameState();
					break;
				}
			case E_GameState.Menu:
				{
					_gameState = new UdMenuGameState();
					break;
				}
			case E_GameState.MurderVan:
				{
					_gameState = new UdMurderVanGameState();
					break;
				}
			case E_GameState.Paused:
				{
					_gameState = new UdPausedGameState();
					break;
				}
			}
			// _currentGameState is written after Enter, so code inside Enter that reads
			// currentGameState still sees the previous state.
			_gameState.Enter();

			_currentGameState = pGameState;
		}

		public IEnumerator ResetFromMurdervan()
		{
            // Runs only if no reset is in progress. It turns off movement checks and tilt input
            // and flashes the screen before moving the player.
            if(!resettingFromMurderVan)
            {
                resettingFromMurderVan = true;
                KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.SetDoMovementCheck(false);
                KoSingleton<EsInputManager>.Instance.DisableInput("tiltInput");
                KoSingletonComponent<UdHudManager>.Instance.StartCoroutine(KoSingletonComponent<UdHudManager>.Instance.DoFastFlash(25.0f, 0.4f, 5.0f));
                yield return new WaitForSeconds(0.25f);

                // Stops the level and switches to the secondary path, then puts the mover back at
                // the origin, centers its lane and snaps it to spline 0.
                KoSingletonComponent<EsLevelManager>.Get.Stop();
                KoSingletonComponent<EsLevelManager>.Get.UseSecondaryPath();

                _splineMover.transform.position = Vector3.zero;
                _splineMover.transform.rotation = Quaternion.identity;
                _splineMover.FreeLaneOffset = 0;
                _splineMover.SnapToSpline(0);

                KoSingleton<EsCameraManager>.Instance.EnableCamera(E_CameraType.Run, true);
                KoEvents.DispatchEvent("recomputeLODs");
                // A second quarter-second wait follows the camera and LOD refresh before the Run
                // state returns and movement checks are turned back on.
                yield return new WaitForSeconds(0.25f);

                ChangeGameState(E_GameState.Run);
                KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.SetDoMovementCheck(true);
                resettingFromMurderVan = false;
            }
		}

		public void KillPlayer(E_DeathType pDeathType)
		{
			// Obstacle, moving-obstacle and duck deaths also fade the HUD in.
			EnableGun(false);

			EsSplineMover splineMover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
			if (pDeathType == E_DeathType.Obstacle ||
				pDeathType == E_DeathType.MovingObstacle ||
				pDeathType == E_DeathType.Duck)
			{
				KoSingletonComponent<UdHudManager>.Instance.FadeIn();

				if (pDeathType == E_DeathType.MovingObstacle)
				{
					// `a || b && c` groups as a || (b && c). A moving-obstacle death with no left
					// neighbour, on the current or target spline, shifts the body 0.5 right, and
					// with no right neighbour 0.5 left. On a single lane both run and cancel out.
					if (splineMover.CurrentSpline.LeftSpline == null || splineMover.TargetSpline != null && splineMover.TargetSpline.LeftSpline == null)
					{
						Character.CharacterTransform.Translate(0.5f, 0.0f, 0.0f);
					}
					if (splineMover.CurrentSpline.RightSpline == null || splineMover.TargetSpline != null && splineMover.TargetSpline.RightSpline == null)
					{
						Character.CharacterTransform.Translate(-0.5f, 0.0f, 0.0f);
					}
				}
			}
			Character.Kill();

			splineMover.Stop();
			_playerSpeedIncreaser.Enabled = false;

			KoEvents.DispatchEvent("PLAYER_KILLED", pDeathType);

			// Recorded before the Dead state's Enter runs, so that state can read LastDeathType.
			_lastDeathType = pDeathType;

			ChangeGameState(E_GameState.Dead);

			if (_onPlayerDie != null) _onPlayerDie();
		}

		public void ChangeWeapon(int pDamages)
		{
			// Passes the damage value straight to the subscriber, if there is one.
			if (_onWeaponChanged != null) _onWeaponChanged(pDamages);
		}

		public void PickWeapon(UdWeapon pWeapon)
		{
            KoSingletonComponent<UdHudManager>.Instance.PickWeapon(pWeapon);
		}

		public void EnableGun(bool pEnable)
		{
			// The gun is tied to the double_tap input.
			if (!pEnable)
			{
				KoSingleton<EsInputManager>.Instance.DisableInput("double_tap");
			}
			else
			{
				KoSingleton<EsInputManager>.Instance.EnableInput("double_tap");
			}
		}

		public void ResolveCombat(UdZombie pZombie, bool pNeedToDuck, bool pNeedToJump)
		{
			// Once a zombie has killed the player, or when the character cannot be beaten, the
			// colliding zombie is just deactivated.
			if (_zombieKiller != null)
			{
				pZombie.DeActivate();
				return;
			}

			if (!Character.CanBeBeaten())
			{
				pZombie.DeActivate();
				return;
			}

			// In god mode, every zombie takes 100 damage and the player's attack animation plays.
			if (!EsDebugConsole.GodMode)
			{
				EsLevelManager levelManager = KoSingletonComponent<EsLevelManager>.Instance;
				EsPlayerState currentState = levelManager.PlayerPhysic.State;
				bool duck = currentState.IsDucking;

				UdWeapon weapon = Character.Weapon;
				UdFxManager fxManager = KoSingletonComponent<UdFxManager>.Instance;
				KoPool impactPool = fxManager != null ? fxManager.MeleeImpact : null;

				// Handle Power Up Hit
				UdWeaponPowerUp currentWeaponPowerUp = Character.WeaponPowerUp;
				// A zombie-killing power-up splashes the zombie and kills it outright with Shield
				// damage and no player animation.
				if (currentWeaponPowerUp != null && currentWeaponPowerUp.KillZombies)
				{
					Character.SplashZombie();
					AttackZombie(pZombie, 100, true, impactPool, E_DamageType.Shield, -1, false);
				}
				else
				{
					if(weapon == null || !weapon.gameObject.activeInHierarchy)
					{
						// Unarmed: the zombie misses a player who is ducking for a duck zombie,
						// or airborne for a jump zombie. Otherwise it attacks.
						if ((pNeedToDuck && currentState.IsDucking) || (pNeedToJump && !currentState.IsGrounded))
						{
							pZombie.DeActivate();
						}
						else
						{
							AttackPlayer(pZombie);
						}
					}
					else
					{
						// if the zombie needs to be ducked under and the player is ducking do nothing
						if (pZombie.gameObject.CompareTag("Duck") && duck) return;
						// if the player is not on a special weapon and the zombie is ducking attack the player
						if(pNeedToDuck && !weapon.IsSpecial && !duck)
						{
							AttackPlayer(pZombie);
						}
						else
						{
							// Titanium raises any weapon's damage to 100. The death animation
							// comes from the weapon's DeathBlend.
							AttackZombie(pZombie, Character.HasTitanium ? 100 : weapon.Damages, false, impactPool, E_DamageType.Weapon, weapon.DeathBlend);
						}
					}
				}
			}
			else
			{
				UdFxManager fxManager = KoSingletonComponent<UdFxManager>.Instance;
				KoPool impactPool = fxManager != null ? fxManager.MeleeImpact : null;
                AttackZombie(pZombie, 100, false, impactPool, E_DamageType.Weapon, -1, true);
			}
		}

		public void AttackPlayer(UdZombie pZombie)
		{
			// BeBeaten returning true takes the fatal path: the zombie plays its kill, chasers
			// pull back, the player dies and the zombie is snapped onto the player and stored as
			// _zombieKiller. Otherwise the hit is non-fatal.
			if (Character.BeBeaten())
			{
				KoEvents.DispatchEvent("PLAYER_EATEN", pZombie, Character , true);

				int deathBlend = GetDeathBlend(pZombie.ZombieType);
				pZombie.Kill(deathBlend);
				ChasingZombiesManager.Instance.PullbackZombies();
				KillPlayer(E_DeathType.Zombie);
				Character.Die(deathBlend);
				pZombie.ResetRotation();
				pZombie.transform.position = Character.transform.position;
				pZombie.transform.rotation = Character.transform.rotation;

				_zombieKiller = pZombie;
			}
			else
			{
				KoEvents.DispatchEvent("PLAYER_EATEN", pZombie, Character, false);

                pZombie.Attack();
				Character.BeAttacked();
			}
			
			// Runs on both paths, including for the zombie just stored as the killer.
			pZombie.DeActivate();
		}

		public void AttackZombie(UdZombie pZombie, int pDamages, bool pInstantKill, KoPool pImpactPoolFx, E_DamageType damageType, int pDeathAnimation = -1, bool pPlayPlayerAnimation = true)
		{
            // The weapon reference is recorded only for Weapon damage and cleared for any other
            // type.
            pZombie.LastDamageType = damageType;
			if (damageType == E_DamageType.Weapon) pZombie.LastWeaponDamage = Character.Weapon;
			else pZombie.LastWeaponDamage = null;

			// A true result from BeSmashed means the zombie dies. A -1 death animation is replaced
			// by a random pick.
			if (pZombie.BeSmashed(pDamages, pImpactPoolFx, pInstantKill))
			{
				KoEvents.DispatchEvent("ENEMY_DAMAGED", pZombie, Character.gameObject, damageType, true);

				if (pDeathAnimation == -1) pDeathAnimation = _randomZombieDeath.Next();

				pZombie.Die(pDeathAnimation);

				if (pPlayPlayerAnimation)
				{
					Character.Attack(_randomPlayerAttack.Next());
				}
			}
			else
			{
				KoEvents.DispatchEvent("ENEMY_DAMAGED", pZombie, Character.gameObject, damageType, false);

				pZombie.BeAttacked();

				if (pPlayPlayerAnimation)
				{
					Character.Attack(_randomPlayerAttack.Next());
				}
			}
		}

		public void BeginIncreaseSpeed(float pValue, bool pDisplaySpeedLines = false)
		{
			// Every call first sets speed back to the curve value, so boosts don't stack. For
			// example, a curve at 20 with a boost of 10 gives 30, not 30 plus any earlier boost.
			// The increaser stays disabled until EndIncreaseSpeed.
			EndIncreaseSpeed(false);
			EnableSpeedIncreaser(false);

			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.Speed += pValue;

			// No speed lines are shown while shopping.
			if (pDisplaySpeedLines && IsShopping == false)
			{
				Character.SpeedLines.Play();
			}
		}

        public void ShowMurderVanParticles(bool enabled){
            if(enabled)
            {
                Character.MurderVanParticles.Play();
            }
            else
            {
                Character.MurderVanParticles.Stop();
            }
        }

        public void ShowZombieModeParticles(bool enabled){
            if(enabled)
            {
                // Play is skipped when the effect is already running, so repeated calls don't
                // restart it.
                if(!Character.ZombieModeParticles.isPlaying){
                    Character.ZombieModeParticles.Play();
                }
            }
            else
            {
                Character.ZombieModeParticles.Stop();
            }
        }

		public void EndIncreaseSpeed(bool pDisplaySpeedLines = false)
		{
			// Speed goes back to the curve value. Speed lines stop only when the caller asks.
			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.Speed = _playerSpeedIncreaser.CurrentValue;

			EnableSpeedIncreaser(true);

			if (pDisplaySpeedLines)
			{
				Character.SpeedLines.Stop();
			}
		}

		public void EnableSpeedIncreaser(bool pEnable)
		{
			_playerSpeedIncreaser.Enabled = pEnable;
		}

		public bool AutoPickPath(UdTurnNode pTurnNode)
		{
			// Returns true only when the character auto-picks paths and a random turn was taken.
			if (Character.AutoPickPath)
			{
				PickPath(pTurnNode);
				return (true);
			}
			return (false);
		}

		public void PickPath(UdTurnNode pTurnNode)
		{
			// Random.Range with int arguments excludes its maximum, so each side has an even
			// chance.
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				pTurnNode.SwipeLeft();
			}
			else
			{
				pTurnNode.SwipeRight();
			}
		}

        public void Revive()
        {
            // Everything below runs only when the countdown finishes.
            KoSingletonComponent<UdHudManager>.Instance.ShowSaveMePanel(false, HasWatchedReviveVideo);
            StartCoroutine(KoSingletonComponent<UdHudManager>.Instance.ShowCountdown(()=>
            {
                
                // A death at a corner turns the player down a random branch before the revive,
                // clearing the corner.
                if (IsDeadOnCorner && TurnNode != null)
                {
                    PickPath(TurnNode);
                }

                // Clears the killer so ResolveCombat handles zombies normally again.
                if (_zombieKiller != null)
                {
                    _zombieKiller.ReturnToPool();
                    _zombieKiller = null;
                }

                if (_obstacleKiller != null)
                {
                    KoSingletonComponent<UdFxManager>.Instance.SpawnSmokeFx(_obstacleKiller);
                    _obstacleKiller = null;
                }

                KoSingletonComponent<UdScoreManager>.Instance.Revive();

                // Puts the character back at its local origin before the physics and mover revive.
                Character.CharacterTransform.localPosition = Vector3.zero;

                EsLevelManager levelManager = KoSingletonComponent<EsLevelManager>.Instance;
                levelManager.PlayerPhysic.Revive();
                levelManager.SplineMover.Revive();

                _playerSpeedIncreaser.Enabled = true;
                // Dispatch is turned back on here in case the death came mid-jump, after BeginJump
                // had turned it off.
                _playerSpeedIncreaser.Dispatch = true;

                ChangeGameState(E_GameState.Run);

                if (_onPlayerRevive != null) _onPlayerRevive();

                IsDeadOnCorner = false;
                TurnNode = null;
                    
                KoSingleton<EsInputManager>.Instance.Enabled = true;
                KoSingleton<EsInputManager>.Instance.EnableAllInputs();

                KoEvents.DispatchEvent("PLAYER_REVIVED");
                KoSingletonComponent<UdHudManager>.Instance.ShowSaveMePanel(false, false);

                EnableGun(true);

                Character.Revive();
            }));
        }

		public int GetDeathBlend(E_ZombieType pZombieType)
		{
			// Regular, tall and armor zombies pick a random player death. Runners and crawlers use
			// 0, fliers use 1, and any other type returns -1.
			switch (pZombieType)
			{
			case E_ZombieType.Regular:
			case E_ZombieType.Tall:
			case E_ZombieType.Armor:
				return _randomPlayerDeath.Next();
			case E_ZombieType.Runner:
			case E_ZombieType.Crawler:
				return 0;
			case E_ZombieType.Fly:
				return 1;
			}
			return -1;
		}

		public void ReachCheckpoint()
		{
            // Forces a garbage collection, then stops the curve from raising speed while the
            // checkpoint is handled.
            System.GC.Collect();

			KoSingletonComponent<UdScoreManager>.Instance.ReachCheckpoint();

			KoEvents.DispatchEvent("CHECKPOINT_REACHED");

            Character.EnterCheckpoint();
			EnableSpeedIncreaser(false);
		}

		public void SetCheckpointSpeed(bool pAreMissionCompleted)
		{
			// Mission-completed and normal checkpoints set the mover to different speeds.
			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.Speed = pAreMissionCompleted ? MissionCompletedCheckpointSpeed : NormalCheckpointSpeed;
		}

		public void GoShopping()
		{
			KoSingletonComponent<UdHudManager>.Instance.GoShopping();

			EnableSpeedIncreaser(false);
			// The player stands still while shopping, with the curve paused.
			KoSingletonComponent<EsLevelManager>.Instance.SplineMover.Speed = 0.0f;

			Character.IsShopping(true);

			IsShopping = true;
		}

		public void EndShopping()
		{
			IsShopping = false;

			EnableSpeedIncreaser(true);
			EsSplineMover splineMover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
			// Restores the curve speed and re-enables the mover before the closing turn.
			splineMover.Speed = _playerSpeedIncreaser.CurrentValue;
			splineMover.enabled = true;

			KoSingletonComponent<UdHudManager>.Instance.ShowCheckpointPanel(false);

			Character.IsShopping(false);

			Turn();
		}

		public void OnPassCheckpoint()
		{
			// The coin tier keeps growing, but the checkpoint tier stops at 5. For example, seven
			// checkpoints still leave it at 5.
			_zombieCoinsTier++;

			_checkpointTier++;
			if (_checkpointTier >= 6) _checkpointTier = 5;

            Character.ExitCheckpoint();
			KoSingletonComponent<UdHudManager>.Instance.ShowDifficultyUp();

			if(ShouldDrawGun)
			{
				ShouldDrawGun = false;
                // A pending gun draw happens only when the magazine is full (CurrentAmmo equals
                // Ammo).
                if(Character.Gun.CurrentAmmo == Character.Gun.Ammo)
                {
                    Character.DrawGun(false);
                }
			}

			// Rolls the next murder-van distance from the new tier's range.
			_zonesBeforeMurderVan = _settings.GameplaySettings.ZonesBeforeMurderVan[_checkpointTier].GetRandomIntValue();
		}

		public void PickTitanium()
		{
			Character.HasTitanium = true;

			// Subscribers receive the titanium material and true when it is picked, and the weapon
			// material and false when it is dropped.
			if (_onPickTitanium != null) _onPickTitanium(_titaniumMaterial, true);
		}

		public void DropTitanium()
		{
			Character.HasTitanium = false;

			if (_onDropTitanium != null) _onDropTitanium(_weaponMaterial, false);
		}

		public void ReturnToMainMenu(bool autoStartRun)
        {
            // Saves first, then rebuilds the speed increaser for the current mode but leaves it
            // disabled.
            UdSerializationManager.Get.Save();
            resettingFromMurderVan = false;
            Resources.UnloadUnusedAssets();

			_playerSpeedIncreaser.Reset();
            new EsSpeedIncreaser(KoSingletonComponent<EsLevelManager>.Instance.SplineMover, _playerSpeedIncreaser);
            _playerSpeedIncreaser.Init(SpeedSettings);
			EnableSpeedIncreaser(false);

			KoEvents.DispatchEvent("showSplashImage", true);

			KoSingletonComponent<UdScoreManager>.Instance.RunComplete();

			string endCondition = autoStartRun ? "Restart" : "Quit";
			// LEVEL_END reports "Restart" when a run will start by itself, otherwise "Quit".
			KoEvents.DispatchEvent("LEVEL_END", endCondition);

            KoSingletonComponent<UdPowerUpManager>.Instance.DeactivateAllPowerUps();

			// A pending hide is stopped so the menu tile stays visible.
			_hideMenuArtCoroutine.Stop();
			_menuArtTile.SetActive(true);

			ChangeGameState(E_GameState.Menu);

			KoSingletonComponent<EsTileSpawner>.Instance.Stop();
			KoSingletonComponent<EsLevelManager>.Instance.CleanWorld();

            // Reset runs after SpeedSettings was read above, so the curve matches the mode being
            // left, not human mode.
            Reset();

			// Read by OnLevelStart and SetToMenu, which starts the next run without waiting for
			// the player.
			_autoStartRun = autoStartRun;
		}

        private void InterstitialAdStarted(){
            KoEvents.DispatchEvent("AdStarted", false, "Interstitial Ad", "End Screen");
        }

        private void InterstitialAdCompleted(){
            // Success and failure both end here, and all three handlers are removed so they don't
            // pile up across ads.
            RemoveInterstialListeners();
            KoEvents.DispatchEvent("AdEnded", "None", "Interstitial Ad", "End Screen");
        }

        public void AddInterstitialListeners()
        {
            // The handlers are subscribed before the ad is requested.
            KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback += InterstitialAdCompleted;
            KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback += InterstitialAdCompleted;
            KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback += InterstitialAdStarted;

            KoSingletonComponent<UdUnityAdsManager>.Instance.ShowInterstitialAd();
        }

        private void RemoveInterstialListeners()
        {
            KoSingletonComponent<UdUnityAdsManager>.Instance.adFailedCallback -= InterstitialAdCompleted;
            KoSingletonComponent<UdUnityAdsManager>.Instance.adSucceededCallback -= InterstitialAdCompleted;
            KoSingletonComponent<UdUnityAdsManager>.Instance.adStartedCallback -= InterstitialAdStarted;
        }

		public void Turn()
		{
			Character.Turn();
		}

        public void BeginJump()
        {
            // Does nothing while the curve is disabled, such as during boosts, shopping or death.
            if(!_playerSpeedIncreaser.Enabled){
                return;
            }

            float minJumpSpeed = _settings.PlayerSettings.MinJumpSpeed;
            // Below the minimum jump speed, the mover is raised to it and Dispatch is turned off
            // until EndJump. For example, a curve at 8 with a minimum of 12 moves at 12.
            if (_playerSpeedIncreaser.CurrentValue < minJumpSpeed)
            {
                KoSingletonComponent<EsLevelManager>.Instance.SplineMover.Speed = minJumpSpeed;
                _playerSpeedIncreaser.Dispatch = false;
            }
        }

        public void EndJump()
        {
            _playerSpeedIncreaser.Dispatch = true;
        }

		private void OnApplicationPause(bool paused)
		{
			// Unity calls this with paused true when the app is suspended and false when it
			// resumes. The Paused state is entered on resume, and only from Run or MurderVan.
			if (_currentGameState == E_GameState.Run || _currentGameState == E_GameState.MurderVan)
			{
				if (paused == false)
				{
					ChangeGameState(E_GameState.Paused);
				}
			}
		}
	}
}
