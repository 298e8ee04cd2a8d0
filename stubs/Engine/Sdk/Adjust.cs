// Stand-in for the Adjust SDK (com.adjust.sdk, 4.x): it prints what it would send.
using System;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment { Sandbox = 0, Production = 1 }
    public enum AdjustLogLevel { Verbose = 1, Error = 5 }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel logLevel;
        internal Action<string> logDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel) { this.logLevel = logLevel; }
        public void setLogDelegate(Action<string> logDelegate) { this.logDelegate = logDelegate; }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal string revenue;

        public AdjustEvent(string eventToken) { this.eventToken = eventToken; }

        public void setRevenue(double amount, string currency) { revenue = amount + " " + currency; }
    }

    public class Adjust : MonoBehaviour
    {
        static Action<string> log = Debug.Log;

        /// <summary>
        /// Nothing here reads this field and the component never starts itself. In the real SDK,
        /// the Adjust component starts itself in Awake from its inspector settings when this is
        /// false.
        /// </summary>
        public bool startManually;

        // The SDK's own lines go to the config's log delegate when it has one.
        public static void start(AdjustConfig config)
        {
            if (config.logDelegate != null) log = config.logDelegate;
            log("Adjust: start app " + config.appToken + " (" + config.environment + ", log " + config.logLevel + ")");
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            log("Adjust: event " + adjustEvent.eventToken + (adjustEvent.revenue == null ? "" : ", revenue " + adjustEvent.revenue));
        }
    }
}
