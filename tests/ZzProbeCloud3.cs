using System;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;
namespace Tests
{
    public class ZzProbeCloud3 : GameTest
    {
        [Fact]
        public void Probe()
        {
            Boot.Start().Command("wait 3");
            string errors = "";
            Engine.Log = (t, m) => { if (t != LogType.Log) errors += t + " " + m + "\n"; };
            GameObject wait = UdPopupManager.Get.ShowPopup("simpleWait");
            Engine.Step();
            Assert.Equal("", errors);
            Assert.Equal("Loading...", wait.GetComponentInChildren<UnityEngine.UI.Text>().text);
        }
    }
}
