// Ads through the ad stand-in, social sign-in and the rate prompt.
using System.Collections.Generic;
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
        private sealed class Ear : KoEventListener
        {
        }

        private readonly List<string> calls = new List<string>();

        private UdUnityAdsManager Ads(bool available)
        {
            Supersonic.StandInSetAvailable(available);
            var go = new GameObject("Managers");
            go.AddComponent<KoAudioManager>();
            UdUnityAdsManager ads = go.AddComponent<UdUnityAdsManager>();
            ads.adStartedCallback = () => calls.Add("started music " + KoAudioManager.Instance.isMusicOn);
            ads.adSucceededCallback = () => calls.Add("succeeded");
            ads.adFailedCallback = () => calls.Add("failed");
            Engine.Step();
            return ads;
        }

        [Fact]
        public void RewardedAdMutesAudioAndReportsSuccess()
        {
            UdUnityAdsManager ads = Ads(true);
            Assert.True(ads.IsAdReady());
            ads.ShowAd("revive");
            Engine.RunSeconds(0.5f);
            Assert.Equal(new[] { "started music False", "succeeded" }, calls);
            Assert.True(KoAudioManager.Instance.isMusicOn && KoAudioManager.Instance.isSFXOn);
        }

        [Fact]
        public void AdNotAvailableShowsNothing()
        {
            UdUnityAdsManager ads = Ads(false);
            Assert.False(ads.IsAdReady());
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

        [Theory]
        [InlineData("g-1", "Ann", true)]
        [InlineData(null, null, false)]
        public void SocialSignInRunsThroughTheLoader(string id, string name, bool signedIn)
        {
            PlayGamesPlatform.StandInSignIn(id, name);
            new GameObject("GooglePlay").AddComponent<GooglePlayManager>();
            KoSocialManager social = new GameObject("Social").AddComponent<KoSocialManager>();
            Engine.RunSeconds(1f);
            Assert.False(Quavarel.Managers.KoLoader.Get.IsLoading);
            Assert.Equal(signedIn, social.Authenticated);
            Assert.Equal(signedIn, Social.localUser.authenticated);
            Assert.Equal(name ?? string.Empty, social.UserName);
            Assert.Equal(signedIn, social.Friends != null);
        }

        [Fact]
        public void RatePromptTurnsToContactViewBelowFourStars()
        {
            var go = new GameObject("Rate");
            go.SetActive(false);
            UdRateScreen rate = go.AddComponent<UdRateScreen>();
            Host.Scenes.SceneKit.Wire(rate);
            var stars = new List<Image> { new GameObject("s1").AddComponent<Image>(), new GameObject("s2").AddComponent<Image>() };
            Host.Scenes.SceneKit.Set(rate, "starIcons", stars);
            Sprite on = Sprite.Create(null, default(Rect), Vector2.zero);
            Host.Scenes.SceneKit.Set(rate, "onStarSprite", on);
            Button offUntilRated = new GameObject("Submit").AddComponent<Button>();
            Host.Scenes.SceneKit.Set(rate, "offUntilRated", offUntilRated);
            go.SetActive(true);
            Assert.False(offUntilRated.interactable);
            int rated = -1;
            KoEvents.RegisterEventListener(UdRateScreen.USER_RATED_GAME_INTERNALLY, new Ear(), e => rated = e.GetObjectAtIndex<int>(0));
            rate.SetStarCount(1);
            rate.Yes();
            Assert.Equal(1, rated);
            Assert.True(offUntilRated.interactable);
            Assert.Same(on, stars[0].sprite);
            Assert.Null(stars[1].sprite);
            Assert.False(((GameObject)Host.Scenes.SceneKit.Get(rate, "rateUsRoot")).activeSelf);
            Assert.True(((GameObject)Host.Scenes.SceneKit.Get(rate, "emailUsRoot")).activeSelf);
        }
    }
}
