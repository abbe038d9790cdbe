/*
 * Holds run bonuses (powerups) from static data, grouped by rarity, and picks random distinct
 * bonuses for requested rarities. Load waits one second, then waits until static data is loaded
 * and the loader is idle. It then fills the bonus table, the three rarity lists and a map from
 * powerup type to value type; GetRandomBonuses and GetBonusValueIfActive rely on all of these.
 * RunBonusPowerup holds the id of the active bonus, which is set from outside.
 * GetBonusValueIfActive converts that bonus's value according to its value type, or returns a
 * neutral default for the type. Reward bonuses are left out of random picks when they would grant
 * a token that is already at its maximum.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Quavarel;
using PrideLin;
using Quavarel.Managers;

using UnityEngine;

using EndlessEngine;
using KoNewtonsoft.Json;
using Quavarel.Purchase;

namespace UndeadCityRun {

    public class UdRunBonusManager : KoSingletonComponent<UdRunBonusManager>{
        /// <summary>
        /// These are matched against each powerup's rarity; a powerup with any other rarity lands
        /// in no list.
        /// </summary>
        public const string COMMON = "Common";
        public const string UNCOMMON = "Uncommon";
        public const string RARE = "Rare";

        /// <summary>
        /// Value types. The two percentage types are divided by 100 in GetBonusValueIfActive.
        /// </summary>
        public const string ADDITIVE = "Additive";
        public const string MULTIPLICATIVE = "Multiplicative";
        public const string MULTIPLICATIVE_PERCENTAGE = "Multiplicative Percentage";
        public const string ADDITIVE_PERCENTAGE = "Additive Percentage";

        /// <summary>
        /// Powerup type for bonuses that grant a reward. These are checked against the token cap
        /// before being offered.
        /// </summary>
        public const string REWARD = "reward";

        private Dictionary<string, EsPowerup>   runBonuses = new Dictionary<string, EsPowerup>();
        public Dictionary<string, EsPowerup>    RunBonuses { get { return runBonuses;} }
        
        /// <summary>
        /// Id of the active bonus; empty means none is active. When it is set, it must be a key of
        /// RunBonuses, or GetBonusValueIfActive throws.
        /// </summary>
        private string _runBonusPowerup      = string.Empty;
        public string RunBonusPowerup { get { return _runBonusPowerup; }set{ _runBonusPowerup = value;} }

        private List<string>	commonBonuses   = new List<string>();
        private List<string>	uncommonBonuses = new List<string>();
        private List<string>	rareBonuses     = new List<string>();

        /// <summary>
        /// Maps a powerup type to the value type of the first loaded powerup with that type. Later
        /// powerups of the same type do not change the mapping.
        /// </summary>
        private Dictionary<string,string>  valueTypes = new Dictionary<string, string>();

        public void Start(){
            StartCoroutine(Load());
        }

        private IEnumerator Load(){//have to wait until static data us parsed
            yield return new WaitForSeconds(1);

            while(EsStaticData.Instance.DataLoaded == false || KoLoader.Get.IsLoading){ 
                yield return new WaitForEndOfFrame();
            }

            for(int i = 0; i < EsStaticData.Instance.PowerupDB.Count; ++i){
                EsPowerup currentBonus = EsStaticData.Instance.PowerupDB.Powerup(i);

                // A duplicate powerup id makes Add throw, which ends the coroutine and leaves the
                // remaining powerups unloaded.
                runBonuses.Add(currentBonus.powerupId, currentBonus);

                // A powerup with an unknown rarity stays in runBonuses but is never picked at
                // random.
                switch(currentBonus.rarity){
                    case COMMON:
                        commonBonuses.Add(currentBonus.powerupId);
                        break;
                    case UNCOMMON:
                        uncommonBonuses.Add(currentBonus.powerupId);
                        break;
                    case RARE:
                        rareBonuses.Add(currentBonus.powerupId);
                        break;
                }

                //populate the list of multiplication types
                if(!valueTypes.ContainsKey(currentBonus.powerupType)){
                    valueTypes.Add(currentBonus.powerupType, currentBonus.valueType);
                }
            }
        }
        
        /// <summary>
        /// Returns one bonus id for each requested rarity, never repeating an id and skipping
        /// invalid reward bonuses. For example, ["Common","Common","Rare"] gives two different
        /// common ids and one rare id. Each requested rarity needs enough distinct valid bonuses in
        /// its list, because the draw repeats until it finds one. An empty list throws, because
        /// Range(0, 0) returns 0.
        /// </summary>
        public List<string> GetRandomBonuses(List<string> rarities){
            
            List<string> bonusIds = new List<string>();

            for(int i = 0; i < rarities.Count; ++i){
                
                string id = string.Empty;

                switch(rarities[i]){
                    case COMMON:
                        id = commonBonuses[UnityEngine.Random.Range(0, commonBonuses.Count)];
                        while(bonusIds.Contains(id) || !isValidBonus(id)){
                            id = commonBonuses[UnityEngine.Random.Range(0, commonBonuses.Count)];
                        }
                        // Inserting at i acts as an append only while every earlier rarity was
                        // known. An earlier unknown rarity leaves Count below i, and Insert then
                        // throws.
                        bonusIds.Insert(i,id);
                        break;
                    case UNCOMMON:
                        id = uncommonBonuses[UnityEngine.Random.Range(0, uncommonBonuses.Count)];
                        while(bonusIds.Contains(id) || !isValidBonus(id)){
                            id = uncommonBonuses[UnityEngine.Random.Range(0, uncommonBonuses.Count)];
                        }
                        bonusIds.Insert(i,id);
                        break;
                    case RARE:
                        id = rareBonuses[UnityEngine.Random.Range(0, rareBonuses.Count)];
                        while(bonusIds.Contains(id) || !isValidBonus(id)){
                          id = rareBonuses[UnityEngine.Random.Range(0, rareBonuses.Count)];
                        }
                        bonusIds.Insert(i,id);
                        break;
                    default: 
						Debug.LogError("Unkown rarity spotted: "+ rarities[i]);
						break;
                }
            }

            return bonusIds;
        }

        /// <summary>
        /// When the active bonus's powerup type equals bonusType, returns its value by value type.
        /// For a value of 25, Additive Percentage gives 0.25, Multiplicative Percentage gives 1.25,
        /// and any other type gives 25.
        /// </summary>
        public float GetBonusValueIfActive(string bonusType){
            float res = 0f;

            if(!string.IsNullOrEmpty(RunBonusPowerup) && runBonuses[RunBonusPowerup].powerupType == bonusType){
                switch(runBonuses[RunBonusPowerup].valueType){
                case ADDITIVE_PERCENTAGE:
                    res = runBonuses[RunBonusPowerup].value / 100f;
                    break;
                case MULTIPLICATIVE_PERCENTAGE:
                    res = 1f + runBonuses[RunBonusPowerup].value / 100f;
                    break;
                default:
                    res = runBonuses[RunBonusPowerup].value;
                    break;
                }
            }
            else{//group will get default value if no active bonus is present
                // The default comes from valueTypes, so bonusType must be a type seen during Load,
                // or this lookup throws. Multiplicative types default to 1 and all others to 0.
                switch(valueTypes[bonusType]){
                    case MULTIPLICATIVE:
                    case MULTIPLICATIVE_PERCENTAGE:
                        res = 1f;
                        break;
                    default:
                        res = 0f;
                        break;
                }
            }

            return res;
        }

        /// <summary>
        /// Only reward bonuses can fail. One fails when any item of its reward is a token whose
        /// type is already at its maximum. An unknown reward (null) counts as valid.
        /// </summary>
        private bool isValidBonus(string bonusId){
            bool res = true;    //type is assumed to be valid

            if(runBonuses[bonusId].powerupType == REWARD){
                // Passing false keeps token items as tokens. With replacement they would appear as
                // coins, and the cap check could not see them.
                EsReward currReward = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(runBonuses[bonusId].rewardId, false);

                if(currReward != null){
                    for(int i = 0; i < currReward.items.Count; ++i){
                        if(currReward.items[i].type == "token" && KoSingletonComponent<UdTokenManager>.Instance.MaxTokenReached(currReward.items[i].parameter)) {
                            res = false;
                            break;
                        }
                    }
                }
            }

            return res;
        }
    }
}
