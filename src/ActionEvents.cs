using System;
using UnityEngine.Events;

/// <summary>
/// Game action events 
/// - How to use: 
///		1) Attach you event to an action:      ActionEvents.OnLoadGameData += OnErrorInAppPurchase;
///     2) Then call ActionEvents.LoadGameData() to raise the event in other classes;
///
///  Don't forget to DETACH you action from event so that handlers of destroyed objects are not called.
/// </summary>
public static class ActionEvents
{
    public static event Action OnLoadGameData;
    /// <summary>
    /// The null check avoids an exception when nothing is subscribed; handlers run synchronously on
    /// the caller's thread, in subscription order.
    /// </summary>
    public static void LoadGameData() { if (OnLoadGameData != null) OnLoadGameData(); }

    public static event Action OnLogoutPlayer;
    public static void LogoutPlayer() { if (OnLogoutPlayer != null) OnLogoutPlayer(); }

    // A new language was selected
    public static event UnityAction OnLanguageChanged;
    /// <summary>
    /// These two events use UnityAction but are raised the same way as the Action events above.
    /// </summary>
    public static void LanguageChanged() { if (OnLanguageChanged != null) OnLanguageChanged(); }

    // One of the available chests became available. 
    // Use this to notify the user if that's the case
    public static event UnityAction OnChestRewardAvailable;
    public static void ChestRewardIsAvailable() { if (OnChestRewardAvailable != null) OnChestRewardAvailable(); }

    
}
