/*
 * Offers one store coin pack to cover a coin shortfall. Init picks a pack for the required amount
 * and hands it to the shop entry with a purchase callback, or destroys the popup if no coin pack
 * exists. A successful purchase through the shop manager destroys the popup; a failed one leaves
 * it open.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using PrideLin;
using ProtoBuf;
using Quavarel.Managers;
using EndlessEngine;

namespace UndeadCityRun
{
	public class UdCoinPackPopup : MonoBehaviour
	{
		[SerializeField]
		private UdShopEntry shopEntry;

		public void Init(int amount)
		{
			EsStoreProduct product = PickCoinPack(amount);

			if(product != null)
			{
				shopEntry.Init(product, PurchaseProduct);
			}
			else
			{
				ClosePopup();
			}
		}

		private EsStoreProduct PickCoinPack(int amount)
		{
			EsStoreProduct packToBuy = null;

			// coinsMissing is zero or negative when the player already has enough; then the first
			// coin pack found is picked.
			int coinsMissing = amount - KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coins");

			int parsedCoins = 0;
			int mult = (KoSingletonPrefab<UdPlayerData>.Instance.NumItem("coin doubler") >= 1) ? 2 : 1;

			// iterating each pack and finding the smallest coin pack that can cover our needed amt
			for(int i = 0; i < KoSingletonManager<EsStaticData>.Instance.StoreDB.Count; i++)
			{
				EsStoreProduct product = KoSingletonManager<EsStaticData>.Instance.StoreDB.StoreProduct(i);

				EsReward reward = KoSingletonComponent<UdRewardManager>.Instance.GetRewards(product.rewardId, true);

				// Only rewards made of exactly one coins item count as coin packs.
				if(reward != null && reward.items.Count == 1 && reward.items[0].type == "coins")
				{
					int packCoins = System.Convert.ToInt32(reward.items[0].value * mult); //double needed for some stores

					// Example with packs listed as 100, 500 and 1000 coins and 250 missing: 100 is
					// taken, then 500 replaces it and covers 250, so the loop stops. With a
					// doubler the first counts as 200 and falls short, and the 500 pack counts as
					// 1000 and is picked. Packs are compared in store order, so a pack no larger
					// than the best so far is skipped; if none covers the gap, the largest seen is
					// returned.
					if(packCoins > parsedCoins)
					{
						parsedCoins = packCoins;
						packToBuy = product;

						// making sure we grab the smallest pack that can cover our amt
						if(parsedCoins >= coinsMissing)
						{
							break;
						}
					}
				}
			}

			return packToBuy;
		}

		public void PurchaseProduct(string productId)
		{
			if(Quavarel.Managers.KoSingletonManager<UdShopManager>.Get != null)
				Quavarel.Managers.KoSingletonManager<UdShopManager>.Get.PurchaseProduct(productId, CompletePurchase);
			else
				Debug.LogError("[UdStoreMenu] Shop not initialized.");
		}

		public void CompletePurchase(bool result)
		{
			if(result)
			{
				Destroy(gameObject);
			}
		}

		public void ClosePopup()
		{
			Destroy(gameObject);
		}
	}
}
