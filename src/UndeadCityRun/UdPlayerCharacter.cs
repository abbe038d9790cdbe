/*
 * Drives the player in an endless runner: health, timed invulnerability, one melee weapon, a gun
 * or a weapon power-up, and a brain meter that drains in zombie mode. Awake registers the
 * character with the game manager and sets up the attack pickers and brain drain curve.
 * OnCharacterLoaded then reads the character's settings and loads the gun prefab asynchronously;
 * the load callback either starts the level or finishes a respawn. Most pickup paths drop whatever
 * else is held before equipping, and each reports the new damage through ChangeWeapon. Hits pass
 * through CanBeKilledBy, BeBeaten and Kill, while SetInvulnerable runs a flashing coroutine that
 * counts down the shared invulnerability timer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using EndlessEngine;
using PrideLin;

namespace UndeadCityRun
{
	   public class UdPlayerCharacter : UdCharacter
	   {
	
		   // ------------------------------------------------------- //
		   // EVENTS
		   // ------------------------------------------------------- //
		   public const string TRIGGER_ATTACK 				= "Attack";
		   /// <summary>
		   /// PLAYER_ART_LOADED carries the loaded character GameObject. The two power-up events
		   /// carry no payload and are dispatched from PickWeaponPowerUp and DropWeaponPowerUp.
		   /// </summary>
		   public const string PLAYER_ART_LOADED 			= "playerArtLoaded";
    		   public const string WEAPON_POWERUP_PICKED_UP 	= "weaponPowerupPickedUp";
		   public const string WEAPON_POWERUP_DROPPED 		= "weaponPowerupDropped";
		
		   // ------------------------------------------------------- //
		   // PUBLIC & PROTECTED MEMBERS
		   // ------------------------------------------------------- //
		
		   [SerializeField]	protected UdPlayerPhysic			_playerPhysic;
		   /// <summary>
		   /// Enabled only while a melee weapon is active: Awake and DropWeapon switch it off, and
		   /// ActivateWeapon switches it on.
		   /// </summary>
		   [SerializeField]	protected Collider					_weaponTrigger;
		   [SerializeField]	protected UdBulletBase				_boombox;
		   [SerializeField]	protected Transform					_splashParticlePivot;
		   /// <summary>
		   /// One of these animators gets the attack trigger on each non-special swing, and the
		   /// index comes from the matching playlisted random picker built in Awake.
		   /// </summary>
		   [SerializeField]	protected Animator[]				_oneHandedSwipeAttacks;
		   [SerializeField]	protected Animator[]				_twoHandedSwipeAttacks;
		   [SerializeField]	protected ParticleSystem			_speedLines;
		   [SerializeField]	protected ParticleSystem			_murdervanParticles;
		   [SerializeField]	protected ParticleSystem			_zombieModeParticles;
		   [SerializeField]	protected ParticleSystem			_playerImpactFx;
		   [SerializeField]	protected EsRunCameraTarget			_runCameraTarget;
		   /// <summary>
		   /// Revive spawns a bombshell from this pool.
		   /// </summary>
		   [SerializeField]	private KoPool						_reviveExplosion;
		
		   /// <summary>
		   /// Kill sets this flag, and Revive and Awake clear it. UpdateZombieMode checks it so a
		   /// starving player is killed only once.
		   /// </summary>
		   protected 		bool								_isDead;  
		
		   // ------------------------------------------------------- //
		   // GETTERS & SETTERS
		   // ------------------------------------------------------- //
		
			public UdBulletBase		Boombox					{ get { return _boombox; } }
			public ParticleSystem	SpeedLines				{ get { return _speedLines; } }
			public ParticleSystem	MurderVanParticles		{ get { return _murdervanParticles; } }
			public ParticleSystem	ZombieModeParticles		{ get { return _zombieModeParticles; } }
			
			public bool 			IsDead					{ get { return _isDead; } }
			/// <summary>
			/// God mode keeps this true even when the timer is at or below zero, so
			/// FlashInvulnerable keeps looping while it is on.
			/// </summary>
			public bool 			Invulnerable			{ get { return _invulnerabilityRemaining > 0 || EsDebugConsole.GodMode; } }
			
			public bool				RevivingAudio			{ get { return _revivingAudio; } set { _revivingAudio = value; } }
			/// <summary>
			/// Compares the current health against the maximum read from character settings, not
			/// against the start health.
			/// </summary>
			public bool				HasFullLife				{ get { return _currentHealth >= _health; }}
			public string			GunName					{ get { return _gunName; } }
			public UdGun			Gun						{ get { return _gun; } }
			public UdWeapon			Weapon					{ get { return _weapon; } }
			public UdWeaponPowerUp	WeaponPowerUp			{ get { return _weaponPowerUp; } }
			
			public bool				HasTitanium 
		   	{ 
			   get{ return _hasTitanium; } 
			   	
			   	// While titanium is held, the reported damage is 100. Otherwise it falls back to
			   	// the gun's damage if the gun is active, then to the melee weapon's damage, and it
			   	// makes no ChangeWeapon call if neither is held. The HUD shows titanium only while
			   	// the gun is hidden.
			   	set
			   	{
				   _hasTitanium = value;
				   
					if(_hasTitanium)
					{
						KoSingletonPrefab<UdGameManager>.Instance.ChangeWeapon(100);
					}
					else if(_gun.gameObject.activeInHierarchy == true)
					{
						KoSingletonPrefab<UdGameManager>.Instance.ChangeWeapon(_gun.Damages);					
					}
					else if(_weapon != null)
					{
						KoSingletonPrefab<UdGameManager>.Instance.ChangeWeapon(_weapon.Damages);					
					}
					
					_titaniumLight.enabled = _hasTitanium;
					
					KoSingletonComponent<UdHudManager>.Instance.UpdateHasTitanium(_hasTitanium && !_gun.gameObject.activeInHierarchy);
		   		}
		   	}
		   	
		   	/// <summary>
		   	/// Only stores the flag; nothing in this class reads it except the getter.
		   	/// </summary>
		   	public bool 			HasShield	
		   	{ 
			   get{ return _hasShield; } 
			   	
			   	set
			   	{
			   		_hasShield = value;
		   		}
		   	}
		   	      
		   /// <summary>
		   /// False whenever no power-up is held; otherwise the power-up decides.
		   /// </summary>
		   public bool AutoPickPath
		   {
			  get{ return _weaponPowerUp != null && _weaponPowerUp.AutoPickPath; }
		   }
			        
		   // ------------------------------------------------------- //
		   // INHERITANCE
		   // ------------------------------------------------------- //
		
		   protected override void Awake()
		   {		
			   // Each picker's bounds are the first and last index of its animator array, because
			   // UseWeapon indexes the array directly with the result.
			   _randomOnHandedSwipeAttacks = new KoPlaylistedRandomNumber(0, _oneHandedSwipeAttacks.Length-1);
			   _randomTwoHandedSwipeAttacks = new KoPlaylistedRandomNumber(0, _twoHandedSwipeAttacks.Length-1);

			   UdGameManager gameManager = KoSingletonPrefab<UdGameManager>.Instance;
			   // Registers this instance as the game manager's character before anything else can
			   // query it.
			   gameManager.Character = this;
			   // CanBeBeaten reads the running state of this coroutine wrapper, so it must exist
			   // before any hit is processed.
			   _beatenCooldownCoroutine = new KoCoroutine(this);
			   _weaponTrigger.enabled = false;

			   EsInputManager inputManager = KoSingleton<EsInputManager>.Instance;

			   // Stays false until DrawGun succeeds; DropWeapon and DropWeaponPowerUp read it to
			   // decide whether to grant invulnerability.
			   _hasGun = false;

			   // BRAINS

			   UdPlayerSettings settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings;
			   float zombieTotalBrains = settings.ZombieTotalBrains;
			   	float currentCharacterTotalBrains = 0;
			   
			   	// Only the brain-meter bonus type adds capacity. For example, a base of 100 plus a
			   	// bonus of 20 gives a total of 120, and the HUD percentage is computed against
			   	// that total.
			   	if(gameManager.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.ZOMBIE_BRAIN_METER_INCREASE)
			   	{
			   		currentCharacterTotalBrains += gameManager.currentCharacterSettings.BonusAmount;
			   	}		   
	
			   _totalBrains = zombieTotalBrains + currentCharacterTotalBrains; 

			   // Reuses a curve component assigned in the inspector, or adds one. UpdateZombieMode
			   // later reads its CurrentValue as the drain rate per second.
			   if (_brainDrain == null)
			   {
				   _brainDrain = gameObject.AddComponent<EsCurveIncreaser>();
			   }
			   _brainDrain.Init(settings.ZombieBrainDrain);
			   _brainDrain.StartIncrease();

			   _boombox.Shoot(false, 100, 0, 0, 0, E_BulletPosition.Center, null, false);
			   _titaniumLight.enabled = false;
			   _isDead = false;

			   // The base Awake runs last, after the game manager link and the settings-based
			   // fields are in place.
			   base.Awake();
		   }
		   
		   void Update()
		   {
			   // Pins the character art to zero local x and z every frame, so only its vertical
			   // offset survives.
			   if (_characterArtGo != null)
			   {
				   Vector3 localPosition = _characterArtGo.transform.localPosition;
				   localPosition.x = 0;
				   localPosition.z = 0;
				   _characterArtGo.transform.localPosition = localPosition;
			   }
			   
			   if(KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
			   {
				   UpdateZombieMode();
			   }
		   }
		   
		   private void UpdateZombieMode()
		   {
			   // No drain while paused, so the meter freezes during pauses.
			   if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Paused)
			   {
				   // The drain scales with frame time; at a rate of 6 per second and 60 fps, about
				   // 0.1 is removed each frame.
				   _currentBrains -= _brainDrain.CurrentValue * Time.deltaTime;

				   if(_currentBrains <= 0 && !IsDead)
				   {
					   // Death goes through the physics component, which is expected to lead to
					   // Kill setting the dead flag, so the IsDead guard stops repeated kills.
					   _playerPhysic.Kill(null, E_DeathType.ZombieStarve);
				   }
				   
				   // Particles appear once the meter drops below 97 and are hidden as soon as the
				   // player is dead.
				   if(!IsDead && _currentBrains < 97)
				   {
					   KoSingletonPrefab<UdGameManager>.Instance.ShowZombieModeParticles(true);			   
				   }
				   
				   if(IsDead)
				   {
					   KoSingletonPrefab<UdGameManager>.Instance.ShowZombieModeParticles(false);			   
				   }
				   
		   			// Sends a percentage; 60 brains out of a total of 120 shows as 50.
		   			KoSingletonComponent<UdHudManager>.Get.UpdateBrainometer((_currentBrains/_totalBrains)*100);
		   		}
		   }
	
		   // ------------------------------------------------------- //
		   // METHODS
		   // ------------------------------------------------------- //
			
			public int Jump()
		   {
			   // Returns 0 before character art has loaded, because the jump picker is only built
			   // in OnCharacterLoaded.
			   return _randomJump == null ? 0 : _randomJump.Next();
		   }
		   
		   public void IsShopping(bool pIsShopping)
		   {
			   _playerAnimatorController.IsShopping(pIsShopping);
		   }
	
		   protected override void OnCharacterLoaded(GameObject pCharacterGO)
		   {
			    _characterInfo = pCharacterGO.GetComponent<UdCharacterInfo>();
			    
			   	UdCharacterSettings settings = null;
			    
			    // Looks for settings keyed directly by character first. Otherwise it scans the
			    // progression sets, where the last set that has settings for this character wins.
			    // If neither matches, settings stays null.
			    if(KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings.ContainsKey(_character))
			   	{
			    	settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.CharacterSettings[_character];
			   	}
			   	else
			   	{
				   	for (int i = 0; i < KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings.Count; i++)
					{
						if (KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].HasSettingsForCharacterID(_character))
						{
							settings = KoSingletonPrefab<UdGameManager>.Instance.Settings.ProgressionSettings[i].currentUnlockedCharacter;
						}
					}
				}
			    
		   		// Max health, gun name and start health all come from the settings, and current
		   		// health restarts at the start health.
		   		_health 			= settings.Health;
		   		_gunName 			= settings.Gun;
		   		_startHealth 		= settings.StartHealth;
		   		_currentHealth 		= _startHealth;
			   
			   _randomJump 			= new KoPlaylistedRandomList<int>(new List<int>(_characterInfo.JumpAnimations));	
		   		_playerAnimatorController.SetRunCycle(new List<int>(_characterInfo.RunAnimations));
			   
			   	// The gun is loaded asynchronously, so _gun stays null until OnGunLoaded runs.
			   	// WaitForGunThenActivateForMenu polls for exactly this.
			   	string path = EsUtils.CreatePath("Assets/Prefabs/Guns/", _gunName, ".prefab");
			   	KoSingletonPrefab<KoAssetLoader>.Instance.LoadAsset<GameObject>("guns", path, OnGunLoaded);
			   KoSingletonComponent<UdHudManager>.Instance.UpdateHealth(_currentHealth);
			   base.OnCharacterLoaded(pCharacterGO);
			   // Dispatched after the base class has handled the loaded art.
			   KoEvents.DispatchEvent(PLAYER_ART_LOADED, pCharacterGO);
			   
			   if(KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
			   {
				   // In zombie mode, the zombie skin's shader is loaded and then the skin is
				   // applied as the shared material.
				   KoAssetBundleLoader.LoadShader(_characterInfo.ZombieSkin);
				   _characterInfo.MeshRenderer.sharedMaterial = _characterInfo.ZombieSkin;
			   }
		   }
		   
		   private void OnGunLoaded(GameObject pGunGO, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle)
		   {
			   	KoAssetBundleLoader.LoadShaders(pGunGO);
			   _gun = Instantiate(pGunGO).GetComponent<UdGun>();
			   // The gun is parented to the gameplay hand, and its renderers take the character
			   // mesh's layer so both render on the same layer.
			   _gun.transform.SetParentAndResetTransform(_characterInfo.Hand);
			   	Renderer[] renderers = _gun.transform.GetComponentsInChildren<Renderer>();
			   	for (int i = 0; i < renderers.Length; i++) 
			   	{
				   	renderers[i].gameObject.layer = _characterInfo.MeshRenderer.gameObject.layer;   
				}
			
			   // Hidden until DrawGun or the menu path shows it; its settings are looked up by the
			   // same gun name used for the prefab path.
			   _gun.gameObject.SetActive(false);
			   _gun.Init(KoSingletonPrefab<UdGameManager>.Instance.Settings.GunSettings[_gunName]);				

			   // The level starts, or the respawn completes, only after the gun exists, so the
			   // gun-dependent methods never run against a null _gun.
			   if(!KoSingletonPrefab<UdGameManager>.Instance.doingCharacterRespawn)
			   {
				   KoSingletonComponent<EsLevelManager>.Instance.StartLevel();
			   }
			   else
			   {
				   KoSingletonPrefab<UdGameManager>.Instance.CharacterRespawned();
			   }
		   }
		   
		   
		   
		   public void PickUpWeapon(UdWeapon pWeapon)
		   {	
			   	bool isPickUpSpecial	= pWeapon.IsSpecial;
			   	bool hasWeapon 			= _weapon != null;
			   
			   	// While a power-up is held, a special weapon replaces it (the power-up is
			   	// deactivated, with no invulnerability granted) and an ordinary weapon goes
			   	// straight back to its pool.
			   	if(_weaponPowerUp != null)
			   	{
				   	if(isPickUpSpecial)
				   	{
					   	DropWeaponPowerUp(true, false);
					   	_weapon = pWeapon;
					   	ActivateWeapon();
					}
					else
					{
						pWeapon.ReturnToPool();
					}
					
					return;
			   	}
			   
			   	bool hasGun 			= _gun.gameObject.activeInHierarchy;
			   	bool activateWeapon		= false;
			   
			   	// Holding a special weapon: another special swaps in and grants weapon
			   	// invulnerability through DropWeapon, while an ordinary pickup changes nothing.
			   	// Holding an ordinary weapon: it is replaced without invulnerability.
			   	if(hasWeapon)
			   	{
				   	if(_weapon.IsSpecial)
				   	{
					   	if(isPickUpSpecial)
					   	{
						   	DropWeapon(false, true);
						   	activateWeapon = true;
						}
				   	}
				   	else
				   	{
					   	DropWeapon(false, false);
					   	activateWeapon = true;
				   	}
			   	}
			   	else if(hasGun)
			   	{
				   	// An active gun is put away silently before the melee weapon is equipped.
				   	DropGun(false);	
					activateWeapon = true;		   	
			   	}
			   	else if(!hasWeapon && !hasGun)
			   	{
				   	activateWeapon = true;
			   	}
			   	
			   	if(activateWeapon)
			   	{
				   	_weapon = pWeapon;
				   	ActivateWeapon();
			   	}
		   }
		   
		   private void ActivateWeapon()
		   {
		   		_weapon.gameObject.SetActive(true);
			   	_weapon.Activate();
			   	_weapon.Wear(_characterInfo);
			   	
			   	KoSingletonComponent<UdScoreManager>.Instance.WeaponPickup();
			   	
			   	KoEvents.DispatchEvent("WEAPON_AQUIRED", _weapon, this);
			   	
			   	UdGameManager manager = KoSingletonPrefab<UdGameManager>.Instance;
			   	_playerAnimatorController.PickUpWeapon(_weapon.AnimatorController, !manager.IsShopping, manager.IsShopping);
			   	_weaponTrigger.enabled = true;
			   	// Titanium overrides the weapon's own damage with 100, matching the HasTitanium
			   	// setter.
			   	manager.ChangeWeapon(_hasTitanium ? 100 : _weapon.Damages);

			   	// Special weapons skip the HUD weapon panel but still get the trigger, score and
			   	// event above.
			   	if(_weapon.IsSpecial)
		   		{
					return;   	
				}

			   	KoSingletonComponent<UdHudManager>.Instance.PickWeapon(_weapon);
		   }
		   
		   public void DropWeapon(bool pCheckGun, bool pGiveInvinciblity = true)
		   {
			   // The trigger, HUD and (when no gun is out) animator and damage are reset even when
			   // no weapon is held.
			   _weaponTrigger.enabled = false;
			   
			   if(!_gun.gameObject.activeInHierarchy)
			   {
				  _playerAnimatorController.DropWeapon();
			   	  KoSingletonPrefab<UdGameManager>.Instance.ChangeWeapon(0);
			   }

			   KoSingletonComponent<UdHudManager>.Instance.UpdateWeapon(0, false);
			   
			   	if(_weapon == null)
			   	{
				   	return;   
			   	}
			   
			   _weapon.Drop();
			   _weapon = null;
			   
			   // Invulnerability is granted unless pCheckGun is set and a gun is drawn. For
			   // example, CheckWeapon dropping a broken weapon while _hasGun is true grants none.
			   if(pGiveInvinciblity)
			   {
				   if(!pCheckGun || !_hasGun)
				   {
				   		SetInvulnerable(InvulnerabilityType.Weapon);
				   	}
			   }
		   }
		   
		   /// <summary>
		   /// Removes one health point and returns true once health reaches zero. From 2 it drops
		   /// to 1, returns false, and shows the vest effect rising from one unit to 1.5 units
		   /// above the player.
		   /// </summary>
		   public bool	BeBeaten()
		   {
			   _currentHealth--;
			   KoSingletonComponent<UdHudManager>.Instance.UpdateHealth(_currentHealth);
			   
			   bool isDead = _currentHealth <= 0;
			   
			   if(!isDead)
			   {
					Vector3 pos = transform.position + (Vector3.up * 1.0f);
					KoSingletonComponent<UdHudManager>.Instance.ShowFloatVest(pos, pos + Vector3.up * 0.5f);
			   }
			   
			   return isDead;
		   }
		   
		   /// <summary>
		   /// Drops any weapon or gun without granting invulnerability and deactivates all
		   /// power-ups through the power-up manager before marking the player dead.
		   /// </summary>
		   public void Kill()
		   {
			   _currentHealth = 0;
			   KoSingletonComponent<UdHudManager>.Instance.UpdateHealth(_currentHealth);
			   
			  	if(_weapon != null)
				{
					DropWeapon(false, false);
				}
				
				if(_gun.gameObject.activeInHierarchy)
				{
					DropGun(false);
				}
				
				KoSingletonComponent<UdPowerUpManager>.Instance.DeactivateAllPowerUps();
				
				_isDead = true;
		   }
		   
		   public void Die(int pBlendValue)
		   {
			   // Zombie particles are hidden here as well as in UpdateZombieMode, which only hides
			   // them while its unpaused branch runs.
			   if(KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
			   {
					KoSingletonPrefab<UdGameManager>.Instance.ShowZombieModeParticles(false);			   
			   }

			   Debug.LogError("DIE: " + pBlendValue);
			   _playerAnimatorController.Die(pBlendValue);
		   }
		   
		    public void BeAttacked()
		   {
			   _playerAnimatorController.BeAttacked();
			   _playerImpactFx.Play();
			   // CanBeBeaten returns false until this wait of _beatenCooldown seconds (1 by
			   // default) finishes.
			   _beatenCooldownCoroutine.Start(BeatenCooldown());
		   }
		   
		   public void Shoot(int pBlendValue = 0)
		   {
			   _playerAnimatorController.Attack(pBlendValue);
		   }
		   
		   public void Attack(int pBlendValue = 0)
		   {
			   // The hit is registered first, so CheckWeapon sees any wear from this swing.
			   // Weapons without an attack animation are checked for breakage immediately.
			   UseWeapon();
			   
			   if(_weapon != null)
			   {
				   if(_weapon.PlayAttackAnimation)
				   {
					  _playerAnimatorController.Attack(pBlendValue);
				   }
				   else
				   {
					   CheckWeapon();
				   }
			   }
			   
			   SplashZombie();
		   }
		   
		   public void EatHuman(int pBlendValue = 0)
		   {
			   // The bite animation plays only when grounded and not ducking, but brains are
			   // gained either way.
			   if(!KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.State.IsDucking && KoSingletonComponent<EsLevelManager>.Instance.PlayerPhysic.State.IsGrounded)
			   {
					 _playerAnimatorController.Attack(pBlendValue);
		   		}
				
				float currentCharacterBrainBonus = 0;
			   
			   	if(KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusType == UdCharacterSettings.CharacterBonusType.ZOMBIE_BRAINS_PER_HUMAN_INCREASE)
			   	{
			   		currentCharacterBrainBonus += KoSingletonPrefab<UdGameManager>.Instance.currentCharacterSettings.BonusAmount;
			   	}		   
			   
				// Gain = (per-human base + character bonus) × base multiplier × run bonus value.
				// For example, (10 + 5) × 1.5 × 2 = 45 brains, and the result is then capped at
				// 100.
				_currentBrains += (KoSingletonPrefab<UdGameManager>.Instance.Settings.PlayerSettings.ZombieBrainsGainedPerHuman + currentCharacterBrainBonus) * KoSingletonPrefab<UdPlayerData>.Instance.BaseBrainMultiplier * KoSingletonComponent<UdRunBonusManager>.Instance.GetBonusValueIfActive("zombie_brains");
				_currentBrains = Mathf.Min(_currentBrains, 100);
				KoSingletonComponent<UdHudManager>.Instance.ZombieBrainPulseAnimation();
		   }
		   
		   public void BrainMeterDrain()
		   {
			   _currentBrains -= KoSingletonPrefab<UdGameManager>.Instance.Settings.ZombieSettings.ZombieNearMissBrainMeterDrain;
			   // The floor of 1 means a near-miss drain alone never empties the meter; starvation
			   // only comes from the per-frame drain.
			   _currentBrains = Mathf.Clamp(_currentBrains, 1, 100);
			   KoSingletonComponent<UdHudManager>.Instance.ZombieBrainPulseAnimation();
		   }
		   
		   public void SplashZombie()
		   {
			   UdFxManager fxManager = KoSingletonComponent<UdFxManager>.Instance;
			   
			   if(fxManager == null)
			   {
				   return;   
			   }
			
			   Transform t = fxManager.SpawnSplashFx(_splashParticlePivot.position, _splashParticlePivot.eulerAngles);
			   // The splash effect is parented to the main camera, so it follows the view.
			   t.SetParent(Camera.main.transform);
		   }
		   
		   public void UseWeapon()
		   {
			    if(_weapon == null)
				{
					return;
				}
				
				_weapon.Hit();
				
				// Special weapons get no swipe animation. WeaponType 0 uses the one-handed set,
				// and any other value uses the two-handed set.
				if(!_weapon.IsSpecial)
				{
					if(_weapon.WeaponType == 0)
					{					   
						_oneHandedSwipeAttacks[_randomOnHandedSwipeAttacks.Next()].SetTrigger(TRIGGER_ATTACK);
					}
					else
					{
						_twoHandedSwipeAttacks[_randomTwoHandedSwipeAttacks.Next()].SetTrigger(TRIGGER_ATTACK);
					}
				}
		   }
		   
		   public void CheckWeapon()
		   {
			   if(_weapon == null)
				{
					return;
				}
				
				if(_weapon.IsBroken)
				{
					// Dropping a broken weapon grants invulnerability unless a gun is drawn.
					DropWeapon(true, true);
				}
		   }

		   private IEnumerator BeatenCooldown()
		   {		
			   yield return new WaitForSeconds(_beatenCooldown);
		   }
		   
		   public bool CanBeBeaten()
		   {
			   return !_beatenCooldownCoroutine.IsRunning;
		   }

		   public int GetSplineIndex()
		   {
			    EsSplineMover mover = KoSingletonComponent<EsLevelManager>.Instance.SplineMover;
			    int index = mover.TargetedSplineIndex;
			    
			    // A TargetedSplineIndex of int.MinValue means no lane change is pending, so the
			    // current spline is returned instead.
			    return index == int.MinValue ? mover.CurrentSplineIndex : index;
		   }
		   
		   public void DropGun(bool pCheckWeapon)
		   {		   
			KoSingletonComponent<UdHudManager>.Instance.GunPanel.SetActive(false);			   
			   
			   _hasGun = false;
			   _playerAnimatorController.DropWeapon();
			   _gun.gameObject.SetActive(false);
			   KoSingletonPrefab<UdGameManager>.Instance.ChangeWeapon(0);
			   
			   // With pCheckWeapon set, a melee weapon still held behind the gun is shown and
			   // reactivated.
			   if(pCheckWeapon && _weapon != null)
			   {
				   ActivateWeapon();
			   }
		   }
		   	
		   public void DrawGun(bool isShopping = false)
		   {
			   // Drawing works only during a run or at a checkpoint. With no ammo, the HUD shows 0
			   // and nothing else changes.
			   if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Run
			   || KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Checkpoint) 
			   {
				   if(_gun.CurrentAmmo <= 0)
				   {
					   KoSingletonComponent<UdHudManager>.Instance.UpdateAmmo(0);
					   return;
				   }
				
				   // _hasGun becomes true even when a held power-up or special weapon keeps the
				   // gun hidden below.
				   _hasGun = true;
				  
				   if(isShopping)
				   {
						KoSingletonComponent<UdHudManager>.Instance.GunPanel.SetActive(true);
						ActivateGun(isShopping);					   
				   }
				   else if(_weaponPowerUp == null && (_weapon == null || !_weapon.IsSpecial))
				   {
					   KoSingletonComponent<UdHudManager>.Instance.GunPanel.SetActive(true);
					   ActivateGun(isShopping);			
				   }
			   }
		   }
		      
		   public void ActivateGunForMenu()
		   {
			   UdGameManager manager = KoSingletonPrefab<UdGameManager>.Instance;

			   if(manager.currentGameState == E_GameState.Menu && manager.GameMode == E_GameMode.Human)
				{
					// The coroutine runs on the game manager and polls until the asynchronous gun
					// load has produced _gun.
					manager.StartCoroutine(WaitForGunThenActivateForMenu());   
				}
		   }
		   
		   private IEnumerator WaitForGunThenActivateForMenu()
		   {
				while (_gun == null) 
				{
					yield return new WaitForEndOfFrame ();
				}
				
				_gun.transform.SetParentAndResetTransform(_characterInfo.MenuHand);
				_gun.gameObject.SetActive(true);
		   }
		   
		   public void DeactivateGunForMenu()
		   {
			   if(KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.Menu)
				{
					// Moves the gun back to the gameplay hand so later DrawGun calls find it in
					// place.
					_gun.transform.SetParentAndResetTransform(_characterInfo.Hand);
					_gun.gameObject.SetActive(false);
				}
		   }
		   
		   private void ActivateGun(bool isShopping = false)
		   {
			   // The held weapon and power-up are dropped without invulnerability before the gun
			   // is shown.
			   if(_weapon != null)
			   {
				   DropWeapon(false, false);
			   }
			   
			   if(_weaponPowerUp != null)
			   {
					DropWeaponPowerUp(true, false);   
			   }
			   
			   _gun.gameObject.SetActive(true);
			   RuntimeAnimatorController animatorController = _gun.Pick(_characterInfo.GunCannon);
			   _playerAnimatorController.PickUpWeapon(animatorController, false, isShopping);
			   UdGameManager manager = KoSingletonPrefab<UdGameManager>.Instance;
			   manager.ChangeWeapon(_gun.Damages);
		   }
		   
		   private void DeactivateWeapon()
		   {
			   if(_weapon == null)
				{
					return;
				}
			   
			   _weapon.DeActivate();
			   _weapon.gameObject.SetActive(false); 
		   }
		   
		   public bool CanBeKilledBy(Collider pCollider)
		   {
			   // Rejecting colliders are disabled, so the same obstacle cannot hit again once the
			   // protection ends.
			   if(_currentHealth <= 0
			   || Invulnerable 
			   || KoSingletonPrefab<UdGameManager>.Instance.ObstacleInvunrability > 0)
			   {
				   pCollider.enabled = false;
				   return false;				   
			   }
			   
			   if(_weaponPowerUp != null && !_weaponPowerUp.CanBeKilledBy(pCollider))
			   {
				   pCollider.enabled = false;
				   return false;
			   }
			   
			   // An active gun or an empty hand means the collider can kill; otherwise the melee
			   // weapon decides.
			   return _gun.gameObject.activeInHierarchy || _weapon == null || _weapon.CanBeKilledBy(pCollider);
		   }
		   
		   public void RecoverHealth(int pAmount)
		   {
			   // The sum is capped at max health; with a max of 3 and a current 2, recovering 2
			   // gives 3.
			   _currentHealth = Mathf.Min(_health, _currentHealth += pAmount);
			   KoSingletonComponent<UdHudManager>.Instance.UpdateHealth(_currentHealth);
		   }
		   
		   public void Revive()
		   {
			   RevivingAudio = true;
				_currentHealth = _startHealth;
				KoSingletonComponent<UdHudManager>.Instance.UpdateHealth(_currentHealth);
				SetInvulnerable(InvulnerabilityType.Revive);
				_isDead = false;

			   // The bomb is spawned under the level's world parent and placed at the pool
			   // object's position before it is forced to explode.
			   UdBombshell bomb = _reviveExplosion.Spawn<UdBombshell>(KoSingletonComponent<EsLevelManager>.Instance.WorldParent, false);
			   bomb.transform.position = _reviveExplosion.transform.position;
			   bomb.ForceExplosion();
		   }
		
		   public void SetInvulnerable(InvulnerabilityType type)
		   {
				// Each type reads its own duration from gameplay settings, and any other type uses
				// the generic duration.
				switch (type)
				{
					case InvulnerabilityType.Shield: 	SetInvulnerable(KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.shieldInvulnerabilityDuration);		break;
					case InvulnerabilityType.Revive: 	SetInvulnerable(KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.reviveInvulnerabilityDuration);		break;
					case InvulnerabilityType.Weapon: 	SetInvulnerable(KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.weaponInvulnerabilityDuration);		break;
					default:							SetInvulnerable(KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.genericInvulnerabilityDuration);	break;
				}
		   }

		   public void SetInvulnerable(float seconds)
		   {
				bool flash = Invulnerable;
				// Keeps the longer of the two. With 1.5 seconds left, a request for 3 sets 3,
				// while a request for 0.5 keeps 1.5. The flash is started only when not already
				// invulnerable, so a single loop runs.
				_invulnerabilityRemaining = Mathf.Max(seconds, _invulnerabilityRemaining);
				if (!flash)
				{
					StartCoroutine(FlashInvulnerable());
				}
		   }

		   private IEnumerator FlashInvulnerable()
		   {
				float time = 0;
				// The timer is only decremented inside this loop, so invulnerability counts down
				// only while the coroutine runs. The mesh toggles roughly every 0.1 seconds and
				// ends visible, with the revive audio flag cleared.
				while (Invulnerable)
				{
					yield return new WaitForEndOfFrame();
					time += Time.deltaTime;
					_invulnerabilityRemaining -= Time.deltaTime;
					
					if (time > 0.1f)
					{
						_characterInfo.MeshRenderer.enabled = !_characterInfo.MeshRenderer.enabled;
						time = 0;
					}
				}
			  _characterInfo.MeshRenderer.enabled = true;
			  RevivingAudio = false;
		   }

		   public void BeginAttackFx()
		   {
		   	   // Attack effects apply only to a held melee weapon while the gun is hidden.
		   	   if(_weapon == null || _gun.gameObject.activeInHierarchy)
					{
						return;
					}
				
			   _weapon.BeginAttackFx();
		   }
		   
		   // ------------------------------------------------------- //
		   // WEAPON POWER UP
		   // ------------------------------------------------------- //
		
		   public void PickWeaponPowerUp(UdWeaponPowerUp pWeaponPowerUp)
		   {
			   Debug.Log("PICKING UP " + pWeaponPowerUp.PowerUpType);
			   // Everything held is dropped without invulnerability. An existing power-up is
			   // deactivated only when its type differs from the new one.
			   if(_weapon != null)
			   {
				   DropWeapon(false, false);
			   }
			   
			   if(_gun.gameObject.activeInHierarchy)
			   {
				   DropGun(false);
			   }
			   
			   if(_weaponPowerUp != null)
			   {
				   DropWeaponPowerUp(_weaponPowerUp.PowerUpType != pWeaponPowerUp.PowerUpType, false);
			   }
			   
			   _weaponPowerUp = pWeaponPowerUp;
			   _weaponPowerUp.PowerUpGO.SetActive(true);
			   
			// Vehicle power-ups attach to the player root and hide the character mesh; others go
			// into the hand.
			if(pWeaponPowerUp.isVehicleWeapon)
			{
				_weaponPowerUp.transform.parent = transform;
				_weaponPowerUp.transform.localPosition = Vector3.zero;
				_weaponPowerUp.transform.localRotation = Quaternion.identity;
				SetRendererEnabled(false);
			}
			else
			{
				_weaponPowerUp.transform.SetParentAndResetTransform(_characterInfo.Hand);
			}
			   
			   UdGameManager manager = KoSingletonPrefab<UdGameManager>.Instance;	   
			   _playerAnimatorController.PickUpWeapon(_weaponPowerUp.AnimatorController, false, manager.IsShopping);
			   // Power-ups always report damage 100.
			   manager.ChangeWeapon(100);
			   
			   KoEvents.DispatchEvent(WEAPON_POWERUP_PICKED_UP);
		   }
		   
		    /// <summary>
		    /// With pCheckGun false, the method returns after the animator reset, granting no
		    /// invulnerability and dispatching no dropped event. Otherwise, a shield power-up
		    /// grants the shield duration and other types grant the weapon duration, unless a gun
		    /// is drawn.
		    /// </summary>
		    public void DropWeaponPowerUp(bool pDeactivate, bool pCheckGun)
		   {
			   if(_weaponPowerUp == null)
				{
					return;
				}

			   E_PowerUpType type = _weaponPowerUp.PowerUpType;
			   _weaponPowerUp.Drop(pDeactivate);
			   _weaponPowerUp = null;
			   
			   _playerAnimatorController.DropWeapon();
				
			   if(!pCheckGun)
			   {
				   return;
			   }
			   
			   if(!_hasGun)
			   {	
			   		switch (type)
			   		{
		   		   		case E_PowerUpType.Shield:		SetInvulnerable(InvulnerabilityType.Shield);		break;
		   		   		default:						SetInvulnerable(InvulnerabilityType.Weapon);		break;
	   		   		}
				}
				
				KoEvents.DispatchEvent(WEAPON_POWERUP_DROPPED);
		   }
		   
		   public void EnterCheckpoint()
		   {
		   }
		   
		   /// <summary>
		   /// Reactivates whatever is held. The gun is reactivated based on _hasGun, not on whether
		   /// it is visible.
		   /// </summary>
		   public void ExitCheckpoint()
		   {
			   	if(_weapon != null)
			   	{
		   			_weapon.Activate();   
			   	}
			   	
			   	if(_weaponPowerUp != null)
			   	{
				   _weaponPowerUp.Activate();   
			   	}
			   	
			   	if(_hasGun)
			   	{
				   _gun.Activate();
			   	}
		   }

		   public void Turn()
		   {
			    // Runs the camera target's lane-offset reset with a 0.5 argument on this
			    // component.
			    StartCoroutine(_runCameraTarget.ResetChangeLaneOffset(0.5f));
		   }
		   
		   public void SetRendererEnabled(bool enabled)
		   {
			   // Toggles the whole mesh GameObject, not just the renderer that FlashInvulnerable
			   // blinks.
			   _characterInfo.MeshRenderer.gameObject.SetActive(enabled);
		   }		
	
		   /// <summary>
		   /// Lit only while titanium is held; Awake switches it off.
		   /// </summary>
		   [SerializeField]	private 	Light						_titaniumLight;
		   
		   
		   // ------------------------------------------------------- //
		   // 'BRAINS' METER FOR ZOMBIE MODE
		   // ------------------------------------------------------- //
			   
			[SerializeField] [Header("Zombie Mode Settings")]	float				_totalBrains;
															/// <summary>
															/// Starts full. EatHuman caps it at 100, and
															/// BrainMeterDrain clamps it to between 1 and 100.
															/// </summary>
															float				_currentBrains 								= 100f;
			[SerializeField]								float 				_brainsPerHuman;
   		   [SerializeField] 								EsCurveIncreaser	_brainDrain;
		
		   // ------------------------------------------------------- //
		   // VARIABLES
		   // ------------------------------------------------------- //
			
	   		   [SerializeField]	protected float						_beatenCooldown 							= 1.0f;
	   		   [SerializeField] protected float						_reviveImmortalityDuration					= 3.0f;	
			
			   /// <summary>
			   /// Placeholders until OnCharacterLoaded overwrites them from character settings.
			   /// </summary>
			   protected int 										_health										= 1;
			   protected int 										_startHealth								= 1;
			   protected int 										_currentHealth								= 1;
			   private float										_invulnerabilityRemaining;
			   protected 		bool								_revivingAudio;
			   protected string										_gunName;
			   protected UdGun 										_gun;
			   protected UdWeapon 									_weapon;
			   protected UdWeaponPowerUp 							_weaponPowerUp;
			   protected UdCharacterInfo							_characterInfo;
	   		   protected 	KoPlaylistedRandomList<int> 			_randomJump;
	   		   protected 	KoPlaylistedRandomList<int> 			_run;
			   protected	bool									_hasTitanium;
			   protected	bool									_hasShield;
			   /// <summary>
			   /// Wraps BeatenCooldown; its IsRunning state drives CanBeBeaten.
			   /// </summary>
			   private 		KoCoroutine 							_beatenCooldownCoroutine;			
			   protected	bool									_hasGun;			
			   protected	KoPlaylistedRandomNumber				_randomOnHandedSwipeAttacks;
			   protected	KoPlaylistedRandomNumber				_randomTwoHandedSwipeAttacks;
		   }
}
