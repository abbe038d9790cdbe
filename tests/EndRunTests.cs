// Checkpoint and its shop, death and save me, zombie mode, end of run, analytics: through a run started from the
// booted menu.
using System;
using System.IO;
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
    public class EndRunTests : GameTest, KoEventListener
    {
        private readonly HostRunner host = new HostRunner(TextWriter.Null);

        private static UdGameManager Game => UdGameManager.Instance;
        private static UdPlayerData Player => UdPlayerData.Instance;
        private static Vector3 Mover => EsLevelManager.Instance.SplineMover.transform.position;
        private static E_GameState State => Game.currentGameState;

        // A returning player (the tutorial done, revived before unless firstDeath) starts a run with the play button, on the
        // obstacle tiles (the plain straight ones for the checkpoint; their item spawners and zombies laying nothing) and,
        // unless humans, without the zombie level's humans; with humans, it is the player's first zombie run (its tutorial
        // comes first).
        private void Start(bool firstDeath = false, bool humans = false, bool straight = false)
        {
            OnTrack(straight ? new[] { "StraightLong", "AfterVan" } : new[] { "Obstacles" });
            OffTrack("Data/ZombieLevel", humans ? "ZombieRoad" : "Humans");
            StartRun(host, p =>
            {
                p.HasDoneZombieTutorial = humans ? 0 : 1;
                p.HasRevivedOnce = firstDeath ? -1 : 0;
            }, data =>
            {
                Pattern("straight", CombatRig.Lays(E_ItemType.None));
                Pattern("obstacles", CombatRig.Lays(E_ItemType.None));
                Pattern("obstacles", CombatRig.Drops(E_ZombieItemType.None));
            });
        }

        // Runs on in the middle lane into the next obstacle tile's barrier and waits for the save-me panel.
        private GameObject RunIntoObstacle()
        {
            for (int i = 0; i < 60 && State == E_GameState.Run; i++)
            {
                host.Command("wait 0.25");
            }
            host.Command("wait 2.5");
            Assert.Equal(E_GameState.Dead, State);
            return Hud("_saveMePanel");
        }

        private static GameObject Hud(string field)
        {
            return ((Component)SceneKit.Get(UdHudManager.Instance, field)).gameObject;
        }

        // The first death offers a free revive; its countdown ends back in the run, moving on.
        [Fact]
        public void FirstDeathFreeReviveCountsDownBackIntoTheRun()
        {
            Start(true);
            GameObject saveMe = RunIntoObstacle();
            Assert.True(saveMe.activeSelf);
            Assert.True(host.Click("freeReviveButton"));
            host.Command("wait 3.5");
            Assert.Equal(E_GameState.Run, State);
            Assert.False(saveMe.activeSelf);
            Assert.Equal(0, Player.HasRevivedOnce);
            float z = Mover.z;
            host.Command("wait 1");
            Assert.True(Mover.z > z + 5f);
        }

        // Each first-aid-kit revive costs double the last; without enough kits the button is off.
        [Fact]
        public void EachFirstAidKitReviveCostsDoubleTheLast()
        {
            Start();
            Player.AddItem("first aid kit", 3 - Player.NumItem("first aid kit"));
            foreach (var (shown, left) in new[] { ("1x", 2), ("2x", 0) })
            {
                GameObject saveMe = RunIntoObstacle();
                Assert.False(saveMe.transform.Find("freeReviveButton").gameObject.activeSelf);
                Assert.Equal(shown, saveMe.transform.Find("firstAidKitValue").GetComponent<Text>().text);
                Assert.True(host.Click("firstAidKitButton"));
                Assert.Equal(left, Player.NumItem("first aid kit"));
                host.Command("wait 3.5");
                Assert.Equal(E_GameState.Run, State);
                // The revived player crashes through obstacles for a while.
                host.Command("wait 4");
            }
            Transform panel = RunIntoObstacle().transform;
            Assert.Equal("4x", panel.Find("firstAidKitValue").GetComponent<Text>().text);
            Assert.False(((CanvasGroup)SceneKit.Get(panel.GetComponent<UdSaveMePanel>(), "_firstAidCanvas")).interactable);
            Assert.False(host.Click("firstAidKitButton"));
            Assert.Equal(4, Game.FirstAidKitValue);
        }

        // With an ad ready, the save-me panel's ad button plays it and the watched ad revives; later deaths offer no ad.
        [Fact]
        public void WatchedAdRevivesOncePerRun()
        {
            Start();
            Supersonic.StandInSetAvailable(true);
            RunIntoObstacle();
            Assert.True(host.Click("saveMeButton"));
            host.Command("wait 3.5");
            Assert.Equal(E_GameState.Run, State);
            Assert.True(Game.HasWatchedReviveVideo);
            host.Command("wait 4");
            Assert.False(RunIntoObstacle().transform.Find("saveMeButton").gameObject.activeSelf);
        }

        // The save-me countdown runs out into zombie mode; starving ends the run with the best score kept and saved,
        // the end panel's doubler button goes to billing (unpaid: nothing granted), its home button goes back to
        // the menu, play again straight into a new run.
        [Theory]
        [InlineData("homeButton", 5, E_GameState.Menu)]
        [InlineData("playAgainButton", 100000, E_GameState.Run)]
        public void CountdownRunsOutIntoZombieModeWhoseDeathEndsTheRun(string button, int best, E_GameState after)
        {
            Start();
            Player.setStatVal("HighScore", best);
            GameObject saveMe = RunIntoObstacle();
            host.Command("wait 11");
            Assert.False(saveMe.activeSelf);
            host.Command("wait 4");
            Assert.Equal(E_GameMode.Zombie, Game.GameMode);
            Assert.Equal(E_GameState.Run, State);
            int score = UdScoreManager.Instance.FinalScore();
            for (int i = 0; i < 90 && State == E_GameState.Run; i++)
            {
                host.Command("wait 1");
            }
            Assert.Equal(E_GameState.Dead, State);
            Assert.Equal(Math.Max(best, score), (int)Player.getStatVal("HighScore"));
            Assert.True(File.Exists(Path.Combine(DataPath, "SaveFormat001.dat")));
            host.Command("wait 4.5");
            Assert.True(Hud("_endRunPanel").activeSelf);
            Assert.True(host.Click("doubleCoinButton"));
            Assert.Contains("purchaseInProgressLabel: Purchase in progress...", HostRunner.Screen());
            host.Command("wait 1");
            Assert.Contains("purchaseFailedLabel: Purchase failed", HostRunner.Screen());
            Assert.Equal(0, Player.NumItem("coin doubler"));
            Assert.True(host.Click(button));
            for (int i = 0; i < 30 && State != after; i++)
            {
                host.Command("wait 0.5");
            }
            Assert.Equal("Main Menu", Engine.ActiveScene);
            Assert.Equal(after, State);
            Assert.Equal(E_GameMode.Human, Game.GameMode);
        }

        // The session, the run's start and its end (the save-me countdown running out) reach the analytics servers'
        // stand-ins, which append them to the data folder's analytics.log.
        [Fact]
        public void RunStartAndEndReachTheAnalyticsLog()
        {
            Start();
            RunIntoObstacle();
            host.Command("wait 11");

            string[] lines = File.ReadAllLines(Path.Combine(DataPath, "analytics.log"));
            Assert.Contains("crittercism LeaveBreadcrumb [\"SessionStarted\"]", lines);
            Assert.Single(lines, l => l.StartsWith("kongregate AddEvent [\"play_starts\",{") && l.Contains("\"mode\":\"Human Mode\""));
            Assert.Single(lines, l => l.StartsWith("kongregate AddEvent [\"play_ends\",{") && l.Contains("\"end_type\":\"Obstacle Death\""));
        }

        // The first zombie run starts on the zombie tutorial's tiles: each step waits for its swipe, the last ends the
        // tutorial (done and saved, scoring on); then the player eats the level's humans: the brains meter rises and the
        // human counts.
        [Fact]
        public void ZombieTutorialEndsThenAHumanIsEaten()
        {
            Start(humans: true);
            RunIntoObstacle();
            host.Command("wait 15");
            Assert.Equal(E_GameMode.Zombie, Game.GameMode);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(UdScoreManager.Instance.Enabled);
            host.Command("left");
            host.Command("wait 3");
            Assert.Equal(0f, Time.timeScale);
            host.Command("right");
            host.Command("wait 4");
            Assert.Equal(1, Player.HasDoneZombieTutorial);
            Assert.True(UdScoreManager.Instance.Enabled);
            int eaten = 0;
            KoEvents.RegisterEventListener("HUMAN_EATEN", this, e => eaten++);
            float before = 0f;
            for (int i = 0; i < 150 && eaten == 0 && State == E_GameState.Run; i++)
            {
                before = Brains;
                host.Command("wait 0.2");
            }
            Assert.Equal(1, eaten);
            Assert.True(Brains > before);
            Assert.Equal(1, UdScoreManager.Instance.HumanThisRunKilled);
        }

        private static float Brains => (float)SceneKit.Get(Game.Character, "_currentBrains");

        // Running reaches the checkpoint; its screens lead to the shop, which sells only for enough coins; closing
        // the shop gives the input back before the turn, which takes the branch of the lane the player moved to (left: typed
        // just before the turn node, the lane change still under way there).
        [Theory]
        [InlineData(1000, true, "left", -1f, 0.95f)]
        [InlineData(0, false, "right", 1f, 0.3f)]
        public void CheckpointShopSellsForEnoughCoinsThenTheRunTakesTheTurn(int coins, bool sold, string lane, float side, float wait)
        {
            Start(straight: true);
            for (int i = 0; i < 120 && (State == E_GameState.Run || State == E_GameState.MurderVan); i++)
            {
                host.Command("wait 1");
            }
            Assert.Equal(E_GameState.Checkpoint, State);
            Assert.Contains("ProgressText: ", HostRunner.Screen());
            Assert.True(host.Click("MissionsContinue"));
            host.Command("wait 1");
            Assert.True(host.Click("RewardContinue"));
            host.Command("wait 1");
            Assert.True(Game.IsShopping);
            Player.AddItem("coins", coins - Player.NumItem("coins"));
            Assert.True(host.Click("DoubleKillBuy"));
            Assert.Equal(sold ? coins - Game.Settings.GameplaySettings.PowerUpPrice : coins, Player.NumItem("coins"));
            Assert.Equal(!sold, HostRunner.Screen().Contains("BuyCoinPack"));
            Assert.True(host.Click("ShopClose"));
            host.Command($"wait {wait}");
            Assert.Equal(E_GameState.Run, State);
            Vector3 at = Mover;
            host.Command(lane);
            host.Command("wait 3");
            Assert.True(Vector3.Distance(Mover, at) > 30f);
            Assert.True((Mover.x - at.x) * side > 30f);
        }
    }
}
