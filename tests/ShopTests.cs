// Shop and real-money purchase, through the game's managers as the boot joins them.
using System;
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
        private static string Text(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Text>().Single(t => t.gameObject.name == name).text;
        }

        // Clicks the program's button ("name#n" for the n-th of that name) and lets the game answer.
        private static void Press(Economy world, string name)
        {
            Assert.True(world.Runner.Click(name), name);
            world.Run(0.1f);
        }

        // The store page as the menu's shop button opens it.
        private static GameObject OpenStore(Economy world)
        {
            Press(world, "ShopButton");
            return ((GameObject[])SceneKit.Get(UdMainMenu.Instance, "_menus"))[1];
        }

        // The character screen as the store's characters button opens it.
        private static void OpenCharacterScreen(Economy world)
        {
            OpenStore(world);
            Press(world, "CharactersButton");
        }

        // The store's upgrade panel sells an upgrade for coins and the coin balance follows; with too few coins
        // nothing is taken or counted and the coin pack offer opens.
        [Fact]
        public void UpgradeIsBoughtForCoinsOnlyWhenThePlayerHasEnough()
        {
            Economy world = Economy.Boot();
            int[] prices = UdGameManager.Instance.Settings.PowerUpsUpgradeSettings.Select(u => u.Price).ToArray();
            world.Player.AddItem("coins", prices[0] - 1);
            OpenStore(world);
            Assert.Equal((prices[0] - 1).ToString(), Text("StoreCoins"));
            Assert.Equal(prices[0].ToString(), Text("BoomboxCost"));

            Press(world, "BoomboxBuy");
            Assert.Equal(0, world.Player.GetItemUpgradeLevel("Boombox"));
            Assert.Equal(prices[0] - 1, world.Player.NumItem("coins"));
            Assert.Equal(0f, world.Player.getStatVal("CoinsSpent"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UdCoinPackPopup>());

            world.Player.AddItem("coins", 1);
            Press(world, "BoomboxBuy");
            Assert.Equal(1, world.Player.GetItemUpgradeLevel("Boombox"));
            Assert.Equal(0, world.Player.NumItem("coins"));
            Assert.Equal((float)prices[0], world.Player.getStatVal("CoinsSpent"));
            Assert.Equal("0", Text("StoreCoins"));
            Assert.Equal(prices[1].ToString(), Text("BoomboxCost"));
        }

        // The store lists the shop data's products under their category headers, a product only inside its
        // visibility window (days since the first play).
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

            GameObject store = OpenStore(world);
            Assert.True(world.Runner.Click("ExtraTab"));

            Assert.Equal(new[] { "COINS", "ITEMS" }, store.GetComponentsInChildren<UdShopCategory>(true).Select(c => c.categoryTitle.text).OrderBy(t => t));
            Assert.Equal(shown, UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.gameObject.name == "EntryTitle" && t.text == "FIRST AID KIT"));
            Assert.Equal(KoSingletonManager<EsStaticData>.Instance.StoreDB.Count - (shown ? 0 : 1), store.GetComponentsInChildren<UdShopEntry>(true).Length);
        }

        // After its number of runs the landing page shows the showcase offer; its popup shows the coin pack, whose
        // purchase billing refuses (nothing granted); the failure popup and then the offer's popup close with their
        // controls, off the back key's queue (the key then asks to quit).
        [Fact]
        public void ShowcaseOfferOpensItsPopupAfterItsRuns()
        {
            var host = new Host.HostRunner(TextWriter.Null);
            BootReturning(host, player => player.runsSinceLastMenuShowcaseItem = 3);
            Engine.RunSeconds(0.5f);
            Assert.True(host.Click("menuShowcaseButton"));
            Engine.RunSeconds(0.1f);
            Assert.Equal("Pile of coins", Text("ShowcaseTitle"));
            Assert.Equal("5,000", Text("ShowcaseCoins"));
            Assert.Equal("0.99", Text("ShowcasePrice"));

            Assert.True(host.Click("ShowcaseBuy"));
            Engine.RunSeconds(1f);
            Assert.Equal(0, UdPlayerData.Instance.NumItem("coins"));
            Assert.True(host.Click("PurchaseFailedClose"));
            Assert.True(host.Click("ShowcaseClose"));
            Engine.RunSeconds(0.1f);
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UdStarterPackShowcaseEntry>());
            Assert.Equal(0, UdPlayerData.Instance.runsSinceLastMenuShowcaseItem);
            host.Command("escape");
            Assert.True(UdMainMenu.Instance.closeGame.activeSelf);
        }

        // The store's characters button opens the character screen, where a token character is bought with its tokens.
        [Fact]
        public void CharacterScreenSellsATokenCharacterForItsTokens()
        {
            Economy world = Economy.Boot();
            OpenCharacterScreen(world);
            Press(world, "CharacterButton(Clone)#3");
            Assert.Equal("HIPSTER", Text("CharacterScreenName"));
            Assert.Equal("0 / 3 tokens", Text("TokenCount"));

            world.Player.AddItem("Hipster_token", 3);
            Press(world, "SelectCharacterButton");
            Assert.Equal(1, world.Player.NumItem("Hipster"));
            Assert.Equal(0, world.Player.NumItem("Hipster_token"));
            Assert.Equal("SELECTED", Text("SelectedLabel"));
            Assert.True(world.Runner.Click("CharacterScreenBack"));
            Assert.True(world.Runner.Click("StoreBack"));
        }

        // A van part is bought for coins on the character screen's van panel and equipped, with its purchase sound;
        // with too few coins the coin pack offer opens and the part stays unowned.
        [Fact]
        public void VanPartIsBoughtForCoinsOnlyWhenThePlayerHasEnough()
        {
            Economy world = Economy.Boot();
            OpenCharacterScreen(world);
            Assert.True(world.Runner.Click("VanPanelButton"));
            Press(world, "ArmourParts");
            Press(world, "VanPartButton(Clone)#2");
            Assert.Equal("STEEL PLATES", Text("ArmourName"));
            Assert.Equal("1,000", Text("PartCost"));
            world.Player.AddItem("coins", 999);

            Press(world, "SelectPartButton");
            Assert.Equal(0, world.Player.NumItem("armour_1"));
            Assert.Equal(999, world.Player.NumItem("coins"));
            Assert.Single(UnityEngine.Object.FindObjectsOfType<UdCoinPackPopup>());

            world.Player.AddItem("coins", 1);
            Press(world, "SelectPartButton");
            Assert.Equal(1, world.Player.NumItem("armour_1"));
            Assert.Equal(0, world.Player.NumItem("coins"));
            Assert.Equal("EQUIPPED", Text("EquippedLabel"));
            Assert.Equal("0", Text("CharacterScreenCoins"));
            Assert.True(world.Runner.Click("CharacterScreenClose"));
            Assert.Equal("armour_1", world.Player.EquippedVanArmor);
            Assert.DoesNotContain(world.Errors, e => e.Contains("SoundEntries"));
        }

        // The Extra tab's items are in-app products priced by billing; each buy button goes to billing, which
        // answers unpaid: the wait screen, then the failed one; nothing is granted and the shop takes the next one.
        [Fact]
        public void RealMoneyPurchaseRefusedByBillingGrantsNothing()
        {
            Economy world = Economy.Boot();
            Assert.True(UdPlayFabManager.Get.IsLoggedIn, string.Join("\n", world.Errors));
            world.Listen("Purchase_Attempted", "Purchase_Failed");
            int kits = world.Player.NumItem("first aid kit");
            OpenStore(world);
            Assert.True(world.Runner.Click("ExtraTab"));
            Assert.Equal(new[] { "0.99", "2.99" }, UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.gameObject.name == "EntryPrice").Select(t => t.text));

            foreach (string buy in new[] { "EntryBuy", "EntryBuy#2" })
            {
                Assert.True(world.Runner.Click(buy), buy);
                Assert.Contains("purchaseInProgressLabel: Purchase in progress...", Host.HostRunner.Screen());
                world.Run(1f);
                Assert.Contains("purchaseFailedLabel: Purchase failed", Host.HostRunner.Screen());
            }

            Assert.Equal(new[] { "Purchase_Attempted", "Purchase_Failed", "Purchase_Attempted", "Purchase_Failed" }, world.Events);
            Assert.Equal(kits, world.Player.NumItem("first aid kit"));
            Assert.Equal(0, world.Player.NumItem("coin doubler"));
        }

        // A product billing reports as owned at boot (the coin doubler, not consumed) is restored through PlayFab's
        // receipt check, which refuses it: nothing is granted. The title's catalogue lists it with its real-money price.
        [Fact]
        public void OwnedPurchaseRestoredAtBootIsRefusedByTheReceiptCheck()
        {
            const string doubler = "com.example.run.coin_doubler";
            var item = new PlayFab.ClientModels.CatalogItem { ItemId = doubler, VirtualCurrencyPrices = new Dictionary<string, uint> { { "RM", 299 } } };
            typeof(PlayFab.PlayFabStandIn).GetMethod("AddCatalogItem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, item });
            Economy world = Economy.Boot(() => GoogleIAB.StandInGrantPurchase(doubler));

            Assert.Equal(new[] { "[UdShopManager] Unable to restore \"" + doubler + "\", receipt validation failed" }, world.Errors.Where(e => e.Contains(doubler)));
            Assert.Equal(0, world.Player.NumItem("coin doubler"));
            Assert.Equal(0, world.Player.NumItem("coin_doubler"));
        }
    }
}
