/*
 * Grants rewards and promotional codes into the player's data. After static data finishes loading,
 * a coroutine copies the reward database into a dictionary keyed by reward id. Until that happens,
 * GetRewards logs an error and returns null, and Award logs an error and returns false. Redeem
 * codes are read lazily from the "RedeemCodes" title data JSON the first time they are needed and
 * are indexed by hash. RedeemCode checks the upper-cased code's hash against that index, its time
 * window and the player's redeemed list, then adds the item and saves. Award walks a reward's
 * items and routes each by type to coins, plain items, multipliers or equipped van parts, then
 * saves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Quavarel;
using PrideLin;
using Quavarel.Achievements;
using Quavarel.Managers;

using KoNewtonsoft.Json;

using EndlessEngine;

namespace UndeadCityRun {
    public class UdRewardManager : KoSingletonComponent<UdRewardManager>{

        public const string REWARD_CLAIMED = "REWARD_CLAIMED";
        public const string MONEY_ICON = "ui_icon_coin";
        public const string FIRST_AID_ICON = "ui_icon_medkit";
        public const string SCORE_MULTIPLIER = "ui_ten_percent";

        /// <summary>
        /// Results are bit flags and can combine; for example, a code that is both outside its
        /// window and already redeemed returns Expired | AlreadyClaimed. Successful is zero,
        /// meaning no bit is set.
        /// </summary>
        [Flags]
        public enum RedeemResult : int {
            Successful = 0,
            AlreadyClaimed = (1 << 1),
            Expired = (1 << 2),
            InvalidCode = (1 << 3),
            Unknown = (1 << 16)
        }

        /// <summary>
        /// Cache of redeem codes keyed by hash. It stays null until a load produces at least one
        /// entry.
        /// </summary>
        private Dictionary<uint, UdRedeemCodeData> _redeemCodes = null;
        /// <summary>
        /// Loads on first access only. If the title data is empty, parses to an empty list, or the
        /// load throws, the cache stays null, this property returns null, and the next access tries
        /// the load again. Callers must handle null.
        /// </summary>
        private Dictionary<uint, UdRedeemCodeData> RedeemCodes {
            get {
                if (_redeemCodes == null) {
                    try {
                        string serverData = KoSingletonManager<UdPlayFabManager>.Get.GetTitleData("RedeemCodes");

                        if (!string.IsNullOrEmpty(serverData)) {
                            var redeemCodesData   = JsonConvert.DeserializeObject<List<UdRedeemCodeData>>(serverData);
                            // An empty list leaves the cache null rather than empty, so later
                            // accesses read the title data again.
                            if (redeemCodesData.Count != 0) {
                                _redeemCodes = new Dictionary<uint, UdRedeemCodeData>();

                                for (int i = 0; i < redeemCodesData.Count; ++i) {
                                    var current = redeemCodesData[i];
                                    // Assigning through the indexer instead of calling Add means a
                                    // repeated hash keeps the last entry instead of throwing.
                                    _redeemCodes[current.hash] = current;
                                }
                            }
                        } else {
                            KoLogger.LogError(
                                "Unable to download redeemcodes from server"
                            );
                        }
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                }

                return _redeemCodes;
            }
        }
        
        /// <summary>
        /// Reward table keyed by reward id. It stays empty until WaitForPersistentDataLoaded fills
        /// it.
        /// </summary>
        private Dictionary<string, EsReward>  rewards = new Dictionary<string, EsReward>();

        protected override void Awake(){
			base.Awake();
		}

		protected override void Start(){
			base.Start();

			StartCoroutine(WaitForPersistentDataLoaded());
		}
        
		/// <summary>
		/// Polls once per frame until static data reports it has loaded, then rebuilds the reward
		/// table. Add throws on a duplicate reward id, which ends the coroutine with the table only
		/// partly filled.
		/// </summary>
		private IEnumerator WaitForPersistentDataLoaded(){
			while(EsStaticData.Instance.DataLoaded == false) {
                yield return new WaitForEndOfFrame();
                continue;
            };

            rewards = new Dictionary<string, EsReward>();

            for (int i= 0; i < EsStaticData.Instance.RewardDB.Count; i++){
                rewards.Add(EsStaticData.Instance.RewardDB.reward(i).rewardId, EsStaticData.Instance.RewardDB.reward(i));
            }
		}

        /// <summary>
        /// Returns null both when the code list could not be loaded and when the hash is not in it.
        /// RedeemCode reports either case as InvalidCode.
        /// </summary>
        private UdRedeemCodeData GetRedeemCodeData(UInt32 hash) {
            UdRedeemCodeData ret = null;

            if (RedeemCodes != null) {
                RedeemCodes.TryGetValue(hash, out ret);
            }

            return ret;
        }

        /// <summary>
        /// Looks up a reward by id, and logs and returns null when the id is unknown. With
        /// replaceToken, each token item whose token type is already at its maximum is turned into
        /// coins on a copy of the reward, and the reward's icon becomes the coin icon.
        /// </summary>
        public EsReward GetRewards(string rewardID, bool replaceToken = true){
            EsReward ret;
            if(!rewards.TryGetValue(rewardID, out ret)) { 
                ret = null;
                Debug.LogError("Unkown reward requested: " + rewardID);
            }

            //In case a token has been awarded, before we get more tokens, award result should display coins
            if (ret != null && replaceToken) {
                for (int i = 0; i < ret.items.Count; ++i) {
                    if (ret.items[i].type == "token" && KoSingletonComponent<UdTokenManager>.Instance.MaxTokenReached(ret.items[i].parameter)) {
                        ret = new EsReward(ret);//create copy to not change the original reward
                        ret.iconId = MONEY_ICON;
                        ret.items[i].type = "coins";
                        ret.items[i].parameter = string.Empty;
                        int gain = Convert.ToInt32(EsStaticData.Instance.StaticData["coinsPerToken"]);
                        // For example, 3 tokens with coinsPerToken set to 100 become 300 coins.
                        ret.items[i].value = ret.items[i].value * gain;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Redeem a promotional code. The code is converted to upper case before lookup.
        /// </summary>
        public RedeemResult RedeemCode(string code) {
            // Starts with no bits set. Each failed check ORs in its own bit, so the caller sees
            // every reason at once.
            RedeemResult status = RedeemResult.Successful;

            // Upper-casing makes the lookup case-insensitive, so "abc" and "ABC" give the same
            // hash. A null code throws here, before the try block.
            code = code.ToUpper();
            // Codes are matched only by hash; the server list is keyed by the hash stored in each
            // entry.
            UInt32 hash = Hash.StringToUInt(code);

            try {
                UdRedeemCodeData item = GetRedeemCodeData(hash);

                if (item != null) {
                    // A null window means the code never expires. Both checks always run, so
                    // several failure bits can be set together.
                    if (item.timeWindow != null && !item.timeWindow.IsActive(DateTime.Now)) {
                        status |= RedeemResult.Expired;
                    }

                    if (KoSingletonPrefab<UdPlayerData>.Instance.redeemedCodes.Contains(hash)) {
                        status |= RedeemResult.AlreadyClaimed;
                    }
                    
                    // Only a code with no failure bits is granted. Its hash is recorded before the
                    // item is added and before the save to local storage and cloud, so a second
                    // attempt returns AlreadyClaimed.
                    if (status == RedeemResult.Successful) {
                        KoSingletonPrefab<UdPlayerData>.Instance.redeemedCodes.Add(hash);

                        // The item id is passed to RewardItem as-is, so it bypasses Award's
                        // routing by type: there is no token-to-coin swap and no multiplier
                        // recalculation.
                        RewardItem(item.item, item.quantity, false);

                        UdSerializationManager.Get.SaveToLocalAndCloud();
                    }
                } else {
                    status |= RedeemResult.InvalidCode;
                }
            } catch (Exception e) {
                Debug.LogException(e);

                // Any exception replaces every earlier bit with Unknown.
                status = RedeemResult.Unknown;
            }

            return status;
        }

        /// <summary>
        /// Grants every item of a reward. A type of "Purchase" marks the grants as bought;
        /// otherwise type and context only go into the economy event. Returns false for a blank or
        /// unknown id. Both helper methods always return true, so the loop reaches every item.
        /// </summary>
        public bool Award(string rewardId, string type = "Reward", string context=""){
            
            bool awarded = false;

            if (false == string.IsNullOrEmpty(rewardId)) {
                EsReward nextReward;
                int totalCoins = 0;
                int totalFirstAid = 0;

                bool purchase = false;
                if(type == "Purchase")
                    purchase = true;

                if(rewards.TryGetValue(rewardId,out nextReward)){
                    awarded = true;

                    // The "&& awarded" condition would stop the loop at the first grant that
                    // returns false.
                    for(int i = 0; i < nextReward.items.Count && awarded; ++i){
                        switch(nextReward.items[i].type){
                            case "coins":
                                // The event total uses the raw value, not the amount actually
                                // added. For example, 100 coins with a BaseCreditMultiplier of 2
                                // adds 200 but reports 100.
                                awarded = AwardCoins((int)nextReward.items[i].value, purchase);
                                totalCoins += (int)nextReward.items[i].value;
                                break;
                            case "first aid kit":
                                awarded = RewardItem(nextReward.items[i].type, (int)nextReward.items[i].value, purchase);
                                totalFirstAid += (int)nextReward.items[i].value;
                                break;
                            case "coin doubler":
                            case "more brains":
                                awarded = RewardItem(nextReward.items[i].type, (int)nextReward.items[i].value, purchase);
                                // Multipliers are recalculated right after the item is added, so
                                // the new item is included.
                                KoSingletonPrefab<UdPlayerData>.Instance.CalculateMultipliers();
                                break;
                            case "scoreMultiplier":
                                // This case leaves awarded unchanged and ignores the item's value.
                                // It adds the configured amount to the live score multiplier
                                // instead.
                                KoSingletonComponent<UdScoreManager>.Instance.ChangeScoreMultiplier(KoSingletonPrefab<UdGameManager>.Instance.Settings.GameplaySettings.ScoreMultiplierToAdd);
                                break;
                            case "VanFront":
                                // For van parts, parameter is the id of the item added, and that
                                // item is then equipped immediately.
                                awarded = RewardItem(nextReward.items[i].parameter,(int)nextReward.items[i].value, purchase);
                                KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanFront = nextReward.items[i].parameter;
                                break;
                            case "VanArmour":
                                awarded = RewardItem(nextReward.items[i].parameter,(int)nextReward.items[i].value, purchase);
                                KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanArmor = nextReward.items[i].parameter;
                                break;
                            case "VanGuns":
                                awarded = RewardItem(nextReward.items[i].parameter,(int)nextReward.items[i].value, purchase);
                                KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanGuns = nextReward.items[i].parameter;
                                break;
                            case "VanWheels":
                                awarded = RewardItem(nextReward.items[i].parameter,(int)nextReward.items[i].value, purchase);
                                KoSingletonPrefab<UdPlayerData>.Instance.EquippedVanWheels = nextReward.items[i].parameter;
                                break;
                            case "token":
                                // This is the same cap check as in GetRewards. At the maximum,
                                // each token becomes coinsPerToken coins, which AwardCoins then
                                // multiplies by BaseCreditMultiplier. These coins are not added to
                                // totalCoins, so the economy event leaves them out. Below the
                                // maximum, the item added is the parameter followed by "_token".
                                if(KoSingletonComponent<UdTokenManager>.Instance.MaxTokenReached(nextReward.items[i].parameter)) {
                                    int extra = Convert.ToInt32(EsStaticData.Instance.StaticData["coinsPerToken"]);
                                    awarded = AwardCoins((int)nextReward.items[i].value * extra, purchase);
                                }
                                else {
                                    string type_ = nextReward.items[i].parameter + "_token";
                                    awarded = RewardItem(type_, (int)nextReward.items[i].value, purchase);
                                }
                                break;
                            default:
                                // Any other type is added as an item named by the type string.
                                awarded = RewardItem(nextReward.items[i].type, (int)nextReward.items[i].value, purchase);
                                break;
                        }
                    }

                    // The economy event fires only when the reward held coins or first aid kits.
                    // The save that follows runs for every known reward.
                    if (totalCoins != 0 || totalFirstAid != 0) {
                        KoEvents.DispatchEvent("In_Game_Economy", new object[] { type, rewardId, totalCoins, totalFirstAid, context});
                    }

                    UdSerializationManager.Get.Save();
                }
                else {
                    Debug.LogError("Unkown reward ID specified: " + rewardId);
                }
            } else {
                Debug.LogError("Tried to award a blank reward");
            }

            return awarded;
        }

        /// <summary>
        /// Multiplies by the player's BaseCreditMultiplier; for example, 50 coins with a multiplier
        /// of 3 adds 150. Always returns true.
        /// </summary>
        protected bool AwardCoins(int coins, bool purchase) {
            int creditMultiplier = KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;
            KoSingletonPrefab<UdPlayerData>.Instance.AddItem("coins", coins * creditMultiplier, purchase);

            return true;
        }
        /// <summary>
        /// Adds the count unchanged and always returns true.
        /// </summary>
        protected bool RewardItem(string itemId, int numItem, bool purchase) {
            KoSingletonPrefab<UdPlayerData>.Instance.AddItem(itemId, numItem, purchase);

            return true;
        }

    }
}
