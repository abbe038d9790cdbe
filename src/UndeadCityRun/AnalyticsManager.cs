using UnityEngine;
using Quavarel.Managers;
using Quavarel.Analytics;
using EndlessEngine;
using System.Collections;
using System.Collections.Generic;
using PrideLin;
using PrideLin.StoreKit;
using PrideLin.Social;
using System;
using KoNewtonsoft.Json;

namespace UndeadCityRun
{
    public class AnalyticsManager : KoSingletonComponent<AnalyticsManager>, KoEventListener
    {
        //Kongregate Constants
        public const string SESSION_STARTED = "SessionStarted";
        public const string ACTION_STARTED = "ActionStarted";
        public const string ACTION_STOPPED = "ActionStopped";
        public const string TUTORIAL_STEP = "TutorialStep";
        public const string START_RUN = "StartRun";
        public const string END_RUN = "EndRun";
        public const string AD_STARTED = "AdStarted";
        public const string AD_ENDED = "AdEnded";
        public const string PURCHASE_ATTEMPTED = "Purchase_Attempted";
        public const string PURCHASE_MADE = "Purchase_Made";
        public const string PURCHASE_FAILED = "Purchase_Failed";
        public const string IN_GAME_ECONOMY = "In_Game_Economy";
        public const string GAIN_CURRENCY = "GainCurrency";
        public const string IOS = "iOS";
        public const string ANDROID = "Android";
        public const string WEBPLAYER = "WebPlayer";

        //Event Constants
        public const string NEW_LOCATION_TIME = "NewLocation_Time";
        public const string ADVANCED_LOCATION = "Advanced";
        public const string LOCATION_NUM = "Location_Num";

        public const string PRESTIGED = "Prestiged";
        public const string PRESTIGED_NUM = "Prestige_Num";
        public const string PRESTIGED_TIME = "Prestiged_Time";
        public const string PRESTIGED_DPS = "Prestiged_DPS";
        public const string PRESTIGED_LOCATION = "Prestiged_Location";
        public const string PRESTIGED_SLOTS = "Prestiged_Slots";
        public const string DPS = "DPS";

        public const string GADGET_NAME = "GADGET_NAME";
        public const string GADGET_LEVEL = "GADGET_LEVEL";
        public const string SLOT_NAME = "Slot";
        public const string SLOT_LEVEL = "SlotLevel";
        public const string SLOT_BONUS_UNLOCKED = "SlotBonusUnlocked";

        public const string ACHIEVEMENT_CLAIMED = "AchievementClaimed";
        public const string ACHIEVEMENT_ID = "AchievementID";
        public const string ACHIEVEMENT_REWARD_TYPE = "RewardType";
        public const string ACHIEVEMENT_REWARD_AMOUNT = "RewardAmount";
        public const string ACHIEVEMENT_REWARD_LEVEL = "RewardLevel";

        public const string AD_EFFECT = "AD_EFFECT";
        public const string AD_REWARD = "AD_REWARD";
        public const string AD_VALUE = "AD_VALUE";

        public const string ITEM_NAME = "ITEM_NAME";
        public const string ITEM_TYPE = "ITEM_TYPE";
        public const string ITEM_COUNT = "ITEM_COUNT";

        public const string PLAYER_ACTION = "PlayerAction";

        //Sub Event Constants
        public const string LOCATION_PREFIX = "Location ";
        public const string PRESTIGE_PREFIX = "Prestige ";
        public const string SLOT_PREFIX = "Slot ";
        public const string SLOT_BONUS_PREFIX = "Slot Level ";
        public const string CAT_PREFIX = "Cat ";
        public const string CAT_BONUS_PREFIX = "Cat Level ";

        //Stats Constants
        public const string SESSION_ID = "quavarel_session_id";
        public const string IS_DEVELOPMENT_BUILD = "is_development_build";

        //Currency Constants
        public const string SOFT_CURRENCY_BALANCE = "soft_currency_balance";
        public const string SOFT_CURRENCY_BOUGHT = "soft_currency_bought";
        public const string SOFT_CURRENCY_SPENT = "soft_currency_spent";
        public const string SOFT_CURRENCY_EARNED = "soft_currency_earned"; 

        public const string HARD_CURRENCY_BALANCE = "hard_currency_balance";
        public const string HARD_CURRENCY_BOUGHT = "hard_currency_bought";
        public const string HARD_CURRENCY_SPENT = "hard_currency_spent";
        public const string HARD_CURRENCY_EARNED = "hard_currency_earned"; 

        //Tournament Constants
        public const string LEADERBOARD_SCORE = "leaderboard_score";
        public const string LEADERBOARD_RANK = "leaderboard_rank";
        public const string FILTER_TYPE = "filter_type";
        public const string TURORIAL_COMPLETED = "tutorial_completed";

        //Kongregate Constants
        public const string KONG_PRESTIGED = "play_prestige";
        public const string KONG_PRESTIGE_CURRENCY_BALANCE = "soft_currency_2_balance";
        public const string KONG_PRESTIGED_NUM = "num_prestige";
        public const string KONG_MAX_LOCATION = "max_progress";
        public const string KONG_MAX_DPS = "max_party_strength";
        public const string KONG_CAT_SUMMARY = "heroes_summary";
        public const string KONG_SLOTS_UNLOCKED = "max_party_size";

        public const string KONG_CAT_ID = "hero_id";
        public const string KONG_CAT_STARS = "hero_rank";
        public const string KONG_CAT_LEVEL = "hero_level";

        public const string KONG_TYPE = "type";

        //Kongregate Constants
        public const string KONG_TRANSACTION = "economy_transactions";

        //Kongregate Common Constants
        public const string KONG_LOCATION = "current_progress";
        public const string KONG_DPS = "current_party_strength";
        public const string KONG_CRIT_DPS = "current_crit_strength";
        public const string KONG_DAMAGE_BUFF = "current_damage_buff";
        public const string KONG_CRIT_BUFF = "current_crit_buff";
        public const string KONG_GOLD_BUFF = "current_gold_buff";
        public const string KONG_AUTO_CRIT_BUFF = "auto_crit_on";
        public const string KONG_CURRENT_VERSION = "dev_client_version_manual";
        public const string KONG_FIRST_VERSION = "first_dev_client_version_manual";
        public const string KONG_NUM_ACHIEVEMENTS = "num_achievements";
        public const string KONG_NUM_HEROES = "num_heroes";

        //Kongregate IAP Constants
        public const string IAP_ATTEMPTS = "iap_attempts";
        public const string IAP_TRANSACTIONS = "iap_transactions";
        public const string IAP_FAILS = "iap_fails";
        public const string IAP_ID = "iap_id";
        public const string IAP_TYPE = "type";
        public const string IAP_LOCAL_CURRENCY_TYPE = "local_currency_type";
        public const string IAP_CURRENCY_COST = "local_currency_cost";
        public const string IAP_USD_COST = "usd_cost";
        public const string IAP_PRODUCT_ID = "product_id";
        public const string IAP_HARD_CURRENCY_CHANGE = "hard_currency_change";
        public const string IAP_RECEIPT_ID = "receipt_id";
        public const string IAP_FAILURE_REASON = "fail_reason";

        //Kongregate Tutorial Constants
        public const string TUTORIAL_STEP_ENDS = "tutorial_step_ends";
        public const string TUTORIAL_TYPE = "tutorial_type"; 
        public const string TUTORIAL_DESCRIPTION = "description"; 
        public const string TUTORIAL_STEP_NUMBER = "step_number"; 
        public const string TUTORIAL_IS_FINAL = "is_final"; 

        //Kongregate Prestige Constants
        public const string PRESTIGE_SOFT_CURRENCY = "soft_currency_change"; 
        public const string PRESTIGE_PRESTIGE_CURRENCY = "soft_currency_2_change";

        //Kongregate Constants
        public const string RESOURCES_SUMMARY = "resources_summary";
        public const string SOFT_CURRENCY_CHANGE = "soft_currency_change";
        public const string HARD_CURRENCY_CHANGE = "hard_currency_change";
        public const string EC_CONTEXT = "context_of_offer";

        //Kongregate Ad Variables
        public const string AD_WATCHED = "ad_watched";

        //Kongregate Event Variables
        public const string LOOT_DROP = "loot_drop";

        //Kongregate Prestige
        public const string PRESTIGE_PURCHASE = "prestige_purchase";

        //Slot Purchase Category
        public const string KONG_SLOT_NAME = "slot_name";
        public const string KONG_SLOT_NUMBER = "slot_number";

        //Navigation Constants
        public const string KONG_MOVED = "nav_actions";
        public const string KONG_MOVED_TO = "nav_element_name";
        public const string KONG_MOVED_FROM = "origin";
        public const string KONG_OPEN_CLOSE = "result";

        public const string PLAY_STARTS = "play_starts";
        public const string PLAY_ENDS = "play_ends";
        public const string PLAY_ID = "play_id";
        public const string PLAY_MODE = "mode";
        public const string PLAY_CHECKPOINTS = "checkpoints_hit";
        public const string PLAY_END_DISTANCE = "end_distance";
        public const string PLAY_SCORE = "end_score";
        public const string PLAY_END_TYPE = "end_type";
        public const string PLAY_END_LOCATION = "end_location";
        public const string HUMAN_RUN = "human_run";
        public const string ZOMBIE_RUN = "zombie_run";
		
        public const string AD_START = "ad_start";
        public const string AD_END = "ad_end";
        public const string AD_IS_OPTIONAL = "is_optional";
        public const string AD_TYPE = "ad_type";
        public const string AD_CONTEXT_OF_OFFER = "context_of_offer";
        public const string AD_KONG_REWARD = "reward";
        public const string AD_REWARDED_VIDEO = "Rewarded Video";
        public const string AD_REWARD_CATEGORY = "Reward Category";
        public const string AD_REWARD_QUANTITY = "Reward Quanity";
        public const string AD_REWARD_ABILITY = "Reward Ability";
		
        public const string KONG_ERROR = "error";
        public const string KONG_ERROR_CATEGORY = "category";
        public const string KONG_LOADING_ENDS = "loading_ends";
        public const string KONG_LOADING_ENDS_TYPE = "loading_type";
        public const string KONG_LOADING_ENDS_TIME = "load_time_ms";

        //Currency Shared Event Constants
        public const string RUN_CASH = "Run Cash";
        public const string ACHIEVEMENT_REWARD = "Achievement Reward";
        public const string MISSION_REWARD = "Mission Reward";
        public const string ON_TRACK_PICKUP = "On Track Pickup";
        public const string POWERUP_PURCHASE = "Powerup Purchase";
        public const string PUSHER_PURCHASE = "Pusher Purchase";
        public const string WEAPON_PURCHASE = "Weapon Purchase";
        public const string AMMO_PURCHASE = "Ammo Purchase";
        public const string GUN_RELOAD = "Gun Reload";
        public const string CHARACTER_PURCHASE = "Character Purchase";
        public const string VAN_PART_PURCHASE = "Van Part Purchase";
        public const string UPGRADE_PURCHASE = "Upgrade Purchase";
        public const string CHECKPOINT_MENU = "Checkpoint Menu";
        public const string MAIN_STORE = "Main Store";
        public const string MAIN_MENU = "Main Menu";
        public const string REVIVE = "Revive";
        public const string SAVE_ME = "Save Me";


        char[] startChar = new char[2] { '$', ' ' };

        [SerializeField]
        protected KoKongregateMobileManager kongManager;


        private string RunId = string.Empty;

        LoadResponse loadResponse;

        int humanTutorialSteps = 0;
        int zombieTutorialSteps = 0;

        bool canSendEvents = true;
        List<QueuedEvent> eventQueue = new List<QueuedEvent>();

        int Deaths = 0;


        protected override void Awake()
        {
            base.Awake();
        }

        protected override void Start()
        {
            base.Start();
            SetListeners();
        }

        protected override void OnDestroy()
        {
            ClearListeners();
            base.OnDestroy();
        }

        void SetListeners()
        {
            KoEvents.RegisterEventListener(SESSION_STARTED, this, SessionStarted);
            KoEvents.RegisterEventListener("PLAYER_DATA_LOADED", this, DataInitializedListener);
            KoEvents.RegisterEventListener(TUTORIAL_STEP, this, OnManualTutorialStep);
            KoEvents.RegisterEventListener("LEVEL_START", this,  OnStartRun);
            KoEvents.RegisterEventListener("LEVEL_END", this,  OnEndRun);
            KoEvents.RegisterEventListener(AD_STARTED, this, OnAdStarted);
            KoEvents.RegisterEventListener(AD_ENDED, this, OnAdEnded);
            KoEvents.RegisterEventListener(PURCHASE_ATTEMPTED, this, OnPurchaseAttempted);
            KoEvents.RegisterEventListener(PURCHASE_MADE, this, OnPurchaseMade);
            KoEvents.RegisterEventListener(PURCHASE_FAILED, this, OnPurchaseFailed);
            KoEvents.RegisterEventListener(IN_GAME_ECONOMY, this, OnEconomicTransaction);
            KoEvents.RegisterEventListener(ACTION_STARTED, this, ActionStarted);
            KoEvents.RegisterEventListener(ACTION_STOPPED, this, ActionStopped);
        }

        void ClearListeners()
        {
            KoEvents.RemoveListener(this);
        }
        
        public int LoadPrority
        {
            get { return 4; }
        }

        void DataInitializedListener(EventParamsInfo epi)
        {
            StartCoroutine(BeginLoad());
        }


        public virtual System.Collections.IEnumerator BeginLoad()
        {
            if (kongManager != null)
            {
                kongManager.Initialize();
                SetKongCommonProps();
                kongManager.StartAnalytics();
            }

            SetLoadResponse(true, true, string.Empty);
            
            KoEvents.DispatchEvent(SESSION_STARTED);

            yield break;
        }

        public virtual void ResetData()
        {
            throw new System.NotSupportedException();
        }

        public LoadResponse GetLoadResponse()
        {
            return loadResponse;
        }

        public void SetLoadResponse(bool loadComplete, bool success = true, string message = "")
        {
            loadResponse.loadComplete = loadComplete;
            loadResponse.success = success;
            loadResponse.message = message;
        }

        void AddCommonInfoToParameters(ref Dictionary<string, string> parameters)
        {
            //Get Session Id
            float sessionId = UdPlayerData.Instance.getStatVal("Sessions");

            //Created From Editor
            string isDevelopmentBuild = string.Empty;
            #if UNITY_EDITOR
            isDevelopmentBuild = "YES";
            #else
            isDevelopmentBuild = "NO";
            #endif

            parameters.Add(SESSION_ID, sessionId.ToString());
            parameters.Add(IS_DEVELOPMENT_BUILD, isDevelopmentBuild);

        }

        public void SetKongCommonProps()
        {
            KongregateAPI api = KongregateAPI.GetAPI();

            if (api != null)
            {
                api.Analytics.SetCommonPropsCallback(delegate
                { 
                    Dictionary<string, object> commonProps = new Dictionary<string, object> ()  { 
                        { HARD_CURRENCY_BALANCE, UdPlayerData.Instance.NumItem("first aid kit") }, 
                        { HARD_CURRENCY_BOUGHT, UdPlayerData.Instance.getStatVal("MedkitsBought") }, 
                        { HARD_CURRENCY_SPENT, UdPlayerData.Instance.getStatVal("MedkitsUsed") }, 
                        { HARD_CURRENCY_EARNED, UdPlayerData.Instance.getStatVal("MedkitsEarned") }, 
                        { SOFT_CURRENCY_BALANCE, UdPlayerData.Instance.NumItem("coins") }, 
                        { SOFT_CURRENCY_BOUGHT, UdPlayerData.Instance.getStatVal("CoinsBought") }, 
                        { SOFT_CURRENCY_SPENT, UdPlayerData.Instance.getStatVal("CoinsSpent") }, 
                        { SOFT_CURRENCY_EARNED, UdPlayerData.Instance.getStatVal("CoinsEarned") }, 
                        { TURORIAL_COMPLETED, UdPlayerData.Instance.HasDoneTutorial == 1 ? true : false }, 
                        { LEADERBOARD_SCORE, UdPlayerData.Instance.LastLeaderboardScore }, 
                        { LEADERBOARD_RANK, UdPlayerData.Instance.LastLeaderboardRank }, 
                        { FILTER_TYPE, UdPlayerData.Instance.AnalyticsFilter }  
                    }; 
                    return commonProps;
                });
            }
			else
			{
				Debug.LogError("Error setting Kongregate common parameters");
			}
        }

        void SessionStarted(EventParamsInfo epi)
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            AddCommonInfoToParameters(ref parameters);
            TryLogEvent(SESSION_STARTED, parameters);
        }

        public bool CanSendEvents
        {
            get
            {
                return canSendEvents;
            }
            set
            {
                if (canSendEvents != value)
                {
                    canSendEvents = value;
                    if (canSendEvents)
                    {
                        SendQueuedEvents();
                    }
                }
            }
        }

        public void SendQueuedEvents()
        {
            for (int i = 0; i < eventQueue.Count; i++)
            {
                SendEvent(eventQueue[i].eventId, eventQueue[i].parameters);
            }
            eventQueue.Clear();
        }

        void TryLogEvent(string eventId, Dictionary<string, string> parameters)
        {
            if (CanSendEvents)
            {
                SendEvent(eventId, parameters);
            }
            else
            {
                QueuedEvent queuedEvent = new QueuedEvent();
                queuedEvent.eventId = eventId;
                queuedEvent.parameters = parameters;
                eventQueue.Add(queuedEvent);
            }
        }

        void SendEvent(string eventId, Dictionary<string, string> parameters)
        {
            if (KoFlurry.Get != null)
            {
                KoFlurry.Get.LogEventWithParameters(eventId, parameters);
            }

            if (UDCrash.Exists)
            {
                UDCrash.Instance.LeaveBreadcrumbs(eventId);
            }
        }

        void LogKongEvent(string eventId, Dictionary<string, object> parametersObj)
        {

            if (kongManager != null)
            {
                SetKongCommonProps();
                kongManager.SendEvent(eventId, parametersObj);
            }
        }

        void ActionStarted(EventParamsInfo epi)
        {
            CanSendEvents = false;
        }

        void ActionStopped(EventParamsInfo epi)
        {
            CanSendEvents = true;
        }


        void OnStartRun(EventParamsInfo epi)
        {
            Dictionary<string, object> parameters = new Dictionary<string, object>();

            Deaths = 0;

            string Mode = KoSingletonPrefab<UdGameManager>.Instance.GameMode.ToString() + " Mode";
            RunId = "Run-" + UdPlayerData.UUID + "-" + System.DateTime.Now.ToString();
            
            parameters.Add(PLAY_ID, RunId);
            parameters.Add(PLAY_MODE, Mode);
            
            LogKongEvent(PLAY_STARTS, parameters);
        }

        void OnEndRun(EventParamsInfo epi)
        {
            string deathType = epi.GetObjectAtIndex<string>(0);
            if ( deathType == "Death" || KoSingletonPrefab<UdGameManager>.Instance.currentGameState != E_GameState.Dead)
            {
                Dictionary<string, object> parameters = new Dictionary<string, object>();

                Deaths++;

                string Mode = KoSingletonPrefab<UdGameManager>.Instance.GameMode.ToString() + " Mode";

                if (deathType == "Death")
                {
                    switch (KoSingletonPrefab<UdGameManager>.Instance.LastDeathType)
                    {
                        case E_DeathType.Zombie:
                            deathType = "Zombie Death";
                            break;
                        case E_DeathType.Obstacle:
                            deathType = "Obstacle Death";
                            break;
                        case E_DeathType.MovingObstacle:
                            deathType = "Moving Obstacle Death";
                            break;
                        case E_DeathType.Duck:
                            deathType = "Ducking Obstacle Death";
                            break;
                    }
                }

                parameters.Add(PLAY_ID, RunId);
                parameters.Add(PLAY_MODE, Mode);
                parameters.Add(PLAY_CHECKPOINTS, KoSingletonComponent<UdScoreManager>.Instance.CheckpointsReached);
                parameters.Add(PLAY_END_DISTANCE, KoSingletonComponent<UdScoreManager>.Instance.TotalDistanceTraveled);
                parameters.Add(PLAY_SCORE, KoSingletonComponent<UdScoreManager>.Instance.FinalScore());
                parameters.Add(PLAY_END_TYPE, deathType);

                string location = KoSingletonComponent<EsLevelManager>.Instance.Path.CurrentTrack.ToString();
                location = location.Remove(location.IndexOf(" ("));

                parameters.Add(PLAY_END_LOCATION, location);

                LogKongEvent(PLAY_ENDS, parameters);
            }
        }

        void OnAdStarted(EventParamsInfo epi)
        {
            bool isOptional = epi.GetObjectAtIndex<bool>(0);
            string adType = epi.GetObjectAtIndex<string>(1);
            string contextOfOffer = epi.GetObjectAtIndex<string>(2);

            Dictionary<string, object> parameters = new Dictionary<string, object>();

            parameters.Add(AD_IS_OPTIONAL, isOptional);
            parameters.Add(AD_TYPE, adType);
            parameters.Add(EC_CONTEXT, contextOfOffer);

            LogKongEvent(AD_START, parameters);
        }

        void OnAdEnded(EventParamsInfo epi)
        {
            string reward = epi.GetObjectAtIndex<string>(0);
            string adType = epi.GetObjectAtIndex<string>(1);
            string contextOfOffer = epi.GetObjectAtIndex<string>(2);


            Dictionary<string, object> parameters = new Dictionary<string, object>();
            
            parameters.Add(AD_KONG_REWARD, reward);
            parameters.Add(AD_TYPE, adType);
            parameters.Add(EC_CONTEXT, contextOfOffer);

            LogKongEvent(AD_END, parameters);
        }

        void OnPurchaseAttempted(EventParamsInfo epi)
        {
            string productId = epi.GetObjectAtIndex<string>(0);
            
            if (string.IsNullOrEmpty(productId) == false)
            {
                EsStoreProduct storeProduct = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(productId);

                Dictionary<string, object> parameters = new Dictionary<string, object>();

                parameters.Add(IAP_TYPE, storeProduct.name);
                parameters.Add(IAP_PRODUCT_ID, productId);

                double price = 0;
                if (storeProduct.price.Contains("?"))
                {
                    price = 0;
                    parameters.Add(IAP_LOCAL_CURRENCY_TYPE, "USD");
                    parameters.Add(IAP_CURRENCY_COST, price);
                }
                else
                {

                }
                if (kongManager != null)
                {
                    SetKongCommonProps();
                    kongManager.StartPurchase(productId, 1, parameters);
                }
            }
        }

        void OnPurchaseMade(EventParamsInfo epi)
        {
            string productId = epi.GetObjectAtIndex<string>(0);

            EsStoreProduct storeProduct = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(productId);

            string signature = null; 
            string signedData = null;

            string storeId = epi.GetObjectAtIndex<string>(2);

            AndroidReceiptInfo receiptInfo = null;
            try
            {
                receiptInfo = JsonConvert.DeserializeObject<AndroidReceiptInfo>(storeId);
            }
            catch
            {
                receiptInfo = null;
            }

            if (receiptInfo != null)
            {
                signature = receiptInfo.receiptJSON;
            }
            else
            {
                signature = null;
            }
            
            signedData = epi.GetObjectAtIndex<string>(3);


            Dictionary<string, object> parameters = new Dictionary<string, object>();

            int currencyAmount = 0;

            Hashtable table = storeProduct.items;

            ICollection keys = table.Keys;

            System.Collections.IEnumerator enu = keys.GetEnumerator();

            string currencyName = string.Empty;

            while (enu.MoveNext())
            {
                currencyName = enu.Current.ToString();
                currencyAmount = int.Parse(table[enu.Current].ToString());
            }

            parameters.Add(IAP_HARD_CURRENCY_CHANGE, 0);

            parameters.Add(IAP_TYPE, currencyName);

            parameters.Add(IAP_PRODUCT_ID, productId);

            double price = 0;
            if (storeProduct.price.Contains("?"))
            {
                price = 0;
                parameters.Add(IAP_LOCAL_CURRENCY_TYPE, "USD");
                parameters.Add(IAP_CURRENCY_COST, price);
            }
            else
            {
            }
            
            if (kongManager != null)
            {
                SetKongCommonProps();
                kongManager.FinishPurchase(true, signature, parameters, signedData);
            }
        }

        void OnPurchaseFailed(EventParamsInfo epi)
        {
            string errorMessage = epi.GetObjectAtIndex<string>(1);

            string productId = null;
            productId = epi.GetObjectAtIndex<string>(2);
            
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            
            parameters.Add(IAP_FAILURE_REASON, errorMessage);

            if (kongManager != null)
            {
                SetKongCommonProps();
                kongManager.FinishPurchase(false, productId, parameters, null);
            }
        }

        void OnManualTutorialStep(EventParamsInfo epi)
        {
            string stepDescription = epi.GetObjectAtIndex<string>(0);
            bool isLast = epi.GetObjectAtIndex<bool>(1);

            int stepNum = 0;
            string tutorialType = string.Empty;

            if (KoSingletonPrefab<UdGameManager>.Instance.GameMode == E_GameMode.Zombie)
            {
                tutorialType = "Zombie Tutorial";
                zombieTutorialSteps++;
                stepNum = zombieTutorialSteps;
            }
            else
            {
                tutorialType = "Human Tutorial";
                humanTutorialSteps++;
                stepNum = humanTutorialSteps;
            }

            string description = "Step " + stepNum + ", " + stepDescription;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            
            parameters.Add(TUTORIAL_TYPE, tutorialType);
            parameters.Add(TUTORIAL_DESCRIPTION, description);
            parameters.Add(TUTORIAL_STEP_NUMBER, stepNum);
            parameters.Add(TUTORIAL_IS_FINAL, isLast);

            LogKongEvent(TUTORIAL_STEP_ENDS, parameters);
        }


        void OnEconomicTransaction(EventParamsInfo epi)
        {
            string type = epi.GetObjectAtIndex<string>(0);
            string source = epi.GetObjectAtIndex<string>(1);
            int softAmount = epi.GetObjectAtIndex<int>(2);
            int hardAmount = epi.GetObjectAtIndex<int>(3);
            string contenxtOffer = epi.GetObjectAtIndex<string>(4);

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            
            parameters.Add(KONG_TYPE, type);
            parameters.Add(RESOURCES_SUMMARY, source);
            parameters.Add(HARD_CURRENCY_CHANGE, hardAmount);
            parameters.Add(SOFT_CURRENCY_CHANGE, softAmount);
            parameters.Add(EC_CONTEXT, contenxtOffer);
            LogKongEvent(KONG_TRANSACTION, parameters);
        }
		
        void OnTimeSinceStart(EventParamsInfo epi)
        {
            string loadType = epi.GetObjectAtIndex<string>(0);

            Dictionary<string, object> parameters = new Dictionary<string, object>();
			
            parameters.Add(KONG_LOADING_ENDS_TIME, System.Convert.ToInt32(UnityEngine.Time.realtimeSinceStartup * 1000f));
            parameters.Add(KONG_LOADING_ENDS_TYPE, loadType);

            LogKongEvent(KONG_LOADING_ENDS, parameters);
        }

        class QueuedEvent
        {
            public string eventId;
            public Dictionary<string, string> parameters;
        }

    }
}
