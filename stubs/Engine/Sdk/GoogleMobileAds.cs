// Stand-in for the Google Mobile Ads plugin (pre-6.0 API with unified native ads). A load succeeds on the next
// frame (a banner or native ad load fails when the tests ask for no fill); a show reports on the next frame what
// the ad's user would cause: a rewarded video its reward, then its close; an interstitial its close. A banner
// prints its request's extras and the position it is moved to. The native ad carries a test ad's texts and blank
// images.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GoogleMobileAds.Api
{
    public static class MobileAds
    {
        /// <summary>Test switch: when true every banner and native ad load fails (no fill). Off by default; only the
        /// test assembly can set it.</summary>
        internal static bool noFill;

        public static void Initialize(string appId) { Debug.Log("AdMob: initialize " + appId); }
    }

    public class AdRequest
    {
        internal readonly Dictionary<string, string> extras;

        AdRequest(Dictionary<string, string> extras) { this.extras = extras; }

        public override string ToString() { return string.Join(", ", extras.Select(kv => kv.Key + "=" + kv.Value)); }

        public class Builder
        {
            readonly Dictionary<string, string> extras = new Dictionary<string, string>();
            public Builder AddExtra(string key, string value) { extras[key] = value; return this; }
            public AdRequest Build() { return new AdRequest(new Dictionary<string, string>(extras)); }
        }
    }

    /// <summary>
    /// Carries no message here, where the plugin's event args have a Message with the load error.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs { }

    /// <summary>
    /// Carries no reward type or amount here, where the plugin's Reward has Type and Amount.
    /// </summary>
    public class Reward : EventArgs { }

    public class AdSize
    {
        public static readonly AdSize Banner = new AdSize(320, 50);
        internal readonly int width, height;
        AdSize(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>
    /// Only Top and Bottom are declared, where the plugin also has corner, centre and custom
    /// positions.
    /// </summary>
    public enum AdPosition { Top = 0, Bottom = 1 }

    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance;
        bool loaded;

        public static RewardBasedVideoAd Instance { get { return instance ?? (instance = new RewardBasedVideoAd()); } }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;

        RewardBasedVideoAd() { }

        public void LoadAd(AdRequest request, string adUnitId)
        {
            Loop.After(0f, () => { loaded = true; OnAdLoaded?.Invoke(this, EventArgs.Empty); });
        }

        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob: rewarded video shown");
            Loop.After(0f, () =>
            {
                OnAdRewarded?.Invoke(this, new Reward());
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }

    public class InterstitialAd
    {
        readonly string adUnitId;
        bool loaded, destroyed;

        /// <summary>
        /// Only the close event exists here, where the plugin's interstitial also raises loaded,
        /// failed-to-load and opening events. LoadAd raises no event at all.
        /// </summary>
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        public void LoadAd(AdRequest request) { Loop.After(0f, () => loaded = !destroyed); }
        public bool IsLoaded() { return loaded; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            Debug.Log("AdMob: interstitial shown " + adUnitId);
            Loop.After(0f, () => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy() { destroyed = true; loaded = false; }
    }

    public class BannerView
    {
        readonly string adUnitId;
        readonly AdSize size;
        bool loaded, shown;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// The position is ignored, where the plugin places the banner there. Only SetPosition
        /// prints a place.
        /// </summary>
        public BannerView(string adUnitId, AdSize size, AdPosition position) { this.adUnitId = adUnitId; this.size = size; }

        // A loaded banner shows itself, as the plugin's banner does.
        public void LoadAd(AdRequest request)
        {
            Debug.Log("AdMob: banner request " + adUnitId + " " + request);
            Loop.After(0f, () =>
            {
                if (MobileAds.noFill) { Debug.Log("AdMob: banner failed to load " + adUnitId); OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs()); return; }
                loaded = shown = true; Debug.Log("AdMob: banner shown " + adUnitId); OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Show() { if (loaded && !shown) { shown = true; Debug.Log("AdMob: banner shown " + adUnitId); } }
        public void Hide() { if (shown) { shown = false; Debug.Log("AdMob: banner hidden " + adUnitId); } }
        public void SetPosition(int x, int y) { Debug.Log("AdMob: banner moved to " + x + ", " + y); }
        public void Destroy() { loaded = shown = false; }
        public float GetWidthInPixels() { return size.width * Screen.dpi / 160f; }
        public float GetHeightInPixels() { return size.height * Screen.dpi / 160f; }
    }

    public class UnifiedNativeAd
    {
        readonly Texture2D adChoicesLogo = new Texture2D(16, 16), icon = new Texture2D(64, 64);
        bool destroyed;

        public Texture2D GetAdChoicesLogoTexture() { return adChoicesLogo; }
        public Texture2D GetIconTexture() { return icon; }
        public string GetCallToActionText() { return "Install"; }
        public string GetHeadlineText() { return "Test Ad"; }
        public string GetBodyText() { return "A test ad."; }

        public bool RegisterAdChoicesLogoGameObject(GameObject go) { return Register(go); }
        public bool RegisterCallToActionGameObject(GameObject go) { return Register(go); }
        public bool RegisterHeadlineTextGameObject(GameObject go) { return Register(go); }
        public bool RegisterIconImageGameObject(GameObject go) { return Register(go); }
        public bool RegisterBodyTextGameObject(GameObject go) { return Register(go); }

        bool Register(GameObject go) { return !destroyed && go != null; }

        public void Destroy() { destroyed = true; }
    }

    public class UnifiedNativeAdEventArgs : EventArgs
    {
        public UnifiedNativeAd nativeAd { get; set; }
    }

    public class AdLoader
    {
        public event EventHandler<UnifiedNativeAdEventArgs> OnUnifiedNativeAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        AdLoader() { }

        public void LoadAd(AdRequest request)
        {
            Loop.After(0f, () =>
            {
                if (MobileAds.noFill) { Debug.Log("AdMob: native ad failed to load"); OnAdFailedToLoad?.Invoke(this, new AdFailedToLoadEventArgs()); return; }
                OnUnifiedNativeAdLoaded?.Invoke(this, new UnifiedNativeAdEventArgs { nativeAd = new UnifiedNativeAd() });
            });
        }

        public class Builder
        {
            public Builder(string adUnitId) { }
            public Builder ForUnifiedNativeAd() { return this; }
            public AdLoader Build() { return new AdLoader(); }
        }
    }
}
