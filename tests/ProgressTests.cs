// Missions, achievements, stats, rewards and the bonus wheel, through the game's managers and events.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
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
    public class ProgressTests : GameTest
    {
        private readonly HostRunner host = new HostRunner(TextWriter.Null);

        private static UdPlayerData Player => UdPlayerData.Instance;

        // A returning player's run on the plain straight tiles; `started` runs as the run starts; on to the checkpoint.
        private void RunToCheckpoint(Action started)
        {
            OnTrack("StraightLong");
            StartRun(host);
            started();
            for (int i = 0; i < 120 && UdGameManager.Instance.currentGameState != E_GameState.Checkpoint; i++)
            {
                host.Command("wait 1");
            }
            Assert.Equal(E_GameState.Checkpoint, UdGameManager.Instance.currentGameState);
        }

        // Jumps and ducks counted by the stat tracker and the distance run complete the set; at the checkpoint the
        // missions panel shows its claim button in place of continue; the claim pays each mission's reward, deals the next set
        // and gives continue back, with the reward sound.
        [Fact]
        public void CompletedMissionSetIsClaimedAtTheCheckpoint()
        {
            RunToCheckpoint(() =>
            {
                for (int i = 0; i < 5; i++)
                {
                    KoEvents.DispatchEvent("JUMP_OBSTACLE");
                    KoEvents.DispatchEvent("DUCK_OBSTACLE");
                }
            });
            Assert.Equal(5f, Player.getStatVal("Jump"));
            Assert.Equal(3f, Player.getStatVal("ChallengesCompleted"));
            string screen = HostRunner.Screen();
            Assert.Contains("rewardText: x300", screen);
            Assert.DoesNotContain("MissionsContinue", screen);
            int coins = Player.NumItem("coins");
            var errors = new List<string>();
            Engine.Log = (type, text) => errors.Add(text);

            Assert.True(host.Click("MissionsClaim"));
            Assert.Contains("(MissionsContinue)", HostRunner.Screen());
            host.Command("wait 8");

            Assert.Equal(coins + 300, Player.NumItem("coins"));
            Assert.True(Player.isMissionRewardClaimed("jump_missions", 0));
            Assert.Empty(Player.CompletedMissions);
            Assert.All(Player.ActiveMissions, Assert.NotNull);
            Assert.Equal(1f, Player.getStatVal("ChallengeSetsCompleted"));
            Assert.DoesNotContain(errors, e => e.Contains("SoundEntries"));
            Assert.True(host.Click("MissionsContinue"));
        }

        // Missions asking for ammo make the checkpoint shop offer the ammo pack (the set is not done: continue, no
        // claim); bought for enough coins it refills the gun, with too few it opens the coin-pack offer; either locks the shop.
        [Theory]
        [InlineData(1000, true)]
        [InlineData(0, false)]
        public void CheckpointAmmoPackRefillsTheGunForEnoughCoins(int coins, bool sold)
        {
            RunToCheckpoint(() =>
            {
                foreach (EsMission mission in UdChallengeManager.Instance.Missions.Values)
                {
                    mission.bonus = UdCheckpointShopPanel.AMMO_PURCHASE;
                }
            });
            Assert.DoesNotContain("MissionsClaim", HostRunner.Screen());
            Assert.True(host.Click("MissionsContinue"));
            host.Command("wait 1");
            Assert.True(host.Click("RewardContinue"));
            host.Command("wait 1");
            UdGun gun = UdGameManager.Instance.Character.Gun;
            SceneKit.Set(gun, "_currentAmmo", 1);
            Player.AddItem("coins", coins - Player.NumItem("coins"));

            Assert.True(host.Click("AmmoBuy"));

            Assert.Equal(sold ? coins - UdGameManager.Instance.Settings.GameplaySettings.AmmoPackPrice : coins, Player.NumItem("coins"));
            Assert.Equal(sold ? gun.Ammo : 1, gun.CurrentAmmo);
            string screen = HostRunner.Screen();
            Assert.Equal(!sold, screen.Contains("BuyCoinPack"));
            Assert.Contains("(DoubleKillBuy)", screen);
        }

        // A stat jump past two stages records the lowest first and the next on the following update, so the first
        // stage can be claimed and the next follows.
        [Fact]
        public void AchievementJumpingOverAStageRecordsEachStage()
        {
            Economy world = Economy.Boot();
            world.Listen(UdAchievementManager.ACHIEVEMENT_CLAIMABLE);

            KoEvents.DispatchEvent("PLAYER_MOVED", null, 15000f, 1f);
            Assert.True(world.Player.isMissionCompleted("distance_achievement", 0));
            Assert.False(world.Player.isMissionCompleted("distance_achievement", 1));
            KoEvents.DispatchEvent("PLAYER_MOVED", null, 1f, 1f);

            Assert.True(world.Player.isMissionCompleted("distance_achievement", 1));
            Assert.False(world.Player.isMissionCompleted("distance_achievement", 2));
            Assert.Equal(2, world.Events.Count);
            Assert.Equal(2f, world.Player.getStatVal("AchievementsCompleted"));
            Assert.Equal(0, world.Player.nextReward("distance_achievement", false));
        }

        // A completed stage goes to Google Play for the signed-in player and is marked reported; signed out, the next
        // stage stays unreported.
        [Fact]
        public void AchievementStageIsReportedToGooglePlayForTheSignedInPlayer()
        {
            GooglePlayGames.PlayGamesPlatform.StandInSignIn("g-1", "Ann");
            Economy world = Economy.Boot();

            KoEvents.DispatchEvent("PLAYER_MOVED", null, 1000f, 1f);
            world.Run(0.5f);
            Assert.True(world.Player.isMissionCompleted("distance_achievement", 0));
            Assert.Equal(-1, world.Player.stageToReport("distance_achievement"));

            GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
            KoEvents.DispatchEvent("PLAYER_MOVED", null, 9000f, 1f);
            world.Run(0.5f);
            Assert.True(world.Player.isMissionCompleted("distance_achievement", 1));
            Assert.Equal(1, world.Player.stageToReport("distance_achievement"));
        }

        // Coins earned, bought and spent land in their own stats.
        [Fact]
        public void CoinChangesAreCountedAsEarnedBoughtOrSpent()
        {
            Economy world = Economy.Boot();
            world.Player.AddItem("coins", 300);
            world.Player.AddItem("coins", 200, true);
            Assert.True(world.Player.SubtactItem("coins", 450));
            Assert.False(world.Player.SubtactItem("coins", 100));

            Assert.Equal(300f, world.Player.getStatVal("CoinsEarned"));
            Assert.Equal(200f, world.Player.getStatVal("CoinsBought"));
            Assert.Equal(450f, world.Player.getStatVal("CoinsSpent"));
            Assert.Equal(500f, world.Player.getStatVal("CoinsWealth"));
        }

        // The menu's stats button opens the stats panel: one tab per stat with its spaced name and value; closed, the tabs go.
        [Fact]
        public void StatsPanelShowsEachStatWithItsValue()
        {
            Economy world = Economy.Boot();
            world.Player.AddItem("coins", 300);

            Assert.True(world.Runner.Click("StatsButton"));

            UdStatsPanel panel = UnityEngine.Object.FindObjectsOfType<UdStatsPanel>().Single();
            Assert.Equal(KoSingletonManager<EsStaticData>.Instance.StatsDB.Count, panel.GetComponentsInChildren<UdStatTab>().Length);
            UdStatTab earned = panel.transform.Find("CoinsEarned_Tab").GetComponent<UdStatTab>();
            Assert.Equal("Coins Earned", ((Text)SceneKit.Get(earned, "nameText")).text);
            Assert.Equal("300", ((Text)SceneKit.Get(earned, "valueText")).text);
            Assert.True(world.Runner.Click("StatsClose"));
            Engine.Step();
            Assert.Empty(panel.GetComponentsInChildren<UdStatTab>(true));
        }

        // A stage reached shows as claimable on the menu's achievements panel; the claim pays the stage's reward and the
        // tab moves on to the next stage, not yet claimable; the claim outlasts a quit.
        [Fact]
        public void AchievementStageIsClaimedFromTheAchievementsPanel()
        {
            Economy world = Economy.Boot();
            KoEvents.DispatchEvent("PLAYER_MOVED", null, 1500f, 1f);
            Assert.True(world.Runner.Click("AchievementsButton"));
            world.Run(0.1f);
            Assert.Contains("Title: Run 1,000 m in total", HostRunner.Screen());
            Assert.Contains("ProgressText: 1,500/1,000", HostRunner.Screen());

            Assert.True(world.Runner.Click("Claim"));

            Assert.Equal(250, world.Player.NumItem("coins"));
            Assert.True(world.Player.isMissionRewardClaimed("distance_achievement", 0));
            Assert.Contains("Title: Run 10,000 m in total", HostRunner.Screen());
            Assert.Contains("ProgressText: 1,500/10,000", HostRunner.Screen());
            Assert.False(world.Runner.Click("Claim"));

            // The claim is saved at quit: after a restart the stage stays claimed.
            world.Runner.Command("quit");
            SavingTests.Restart();
            Assert.True(UdPlayerData.Instance.isMissionRewardClaimed("distance_achievement", 0));
        }

        // A reward pays its items; an owned coin doubler doubles the coins of later rewards; unknown ids pay nothing.
        [Fact]
        public void RewardsPayTheirItemsTimesTheCoinMultiplier()
        {
            Economy world = Economy.Boot();
            UdRewardManager rewards = UdRewardManager.Instance;

            Assert.True(rewards.Award("coins_100"));
            Assert.True(rewards.Award("coin_doubler"));
            Assert.True(rewards.Award("coins_100"));
            Assert.False(rewards.Award("no_such_reward"));

            Assert.Equal(2, world.Player.BaseCreditMultiplier);
            Assert.Equal(300, world.Player.NumItem("coins"));
        }

        // With an ad ready the landing page's wheel button plays it and opens the wheel; the spin points the arrow at the
        // slot it awards, which becomes the run's bonus; the claim closes the wheel and the page shows the bonus in its place.
        // The test's data makes every bonus a 250-coin reward, so whichever slot the draw picks pays through the reward manager.
        [Fact]
        public void BonusWheelAwardsTheSlotTheArrowStopsOn()
        {
            Supersonic.StandInSetAvailable(true);
            Economy world = Economy.Boot(() => KoEvents.RegisterEventListener(UdPlayerData.PLAYER_DATA_LOADED, new Ear(), e => UdPlayerData.Instance.HasDoneTutorial = 1));
            UdRunBonusManager runBonus = UdRunBonusManager.Instance;
            foreach (EsPowerup bonus in runBonus.RunBonuses.Values)
            {
                bonus.rewardId = "coins_250";
            }
            world.Run(2f);

            Assert.True(world.Runner.Click("WheelButton"));
            world.Run(1f);
            UdBonusWheel wheel = UnityEngine.Object.FindObjectsOfType<UdBonusWheel>().Single();
            var slots = (List<string>)SceneKit.Get(wheel, "rarities");
            var bonuses = (List<string>)SceneKit.Get(wheel, "bonuses");
            Assert.Equal(slots, bonuses.Select(b => runBonus.RunBonuses[b].rarity));
            Assert.Equal(slots.Count, bonuses.Distinct().Count());

            Assert.True(world.Runner.Click("WheelSpin"));
            world.Run(7f);

            int slot = bonuses.IndexOf(runBonus.RunBonusPowerup);
            Assert.InRange(slot, 0, slots.Count - 1);
            float off = (((RectTransform)SceneKit.Get(wheel, "ArrowPivot")).localRotation.eulerAngles.z + slot * 45f) % 360f;
            Assert.True(off < 1f || off > 359f, "arrow off its slot by " + off);
            Assert.Equal(250, world.Player.NumItem("coins"));
            Assert.Equal(1f, world.Player.getStatVal("LuckyWheelSpins"));
            Assert.EndsWith(" +250", ((Text)SceneKit.Get(wheel, "text")).text);
            Assert.True(world.Runner.Click("WheelClaim"));
            Assert.False(wheel.gameObject.activeSelf);
            LandingPage page = wheel.GetComponentInParent<LandingPage>();
            Assert.True(((GameObject)SceneKit.Get(page, "bonusContainerImage")).activeSelf);
            Assert.False(((Button)SceneKit.Get(page, "wheelButton")).gameObject.activeSelf);
        }

        // The run's bonus gives its value by its value type to its own type; any other type gets its neutral value.
        [Theory]
        [InlineData("shield_duration", "shield_duration", 1.25f)]
        [InlineData("coin_multiplier", "coin_multiplier", 0.5f)]
        [InlineData("ranged_bullets", "ranged_bullets", 2f)]
        [InlineData("ranged_bullets", "shield_duration", 1f)]
        [InlineData("", "zombie_coins", 0f)]
        public void RunBonusAppliesOnlyToItsOwnType(string active, string type, float expected)
        {
            Economy.Boot();
            UdRunBonusManager.Instance.RunBonusPowerup = active;
            Assert.Equal(expected, UdRunBonusManager.Instance.GetBonusValueIfActive(type), 3);
        }
    }
}
