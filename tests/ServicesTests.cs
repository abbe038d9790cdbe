// Ads through the ad stand-in, social sign-in (Google Play, Facebook, Kongregate) and the rate prompt.
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using GooglePlayGames;
using PrideLin;
using PrideLin.Social;
using UndeadCityRun;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ServicesTests : GameTest
    {
        private readonly List<string> calls = new List<string>();

        // The booted game's ad manager, with callbacks that note what it reports.
        private UdUnityAdsManager Ads(bool available)
        {
            Supersonic.StandInSetAvailable(available);
            Economy.Boot();
            UdUnityAdsManager ads = UdUnityAdsManager.Instance;
            ads.adStartedCallback = () => calls.Add("started music " + KoAudioManager.Instance.isMusicOn);
            ads.adSucceededCallback = () => calls.Add("succeeded");
            ads.adFailedCallback = () => calls.Add("failed");
            return ads;
        }

        [Fact]
        public void RewardedAdMutesAudioAndReportsSuccess()
        {
            UdUnityAdsManager ads = Ads(true);
            ads.ShowAd("revive");
            Engine.RunSeconds(0.5f);
            Assert.Equal(new[] { "started music False", "succeeded" }, calls);
            Assert.True(KoAudioManager.Instance.isMusicOn && KoAudioManager.Instance.isSFXOn);
        }

        [Fact]
        public void AdNotAvailableShowsNothing()
        {
            UdUnityAdsManager ads = Ads(false);
            ads.ShowAd();
            ads.ShowInterstitialAd();
            Engine.RunSeconds(2f);
            Assert.Empty(calls);
        }

        [Fact]
        public void InterstitialClosedWithoutRewardFailsAfterASecond()
        {
            UdUnityAdsManager ads = Ads(true);
            ads.ShowInterstitialAd();
            Engine.RunSeconds(0.5f);
            Assert.Equal(new[] { "started music False" }, calls);
            Engine.RunSeconds(1f);
            Assert.Equal(new[] { "started music False", "failed" }, calls);
            Assert.True(KoAudioManager.Instance.isMusicOn);
        }

        // The boot's loader signs in the Google player (and loads the friends) or nobody; the default PlayFab display
        // name is the Kongregate user's, else the Google player's.
        [Theory]
        [InlineData("g-1", "Ann", null, "Ann")]
        [InlineData(null, null, "Kong", "Kong")]
        public void SocialSignInRunsThroughTheLoader(string id, string name, string kongregate, string displayName)
        {
            PlayGamesPlatform.StandInSignIn(id, name);
            KongregateAPI.StandInSignIn(kongregate == null ? 0 : 42, kongregate);
            Economy.Boot();
            KoSocialManager social = KoSocialManager.Get;
            Assert.False(Quavarel.Managers.KoLoader.Get.IsLoading);
            Assert.Equal(id != null, social.Authenticated);
            Assert.Equal(name ?? string.Empty, social.UserName);
            Assert.Equal(id != null, social.Friends != null);
            Assert.Equal(displayName, UdPlayFabManager.Get.GetDefaultShortDisplayName());
        }

        // Back on the menu after a new best score, a player who installed days ago is asked to rate: the stars chosen
        // enable the rate button; below four stars the prompt turns to the contact view, from four it goes to the store
        // and asks no more.
        [Theory]
        [InlineData(2, true, 1)]
        [InlineData(5, false, 3)]
        public void RatePromptTurnsToContactViewBelowFourStars(int stars, bool contact, int reminders)
        {
            var host = new Host.HostRunner(System.IO.TextWriter.Null);
            GameTest.BootReturning(host, p => p.lastReminderTime = System.DateTime.MinValue);
            UdGameManager.Instance.highscore = true;
            UdHudManager.Instance.ReturnToMainMenu(false);
            host.Command("wait 3");
            UdRateScreen rate = Object.FindObjectsOfType<UdRateScreen>().Single();
            Assert.Contains("(RateButton)", Host.HostRunner.Screen());
            int rated = -1;
            KoEvents.RegisterEventListener(UdRateScreen.USER_RATED_GAME_INTERNALLY, new Ear(), e => rated = e.GetObjectAtIndex<int>(0));

            Assert.True(host.Click("Star" + stars));
            Assert.True(host.Click("RateButton"));
            host.Frames(1);
            Assert.Equal(stars, rated);
            Assert.Equal(contact, rate != null && rate.transform.Find("EmailUs").gameObject.activeSelf);
            Assert.Equal(reminders, UdPlayerData.Instance.remindersShown);
            // The back key then asks to quit once the prompt has gone to the store; the contact view closes first.
            host.Command("escape");
            Assert.Equal(!contact, KoSingletonComponent<UdMainMenu>.Instance.closeGame.activeSelf);
        }

        // A Facebook sign-in loads the user; the score manager then posts the higher local best, which the graph keeps.
        [Fact]
        public void FacebookLoginPostsTheHigherLocalBestScore()
        {
            Economy world = Economy.Boot();
            string id = System.Guid.NewGuid().ToString("N");
            FB.StandInSignIn(id, "Ann Lee");
            world.Player.setStatVal("HighScore", 500);
            world.Listen(KoFacebookManager.CONNECTED_TO_FB_EVENT, KoFacebookManager.LOGIN_COMPLETE, KoFacebookManager.USER_LOADED);

            KoFacebookManager.Get.Login();
            world.Run(2f);

            Assert.Equal(new[] { KoFacebookManager.CONNECTED_TO_FB_EVENT, KoFacebookManager.LOGIN_COMPLETE, KoFacebookManager.USER_LOADED }, world.Events);
            FBFriend user = KoFacebookManager.Get.GetUser();
            Assert.Equal(id, user.id);
            Assert.Equal("Ann Lee", user.name);
            user.LoadScore();
            world.Run(1f);
            Assert.Equal(500, KoFacebookManager.Get.GetUser().score);
        }

        // Signed out, a Facebook call turns into a login that fails; nobody is loaded.
        [Fact]
        public void FacebookCallSignedOutEndsInAFailedLogin()
        {
            Engine.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            var heard = new List<string>();
            foreach (string name in new[] { KoFacebookManager.FAILED_TO_CONNECT_TO_FB, KoFacebookManager.LOGIN_COMPLETE, KoFacebookManager.USER_LOADED })
            {
                KoEvents.RegisterEventListener(name, new Ear(), e => heard.Add(name));
            }
            KoFacebookManager.Get.GetFriends();
            Engine.RunSeconds(1f);
            Assert.Equal(new[] { KoFacebookManager.FAILED_TO_CONNECT_TO_FB, KoFacebookManager.LOGIN_COMPLETE }, heard);
            Assert.False(KoFacebookManager.Get.IsLoggedIn());
            Assert.Null(KoFacebookManager.Get.GetUser());
            Assert.Empty(KoFacebookManager.Get.Friends);
        }
    }
}
