// Plain stand-in for the Google Mobile Ads rewarded video: loading succeeds; Show opens the ad and pauses the app;
// the viewer watches it to the end (reward, then close) or skips it (close); closing resumes the app.
using System;
using UnityEngine;

namespace GoogleMobileAds
{
    // the viewer's side of the ad that is showing
    public static class AdScreen
    {
        // the ad unit's reward
        public const double RewardAmount = 10;

        public static bool Showing => Api.RewardBasedVideoAd.Instance.showing;

        public static void Watch() => Api.RewardBasedVideoAd.Instance.Close(true);

        public static void Skip() => Api.RewardBasedVideoAd.Instance.Close(false);
    }
}

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        public static void Initialize(string appId)
        {
        }
    }

    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build() => new AdRequest();
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message;
    }

    public class Reward : EventArgs
    {
        public double Amount;
    }

    public class RewardBasedVideoAd
    {
        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded, OnAdOpening, OnAdStarted, OnAdClosed, OnAdLeavingApplication;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;

        bool loaded;
        internal bool showing;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            loaded = true;
            OnAdLoaded?.Invoke(this, EventArgs.Empty);
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            loaded = false;
            showing = true;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            OnAdStarted?.Invoke(this, EventArgs.Empty);
            Runtime.Broadcast("OnApplicationPause", true);
        }

        internal void Close(bool watched)
        {
            if (!showing)
            {
                return;
            }
            showing = false;
            if (watched)
            {
                OnAdRewarded?.Invoke(this, new Reward { Amount = AdScreen.RewardAmount });
            }
            Runtime.Broadcast("OnApplicationPause", false);
            OnAdClosed?.Invoke(this, EventArgs.Empty);
        }
    }
}
