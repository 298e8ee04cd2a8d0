// Stand-in for the Vungle plugin (global Vungle class). After init, a loaded placement is available on the
// next frame; a played ad is watched to the end and reports onAdFinishedEvent on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdFinishedEventArgs
{
    public bool IsCompletedView { get; set; }
}

public static class Vungle
{
    static bool initialized;
    static readonly HashSet<string> available = new HashSet<string>();

    public static event Action<string, AdFinishedEventArgs> onAdFinishedEvent;

    public static void init(string appId)
    {
        initialized = true;
        Debug.Log("Vungle: init " + appId);
    }

    public static bool isAdvertAvailable(string placementId) { return available.Contains(placementId); }

    public static void loadAd(string placementId)
    {
        if (initialized) Loop.After(0f, () => available.Add(placementId));
    }

    public static void playAd(string placementId)
    {
        if (!available.Remove(placementId)) return;
        Debug.Log("Vungle: ad shown " + placementId);
        Loop.After(0f, () => onAdFinishedEvent?.Invoke(placementId, new AdFinishedEventArgs { IsCompletedView = true }));
    }
}
