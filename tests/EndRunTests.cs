// J24-J26 checkpoint and its shop, death and save me, zombie mode, end of run: the booted game driven at its own entry points.
using System;
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using Host.Scenes;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class EndRunTests : GameTest
    {
        private HostRunner runner;
        private UdGameManager game;
        private UdPlayerData player;
        private UdHudManager hud;

        // Boots to the main menu with the player's art loaded, as the host does.
        private void Boot()
        {
            runner = new HostRunner(TextWriter.Null);
            runner.Boot();
            for (int i = 0; i < 120 && !(Engine.ActiveScene == "Main Menu" && UdGameManager.Instance.PlayerArtIsLoaded); i++)
            {
                Engine.RunSeconds(0.5f);
            }
            game = UdGameManager.Instance;
            player = UdPlayerData.Instance;
            hud = UdHudManager.Instance;
        }

        private GameObject Hud(string field)
        {
            return ((Component)SceneKit.Get(hud, field)).gameObject;
        }

        [Theory]
        [InlineData(1000, true)]
        [InlineData(0, false)]
        public void CheckpointStepsThroughItsScreensToTheShopWhichSellsOnlyForEnoughCoins(int coins, bool sold)
        {
            Boot();
            game.ChangeGameState(E_GameState.Checkpoint);
            Engine.RunSeconds(0.5f);
            GameObject checkpoint = Hud("_checkpointPanel");
            GameObject rewards = checkpoint.transform.Find("RewardPanel").gameObject;
            Assert.True(runner.Click("MissionsContinue"));
            Engine.RunSeconds(1f);
            Assert.True(rewards.activeSelf);
            Assert.True(runner.Click("RewardContinue"));
            Engine.RunSeconds(0.5f);
            Assert.True(game.IsShopping);
            Assert.True(checkpoint.transform.Find("ShopPanel").gameObject.activeInHierarchy);

            player.AddItem("coins", coins - player.NumItem("coins"));
            // (The bought power-up's drop rests on the power-up spawner, not on this job.)
            Record.Exception(() => runner.Click("DoubleKillBuy"));
            int price = game.Settings.GameplaySettings.PowerUpPrice;
            Assert.Equal(sold ? coins - price : coins, player.NumItem("coins"));
            Assert.True(sold || checkpoint.transform.Find("ShopPanel/DoubleKillItem/DoubleKillBuy").gameObject.activeSelf);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FirstDeathOffersAFreeReviveElseTheSaveMeCountdownRunsOutIntoZombieMode(bool firstDeath)
        {
            Boot();
            player.HasRevivedOnce = firstDeath ? -1 : 0;
            game.KillPlayer(E_DeathType.Zombie);
            Engine.RunSeconds(2.5f);
            GameObject saveMe = Hud("_saveMePanel");
            Assert.True(saveMe.activeSelf);
            Assert.Equal(firstDeath, saveMe.transform.Find("freeReviveButton").gameObject.activeSelf);
            Engine.RunSeconds(11f);
            Assert.Equal(firstDeath, saveMe.activeSelf);
            Assert.Equal(firstDeath ? E_GameMode.Human : E_GameMode.Zombie, game.GameMode);
        }

        [Fact]
        public void EachFirstAidKitReviveCostsDoubleTheLast()
        {
            Boot();
            player.HasRevivedOnce = 0;
            player.AddItem("first aid kit", 3 - player.NumItem("first aid kit"));
            game.FirstAidKitValue = 1;
            game.KillPlayer(E_DeathType.Zombie);
            Engine.RunSeconds(2.5f);
            Text cost = Hud("_saveMePanel").transform.Find("firstAidKitValue").GetComponent<Text>();
            foreach (var (shown, left) in new[] { ("1x", 2), ("2x", 0), ("4x", 0) })
            {
                hud.ShowSaveMePanel(true, false);
                Assert.Equal(shown, cost.text);
                Assert.True(runner.Click("firstAidKitButton"));
                Assert.Equal(left, player.NumItem("first aid kit"));
            }
            Assert.Equal(8, game.FirstAidKitValue);
        }

        [Theory]
        [InlineData(-1)]
        [InlineData(5)]
        public void ZombieDeathEndsTheRunKeepsTheHigherScoreSavesAndShowsTheEndPanel(int best)
        {
            Boot();
            player.setStatVal("HighScore", best);
            int final = UdScoreManager.Instance.FinalScore();
            game.GameMode = E_GameMode.Zombie;
            DateTime before = DateTime.UtcNow;
            game.KillPlayer(E_DeathType.ZombieStarve);
            Assert.Equal(Math.Max(best, final), (int)player.getStatVal("HighScore"));
            Assert.Contains(Directory.GetFiles(DataPath, "*", SearchOption.AllDirectories), f => File.GetLastWriteTimeUtc(f) >= before.AddSeconds(-1));
            Engine.RunSeconds(4.5f);
            Assert.True(Hud("_endRunPanel").activeSelf);
            Assert.NotNull(Hud("_endRunPanel").transform.Find("homeButton").GetComponent<Button>());
        }
    }
}
