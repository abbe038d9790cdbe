// Characters and tokens, language, audio: through the booted game and its main menu.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class CharacterTests : GameTest
    {
        private readonly HostRunner host = new HostRunner(TextWriter.Null);

        // Boots to the main menu with the menu character's art loaded.
        private UdPlayerData Boot()
        {
            BootToMenu(host);
            Assert.True(UdGameManager.Instance.PlayerArtIsLoaded);
            return UdPlayerData.Instance;
        }

        private static bool Interactable(string name)
        {
            return Object.FindObjectsOfType<Button>().Single(b => b.gameObject.name == name).interactable;
        }

        private static string Text(string name, string parent = null)
        {
            return Object.FindObjectsOfType<Text>().Single(t => t.gameObject.name == name && (parent == null || t.transform.parent.name == parent)).text;
        }

        // Next/previous choose the character the run reads; a locked one cannot launch until bought for coins.
        [Fact]
        public void CarouselChoosesTheRunCharacterAndALockedOneIsBoughtForCoins()
        {
            UdPlayerData player = Boot();
            Assert.True(host.Click("NextButton"));
            host.Frames(2);
            Assert.Equal("John", UdGameManager.Instance.currentCharacterSettings.Name);
            Assert.Equal("John", player.CurrentCharacterId);
            Assert.False(Interactable("PlayButton"));
            Assert.False(Interactable("BuyButton"));

            player.AddItem("coins", 500);
            host.Frames(1);
            Assert.True(host.Click("BuyButton"));
            host.Frames(1);
            Assert.Equal(1, player.NumItem("John"));
            Assert.Equal(0, player.NumItem("coins"));
            Assert.True(Interactable("PlayButton"));

            host.Frames(10);
            Assert.True(host.Click("PreviousButton"));
            Assert.Equal("Sheriff", UdGameManager.Instance.currentCharacterSettings.Name);
            Assert.Equal(0, player.CurrentCharacter);
        }

        // The carousel steps round both ends; the character's gun shows its image and its description text.
        [Fact]
        public void CarouselStepsRoundBothEndsShowingTheGunsImageAndText()
        {
            Boot();
            Assert.True(host.Click("PreviousButton"));
            Assert.Equal("Hipster", UdGameManager.Instance.currentCharacterSettings.Name);
            host.Frames(10);
            Assert.True(host.Click("NextButton"));
            Assert.Equal("Sheriff", UdGameManager.Instance.currentCharacterSettings.Name);
            Assert.Equal("Six shots.", Text("Description"));
            Assert.Equal("Revolver", Object.FindObjectsOfType<Image>().Single(i => i.name == "Icon" && i.transform.parent.name == "Gun").sprite.name);
        }

        // Two carousel steps in one frame (the first art still loading) leave only the last character's art.
        [Fact]
        public void TwoQuickStepsLeaveOnlyTheLastCharactersArt()
        {
            Boot();
            Assert.True(host.Click("NextButton"));
            Assert.True(host.Click("NextButton"));
            host.Command("wait 2");
            Assert.Equal("Hipster", UdGameManager.Instance.currentCharacterSettings.Name);
            Transform art = UdGameManager.Instance.Character.CharacterGO.transform;
            Assert.Equal(1, art.parent.childCount);
        }

        // A token character is bought with its tokens (not coins); its tokens stop dropping once the count is full.
        [Fact]
        public void TokenCharacterIsBoughtWithItsTokensAndFullTokensStopDropping()
        {
            UdPlayerData player = Boot();
            UdCharacterTokenSettings token;
            Assert.True(UdTokenManager.Instance.RollTokenWithoutEmptyWeights(out token));
            Assert.Equal("Hipster", token.CharacterName);
            host.Click("NextButton");
            host.Frames(10);
            host.Click("NextButton");
            host.Frames(2);
            Assert.Equal("Hipster", UdGameManager.Instance.currentCharacterSettings.Name);
            Assert.Equal("0 / 3", Text("Price"));
            player.AddItem("coins", 100);
            player.AddItem("Hipster_token", 3);
            host.Frames(1);

            Assert.True(UdTokenManager.Instance.MaxTokenReached("Hipster"));
            Assert.False(UdTokenManager.Instance.RollTokenWithoutEmptyWeights(out token));
            Assert.True(host.Click("BuyButton"));
            Assert.Equal(1, player.NumItem("Hipster"));
            Assert.Equal(0, player.NumItem("Hipster_token"));
            Assert.Equal(100, player.NumItem("coins"));
        }

        // A settings language button switches the language and the menu texts re-translate; a language the data lacks
        // changes nothing.
        [Fact]
        public void LanguageButtonRetranslatesTheMenuAndIgnoresALanguageTheDataLacks()
        {
            UdPlayerData player = Boot();
            Assert.True(host.Click("SettingsButton"));
            host.Frames(1);
            Assert.Equal("Settings", Text("SettingsTitle"));

            Assert.True(host.Click("Language_fr"));
            host.Command("wait 1");
            Assert.Equal("fr", player.Language);
            Assert.Equal(("Réglages", "Musique"), (Text("SettingsTitle"), Text("Label", "MusicToggle")));

            player.Language = "de";
            host.Command("wait 1");
            Assert.Equal("fr", player.Language);
            Assert.True(host.Click("Language_en"));
            host.Command("wait 1");
            Assert.Equal(("Settings", "Music"), (Text("SettingsTitle"), Text("Label", "MusicToggle")));
        }

        // Running into the obstacle tile's barrier plays the crash's sound on the player.
        [Fact]
        public void BarrierCrashPlaysItsSound()
        {
            OnTrack("Obstacles");
            StartRun(host);
            for (int i = 0; i < 80 && UdGameManager.Instance.currentGameState == E_GameState.Run; i++)
            {
                host.Command("wait 0.25");
            }
            GameObject body = EsLevelManager.Instance.PlayerPhysic.gameObject;
            Assert.Equal(E_DeathType.Obstacle, UdGameManager.Instance.LastDeathType);
            Assert.Contains(body.GetComponents<AudioSource>(), a => a.clip != null && a.clip.name == "sfx_crash");
        }

        // A zombie run from the menu starts the character's dispatcher, its zombie loop playing on the character until
        // the level ends (back to the menu, as the end panel's home button does).
        [Fact]
        public void ZombieModeLoopsTheCharactersDispatcherUntilLevelEnd()
        {
            BootReturning(host, p => p.HasDoneZombieTutorial = 1);
            Assert.True(host.Click("ZombieButton"));
            for (int i = 0; i < 40 && UdGameManager.Instance.currentGameState != E_GameState.Run; i++)
            {
                host.Command("wait 0.25");
            }
            Assert.Equal(E_GameMode.Zombie, UdGameManager.Instance.GameMode);
            AudioSource loop = UdGameManager.Instance.Character.GetComponents<AudioSource>().Single(a => a.clip != null && a.clip.name == "Vox_Zombie_Ambient_Loop_01");
            Assert.True(loop.loop && loop.isPlaying);
            UdHudManager.Instance.ReturnToMainMenu(false);
            Engine.RunSeconds(0.5f);
            Assert.False(loop.isPlaying);
        }

        // A zombie ahead readies with its event's sound on the enemy mixer.
        [Fact]
        public void ZombieAheadReadiesWithItsSoundOnTheEnemyMixer()
        {
            CombatRig.Build(null, null, null, CombatRig.Drops(E_ZombieItemType.None));
            UdZombie zombie = CombatRig.Zombie(E_ZombieType.Regular, 1, 20f);
            AudioSource ready = null;
            for (int i = 0; i < 200 && ready == null; i++)
            {
                Engine.Step();
                ready = zombie.GetComponents<AudioSource>().FirstOrDefault(s => s.clip != null);
            }
            Assert.Equal("sfx_zombie_attack", ready.clip.name);
            Assert.Equal("Enemy", ready.outputAudioMixerGroup.name);
        }

        // The menu plays its music track on the music source; a zombie-attack audio event from the test-zombie
        // button plays on the character after the event's delay; a menu button plays its Tap.
        [Fact]
        public void MenuMusicPlaysAndAnAudioEventWaitsItsDelay()
        {
            Boot();
            AudioSource music = KoAudioManager.Instance.musicSource;
            Assert.Equal("UDC_Music_Drone_Intro_Loop_01", music.clip.name);
            Assert.True(music.isPlaying && music.loop);

            GameObject character = UdGameManager.Instance.Character.gameObject;
            KoEvents.DispatchEvent(UdAudioManager.BUTTON_AUDIO, null, UdAudioManager.ButtonSound.TestZombie);
            Engine.RunSeconds(0.1f);
            Assert.DoesNotContain(character.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "sfx_zombie_attack");
            Engine.RunSeconds(0.2f);
            Assert.Contains(character.GetComponents<AudioSource>(), s => s.clip != null && s.clip.name == "sfx_zombie_attack");

            // A menu button plays its Tap; the button sounds play clips of their own names.
            var log = new List<string>();
            Engine.Log = (type, message) => log.Add(message);
            Assert.True(host.Click("SettingsButton"));
            Engine.RunSeconds(0.1f);
            Assert.Contains(Object.FindObjectsOfType<AudioSource>(), s => s.clip != null && s.clip.name == "UI_Confirm");
            foreach (UdAudioManager.ButtonSound sound in new[] { UdAudioManager.ButtonSound.Purchase, UdAudioManager.ButtonSound.Reward, UdAudioManager.ButtonSound.ChangeCharacter })
            {
                KoEvents.DispatchEvent(UdAudioManager.BUTTON_AUDIO, null, sound);
            }
            Engine.RunSeconds(0.1f);
            Assert.DoesNotContain(log, m => m.Contains("This shouldn't happen") || m.Contains("does not contain key"));
        }
    }
}
