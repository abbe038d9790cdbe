// Cloud jobs (J7, J8, J10, J11): sign-in, cloud save and which copy wins, display name, redeem codes.
using System;
using System.IO;
using PlayFab;
using PrideLin;
using UndeadCityRun;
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
    }
}
