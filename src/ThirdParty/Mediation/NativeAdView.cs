/*
 * Shows whichever native ad arrives first from MediationManager, using either the Audience Network
 * layout or the AdMob layout. Start subscribes to both load events and asks the manager for an ad,
 * passing the Audience Network layout's object. Each load handler resizes the container, hides the
 * loading indicator, shows its own layout and hides the other, then fills it and reapplies colors.
 * OnDisable unsubscribes, and DisposeAd frees the Audience Network ad before destroying the whole
 * view.
 */
using AudienceNetwork;
using GoogleMobileAds.Api;
using UnityEngine;

namespace ThirdParty.Mediation
{
    public class NativeAdView : MonoBehaviour
    {
        [SerializeField] private NativeAdViewFAN fan;
        [SerializeField] private NativeAdViewAdmob admob;
        [SerializeField] private GameObject loading;

        private void Start()
        {
            MediationManager.SharedInstance.OnNativeAdLoadedFAN += SharedInstance_OnNativeAdLoadedFAN;
            MediationManager.SharedInstance.OnNativeAdLoadedAdmob += SharedInstance_OnNativeAdLoadedAdmob;

            // A false result means no ad will be delivered, so the whole view hides itself.
            var isAdRequested = MediationManager.SharedInstance.RequestNativeAdLoad(fan.gameObject);
            if (!isAdRequested)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Removing the handlers stops the shared manager from calling into a disabled or destroyed
        /// view.
        /// </summary>
        private void OnDisable()
        {
            MediationManager.SharedInstance.OnNativeAdLoadedFAN -= SharedInstance_OnNativeAdLoadedFAN;
            MediationManager.SharedInstance.OnNativeAdLoadedAdmob -= SharedInstance_OnNativeAdLoadedAdmob;
        }

        public void DisposeAd()
        {
            // The Audience Network layout is active only when its ad was the last one loaded, so
            // only then is there an ad to dispose.
            if (fan != null && fan.gameObject.activeSelf)
            {
                fan.Dispose();
            }

            Destroy(gameObject);
        }

        public void EnableDisableAdClicks(bool value)
        {
            admob.EnableDisableAdClicks(value);
        }

        private void SharedInstance_OnNativeAdLoadedAdmob(UnifiedNativeAd nativeAd)
        {
            // Each network gets its own container size: 910x360 for AdMob here, against 910x610
            // for Audience Network.
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(x: 910f, y: 360f);
            loading.SetActive(value: false);

            fan.gameObject.SetActive(value: false);
            admob.gameObject.SetActive(value: true);
            admob.Init(nativeAd);

            UpdateNativeAdColors();
        }

        private void SharedInstance_OnNativeAdLoadedFAN(NativeAd nativeAd)
        {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(x: 910f, y: 610f);
            loading.SetActive(value: false);

            admob.gameObject.SetActive(value: false);
            fan.gameObject.SetActive(value: true);
            fan.Init(nativeAd);

            UpdateNativeAdColors();
        }

        /// <summary>
        /// GetComponentsInChildren without includeInactive skips inactive objects, so this recolors
        /// only the layout just shown.
        /// </summary>
        private void UpdateNativeAdColors()
        {
            foreach (var customizeUI in base.GetComponentsInChildren<CustomizeUI>())
            {
                customizeUI.UpdateColors();
            }
        }
    }
}
