// Stand-in for the OneSignal push SDK (Unity SDK 2.x API, global OneSignal class). It keeps the tags the game
// sends and its notification-opened handler. No push service reaches this machine: the Player's `notify`
// command (and a test) hands it a tapped notification through OpenNotification.
using System.Collections.Generic;
using UnityEngine;

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public static class OneSignal
{
    public delegate void NotificationOpened(OSNotificationOpenedResult result);
    public enum OSInFocusDisplayOption { None = 0, InAppAlert = 1, Notification = 2 }

    static NotificationOpened openedHandler;
    static readonly List<OSNotificationOpenedResult> waiting = new List<OSNotificationOpenedResult>();
    internal static readonly Dictionary<string, string> tags = new Dictionary<string, string>();

    public static OSInFocusDisplayOption inFocusDisplayType { get; set; }

    public class UnityBuilder
    {
        NotificationOpened handler;

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler) { this.handler = handler; return this; }

        // A notification tapped before the SDK started (it opened the app) is handed over now.
        public void EndInit()
        {
            openedHandler = handler;
            var list = waiting.ToArray();
            waiting.Clear();
            foreach (var r in list) Open(r);
        }
    }

    public static UnityBuilder StartInit(string appId)
    {
        Debug.Log("OneSignal: init " + appId);
        return new UnityBuilder();
    }

    public static void SendTag(string key, string value)
    {
        tags[key] = value;
        Debug.Log("OneSignal: tag " + key + "=" + value);
    }

    /// <summary>A tapped notification carrying this additional data; the opened handler gets it.</summary>
    public static void OpenNotification(Dictionary<string, object> additionalData)
    {
        Open(new OSNotificationOpenedResult { notification = new OSNotification { payload = new OSNotificationPayload { additionalData = additionalData } } });
    }

    static void Open(OSNotificationOpenedResult result)
    {
        if (openedHandler == null) waiting.Add(result);
        else openedHandler(result);
    }
}
