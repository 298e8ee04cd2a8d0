/*
 * Mediates banner, interstitial, rewarded-video and native ads across Chartboost, Unity Ads,
 * AdMob, Audience Network, AppLovin and Vungle, using the Android entries of the mediation config.
 * Init must run first: it stores the config, restores today's per-network limits from PlayerPrefs
 * and starts the SDKs. The Request methods preload ads, and the Show methods walk a configured
 * provider order, using the first network that is under its limit and ready, then fall back to one
 * failback network that ignores limits. A show from the order list decrements that network's limit
 * in the shared config, and every Show call ends with a fresh preload. Banners and native ads move
 * along their order on failures, native ones through a flag polled in Update, and the limits are
 * saved with the date whenever the app pauses.
 */
using System.Collections.Generic;

using ChartboostSDK;

using AudienceNetwork;

using GoogleMobileAds.Api;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Events;


using ThirdParty.Analytics;

namespace ThirdParty.Mediation
{
    /// <summary>
    /// Lives on the GameObject that SharedInstance creates. The rest of the game reaches it through
    /// that property and subscribes to the public UnityAction fields below to learn about rewards,
    /// closes and loaded native ads.
    /// </summary>
    public class MediationManager : MonoBehaviour
    {
        /// <summary>
        /// Raised through OnRewardedVideoFinished whenever any network reports a fully watched
        /// rewarded video. That covers an AdMob reward, an Audience Network completion, a Unity Ads
        /// Finished result, a Chartboost completion, a completed Vungle view and an AppLovin
        /// approved reward. If it is left null, nobody is told.
        /// </summary>
        public UnityAction OnRewardedVideoWatchedCompletely;
        /// <summary>
        /// Raised only from the AdMob rewarded-video close handler, right after OnAdClosed.
        /// </summary>
        public UnityAction OnRewardedVideoClosed;
        /// <summary>
        /// Raised when an AdMob interstitial, an AdMob rewarded video, an Audience Network
        /// interstitial or an Audience Network rewarded video closes. Closes from the other
        /// networks are not routed here.
        /// </summary>
        public UnityAction OnAdClosed;
        /// <summary>
        /// These receive the loaded native ad object from whichever of the two native providers
        /// succeeded, and the subscriber renders it.
        /// </summary>
        public UnityAction<UnifiedNativeAd> OnNativeAdLoadedAdmob;
        public UnityAction<AudienceNetwork.NativeAd> OnNativeAdLoadedFAN;

        /// <summary>
        /// Backing field for SharedInstance, created lazily on first access.
        /// </summary>
        private static MediationManager _instance;
        private GoogleMobileAds.Api.InterstitialAd interstitialAdmob;
        private RewardBasedVideoAd rewardBasedVideoAdmob;
        private AudienceNetwork.InterstitialAd interstitialAdFAN;
        private RewardedVideoAd rewardedVideoAdFAN;
        /// <summary>
        /// Set by the Audience Network load callbacks and cleared when the ad is shown. While one
        /// of these is true, the matching Request method does not build a new Audience Network ad.
        /// </summary>
        private bool isInterstitialLoadedFAN;
        private bool isRewardedVideoLoadedFAN;
        private AudienceNetwork.NativeAd nativeAdFAN;
        /// <summary>
        /// Set to false in Init and not assigned anywhere else in this class. As a result Unity Ads
        /// receives gdpr consent "false" and every AdMob request carries npa "1".
        /// </summary>
        private bool euConsent;
        /// <summary>
        /// Counts consecutive AdMob rewarded-video load failures. It is reset to 0 on a successful
        /// load and caps the automatic retries.
        /// </summary>
        private int failedCount;
        /// <summary>
        /// Polled by Update; setting it defers the next native-ad attempt to the following frame.
        /// </summary>
        private bool loadNative = false;
        /// <summary>
        /// Config stored by Init. Its limit fields are live counters: the show and load paths
        /// decrement them, and PersistLimitCount writes them to PlayerPrefs on pause.
        /// </summary>
        private ConfigBig.Mediation mediationData;
        private BannerView bannerView;
        private AdView bannerViewFAN;
        /// <summary>
        /// Position in the native provider order for the next attempt. RequestNativeAdLoad resets
        /// it, and Update post-increments it.
        /// </summary>
        private int nativeIndex;
        /// <summary>
        /// GameObject the Audience Network native ad registers with, kept from RequestNativeAdLoad
        /// so that later attempts in the chain reuse it.
        /// </summary>
        private GameObject fanGO;
        /// <summary>
        /// Last seen screen resolution, plus a scratch copy compared against it each frame to
        /// detect changes that require the AdMob banner to be moved.
        /// </summary>
        private Resolution res;
        private Resolution resTmp;

        /// <summary>
        /// Position in the banner provider order. It advances with ++bannerIndex on each banner
        /// failure or exhausted limit.
        /// </summary>
        private int bannerIndex;
        /// <summary>
        /// Keeps ShowBanner from starting the chain twice; HideBanner clears it.
        /// </summary>
        private bool isBannerAlreadyShown;

        public static MediationManager SharedInstance
        {
            get
            {
                // Creates a GameObject named "_MediationManager" and keeps it across scene loads.
                // Init passes the same name to AppLovin.SetUnityAdListener, so renaming one means
                // renaming the other.
                if (_instance == null)
                {
                    _instance = new GameObject("_MediationManager").AddComponent<MediationManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        /// <summary>
        /// Instances come from SharedInstance, which uses AddComponent rather than this
        /// constructor.
        /// </summary>
        private MediationManager()
        {
        }

        /// <summary>
        /// Subscribes to the static Chartboost and Vungle events that report rewarded completions.
        /// OnDisable removes the same handlers so that a disabled or destroyed instance is not
        /// called.
        /// </summary>
        private void OnEnable()
        {
            Chartboost.didCompleteRewardedVideo += HandleDidCompleteRewardedVideo;
            Vungle.onAdFinishedEvent += HandleOnVungleAdFinishedEvent;
        }

        private void OnDisable()
        {
            Chartboost.didCompleteRewardedVideo -= HandleDidCompleteRewardedVideo;
            Vungle.onAdFinishedEvent -= HandleOnVungleAdFinishedEvent;

            // Only the AdMob interstitial is destroyed here; the banner, rewarded and Audience
            // Network objects are left as they are.
            if (interstitialAdmob != null)
                interstitialAdmob.Destroy();
        }

        void Update()
        {
            // The native-ad chain advances here rather than inside SDK callbacks. A set flag is
            // consumed once, LoadNativeAd receives the current index, and nativeIndex moves on.
            // For example, after RequestNativeAdLoad the first frame tries index 0 and leaves
            // nativeIndex at 1.
            if (loadNative)
            {
                loadNative = false;
                LoadNativeAd(nativeIndex++);
            }

            // Screen.currentResolution is checked every frame. On any change, such as a rotation,
            // the AdMob banner is re-centred for the new size.
            resTmp = Screen.currentResolution;
            if (!resTmp.Equals(res))
            {
                res = resTmp;
                RecalculateBannerViewPosition();
            }
        }

        /// <summary>
        /// Must run before any Request or Show method, because all of them read mediationData. A
        /// null config is reported on the info panel and leaves the manager without data.
        /// </summary>
        public void Init(ConfigBig.Mediation data)
        {
            if (data == null)
            {
                InfoPanel.instance.ShowErrorMessage("Mediation Data in ConfigBig is NULL!!!");
                return;
            }

            mediationData = data;

            // Runs after mediationData is assigned and before any SDK starts. It overwrites the
            // configured limits with today's persisted counts, so caps survive a restart on the
            // same day.
            InitWithPersistedData();

            #region ChartBoost
            euConsent = false;
            // Chartboost starts with the Android app id and signature, and its personal-data
            // consent is left as Unknown.
            string cbAppId = mediationData.networks.chartboost.appId.android;
            string cbAppSignature = mediationData.networks.chartboost.appSignature.android;
            Chartboost.CreateWithAppId(cbAppId, cbAppSignature);
            Chartboost.setPIDataUseConsent(CBPIDataUseConsent.Unknown);
            #endregion

            #region UnityAds
            string unityAdsGameId = mediationData.networks.unityads.gameId.android;
            // Unity Ads gets its GDPR metadata before Initialize, and the dev-mode flag is passed
            // as the test-mode argument.
            MetaData gdprMetaData = new MetaData("gdpr");
            gdprMetaData.Set("consent", euConsent ? "true" : "false");
            Advertisement.SetMetaData(gdprMetaData);
            Advertisement.Initialize(unityAdsGameId, Assets.Scripts.Api.Config.IS_DEV_MODE);
            #endregion

            #region AdMob
            string admobAppId = mediationData.networks.admob.appId.android;
            GoogleMobileAds.Api.MobileAds.Initialize(admobAppId);
            // The AdMob rewarded video is a single shared instance, so its four handlers are
            // attached once here and serve every later load and show.
            rewardBasedVideoAdmob = RewardBasedVideoAd.Instance;
            rewardBasedVideoAdmob.OnAdLoaded += HandleRewardBasedVideoLoaded;
            rewardBasedVideoAdmob.OnAdFailedToLoad += HandleRewardBasedVideoFailedToLoad;
            rewardBasedVideoAdmob.OnAdRewarded += HandleRewardBasedVideoRewarded;
            rewardBasedVideoAdmob.OnAdClosed += HandleRewardBasedVideoClosed;
            #endregion

            #region AppLovin
            // The AppLovin key comes from the app config rather than mediationData. The listener
            // name matches the GameObject made by SharedInstance.
            AppLovin.SetSdkKey(Assets.Scripts.Api.Config.GetConfigString("applovinSdkKey"));
            AppLovin.InitializeSdk();
            AppLovin.SetUnityAdListener("_MediationManager");
            #endregion

            #region Vungle
            string vungleAppId = mediationData.networks.vungle.appId.android;
            // Vungle starts with the Android app id, and its finished events arrive through the
            // handler subscribed in OnEnable.
            Vungle.init(vungleAppId);
            #endregion
        }

        /// <summary>
        /// Returns false without loading when session data exists and disallows native ads; null
        /// session data counts as allowed. Otherwise it restarts the chain at index 0 with the
        /// given GameObject. The loaded ad arrives later through OnNativeAdLoadedAdmob or
        /// OnNativeAdLoadedFAN, or never if every provider fails.
        /// </summary>
        public bool RequestNativeAdLoad(GameObject fanGO)
        {
            if (GameManager.instance.GetSessionAdsData() != null && !GameManager.instance.GetSessionAdsData().native)
                return false;

            nativeIndex = 0;
            this.fanGO = fanGO;
            LoadNativeAd();
            return true;
        }

        public void RequestInterstitialLoad()
        {
            // Uses the same session gate as the other ad types: null session data allows
            // interstitials.
            if (GameManager.instance.GetSessionAdsData() != null && !GameManager.instance.GetSessionAdsData().intertistial)
                return;

            // In dev mode the configured AdMob placement is replaced by a fixed id, while the
            // Audience Network id is used as configured.
            string admobPlacementId = mediationData.networks.admob.interstitial.placementId.android;
            string fanPlacementId = mediationData.networks.facebook.interstitial.placementId.android;
            if (Assets.Scripts.Api.Config.IS_DEV_MODE)
            {
                admobPlacementId = "ca-app-pub-3940256099942544/1033173712";
            }

            #region AdMob
            // A new AdMob interstitial object is built on every call, including the call at the
            // end of ShowInterstitial. HandleOnInterstitialClosed detaches itself from each one
            // after it closes.
            interstitialAdmob = new GoogleMobileAds.Api.InterstitialAd(admobPlacementId);
            AdRequest request = new AdRequest.Builder()
                .AddExtra("npa", euConsent ? "0" : "1")
                .Build();
            interstitialAdmob.OnAdClosed += HandleOnInterstitialClosed;
            interstitialAdmob.LoadAd(request);
            #endregion

            #region FAN
            // An Audience Network interstitial is requested only when a placement id is configured
            // and none is already loaded. On close it is disposed and OnAdClosed fires. The next
            // request builds a fresh one, because the loaded flag was cleared at show time.
            if(!string.IsNullOrEmpty(fanPlacementId) && !isInterstitialLoadedFAN)
            {
                interstitialAdFAN = new AudienceNetwork.InterstitialAd(fanPlacementId);
                interstitialAdFAN.Register(gameObject);
                interstitialAdFAN.InterstitialAdDidLoad = () =>
                {
                    isInterstitialLoadedFAN = true;
                };
                interstitialAdFAN.interstitialAdDidClose = () =>
                {
                    if (interstitialAdFAN != null)
                        interstitialAdFAN.Dispose();

                    if (OnAdClosed != null) OnAdClosed.Invoke();
                };
                interstitialAdFAN.LoadAd();
            }
            #endregion

            #region ChartBoost
            // Chartboost, AppLovin and Vungle keep their own caches, so each is asked to load only
            // when it reports nothing ready.
            if (!Chartboost.hasInterstitial(CBLocation.Default))
            {
                Chartboost.cacheInterstitial(CBLocation.Default);
            }
            #endregion

            #region AppLovin
            if (!AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.PreloadInterstitial();
            }
            #endregion

            #region Vungle
            string vunglePlacementId = mediationData.networks.vungle.interstitial.placementId.android;
            if (!Vungle.isAdvertAvailable(vunglePlacementId))
            {
                Vungle.loadAd(vunglePlacementId);
            }
            #endregion
        }

        /// <summary>
        /// There is no session gate here. This runs after every rewarded show, after each reward,
        /// on each AdMob close and on AdMob load retries, so repeat calls are normal. Every network
        /// except AdMob checks readiness before loading, and Unity Ads is not loaded here at all.
        /// </summary>
        public void RequestRewardedVideoLoad()
        {
            string admobPlacementId = mediationData.networks.admob.rewardVideo.placementId.android;
            string fanPlacementId = mediationData.networks.facebook.rewardVideo.placementId.android;
            if (Assets.Scripts.Api.Config.IS_DEV_MODE)
            {
                admobPlacementId = "ca-app-pub-3940256099942544/5224354917";
            }

            #region AdMob
            AdRequest request = new AdRequest.Builder()
                .AddExtra("npa", euConsent ? "0" : "1")
                .Build();
            // The shared AdMob rewarded instance is reloaded on every call, whether or not an ad
            // is already loaded.
            rewardBasedVideoAdmob.LoadAd(request, admobPlacementId);
            #endregion

            #region FAN
            // A new Audience Network rewarded ad is built only while none is loaded. Its
            // completion routes to OnRewardedVideoFinished, and its close disposes the ad and
            // raises OnAdClosed.
            if (!isRewardedVideoLoadedFAN)
            {
                rewardedVideoAdFAN = new RewardedVideoAd(fanPlacementId);
                rewardedVideoAdFAN.Register(gameObject);
                rewardedVideoAdFAN.RewardedVideoAdDidLoad = () =>
                {
                    isRewardedVideoLoadedFAN = true;
                };
                rewardedVideoAdFAN.RewardedVideoAdDidClose = () =>
                {
                    if (rewardedVideoAdFAN != null)
                        rewardedVideoAdFAN.Dispose();

                    if (OnAdClosed != null) OnAdClosed.Invoke();
                };
                rewardedVideoAdFAN.rewardedVideoAdComplete = OnRewardedVideoFinished;
                rewardedVideoAdFAN.LoadAd();
            }
            #endregion

            #region ChartBoost
            if (!Chartboost.hasRewardedVideo(CBLocation.Default))
                Chartboost.cacheRewardedVideo(CBLocation.Default);
            #endregion

            #region AppLovin
            if (!AppLovin.IsIncentInterstitialReady())
            {
                AppLovin.LoadRewardedInterstitial();
            }
            #endregion

            #region Vungle
            string vunglePlacementId = mediationData.networks.vungle.rewardVideo.placementId.android;
            if (!Vungle.isAdvertAvailable(vunglePlacementId))
            {
                Vungle.loadAd(vunglePlacementId);
            }
            #endregion
        }

        /// <summary>
        /// Public entry point for banners. It is gated by session data and by isBannerAlreadyShown,
        /// and it restarts the provider chain at index 0. The flag is set as soon as the chain
        /// starts, before any banner has actually loaded.
        /// </summary>
        public void ShowBanner()
        {
            if (GameManager.instance.GetSessionAdsData() != null && !GameManager.instance.GetSessionAdsData().banner)
                return;

            if (isBannerAlreadyShown) return;

            bannerIndex = 0;
            ShowBanner(bannerIndex);

            isBannerAlreadyShown = true;
        }

        /// <summary>
        /// The AdMob banner is only hidden and kept, so the next ShowBanner takes its
        /// bannerView.Show() branch instead of reloading. The Audience Network banner is disposed
        /// and rebuilt next time.
        /// </summary>
        public void HideBanner()
        {
            if (bannerView != null)
                bannerView.Hide();

            if (bannerViewFAN != null)
                bannerViewFAN.Dispose();

            isBannerAlreadyShown = false;
        }

        /// <summary>
        /// Returns true only if some network was asked to show. Providers are tried in the
        /// configured order, and each needs a positive limit and a ready ad; the loop stops at the
        /// first success. Example: with order [admob, facebook], an admob limit of 0 and a loaded
        /// Audience Network ad with limit 2, admob is skipped, facebook is shown and its limit
        /// drops to 1.
        /// </summary>
        public bool ShowInterstitial(string userId, string location)
        {
            if (GameManager.instance.GetSessionAdsData() != null && !GameManager.instance.GetSessionAdsData().intertistial)
                return false;

            if (mediationData == null)
            {
                InfoPanel.instance.ShowErrorMessage("Mediation Data is null, can't show interstitial!!!");
                return false;
            }

            List<string> providerOrder = mediationData.setup.interstitial.order.android;

            bool isAdShown = false;
            // Provider names that match no case are skipped without any message.
            for (int i = 0; !isAdShown && i < providerOrder.Count; i++)
            {
                switch (providerOrder[i])
                {
                    case "facebook":
                        // Audience Network readiness is tracked by this class's own flag, which is
                        // cleared here so the same ad is not shown twice.
                        if (mediationData.networks.facebook.interstitial.limit > 0 &&
                            interstitialAdFAN != null && isInterstitialLoadedFAN)
                        {
                            interstitialAdFAN.Show();
                            isInterstitialLoadedFAN = false;
                            mediationData.networks.facebook.interstitial.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "facebook");
                        }
                        break;
                    case "unityads":
                        if (mediationData.networks.unityads.interstitial.limit > 0 &&
                            Advertisement.IsReady())
                        {
                            Advertisement.Show();
                            mediationData.networks.unityads.interstitial.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "unityads");
                        }
                        break;
                    case "admob":
                        // interstitialAdmob is created only by RequestInterstitialLoad, so an
                        // admob entry depends on that method having run earlier.
                        if (mediationData.networks.admob.interstitial.limit > 0 &&
                            interstitialAdmob.IsLoaded())
                        {
                            interstitialAdmob.Show();
                            mediationData.networks.admob.interstitial.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "admob");
                        }
                        break;
                    case "chartboost":
                        if (mediationData.networks.chartboost.interstitial.limit > 0 &&
                            Chartboost.hasInterstitial(CBLocation.Default))
                        {
                            Chartboost.showInterstitial(CBLocation.Default);
                            mediationData.networks.chartboost.interstitial.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "chartboost");
                        }
                        break;
                    case "vungle":
                        // Vungle checks the limit before the availability lookup, so an exhausted
                        // limit skips the SDK call.
                        if (mediationData.networks.vungle.interstitial.limit > 0)
                        {
                            string adPlacementId = mediationData.networks.vungle.interstitial.placementId.android;
                            if (Vungle.isAdvertAvailable(adPlacementId))
                            {
                                Vungle.playAd(adPlacementId);
                                mediationData.networks.vungle.interstitial.limit--;
                                isAdShown = true;
                                AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "vungle");
                            }
                        }
                        break;
                    case "applovin":
                        if (mediationData.networks.applovin.interstitial.limit > 0 &&
                            AppLovin.HasPreloadedInterstitial())
                        {
                            AppLovin.ShowInterstitial();
                            mediationData.networks.applovin.interstitial.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "applovin");
                        }
                        break;
                }
            }

            // The failback network is tried only when no ordered provider showed an ad. It ignores
            // limits and does not decrement them, so it can keep showing after every cap is used
            // up.
            if(!isAdShown)
            {
                switch (mediationData.setup.interstitial.failback.android)
                {
                    case "facebook":
                        if (interstitialAdFAN != null && isInterstitialLoadedFAN)
                        {
                            interstitialAdFAN.Show();
                            isInterstitialLoadedFAN = false;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "facebook");
                        }
                        break;
                    case "unityads":
                        if (Advertisement.IsReady())
                        {
                            Advertisement.Show();
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "unityads");
                        }
                        break;
                    case "admob":
                        if (interstitialAdmob.IsLoaded())
                        {
                            interstitialAdmob.Show();
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "admob");
                        }
                        break;
                    case "chartboost":
                        if (Chartboost.hasInterstitial(CBLocation.Default))
                        {
                            Chartboost.showInterstitial(CBLocation.Default);
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "chartboost");
                        }
                        break;
                    case "vungle":
                        string adPlacementId = mediationData.networks.vungle.interstitial.placementId.android;
                        if (Vungle.isAdvertAvailable(adPlacementId))
                        {
                            Vungle.playAd(adPlacementId);
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "vungle");
                        }
                        break;
                    case "applovin":
                        if (AppLovin.HasPreloadedInterstitial())
                        {
                            AppLovin.ShowInterstitial();
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "Interstitial", "applovin");
                        }
                        break;
                }
            }

            // Runs whether or not anything was shown. It replaces the AdMob interstitial object
            // and tops up the other caches for the next call.
            RequestInterstitialLoad();
            return isAdShown;
        }

        /// <summary>
        /// Uses the same order-then-failback scheme as ShowInterstitial. It reads mediationData
        /// directly with no session gate, so Init must have succeeded first. Showing does not grant
        /// the reward; the reward arrives later through the network's own callback into
        /// OnRewardedVideoFinished.
        /// </summary>
        public bool ShowRewardedVideo(string userId, string location)
        {
            List<string> providerOrder = mediationData.setup.rewardVideo.order.android;

            bool isAdShown = false;
            for (int i = 0; !isAdShown && i < providerOrder.Count; i++)
            {
                switch (providerOrder[i])
                {
                    case "unityads":
                        if (mediationData.networks.unityads.rewardVideo.limit > 0 &&
                            Advertisement.IsReady())
                        {
                            // Unity Ads reports the reward through a per-show callback, and
                            // HandleOnUnityRewardedVideoShown grants it only for a Finished
                            // result.
                            ShowOptions options = new ShowOptions();
                            options.resultCallback = HandleOnUnityRewardedVideoShown;

                            Advertisement.Show(options);
                            mediationData.networks.unityads.rewardVideo.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "unityads");
                        }
                        break;
                    case "admob":
                        if (mediationData.networks.admob.rewardVideo.limit > 0 &&
                            rewardBasedVideoAdmob.IsLoaded())
                        {
                            rewardBasedVideoAdmob.Show();
                            mediationData.networks.admob.rewardVideo.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "admob");
                        }
                        break;
                    case "facebook":
                        if (mediationData.networks.facebook.rewardVideo.limit > 0 &&
                            rewardedVideoAdFAN != null && isRewardedVideoLoadedFAN)
                        {
                            rewardedVideoAdFAN.Show();
                            isRewardedVideoLoadedFAN = false;
                            mediationData.networks.facebook.rewardVideo.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "facebook");
                        }
                        break;
                    case "chartboost":
                        if (mediationData.networks.chartboost.rewardVideo.limit > 0 &&
                            Chartboost.hasRewardedVideo(CBLocation.Default))
                        {
                            Chartboost.showRewardedVideo(CBLocation.Default);
                            mediationData.networks.chartboost.rewardVideo.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "chartboost");
                        }
                        break;
                    case "vungle":
                        if (mediationData.networks.vungle.rewardVideo.limit > 0)
                        {
                            string adPlacementId = mediationData.networks.vungle.rewardVideo.placementId.android;
                            if (Vungle.isAdvertAvailable(adPlacementId))
                            {
                                Vungle.playAd(adPlacementId);
                                mediationData.networks.vungle.rewardVideo.limit--;
                                isAdShown = true;
                                AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "vungle");
                            }
                        }
                        break;
                    case "applovin":
                        if (mediationData.networks.applovin.rewardVideo.limit > 0 &&
                            AppLovin.IsIncentInterstitialReady())
                        {
                            AppLovin.ShowRewardedInterstitial();
                            mediationData.networks.applovin.rewardVideo.limit--;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "applovin");
                        }
                        break;
                }
            }

            if (!isAdShown)
            {
                // As with interstitials, the failback here neither checks nor decrements any
                // limit.
                switch (mediationData.setup.rewardVideo.failback.android)
                {
                    case "unityads":
                        if (Advertisement.IsReady())
                        {
                            ShowOptions options = new ShowOptions();
                            options.resultCallback = HandleOnUnityRewardedVideoShown;

                            Advertisement.Show(options);
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "unityads");
                        }
                        break;
                    case "admob":
                        if (rewardBasedVideoAdmob.IsLoaded())
                        {
                            rewardBasedVideoAdmob.Show();
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "admob");
                        }
                        break;
                    case "facebook":
                        if (rewardedVideoAdFAN != null && isRewardedVideoLoadedFAN)
                        {
                            rewardedVideoAdFAN.Show();
                            isRewardedVideoLoadedFAN = false;
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "facebook");
                        }
                        break;
                    case "chartboost":
                        if (Chartboost.hasRewardedVideo(CBLocation.Default))
                        {
                            Chartboost.showRewardedVideo(CBLocation.Default);
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "chartboost");
                        }
                        break;
                    case "vungle":
                        string adPlacementId = mediationData.networks.vungle.rewardVideo.placementId.android;
                        if (Vungle.isAdvertAvailable(adPlacementId))
                        {
                            Vungle.playAd(adPlacementId);
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "vungle");
                        }
                        break;
                    case "applovin":
                        if (AppLovin.IsIncentInterstitialReady())
                        {
                            AppLovin.ShowRewardedInterstitial();
                            isAdShown = true;
                            AnalyticsManager.SharedInstance.TrackCustomServerEvent(userId, location, "RewardedVideo", "applovin");
                        }
                        break;
                }
            }

            // Every call ends with a reload of the rewarded networks, whether or not a video was
            // shown.
            RequestRewardedVideoLoad();
            return isAdShown;
        }

        /// <summary>
        /// A serialisable pair of a day and a count. ToString yields the "date$count" form that
        /// InitWithPersistedData splits on '$'; for example, limit 3 gives "&lt;date&gt;$3".
        /// </summary>
        [System.Serializable]
        private class LimitCount
        {
            public int limit = 0;
            public string date;

            public LimitCount()
            {
            }

            public override string ToString()
            {
                return date + '$' + limit;
            }
        }

        /// <summary>
        /// Only raises the flag; Update performs the attempt on the next frame using the current
        /// nativeIndex. Failure callbacks and exhausted limits call this to move along the order.
        /// </summary>
        private void LoadNativeAd()
        {
            loadNative = true;
        }

        /// <summary>
        /// Indices 0 to Count-1 pick from the order, index Count picks the failback, and anything
        /// beyond leaves the provider empty, so no case runs and the chain ends without a callback.
        /// Example with order [facebook, admob] and failback admob: index 0 is facebook, 1 is
        /// admob, 2 is admob as failback, and 3 does nothing.
        /// </summary>
        private void LoadNativeAd(int index)
        {
            List<string> providerOrder = mediationData.setup.nativeAd.order.android;

            string provider = string.Empty;
            bool isFailback = false;
            if (index >= 0 && index < providerOrder.Count)
            {
                provider = providerOrder[index];
            }
            else if (index == providerOrder.Count)
            {
                provider = mediationData.setup.nativeAd.failback.android;
                isFailback = true;
            }

            // Only facebook and admob are handled, and any other name ends the native chain.
            switch (provider)
            {
                case "facebook":
                    // The failback bypasses the limit but still decrements it, so the counter can
                    // go below zero and is persisted that way. The limit is spent when the load
                    // starts, not when it succeeds.
                    if (mediationData.networks.facebook.nativeAd.limit > 0 || isFailback)
                    {
                        mediationData.networks.facebook.nativeAd.limit--;
                        LoadNativeAdFAN(fanGO);
                    }
                    else
                    {
                        LoadNativeAd();
                    }
                    break;
                case "admob":
                    if (mediationData.networks.admob.nativeAd.limit > 0 || isFailback)
                    {
                        mediationData.networks.admob.nativeAd.limit--;
                        LoadNativeAdAdmob();
                    }
                    else
                    {
                        LoadNativeAd();
                    }
                    break;
            }
        }

        /// <summary>
        /// With an empty placement id nothing is requested and no callback fires, so the native
        /// chain stops here.
        /// </summary>
        private void LoadNativeAdFAN(GameObject fanGO)
        {
            string nativePlacementId = mediationData.networks.facebook.nativeAd.placementId.android;
            if (!string.IsNullOrEmpty(nativePlacementId))
            {
                nativeAdFAN = new AudienceNetwork.NativeAd(nativePlacementId);
                nativeAdFAN.RegisterGameObject(fanGO);
                // Whichever of the two handlers fires removes both, so each nativeAdFAN reports
                // only once.
                nativeAdFAN.NativeAdDidLoad += NativeAdLoadedFAN;
                nativeAdFAN.NativeAdDidFailWithError += NativeAdFailedFAN;
                nativeAdFAN.LoadAd();
            }
        }

        /// <summary>
        /// Each attempt builds a new loader. Its handlers pass the ad on through
        /// OnNativeAdLoadedAdmob or advance the chain on failure.
        /// </summary>
        private void LoadNativeAdAdmob()
        {
            string nativePlacementId = mediationData.networks.admob.nativeAd.placementId.android;
            if (Assets.Scripts.Api.Config.IS_DEV_MODE)
            {
                nativePlacementId = "ca-app-pub-3940256099942544/2247696110";
            }
            AdLoader adLoader = new AdLoader.Builder(nativePlacementId)
                .ForUnifiedNativeAd()
                .Build();

            adLoader.OnUnifiedNativeAdLoaded += HandleUnifiedNativeAdLoaded;
            adLoader.OnAdFailedToLoad += HandleUnifiedNativeAdFailed;

            AdRequest request = new AdRequest.Builder()
                .AddExtra("npa", euConsent ? "0" : "1")
                .Build();
            adLoader.LoadAd(request);
        }

        /// <summary>
        /// Banner counterpart of LoadNativeAd(int) with the same index rules, but it recurses
        /// immediately instead of deferring to Update, and it advances through bannerIndex. Only
        /// admob and facebook are handled.
        /// </summary>
        private void ShowBanner(int index)
        {
            List<string> providerOrder = mediationData.setup.banner.order.android;

            string provider = string.Empty;
            bool isFailback = false;
            if (index >= 0 && index < providerOrder.Count)
            {
                provider = providerOrder[index];
            }
            else if (index == providerOrder.Count)
            {
                provider = mediationData.setup.banner.failback.android;
                isFailback = true;
            }

            switch (provider)
            {
                case "admob":
                    if (mediationData.networks.admob.banner.limit > 0 || isFailback)
                    {
                        string bannerPlacementId = mediationData.networks.admob.banner.placementId.android;
                        if (Assets.Scripts.Api.Config.IS_DEV_MODE)
                        {
                            bannerPlacementId = "ca-app-pub-3940256099942544/6300978111";
                        }

                        // A banner kept by HideBanner is simply shown again. Otherwise a bottom
                        // banner is created and loaded, and it is re-centred once it loads. The
                        // limit is decremented in both branches.
                        if (bannerView != null)
                        {
                            bannerView.Show();
                        }
                        else
                        {
                            bannerView = new BannerView(bannerPlacementId, GoogleMobileAds.Api.AdSize.Banner, GoogleMobileAds.Api.AdPosition.Bottom);
                            bannerView.OnAdFailedToLoad += OnAdmobBannerFailed;
                            bannerView.OnAdLoaded += (o, e) =>
                            {
                                RecalculateBannerViewPosition();
                            };
                            AdRequest request = new AdRequest.Builder()
                                .AddExtra("npa", euConsent ? "0" : "1")
                                .Build();
                            bannerView.LoadAd(request);

                        }
                        mediationData.networks.admob.banner.limit--;
                    }
                    else
                    {
                        // The limit is exhausted, so the chain moves to the next position in the
                        // order right away.
                        ShowBanner(++bannerIndex);
                    }
                    break;
                case "facebook":
                    if (mediationData.networks.facebook.banner.limit > 0 || isFailback)
                    {
                        // Any existing Audience Network banner is disposed before a new one is
                        // made. The new one shows at the bottom when it loads; on error it
                        // disposes itself and advances the chain.
                        if (bannerViewFAN)
                            bannerViewFAN.Dispose();

                        string bannerPlacementId = mediationData.networks.facebook.banner.placementId.android;
                        bannerViewFAN = new AdView(bannerPlacementId, AudienceNetwork.AdSize.BANNER_HEIGHT_50);
                        bannerViewFAN.Register(gameObject);
                        bannerViewFAN.AdViewDidLoad = () =>
                        {
                            bannerViewFAN.Show(AudienceNetwork.AdPosition.BOTTOM);
                        };
                        bannerViewFAN.AdViewDidFailWithError = (error) =>
                        {
                            bannerViewFAN.Dispose();
                            bannerViewFAN = null;
                            ShowBanner(++bannerIndex);
                        };
                        bannerViewFAN.LoadAd();
                        mediationData.networks.facebook.banner.limit--;
                    }
                    else
                    {
                        ShowBanner(++bannerIndex);
                    }
                    break;
            }
        }

        /// <summary>
        /// The pixel offsets are divided by dpi/160 to convert them into density-independent units
        /// for SetPosition. Example: a 1080x1920 screen at 480 dpi with an 840x150 px banner gives
        /// x = (1080-840)/2/3 = 40 and y = (1920-150)/3 = 590, placing the banner bottom-centre.
        /// </summary>
        private void RecalculateBannerViewPosition()
        {
            if (bannerView != null)
                bannerView.SetPosition((int)((Screen.currentResolution.width - bannerView.GetWidthInPixels())/2/(Screen.dpi/160)),
                (int)((Screen.currentResolution.height - bannerView.GetHeightInPixels())/(Screen.dpi/160)));
        }

        #region Event Handlers
        /// <summary>
        /// Common sink for every network's reward signal: it notifies subscribers, then reloads
        /// rewarded ads. For AdMob this runs on the reward, and the close handler reloads a second
        /// time.
        /// </summary>
        private void OnRewardedVideoFinished()
        {
            if (OnRewardedVideoWatchedCompletely != null) OnRewardedVideoWatchedCompletely.Invoke();
            RequestRewardedVideoLoad();
        }

        //AdMob
        private void HandleRewardBasedVideoClosed(object sender, System.EventArgs e)
        {
            // Reloads before notifying, so a new ad is already requested when listeners react to
            // the close.
            RequestRewardedVideoLoad();

            if (OnAdClosed != null) OnAdClosed.Invoke();
            if (OnRewardedVideoClosed != null) OnRewardedVideoClosed.Invoke();
        }

        /// <summary>
        /// The AdMob reward amount is not used; any reward counts as a completed view.
        /// </summary>
        private void HandleRewardBasedVideoRewarded(object sender, Reward reward)
        {
            OnRewardedVideoFinished();
        }

        private void HandleRewardBasedVideoLoaded(object sender, System.EventArgs e)
        {
            failedCount = 0;
        }

        /// <summary>
        /// Retries through RequestRewardedVideoLoad while failures stay below 3, so the first and
        /// second failures retry and the third and later ones do not. Only a successful load resets
        /// the count, and each retry also re-requests the other networks' rewarded ads.
        /// </summary>
        private void HandleRewardBasedVideoFailedToLoad(object sender, AdFailedToLoadEventArgs e)
        {
            failedCount++;

            if(failedCount < 3)
            {
                RequestRewardedVideoLoad();
            }
        }

        /// <summary>
        /// Passes the AdMob native ad to subscribers without keeping a reference.
        /// </summary>
        private void HandleUnifiedNativeAdLoaded(object sender, UnifiedNativeAdEventArgs args)
        {
            if (OnNativeAdLoadedAdmob != null) OnNativeAdLoadedAdmob.Invoke(args.nativeAd);
        }

        /// <summary>
        /// A failure moves the native chain to the next provider on the next frame.
        /// </summary>
        void HandleUnifiedNativeAdFailed(object sender, AdFailedToLoadEventArgs args)
        {
            LoadNativeAd();
        }

        /// <summary>
        /// Detaches from the instance that raised the event, since each RequestInterstitialLoad
        /// attaches this handler to a newly built interstitial.
        /// </summary>
        private void HandleOnInterstitialClosed(object sender, System.EventArgs e)
        {
            ((GoogleMobileAds.Api.InterstitialAd)sender).OnAdClosed -= HandleOnInterstitialClosed;
            if (OnAdClosed != null) OnAdClosed.Invoke();
        }

        //FAN
        private void NativeAdLoadedFAN()
        {
            // Unhooks both handlers before passing the ad on, so this native ad reports only once.
            nativeAdFAN.NativeAdDidLoad -= NativeAdLoadedFAN;
            nativeAdFAN.NativeAdDidFailWithError -= NativeAdFailedFAN;
            if (OnNativeAdLoadedFAN != null) OnNativeAdLoadedFAN.Invoke(nativeAdFAN);
        }

        private void NativeAdFailedFAN(string error)
        {
            // Performs the same unhooking, then moves the chain to the next provider on the next
            // frame.
            nativeAdFAN.NativeAdDidLoad -= NativeAdLoadedFAN;
            nativeAdFAN.NativeAdDidFailWithError -= NativeAdFailedFAN;
            LoadNativeAd();
        }

        /// <summary>
        /// Only a Finished result grants the reward; skipped and failed shows are logged and
        /// trigger no reload.
        /// </summary>
        private void HandleOnUnityRewardedVideoShown(ShowResult result)
        {
            switch (result)
            {
                case ShowResult.Finished:
                    OnRewardedVideoFinished();
                    break;
                case ShowResult.Skipped:
                    Debug.LogWarning("Video was skipped.");
                    break;
                case ShowResult.Failed:
                    Debug.LogError("Video failed to show.");
                    break;
            }
        }

        /// <summary>
        /// The Chartboost location and reward amount are ignored, so any completion grants the
        /// reward.
        /// </summary>
        private void HandleDidCompleteRewardedVideo(CBLocation location, int reward)
        {
            OnRewardedVideoFinished();
        }

        /// <summary>
        /// Event strings containing REWARDAPPROVEDINFO grant the reward, and those containing
        /// HIDDENREWARDED request the next AppLovin rewarded ad. Any other event is ignored.
        /// </summary>
        private void onAppLovinEventReceived(string ev)
        {
            if (ev.Contains("REWARDAPPROVEDINFO"))
            {
                OnRewardedVideoFinished();
            }
            else if (ev.Contains("HIDDENREWARDED"))
            {
                AppLovin.LoadRewardedInterstitial();
            }
        }

        /// <summary>
        /// Drops the failed AdMob banner entirely so that the next admob attempt builds a new one,
        /// then advances the banner chain.
        /// </summary>
        private void OnAdmobBannerFailed(object sender, AdFailedToLoadEventArgs e)
        {
            bannerView.OnAdFailedToLoad -= OnAdmobBannerFailed;
            bannerView.Destroy();
            bannerView = null;

            ShowBanner(++bannerIndex);
        }

        /// <summary>
        /// Only the rewarded placement counts, and only for a completed view, so Vungle
        /// interstitial finishes and partial views grant nothing.
        /// </summary>
        private void HandleOnVungleAdFinishedEvent(string placement, AdFinishedEventArgs args)
        {
            string adPlacementId = mediationData.networks.vungle.rewardVideo.placementId.android;
            if (placement == adPlacementId && args.IsCompletedView)
            {
                OnRewardedVideoFinished();
            }
        }

        /// <summary>
        /// Each key holds "date$count", using the same keys PersistLimitCount writes. An entry is
        /// applied only when its date equals today's ToShortDateString text; otherwise the config's
        /// own limit stays. int.TryParse writes straight into the config field and sets it to 0
        /// when the count does not parse.
        /// </summary>
        private void InitWithPersistedData()
        {
            string currentDate = System.DateTime.Now.ToShortDateString();

            //Interstitial
            string admobInter = PlayerPrefs.GetString("admob_interstitial", string.Empty);
            if (IsCountAvailable(admobInter, currentDate))
            {
                int.TryParse(admobInter.Split('$')[1], out mediationData.networks.admob.interstitial.limit);
            }
            string fbInter = PlayerPrefs.GetString("facebook_interstitial", string.Empty);
            if (IsCountAvailable(fbInter, currentDate))
            {
                int.TryParse(fbInter.Split('$')[1], out mediationData.networks.facebook.interstitial.limit);
            }
            string unityInter = PlayerPrefs.GetString("unityads_interstitial", string.Empty);
            if (IsCountAvailable(unityInter, currentDate))
            {
                int.TryParse(unityInter.Split('$')[1], out mediationData.networks.unityads.interstitial.limit);
            }
            string chbInter = PlayerPrefs.GetString("chartboost_interstitial", string.Empty);
            if (IsCountAvailable(chbInter, currentDate))
            {
                int.TryParse(chbInter.Split('$')[1], out mediationData.networks.chartboost.interstitial.limit);
            }
            string vungleInter = PlayerPrefs.GetString("vungle_interstitial", string.Empty);
            if (IsCountAvailable(vungleInter, currentDate))
            {
                int.TryParse(vungleInter.Split('$')[1], out mediationData.networks.vungle.interstitial.limit);
            }
            string appLovinInter = PlayerPrefs.GetString("applovin_interstitial", string.Empty);
            if (IsCountAvailable(appLovinInter, currentDate))
            {
                int.TryParse(appLovinInter.Split('$')[1], out mediationData.networks.applovin.interstitial.limit);
            }

            //RewardVideo
            string admobVideo = PlayerPrefs.GetString("admob_video", string.Empty);
            if (IsCountAvailable(admobVideo, currentDate))
            {
                int.TryParse(admobVideo.Split('$')[1], out mediationData.networks.admob.rewardVideo.limit);
            }
            string fbVideo = PlayerPrefs.GetString("facebook_video", string.Empty);
            if (IsCountAvailable(fbVideo, currentDate))
            {
                int.TryParse(fbVideo.Split('$')[1], out mediationData.networks.facebook.rewardVideo.limit);
            }
            string unityVideo = PlayerPrefs.GetString("unityads_video", string.Empty);
            if (IsCountAvailable(unityVideo, currentDate))
            {
                int.TryParse(unityVideo.Split('$')[1], out mediationData.networks.unityads.rewardVideo.limit);
            }
            string chbVideo = PlayerPrefs.GetString("chartboost_video", string.Empty);
            if (IsCountAvailable(chbVideo, currentDate))
            {
                int.TryParse(chbVideo.Split('$')[1], out mediationData.networks.chartboost.rewardVideo.limit);
            }
            string vungleVideo = PlayerPrefs.GetString("vungle_video", string.Empty);
            if (IsCountAvailable(vungleVideo, currentDate))
            {
                int.TryParse(vungleVideo.Split('$')[1], out mediationData.networks.vungle.rewardVideo.limit);
            }
            string appLovinVideo = PlayerPrefs.GetString("applovin_video", string.Empty);
            if (IsCountAvailable(appLovinVideo, currentDate))
            {
                int.TryParse(appLovinVideo.Split('$')[1], out mediationData.networks.applovin.rewardVideo.limit);
            }

            //Banner
            string admobBanner = PlayerPrefs.GetString("admob_banner", string.Empty);
            if (IsCountAvailable(admobBanner, currentDate))
            {
                int.TryParse(admobBanner.Split('$')[1], out mediationData.networks.admob.banner.limit);
            }
            string fbBanner = PlayerPrefs.GetString("facebook_banner", string.Empty);
            if (IsCountAvailable(fbBanner, currentDate))
            {
                int.TryParse(fbBanner.Split('$')[1], out mediationData.networks.facebook.banner.limit);
            }

            //Native
            string admobNative = PlayerPrefs.GetString("admob_native", string.Empty);
            if (IsCountAvailable(admobNative, currentDate))
            {
                int.TryParse(admobNative.Split('$')[1], out mediationData.networks.admob.nativeAd.limit);
            }
            string fbNative = PlayerPrefs.GetString("facebook_native", string.Empty);
            if (IsCountAvailable(fbNative, currentDate))
            {
                int.TryParse(fbNative.Split('$')[1], out mediationData.networks.facebook.nativeAd.limit);
            }
        }

        /// <summary>
        /// Compares the stored date part with today's as plain strings, so a match depends on the
        /// short-date format being the same when the entry was saved and read. An empty or missing
        /// entry is never available.
        /// </summary>
        private bool IsCountAvailable(string data, string date)
        {
            return !string.IsNullOrEmpty(data) && data.Split('$')[0] == date;
        }

        /// <summary>
        /// Writes all sixteen counters with today's date through one reused LimitCount, whose date
        /// is fixed once per call. If Init has not stored a config, nothing is written.
        /// </summary>
        private void PersistLimitCount()
        {
            if (mediationData == null) return;

            LimitCount data = new LimitCount() { limit = 0, date = System.DateTime.Now.ToShortDateString() };

            data.limit = mediationData.networks.admob.interstitial.limit;
            PlayerPrefs.SetString("admob_interstitial", data.ToString());
            data.limit = mediationData.networks.facebook.interstitial.limit;
            PlayerPrefs.SetString("facebook_interstitial", data.ToString());
            data.limit = mediationData.networks.unityads.interstitial.limit;
            PlayerPrefs.SetString("unityads_interstitial", data.ToString());
            data.limit = mediationData.networks.chartboost.interstitial.limit;
            PlayerPrefs.SetString("chartboost_interstitial", data.ToString());
            data.limit = mediationData.networks.vungle.interstitial.limit;
            PlayerPrefs.SetString("vungle_interstitial", data.ToString());
            data.limit = mediationData.networks.applovin.interstitial.limit;
            PlayerPrefs.SetString("applovin_interstitial", data.ToString());

            data.limit = mediationData.networks.admob.rewardVideo.limit;
            PlayerPrefs.SetString("admob_video", data.ToString());
            data.limit = mediationData.networks.facebook.rewardVideo.limit;
            PlayerPrefs.SetString("facebook_video", data.ToString());
            data.limit = mediationData.networks.unityads.rewardVideo.limit;
            PlayerPrefs.SetString("unityads_video", data.ToString());
            data.limit = mediationData.networks.chartboost.rewardVideo.limit;
            PlayerPrefs.SetString("chartboost_video", data.ToString());
            data.limit = mediationData.networks.vungle.rewardVideo.limit;
            PlayerPrefs.SetString("vungle_video", data.ToString());
            data.limit = mediationData.networks.applovin.rewardVideo.limit;
            PlayerPrefs.SetString("applovin_video", data.ToString());

            data.limit = mediationData.networks.admob.banner.limit;
            PlayerPrefs.SetString("admob_banner", data.ToString());
            data.limit = mediationData.networks.facebook.banner.limit;
            PlayerPrefs.SetString("facebook_banner", data.ToString());

            data.limit = mediationData.networks.admob.nativeAd.limit;
            PlayerPrefs.SetString("admob_native", data.ToString());
            data.limit = mediationData.networks.facebook.nativeAd.limit;
            PlayerPrefs.SetString("facebook_native", data.ToString());
        }

        /// <summary>
        /// Counters are saved when the app goes to the background. Resuming does nothing here, and
        /// the saved values are read back only by Init.
        /// </summary>
        void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                PersistLimitCount();
            }
        }
        #endregion
    }
}
