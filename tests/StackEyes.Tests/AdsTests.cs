/*
 * Checks AdMobAdsService against the GoogleMobileAds classes of the test host. The constructor
 * writes the AdMob ids into the framework's AdsConfig, adds the service to a new object and
 * records every OnAdFinish call. Each test shows an ad and advances a frame with Host.Frame, after
 * which the ad has finished and a fresh one of that kind is ready.
 */
using System.Collections.Generic;
using GoogleMobileAds.Api;
using H.Common.Ads;
using H.Framework;
using H.Framework.Ads;
using UnityEngine;
using Xunit;

namespace StackEyes.Tests {
    public class AdsTests : GameTest {
        private readonly List<(AdsResult, string)> results = new List<(AdsResult, string)>();
        private readonly AdMobAdsService ads;

        public AdsTests() {
            var adMob = HFramework.Config.GetConfig<AdsConfig>().AdMobAdsConfig;
            adMob.AppId = "app";
            adMob.InterstitialAdId = "restart";
            adMob.DeathAdId = "death";
            adMob.RewardedAdId = "video";
            // The ids are written before AddComponent; the first test finds the service ready and
            // MobileAds.AppId set right after construction.
            ads = new GameObject("Ads").AddComponent<AdMobAdsService>();
            ads.OnAdFinish += (result, provider) => results.Add((result, provider));
        }

        [Fact]
        public void InterstitialShowsOnceAndIsReplacedAfterClosing() {
            Assert.True(ads.IsAdReady(AdType.Restart));
            Assert.Equal("app", MobileAds.AppId);

            ads.ShowAd(AdType.Restart);
            // A second call while an ad is playing adds nothing: only one result follows the
            // frame.
            ads.ShowAd(AdType.Restart);

            Assert.True(ads.IsPlayingAd);
            Assert.False(ads.IsAdReady(AdType.Restart));
            Assert.True(ads.IsAdReady(AdType.Death));
            Assert.Empty(results);
            Host.Frame();
            Assert.Equal(new[] { (AdsResult.Finished, "AdMob") }, results);
            Assert.False(ads.IsPlayingAd);
            Assert.True(ads.IsAdReady(AdType.Restart));
        }

        [Fact]
        public void DeathAdIsItsOwnInterstitial() {
            Host.Frame();

            ads.ShowAd(AdType.Death);

            Assert.False(ads.IsAdReady(AdType.Death));
            Assert.True(ads.IsAdReady(AdType.Restart));
            Host.Frame();
            Assert.Equal(new[] { (AdsResult.Finished, "AdMob") }, results);
            Assert.True(ads.IsAdReady(AdType.Death));
        }

        [Fact]
        public void RewardedVideoFinishesOnce() {
            Host.Frame();

            // Currency is shown through the rewarded video, so Rewarded stops being ready until
            // the frame ends it.
            ads.ShowAd(AdType.Currency);

            Assert.False(ads.IsAdReady(AdType.Rewarded));
            Host.Frame();
            Assert.Equal(new[] { (AdsResult.Finished, "AdMob") }, results);
            Assert.True(ads.IsAdReady(AdType.Rewarded));
        }
    }
}
