/*
 * Shows AdMob interstitial and rewarded video ads through the IAdsService interface and reports
 * each finished ad through OnAdFinish. Setup runs lazily, from Start or from the first readiness
 * check. It creates one interstitial per unit id, takes the shared rewarded video instance, and
 * loads all three. Opening handlers set isPlaying. Close handlers queue a coroutine on the main
 * thread that clears isPlaying, reloads or replaces the closed ad and raises OnAdFinish. ShowAd
 * returns early unless the chosen ad reports loaded.
 */
using System.Collections;
using GoogleMobileAds.Api;
using H.Common.Utils;
using H.Framework;
using H.Framework.Ads;
using H.Framework.Ads.AdMob;

using UnityEngine;
using UnityEngine.Events;

using AdType = H.Common.Ads.AdType;
using AdsResult = H.Common.Ads.AdsResult;

public class AdMobAdsService : MonoBehaviour, IAdsService {
    private InterstitialAd interstitialAd;
    /// <summary>
    /// A second interstitial with its own unit id; OnNonRewardedAdClosed tells it apart from
    /// interstitialAd by reference.
    /// </summary>
    private InterstitialAd deathAd;
    private RewardBasedVideoAd rewardedAd;
    
    /// <summary>
    /// Set by the opening handlers and cleared only in the main-thread finish coroutines.
    /// </summary>
    private bool isPlaying = false;
    /// <summary>
    /// Set by the reward event, then read and reset when the rewarded video closes.
    /// </summary>
    private bool isRewarded = false;
    private bool isInitialized = false;

    /// <summary>
    /// Read from the framework config on every access, so each reload uses the unit ids current at
    /// that moment.
    /// </summary>
    private static AdMobAdsConfig AdMobConfig {
        get {
            return HFramework.Config.GetConfig<AdsConfig>().AdMobAdsConfig;
        }
    }
    
    public UnityAction<AdsResult, string> OnAdFinish { get; set; }

    public string AdsProvider {
        get {
            return "AdMob";
        }
    }

    public bool IsPlayingAd {
        get {
            return isPlaying;
        }
    }

    public bool IsAdReady(AdType type) {
        // Lets a readiness check made before Start build the ads first instead of touching null
        // fields.
        TryInitialize();
        return AdReady(type);
    }

    private void TryInitialize() {
        if (!isInitialized) {
            InitAdsService();
        }
    }

    public void ShowAd(AdType type) {
        if (!IsAdReady(type)) {
            return;
        }

        // Rewarded and Currency share the single rewarded video, so showing one uses up the loaded
        // ad for both.
        switch (type) {
            case AdType.Death:
                deathAd.Show();
                break;
            case AdType.Restart:
                interstitialAd.Show();
                break;
            case AdType.Rewarded:
                rewardedAd.Show();
                break;
            case AdType.Currency:
                rewardedAd.Show();
                break;
        }
    }
    
    private void Start() {
        TryInitialize();
    }

    private void InitAdsService() {
        var config = AdMobConfig;
        
        // The SDK is initialised before any ad object is built or loaded.
        MobileAds.Initialize(config.AppId);
        
        // The rewarded video is one shared instance, and its three handlers are attached only
        // here; isInitialized keeps this method from running a second time and doubling them.
        rewardedAd = RewardBasedVideoAd.Instance;
        rewardedAd.OnAdClosed += OnRewardedAdClosed;
        rewardedAd.OnAdOpening += OnRewardedAdOpening;
        rewardedAd.OnAdRewarded += OnRewardedAdRewarded;

        RequestInterstitialAd(out interstitialAd, config.InterstitialAdId);
        RequestDeathAd(out deathAd, config.DeathAdId);
        RequestRewardedAd(config.RewardedAdId);

        isInitialized = true;
    }

    /// <summary>
    /// Builds a new interstitial, hooks its close and opening handlers, and starts loading it; the
    /// out parameter writes straight into the chosen field.
    /// </summary>
    private void RequestInterstitialAd(out InterstitialAd ad, string unitID) {
        ad = new InterstitialAd(unitID);
        ad.OnAdClosed += OnInterstitialAdClosed;
        ad.OnAdOpening += OnInterstitalAdOpening;
        RequestInterstitial(ref ad);
    }

    private void RequestDeathAd(out InterstitialAd ad, string unitID) {
        ad = new InterstitialAd(unitID);
        ad.OnAdClosed += OnDeathAdClosed;
        ad.OnAdOpening += OnDeathAdOpening;
        RequestInterstitial(ref ad);
    }
    
    private static void RequestInterstitial(ref InterstitialAd ad) {
        AdRequest request = new AdRequest.Builder()
                                         .Build();
        ad.LoadAd(request);
    }

    private void RequestRewardedAd(string adID) {
        AdRequest request = new AdRequest.Builder()
                                         .Build();
        rewardedAd.LoadAd(request, adID);
    }
    
    private void OnRewardedAdOpening(object sender, System.EventArgs e) {
        isPlaying = true;
    }

    private void OnRewardedAdClosed(object sender, System.EventArgs e) {
        // The reward comes before the close, so only the close enqueues a finish: Finished once
        // rewarded, else Failed. The dispatcher moves the work onto the main thread.
        UnityMainThreadDispatcher.Instance().Enqueue(FinishRewardedAd(isRewarded ? AdsResult.Finished : AdsResult.Failed));
        isRewarded = false;
    }
    
    private void OnRewardedAdRewarded(object sender, Reward e) {
        isRewarded = true;
    }

    private IEnumerator FinishRewardedAd(AdsResult result) {
        isPlaying = false;
        // The next rewarded video is requested before listeners are told, so a later IsAdReady can
        // turn true again.
        RequestRewardedAd(AdMobConfig.RewardedAdId);
        OnAdFinish?.Invoke(result, AdsProvider);
        yield return null;
    }

    private void OnInterstitalAdOpening(object sender, System.EventArgs e) {
        isPlaying = true;
        // The handler removes itself, so it runs once per ad object; the replacement built on
        // close gets a fresh subscription.
        interstitialAd.OnAdOpening -= OnInterstitalAdOpening;
    }
    
    private void OnDeathAdOpening(object sender, System.EventArgs e) {
        isPlaying = true;
        deathAd.OnAdOpening -= OnDeathAdOpening;
    }

    private void OnInterstitialAdClosed(object sender, System.EventArgs e) {
        UnityMainThreadDispatcher.Instance().Enqueue(OnNonRewardedAdClosed(interstitialAd, AdMobConfig.InterstitialAdId));
    }
    
    private void OnDeathAdClosed(object sender, System.EventArgs e) {
        UnityMainThreadDispatcher.Instance().Enqueue(OnNonRewardedAdClosed(deathAd, AdMobConfig.DeathAdId));
    }
    
    /// <summary>
    /// After close the used interstitial is unhooked and destroyed, and a fresh one is created and
    /// loaded for the same unit id. A reference comparison with deathAd picks which field is replaced.
    /// </summary>
    private IEnumerator OnNonRewardedAdClosed(InterstitialAd adPlacement, string adPlacemenId) {
        isPlaying = false;
        // This comparison must come before RequestDeathAd, whose out parameter overwrites deathAd
        // with the new object.
        if (adPlacement == deathAd) {
            adPlacement.OnAdClosed -= OnDeathAdClosed;
            RequestDeathAd(out deathAd, adPlacemenId);
        } else {
            adPlacement.OnAdClosed -= OnInterstitialAdClosed;
            RequestInterstitialAd(out interstitialAd, adPlacemenId);
        }
        // The old object is destroyed only after its close handler is removed and its replacement
        // has been requested.
        adPlacement.Destroy();
        // Interstitials carry no reward, so every close is reported as Finished.
        OnAdFinish?.Invoke(AdsResult.Finished, AdsProvider);
        yield return null;
    }

    private bool AdReady(AdType type) {
        switch (type) {
            case AdType.Death:
                return deathAd.IsLoaded();
            case AdType.Restart:
                return interstitialAd.IsLoaded();
            case AdType.Rewarded:
                return rewardedAd.IsLoaded();
            case AdType.Currency:
                return rewardedAd.IsLoaded();
        }
        
        // Reached for any AdType outside the four handled cases.
        return false;
    }
}
