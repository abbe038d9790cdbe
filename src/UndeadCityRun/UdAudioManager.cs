/*
 * Drives the game's sound from named events. Lookup arrays, filled in Awake, turn game enums
 * (button kinds, zombie, weapon, obstacle, van gun, shooter and human types, and environmental
 * sounds) into the clip names or audio-event variant names passed to the inherited KoAudioManager
 * playback methods. When RespondToEvents is set, Start registers the event listeners on KoEvents
 * and starts a coroutine. That coroutine waits for EsStaticData to finish loading, hands its sound
 * and voice lists to the base initializers, and only then runs base.Start. Each handler reads its
 * arguments by position from EventParamsInfo, so whoever raises an event must put the expected
 * types in the expected slots. Some handlers spawn pooled KoPooledSfx objects as emitters at an
 * enemy's or villager's position, and shared fields track the rising pitch of cash pickups and
 * whether the zombie ambient loop must resume after an ad.
 */
using UnityEngine;
using Quavarel;
using Quavarel.Managers;
using PrideLin;
using System.Collections;
using System.Collections.Generic;
using EndlessEngine;
using System;

namespace UndeadCityRun
{
    /// <summary>
    /// Extends KoAudioManager and uses its playback helpers, mixer, music cache and on/off flags.
    /// It only adds game-specific name mapping and event wiring.
    /// </summary>
    public class UdAudioManager : KoAudioManager
    {
        /// <summary>
        /// Each value's int is used as an index into buttonIds. None, TestVocals and TestZombie get
        /// no entry there, and OnButtonClick handles them itself before it reaches the array.
        /// </summary>
        public enum ButtonSound
        {
            None,
			Tap,
            Select,
            GoBack,
            Purchase,
            Reward,
            StartGame,
            ChangeCharacter,
            TestVocals,
            TestZombie
        }

        /// <summary>
        /// Each count comes from the number of names in its enum and sizes the matching lookup
        /// array below. An enum value is cast to int and used directly as an index, so every value
        /// used must lie between 0 and its enum's count minus one. The default 0-based numbering of
        /// Sound and ButtonSound meets this.
        /// </summary>
        public static readonly int SOUND_ENUM_LENGTH = Enum.GetNames(typeof(Sound)).Length;
        public static readonly int BUTTON_SOUND_ENUM_LENGTH = Enum.GetNames(typeof(ButtonSound)).Length;
        public static readonly int ZOMBIE_TYPE_LENGTH = Enum.GetNames(typeof(E_ZombieType)).Length;
        public static readonly int WEAPON_TYPE_LENGTH = Enum.GetNames(typeof(E_WeaponSound)).Length;
        public static readonly int VAN_GUN_TYPE_LENGTH = Enum.GetNames(typeof(E_MurderVanGunType)).Length;
        public static readonly int OBSTACLE_TYPE_LENGTH = Enum.GetNames(typeof(E_ObstacleSound)).Length;
        public static readonly int SHOOTER_TYPE_LENGTH = Enum.GetNames(typeof(E_ShooterType)).Length;
        public static readonly int HUMAN_TYPE_LENGTH = Enum.GetNames(typeof(E_HumanType)).Length;

        /// <summary>
        /// The int value of each member indexes environmentalFilenames. None has no file:
        /// HandleEnvironmentalAudio and EndEnvironmentalAudio test for it and do nothing rather
        /// than index the empty slot.
        /// </summary>
        public enum Sound
        {
            None,
            Car1,
            Car2,
            Truck1,
            Truck2,
            Lawnmower,
            Chainsaw,
            ShoppingCart,
            OfficeChair,
            WheelChair,
            Dolly,
            GuyOnDolly,
            Skates,
            FoodCart1,
            FoodCart2,
            Shuriken,
            ZombieBreath,
            ZombieAmbient
        }
        
        /// <summary>
        /// Event names shared with the code that raises them through KoEvents. Start registers some
        /// other events by literal strings instead of constants.
        /// </summary>
        public const string LOAD_LEVEL_AUDIO = "LOAD_LEVEL_AUDIO";
        public const string BUTTON_AUDIO = "BUTTON_AUDIO";
        public const string ENVIRONMENTAL_AUDIO = "ENVIRONMENTAL_AUDIO";
        public const string END_ENVIRONMENTAL_AUDIO = "END_ENVIRONMENTAL_AUDIO";
        public const string HIT_SCREEN = "HIT_SCREEN";
        public const string STEP_SOUND = "STEP_SOUND";
        public const string JUMP_SOUND = "JUMP_SOUND";
        public const string LAND_SOUND = "LAND_SOUND";
        public const string TURN_SOUND = "TURN_SOUND";
        public const string SLIDE_SOUND = "SLIDE_SOUND";
        public const string BEGIN_SPEED_SOUND = "BEGIN_SPEED_SOUND";
        public const string END_SPEED_SOUND = "END_SPEED_SOUND";
        public const string BEGIN_MURDER_VAN_SOUND = "BEGIN_MURDER_VAN_SOUND";
        public const string END_MURDER_VAN_SOUND = "END_MURDER_VAN_SOUND";
        public const string COUNT_DOWN_SOUND = "COUNT_DOWN_SOUND";
        public const string SAVE_ME_COUNT_DOWN = "SAVE_ME_COUNT_DOWN";
        public const string RUN_BONUS_AQUIRED = "RUN_BONUS_AQUIRED";
        public const string NUMBER_SPIN = "NUMBER_SPIN";
        public const string END_GAME_COMPLETE = "END_GAME_COMPLETE";

        /// <summary>
        /// Player gun names. OnEnemyHit compares BAZOOKA, CROSSBOW and TRASH_CAN against
        /// Character.GunName, so they must match those names character for character. BAZOOKA also
        /// serves as the variant for both shooter types.
        /// </summary>
        public const string BAZOOKA = "Bazooka";
        public const string CROSSBOW = "Crossbow";
        public const string LASER_GUN = "Laser Gun";
        public const string MACHINE_GUN = "Machine Gun";
        public const string NAIL_GUN = "Nail Gun";
        public const string REVOLVER = "Revolver";
        public const string SHOTGUN = "Shotgun";
        public const string SHURIKEN = "Shuriken";
        public const string PUCK = "Puck";
        public const string FLAMETHROWER = "Flamethrower";
        public const string SCALPEL = "Scalpel";
        public const string TRASH_CAN = "Trash Can";

        /// <summary>
        /// Variant names for the murder van's mounted guns, copied into vanGunTypes and used by
        /// OnVanGunFired as the GunFired variant.
        /// </summary>
        public const string CANNON = "Cannon";
        public const string COIL_GUN = "Coil Gun";
        public const string FIRE_CANNON = "Fire Cannon";
        public const string FLAME_THROWER = "Flame Thrower";
        public const string GATLING_GUN = "Gatling Gun";
        public const string MOUNTED_MACHINE_GUN = "Mounted Machine Gun";

        /// <summary>
        /// Level ids that LoadLevelAudio switches on. Any other id falls through to the default
        /// case, which logs a warning and keeps the main game track.
        /// </summary>
        public const string BOOMBOX = "BoomBox";

        public const string MAIN_MENU = "MainMenu";
        public const string MAIN_GAME = "MainGame";

        /// <summary>
        /// Snapshot names looked up with mainMixer.FindSnapshot. Every call here transitions with
        /// time 0, so each switch takes effect at once.
        /// </summary>
        public const string REGULAR_SNAPSHOT = "Regular";
        public const string ZOMBIE_SNAPSHOT = "Zombie";
        public const string SPEED_SNAPSHOT = "Speed";
        public const string VAN_SNAPSHOT = "Van";

        /// <summary>
        /// Mixer group names that can be passed as the last argument of PlayAudioEvent.
        /// OnEnemyReadies sends zombies to ENEMY_MIXER and OnShooterShot sends shooters to
        /// RANGED_MIXER.
        /// </summary>
        public const string VOICE_MIXER = "Voice";
        public const string FEET_MIXER = "Feet";
        public const string RANGED_MIXER = "Ranged";
        public const string MELEE_MIXER = "Melee";
        public const string ENEMY_MIXER = "Enemy";
        public const string OBSTACLE_MIXER = "Obstacle";
        public const string POWERUP_MIXER = "Powerup";
        public const string UI_MIXER = "UI";

        /// <summary>
        /// Rolloff values passed to the 3D playback calls. Most player-side sounds use 60, while
        /// the van's guns in OnVanGunFired use 90.
        /// </summary>
        public const float DEFAULT_PLAYER_ROLLOFF = 60;
        public const float DEFAULT_ENEMY_ROLLOFF = 90;

        /// <summary>
        /// Length in seconds of a cash-pickup streak. CoinPitcher counts it down by Time.deltaTime,
        /// and each pickup inside the streak resets it to this value.
        /// </summary>
        const float MAX_PITCH_COOLDOWN = 4;

        /// <summary>
        /// Pool of KoPooledSfx objects. Handlers spawn one per positional sound and move it to
        /// where the sound should come from, such as a zombie or villager.
        /// </summary>
        [SerializeField]
        KoPool _soundPool;
        public KoPool SoundPool { get { return _soundPool; } }

        /// <summary>
        /// Lookup tables indexed by enum value and filled by LoadEnvironmentalArray. Any slot it
        /// does not assign stays null, for example buttonIds for None and the two test buttons, and
        /// environmentalFilenames for Sound.None.
        /// </summary>
        string[] environmentalFilenames = new string[SOUND_ENUM_LENGTH];
        string[] buttonIds = new string[BUTTON_SOUND_ENUM_LENGTH];
        string[] zombieTypes = new string[ZOMBIE_TYPE_LENGTH];
        string[] weaponTypes = new string[WEAPON_TYPE_LENGTH];
        string[] vanGunTypes = new string[VAN_GUN_TYPE_LENGTH];
        string[] obstacleTypes = new string[OBSTACLE_TYPE_LENGTH];
        string[] shooterTypes = new string[SHOOTER_TYPE_LENGTH];
        string[] humanTypes = new string[HUMAN_TYPE_LENGTH];

        /// <summary>
        /// State shared between OnCashPickup and CoinPitcher. pitchIsIncreasing is true while a
        /// streak's cooldown is running, and pitchCooldown is the time left before the streak ends.
        /// </summary>
        float pitchCooldown;
        bool pitchIsIncreasing;

        /// <summary>
        /// When false, Start registers no listeners and does not start the loading coroutine, so
        /// the base Start is not run from this class either.
        /// </summary>
        [SerializeField]
        bool RespondToEvents = true;

        /// <summary>
        /// Semitone step for the next cash pickup. It is raised by 1 per pickup during a streak up
        /// to 15 and set to 1 when a streak ends. It is 0 only before the first streak has
        /// finished.
        /// </summary>
        int toneToPlay = 0;
        bool playingAmbiance;
        /// <summary>
        /// Latest tilt flags stored by OnMurderVanTurn from the tiltingUpdate event.
        /// </summary>
        bool turnedRight, turnedLeft;
        /// <summary>
        /// Set on ad start to the result of stopping the zombie ambient loop. OnAdEnded replays
        /// that loop only when this is true, then clears it.
        /// </summary>
        bool zombiesChasing;

        /// <summary>
        /// The lookup arrays are filled before base.Awake runs. Start, where the listeners are
        /// registered, runs after Awake, so every handler finds the tables already populated.
        /// </summary>
        protected override void Awake()
        {
            LoadEnvironmentalArray();
            base.Awake();
        }

        /// <summary>
        /// Fills the enum-to-name tables. Each name must match the clip or voice-event variant
        /// known to the audio data loaded in WaitForPersistentDataLoaded, or playback has nothing
        /// to find.
        /// </summary>
        private void LoadEnvironmentalArray()
        {
            // Only the plain click kinds get clip names. OnButtonClick returns on None and handles
            // TestVocals and TestZombie before it indexes this array.
            buttonIds[(int)ButtonSound.Tap] = "UI_Confirm";
            buttonIds[(int)ButtonSound.Select] = "ButtonForwardMN_04";
            buttonIds[(int)ButtonSound.GoBack] = "ButtonBackwardMN_03";
            buttonIds[(int)ButtonSound.Purchase] = "FE_CharBuy_Unlocked_ST_02";
            buttonIds[(int)ButtonSound.Reward] = "Button_generic_06";
            buttonIds[(int)ButtonSound.StartGame] = "Play_button_04";
            buttonIds[(int)ButtonSound.ChangeCharacter] = "FE_CharSelect_FlyInScroll_MN_01";

            zombieTypes[(int)E_ZombieType.Regular] = "Regular Zombie";
            zombieTypes[(int)E_ZombieType.Runner] = "Runner Zombie";
            zombieTypes[(int)E_ZombieType.Tall] = "Tall Zombie";
            zombieTypes[(int)E_ZombieType.Armor] = "Armor Zombie";
            zombieTypes[(int)E_ZombieType.Shooter] = "Shooter Zombie";
            zombieTypes[(int)E_ZombieType.Fly] = "Flying Zombie";
            zombieTypes[(int)E_ZombieType.Crawler] = "Crawler Zombie";

            // The Default slots of weapons and obstacles use DEFAULT_CHARACTER. OnObstacleHit and
            // OnEnemyHit also start from that name when no specific type is found.
            weaponTypes[(int)E_WeaponSound.Default] = DEFAULT_CHARACTER;
            weaponTypes[(int)E_WeaponSound.Wood] = "Wood Weapon";
            weaponTypes[(int)E_WeaponSound.HollowMetal] = "Hollow Metal Weapon";
            weaponTypes[(int)E_WeaponSound.SolidMetal] = "Solid Metal Weapon";
            weaponTypes[(int)E_WeaponSound.LightMetal] = "Light Metal Weapon";
            weaponTypes[(int)E_WeaponSound.Glass] = "Glass Weapon";
            weaponTypes[(int)E_WeaponSound.Plastic] = "Plastic Weapon";
            weaponTypes[(int)E_WeaponSound.Rubber] = "Rubber Weapon";
            weaponTypes[(int)E_WeaponSound.Chainsaw] = "Chainsaw Weapon";
            weaponTypes[(int)E_WeaponSound.ShoppingCart] = "Shopping Cart";
            weaponTypes[(int)E_WeaponSound.Lawnmower] = "Lawnmower Weapon";
            weaponTypes[(int)E_WeaponSound.OfficeChair] = "Office Chair Weapon";
            weaponTypes[(int)E_WeaponSound.Wheelchair] = "Wheelchair Weapon";
            weaponTypes[(int)E_WeaponSound.Trophy] = "Trophy Weapon";
            weaponTypes[(int)E_WeaponSound.Crowbar] = "Crowbar Weapon";
            weaponTypes[(int)E_WeaponSound.Weight] = "Weight Weapon";
            weaponTypes[(int)E_WeaponSound.Lamp] = "Lamp Weapon";
            weaponTypes[(int)E_WeaponSound.Guitar] = "Guitar Weapon";
            weaponTypes[(int)E_WeaponSound.Rollingpin] = "Rollingpin Weapon";
            weaponTypes[(int)E_WeaponSound.Cloth] = "Cloth Weapon";
            weaponTypes[(int)E_WeaponSound.Blade] = "Blade Weapon";
            weaponTypes[(int)E_WeaponSound.Tennis] = "Tennis Weapon";
            weaponTypes[(int)E_WeaponSound.ElectricGuitar] = "Electric Guitar Weapon";
            weaponTypes[(int)E_WeaponSound.Cactus] = "Cactus Weapon";
            weaponTypes[(int)E_WeaponSound.Mallet] = "Mallet Weapon";
            weaponTypes[(int)E_WeaponSound.Trombone] = "Trombone Weapon";
            weaponTypes[(int)E_WeaponSound.Sledge] = "Sledge Weapon";
            weaponTypes[(int)E_WeaponSound.Mailbox] = "Mailbox Weapon";

            // The van gun slots reuse the constants above, so OnVanGunFired plays the same variant
            // names that are defined there.
            vanGunTypes[(int)E_MurderVanGunType.Cannon] = CANNON;
            vanGunTypes[(int)E_MurderVanGunType.CoilGun] = COIL_GUN;
            vanGunTypes[(int)E_MurderVanGunType.FireCannon] = FIRE_CANNON;
            vanGunTypes[(int)E_MurderVanGunType.Flamethrower] = FLAME_THROWER;
            vanGunTypes[(int)E_MurderVanGunType.GatlingGun] = GATLING_GUN;
            vanGunTypes[(int)E_MurderVanGunType.MountedMachineGun] = MOUNTED_MACHINE_GUN;

            obstacleTypes[(int)E_ObstacleSound.Default] = DEFAULT_CHARACTER;
            obstacleTypes[(int)E_ObstacleSound.Cement] = "Cement Obstacle";
            obstacleTypes[(int)E_ObstacleSound.Metal] = "Metal Obstacle";
            obstacleTypes[(int)E_ObstacleSound.Vehicle] = "Vehicle Obstacle";
            obstacleTypes[(int)E_ObstacleSound.Wood] = "Wood Obstacle";
            obstacleTypes[(int)E_ObstacleSound.Barrel] = "Barrel Obstacle";

            // Sound.None is left unassigned. Car and truck entries are pass-by clips, and most of
            // the others are loop clips meant to run persistently on their object.
            environmentalFilenames[(int)Sound.Car1] = "Vehicle_Car_By_01";
            environmentalFilenames[(int)Sound.Car2] = "Vehicle_Car_By_02";
            environmentalFilenames[(int)Sound.Truck1] = "Vehicle_Truck_By_01";
            environmentalFilenames[(int)Sound.Truck2] = "Vehicle_Truck_By_02";
            environmentalFilenames[(int)Sound.Chainsaw] = "Weapon_Chainsaw_Loop_02";
            environmentalFilenames[(int)Sound.Lawnmower] = "Weapon_Lawnmower_Loop_02";
            environmentalFilenames[(int)Sound.ShoppingCart] = "Weapon_ShoppingCart_Loop_01";
            environmentalFilenames[(int)Sound.OfficeChair] = "Weapon_Officechair_Loop_01";
            environmentalFilenames[(int)Sound.WheelChair] = "Weapon_Wheelchair_Loop_01";
            environmentalFilenames[(int)Sound.Dolly] = "PowUp_FridgeDolly_Loop_01";
            environmentalFilenames[(int)Sound.GuyOnDolly] = "Char_Vox_GaggedGuyOnDolly_Multi_01";
            environmentalFilenames[(int)Sound.Skates] = "PowUp_Skate_Loop_01";
            environmentalFilenames[(int)Sound.FoodCart1] = "Weapon_FoodCart_Loop_01";
            environmentalFilenames[(int)Sound.FoodCart2] = "Weapon_FoodCart_Loop_02";
            environmentalFilenames[(int)Sound.Shuriken] = "Weapon_Shuriken_Flying_01";
            environmentalFilenames[(int)Sound.ZombieBreath] = "Vox_Zombie_Run_Breath_Loop_01";
            environmentalFilenames[(int)Sound.ZombieAmbient] = "Vox_Zombie_Ambient_Loop_01";

            // Both shooter types map to the same name, so OnShooterShot plays the Bazooka GunFired
            // variant for either one.
            shooterTypes[(int)E_ShooterType.Bazooka] = BAZOOKA;
            shooterTypes[(int)E_ShooterType.RPG] = BAZOOKA;

            // Only Boy and Girl are mapped. OnHumanEaten and OnHumanFlees fall back to Boy when
            // the villager has no UdHumanMeat component.
            humanTypes[(int)E_HumanType.Boy] = "Human Male";
            humanTypes[(int)E_HumanType.Girl] = "Human Female";
        }

        /// <summary>
        /// Each listener is registered with this component as owner. The base Start is not called
        /// here: it runs from the coroutine once the audio data exists. If RespondToEvents is
        /// false, neither the listeners nor the base Start run from this override.
        /// </summary>
        protected override void Start()
        {
            if (RespondToEvents)
            {
                KoEvents.RegisterEventListener(LOAD_LEVEL_AUDIO, this, LoadLevelAudio);
                KoEvents.RegisterEventListener(BUTTON_AUDIO, this, OnButtonClick);
                KoEvents.RegisterEventListener(RUN_BONUS_AQUIRED, this, OnRunBonus);
                KoEvents.RegisterEventListener(NUMBER_SPIN, this, OnNumberSpin);
                KoEvents.RegisterEventListener(END_GAME_COMPLETE, this, OnEndGameComplete);
                KoEvents.RegisterEventListener("PLAYER_CRASHED", this, OnObstacleHit);
                KoEvents.RegisterEventListener("PLAYER_EATEN", this, OnPlayerAttacked);
                KoEvents.RegisterEventListener("ENEMY_DAMAGED", this, OnEnemyHit);
                KoEvents.RegisterEventListener("ENEMY_READIES", this, OnEnemyReadies);
                KoEvents.RegisterEventListener("HUMAN_EATEN", this, OnHumanEaten);
                KoEvents.RegisterEventListener("HUMAN_FLEES", this, OnHumanFlees);
                KoEvents.RegisterEventListener("WEAPON_FIRES", this, OnGunFired);
                KoEvents.RegisterEventListener("VAN_WEAPON_FIRES", this, OnVanGunFired);
                KoEvents.RegisterEventListener("WEAPON_AQUIRED", this, OnWeaponPickup);
                KoEvents.RegisterEventListener("POWERUP_AQUIRED", this, OnPowerupPickup);
                KoEvents.RegisterEventListener("SCORE_MULTIPLIER_INCREASE", this, OnScoreMultiplierIncrease);
                KoEvents.RegisterEventListener("SPECIAL_WEAPON_AQUIRED", this, OnSpecialWeaponPickup);
                KoEvents.RegisterEventListener("RESOURCE_AQUIRED", this, OnResourcePickup);
                KoEvents.RegisterEventListener("CASH_AQUIRED", this, OnCashPickup);
                KoEvents.RegisterEventListener("PICKUP_IGNORED", this, OnPickupIgnored);
                KoEvents.RegisterEventListener(HIT_SCREEN, this, OnHitScreen);
                KoEvents.RegisterEventListener("SHOOTER_SHOT", this, OnShooterShot);
                KoEvents.RegisterEventListener(BEGIN_SPEED_SOUND, this, OnBeginSpeedSound);
                KoEvents.RegisterEventListener(END_SPEED_SOUND, this, OnEndSpeedSound);
                KoEvents.RegisterEventListener(BEGIN_MURDER_VAN_SOUND, this, OnBeginMurderVanSound);
                KoEvents.RegisterEventListener(END_MURDER_VAN_SOUND, this, OnEndMurderVanSound);
                KoEvents.RegisterEventListener("tiltingUpdate", this, OnMurderVanTurn);
                KoEvents.RegisterEventListener(COUNT_DOWN_SOUND, this, OnCountDown);
                KoEvents.RegisterEventListener(SAVE_ME_COUNT_DOWN, this, OnSaveMeCountDown);
                KoEvents.RegisterEventListener(STEP_SOUND, this, OnStep);
                KoEvents.RegisterEventListener(JUMP_SOUND, this, OnJump);
                KoEvents.RegisterEventListener(LAND_SOUND, this, OnLand);
                KoEvents.RegisterEventListener(TURN_SOUND, this, OnTurn);
                KoEvents.RegisterEventListener(SLIDE_SOUND, this, OnSlide);
                KoEvents.RegisterEventListener(ENVIRONMENTAL_AUDIO, this, HandleEnvironmentalAudio);
                KoEvents.RegisterEventListener(END_ENVIRONMENTAL_AUDIO, this, EndEnvironmentalAudio);
                KoEvents.RegisterEventListener("AdStarted", this, OnAdStarted);
                KoEvents.RegisterEventListener("AdEnded", this, OnAdEnded);

                // Defers the rest of start-up until the static data is ready, because the
                // initializers below need the sound and voice lists.
                StartCoroutine(WaitForPersistentDataLoaded());
            }
        }

        /// <summary>
        /// Polls DataLoaded once per frame, at the end of the frame. If the flag never becomes
        /// true, the coroutine keeps looping, and neither the audio initialization nor base.Start
        /// happens.
        /// </summary>
        IEnumerator WaitForPersistentDataLoaded()
        {
            while (!KoSingletonManager<EsStaticData>.Instance.DataLoaded)
            {
                yield return new WaitForEndOfFrame();
            }

            // The sound list and the voice-event list must both be loaded before base.Start, which
            // is why base.Start is the last step.
            initializeAudio(KoSingletonManager<EsStaticData>.Instance.SoundDB.SoundList);
            initializeVoices(KoSingletonManager<EsStaticData>.Instance.VOEventDB.VOEventList);

            base.Start();
        }

        /// <summary>
        /// Slot 0 holds the level id. The id picks the music track and, for the Boombox id, the
        /// forced-boombox flag. Nothing else changes when the chosen track equals cachedMusicId.
        /// For example, loading MainGame while the main mix is already cached skips the fade, the
        /// dispatcher start and the snapshot switch alike.
        /// </summary>
        public void LoadLevelAudio(EventParamsInfo epi)
        {
            string levelId = epi.GetObjectAtIndex<string>(0);
            string newMusicId = "UDC_01_Main_Expand_Mix_04F";
            bool forceBoomboxMusic = false;

            switch (levelId)
            {
                case BOOMBOX:
                    newMusicId = "PowUp_Boombox_LoopFX_ST_02";
                    forceBoomboxMusic = true;
                    break;
                case MAIN_MENU:
                    // The start-game click plays on the menu only when some track is already
                    // cached, so the very first load of the menu is silent apart from the drone.
                    if(!string.IsNullOrEmpty(cachedMusicId))
                    {
                        Play2DAudioOneShot(buttonIds[(int)ButtonSound.StartGame], 0, null, null, string.Empty);
                    }
                    newMusicId = "UDC_Music_Drone_Intro_Loop_01";
                    break;
                case MAIN_GAME:
                    newMusicId = "UDC_01_Main_Expand_Mix_04F";
                    break;
                default:
                    Debug.LogWarning(logPrefix + " Unknown level: " + levelId + ", using default music.");
                    break;
            }

            // Boombox music skips the dispatcher and snapshot steps entirely and keeps the current
            // snapshot. Other tracks choose the Zombie or Regular snapshot from the game mode.
            if(newMusicId != cachedMusicId)
            {
                FadeInMusic(newMusicId, forceBoomboxMusic);
                if (!forceBoomboxMusic)
                {
                    // In zombie mode, every UdAudioDispatcher on the player character is started
                    // before the switch to the Zombie snapshot.
                    if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
                    {
                        GameObject target = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
                        UdAudioDispatcher[] audioList = target.GetComponents<UdAudioDispatcher>();

                        if (audioList != null)
                        {
                            for (int i = 0; i < audioList.Length; i++)
                            {
                                audioList[i].StartAudio();
                            }
                        }

                        mainMixer.FindSnapshot(ZOMBIE_SNAPSHOT).TransitionTo(0);
                    }
                    else
                    {
                        mainMixer.FindSnapshot(REGULAR_SNAPSHOT).TransitionTo(0);
                    }
                }
            }
        }

        /// <summary>
        /// Argument layout: 0 object, 1 Sound, 2 persistent, 4 exclude-from-persistent-stops, 5 a
        /// float, 6 and 7 timer flag and value, 8 and 9 rolloff flag and value, 10 to 12 volume
        /// flag, volume and max volume, 13 mixer name. Slot 3 is not read here.
        /// </summary>
        private void HandleEnvironmentalAudio(EventParamsInfo epi)
        {
            GameObject attachedObject = epi.GetObjectAtIndex<GameObject>(0);
            int environmentalSound = (int)epi.GetObjectAtIndex<Sound>(1);
            bool persistent = epi.GetObjectAtIndex<bool>(2);
            bool excludeFromPersistentStops = epi.GetObjectAtIndex<bool>(4);
            float spatialBlend = epi.GetObjectAtIndex<float>(5);
            bool overrideTimer = epi.GetObjectAtIndex<bool>(6);
            float timerValue = epi.GetObjectAtIndex<float>(7);
            bool overrideRolloff = epi.GetObjectAtIndex<bool>(8);
            float rolloff = epi.GetObjectAtIndex<float>(9);
            bool overrideVolume = epi.GetObjectAtIndex<bool>(10);
            float volume = epi.GetObjectAtIndex<float>(11);
            float maxVolume = epi.GetObjectAtIndex<float>(12);
            string mixerType = epi.GetObjectAtIndex<string>(13);

            // Each override flag turns its value into an argument only when set. For example,
            // overrideTimer false sends a null timer, and overrideRolloff false sends the default
            // 60.
            float? timer = overrideTimer ? timerValue : (float?)null;
            // When excludeFromPersistentStops is set, the float from slot 5 is passed as the
            // extension timer. Otherwise null is passed.
            float? extensionTimer = excludeFromPersistentStops ? spatialBlend : (float?)null;
            float rolloffToUse = overrideRolloff ? rolloff : DEFAULT_PLAYER_ROLLOFF;

            // Sound.None is skipped because its filename slot is null.
            if(environmentalSound != (int)Sound.None)
            {
                Play3DAudio(environmentalFilenames[environmentalSound], attachedObject, rolloffToUse, persistent, 0, timer, extensionTimer, mixerType, overrideVolume, volume, maxVolume);
            }
        }

        /// <summary>
        /// Uses a different layout from the start event: 0 object, 1 Sound, 2 persistent, 3 fade
        /// duration, 4 delay. Only persistent sounds are stopped here. A non-persistent request
        /// does nothing, and the clip is left to finish by itself.
        /// </summary>
        private void EndEnvironmentalAudio(EventParamsInfo epi)
        {
            // The AudioSources are collected from the object the sound was attached to, so the
            // same object must be passed to both the start event and the end event.
            AudioSource[] audioSources = epi.GetObjectAtIndex<GameObject>(0).GetComponents<AudioSource>();
            int environmentalSound = (int)epi.GetObjectAtIndex<Sound>(1);
            bool persistent = epi.GetObjectAtIndex<bool>(2);
            float duration = epi.GetObjectAtIndex<float>(3);
            float delay = epi.GetObjectAtIndex<float>(4);

            if (environmentalSound != (int)Sound.None && persistent)
            {
                Stop3DLoop(environmentalFilenames[environmentalSound], audioSources, duration, delay);
            }
        }

        /// <summary>
        /// The button kind is read from slot 1. The two test kinds play voice events on the player
        /// character instead of a click, and every other kind except None plays the clip stored in
        /// buttonIds.
        /// </summary>
        private void OnButtonClick(EventParamsInfo epi)
        {
            ButtonSound buttonSoundType = epi.GetObjectAtIndex<ButtonSound>(1);

            switch(buttonSoundType)
			{
                case ButtonSound.None:
                    break;
                case ButtonSound.TestVocals:
                    PlayAudioEvent(
                        "PlayerAttack",
                        KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                        0,
                        true,
                        KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject,
                        DEFAULT_PLAYER_ROLLOFF
                    );
                    break;
                case ButtonSound.TestZombie:
                    // Uses whichever zombie type has int value 0 as the test variant.
                    PlayAudioEvent(
                        "ZombieAttack",
                        zombieTypes[0],
                        0.2f,
                        true,
                        KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject,
                        DEFAULT_PLAYER_ROLLOFF
                    );
                    break;
                default:
                    Play2DAudioOneShot(buttonIds[(int)buttonSoundType], 0, null, null, string.Empty);
                    break;
            }
        }


        /// <summary>
        /// Ignores its arguments and always plays the same powerup clip as a 2D one-shot.
        /// </summary>
        private void OnRunBonus(EventParamsInfo epi)
        {
            Play2DAudioOneShot("sfx_pickup_powerup_pickup", 0, null, null, string.Empty);
        }

        /// <summary>
        /// Slot 0 holds an integer step, which semiTonalStep turns into the pitch of the spin tick.
        /// A caller can raise the step on each tick to make the sound climb.
        /// </summary>
        private void OnNumberSpin(EventParamsInfo epi)
        {
            int tone = epi.GetObjectAtIndex<int>(0);
            float? pitch = semiTonalStep(tone);

            Play2DAudioOneShot("number_spin", 0, pitch, null, string.Empty);
        }

        private void OnEndGameComplete(EventParamsInfo epi)
        {
            Play2DAudioOneShot("end_game_complete", 0, null, null, string.Empty);
        }

        /// <summary>
        /// Slots hold the obstacle, the object the sound plays on, and whether the player crashed.
        /// The obstacle's UdObstacleAudio picks the hit variant, and DEFAULT_CHARACTER is used when
        /// the obstacle has none. The handler returns before reading anything when sfxOn is false.
        /// </summary>
        private void OnObstacleHit(EventParamsInfo epi)
        {
            if (!sfxOn)
            {
                return;
            }

            GameObject obstacle = epi.GetObjectAtIndex<GameObject>(0);
            GameObject target = epi.GetObjectAtIndex<GameObject>(1);
            bool playerCrashed = epi.GetObjectAtIndex<bool>(2);
            string obstacleName = DEFAULT_CHARACTER;

            UdObstacleAudio udObstacleAudio = obstacle.GetComponent<UdObstacleAudio>();

            if (udObstacleAudio != null)
            {
                obstacleName = obstacleTypes[(int)udObstacleAudio.obstacleSound];
            }

            PlayAudioEvent(
                "HitObstacle",
                obstacleName,
                0,
                true,
                target,
                DEFAULT_PLAYER_ROLLOFF
            );

            // A Riot Shield hit is layered on top of the obstacle hit while the character has a
            // shield or the game is in the MurderVan state.
            if(KoSingletonPrefab<UdGameManager>.Instance.Character.HasShield || KoSingletonPrefab<UdGameManager>.Instance.currentGameState == E_GameState.MurderVan)
            {
                PlayAudioEvent(
                    "HitObstacle",
                    "Riot Shield",
                    0,
                    true,
                    target,
                    DEFAULT_PLAYER_ROLLOFF
                );
            }

            // On a crash, the character's crash voice plays, and every UdAudioDispatcher on the
            // target is stopped. This is the counterpart of the StartAudio calls in LoadLevelAudio
            // and OnWeaponPickup.
            if (playerCrashed)
            {
                PlayAudioEvent(
                    "PlayerCrash",
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                    0.1f,
                    true,
                    target,
                    DEFAULT_PLAYER_ROLLOFF
                );

                UdAudioDispatcher[] audioList = target.GetComponents<UdAudioDispatcher>();

                if (audioList != null)
                {
                    for (int i = 0; i < audioList.Length; i++)
                    {
                        audioList[i].StopAudio();
                    }
                }

            }
        }
        
        /// <summary>
        /// Slots hold the zombie, the player and a game-over flag. The fall sound plays on the
        /// player. The attack voice plays from a pooled emitter placed at the zombie's position at
        /// the moment of the bite.
        /// </summary>
        private void OnPlayerAttacked(EventParamsInfo epi)
        {
            if (!sfxOn)
            {
                return;
            }

            UdZombie zombie = epi.GetObjectAtIndex<UdZombie>(0);
            UdPlayerCharacter target = epi.GetObjectAtIndex<UdPlayerCharacter>(1);
            bool gameOver = epi.GetObjectAtIndex<bool>(2);

            KoPooledSfx zombieSFX = SoundPool.Spawn<KoPooledSfx>(null);
            zombieSFX.SetPosition(zombie.transform.position, Vector3.zero);

            PlayAudioEvent(
                "ZombieFall",
                zombieTypes[(int)zombie.ZombieType],
                0,
                true,
                target.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );

            PlayAudioEvent(
                "ZombieAttack",
                zombieTypes[(int)zombie.ZombieType],
                0.2f,
                true,
                zombieSFX.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );

            // Game over adds the feast clip on the zombie and the character's death voice.
            // Otherwise only the hurt voice plays.
            if (gameOver)
            {
                Play3DAudio("Vox_Zombie_Feast_01", zombie.gameObject, DEFAULT_PLAYER_ROLLOFF, false, 0.5f);

                PlayAudioEvent(
                    "PlayerDie",
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                    0.1f,
                    true,
                    target.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
                );
            }
            else
            {
                PlayAudioEvent(
                    "PlayerHurt",
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                    0.1f,
                    true,
                    target.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
                );
            }

        }

        /// <summary>
        /// Slots hold the zombie, the hit target and the damage type. Each damage type adds its own
        /// impact layers. After the switch, for every damage type, a hurt voice and a pain voice
        /// play from two pooled emitters at the zombie's position. For example, a non-special
        /// shopping-cart hit without titanium plays five events: PlayerAttack, the Chainsaw hit,
        /// the Shopping Cart hit, ZombieHurt and ZombiePain.
        /// </summary>
        private void OnEnemyHit(EventParamsInfo epi)
        {
            if (!sfxOn)
            {
                return;
            }

            UdZombie zombie = epi.GetObjectAtIndex<UdZombie>(0);
            GameObject target = epi.GetObjectAtIndex<GameObject>(1);
            E_DamageType damageType = epi.GetObjectAtIndex<E_DamageType>(2);
            string weaponType = DEFAULT_CHARACTER;
            switch (damageType)
            {
                case E_DamageType.Weapon:
                    // The zombie's LastWeaponDamage supplies both the weapon sound used to pick
                    // the hit variant and the flag that decides whether the player's attack voice
                    // is added.
                    weaponType = weaponTypes[(int)zombie.LastWeaponDamage.WeaponAudio];

                    if (!zombie.LastWeaponDamage.IsSpecial)
                    {
                        PlayAudioEvent(
                            "PlayerAttack",
                            KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                            0,
                            true,
                            target,
                            DEFAULT_PLAYER_ROLLOFF
                        );
                        if (KoSingletonPrefab<UdGameManager>.Instance.Character.HasTitanium)
                        {
                            PlayAudioEvent(
                                "WeaponHit",
                                "Titanium Weapon",
                                0,
                                true,
                                target,
                                DEFAULT_PLAYER_ROLLOFF
                            );
                        }
                    }
                    // Shopping-cart hits also play the Chainsaw Weapon hit variant, before the
                    // cart's own hit sound.
                    if (zombie.LastWeaponDamage.WeaponAudio == E_WeaponSound.ShoppingCart)
                    {
                        string sound = weaponTypes[(int)E_WeaponSound.Chainsaw];

                        PlayAudioEvent(
                            "WeaponHit",
                            sound,
                            0,
                            true,
                            target,
                            DEFAULT_PLAYER_ROLLOFF
                        );
                    }
                    
                    PlayAudioEvent(
                        "WeaponHit",
                        weaponType,
                        0,
                        true,
                        target,
                        DEFAULT_PLAYER_ROLLOFF
                    );

                    break;
                case E_DamageType.Bullet:
                    // The bazooka impact plays only for the Bazooka, Crossbow and Trash Can guns,
                    // and only while the boombox object is inactive, RevivingAudio is off and the
                    // game is not in the MurderVan state. It uses a fixed rolloff of 30.
                    if (KoSingletonPrefab<UdGameManager>.Instance.Character.GunName == BAZOOKA || KoSingletonPrefab<UdGameManager>.Instance.Character.GunName == CROSSBOW || KoSingletonPrefab<UdGameManager>.Instance.Character.GunName == TRASH_CAN)
                    {
                        if(!KoSingletonPrefab<UdGameManager>.Instance.Character.Boombox.gameObject.activeInHierarchy && !KoSingletonPrefab<UdGameManager>.Instance.Character.RevivingAudio && KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.MurderVan)
                        {
                            Play3DAudio("Weapons_Bazooka_01", target, 30);
                        }
                    }
                    break;
                case E_DamageType.Shield:
                    PlayAudioEvent(
                        "WeaponHit",
                        "Riot Shield",
                        0,
                        true,
                        target,
                        DEFAULT_PLAYER_ROLLOFF
                    );
                    break;
                // Here the target is the obstacle the zombie struck. Its UdObstacleAudio picks the
                // variant, and the sound comes from a pooled emitter at the zombie's position.
                case E_DamageType.Obstacle:
                    string obstacleName = DEFAULT_CHARACTER;
                    UdObstacleAudio udObstacleAudio = target.GetComponent<UdObstacleAudio>();

                    if (udObstacleAudio != null)
                    {
                        obstacleName = obstacleTypes[(int)udObstacleAudio.obstacleSound];
                    }
                    
                    KoPooledSfx zombieObstacleSFX = SoundPool.Spawn<KoPooledSfx>(null);
                    zombieObstacleSFX.SetPosition(zombie.transform.position, Vector3.zero);

                    PlayAudioEvent(
                        "HitObstacle",
                        obstacleName,
                        0,
                        true,
                        zombieObstacleSFX.gameObject,
                        DEFAULT_PLAYER_ROLLOFF
                    );
                    break;
            }

            // The two voice events each get their own emitter. Both are placed where the zombie
            // stands when the hit is handled.
            KoPooledSfx zombieSFX = SoundPool.Spawn<KoPooledSfx>(null);
            zombieSFX.SetPosition(zombie.transform.position, Vector3.zero);

            KoPooledSfx zombieSFX2 = SoundPool.Spawn<KoPooledSfx>(null);
            zombieSFX2.SetPosition(zombie.transform.position, Vector3.zero);

            PlayAudioEvent(
                "ZombieHurt",
                zombieTypes[(int)zombie.ZombieType],
                0,
                true,
                zombieSFX.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );

            PlayAudioEvent(
                "ZombiePain",
                zombieTypes[(int)zombie.ZombieType],
                0.1f,
                true,
                zombieSFX2.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );
        }

        /// <summary>
        /// Slot 0 holds the zombie. The ready cry plays on the zombie itself with rolloff 400
        /// through the Enemy mixer. Unlike the hit handlers, this handler does not check sfxOn.
        /// </summary>
        private void OnEnemyReadies(EventParamsInfo epi)
        {
            UdZombie zombie = epi.GetObjectAtIndex<UdZombie>(0);

            PlayAudioEvent(
                    "ZombieReady",
                    zombieTypes[(int)zombie.ZombieType],
                    0,
                    true,
                    zombie.gameObject,
                    400,
                    ENEMY_MIXER
            );
        }

        /// <summary>
        /// Slots hold the villager and the player. The player's attack voice and the Zombie Weapon
        /// hit play on the player. The villager's cries reuse the ZombieHurt and ZombiePain events
        /// with the human variant names, from two emitters at the villager's position.
        /// </summary>
        private void OnHumanEaten(EventParamsInfo epi)
        {
            GameObject villager = epi.GetObjectAtIndex<GameObject>(0);
            GameObject player = epi.GetObjectAtIndex<GameObject>(1);
            E_HumanType villagerType = E_HumanType.Boy;

            UdHumanMeat humanMeat = villager.GetComponent<UdHumanMeat>();

            if (humanMeat != null)
            {
                villagerType = humanMeat.HumanType;
            }

            KoPooledSfx humanHurtSFX = SoundPool.Spawn<KoPooledSfx>(null);
            KoPooledSfx humanPainSFX = SoundPool.Spawn<KoPooledSfx>(null);

            humanHurtSFX.SetPosition(villager.transform.position, Vector3.zero);
            humanPainSFX.SetPosition(villager.transform.position, Vector3.zero);

            PlayAudioEvent(
                    "PlayerAttack",
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                    0,
                    true,
                    player,
                    DEFAULT_PLAYER_ROLLOFF
            );

            PlayAudioEvent(
                    "WeaponHit",
                    "Zombie Weapon",
                    0,
                    true,
                    player,
                    DEFAULT_PLAYER_ROLLOFF
            );

            PlayAudioEvent(
                    "ZombieHurt",
                    humanTypes[(int)villagerType],
                    0,
                    true,
                    humanHurtSFX.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
            );

            PlayAudioEvent(
                    "ZombiePain",
                    humanTypes[(int)villagerType],
                    0.1f,
                    true,
                    humanPainSFX.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
            );
        }

        /// <summary>
        /// The fleeing villager's cry reuses the ZombieReady event with the human variant name,
        /// played on the villager with rolloff 200.
        /// </summary>
        private void OnHumanFlees(EventParamsInfo epi)
        {
            GameObject villager = epi.GetObjectAtIndex<GameObject>(0);
            E_HumanType villagerType = E_HumanType.Boy;

            UdHumanMeat humanMeat = villager.GetComponent<UdHumanMeat>();

            if (humanMeat != null)
            {
                villagerType = humanMeat.HumanType;
            }

            PlayAudioEvent(
                    "ZombieReady",
                    humanTypes[(int)villagerType],
                    0,
                    true,
                    villager.gameObject,
                    200
            );
        }

        /// <summary>
        /// The GunFired variant is the player's current GunName, and the shot sounds from the gun
        /// object passed in slot 0.
        /// </summary>
        private void OnGunFired(EventParamsInfo epi)
        {
            UdGun gun = epi.GetObjectAtIndex<UdGun>(0);
            UdPlayerCharacter player = epi.GetObjectAtIndex<UdPlayerCharacter>(1);

            PlayAudioEvent(
                    "GunFired",
                    player.GunName,
                    0,
                    true,
                    gun.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
            );
        }

        /// <summary>
        /// Slots hold the van gun object and its type. The type indexes vanGunTypes, and the sound
        /// uses the enemy rolloff of 90.
        /// </summary>
        private void OnVanGunFired(EventParamsInfo epi)
        {
            GameObject vanGun = epi.GetObjectAtIndex<GameObject>(0);
            E_MurderVanGunType gunType = epi.GetObjectAtIndex<E_MurderVanGunType>(1);

            PlayAudioEvent(
                    "GunFired",
                    vanGunTypes[(int)gunType],
                    0,
                    true,
                    vanGun,
                    DEFAULT_ENEMY_ROLLOFF
            );
        }

        /// <summary>
        /// Plays the pickup variant of the weapon's sound type on the player, then starts every
        /// UdAudioDispatcher on the weapon object.
        /// </summary>
        private void OnWeaponPickup(EventParamsInfo epi)
        {
            UdWeapon weapon = epi.GetObjectAtIndex<UdWeapon>(0);
            UdPlayerCharacter target = epi.GetObjectAtIndex<UdPlayerCharacter>(1);

            PlayAudioEvent(
                "WeaponPickup",
                weaponTypes[(int)weapon.WeaponAudio],
                0,
                true,
                target.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );

            UdAudioDispatcher[] audioList = weapon.gameObject.GetComponents<UdAudioDispatcher>();

            if (audioList != null)
            {
                for (int i = 0; i < audioList.Length; i++)
                {
                    audioList[i].StartAudio();
                }
            }
        }

        /// <summary>
        /// DoubleKill plays its own clip on the player character, and MurderVan pickups play
        /// nothing here. Every other powerup plays the generic pickup clip on the object in slot 1.
        /// </summary>
        private void OnPowerupPickup(EventParamsInfo epi)
        {
            UdPowerUp powerUp = epi.GetObjectAtIndex<UdPowerUp>(0);
            GameObject target = epi.GetObjectAtIndex<GameObject>(1);
            GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;

            switch (powerUp.PowerUpType)
            {
                case E_PowerUpType.DoubleKill:
                    Play3DAudio("PowUp_ZombHead_MN_01_24_16", player, DEFAULT_PLAYER_ROLLOFF, false, 0);
                    break;
                case E_PowerUpType.MurderVan:
                    break;
                default:
                    Play3DAudio("sfx_pickup_powerup_pickup", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
                    break;
            }
        }

        /// <summary>
        /// Only slot 1, the object the sound plays on, is read.
        /// </summary>
        private void OnSpecialWeaponPickup(EventParamsInfo epi)
        {
            GameObject target = epi.GetObjectAtIndex<GameObject>(1);
            Play3DAudio("sfx_pickup_powerup_pickup", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
        }

        /// <summary>
        /// Slot 0 holds the item type and slot 1 the object the sound plays on. Item types other
        /// than the three listed play nothing.
        /// </summary>
        private void OnResourcePickup(EventParamsInfo epi)
        {
            E_ZombieItemType zombieItemType = epi.GetObjectAtIndex<E_ZombieItemType>(0);
            GameObject target = epi.GetObjectAtIndex<GameObject>(1);

            switch (zombieItemType)
            {
                case E_ZombieItemType.Ammo:
                    Play3DAudio("PowUp_BoxOfGuns_MN_02", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
                    break;
                case E_ZombieItemType.FirstAidKit:
                    Play3DAudio("PowUp_MedKit_MN_02", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
                    break;
                case E_ZombieItemType.CharacterToken:
                    Play3DAudio("Coin_collectMN_02", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
                    break;
            }
        }

        /// <summary>
        /// A pickup made while no streak is running starts CoinPitcher. StartCoroutine runs the
        /// coroutine up to its first yield, so the flag is set before the next pickup. Pickups
        /// inside a streak reset the cooldown and raise the tone by one, up to 15. Starting fresh,
        /// pickups play tones 0, 1, 2 and so on, and from the 16th pickup on they hold at 15. After
        /// a 4-second gap, the next streak starts at tone 1.
        /// </summary>
        private void OnCashPickup(EventParamsInfo epi)
        {
            GameObject target = epi.GetObjectAtIndex<GameObject>(0);

            float? pitch = 0;

            if (!pitchIsIncreasing)
            {
                StartCoroutine(CoinPitcher());
            }
            else
            {
                pitchCooldown = MAX_PITCH_COOLDOWN;
                if (pitchIsIncreasing)
                {
                    if (toneToPlay < 15)
                    {
                        toneToPlay++;
                    }
                }
                else
                {
                    toneToPlay = 0;
                }
            }

            // The tone is converted to a pitch only after the streak logic, so the first pickup of
            // a streak plays the tone left over from the previous streak.
            pitch = semiTonalStep(toneToPlay);
            Play3DAudio("PickUp_WadOfCash_01", target, DEFAULT_PLAYER_ROLLOFF, false, 0, pitch);
        }

        /// <summary>
        /// Only one instance runs at a time, because OnCashPickup starts it only while
        /// pitchIsIncreasing is false, and the coroutine sets that flag immediately. Every pickup
        /// during the countdown pushes the end of the streak back to a full 4 seconds.
        /// </summary>
        IEnumerator CoinPitcher()
        {
            pitchCooldown = MAX_PITCH_COOLDOWN;
            pitchIsIncreasing = true;

            while (pitchCooldown > 0)
            {
                pitchCooldown -= Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }

            // Ending a streak sets the next starting tone to 1 and lets the next pickup start a
            // fresh countdown.
            pitchCooldown = 0f;
            toneToPlay = 1;
            pitchIsIncreasing = false;
        }

        /// <summary>
        /// Slot 0 holds an integer step, converted by semiTonalStep into the pitch of the pickup
        /// clip played on the player character.
        /// </summary>
        private void OnScoreMultiplierIncrease(EventParamsInfo epi)
        {
            int tone = epi.GetObjectAtIndex<int>(0);
            float? pitch = semiTonalStep(tone);

            GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            Play3DAudio("sfx_pickup_powerup_pickup", player, DEFAULT_PLAYER_ROLLOFF, false, 0, pitch, 0.6f);
        }

        /// <summary>
        /// Plays the negative cue on the player character and reads no arguments.
        /// </summary>
        private void OnPickupIgnored(EventParamsInfo epi)
        {
            GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            Play3DAudio("NegativePowerup", player, DEFAULT_PLAYER_ROLLOFF, false, 0);
        }

        /// <summary>
        /// Slot 0 holds the player object. It receives both the character's fall voice and its
        /// flinch voice.
        /// </summary>
        private void OnHitScreen(EventParamsInfo epi)
        {
            GameObject player = epi.GetObjectAtIndex<GameObject>(0);

            PlayAudioEvent(
                "PlayerFall",
                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                0,
                true,
                player.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );

            PlayAudioEvent(
                "PlayerFlinch",
                KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                0.1f,
                true,
                player.gameObject,
                DEFAULT_PLAYER_ROLLOFF
            );
        }

        /// <summary>
        /// The local variable named gameObject hides this component's own gameObject property, so
        /// the call uses the object passed in slot 0. Steps are silent outside gameplay.
        /// </summary>
        private void OnStep(EventParamsInfo epi)
        {
            GameObject gameObject = epi.GetObjectAtIndex<GameObject>(0);

            if (KoSingletonPrefab<UdGameManager>.Instance.InGameplay)
            {
                PlayAudioEvent(
                    "FootStep",
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                    0,
                    true,
                    gameObject.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
                );
            }
        }

        /// <summary>
        /// A jump plays the character's prep voice and the jump footstep on the object in slot 0,
        /// but only during gameplay.
        /// </summary>
        private void OnJump(EventParamsInfo epi)
        {
            GameObject audioSource = epi.GetObjectAtIndex<GameObject>(0);

            if(KoSingletonPrefab<UdGameManager>.Instance.InGameplay)
            {
                PlayAudioEvent(
                        "PlayerPrep",
                        KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                        0,
                        true,
                        audioSource.gameObject,
                        DEFAULT_PLAYER_ROLLOFF
                );

                PlayAudioEvent(
                    "FootJump",
                    KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                    0,
                    true,
                    audioSource.gameObject,
                    DEFAULT_PLAYER_ROLLOFF
                );
            }
        }

        /// <summary>
        /// The landing footstep plays only during gameplay.
        /// </summary>
        private void OnLand(EventParamsInfo epi)
        {
            GameObject audioSource = epi.GetObjectAtIndex<GameObject>(0);

            if(KoSingletonPrefab<UdGameManager>.Instance.InGameplay)
            {
                PlayAudioEvent(
                        "FootLand",
                        KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                        0,
                        true,
                        audioSource.gameObject,
                        DEFAULT_PLAYER_ROLLOFF
                );
            }
        }

        /// <summary>
        /// The turn footstep plays only during gameplay.
        /// </summary>
        private void OnTurn(EventParamsInfo epi)
        {
            GameObject audioSource = epi.GetObjectAtIndex<GameObject>(0);

            if(KoSingletonPrefab<UdGameManager>.Instance.InGameplay)
            {
                PlayAudioEvent(
                        "FootTurn",
                        KoSingletonPrefab<UdPlayerData>.Instance.CurrentCharacterId,
                        0,
                        true,
                        audioSource.gameObject,
                        DEFAULT_PLAYER_ROLLOFF
                );
            }
        }

        /// <summary>
        /// Slot 1 chooses the roll clip: true plays the first clip and false plays the second.
        /// </summary>
        private void OnSlide(EventParamsInfo epi)
        {
            GameObject target = epi.GetObjectAtIndex<GameObject>(0);
            bool leftSlide = epi.GetObjectAtIndex<bool>(1);

            if (KoSingletonPrefab<UdGameManager>.Instance.InGameplay)
            {
                if (leftSlide)
                {
                    Play3DAudio("CharBodyRollStone_01", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
                }
                else
                {
                    Play3DAudio("CharBodyRollStone_02", target, DEFAULT_PLAYER_ROLLOFF, false, 0);
                }
            }
        }


        /// <summary>
        /// The shooter's type indexes shooterTypes to choose the GunFired variant, and the shot
        /// goes to the Ranged mixer.
        /// </summary>
        private void OnShooterShot(EventParamsInfo epi)
        {
            UdShooter enemy = epi.GetObjectAtIndex<UdShooter>(0);

            PlayAudioEvent("GunFired", shooterTypes[(int)enemy.ShooterType], 0, true, enemy.gameObject, DEFAULT_PLAYER_ROLLOFF, RANGED_MIXER);
        }

        /// <summary>
        /// Switches at once to the Speed snapshot and plays the speed effect on the player
        /// character.
        /// </summary>
        private void OnBeginSpeedSound(EventParamsInfo epi)
        {
            GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            mainMixer.FindSnapshot(SPEED_SNAPSHOT).TransitionTo(0);
            Play3DAudio("PowUp_SpeedFX_ST_01", player, DEFAULT_PLAYER_ROLLOFF, false, 0);
        }

        /// <summary>
        /// Stops every source on the player character that is playing the speed clip, then switches
        /// at once to the Regular snapshot.
        /// </summary>
        private void OnEndSpeedSound(EventParamsInfo epi)
        {
            GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            AudioSource[] audioSources = player.GetComponents<AudioSource>();
            StopSounds("PowUp_SpeedFX_ST_01", audioSources);
            mainMixer.FindSnapshot(REGULAR_SNAPSHOT).TransitionTo(0);
        }

        /// <summary>
        /// The player character object is the van's sound source. Four one-shots are followed by
        /// the engine loop. The loop is marked persistent, so OnEndMurderVanSound can stop it by
        /// the same clip name.
        /// </summary>
        void OnBeginMurderVanSound(EventParamsInfo epi)
        {
            GameObject van = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            mainMixer.FindSnapshot(VAN_SNAPSHOT).TransitionTo(0);
            Play3DAudio("Van_OpenClose_MN_01", van, DEFAULT_PLAYER_ROLLOFF, false, 0);
            Play3DAudio("Van_KeyTurn_MN_01", van, DEFAULT_PLAYER_ROLLOFF, false, 1.5f);
            Play3DAudio("Van_StartGo_MN_02", van, DEFAULT_PLAYER_ROLLOFF, false, 2);

            Play3DAudio("Van_TirePeelGo_MN_03", van, DEFAULT_PLAYER_ROLLOFF, false, 3);
            Play3DAudio("Van_Loop56_MN_01", van, DEFAULT_PLAYER_ROLLOFF, true, 3.2f, null, null, string.Empty, true, 0, 1);
        }

        /// <summary>
        /// The engine loop is stopped with a duration of 0.5 and a delay of 0. The tire stop and
        /// door clips then play, and the Regular snapshot returns at once.
        /// </summary>
        void OnEndMurderVanSound(EventParamsInfo epi)
        {
            GameObject van = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            AudioSource[] audioSources = van.GetComponents<AudioSource>();
            Stop3DLoop("Van_Loop56_MN_01", audioSources, 0.5f, 0);
            Play3DAudio("Van_TireStop_MN_05", van, DEFAULT_PLAYER_ROLLOFF, false, 0);
            Play3DAudio("Van_OpenClose_MN_01", van, DEFAULT_PLAYER_ROLLOFF, false, 0.2f);
            mainMixer.FindSnapshot(REGULAR_SNAPSHOT).TransitionTo(0);
        }

        /// <summary>
        /// Slot 0 holds the right-turn flag and slot 1 the left-turn flag. The handler only stores
        /// them and plays nothing.
        /// </summary>
        void OnMurderVanTurn(EventParamsInfo epi)
        { 
            GameObject van = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
            bool turningRight = epi.GetObjectAtIndex<bool>(0);
            bool turningLeft = epi.GetObjectAtIndex<bool>(1);

            turnedRight = turningRight;
            turnedLeft = turningLeft;
        }

        /// <summary>
        /// A count of 0 plays the same clip as the StartGame button. Every other count plays the
        /// tick clip.
        /// </summary>
        private void OnCountDown(EventParamsInfo epi)
        {
            int countDownTime = epi.GetObjectAtIndex<int>(0);

            if(countDownTime == 0)
            {
                Play2DAudioOneShot("Play_button_04", 0, null, null, string.Empty);
            }
            else
            {
                Play2DAudioOneShot("Play_button_05", 0, null, null, string.Empty);
            }
        }

        private void OnSaveMeCountDown(EventParamsInfo epi)
        {
            Play2DAudioOneShot("UI_Clock", 0, null, null, string.Empty);
        }

        /// <summary>
        /// With music on, the music fades out. With sound effects on, the zombie ambient loop on
        /// the player character is stopped, and the bool result of that call is kept in
        /// zombiesChasing for OnAdEnded.
        /// </summary>
        public void OnAdStarted(EventParamsInfo epi)
        {
            if (musicOn)
            {
                FadeOutMusic();
            }

            if (sfxOn)
            {
                GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
                AudioSource[] audioSources = player.GetComponents<AudioSource>();
                zombiesChasing = Stop3DLoop(environmentalFilenames[(int)Sound.ZombieAmbient], audioSources);
            }
        }

        /// <summary>
        /// Fades the cached track back in when music is on. With sound effects on and
        /// zombiesChasing set, the ambient loop is restarted as persistent on the player character
        /// and the flag is cleared. If effects are off at this point, the flag stays set until a
        /// later ad ends with effects on.
        /// </summary>
        public void OnAdEnded(EventParamsInfo epi)
        {
            if (musicOn)
            {
                FadeInMusic(cachedMusicId);
            }

            if (sfxOn)
            {
                if(zombiesChasing)
                {
                    GameObject player = KoSingletonPrefab<UdGameManager>.Instance.Character.gameObject;
                    Play3DAudio(environmentalFilenames[(int)Sound.ZombieAmbient], player, DEFAULT_PLAYER_ROLLOFF, true);
                    zombiesChasing = false;
                }
            }
        }
    }
}
