// J28 shop and J29 real-money purchase, through the game's managers as the boot joins them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EndlessEngine;
using Host.Scenes;
using PrideLin;
using Quavarel.Managers;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // A listener for the tests' own event registrations.
    internal sealed class Ear : KoEventListener
    {
    }

    // The economy's managers as the host's boot joins them, up to the main menu.
    internal sealed class Economy : KoEventListener
    {
        public readonly List<string> Events = new List<string>();
        public readonly List<string> Errors = new List<string>();
        public readonly Host.HostRunner Runner = new Host.HostRunner(TextWriter.Null);
        public UdPlayerData Player;

        public static Economy Boot(Action before = null)
        {
            var world = new Economy();
            before?.Invoke();
            Engine.Log = (type, message) =>
            {
                if (type == LogType.Exception || type == LogType.Error)
                {
                    world.Errors.Add(message);
                }
            };
            GameTest.BootToMenu(world.Runner);
            world.Player = UdPlayerData.Instance;
            Assert.True(world.Player.Initialized, string.Join("\n", world.Errors));
            Engine.RunSeconds(0.5f);
            return world;
        }

        public void Listen(params string[] names)
        {
            foreach (string name in names)
            {
                KoEvents.RegisterEventListener(name, this, epi => Events.Add(name));
            }
        }

        public void Run(float seconds)
        {
            Engine.RunSeconds(seconds);
        }
    }

    public class ShopTests : GameTest
    {
        private static UdUpgradePanel UpgradePanel()
        {
            var go = new GameObject("Upgrade");
            go.SetActive(false);
            UdUpgradePanel panel = go.AddComponent<UdUpgradePanel>();
            SceneKit.Wire(panel);
            SceneKit.Set(panel, "_isPermanentUpgrade", true);
            go.SetActive(true);
            return panel;
        }

        // J28: an upgrade is bought for coins through its buy button; with too few coins nothing is taken or counted.
        [Fact]
        public void UpgradeIsBoughtForCoinsOnlyWhenThePlayerHasEnough()
        {
            Economy world = Economy.Boot();
            UdUpgradePanel panel = UpgradePanel();
            int price = UdGameManager.Instance.Settings.PowerUpsUpgradeSettings[0].Price;
            world.Player.AddItem("coins", price - 1);

            panel.BuyButton.onClick.Invoke();
            Assert.Equal(0, world.Player.GetItemUpgradeLevel("Boombox"));
            Assert.Equal(price - 1, world.Player.NumItem("coins"));
            Assert.Equal(0f, world.Player.getStatVal("CoinsSpent"));

            world.Player.AddItem("coins", 1);
            panel.BuyButton.onClick.Invoke();
            Assert.Equal(1, world.Player.GetItemUpgradeLevel("Boombox"));
            Assert.Equal(0, world.Player.NumItem("coins"));
            Assert.Equal((float)price, world.Player.getStatVal("CoinsSpent"));
        }

        // J28: the store lists a product only inside its visibility window (days since the first play).
        [Theory]
        [InlineData(true, 0, 5, false)]
        [InlineData(false, 12, 0, false)]
        [InlineData(false, 3, 5, true)]
        public void StoreShowsAProductOnlyInsideItsWindow(bool visible, int visibleAfter, int invisibleAfter, bool shown)
        {
            Economy world = Economy.Boot();
            SceneKit.Set(world.Player, "firstPlayedTime", DateTime.Now.AddDays(-10));
            EsStoreProduct product = UdShopManager.GetStoreProduct("first_aid_kit");
            product.visible = visible;
            product.visibleAfter = visibleAfter;
            product.invisibleAfter = invisibleAfter;

            var go = new GameObject("Store");
            go.SetActive(false);
            UdStoreMenu store = go.AddComponent<UdStoreMenu>();
            var tabs = new GameObject[3];
            for (int i = 0; i < tabs.Length; i++)
            {
                tabs[i] = SceneKit.Child(SceneKit.Child(SceneKit.Child(SceneKit.Child(go, "Tab" + i), "Scroll"), "View"), "Content");
            }
            SceneKit.Set(store, "_tabs", tabs);
            store.shopButtons = new Button[0];
            var category = new GameObject("Category");
            UdShopCategory header = category.AddComponent<UdShopCategory>();
            header.categoryTitle = SceneKit.Label(category, "Title");
            header.container = SceneKit.Child(category, "Container");
            store.categoryPrefab = category;
            var entry = new GameObject("Entry");
            UdShopEntry shopEntry = entry.AddComponent<UdShopEntry>();
            SceneKit.Wire(shopEntry);
            store.singleItemPrefab = store.promotionalItemPrefab = store.tierItemPrefab = entry;
            go.SetActive(true);

            Assert.Equal(KoSingletonManager<EsStaticData>.Instance.StoreDB.Count - (shown ? 0 : 1), go.GetComponentsInChildren<UdShopEntry>(true).Length);
        }

        // J29: a real-money purchase goes to billing, which answers unpaid; nothing is granted and the shop takes the next one.
        [Fact]
        public void RealMoneyPurchaseRefusedByBillingGrantsNothing()
        {
            Economy world = Economy.Boot();
            Assert.True(UdPlayFabManager.Get.IsLoggedIn, string.Join("\n", world.Errors));
            world.Listen("Purchase_Attempted", "Purchase_Failed");
            var results = new List<bool>();

            UdShopManager.Get.PurchaseProduct("com.example.run.coins_small", results.Add);
            world.Run(1f);
            UdShopManager.Get.PurchaseProduct("com.example.run.coins_small", results.Add);
            world.Run(1f);

            Assert.Equal(new[] { false, false }, results);
            Assert.Equal(new[] { "Purchase_Attempted", "Purchase_Failed", "Purchase_Attempted", "Purchase_Failed" }, world.Events);
            Assert.Equal(0, world.Player.NumItem("coins"));
        }

        // J29: a product billing reports as owned at boot is restored through PlayFab's receipt check, which refuses it:
        // nothing is granted. The data's only in-app product is a consumable (consumed, not restored): the test makes it a
        // non-consumable once the data loads, and lists it in the title's catalogue with its real-money price.
        [Fact]
        public void OwnedPurchaseRestoredAtBootIsRefusedByTheReceiptCheck()
        {
            const string coins = "com.example.run.coins_small";
            var item = new PlayFab.ClientModels.CatalogItem { ItemId = coins, VirtualCurrencyPrices = new Dictionary<string, uint> { { "RM", 99 } } };
            typeof(PlayFab.PlayFabStandIn).GetMethod("AddCatalogItem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, item });
            Economy world = Economy.Boot(() =>
            {
                GoogleIAB.StandInGrantPurchase(coins);
                KoCoroutineLauncher.Instance.StartCoroutine(NonConsumable("coins_pack_small"));
            });

            Assert.Equal(new[] { "[UdShopManager] Unable to restore \"" + coins + "\", receipt validation failed" }, world.Errors.Where(e => e.Contains(coins)));
            Assert.Equal(0, world.Player.NumItem("coins"));
            Assert.Equal(0, world.Player.NumItem("coins_pack_small"));
        }

        private static IEnumerator NonConsumable(string id)
        {
            yield return new WaitUntil(() => KoSingletonManager<EsStaticData>.Exists && KoSingletonManager<EsStaticData>.Get.DataLoaded);
            UdShopManager.GetStoreProduct(id).consumable = false;
        }
    }
}
