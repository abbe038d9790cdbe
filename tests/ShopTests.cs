// J28 shop and J29 real-money purchase, through the game's managers as the boot joins them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using EndlessEngine;
using Host.Scenes;
using PrideLin;
using PrideLin.StoreKit;
using Quavarel.Managers;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The economy's managers as the boot has them: static data and settings from their bundles, player data
    // loaded by the serialization manager through the loader, the store behind the billing stand-in.
    internal sealed class Economy : KoEventListener
    {
        public readonly List<string> Events = new List<string>();
        public readonly List<string> Errors = new List<string>();
        public UdPlayerData Player;

        public static Economy Boot(Action before = null, [System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            if (Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH") == null)
            {
                Environment.SetEnvironmentVariable("UNITY_ASSETS_PATH", Path.Combine(Path.GetDirectoryName(here), "..", "assets"));
            }
            var world = new Economy();
            GoogleIAB.StandInReset();
            before?.Invoke();
            Engine.Log = (type, message) =>
            {
                if (type == LogType.Exception || type == LogType.Error)
                {
                    world.Errors.Add(message);
                }
            };
            EsStaticData data = Make<EsStaticData>();
            foreach (var bundle in new[] { ("stats", "assets/data/stats/", new[] { "staticDataDB:staticdatadb", "statsDB:statsdb", "achievementDB:achievementdb",
                "missionDB:missiondb", "rewardDB:rewarddb", "powerupDB:powerupsdb", "storeDB:purchasablesdb" }),
                ("audio", "assets/data/audio/", new[] { "soundDB:sounddb", "voEventDB:audioeventdb" }) })
            {
                foreach (KeyValuePair<string, UnityEngine.Object> asset in Bundles(bundle, data))
                {
                    SceneKit.Set(data, asset.Key, asset.Value);
                }
            }
            data.StartCoroutine((IEnumerator)typeof(EsStaticData).GetMethod("WaitForPersistentDataLoaded", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(data, null));
            SceneKit.Set(Make<KoAssetLoader>(), "_loadType", E_LoadType.Local);
            UdGameManager game = Make<UdGameManager>();
            game.AsyncSettingsLoadedHandler((UdSettings)Bundles(("data", "assets/data/", new[] { "_settings:settings" }), game)["_settings"], true, null, true);
            Make<KoLocalizationManager>();
            Make<UdPopupManager>();
            Make<Ko_StoreManager>();
            Make<UdRewardManager>();
            Make<UdTokenManager>();
            Make<UdScoreManager>();
            Make<UdStatTracker>();
            Make<UdChallengeManager>();
            Make<UdAchievementManager>();
            world.Player = Make<UdPlayerData>();
            SceneKit.Set(Make<UdPlayFabManager>(), "mobileManager", new GameObject("Kongregate").AddComponent<PrideLin.Social.KoKongregateMobileManager>());
            Make<UdShopManager>();
            new GameObject("Serialization").AddComponent<UdSerializationManager>();
            for (int i = 0; i < 900 && !(world.Player.Initialized && KoLoader.Get != null && !KoLoader.Get.IsLoading); i++)
            {
                Engine.Step();
            }
            Assert.True(world.Player.Initialized, string.Join("\n", world.Errors));
            Engine.RunSeconds(0.5f);
            return world;
        }

        private static T Make<T>() where T : Component
        {
            return new GameObject(typeof(T).Name).AddComponent<T>();
        }

        // Assets of bundles, each "field:file" loaded as the type of that field of the owner.
        private static Dictionary<string, UnityEngine.Object> Bundles((string bundle, string path, string[] names) b, Component owner)
        {
            var found = new Dictionary<string, UnityEngine.Object>();
            var www = new WWW("file://" + Path.Combine(Application.streamingAssetsPath, b.bundle));
            while (!www.isDone)
            {
                Engine.Step();
            }
            AssetBundle loaded = www.assetBundle;
            foreach (string entry in b.names)
            {
                string[] pair = entry.Split(':');
                Type type = owner.GetType().GetField(pair[0], BindingFlags.Instance | BindingFlags.NonPublic).FieldType;
                found[pair[0]] = loaded.LoadAsset(b.path + pair[1] + ".asset", type);
            }
            loaded.Unload(false);
            return found;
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
        [InlineData(true, 0, 20, true)]
        [InlineData(false, 3, 0, true)]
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

        // J29: a purchase the store reports as owned is consumed and handed to the receipt check, which refuses it.
        [Fact]
        public void OwnedPurchaseIsRefusedByTheReceiptCheck()
        {
            Economy world = Economy.Boot(() => GoogleIAB.StandInGrantPurchase("com.example.run.coins_small"));
            world.Listen(UdShopManager.PRODUCT_ADDED_TO_INVENTORY);
            bool? result = null;

            UdShopManager.Get.PurchaseProduct("com.example.run.coins_small", ok => result = ok);
            world.Run(2f);

            Assert.False(result);
            Assert.Empty(world.Events);
            Assert.Equal(0, world.Player.NumItem("coins"));
            Assert.Equal(0, world.Player.NumItem("coins_pack_small"));
        }
    }
}
