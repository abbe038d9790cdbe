/*
 * Loads the game's data assets in stages and exposes them once ready. BeginLoad starts
 * WaitForAssetsDownloaded and at once reports itself complete and loaded, so readers must check
 * DataLoaded before using the data. That coroutine waits for the downloader to reach full
 * progress, then has LoadData request nine assets. Each asset's handler stores the result or flags
 * errorLoading. WaitForPersistentDataLoaded then waits for all nine fields and copies the static
 * key/value pairs into StaticData. Language assets load separately through LoadLanguage and go to
 * the localization manager.
 */
namespace EndlessEngine {
  using UnityEngine;
  using System.Collections;
  using System.Collections.Generic;
  using SimpleJSON;
  using Quavarel.Net;
  using Quavarel.Managers;
  using PrideLin;

  public class EsStaticData : KoLoadableManager<EsStaticData>, ILoadable {
    /// <summary>
    /// The NAME_ constants are the first argument of each LoadPersistentAsset call, and each PATH_
    /// constant plus a file name gives the asset path, such as Assets/Data/stats/RewardDB.asset.
    /// </summary>
    public const string NAME_AUDIO_DATA = "audio";

    public const string NAME_STATIC_DATA = "stats";
    public const string NAME_LOCALIZATION_DATA = "localization";

    public const string PATH_SETTINGS_DATA = "Assets/Data/";

    public const string PATH_AUDIO_DATA = "Assets/Data/audio/";
    public const string PATH_STATIC_DATA = "Assets/Data/stats/";
    public const string PATH_LOCALIZATION_DATA = "Assets/Data/localization/";
    
    public const string SETTINGS_DATA_DB = "Settings.asset";
    
    public const string STATIC_DATA_DB = "StaticDataDB.asset";

    public const string STATS_DB = "StatsDB.asset";

    public const string ACHIEVEMENT_DB = "AchievementDB.asset";
    public const string MISSION_DB = "MissionDB.asset";

    public const string REWARD_DB = "RewardDB.asset";

    public const string POWERUP_DB = "PowerupsDB.asset";
    
    public const string STORE_DB = "PurchasablesDB.asset";

    public const string SOUND_DB = "soundDB.asset";

    public const string AUDIO_EVENT_DB = "audioEventDB.asset";

    public const string ASSET_POSTFIX = ".asset";

#region VARIABLES
    /// <summary>
    /// Set by any load handler that receives null; nothing here clears it.
    /// </summary>
    private bool errorLoading = false;
    /// <summary>
    /// Set only at the end of WaitForPersistentDataLoaded, after StaticData is built.
    /// </summary>
    private bool dataLoaded = false;

    /// <summary>
    /// Assigned by AsyncStaticDataLoadedHandler; its entries are copied into staticData.
    /// </summary>
    [SerializeField]
    private KoStaticDataDatabase staticDataDB = null;
    
    /// <summary>
    /// Null until every asset has arrived, so StaticData and the string-list lookups can't be used
    /// before DataLoaded is true.
    /// </summary>
    private Dictionary<string, string> staticData;

    [SerializeField] private EsStatsDatabase statsDB = null;

    /// <summary>
    /// Achievements and missions share the EsMissionDatabase type but load from separate assets.
    /// </summary>
    [SerializeField] private EsMissionDatabase achievementDB = null;
    [SerializeField] private EsMissionDatabase missionDB = null;

    [SerializeField] private EsRewardDatabase rewardDB = null;
    
    [SerializeField] private EsPowerupDatabase powerupDB = null;

    [SerializeField]
    private KoSoundDatabase soundDB = null;

    [SerializeField]
    private KoVOEventDatabase voEventDB = null;

    [SerializeField] private EsStoreProductDatabase storeDB = null;

    /// <summary>
    /// Kept only to name the language in the error log when its asset fails to load.
    /// </summary>
    private string currentLanguage;

    protected LoadResponse loadResponse;
#endregion

#region PROPERTIES
    public bool ErrorLoading {
      get { return errorLoading; }
    }

    public bool DataLoaded {
      get { return dataLoaded; }
    }
    
    public Dictionary<string, string> StaticData {
      get { return staticData; }
    }

    public EsStatsDatabase StatsDB {
      get { return statsDB; }
    }

    public EsMissionDatabase AchievementDB {
      get { return achievementDB; }
    }

    public EsMissionDatabase MissionDB {
      get { return missionDB; }
    }

    public EsRewardDatabase RewardDB {
      get { return rewardDB; }
    }

    public EsPowerupDatabase PowerupDB {
      get { return powerupDB; }
    }

    public KoSoundDatabase SoundDB {
      get { return soundDB; }
    }

    public EsStoreProductDatabase StoreDB {
      get { return storeDB; }
    }

    public KoVOEventDatabase VOEventDB {
      get { return voEventDB; }
    }
#endregion

     public System.Collections.IEnumerator BeginLoad() {
      // The coroutine keeps running after this method returns; the load response and IsLoaded are
      // set in the same frame, before any asset has loaded.
      StartCoroutine(WaitForAssetsDownloaded());
      SetLoadResponse(true);
      IsLoaded = true;
      yield break;
    }

    public override int LoadPrority {
      get {
        return -1;
      }
    }

    public void ResetData() {
      throw new System.NotSupportedException();
    }

    public LoadResponse GetLoadResponse() {
      return loadResponse;
    }

    public void SetLoadResponse(bool loadComplete, bool success = true, string message = "") {
      // With the defaults, a bare SetLoadResponse(true) records a successful, complete load with
      // an empty message.
      loadResponse.loadComplete = loadComplete;
      loadResponse.success = success;
      loadResponse.message = message;
    }

#region PRIVATE_FUNCTIONS
    private IEnumerator WaitForAssetsDownloaded() {
      // Polls once per frame, at end of frame, until the download reports a progress of 1 or more.
      while(S3DataDownloader.Get.DownloadProgress < 1f) {
        yield return new WaitForEndOfFrame();
      }
      
      // LoadData has to come after the download, and the wait coroutine after LoadData, so it can
      // watch the fields the handlers fill.
      LoadData();
      
      StartCoroutine(WaitForPersistentDataLoaded());
    }
    
    public void LoadData() {
      // Each handler stores its asset in one field; WaitForPersistentDataLoaded does not depend on
      // which one finishes first.
      KoAssetLoader.Instance.LoadPersistentAsset<KoStaticDataDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + STATIC_DATA_DB, AsyncStaticDataLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<EsStatsDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + STATS_DB, AsyncStatsLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<EsMissionDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + ACHIEVEMENT_DB, AsyncAchievementsLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<EsMissionDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + MISSION_DB, AsyncMissionsLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<EsRewardDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + REWARD_DB, AsyncRewardsLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<EsPowerupDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + POWERUP_DB, AsyncPowerupsLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<EsStoreProductDatabase>(NAME_STATIC_DATA, PATH_STATIC_DATA + STORE_DB, AsyncStoreLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<KoSoundDatabase>(NAME_AUDIO_DATA, PATH_AUDIO_DATA + SOUND_DB, AsyncSoundsLoadedHandler);
      KoAssetLoader.Instance.LoadPersistentAsset<KoVOEventDatabase>(NAME_AUDIO_DATA, PATH_AUDIO_DATA + AUDIO_EVENT_DB, AsyncVoicesLoadedHandler);
    }
    
    private IEnumerator WaitForPersistentDataLoaded() {
      // Serialized fields already set in the inspector count as arrived here. A handler that
      // receives null leaves its field null, so this loop keeps waiting and only errorLoading
      // shows the failure.
      while(staticDataDB == null ||
            statsDB == null ||
            achievementDB == null ||
            missionDB == null ||
            rewardDB == null ||
            powerupDB == null ||
            soundDB == null ||
            voEventDB == null ||
            storeDB == null) {
        yield return new WaitForEndOfFrame();
      }

      staticData = new Dictionary<string, string>();

      for(int i = 0; i < staticDataDB.Count; i++) {
        // Dictionary.Add throws on a repeated key, which ends the coroutine before dataLoaded is
        // set.
        staticData.Add(staticDataDB.StaticDataValue(i).key, staticDataDB.StaticDataValue(i).value);
      }

      dataLoaded = true;
    }
    
    /// <summary>
    /// Each of these load handlers follows the same pattern: store the asset, and on null log an
    /// error and set errorLoading.
    /// </summary>
    public void AsyncStaticDataLoadedHandler(KoStaticDataDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      staticDataDB = pAsset;

      if(staticDataDB == null) {
        Debug.LogError("[StaticData] Failed to load static data DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }

    public void AsyncStatsLoadedHandler(EsStatsDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      statsDB = pAsset;

      if(statsDB == null) {
        Debug.LogError("[StaticData] Failed to load stats DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }

    public void AsyncAchievementsLoadedHandler(EsMissionDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      achievementDB = pAsset;

      if(achievementDB == null) {
        Debug.LogError("[StaticData] Failed to load achievement DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }

    public void AsyncMissionsLoadedHandler(EsMissionDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      missionDB = pAsset;

      if(missionDB == null) {
        Debug.LogError("[StaticData] Failed to load missions DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }

    public void AsyncRewardsLoadedHandler(EsRewardDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      rewardDB = pAsset;

      if(rewardDB == null) {
        Debug.LogError("[StaticData] Failed to load Rewards DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }

    public void AsyncPowerupsLoadedHandler(EsPowerupDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      powerupDB = pAsset;

      if(powerupDB == null) {
        Debug.LogError("[StaticData] Failed to load Powerup DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }
    
    public void AsyncSoundsLoadedHandler(KoSoundDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      soundDB = pAsset;

      if(soundDB == null) {
        Debug.LogError("[StaticData] Failed to load Sounds DB from " + NAME_AUDIO_DATA);
        errorLoading = true;
      }
    }

    public void AsyncStoreLoadedHandler(EsStoreProductDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      storeDB = pAsset;

      if(storeDB == null) {
        Debug.LogError("[StaticData] Failed to load Store DB from " + NAME_STATIC_DATA);
        errorLoading = true;
      }
    }

    public void AsyncVoicesLoadedHandler(KoVOEventDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      voEventDB = pAsset;

      if(voEventDB == null) {
        Debug.LogError("[StaticData] Failed to load Audio Event DB from " + NAME_AUDIO_DATA);
        errorLoading = true;
      }
    }

    /// <summary>
    /// Hands the language asset to the localization manager; staticDataDB is left to the static
    /// data asset.
    /// </summary>
    public void AsyncLanguageDataLoadedHandler(KoStaticDataDatabase pAsset, bool pIsNewAsset, AssetBundle pBundle, bool pIsNewBundle) {
      // A null asset sets errorLoading, but a missing localization manager is only logged.
      if(pAsset != null) {
        if(KoLocalizationManager.Instance != null) {
          KoLocalizationManager.Instance.LoadLanguage(pAsset);
        } else {
          Debug.LogError("[StaticData] KoLocalizationManager does not exist");
        }
      } else {
        Debug.LogError("[StaticData] Failed to langauge data for " + currentLanguage);
        errorLoading = true;
      }
    }
#endregion

#region STATIC_FUNCTIONS
    public List<string> GetStringList(string key) {
      // Returns null for an unknown key after logging an error.
      List<string> ret = null;

      if(!TryGetStringList(key, out ret)) {
        Debug.LogError("[StaticVariable] Unknown key \"" + key + "\"");
      }

      return ret;
    }

    public bool TryGetStringList(string key, out List<string> ret) {
      // Throws if called before StaticData exists. The stored value is parsed as JSON and each
      // element is turned into a string, so ["a","b"] gives a two-item list.
      if(staticData.ContainsKey(key)) {
        ret = new List<string>();

        JSONNode staticDataNode = JSONNode.Parse(staticData[key]);

        for(int i = 0; i < staticDataNode.Count; i++) {
          ret.Add(staticDataNode[i]);
        }

        return true;
      }

      ret = null;

      return false;
    }
#endregion

#region OTHER
    public void LoadLanguage(string languageId) {
      if(!string.IsNullOrEmpty(languageId)) {
        currentLanguage = languageId;

        // The id is lower-cased for the file name, so "EN" loads
        // Assets/Data/localization/en.asset.
        KoAssetLoader.Instance.LoadPersistentAsset<KoStaticDataDatabase>(NAME_LOCALIZATION_DATA, PATH_LOCALIZATION_DATA + (languageId.ToLower()) + ASSET_POSTFIX, AsyncLanguageDataLoadedHandler);
      } else {
        Debug.LogWarning("[EsStaticData] Trying to load empty language");
      }
    }
#endregion

#region ILOADABLE
    /// <summary>
    /// Explicit interface member that forwards to the base IsLoaded property, which BeginLoad sets.
    /// </summary>
    bool ILoadable.IsLoaded {
      get { 
        return IsLoaded; 
      }
      set { 
        IsLoaded = value; 
      }
    }
#endregion
  }
}
