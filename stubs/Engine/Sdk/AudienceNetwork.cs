// Stand-in for the Facebook Audience Network plugin (AudienceNetwork namespace). A load succeeds on the next
// frame; a show reports on the next frame what the ad's user would cause: a rewarded video its completion,
// then its close; an interstitial its close. A disposed ad reports nothing more. The native ad carries a test
// ad's texts.
using UnityEngine;

namespace AudienceNetwork
{
    public delegate void FBInterstitialAdBridgeCallback();
    public delegate void FBRewardedVideoAdBridgeCallback();
    public delegate void FBAdViewBridgeCallback();
    public delegate void FBAdViewBridgeErrorCallback(string error);
    public delegate void FBNativeAdBridgeCallback();
    public delegate void FBNativeAdBridgeErrorCallback(string error);

    public enum AdSize { BANNER_HEIGHT_50 = 0 }
    public enum AdPosition { CUSTOM = 0, TOP = 1, BOTTOM = 2 }

    // What every ad shares: its placement, the object it reports through, and the loaded/disposed state.
    public abstract class AdBase
    {
        protected readonly string placementId;
        protected bool loaded, disposed;

        protected AdBase(string placementId) { this.placementId = placementId; }

        public void Dispose() { disposed = true; loaded = false; }

        // Runs the action on the next frame unless the ad is disposed by then.
        protected void Later(System.Action action) { Loop.After(0f, () => { if (!disposed) action(); }); }
    }

    public class InterstitialAd : AdBase
    {
        FBInterstitialAdBridgeCallback interstitialAdDidLoad;
        public FBInterstitialAdBridgeCallback interstitialAdDidClose;

        public InterstitialAd(string placementId) : base(placementId) { }

        public FBInterstitialAdBridgeCallback InterstitialAdDidLoad { set { interstitialAdDidLoad = value; } }

        public void Register(GameObject gameObject) { }
        public void LoadAd() { Later(() => { loaded = true; interstitialAdDidLoad?.Invoke(); }); }

        public bool Show()
        {
            if (!loaded || disposed) return false;
            loaded = false;
            Debug.Log("Audience Network: interstitial shown " + placementId);
            Later(() => interstitialAdDidClose?.Invoke());
            return true;
        }
    }

    public class RewardedVideoAd : AdBase
    {
        FBRewardedVideoAdBridgeCallback rewardedVideoAdDidLoad, rewardedVideoAdDidClose;
        public FBRewardedVideoAdBridgeCallback rewardedVideoAdComplete;

        public RewardedVideoAd(string placementId) : base(placementId) { }

        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidLoad { set { rewardedVideoAdDidLoad = value; } }
        public FBRewardedVideoAdBridgeCallback RewardedVideoAdDidClose { set { rewardedVideoAdDidClose = value; } }

        public void Register(GameObject gameObject) { }
        public void LoadAd() { Later(() => { loaded = true; rewardedVideoAdDidLoad?.Invoke(); }); }

        public bool Show()
        {
            if (!loaded || disposed) return false;
            loaded = false;
            Debug.Log("Audience Network: rewarded video shown " + placementId);
            Later(() => { rewardedVideoAdComplete?.Invoke(); rewardedVideoAdDidClose?.Invoke(); });
            return true;
        }
    }

    public class AdView : AdBase
    {
        FBAdViewBridgeCallback adViewDidLoad;

        public AdView(string placementId, AdSize size) : base(placementId) { }

        public FBAdViewBridgeCallback AdViewDidLoad { set { adViewDidLoad = value; } }
        /// <summary>
        /// The handler is dropped because a load never fails in this stub. In the real plugin, a
        /// failed banner load calls it with the error text.
        /// </summary>
        public FBAdViewBridgeErrorCallback AdViewDidFailWithError { set { } }

        public static implicit operator bool(AdView obj) { return !(obj is null); }

        public void Register(GameObject gameObject) { }
        public void LoadAd() { Later(() => { loaded = true; adViewDidLoad?.Invoke(); }); }

        public bool Show(AdPosition position)
        {
            if (!loaded || disposed) return false;
            Debug.Log("Audience Network: banner shown " + placementId + " at " + position);
            return true;
        }
    }

    public class NativeAd : AdBase
    {
        public event FBNativeAdBridgeCallback NativeAdDidLoad;
        public event FBNativeAdBridgeErrorCallback NativeAdDidFailWithError;

        public string AdvertiserName { get; private set; }
        public string Body { get; private set; }
        public string SponsoredTranslation { get; private set; }
        public string CallToAction { get; private set; }

        public NativeAd(string placementId) : base(placementId) { }

        public void RegisterGameObject(GameObject gameObject) { }

        public void LoadAd()
        {
            Later(() =>
            {
                loaded = true;
                AdvertiserName = "Test Ad";
                Body = "A test ad.";
                SponsoredTranslation = "Sponsored";
                CallToAction = "Install";
                NativeAdDidLoad?.Invoke();
            });
        }

        /// <summary>
        /// No views are registered here, so tapping them does nothing. In the real plugin, this
        /// makes the given views respond to clicks on the native ad.
        /// </summary>
        public void RegisterGameObjectsForInteraction(RectTransform mediaView, RectTransform callToAction, RectTransform iconView) { }
    }

    public class AdChoices : MonoBehaviour
    {
        NativeAd nativeAd;

        public void SetAd(NativeAd nativeAd) { this.nativeAd = nativeAd; }
    }
}
