// J30 missions, J31 achievements, J32 stats, J33 rewards and the bonus wheel, through the game's managers and events.
using System;
using System.Collections.Generic;
using System.Linq;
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
    public class ProgressTests : GameTest
    {
        // J30/J32: a jump counted by the stat tracker completes the first mission of the set; its tab claims the reward.
        [Fact]
        public void MissionIsCompletedByStatsAndClaimedForItsReward()
        {
            Economy world = Economy.Boot();
            world.Player.HasDoneTutorial = 1;
            world.Listen(UdChallengeManager.GENERAL_MISSION_COMPLETED);
            KoEvents.DispatchEvent("LEVEL_START");
            Assert.Equal("jump_missions", world.Player.ActiveMissions[0].missionId);
            UdMissionProgress progress = UdChallengeManager.Instance.ActiveMissions[0];

            for (int i = 0; i < 5; i++)
            {
                KoEvents.DispatchEvent("JUMP_OBSTACLE");
            }

            Assert.Equal(new[] { UdChallengeManager.GENERAL_MISSION_COMPLETED }, world.Events);
            Assert.Equal(5f, world.Player.getStatVal("Jump"));
            Assert.Equal(1f, world.Player.getStatVal("ChallengesCompleted"));
            Assert.True(world.Player.isMissionCompleted("jump_missions", 0));
            UdMissionTab tab = new GameObject("Tab").AddComponent<UdMissionTab>();
            Host.Scenes.SceneKit.Wire(tab);
            tab.initializeTab(progress, 0);
            Assert.True(tab.CompleteMission());
            Assert.Equal(100, world.Player.NumItem("coins"));
            Assert.True(world.Player.isMissionRewardClaimed("jump_missions", 0));
            Assert.Empty(world.Player.CompletedMissions);
        }

        // J31: a stat jump past two stages records the lowest first and the next on the following update, so the first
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

        // J31: a completed stage goes to Google Play for the signed-in player and is marked reported; signed out, the next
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

        // J32: coins earned, bought and spent land in their own stats.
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

        // J32: the stats panel lists one tab per stat with its spaced name and value, and drops them when hidden.
        [Fact]
        public void StatsPanelShowsEachStatWithItsValue()
        {
            Economy world = Economy.Boot();
            world.Player.AddItem("coins", 300);
            var tab = new GameObject("StatTab");
            SceneKit.Add<RectTransform>(tab);
            SceneKit.Wire(tab.AddComponent<UdStatTab>());
            var go = new GameObject("Stats");
            go.SetActive(false);
            SceneKit.Set(go.AddComponent<UdStatsPanel>(), "statTab", tab);

            go.SetActive(true);
            Assert.Equal(KoSingletonManager<EsStaticData>.Instance.StatsDB.Count, go.transform.childCount);
            UdStatTab earned = go.transform.Find("CoinsEarned_Tab").GetComponent<UdStatTab>();
            Assert.Equal("Coins Earned", ((Text)SceneKit.Get(earned, "nameText")).text);
            Assert.Equal("300", ((Text)SceneKit.Get(earned, "valueText")).text);
            go.SetActive(false);
            Engine.Step();
            Assert.Equal(0, go.transform.childCount);
        }

        // J33: a reward pays its items; an owned coin doubler doubles the coins of later rewards; unknown ids pay nothing.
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

        private static readonly List<string> Slots = new List<string> { "Common", "Common", "Uncommon", "Common", "Rare", "Common", "Uncommon", "Uncommon" };

        // J33: the landing page's spin plays a rewarded ad and opens the wheel; the spin points the arrow at the slot it
        // awards, which becomes the run's bonus and replaces the wheel. The test's data makes every bonus a 250-coin reward,
        // so whichever slot the draw picks pays through the reward manager.
        [Fact]
        public void BonusWheelAwardsTheSlotTheArrowStopsOn()
        {
            Supersonic.StandInSetAvailable(true);
            Economy world = Economy.Boot();
            world.Player.HasDoneTutorial = 1;
            LandingPage page = ((GameObject[])SceneKit.Get(UnityEngine.Object.FindObjectsOfType<UdMainMenu>()[0], "_menus"))[0].GetComponent<LandingPage>();
            page.gameObject.SetActive(true);
            GameObject popup = SceneKit.Child(page.gameObject, "WheelPopup", false);
            UdBonusWheel wheel = popup.AddComponent<UdBonusWheel>();
            SceneKit.Wire(wheel);
            SceneKit.Set(wheel, "rarities", Slots);
            for (int i = 0; i < Slots.Count; i++)
            {
                ((List<Image>)SceneKit.Get(wheel, "bonusIcons")).Add(SceneKit.Add<Image>(SceneKit.Child(popup, "Icon" + i)));
                ((List<Text>)SceneKit.Get(wheel, "bonusIconText")).Add(SceneKit.Label(popup, "IconText" + i));
            }
            // Eased out as a wheel slows down: the last frame, a little before the end of the curve, is then on target.
            SceneKit.Set(wheel, "spinMotion", new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(1f, 1f, 0f, 0f)));
            SceneKit.Set(page, "wheelPopup", popup);

            foreach (EsPowerup bonus in UdRunBonusManager.Instance.RunBonuses.Values)
            {
                bonus.rewardId = "coins_250";
            }

            page.OnClickSpinWheel();
            world.Run(1f);
            Assert.True(popup.activeInHierarchy, string.Join("\n", world.Errors));
            UdRunBonusManager runBonus = UdRunBonusManager.Instance;
            var bonuses = (List<string>)SceneKit.Get(wheel, "bonuses");
            Assert.Equal(Slots, bonuses.Select(b => runBonus.RunBonuses[b].rarity));
            Assert.Equal(Slots.Count, bonuses.Distinct().Count());

            wheel.Spin();
            world.Run(7f);

            int slot = bonuses.IndexOf(runBonus.RunBonusPowerup);
            Assert.InRange(slot, 0, Slots.Count - 1);
            float off = (((RectTransform)SceneKit.Get(wheel, "ArrowPivot")).localRotation.eulerAngles.z + slot * 45f) % 360f;
            Assert.True(off < 1f || off > 359f, "arrow off its slot by " + off);
            Assert.Equal(250, world.Player.NumItem("coins"));
            Assert.Equal(1f, world.Player.getStatVal("LuckyWheelSpins"));
            Assert.True(((Button)SceneKit.Get(wheel, "claimButton")).gameObject.activeSelf);
            Assert.True(((GameObject)SceneKit.Get(page, "bonusContainerImage")).activeSelf);
            Assert.False(((Button)SceneKit.Get(page, "wheelButton")).gameObject.activeSelf);
        }

        // J33: the run's bonus gives its value by its value type to its own type; any other type gets its neutral value.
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
