// J30 missions, J31 achievements, J32 stats, J33 rewards, through the game's managers and events.
using System;
using EndlessEngine;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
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

        // J31: one stat jump past two stages records both, so the first stage can be claimed and the next follows.
        [Fact]
        public void AchievementJumpingOverAStageRecordsEachStage()
        {
            Economy world = Economy.Boot();
            world.Listen(UdAchievementManager.ACHIEVEMENT_CLAIMABLE);

            KoEvents.DispatchEvent("PLAYER_MOVED", null, 15000f, 1f);

            Assert.True(world.Player.isMissionCompleted("distance_achievement", 0));
            Assert.True(world.Player.isMissionCompleted("distance_achievement", 1));
            Assert.False(world.Player.isMissionCompleted("distance_achievement", 2));
            Assert.Equal(2, world.Events.Count);
            Assert.Equal(2f, world.Player.getStatVal("AchievementsCompleted"));
            Assert.Equal(0, world.Player.nextReward("distance_achievement", false));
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
    }
}
