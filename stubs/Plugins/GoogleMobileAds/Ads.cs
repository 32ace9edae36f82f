/*
 * Stand-in for the mobile ads SDK (an ad service, not rebuilt): no network and nothing is drawn.
 * Ads load at once; a shown rewarded video rewards at once; showing an ad closes it at once.
 */
using System;
using System.Collections.Generic;

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public class Builder
        {
            private readonly AdRequest request = new AdRequest();
            public Builder AddExtra(string key, string value) { request.extras[key] = value; return this; }
            public AdRequest Build() { return request; }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs { }

    public class CustomNativeEventArgs : EventArgs { }

    public class Reward : EventArgs { }

    public static class MobileAds
    {
        public static void Initialize(string appId) { }
    }

    public class InterstitialAd
    {
        public event EventHandler<EventArgs> OnAdLoaded, OnAdClosed;
        public AdRequest request;
        bool loaded;

        public InterstitialAd(string adUnitId) { }
        public void LoadAd(AdRequest request) { this.request = request; loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); }
        public bool IsLoaded() { return loaded; }
        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Shown();
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
        protected virtual void Shown() { }
    }

    // a rewarded video: the same ad, which rewards the viewer once shown
    public class RewardedAd : InterstitialAd
    {
        public event EventHandler<Reward> OnUserEarnedReward;

        public RewardedAd(string adUnitId) : base(adUnitId) { }
        protected override void Shown() { OnUserEarnedReward?.Invoke(this, new Reward()); }
    }
}
