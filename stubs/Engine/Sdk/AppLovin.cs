// Stand-in for the AppLovin plugin (legacy global AppLovin class). After InitializeSdk, a preloaded ad is ready
// on the next frame. Its events go, as the plugin's do, by SendMessage("onAppLovinEventReceived", event) to the
// listener object named in SetUnityAdListener: a shown interstitial sends HIDDENINTER, a shown rewarded video
// REWARDAPPROVEDINFO then HIDDENREWARDED, on the next frame.
using UnityEngine;

public static class AppLovin
{
    static bool initialized, interstitialReady, rewardedReady;
    static string listener;

    public static void SetSdkKey(string sdkKey) { Debug.Log("AppLovin: sdk key " + sdkKey); }
    public static void InitializeSdk() { initialized = true; }
    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }

    public static bool HasPreloadedInterstitial() { return interstitialReady; }

    public static void PreloadInterstitial()
    {
        if (initialized) Loop.After(0f, () => { interstitialReady = true; Send("LOADEDINTER"); });
    }

    public static void ShowInterstitial()
    {
        if (!interstitialReady) return;
        interstitialReady = false;
        Debug.Log("AppLovin: interstitial shown");
        Loop.After(0f, () => Send("HIDDENINTER"));
    }

    public static bool IsIncentInterstitialReady() { return rewardedReady; }

    public static void LoadRewardedInterstitial()
    {
        if (initialized) Loop.After(0f, () => { rewardedReady = true; Send("LOADEDREWARDED"); });
    }

    public static void ShowRewardedInterstitial()
    {
        if (!rewardedReady) return;
        rewardedReady = false;
        Debug.Log("AppLovin: rewarded video shown");
        Loop.After(0f, () => { Send("REWARDAPPROVEDINFO"); Send("HIDDENREWARDED"); });
    }

    static void Send(string ev)
    {
        var target = listener == null ? null : GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", ev, SendMessageOptions.DontRequireReceiver);
    }
}
