// Stand-in for the Google Mobile Ads SDK (an ad service, so no network): a loaded ad shows at once,
// raising opening (and the reward for the video), then closed; a shown ad must be loaded again.
using System;

namespace GoogleMobileAds.Api {
    public static class MobileAds {
        public static string AppId { get; private set; }

        public static void Initialize(string appId) {
            AppId = appId;
        }
    }

    public class AdRequest {
        public class Builder {
            public AdRequest Build() {
                return new AdRequest();
            }
        }
    }

    public class Reward : EventArgs {
    }

    /// <summary>What both ad kinds share: a loaded ad shows once, then must be loaded again.</summary>
    public abstract class LoadableAd {
        private bool loaded;

        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        protected void Load() {
            loaded = true;
        }

        public bool IsLoaded() {
            return loaded;
        }

        /// <summary>Releases the ad: it no longer shows.</summary>
        public void Destroy() {
            loaded = false;
        }

        public void Show() {
            if (!loaded)
                return;
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnShown();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnShown() {
        }
    }

    public class InterstitialAd : LoadableAd {
        public InterstitialAd(string adUnitId) {
            AdUnitId = adUnitId;
        }

        public string AdUnitId { get; }

        public void LoadAd(AdRequest request) {
            Load();
        }
    }

    public class RewardBasedVideoAd : LoadableAd {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();
        public event EventHandler<Reward> OnAdRewarded;

        public void LoadAd(AdRequest request, string adUnitId) {
            Load();
        }

        protected override void OnShown() {
            OnAdRewarded?.Invoke(this, new Reward());
        }
    }
}
