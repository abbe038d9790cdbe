// The debug console through the booted game: its key, and its buttons and text field in the immediate-mode GUI.
using System.IO;
using System.Linq;
using EndlessEngine;
using Host;
using Quavarel;
using UndeadCityRun;
using UnityEngine.StandIn;
using Xunit;

namespace Tests
{
    public class ConsoleTests : GameTest
    {
        // The back-quote key opens the console and no run starts while it is open; its buttons put coins and tokens (the
        // typed character's, then "_token" with the field left empty) in the saved inventory, deal the next missions, equip
        // the van part the next van is built with and raise the cloud conflict popup; the key closes it again.
        [Fact]
        public void ConsoleOpensOnItsKeyAndItsButtonsChangeTheSave()
        {
            var host = new HostRunner(TextWriter.Null);
            BootToMenu(host);
            host.Command("backquote");
            try
            {
                Assert.True(EsDebugConsole.ConsoleActive);
                Assert.True(host.Click("PlayButton"));
                Engine.RunSeconds(1f);
                Assert.Equal(E_GameState.Menu, UdGameManager.Instance.currentGameState);

                host.Command("type TextField1 John");
                host.Command("click Give 10 Tokens");
                host.Command("type TextField1");
                host.Command("click Give 10 Tokens");
                host.Command("click Add 1000 Coins");
                host.Command("click armour_1");
                // A new player has no missions until the first run; each click deals a whole new set.
                host.Command("click Next Mission Set");
                UdPlayerData.UdActiveMission[] missions = UdPlayerData.Instance.ActiveMissions.ToArray();
                host.Command("click Next Mission Set");
                Assert.All(missions.Zip(UdPlayerData.Instance.ActiveMissions), pair => Assert.NotSame(pair.First, pair.Second));
                Assert.DoesNotContain(null, missions);
                host.Command("click Save");
                string save = KoTextTools.Unzip(File.ReadAllText(SavingTests.SaveFile));
                Assert.Contains(@"\""coins\"":1000,", save);
                Assert.Contains(@"\""John_token\"":10,\""_token\"":10", save);
                Assert.Equal("armour_1", UdPlayerData.Instance.EquippedVanArmor);
                Assert.Contains("(armour_1)", HostRunner.Screen());

                host.Command("click Cloud Conflict");
                Assert.Contains("LocalButton, CloudButton", HostRunner.Screen());
            }
            finally
            {
                host.Command("backquote");
            }
            Assert.False(EsDebugConsole.ConsoleActive);
            Assert.DoesNotContain("Add 1000 Coins", HostRunner.Screen());
        }
    }
}
