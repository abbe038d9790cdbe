// Cloud jobs: sign-in, cloud save and which copy wins, display name, redeem codes and their
// admin tools, leaderboards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using Host.Scenes;
using PlayFab;
using PrideLin;
using Quavarel.Managers;
using Quavarel.Utils;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;
using RedeemResult = UndeadCityRun.UdRewardManager.RedeemResult;

namespace Tests
{
    public class CloudTests : GameTest
    {
        private static string SaveFile => SavingTests.SaveFile;

        private static void DropLocalSaves()
        {
            File.Delete(SaveFile);
            File.Delete(SaveFile + ".bak1");
        }

        private readonly HostRunner host = new HostRunner(TextWriter.Null);

        // The menu's screen (or popup) that clicking those buttons opens.
        private T Open<T>(params string[] buttons) where T : Component
        {
            foreach (string button in buttons)
            {
                Assert.True(host.Click(button));
                host.Frames(1);
            }
            return UnityEngine.Object.FindObjectsOfType<T>().Single();
        }

        // Types into the screen's field, clicks its button and returns the text its label then shows.
        private string Enter(Component screen, string field, string typed, string button)
        {
            host.Command("type " + field + " " + typed);
            host.Command("click " + button);
            host.Command("wait 1");
            return ((Text)SceneKit.Get(screen, "descLabel")).text;
        }

        [Fact]
        public void SignInAndCloudSaveRestoreProgressWithoutLocalFiles()
        {
            Boot.Start();
            Assert.True(UdPlayFabManager.Instance.IsLoggedIn);
            // A title data download asked for from another one's callback answers its own callback.
            bool again = false;
            UdPlayFabManager.Instance.DownloadTitleData(ok => UdPlayFabManager.Instance.DownloadTitleData(ok2 => again = ok2));
            Engine.RunSeconds(1f);
            Assert.True(again);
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

        // A second device (another device id and local save) signs in mid-session to the cloud account of the first:
        // the UUID changes, the popup shows both copies, and the one chosen is kept here and in the cloud. The back key
        // keeps the local one and leaves the settings beneath on its queue.
        [Theory]
        [InlineData("click CloudButton")]
        [InlineData("click LocalButton")]
        [InlineData("escape")]
        public void SigningInOnASecondDeviceAsksWhichSaveToKeep(string choice)
        {
            bool keepCloud = choice.EndsWith("CloudButton");
            try
            {
                KongregateAPI.StandInSignIn(7, "rick");
                HostRunner runner = Boot.Start();
                UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 500);
                UdSerializationManager.Get.SaveToLocalAndCloud();
                Engine.RunSeconds(1f);
                KongregateAPI.StandInSignIn(0, null);
                Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", "second-device");
                DropLocalSaves();
                SavingTests.Restart();
                UdPlayerData.Instance.AddItem(UdPlayerData.COINS, 20);
                UdSerializationManager.Get.Save();

                Engine.RunSeconds(3f);
                Assert.True(runner.Click("SettingsButton"));
                KongregateAPI.StandInSignIn(7, "rick");
                Engine.RunSeconds(5f);
                UdPopupCloudConflict popup = UnityEngine.Object.FindObjectsOfType<UdPopupCloudConflict>().Single();
                Assert.Equal(("20", "500"), (popup.localSave.coins.text, popup.cloudSave.coins.text));
                runner.Command(choice);
                if (choice == "escape")
                {
                    runner.Command("escape");
                    Assert.Empty(UnityEngine.Object.FindObjectsOfType<UdSettingsMenu>());
                    Assert.False(UdMainMenu.Instance.closeGame.activeSelf);
                }
                runner.Command("wait 30");
                int kept = keepCloud ? 500 : 20;
                Assert.Equal("Main Menu", Engine.ActiveScene);
                Assert.Equal(kept, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
                Assert.False(UdSerializationManager.Get.SaveLock.IsLocked);

                DropLocalSaves();
                SavingTests.Restart();
                Assert.Equal(kept, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
            }
            finally
            {
                KongregateAPI.StandInSignIn(0, null);
                Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", null);
            }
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

        // A returning player without a name is given the default one; the name typed is sent with the UUID; the same name
        // again is refused, an empty one sends the default name.
        [Fact]
        public void DisplayNameIsSentWithTheUuid()
        {
            BootToMenu(host);
            UdSerializationManager.Get.Save();
            SavingTests.Restart();
            host.Command("wait 3");
            Assert.Equal("Runner--" + UdPlayerData.UUID, UdPlayFabManager.Instance.TitleInfo.DisplayName);

            SetDisplayNameScreen screen = Open<SetDisplayNameScreen>("SettingsButton", "DisplayNameButton");
            Assert.Equal("Runner", Input(screen, "displayNameInput").text);
            Assert.Equal("Name changed", Enter(screen, "displayNameInput", "Rick", "SetNameButton"));
            Assert.Equal("Rick--" + UdPlayerData.UUID, UdPlayFabManager.Instance.TitleInfo.DisplayName);
            Assert.Equal("Rick", UdPlayerData.Instance.desiredDisplayName);
            Assert.Equal("Could not change the name", Enter(screen, "displayNameInput", "Rick", "SetNameButton"));
            Assert.Equal("Name changed", Enter(screen, "displayNameInput", string.Empty, "SetNameButton"));
            Assert.Equal("Runner--" + UdPlayerData.UUID, UdPlayFabManager.Instance.TitleInfo.DisplayName);
        }

        // A returning player's boot sends the default name (before the language bundle) with the UUID; the menu
        // shows the high score.
        [Fact]
        public void ReturningPlayerIsSentTheDefaultNameAndSeesTheHighScore()
        {
            Boot.Start();
            UdPlayerData.Instance.HasDoneTutorial = 1;
            UdPlayerData.Instance.setStatVal("HighScore", 1234);
            Assert.True(UdSerializationManager.Get.Save());

            SavingTests.Restart();
            Engine.RunSeconds(3f);
            Assert.Equal("Runner--" + UdPlayerData.UUID, UdPlayFabManager.Instance.TitleInfo.DisplayName);
            Assert.Equal("High score: 1,234", UnityEngine.Object.FindObjectsOfType<Text>().Single(t => t.name == "HighscoreText").text);
        }

        [Fact]
        public void RedeemCodeGrantsOnceAndRefusesWrongAndExpiredCodes()
        {
            string Code(string code, string window) => string.Format("{{\"hash\":{0},\"item\":\"coins\",\"quantity\":100,\"timeWindow\":{1}}}",
                Hash.StringToUInt(code), window);
            PlayFabStandIn.SetTitleData("RedeemCodes", "[" + Code("BRAINS", "null") + "," +
                Code("OLD", "{\"isUsablable\":true,\"startDate\":\"2001-01-01T00:00:00\",\"endDate\":\"2001-02-01T00:00:00\"}") + "]");
            BootToMenu(host);
            RedeemScreen screen = Open<RedeemScreen>("SettingsButton", "RedeemButton");

            Assert.Equal("Code redeemed!", Enter(screen, "codeInputField", "brains", "ClaimButton"));
            Assert.Equal(100, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
            foreach (var (code, shown) in new[] { ("Brains", "Code already claimed"), ("old", "Code expired"), ("nope", "Invalid code") })
            {
                Assert.Equal(shown, Enter(screen, "codeInputField", code, "ClaimButton"));
            }
            Assert.Equal(100, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }
    
        // The dashboard's portal lists the codes in title data; two added (codes typed, hashed), one edited and one removed
        // are uploaded; the next start lists them, and the game redeems the edited code once.
        [Fact]
        public void RedeemCodePortalEditsTheCodesTheGameRedeems()
        {
            PlayFabStandIn.SetTitleData("RedeemCodes", "[{\"hash\":" + Hash.StringToUInt("OLD") + ",\"item\":\"coins\",\"quantity\":5}]");
            HostRunner host = Dashboard();
            foreach (var (code, quantity) in new[] { ("brains", "100"), ("zombies", "50") })
            {
                host.Type("newCode", code);
                host.Type("newItem", "coins");
                host.Type("newQuantity", quantity);
                Assert.True(host.Click("AddButton"));
            }
            host.Type("quantityInput#2", "150");
            Assert.True(host.Click("ApplyButton#2"));
            Assert.True(host.Click("RemoveButton"));
            Assert.True(host.Click("UploadButton"));
            Engine.RunSeconds(0.5f);

            Engine.Reset();
            PlayFabStandIn.Reload();
            Dashboard();
            Assert.Equal(new[] { Hash.StringToUInt("BRAINS").ToString(), Hash.StringToUInt("ZOMBIES").ToString() },
                UnityEngine.Object.FindObjectsOfType<InputField>().Where(f => f.name == "hashInput").Select(f => f.text));
            SavingTests.Restart();
            Assert.Equal(RedeemResult.InvalidCode, UdRewardManager.Get.RedeemCode("old"));
            Assert.Equal(RedeemResult.Successful, UdRewardManager.Get.RedeemCode("Brains"));
            Assert.Equal(RedeemResult.AlreadyClaimed, UdRewardManager.Get.RedeemCode("BRAINS"));
            Assert.Equal(150, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }

        private static InputField Input(Component owner, string field)
        {
            return (InputField)SceneKit.Get(owner, field);
        }

        // The dashboard as the host starts it by name, its loader done.
        private static HostRunner Dashboard()
        {
            var host = new HostRunner(TextWriter.Null);
            host.Boot(DashboardScene.Name);
            Engine.RunSeconds(0.5f);
            return host;
        }

        // Types the email and password given, presses the button and returns what the dashboard's output label shows.
        private static string Act(HostRunner host, string button, string email = null, string password = null)
        {
            if (email != null)
            {
                host.Type("emailInput", email);
            }
            if (password != null)
            {
                host.Type("passwordInput", password);
            }
            Assert.True(host.Click(button));
            Engine.RunSeconds(0.5f);
            return UnityEngine.Object.FindObjectsOfType<Text>().First(t => t.name == "outputLabel").text;
        }

        // Accounts register by email and see their role; one the title's console makes admin (through the program's own
        // admin helper) logs in and promotes another account found by email.
        [Fact]
        public void DashboardRegistersLogsInAndPromotesRoles()
        {
            HostRunner host = Dashboard();
            Assert.Equal("Info: Role: 0\n", Act(host, "RegisterButton", "mod@dash.test", "secret-1"));
            string mod = DashPlayFabManager.Get.playfabID;
            Assert.Equal("Info: Role: 0\n", Act(host, "RegisterButton", "boss@dash.test", "secret-2"));
            new PlayFabTools { userAccountInfo = new PlayFab.AdminModels.UserAccountInfo { PlayFabId = DashPlayFabManager.Get.playfabID } }
                .UpdateReadonlyUserData(new Dictionary<string, string> { { "Role", "9" } }, null);
            Assert.Equal("Info: Role: 9\n", Act(host, "LoginButton"));
            host.Type("actionUserEmail", "mod@dash.test");
            host.Type("actionRoleDropdown", "Moderator");
            Assert.Equal("Info: Promoted " + mod + " to role 1\n", Act(host, "PromoteButton"));
        }

        // Mistakes the calls check: an empty email registers no account and a wrong password opens no session, so asking
        // the role after either is refused.
        [Fact]
        public void DashboardRefusesAnEmptyEmailAndAWrongPassword()
        {
            const string refused = "NotAuthenticated, Must be logged in to call this method";
            HostRunner host = Dashboard();
            Act(host, "RegisterButton", "", "secret-1");
            Assert.Equal(refused, Act(host, "RoleButton"));
            Assert.Equal("Info: Role: 0\n", Act(host, "RegisterButton", "mod@dash.test"));
            Act(host, "LoginButton", password: "wrong-pw");
            Assert.Equal(refused, Act(host, "RoleButton"));
        }

        [Fact]
        public void EndOfRunScoreReachesTheGlobalAndFriendsBoards()
        {
            try
            {
                KongregateAPI.StandInSignIn(7, "rival");
                Boot.Start();
                int best = SubmitScore(500);
                // The player's Kongregate friend is made a PlayFab friend at login, through the Kongregate web API.
                KongregateAPI.StandInSignIn(8, "me");
                KongregateAPI.StandInAddFriend("me", 7, "rival");
                SavingTests.Restart();
                int mine = SubmitScore(300);
                Assert.True(best > mine && mine > SubmitScore(100));
                string[] expected = { KoLocalizationManager.Instance.Format(best), KoLocalizationManager.Instance.Format(mine) };

                UdLeaderboard board = Board();
                Assert.Equal(expected, Rows(board));
                host.Command("click FriendsTab");
                host.Command("wait 1");
                Assert.Equal(expected, Rows(board));
            }
            finally
            {
                KongregateAPI.StandInSignIn(0, null);
            }
        }

        // A run that scores the distance moved, sent as the end of a run sends it; returns the final score.
        private static int SubmitScore(float metres)
        {
            UdHudManager.Instance.StartRun();
            UdScoreManager.Instance.Enabled = true;
            KoEvents.DispatchEvent(EsPlayerPhysic.PLAYER_MOVED, UdGameManager.Instance.gameObject, metres, 1f);
            UdScoreManager.Instance.SendLeaderboardScore();
            Engine.RunSeconds(1f);
            Assert.False(UdScoreManager.Instance.IsSendingLeaderboardScore);
            return UdScoreManager.Instance.FinalScore();
        }

        // The menu's leaderboard, once the run is over and the menu is back.
        private UdLeaderboard Board()
        {
            UdHudManager.Instance.ReturnToMainMenu(false);
            host.Command("wait 3");
            UdLeaderboard board = Open<UdLeaderboard>("LeaderboardButton");
            host.Command("wait 1");
            return board;
        }

        private static string[] Rows(UdLeaderboard board)
        {
            var layout = (Component)SceneKit.Get(board, "layoutGroup");
            return layout.GetComponentsInChildren<UdLeaderboardEntry>().Select(e => e.scoreText.text).ToArray();
        }
    }
}
