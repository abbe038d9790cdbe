// Settings toggles, the popups of the menus and the HUD's floating text.
using System.Collections.Generic;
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
        // J35: the settings' music and sound toggles (shown inverted) mute the booted game's audio and play their button sounds.
        [Fact]
        public void AudioTogglesMuteAndPlayTheirButtonSound()
        {
            Economy.Boot();
            var go = new GameObject("MusicToggle");
            Toggle toggle = go.AddComponent<Toggle>();
            go.AddComponent<KoMusicToggle>();
            UdToggleAudio sound = go.AddComponent<UdToggleAudio>();
            sound.OnSound = UdAudioManager.ButtonSound.Select;
            sound.OffSound = UdAudioManager.ButtonSound.GoBack;
            var sfx = new GameObject("SfxToggle");
            Toggle sfxToggle = sfx.AddComponent<Toggle>();
            sfx.AddComponent<KoSFXToggle>();
            Engine.Step();
            var heard = new List<object>();
            KoEvents.RegisterEventListener(UdAudioManager.BUTTON_AUDIO, new Ear(), e => heard.Add(e.GetObjectAtIndex<UdAudioManager.ButtonSound>(1)));

            Assert.False(toggle.isOn);
            toggle.isOn = true;
            Assert.False(KoAudioManager.Instance.isMusicOn);
            toggle.isOn = false;
            Assert.True(KoAudioManager.Instance.isMusicOn);
            Assert.Equal(new object[] { UdAudioManager.ButtonSound.Select, UdAudioManager.ButtonSound.GoBack }, heard);
            sfxToggle.isOn = true;
            Assert.False(KoAudioManager.Instance.isSFXOn);
            Assert.True(KoAudioManager.Instance.isMusicOn);
        }

        // J41: the menu's popups close last first through the HUD's back queue; a purchase result replaces the wait screen.
        [Fact]
        public void PopupsCloseLastFirstAndResultsReplaceTheWaitScreen()
        {
            Economy.Boot();
            UdHudManager hud = UdHudManager.Instance;
            UdPopupManager popups = UdPopupManager.Instance;
            // The data holds no prefabs for these popups.
            popups.redeemScreenPrefab = new GameObject("Redeem");
            popups.ratePrefab = new GameObject("Rate");
            popups.purchaseInProgressPrefab = new GameObject("Buying");
            popups.purchaseFailedPrefab = new GameObject("Failed");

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

            GameObject buying = popups.ShowPopup(UdPopupManager.PURCHASE_IN_PROGRESS);
            hud.CloseQueue();
            Engine.Step();
            Assert.False(buying == null);
            Assert.NotNull(popups.ShowPopup(UdPopupManager.PURCHASE_FAILED));
            Engine.Step();
            Assert.True(buying == null);
            Assert.Null(popups.ShowPopup("no such popup"));
        }

        // J35: the settings show the PlayFab id of the logged-in player and the build, and keep restore purchases hidden.
        [Fact]
        public void SettingsShowThePlayFabIdAndHideRestorePurchases()
        {
            Economy.Boot();
            var go = new GameObject("Settings");
            go.SetActive(false);
            UdSettingsMenu settings = go.AddComponent<UdSettingsMenu>();
            Host.Scenes.SceneKit.Wire(settings);
            go.SetActive(true);
            Engine.Step();

            Assert.False(string.IsNullOrEmpty(UdPlayFabManager.Get.playfabID));
            Assert.Equal(UdPlayFabManager.Get.playfabID, settings.playerID.text);
            Assert.Equal(UdBuildConstants.BUILD_VERSION_FULL, settings.buildNumber.text);
            Assert.False(settings.restorePurchasesButton.activeSelf);
        }

        // J13: the shop button swaps the menu to the store, the store's back button swaps back to the landing page.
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
        }

        // J41: the HUD's floating text shows the value, fades out on its way and goes back to its pool for the next one.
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
