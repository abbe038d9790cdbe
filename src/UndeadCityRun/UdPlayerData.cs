/*
 * Keeps the player's saved progress in one singleton: item counts, tutorial flags, chosen
 * character and van parts, per-level records, mission stage counters, named stats, the login
 * streak and reminder state. Load and Save go through a serialization helper created on first use;
 * the load and save methods read and write each field under a string key constant, so both sides
 * must use the same key. On a first run, InitializeData builds fresh defaults and the stored
 * context is not read. Both paths then fill the mission and stat tables from the static data
 * databases and recompute the base multipliers. Other game code reads and changes this state
 * through properties and small lookup methods that create dictionary entries when needed, and
 * inventory changes are announced as events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quavarel;
using Quavarel.Managers;
using Quavarel.Utils;
using EndlessEngine;
using PrideLin;
using PrideLin.Social;
using UnityEngine;

namespace UndeadCityRun
{

[AutoImport(typeof(KoSerializationManager))]
public class UdPlayerData : KoSingletonPrefab<UdPlayerData>, ISavableSystem
{
    /// <summary>
    /// Event name sent by AddItem and SubtactItem with the item key, the signed change in count and
    /// a purchased flag.
    /// </summary>
    public const string INVENTORY_CHANGE = "INVENTORY_CHANGE";
    /// <summary>
    /// Sent at the end of every load, on the first-run path as well, just before initialized
    /// becomes true.
    /// </summary>
    public const string PLAYER_DATA_LOADED = "PLAYER_DATA_LOADED";
    
    /// <summary>
    /// Created on first access and bound to this instance; Load and Save both reach it through the
    /// property below.
    /// </summary>
    private KoSerializationHelper _serializationHelper;
    
    private KoSerializationHelper SerializationHelper
    {
        get
        {
            if (_serializationHelper == null)
            {
                _serializationHelper = new KoSerializationHelper(this);
            }               
        
            return _serializationHelper;
        }
    }

    /// <summary>
    /// Set only at the end of LoadActiveVersion and read through Initialized.
    /// </summary>
    private bool initialized;

    #region Constants + Structs SaveData
    
    /// <summary>
    /// Keys used in the save context. If a value changes, data stored under the old text is no
    /// longer found and the field falls back to its load default.
    /// </summary>
    public const string DESIRED_DISPLAY_NAME = "desiredDisplayName";
    public const string RUNS_SINCE_LAST_MENU_SHOWCASE_ITEM = "runsSinceLastMenuShowcaseItem";
    public const string LAST_MENU_SHOWCASE_ITEM_SEEN_TIME = "lastMenuShowcaseItemSeenTime";
    
    public const string INVENTORY = "inventory";
    public const string COINS = "coins";
    public const string HIPSTER_TOKEN =  "hipster token";
    public const string HOCKEY_TOKEN = "hockey token";
    public const string JOHN_TOKEN = "john token";
    public const string TOKEN = "token";
    public const string FIRST_AID_KIT = "first aid kit";
    public const string FREE_REVIEVE = "free revive";
    public const string COIN_DOUBLER = "coin doubler";
    public const string MORE_BRAINS = "more brains";
    public const string ALL_CHARACTERS = "all characters";
    public const string EXP = "exp";
    
    public const string CLAIMED_CODES = "claimedCodes";
    
    public const string  TOKEN_FORMAT = "{0}_token";
    
    public const string HAS_DONE_TUTORIAL = "hasDoneTutorial";
    public const string HAS_DONE_MURDERVAN_TUTORIAL = "hasDoneMurderVanTutorial";
    public const string HAS_DONE_ZOMBIE_TUTORIAL = "hasDoneZombieTutorial";
    public const string HAS_REVIEVED_ONCE = "hasRevievedOnce";
    public const string LAST_PLAYED_CHARACTER = "lastPlayedCharacter";
    public const string CURRENT_CHARACTER = "currentCharacter";
    public const string CURRENT_CHARACTER_ID = "currentCharacterID";
    public const string LAST_LEVEL_PLAYED = "lastLevelPlayed";
    public const string UPGRADE_LVL_POWER_UPS = "powerUpsUpgrade";
    public const string GUNS = "guns";
    public const string LANGUAGE = "language";
    public const string REWARD_MODE = "rewardMode";
    public const string SCORE_MULTIPLIER = "scoreMultiplier";
    public const string ANALYTICS_FILTER = "analyticsFilter";
    public const string LAST_LEADERBOARD_SCORE = "_lastLeaderboardScore";
    public const string LAST_LEADERBOARD_RANK = "_lastLeaderboardRank";
    
    public const string CURRENT_TOKEN_CHARACTER = "currentTokenCharacter";
    
    public const string UNLOCKED_LEVELS = "unlockedLevels";
    public const string MISSIONS = "missions";
    public const string ACTIVE_MISSIONS = "activeMissions";
    public const string COMPLETED_MISSIONS = "completedMissions";
    public const string STATS = "stats";
    public const string INITIAL_MISSIONS = "initialMissions";
    public const string INITIAL_REWARDS = "initialRewards";
    public const string LAST_ZOMBIE_MODE_TIME = "lastZombieModeTime";
    
    public const string FIRST_PLAYED_TIME = "firstPlayedTime";
    public const string LAST_SAVE_TIME = "lastSaveTime";
    public const string LAST_LOGIN_TIME = "lastLoginTime";
    public const string DAYS_LOGGED_IN = "daysLoggedIn";
    public const string LAST_REMINDER_TIME = "lastremindertime";
    public const string REMINDERS_SHOWN = "remindersshown";
    
    public const string VAN_FRONT = "VanFront";
    public const string VAN_ARMOUR = "VanArmour";
    public const string VAN_GUNS = "VanGuns";
    public const string VAN_WHEELS = "VanWheels";
    
    #endregion
    
    
    /// <summary>
    /// Claimed code values, stored under CLAIMED_CODES.
    /// </summary>
    public List<uint> redeemedCodes = new List<uint>();
    
    /// <summary>
    /// Maps an item key to its count. A missing key reads as zero through NumItem, and SubtactItem
    /// refuses any deduction larger than the count held.
    /// </summary>
    private Dictionary<string, int> inventory = new Dictionary<string, int>();

    /// <summary>
    /// These flags start at -1 and change only on the load path (default 0) or through their
    /// setters, so on a first run they stay at -1.
    /// </summary>
    private int _hasDoneTutorial = -1; // 0 not done,  1 done
    private int _hasDoneMurderVanTutorial = -1; // 0 not done,  1 done
    private int _hasDoneZombieTutorial = -1; // 0 not done,  1 done
    private int _hasRevievedOnce = -1; // 0 false, 1 true
    private int _lastPlayedCharacter = -1; //0 survivor 1 zombie 2 murdervan 
    /// <summary>
    /// Not written to or read from the save context, so it stays -1 in each session until the
    /// setter is used.
    /// </summary>
    private int _timesRun = -1;
    private int currentCharacter = -1; //0 survivor 1 zombie 2 murdervan
    private string _currentTokenCharacter = string.Empty; //what token character is being used by the survivor (white, hip, etc)
    private string currentCharacterID;
    private string lastLevelPlayed;
    private string _equippedVanFront = string.Empty;
    private string _equippedVanArmor = string.Empty;
    private string _equippedVanGuns = string.Empty;
    private string _equippedVanWheel = string.Empty;
    
    /// <summary>
    /// Per-level records keyed by level ID; a record is created by the first unlock, attempt, high
    /// score or combo write for that level.
    /// </summary>
    private Dictionary<string, UdLevelStatus> unlockedLevels = new Dictionary<string, UdLevelStatus>();
    
    /// <summary>
    /// Maps a mission ID to one status per stage, filled by InitializeAcomplishments; the mission
    /// methods index these lists by stage number.
    /// </summary>
    private Dictionary<string, List<UdStageStatus>> missions = new Dictionary<string, List<UdStageStatus>>();
    private List<UdActiveMission> activeMissions = new List<UdActiveMission>();
    private List<UdActiveMission> completedMissions = new List<UdActiveMission>();
    private List<string> initialMissions = new List<string>();
    private List<string> initialRewards = new List<string>();
    private Dictionary<string, float> stats = new Dictionary<string, float>();
    
    /// <summary>
    /// Maps a character ID to a time; on a first run every configured character is seeded with
    /// DateTime.MinValue.
    /// </summary>
    private Dictionary<string, DateTime> zombieModeTimes = new Dictionary<string, DateTime>();
    
    private Dictionary<string, int> _powerUpUpgradeLevels = new Dictionary<string, int>();
    
    private DateTime firstPlayedTime;
    private DateTime lastSaveTime;
    private DateTime lastLoginTime;
    
    private int daysLoggedIn;
    
    private string language;
    /// <summary>
    /// Starts at UdConstants.START_SCORE_MULTIPLIER, but a load that finds no stored value sets it
    /// to 0.
    /// </summary>
    private int _scoreMultiplier = UdConstants.START_SCORE_MULTIPLIER;
    private int _lastLeaderboardScore;
    private int _lastLeaderboardRank;
    
    /// <summary>
    /// These three are recomputed from inventory by CalculateMultipliers on both load paths and are
    /// not saved.
    /// </summary>
    private int baseCreditMultiplier; //The credit multiplier that doesn't have zombie mode boosters attached
    private int baseBrainMultiplier; //The brain multiplier that doesn't have zombie mode boosters attached
    private int baseScoreMultiplier; //The score multiplier that doesn't have zombie mode boosters attached
    
    /// <summary>
    /// Starts at the current time, but the load path replaces it with the stored time or with
    /// default(DateTime); the default lets CheckReminder's elapsed-time test pass.
    /// </summary>
    public DateTime lastReminderTime = DateTime.Now; //last time the "Rate Me!" screen was shown
    public string desiredDisplayName;
    public int runsSinceLastMenuShowcaseItem;
    /// <summary>
    /// While this holds default(DateTime), HoursSinceLastMenuShowcaseItem is very large.
    /// </summary>
    public DateTime lastMenuShowcaseItemSeenTime = default(DateTime);
    
    public int remindersShown; //the amount of reminders shown
    
    #region Initialization
    
    /// <summary>
    /// Assigned on each read of UUID; the getter always computes a new value and never returns this
    /// one as it stands.
    /// </summary>
    protected static string _uuid = null;

    #endregion
    
    #region Serialization
           
    /// <summary>
    /// Hands the context to the helper created for this instance.
    /// </summary>
    public void Load(KoLoadingContext context)
    {
        SerializationHelper.Load(context);
    }
    
    /// <summary>
    /// Carries four version attributes while the save method carries one, and all four share this
    /// body and key set. On a first run nothing is read and defaults are built. Otherwise each
    /// field is read with a default for a missing key. The order matters: inventory must be loaded
    /// before CalculateMultipliers, and missions, stats and activeMissions before
    /// InitializeAcomplishments adds to them.
    /// </summary>
    [VersionedLoadMethod("0.1.0")]
    [VersionedLoadMethod("0.0.2")]
    [VersionedLoadMethod("0.1.1")]
    [VersionedLoadMethod("0.1.2")]
    private void LoadActiveVersion(KoLoadingContext context)
    {
        // On the first-run path no stored field is read and the display-name coroutine is not
        // started.
        if (UdSerializationManager.Get.IsFirstRun)
        {
            InitializeData();
        }
        else
        {
            inventory = context.LoadObject<Dictionary<string, int>>(INVENTORY, new Dictionary<string, int>());
            
            _hasDoneTutorial = context.LoadInt(HAS_DONE_TUTORIAL, 0);
            _hasDoneMurderVanTutorial = context.LoadInt(HAS_DONE_MURDERVAN_TUTORIAL, 0);
            _hasDoneZombieTutorial = context.LoadInt(HAS_DONE_ZOMBIE_TUTORIAL, 0);
            _lastPlayedCharacter = context.LoadInt(LAST_PLAYED_CHARACTER, 0);
            _hasRevievedOnce = context.LoadInt(HAS_REVIEVED_ONCE, 0);
            currentCharacter = context.LoadInt(CURRENT_CHARACTER, 0);   
            currentCharacterID = context.LoadString(CURRENT_CHARACTER_ID, null);
            lastLevelPlayed = context.LoadString(LAST_LEVEL_PLAYED, null);
            
            _powerUpUpgradeLevels = context.LoadObject<Dictionary<string, int>>(UPGRADE_LVL_POWER_UPS, new Dictionary<string, int>());
            
           
            
            // A missing key gives 0 here, not the field's START_SCORE_MULTIPLIER starting value.
            _scoreMultiplier = context.LoadInt(SCORE_MULTIPLIER, 0);
            _analyticsFilter = context.LoadString(ANALYTICS_FILTER, null);
            
            redeemedCodes = context.LoadObject<List<uint>>(CLAIMED_CODES, new List<uint>());
            
            runsSinceLastMenuShowcaseItem = context.LoadInt(RUNS_SINCE_LAST_MENU_SHOWCASE_ITEM, 0);
            lastMenuShowcaseItemSeenTime = context.LoadDateTime(LAST_MENU_SHOWCASE_ITEM_SEEN_TIME, default(DateTime));
            language = context.LoadString(LANGUAGE, null);
            // Stored as an integer; a missing key maps to the E_RewardMode member whose value is
            // 0.
            _rewardMode = (E_RewardMode)context.LoadInt(REWARD_MODE, 0);
            
            _currentTokenCharacter = context.LoadString(CURRENT_TOKEN_CHARACTER, string.Empty);
            
            // Missing times load as default(DateTime), the first day of year 1.
            firstPlayedTime = context.LoadDateTime(FIRST_PLAYED_TIME, default(DateTime));
            lastSaveTime = context.LoadDateTime(LAST_SAVE_TIME, default(DateTime));
            lastLoginTime = context.LoadDateTime(LAST_LOGIN_TIME, default(DateTime));
            
            daysLoggedIn = context.LoadInt(DAYS_LOGGED_IN, 0);
            lastReminderTime = context.LoadDateTime(LAST_REMINDER_TIME, default(DateTime));
            
            unlockedLevels = context.LoadObject<Dictionary<string, UdLevelStatus>>(UNLOCKED_LEVELS, new Dictionary<string, UdLevelStatus>());
            
            missions = context.LoadObject<Dictionary<string, List<UdStageStatus>>>(MISSIONS, new Dictionary<string, List<UdStageStatus>>());
            activeMissions = context.LoadObject<List<UdActiveMission>>(ACTIVE_MISSIONS, new List<UdActiveMission>());
            completedMissions = context.LoadObject<List<UdActiveMission>>(COMPLETED_MISSIONS, new List<UdActiveMission>());
            initialMissions = context.LoadObject<List<string>>(INITIAL_MISSIONS, new List<string>());
            initialRewards = context.LoadObject<List<string>>(INITIAL_REWARDS, new List<string>());
            stats = context.LoadObject<Dictionary<string, float>>(STATS, new Dictionary<string, float>());
            zombieModeTimes = context.LoadObject<Dictionary<string, DateTime>>(LAST_ZOMBIE_MODE_TIME, new Dictionary<string, DateTime>());
            
            _lastLeaderboardScore = context.LoadInt(LAST_LEADERBOARD_SCORE, 0);
            _lastLeaderboardRank = context.LoadInt(LAST_LEADERBOARD_RANK, 0);
            remindersShown = context.LoadInt(REMINDERS_SHOWN, 0);
            
            _equippedVanFront = context.LoadString(VAN_FRONT, string.Empty);
            _equippedVanArmor = context.LoadString(VAN_ARMOUR, string.Empty);
            _equippedVanGuns = context.LoadString(VAN_GUNS, string.Empty);
            // The wheel slot defaults to "basic" when absent, while the other van slots default to
            // empty.
            _equippedVanWheel = context.LoadString(VAN_WHEELS, "basic");
            
            // Adds status lists and stats only for IDs not yet present, so loaded progress is kept
            // and new static entries appear with zero counts.
            InitializeAcomplishments();
            // Runs after the inventory load because the multipliers come from item counts.
            CalculateMultipliers();
            
            DateTime dtNow = DateTime.Now;
            
            // Compares calendar dates, not elapsed hours. For example, a last login at 23:50 on
            // the 10th and a load at 00:10 on the 11th gives 1 day, so the streak grows. The same
            // day gives 0 and leaves it unchanged. The 14th gives 4 and restarts it at 1. A
            // missing login time (year 1) also restarts it.
            TimeSpan difference = dtNow.Date - lastLoginTime.Date;
            if (difference.Days == 1)
            {
                daysLoggedIn++;
            }
            else if (difference.Days > 1)
            {
                daysLoggedIn = 1;
            }
            
            // Sent on every load that is not a first run, carrying the updated streak, before
            // lastLoginTime moves to now.
            KoEvents.DispatchEvent("CONSECUTIVE_DAYS_LOGGED_IN", daysLoggedIn);
			// Updating this here makes the next load measure from this session; the new value
			// reaches storage only on the next Save.
			lastLoginTime = dtNow;
            
            desiredDisplayName = context.LoadString(DESIRED_DISPLAY_NAME, null);
            
            // Deferred because the display-name call waits until loading and localization are
            // ready.
            StartCoroutine(SetDisplayNameWhenReady(desiredDisplayName));
        }

        KoEvents.DispatchEvent(PLAYER_DATA_LOADED);

        initialized = true;
    }

    /// <summary>
    /// Waits while the loader is busy or no localization keys are loaded, then passes the name to
    /// the PlayFab manager. A null name, loaded from a missing key, is passed on unchanged.
    /// </summary>
    protected IEnumerator SetDisplayNameWhenReady(string displayName)
    {
        yield return new WaitWhile(() => (KoSingletonManager<KoLoader>.Get.IsLoading || KoLocalizationManager.Instance.LoadedKeyCount == 0));
        KoSingletonManager<UdPlayFabManager>.Get.SetDisplayNameIfDifferent(displayName);
    }

    /// <summary>
    /// Hands the context to the helper created for this instance.
    /// </summary>
    public void Save(KoSavingContext context)
    {
        SerializationHelper.Save(context);
    }

    /// <summary>
    /// Writes every persisted field under the same keys LoadActiveVersion reads. _timesRun,
    /// _awardingFirstAidKit and the three base multipliers are not written.
    /// </summary>
    [VersionedSaveMethod("0.1.2")]
    private void SaveActiveVersion(KoSavingContext context)
    {
        context.SaveObject(INVENTORY, inventory);
        
        context.SaveInt(HAS_DONE_TUTORIAL, _hasDoneTutorial);
        context.SaveInt(HAS_DONE_MURDERVAN_TUTORIAL, _hasDoneMurderVanTutorial);
        context.SaveInt(HAS_DONE_ZOMBIE_TUTORIAL, _hasDoneZombieTutorial);
        context.SaveInt(HAS_REVIEVED_ONCE, _hasRevievedOnce);
        context.SaveInt(LAST_PLAYED_CHARACTER, _lastPlayedCharacter);
        context.SaveInt(CURRENT_CHARACTER, currentCharacter);
        context.SaveString(CURRENT_CHARACTER_ID, currentCharacterID);
        context.SaveString(LAST_LEVEL_PLAYED, lastLevelPlayed);
        context.SaveObject(UPGRADE_LVL_POWER_UPS, _powerUpUpgradeLevels);
        context.SaveInt(SCORE_MULTIPLIER, _scoreMultiplier);
        context.SaveString(LAST_LEVEL_PLAYED, lastLevelPlayed);
        context.SaveString(ANALYTICS_FILTER, _analyticsFilter);
        context.SaveObject(CLAIMED_CODES, redeemedCodes);
        context.SaveString(LANGUAGE, language);
        context.SaveInt(REWARD_MODE, (int)_rewardMode);
        
        context.SaveString(CURRENT_TOKEN_CHARACTER, _currentTokenCharacter);

        context.SaveDateTime(FIRST_PLAYED_TIME, firstPlayedTime);
		// Stamps lastSaveTime with the current time as it is written, so the field always holds
		// the latest save time.
		context.SaveDateTime(LAST_SAVE_TIME, lastSaveTime = DateTime.Now);
		// This is the time set during the last load, not the save time.
		context.SaveDateTime(LAST_LOGIN_TIME, lastLoginTime);
        context.SaveDateTime(LAST_REMINDER_TIME, lastReminderTime);
        
        context.SaveInt(DAYS_LOGGED_IN, daysLoggedIn);

        context.SaveObject(UNLOCKED_LEVELS, unlockedLevels);
        context.SaveObject(MISSIONS, missions);
        context.SaveObject(ACTIVE_MISSIONS, activeMissions);
        context.SaveObject(COMPLETED_MISSIONS, completedMissions);
        context.SaveObject(STATS, stats); 
        context.SaveObject(INITIAL_MISSIONS, initialMissions); 
        context.SaveObject(INITIAL_REWARDS, initialRewards); 
        context.SaveObject(LAST_ZOMBIE_MODE_TIME, zombieModeTimes);
        context.SaveInt(LAST_LEADERBOARD_SCORE, _lastLeaderboardScore);
        context.SaveInt(LAST_LEADERBOARD_RANK, _lastLeaderboardRank);
        
        context.SaveString(VAN_FRONT, _equippedVanFront);
        context.SaveString(VAN_ARMOUR, _equippedVanArmor);
        context.SaveString(VAN_GUNS, _equippedVanGuns);
        context.SaveString(VAN_WHEELS, _equippedVanWheel);
        
        context.SaveString(DESIRED_DISPLAY_NAME, desiredDisplayName);
        context.SaveInt(RUNS_SINCE_LAST_MENU_SHOWCASE_ITEM, runsSinceLastMenuShowcaseItem);
        context.SaveDateTime(LAST_MENU_SHOWCASE_ITEM_SEEN_TIME, lastMenuShowcaseItemSeenTime);
        context.SaveInt(REMINDERS_SHOWN, remindersShown);
        
    }

    #endregion

    #region Getters   
    
    public bool Initialized 
    {
        get { return initialized; }
    }

    /// <summary>
    /// Returns the int flag, which is 0 or 1 after a load and -1 before one, chosen by the game
    /// manager's current mode.
    /// </summary>
    public int HasDoneGameModeTutorial 
    {
        get 
        { 
            // Any mode other than Human reads the zombie tutorial flag, so this never returns
            // the murder van flag.
            return (UdGameManager.Instance.GameMode == E_GameMode.Human) ? _hasDoneTutorial : _hasDoneZombieTutorial;
        }
    }
    
    /// <summary>
    /// Measures from the stored showcase time. With the default year-1 value the result runs into
    /// the millions of hours, so any hour threshold is met.
    /// </summary>
    public double HoursSinceLastMenuShowcaseItem 
    {
        get { return (DateTime.Now - lastMenuShowcaseItemSeenTime).TotalHours; }
    }
    
	
    #endregion
    
    #region Setters
    
    public int HasDoneTutorial 
    {
        get { return _hasDoneTutorial;}
        set {  _hasDoneTutorial = value; } 
    }
    public int HasDoneMurderVanTutorial 
    {
        get { return _hasDoneMurderVanTutorial;}
        set {  _hasDoneMurderVanTutorial = value; } 
    }
    public int HasDoneZombieTutorial 
    {
        get { return _hasDoneZombieTutorial;}
        set {  _hasDoneZombieTutorial = value; } 
    }
    
    public int HasRevivedOnce
    {
        get { return _hasRevievedOnce;}
        set {  _hasRevievedOnce = value; } 
    }
    
    public int LastPlayedCharacter 
    {
        get { return _lastPlayedCharacter;}
        set {  _lastPlayedCharacter = value; } 
    }
    
    private string _analyticsFilter;
    
    public string AnalyticsFilter
    {
        get { return _analyticsFilter;}
        set {  _analyticsFilter = value; } 
    }
    
    public int TimesRun 
    {
        get { return _timesRun; }
        set { _timesRun = value; }
    }
    
    /// <summary>
    /// Assigns only when the value differs, and raises nothing on a change.
    /// </summary>
    public int CurrentCharacter
    {
        get { return currentCharacter; }
        set 
        { 
            if (currentCharacter != value) 
            { 
                currentCharacter = value; 
            } 
        }
    }
    
    public string CurrentCharacterId
    {
        get { return currentCharacterID; }
        set { currentCharacterID = value; }
    }
    
    public string LastLevelPlayed
    {
        get { return lastLevelPlayed; }
        set 
        { 
            if (lastLevelPlayed != value) 
            { 
                lastLevelPlayed = value; 
            } 
        }
    }
    
    /// <summary>
    /// Counts calendar days, so a first play at 23:00 and a check at 01:00 the next day gives 1.
    /// </summary>
    public int DaysSinceStart     
    { 
        get { return (DateTime.Now.Date - firstPlayedTime.Date).Days; }
    }
   
    
    private E_RewardMode _rewardMode;
    public E_RewardMode RewardMode
    {
        get { return _rewardMode; }
        set { _rewardMode = value; }
    }
    
    public string CurrentTokenCharacter // What skin is the player using
    {
        get { return _currentTokenCharacter; }
        set { _currentTokenCharacter = value; }
    }
    
    
    private bool _awardingFirstAidKit;
    public bool AwardingFirstAidKit
    {
        get { return _awardingFirstAidKit; }
        set { _awardingFirstAidKit = value; }
    }
    
    public int LastLeaderboardScore
    {
        get { return _lastLeaderboardScore; }
        set { _lastLeaderboardScore = value; }
    }
    
    public int LastLeaderboardRank
    {
        get { return _lastLeaderboardRank; }
        set { _lastLeaderboardRank = value; }
    }
    
    public string EquippedVanFront
    {
        get { return _equippedVanFront; }
        set { _equippedVanFront = value; }
    }
    
    public string EquippedVanArmor
    {
        get { return _equippedVanArmor; }
        set { _equippedVanArmor = value; }
    }
    
    public string EquippedVanGuns
    {
        get { return _equippedVanGuns; }
        set { _equippedVanGuns = value; }
    }
    
    public string EquippedVanWheels
    {
        get { return _equippedVanWheel; }
        set { _equippedVanWheel = value; }
    }


    /// <summary>
    /// A value missing from the static "languages" list is ignored without notice. A listed value
    /// that differs from the current one is stored and loaded into the static data at once.
    /// </summary>
    public string Language
    {
        get { return language; }
        set
        {
            if (KoSingletonManager<EsStaticData>.Instance.GetStringList("languages").Contains(value))
            {
                if (language != value)
                {
                    language = value;
                    if (KoSingletonManager<EsStaticData>.Instance != null)
                        KoSingletonManager<EsStaticData>.Instance.LoadLanguage(language);
                }
            }
        }
    }


    public int ScoreMultiplier
    {
        get { return _scoreMultiplier; }
        set { _scoreMultiplier = value; }
    }

    public int BaseCreditMultiplier
    {
        get { return baseCreditMultiplier; }
        set
        {
            if (baseCreditMultiplier != value)
            {
                baseCreditMultiplier = value;
            }
        }
    }

    public int BaseBrainMultiplier
    {
        get { return baseBrainMultiplier; }
        set
        {
            if (baseBrainMultiplier != value)
            {
                baseBrainMultiplier = value;
            }
        }
    }

    public int BaseScoreMultiplier
    {
        get { return baseScoreMultiplier; }
        set
        {
            if (baseScoreMultiplier != value)
            {
                baseScoreMultiplier = value;
            }
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// An unknown key returns 0 and adds no entry.
    /// </summary>
    public int NumItem(string itemType)
    {
        if (inventory.ContainsKey(itemType))
        {
            return inventory[itemType];
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Creates the entry on the first add. The event carries the amount added, not the new total,
    /// and purchased is false unless the caller passes true.
    /// </summary>
    public void AddItem(string itemType, int numItem, bool purchased = false)
    {
        if (inventory.ContainsKey(itemType))
        {
            inventory[itemType] += numItem;
        }
        else
        {
            inventory.Add(itemType, numItem);
        }
        KoEvents.DispatchEvent(INVENTORY_CHANGE, itemType, numItem, purchased);
    }

    /// <summary>
    /// Succeeds only when the key exists and holds at least numItem; otherwise nothing changes, no
    /// event is sent and false is returned. Example: with 3 kits, subtracting 2 returns true and
    /// leaves 1, while subtracting 5 returns false.
    /// </summary>
    public bool SubtactItem(string itemType, int numItem)
    {
        bool result = false;

        if (inventory.ContainsKey(itemType) && (inventory[itemType] >= numItem))
        {
            inventory[itemType] -= numItem;
            result = true;
            // Only a made deduction is announced: the stat tracker counts it as spent.
            KoEvents.DispatchEvent(INVENTORY_CHANGE, itemType, -1 * numItem, false);
        }

        return result;
    }

    /// <summary>
    /// Returns the live list, so a caller that changes it changes the saved state.
    /// </summary>
    public List<UdActiveMission> ActiveMissions
    {
        get { return activeMissions; }
        set { activeMissions = value; }
    }

    public List<UdActiveMission> CompletedMissions
    {
        get { return completedMissions; }
        set { completedMissions = value; }
    }

    public List<string> InitialMissions
    {
        get { return initialMissions; }
        set { initialMissions = value; }
    }

    public List<string> InitialRewards
    {
        get { return initialRewards; }
        set { initialRewards = value; }
    }

    /// <summary>
    /// An unknown level reads as locked, and the lookup adds no entry.
    /// </summary>
    public bool isLevelUnlocked(string levelID)
    {
        bool result;
        UdLevelStatus levelStatus;

        if (!unlockedLevels.TryGetValue(levelID, out levelStatus))
        {
            result = false;
        }
        else
        {
            result = levelStatus.unlocked;
        }

        return result;
    }

    /// <summary>
    /// Creates a status record when none exists, so unlocking can also be how a level first gets a
    /// record.
    /// </summary>
    public void unlockLevel(string levelID)
    {
        if (unlockedLevels.ContainsKey(levelID))
        {
            unlockedLevels[levelID].unlocked = true;
        }
        else
        {
            UdLevelStatus levelStatus = new UdLevelStatus();
            levelStatus.unlocked = true;
            unlockedLevels.Add(levelID, levelStatus);
        }
    }

    public int getAttempts(string levelID)
    {
        int result;
        UdLevelStatus levelStatus;

        if (!unlockedLevels.TryGetValue(levelID, out levelStatus))
        {
            result = 0;
        }
        else
        {
            result = levelStatus.attempts;
        }

        return result;
    }

    /// <summary>
    /// The first attempt at a level creates its record with attempts set to 1 and unlocked left
    /// false.
    /// </summary>
    public void attemptLevel(string levelID)
    {
        if (unlockedLevels.ContainsKey(levelID))
        {
            unlockedLevels[levelID].attempts++;
        }
        else
        {
            UdLevelStatus levelStatus = new UdLevelStatus();
            levelStatus.attempts = 1;
            unlockedLevels.Add(levelID, levelStatus);
        }
    }

    public int getHighScore(string levelID)
    {
        int result;
        UdLevelStatus levelStatus;

        if (!unlockedLevels.TryGetValue(levelID, out levelStatus))
        {
            result = 0;
        }
        else
        {
            result = levelStatus.highScore;
        }

        return result;
    }

    /// <summary>
    /// Stores the score without comparing it to the stored one, so the caller decides whether it is
    /// a new best; the game manager's highscore flag is set every time.
    /// </summary>
    public void setHighScore(string levelID, int score)
    {
        if (unlockedLevels.ContainsKey(levelID))
        {
            unlockedLevels[levelID].highScore = score;
        }
        else
        {
            UdLevelStatus levelStatus = new UdLevelStatus();
            levelStatus.highScore = score;
            unlockedLevels.Add(levelID, levelStatus);
        }

        UdGameManager.Instance.highscore = true;
    }

    public int getMaxCombo(string levelID)
    {
        int result;
        UdLevelStatus levelStatus;

        if (!unlockedLevels.TryGetValue(levelID, out levelStatus))
        {
            result = 0;
        }
        else
        {
            result = levelStatus.maxCombo;
        }

        return result;
    }

    /// <summary>
    /// Like setHighScore, stores the value as given with no comparison.
    /// </summary>
    public void setMaxCombo(string levelID, int combo)
    {
        if (unlockedLevels.ContainsKey(levelID))
        {
            unlockedLevels[levelID].maxCombo = combo;
        }
        else
        {
            UdLevelStatus levelStatus = new UdLevelStatus();
            levelStatus.maxCombo = combo;
            unlockedLevels.Add(levelID, levelStatus);
        }
    }

    /// <summary>
    /// A stage counts as completed once its completion count is above zero. A negative stage or
    /// unknown ID returns false, and stage must also be below the mission's stage count or the list
    /// index throws.
    /// </summary>
    public bool isMissionCompleted(string missionID, int stage)
    {
        bool result = false;

        if (missions.ContainsKey(missionID) && (stage >= 0))
        {
            result = missions[missionID][stage].tc > 0;
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Adds one completion. An unknown ID only logs an error, and stage is not range-checked.
    /// </summary>
    public void misionCompleted(string missionID, int stage)
    {
        if (missions.ContainsKey(missionID))
        {
            missions[missionID][stage].tc++;
        }
        else
        {
            Debug.LogError("Invalid missionId specified: " + missionID);
        }
    }

    public int timesMissionCompleted(string missionID, int stage)
    {
        int result = 0;

        if (missions.ContainsKey(missionID) && (stage >= 0))
        {
            result = missions[missionID][stage].tc;
        }
        else
        {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// In repeatable mode this picks the first stage with the lowest completion count, so counts
    /// 2,1,1 give 1. Otherwise it picks the first stage never completed, or the last stage once all
    /// are done: 1,0,0 gives 1 and 1,1,1 gives 2. An unknown ID gives 0, and in repeatable mode an
    /// empty stage list throws at index 0.
    /// </summary>
    public int nextStage(string missionID, bool repeatable)
    {
        int result = 0;

        if (!missions.ContainsKey(missionID))
        {
            result = 0;
        }
        else
        {
            int r;
            if (repeatable)
            {
                r = 0;
                int currentMinComplete = missions[missionID][r].tc;

                for (int i = 1; i < missions[missionID].Count(); ++i)
                {
                    if (missions[missionID][i].tc < currentMinComplete)
                    {
                        r = i;
                        currentMinComplete = missions[missionID][r].tc;
                    }
                }
            }
            else
            {
                r = missions[missionID].Count() - 1;
                for (int i = 0; i < missions[missionID].Count(); ++i)
                {
                    if (missions[missionID][i].tc == 0)
                    {
                        r = i;
                        break;
                    }
                }
            }

            result = r;
        }

        return result;
    }

    /// <summary>
    /// Uses the same selection as nextStage but with reward counts, and defaults to repeatable. For
    /// example, reward counts 0,1,0 give 0.
    /// </summary>
    public int nextReward(string missionID, bool repeatable = true)
    {
        int result = 0;

        if (!missions.ContainsKey(missionID))
        {
            result = 0;
        }
        else
        {
            int r;
            if (repeatable)
            {
                r = 0;
                int currentMinRewarded = missions[missionID][r].rc;

                for (int i = 1; i < missions[missionID].Count(); ++i)
                {
                    if (missions[missionID][i].rc < currentMinRewarded)
                    {
                        r = i;
                        currentMinRewarded = missions[missionID][r].rc;
                    }
                }
            }
            else
            {
                r = missions[missionID].Count() - 1;
                for (int i = 0; i < missions[missionID].Count(); ++i)
                {
                    if (missions[missionID][i].rc == 0)
                    {
                        r = i;
                        break;
                    }
                }
            }

            result = r;
        }

        return result;
    }


    /// <summary>
    /// Claimed means rewards collected have caught up with completions, so a stage never completed
    /// (0 and 0) also reads as claimed. Example: 3 completions and 2 rewards give false.
    /// </summary>
    public bool isMissionRewardClaimed(string missionID, int stage)
    {
        bool result = false;

        if (missions.ContainsKey(missionID) && (stage >= 0))
        {
            result = missions[missionID][stage].tc <= missions[missionID][stage].rc;
        }
        else
        {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Pairs with isMissionRewardClaimed: each call brings the reward count one step closer to the
    /// completion count. stage is not range-checked.
    /// </summary>
    public void missionRewardCollected(string missionID, int stage)
    {
        if (missions.ContainsKey(missionID))
        {
            missions[missionID][stage].rc++;
        }
        else
        {
            Debug.LogError("Invalid missionId specified: " + missionID);
        }
    }

    /// <summary>
    /// Returns the first completed stage not yet reported, or -1 when there is none or the ID is
    /// unknown. stageReported marks a stage so the next call moves on.
    /// </summary>
    public int stageToReport(string missionID)
    {
        int r = -1;
        if (missions.ContainsKey(missionID))
        {
            for (int i = 0; i < missions[missionID].Count(); ++i)
            {
                if (missions[missionID][i].tc > 0 && !missions[missionID][i].rep)
                {
                    r = i;
                    break;
                }
            }
        }

        return r;
    }

    public void stageReported(string missionID, int stage)
    {
        if (missions.ContainsKey(missionID))
        {
            missions[missionID][stage].rep = true;
        }
        else
        {
            Debug.LogError("Invalid missionId specified: " + missionID);
        }
    }

    /// <summary>
    /// An unknown stat reads as 0 and is not added.
    /// </summary>
    public float getStatVal(string statID)
    {
        float result;
        if (!stats.TryGetValue(statID, out result))
        {
            result = 0;
        }

        return result;
    }

    public void setStatVal(string statID, float value)
    {
        if (stats.ContainsKey(statID))
        {
            stats[statID] = value;
        }
        else
        {
            stats.Add(statID, value);
        }
    }

    /// <summary>
    /// A missing stat starts at the increment value, which is the same as starting from 0.
    /// </summary>
    public void incrementStat(string statID, float value)
    {
        if (stats.ContainsKey(statID))
        {
            stats[statID] = stats[statID] + value;
        }
        else
        {
            stats.Add(statID, value);
        }
    }

    public DateTime getLastZombieModePlaytime(string character)
    {
        var newTime = DateTime.Now - new TimeSpan(5, 0, 0);

        return newTime;
    }

    public void setLastZombieModePlaytime(string character, DateTime time)
    {
        if (zombieModeTimes.ContainsKey(character))
        {
            zombieModeTimes[character] = time;
        }
        else
        {
            zombieModeTimes.Add(character, time);
        }
    }

    /// <summary>
    /// A miss inserts the key at level 0, so reading an upgrade level also adds it to the saved
    /// table.
    /// </summary>
    public int GetItemUpgradeLevel(string pPowerUp)
    {
        int result = 0;
        if(_powerUpUpgradeLevels.ContainsKey(pPowerUp))
        {
            result = _powerUpUpgradeLevels[pPowerUp];
        }
        else
        {
            _powerUpUpgradeLevels.Add(pPowerUp, 0);
        }
        return result;
    }
    
    public void SetItemUpgradeLevel(string pPowerUp, int pLevel)
    {
        if(_powerUpUpgradeLevels.ContainsKey(pPowerUp))
        {
            _powerUpUpgradeLevels[pPowerUp] = pLevel;
        }
        else
        {
            _powerUpUpgradeLevels.Add(pPowerUp, pLevel);
        }
    }

    #endregion

	/// <summary>
	/// Builds an 8-character ID from a System.Random seeded with a hash of the device identifier.
	/// When the game is playing, the user is not a guest and the mobile manager's user ID is set
	/// and not "0", the hash of that user ID is used instead. The same seed gives the same
	/// characters, so the result stays stable for one identity. It is recomputed on every read and
	/// stored in _uuid.
	/// </summary>
	public static string UUID
	{
		get
		{
			const string Base9 = "ABCDEFGHKMNPTSWXYZ3456789";
			// The uint hash is cast to int, so a large hash becomes a negative seed, which
			// System.Random accepts.
			int dId = (int)Hash.StringToUInt(SystemInfo.deviceUniqueIdentifier);
			if (Application.isPlaying && 
				!KoKongregateMobileManager.isGuest && 
				!string.IsNullOrEmpty (KoKongregateMobileManager.userId) && 
				KoKongregateMobileManager.userId != "0") 
			{
				dId = (int)Hash.StringToUInt(KoKongregateMobileManager.userId);
			}
			System.Random base9Random = new System.Random (dId);
			char[] uuid = new char[8];
			for (int i = 0; i < uuid.Length; i++) {
				// Each character is drawn by index from the Base9 constant, so only its characters
				// can appear.
				uuid [i] = Base9 [base9Random.Next (Base9.Length)];
			}
			_uuid = new string(uuid);
			return _uuid;
		}
	}
	
    #region Inner Classes

    /// <summary>
    /// Per-level record; every value starts at zero or false.
    /// </summary>
    public class UdLevelStatus
    {
        public bool unlocked;
        public int highScore;
        public int maxCombo;
        public int attempts;

        public UdLevelStatus()
        {
            unlocked = false;
            highScore = 0;
            maxCombo = 0;
            attempts = 0;
        }
    }

    /// <summary>
    /// One mission slot. activeMissions may also hold null entries added by
    /// InitializeAcomplishments.
    /// </summary>
    public class UdActiveMission
    {
        public string missionId;
        public int stage;
        public float progress;

        public UdActiveMission()
        {
            missionId = string.Empty;
            stage = 0;
            progress = 0.0f;
        }
    }

    /// <summary>
    /// Per-stage counters used by the mission methods; a tc above rc means a reward not yet
    /// claimed.
    /// </summary>
    public class UdStageStatus
    {
        public int tc; // times completed stage
        public int rc; // rewards collected
        public bool rep; // reported
        public UdStageStatus()
        {
            tc = 0;
            rc = 0;
            rep = false;
        }
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Starts the session setup coroutine when the component starts.
    /// </summary>
    void Start()
    {
        StartCoroutine(WaitForPersistentDataLoaded());
    }

    /// <summary>
    /// Waits one second, then one frame at a time until static data is loaded and the loader is
    /// idle. It then loads the current language and counts a session. The language is loaded here
    /// even when the Language setter never ran, which covers a value set by the load.
    /// </summary>
    IEnumerator WaitForPersistentDataLoaded()
    {
        yield return new WaitForSeconds(1.0f);
        while (!KoSingletonManager<EsStaticData>.Instance.DataLoaded || KoSingletonManager<KoLoader>.Get.IsLoading)
        {
            yield return new WaitForEndOfFrame();
        }

        KoSingletonManager<EsStaticData>.Instance.LoadLanguage(language);
        incrementStat("Sessions", 1.0f);

    }

    /// <summary>
    /// Builds a first-run profile: timestamps set to now, a streak of 1, zero coins and free
    /// revives, the configured starting first aid kits and the system language. It uses Add, so the
    /// inventory and zombie-time dictionaries must not hold these keys yet, or a second call would
    /// throw.
    /// </summary>
    void InitializeData()
    {
        firstPlayedTime = DateTime.Now;
        lastSaveTime = DateTime.Now;
        lastLoginTime = DateTime.Now;
        daysLoggedIn = 1;
        
        KoEvents.DispatchEvent("CONSECUTIVE_DAYS_LOGGED_IN", daysLoggedIn);

        inventory.Add(COINS, 0);
        
        inventory.Add(FIRST_AID_KIT, UdGameManager.Instance.Settings.GameplaySettings.StartingFirstAidKit);
        inventory.Add(FREE_REVIEVE, 0);

        lastLevelPlayed = string.Empty;
        language = KoLocalizationManager.GetSystemLanguage();

        InitializeAcomplishments();

        CalculateMultipliers();

        // Each configured character starts with DateTime.MinValue as its last zombie mode time.
        foreach (var pair in UdGameManager.Instance.Settings.CharacterSettings)
        {
            zombieModeTimes.Add(pair.Value.IdName, DateTime.MinValue);
        }

        // Replaces both lists with the lists from static data.
        initialMissions = KoSingletonManager<EsStaticData>.Instance.GetStringList("initialMissionList");
        initialRewards = KoSingletonManager<EsStaticData>.Instance.GetStringList("initialRewardList");

    }

    /// <summary>
    /// Creates zeroed stage lists for achievements and missions that have no entry yet, and zero
    /// stats for missing stat IDs. Existing entries are left as they are even if the static stage
    /// count has changed. An ID found in both the achievement and mission databases keeps the
    /// achievement stage count, because the achievement loop runs first.
    /// </summary>
    private void InitializeAcomplishments()
    {
        for (int n = 0; n < KoSingletonManager<EsStaticData>.Instance.AchievementDB.Count; ++n)
        {
            string missionID = KoSingletonManager<EsStaticData>.Instance.AchievementDB.Mission(n).missionId;
            if (!missions.ContainsKey(missionID))
            {
                List<UdStageStatus> status = new List<UdStageStatus>();
                for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.AchievementDB.Mission(n).stages.Count; ++i)
                {
                    status.Add(new UdStageStatus());
                }
                missions.Add(missionID, status);
            }
        }

        for (int n = 0; n < KoSingletonManager<EsStaticData>.Instance.MissionDB.Count; ++n)
        {
            string missionID = KoSingletonManager<EsStaticData>.Instance.MissionDB.Mission(n).missionId;
            if (!missions.ContainsKey(missionID))
            {
                List<UdStageStatus> status = new List<UdStageStatus>();
                for (int i = 0; i < KoSingletonManager<EsStaticData>.Instance.MissionDB.Mission(n).stages.Count; ++i)
                {
                    status.Add(new UdStageStatus());
                }
                missions.Add(missionID, status);
            }
        }

        for (int n = 0; n < KoSingletonManager<EsStaticData>.Instance.StatsDB.Count; ++n)
        {
            string statId = KoSingletonManager<EsStaticData>.Instance.StatsDB.Stat(n);
            if (!stats.ContainsKey(statId))
            {
                stats.Add(statId, 0.0f);
            }
        }

        // Pads activeMissions with null up to missionsPerLevel slots and leaves a longer list
        // alone. Example: 1 loaded slot and a setting of 3 adds 2 nulls.
        for (int r = activeMissions.Count(); r < Convert.ToInt32(KoSingletonManager<EsStaticData>.Instance.StaticData["missionsPerLevel"]); ++r)
        {
            activeMissions.Add(null);
        }
    }

    /// <summary>
    /// Each coin doubler or more-brains item owned adds one to its base multiplier, so 2 doublers
    /// give a credit multiplier of 3. The base score multiplier is fixed at 1.
    /// </summary>
    public void CalculateMultipliers()
    {
        baseCreditMultiplier = 1 + NumItem(COIN_DOUBLER);
        baseBrainMultiplier = 1 + NumItem(MORE_BRAINS);
		baseScoreMultiplier = 1;
    }

    /// <summary>
    /// Shows the rate popup when the interval has passed and the count shown is below
    /// reminderLimit. Before the first reminder the interval is one day. Example: with
    /// rateScreenIntervals at 3, one reminder shown and the last one 4 days ago, 4 days is past 3,
    /// so the popup shows and the count becomes 2.
    /// </summary>
    public void CheckReminder()
    {
        // Both settings are parsed with int.Parse, so a missing or non-numeric entry throws.
        var interval = int.Parse(KoSingletonManager<EsStaticData>.Instance.StaticData["rateScreenIntervals"]);
        if (remindersShown < 1)
        {
            interval = 1;
        }
        long delta = (long)(TimeSpan.TicksPerDay * interval);
        if (lastReminderTime.Ticks + delta < DateTime.Now.Ticks && remindersShown < int.Parse(KoSingletonManager<EsStaticData>.Instance.StaticData["reminderLimit"]))
        {
            lastReminderTime = DateTime.Now;
            KoSingletonComponent<UdPopupManager>.Get.ShowPopup("rate");
            remindersShown++;
        }
    }



    #endregion
}
}
