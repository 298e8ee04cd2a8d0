// Stand-in for the Chartboost plugin (ChartboostSDK namespace). After CreateWithAppId, a cached ad is ready on
// the next frame; a shown rewarded video reports its completion on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBPIDataUseConsent { Unknown = -1, NoBehavioral = 0, YesBehavioral = 1 }

    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        readonly string name;
        CBLocation(string name) { this.name = name; }
        public override string ToString() { return name; }
    }

    public static class Chartboost
    {
        static bool created;
        static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>(), rewardedVideos = new HashSet<CBLocation>();

        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        public static void CreateWithAppId(string appId, string appSignature)
        {
            created = true;
            Debug.Log("Chartboost: start " + appId);
        }

        public static void setPIDataUseConsent(CBPIDataUseConsent consent) { Debug.Log("Chartboost: data use consent " + consent); }

        public static bool hasInterstitial(CBLocation location) { return interstitials.Contains(location); }
        public static void cacheInterstitial(CBLocation location) { Cache(interstitials, location); }

        public static void showInterstitial(CBLocation location)
        {
            if (!interstitials.Remove(location)) return;
            Debug.Log("Chartboost: interstitial shown at " + location);
        }

        public static bool hasRewardedVideo(CBLocation location) { return rewardedVideos.Contains(location); }
        public static void cacheRewardedVideo(CBLocation location) { Cache(rewardedVideos, location); }

        public static void showRewardedVideo(CBLocation location)
        {
            if (!rewardedVideos.Remove(location)) return;
            Debug.Log("Chartboost: rewarded video shown at " + location);
            // The reward passed here is always 1. The real SDK passes the reward amount configured
            // for the location.
            Loop.After(0f, () => didCompleteRewardedVideo?.Invoke(location, 1));
        }

        static void Cache(HashSet<CBLocation> cached, CBLocation location)
        {
            if (created) Loop.After(0f, () => cached.Add(location));
        }
    }
}
