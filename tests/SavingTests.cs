// Saving jobs: progress saved to SaveFormat001.dat and loaded back, with backups and a fresh profile as fallbacks;
// clear save and restart through "Cobble"; quitting.
using System.IO;
using Host;
using PlayFab;
using Quavarel;
using UndeadCityRun;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class SavingTests : GameTest
    {
        // The save file the game writes in its data folder.
        internal static string SaveFile => Path.Combine(UnityEngine.Application.persistentDataPath, "SaveFormat001.dat");

        // A restart of the program: every object goes, the files and the cloud stay.
        internal static void Restart(string serverUrl = null)
        {
            Kill();
            KoEvents.Shutdown();
            PlayFabStandIn.Reload();
            Boot.Start(serverUrl);
        }

        [Fact]
        public void ProgressSavedIsLoadedAfterARestart()
        {
            Boot.Start();
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 250);
            Assert.True(UdSerializationManager.Get.Save());
            // The save is stored zipped; unzipping it gives the JSON text the version check reads.
            string json = KoTextTools.Unzip(File.ReadAllText(SaveFile));
            Assert.Contains("\"GameVersion\":\"0.1.2\"", json);

            Restart();
            Assert.False(UdSerializationManager.Get.IsFirstRun);
            Assert.Equal(250, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }

        [Fact]
        public void CorruptSaveFallsBackToTheBackupThenToAFreshProfile()
        {
            Boot.Start();
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 40);
            // Save(1) keeps 40 coins in the backup the restart falls back to; the plain Save after
            // it holds 100.
            UdSerializationManager.Get.Save(1);
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 60);
            UdSerializationManager.Get.Save();
            File.WriteAllText(SaveFile, "not a save");
            PlayFabStandIn.Reset();

            Restart();
            Assert.Equal(40, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));

            File.WriteAllText(SaveFile, "not a save");
            // The backup unzips but holds unfinished JSON, so it fails too and the game starts a
            // fresh profile.
            File.WriteAllText(SaveFile + ".bak1", KoTextTools.Zip("[1, 2"));
            PlayFabStandIn.Reset();
            Restart();
            Assert.True(UdSerializationManager.Get.IsFirstRun);
            Assert.Equal(0, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }
    
        [Fact]
        public void ClearSaveRestartsThroughCobbleWithAFreshProfileLocallyAndInTheCloud()
        {
            HostRunner runner = Boot.Start();
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 90);
            UdSerializationManager.Get.SaveToLocalAndCloud();
            // The second lets the cloud save run before the clear.
            Engine.RunSeconds(1f);

            runner.Command("click ClearSaveButton");
            Assert.Equal("Cobble", Engine.ActiveScene);
            Assert.False(File.Exists(SaveFile));
            // Cobble passes to Bootstrap within 3 s; the boot then needs up to 20 s more to reach
            // the menu.
            Engine.RunSeconds(3f);
            Assert.Equal("Bootstrap", Engine.ActiveScene);
            runner.Command("wait 20");
            Assert.Equal("Main Menu", Engine.ActiveScene);
            Assert.True(UdSerializationManager.Get.IsFirstRun);
            Assert.Equal(0, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
            // The splash still shown when the restart began went with the old game: none stays over the menu.
            Assert.Empty(UnityEngine.Object.FindObjectsOfType<UdSplashImage>());
        }

        [Fact]
        public void BackOnTheMenuAsksThenQuits()
        {
            HostRunner runner = Boot.Start();
            Engine.RunSeconds(3f);
            runner.Command("escape");
            Assert.True(runner.Click("QuitNo"));
            Assert.False(runner.Quit);
            runner.Command("escape");
            // QuitYes ends the program, so the command reports false and Quit turns true.
            Assert.False(runner.Command("click QuitYes"));
            Assert.True(runner.Quit);
        }
    }
}
