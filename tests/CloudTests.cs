// Cloud jobs (J7, J8, J10, J11, J12): sign-in, cloud save and which copy wins, display name, redeem codes, leaderboards.
using System;
using System.IO;
using System.Linq;
using Host.Scenes;
using PlayFab;
using PrideLin;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
using RedeemResult = UndeadCityRun.UdRewardManager.RedeemResult;

namespace Tests
{
    public class CloudTests : GameTest
    {
        private string SaveFile => Path.Combine(DataPath, "SaveFormat001.dat");

        private void DropLocalSaves()
        {
            File.Delete(SaveFile);
            File.Delete(SaveFile + ".bak1");
        }

        [Fact]
        public void SignInAndCloudSaveRestoreProgressWithoutLocalFiles()
        {
            Boot.Start();
            Assert.True(UdPlayFabManager.Instance.IsLoggedIn);
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 75);
            UdSerializationManager.Get.SaveToLocalAndCloud();
            Engine.RunSeconds(1f);
            DropLocalSaves();

            SavingTests.Restart();
            Assert.False(UdSerializationManager.Get.IsFirstRun);
            Assert.Equal(75, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }

        [Fact]
        public void CloudSaveNewerThanTheLocalOneWins()
        {
            Boot.Start();
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 10);
            UdSerializationManager.Get.Save();
            string older = File.ReadAllText(SaveFile);
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 20);
            UdSerializationManager.Get.SaveToLocalAndCloud();
            Engine.RunSeconds(1f);
            File.WriteAllText(SaveFile, older);

            SavingTests.Restart();
            Assert.Equal(30, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }

        [Fact]
        public void FailedLoginStillBootsOnTheLocalSave()
        {
            Boot.Start();
            UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 5);
            UdSerializationManager.Get.Save();
            PlayFabStandIn.SetBanned(UdPlayFabManager.Instance.playfabID, true);

            SavingTests.Restart();
            Assert.False(UdPlayFabManager.Instance.IsLoggedIn);
            Assert.True(UdPlayerData.Instance.Initialized);
            Assert.Equal(5, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }

        [Fact]
        public void DisplayNameIsSentWithTheUuid()
        {
            Boot.Start();
            UdPlayFabManager.Instance.SetDisplayNameIfDifferent("Rick");
            Engine.RunSeconds(1f);

            SavingTests.Restart();
            Assert.Equal("Rick--" + UdPlayerData.UUID, UdPlayFabManager.Instance.TitleInfo.DisplayName);
        }

        [Fact]
        public void RedeemCodeGrantsOnceAndRefusesWrongAndExpiredCodes()
        {
            string Code(string code, string window) => string.Format("{{\"hash\":{0},\"item\":\"coins\",\"quantity\":100,\"timeWindow\":{1}}}",
                Hash.StringToUInt(code), window);
            PlayFabStandIn.SetTitleData("RedeemCodes", "[" + Code("BRAINS", "null") + "," +
                Code("OLD", "{\"isUsablable\":true,\"startDate\":\"2001-01-01T00:00:00\",\"endDate\":\"2001-02-01T00:00:00\"}") + "]");
            Boot.Start();
            UdRewardManager rewards = UdRewardManager.Get;

            Assert.Equal(RedeemResult.Successful, rewards.RedeemCode("brains"));
            Assert.Equal(100, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
            Assert.Equal(RedeemResult.AlreadyClaimed, rewards.RedeemCode("BRAINS"));
            Assert.Equal(RedeemResult.Expired, rewards.RedeemCode("old"));
            Assert.Equal(RedeemResult.InvalidCode, rewards.RedeemCode("nope"));
            Assert.Equal(100, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }
    
        [Fact]
        public void EndOfRunScoreReachesTheGlobalAndFriendsBoards()
        {
            try
            {
                KongregateAPI.StandInSignIn(7, "rival");
                Boot.Start();
                int best = SubmitScore(500);
                string rival = UdPlayFabManager.Instance.playfabID;
                KongregateAPI.StandInSignIn(0, null);
                SavingTests.Restart();
                int mine = SubmitScore(300);
                SubmitScore(100);
                string[] expected = { KoLocalizationManager.Instance.Format(best), KoLocalizationManager.Instance.Format(mine) };

                UdLeaderboard board = Board();
                Assert.Equal(expected, Rows(board));
                UdPlayFabManager.Instance.AddFriend(rival);
                board.showFriendScores();
                Engine.RunSeconds(1f);
                Assert.Equal(expected, Rows(board));
            }
            finally
            {
                KongregateAPI.StandInSignIn(0, null);
            }
        }

        // A run's raw score, sent as the end of a run sends it; returns the final score.
        private static int SubmitScore(int score)
        {
            SceneKit.Set(UdScoreManager.Instance, "_unmodifiedScore", score * 1f);
            UdScoreManager.Instance.SendLeaderboardScore();
            Engine.RunSeconds(1f);
            Assert.False(UdScoreManager.Instance.IsSendingLeaderboardScore);
            return UdScoreManager.Instance.FinalScore();
        }

        private static UdLeaderboard Board()
        {
            var go = new GameObject("Leaderboard");
            go.SetActive(false);
            UdLeaderboard board = go.AddComponent<UdLeaderboard>();
            SceneKit.Wire(board);
            var row = new GameObject("Row");
            SceneKit.Wire(row.AddComponent<UdLeaderboardEntry>());
            SceneKit.Set(board, "entryTemplate", row.GetComponent<UdLeaderboardEntry>());
            go.SetActive(true);
            Engine.RunSeconds(1f);
            return board;
        }

        private static string[] Rows(UdLeaderboard board)
        {
            var layout = (Component)SceneKit.Get(board, "layoutGroup");
            return layout.GetComponentsInChildren<UdLeaderboardEntry>().Select(e => e.scoreText.text).ToArray();
        }
    }
}
