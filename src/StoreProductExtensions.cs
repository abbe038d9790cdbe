/*
 * Builds text replacements for a store product from the reward its rewardId points to. A missing
 * reward, or a null result from the reward, gives an empty dictionary.
 */
using System.Collections.Generic;

using EndlessEngine;
using PrideLin;
using UndeadCityRun;

public static class StoreProductExtensions
{
	public static Dictionary<string, string> ConstructReplacements(this EsStoreProduct product)
	{
		EsReward reward = UdShopManager.GetReward(product.rewardId);
		Dictionary<string, string> replacements = null;
        if (reward != null)
        {
            replacements = reward.ConstructReplacements();
        }
		if (replacements == null)
		{
			replacements = new Dictionary<string, string>();
		}
		return replacements;
	}
}
