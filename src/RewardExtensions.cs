/*
 * Extension methods that turn a shop reward into final item counts and into localized text
 * replacements. A null reward yields zero counts and an empty dictionary.
 */
using System.Collections.Generic;
using EndlessEngine;
using PrideLin;
using UndeadCityRun;

public static class RewardExtensions
{

    public static int GetFinalCoinCount(this EsReward reward)
    {
        int count = 0;
        if (reward != null)
        {
            // The coin value is truncated to int before it is multiplied by the player's base
            // credit multiplier, e.g. a value of 50.7 with multiplier 2 gives 100.
            count = (int)UdShopManager.GetRewardItemValue(reward, "coins") * KoSingletonPrefab<UdPlayerData>.Instance.BaseCreditMultiplier;
        }
        return count;
    }

    public static int GetFinalFirstAidKitCount(this EsReward reward)
    {
        int count = 0;
        if (reward != null)
        {
            count = (int)UdShopManager.GetRewardItemValue(reward, "first aid kit");
        }
        return count;
    }

    public static Dictionary<string, string> ConstructReplacements(this EsReward reward)
    {
        Dictionary<string, string> replacements = new Dictionary<string, string>();
        if (reward != null)
        {
            // The keys "coins" and "firstAidKits" hold these counts after the localization manager
            // formats them.
            int coinCount = reward.GetFinalCoinCount();
            int firstAidKitCount = reward.GetFinalFirstAidKitCount();
            replacements["coins"] = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(coinCount);
            replacements["firstAidKits"] = KoSingletonPrefab<KoLocalizationManager>.Instance.Format(firstAidKitCount);
        }
        return replacements;
    }
}
