// Settings toggles, the popups of the menus and the HUD's floating text.
using System.Collections.Generic;
using System.Linq;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : GameTest
    {
        // The settings' music and sound toggles (shown inverted) mute the booted game's audio and play their button sounds;
        // the choice is kept after a restart.
        [Fact]
        public void AudioTogglesMuteAndPlayTheirButtonSound()
        {
            Economy world = Economy.Boot();
            Assert.True(world.Runner.Click("SettingsButton"));
            world.Runner.Frames(1);
            var heard = new List<object>();
            KoEvents.RegisterEventListener(UdAudioManager.BUTTON_AUDIO, new Ear(), e => heard.Add(e.GetObjectAtIndex<UdAudioManager.ButtonSound>(1)));

            Assert.Contains("toggles: MusicToggle off, SFXToggle off", Host.HostRunner.Screen());
            Assert.True(world.Runner.Click("MusicToggle"));
            Assert.False(KoAudioManager.Instance.isMusicOn);
            Assert.True(world.Runner.Click("MusicToggle"));
            Assert.True(KoAudioManager.Instance.isMusicOn);
            Assert.Equal(new object[] { UdAudioManager.ButtonSound.Select, UdAudioManager.ButtonSound.GoBack }, heard);
            Assert.True(world.Runner.Click("SFXToggle"));
            Assert.False(KoAudioManager.Instance.isSFXOn);
            Assert.True(KoAudioManager.Instance.isMusicOn);
            Assert.DoesNotContain(world.Errors, e => e.Contains("SoundEntries"));

            SavingTests.Restart();
            Assert.False(KoAudioManager.Instance.isSFXOn);
        }

        // The menu's popups close last first through the HUD's back queue, and each with its own close control, which
        // takes it off the queue; a purchase result replaces the wait screen.
        [Fact]
        public void PopupsCloseLastFirstAndResultsReplaceTheWaitScreen()
        {
            Economy world = Economy.Boot();
            UdHudManager hud = UdHudManager.Instance;
            UdPopupManager popups = UdPopupManager.Instance;

            GameObject redeem = popups.ShowPopup(UdPopupManager.REDEEM);
            GameObject rate = popups.ShowPopup(UdPopupManager.RATE);
            Assert.Same(popups.transform, rate.transform.parent);
            hud.CloseQueue();
            Engine.Step();
            Assert.True(rate == null);
            Assert.False(redeem == null);
            hud.CloseQueue();
            Engine.Step();
            Assert.True(redeem == null);

            // A real-money purchase waits behind its popup; billing's refusal replaces it.
            UdShopManager.Get.PurchaseProduct("com.example.run.coins_small");
            Assert.Contains("purchaseInProgressLabel: Purchase in progress...", Host.HostRunner.Screen());
            world.Run(1f);
            Assert.DoesNotContain("Purchase in progress...", Host.HostRunner.Screen());
            Assert.Contains("purchaseFailedLabel: Purchase failed", Host.HostRunner.Screen());
            Assert.Null(popups.ShowPopup("no such popup"));

            // The coin-pack popup offers the pack that covers the price. Closed by their controls, the popups leave nothing
            // on the queue: the back key then asks to quit.
            GameObject coinPack = popups.ShowPopup(UdPopupManager.PURCHASE_COINPACK, new EventParamsInfo(100));
            Assert.Contains("Title: PILE OF COINS", Host.HostRunner.Screen());
            popups.ShowPopup(UdPopupManager.REDEEM);
            popups.ShowPopup(UdPopupManager.RATE);
            foreach (string close in new[] { "NotNowButton", "RedeemClose", "CoinPackClose", "PurchaseFailedClose" })
            {
                Assert.True(world.Runner.Click(close), close);
                Engine.Step();
            }
            Assert.True(coinPack == null);
            Assert.DoesNotContain("Purchase failed", Host.HostRunner.Screen());
            world.Runner.Command("escape");
            Assert.True(UdMainMenu.Instance.closeGame.activeSelf);
        }

        // The settings show the PlayFab id of the logged-in player and the build, and keep restore purchases hidden.
        [Fact]
        public void SettingsShowThePlayFabIdAndHideRestorePurchases()
        {
            Economy world = Economy.Boot();
            Assert.True(world.Runner.Click("SettingsButton"));
            world.Runner.Frames(1);
            UdSettingsMenu settings = Object.FindObjectsOfType<UdSettingsMenu>().Single();

            Assert.False(string.IsNullOrEmpty(UdPlayFabManager.Get.playfabID));
            Assert.Equal(UdPlayFabManager.Get.playfabID, settings.playerID.text);
            Assert.Equal(UdBuildConstants.BUILD_VERSION_FULL, settings.buildNumber.text);
            Assert.False(settings.restorePurchasesButton.activeSelf);
            Assert.True(world.Runner.Click("SettingsBack"));
            world.Runner.Frames(1);
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(((GameObject[])Host.Scenes.SceneKit.Get(UdMainMenu.Instance, "_menus"))[0].activeSelf);
        }

        // The shop button swaps the menu to the store, the store's back button swaps back to the landing page; the
        // back key closes the top screen opened from the menu (a screen opened from another goes back to that one), and on
        // the bare menu, after a back button too, asks to quit.
        [Fact]
        public void ShopButtonSwapsToTheStoreAndBackToTheLandingPage()
        {
            Economy world = Economy.Boot();
            GameObject[] menus = (GameObject[])Host.Scenes.SceneKit.Get(UdMainMenu.Instance, "_menus");
            Assert.True(menus[0].activeSelf);

            Assert.True(world.Runner.Click("ShopButton"));
            Assert.False(menus[0].activeSelf);
            Assert.True(menus[1].activeSelf);
            Assert.True(world.Runner.Click("StoreBack"));
            Assert.True(menus[0].activeSelf);
            Assert.False(menus[1].activeSelf);
            world.Runner.Command("escape");
            Assert.True(world.Runner.Click("QuitNo"));

            // Each screen's opening button, then the screen's own back or close button.
            string[][] screens =
            {
                new[] { "SettingsButton", "SettingsBack", "DisplayNameButton", "DisplayNameBack" },
                new[] { "ShopButton", "StoreBack", "CharactersButton", "CharacterScreenBack" },
                new[] { "StatsButton", "StatsClose" }, new[] { "AchievementsButton", "AchievementsClose" },
                new[] { "LeaderboardButton", "LeaderboardBack" },
            };
            foreach (string[] path in screens)
            {
                for (int i = 0; i < path.Length; i += 2)
                {
                    world.Runner.Command("click " + path[i]);
                }
                for (int i = path.Length - 1; i > 0; i -= 2)
                {
                    Assert.True(Shown(path[i]), path[i]);
                    world.Runner.Command("escape");
                    Assert.False(Shown(path[i]), path[i]);
                    Assert.True(i < 2 || Shown(path[i - 2]), path[i]);
                }
                Assert.True(menus[0].activeSelf);
                Assert.False(UdMainMenu.Instance.closeGame.activeSelf);
            }
            world.Runner.Command("escape");
            Assert.True(UdMainMenu.Instance.closeGame.activeSelf);
        }

        private static bool Shown(string button)
        {
            return Object.FindObjectsOfType<Button>().Any(b => b.name == button);
        }

        // The HUD's floating text shows the value, fades out on its way and goes back to its pool for the next one.
        [Fact]
        public void FloatingTextFadesAndReturnsToItsPool()
        {
            Economy world = Economy.Boot();
            UdHudManager hud = UdHudManager.Instance;

            hud.ShowFloatingText("+3", Vector3.zero, Vector3.up);
            Engine.Step();
            KoFloatingText[] shown = Object.FindObjectsOfType<KoFloatingText>();
            Assert.True(shown.Length == 1, string.Join("\n", world.Errors));
            Assert.Equal("+3", shown[0].GetComponent<Text>().text);
            Assert.Equal(1f, shown[0].GetComponent<CanvasGroup>().alpha);

            Engine.RunSeconds(2.5f);
            Assert.Empty(Object.FindObjectsOfType<KoFloatingText>());
            Assert.Equal(0f, shown[0].GetComponent<CanvasGroup>().alpha);
            hud.ShowFloatingText("+4", Vector3.zero, Vector3.up);
            Assert.Same(shown[0], Object.FindObjectsOfType<KoFloatingText>()[0]);
        }
    }
}
