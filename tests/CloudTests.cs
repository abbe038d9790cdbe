// Cloud jobs (J7, J8, J10, J11, J12): sign-in, cloud save and which copy wins, display name, redeem codes and their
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
        // the UUID changes, the popup shows both copies, and the one chosen is kept here and in the cloud.
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SigningInOnASecondDeviceAsksWhichSaveToKeep(bool keepCloud)
        {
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

                KongregateAPI.StandInSignIn(7, "rick");
                Engine.RunSeconds(5f);
                UdPopupCloudConflict popup = UnityEngine.Object.FindObjectsOfType<UdPopupCloudConflict>().Single();
                Assert.Equal(("20", "500"), (popup.localSave.coins.text, popup.cloudSave.coins.text));
                runner.Command("click " + (keepCloud ? "CloudButton" : "LocalButton"));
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
    
        // The admin portal lists the codes in title data; a row added (code typed, hashed) and one removed are uploaded,
        // and the game then redeems only the new one.
        [Fact]
        public void RedeemCodePortalEditsTheCodesTheGameRedeems()
        {
            PlayFabStandIn.SetTitleData("RedeemCodes", "[{\"hash\":" + Hash.StringToUInt("OLD") + ",\"item\":\"coins\",\"quantity\":5}]");
            var root = new GameObject("Portal");
            root.SetActive(false);
            RedeemCodePortal portal = root.AddComponent<RedeemCodePortal>();
            SceneKit.Set(portal, "PlayFabSecret", "admin-key");
            GameObject codes = SceneKit.Child(root, "Codes");
            SceneKit.Set(portal, "codeParent", codes.transform);
            GameObject row = SceneKit.Child(SceneKit.Child(root, "Templates", false), "CodeRow");
            RedeemCodeEntry template = row.AddComponent<RedeemCodeEntry>();
            template.portal = portal;
            SceneKit.Wire(template);
            SceneKit.Set(portal, "codePrefab", row);
            RedeemCodeEntry adder = SceneKit.Place(row, codes).GetComponent<RedeemCodeEntry>();
            root.SetActive(true);
            Engine.RunSeconds(0.5f);

            RedeemCodeEntry[] rows = codes.GetComponentsInChildren<RedeemCodeEntry>();
            Assert.Equal(new[] { Hash.StringToUInt("OLD").ToString(), "" }, rows.Select(r => Input(r, "hashInput").text));
            Input(adder, "codeInput").text = "brains";
            adder.OnCodeChanged();
            Input(adder, "itemInput").text = "coins";
            Input(adder, "quantityInput").text = "100";
            adder.Apply();
            adder.AddToList();
            rows[0].RemoveFromList();
            portal.UploadToPlayFab();
            Engine.RunSeconds(0.5f);

            SavingTests.Restart();
            Assert.Equal(RedeemResult.InvalidCode, UdRewardManager.Get.RedeemCode("old"));
            Assert.Equal(RedeemResult.Successful, UdRewardManager.Get.RedeemCode("Brains"));
            Assert.Equal(100, UdPlayerData.Instance.NumItem(UdPlayerData.COINS));
        }

        private static InputField Input(Component owner, string field)
        {
            return (InputField)SceneKit.Get(owner, field);
        }

        // The dashboard: accounts register and log in by email and see their role; an admin promotes another account
        // found by email; a lower role may not promote, an unknown email is reported, a wrong password shows no role.
        [Fact]
        public void DashboardRegistersLogsInAndPromotesRoles()
        {
            var root = new GameObject("Dashboard");
            root.SetActive(false);
            root.AddComponent<KoLoader>();
            DashPlayFabManager dash = root.AddComponent<DashPlayFabManager>();
            SceneKit.Wire(dash);
            var roles = (Dropdown)SceneKit.Get(dash, "actionRoleDropdown");
            roles.options.AddRange(Enum.GetNames(typeof(DashPlayFabManager.Roles)).Select(n => new Dropdown.OptionData { text = n }));
            root.SetActive(true);
            Engine.RunSeconds(0.5f);
            Text output = (Text)SceneKit.Get(dash, "outputLabel");
            string Act(Action action, string email = null, string password = null, string target = null, int role = 0)
            {
                Input(dash, "emailInput").text = email ?? Input(dash, "emailInput").text;
                Input(dash, "passwordInput").text = password ?? Input(dash, "passwordInput").text;
                Input(dash, "actionUserEmail").text = target ?? string.Empty;
                roles.value = role;
                output.text = "-";
                action();
                Engine.RunSeconds(0.5f);
                return output.text;
            }

            Assert.Equal("Info: Role: 0\n", Act(dash.Register, "mod@dash.test", "secret-1"));
            string mod = dash.playfabID;
            Assert.Equal("Info: Role: 0\n", Act(dash.Register, "boss@dash.test", "secret-2"));
            var console = new PlayFabTools { SecretKey = "admin-key", userAccountInfo = new PlayFab.AdminModels.UserAccountInfo { PlayFabId = dash.playfabID } };
            console.UpdateReadonlyUserData(new Dictionary<string, string> { { "Role", "9" } }, null);
            Assert.Equal("Info: Role: 9\n", Act(dash.Login));
            Assert.Equal("Unable to find user", Act(dash.PromoteUserToRole, target: "nobody@dash.test", role: 1));
            Assert.Equal("Info: Promoted " + mod + " to role 1\n", Act(dash.PromoteUserToRole, target: "mod@dash.test", role: 1));
            Assert.Equal("-", Act(dash.Login, "mod@dash.test", "wrong-pw"));
            Assert.Equal("Info: Role: 1\n", Act(dash.Login, password: "secret-1"));
            Assert.StartsWith("Info: Not allowed", Act(dash.PromoteUserToRole, target: "boss@dash.test", role: 2));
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
