/*
 * Wraps the Adjust SDK. SharedInstance lazily builds a child object under the scene's
 * AnalyticsManager, with an Adjust component set to start manually, so nothing starts until Init
 * passes a config. Init reads the app token from the game's big config. It picks sandbox with
 * verbose logs in dev mode, and production with error-only logs otherwise. Purchases are reported
 * with revenue under the purchase event token from the same config.
 */
using Assets.Scripts.Api;
using com.adjust.sdk;
using UnityEngine;

namespace ThirdParty.Analytics.AdjustSDK
{
    public class AdjustManager : MonoBehaviour
    {
        private static AdjustManager _instance;
        public static AdjustManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_AdjustManager").AddComponent<AdjustManager>();
                    // Requires an AnalyticsManager in the scene; parenting under it keeps this
                    // object with that persistent manager.
                    _instance.transform.parent = FindObjectOfType<AnalyticsManager>().transform;
                    _instance.adjust = _instance.gameObject.AddComponent<Adjust>();

                    _instance.adjust.startManually = true;
                }
                return _instance;
            }
        }

        private Adjust adjust;

        public void Init()
        {
            string appToken = GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.adjust.appToken;
            AdjustEnvironment environment = Config.IS_DEV_MODE ? AdjustEnvironment.Sandbox : AdjustEnvironment.Production;
            AdjustLogLevel logLevel = Config.IS_DEV_MODE ? AdjustLogLevel.Verbose : AdjustLogLevel.Error;
            AdjustConfig config = new AdjustConfig(appToken, environment);
            config.setLogLevel(logLevel);
            config.setLogDelegate(msg => Debug.Log(msg));
            Adjust.start(config);
        }

        public void TrackEvent()
        {
            AdjustEvent thisEvent = new AdjustEvent("abc123");
            Adjust.trackEvent(thisEvent);
        }

        public void TrackPurchaseEvent(double price, string currency)
        {
            AdjustEvent thisEvent = new AdjustEvent(GameManager.instance.getGameData().GetBigConfig().payload.game.plugins.adjust.eventToken.purchase);
            thisEvent.setRevenue(price, currency);
            Adjust.trackEvent(thisEvent);
        }
    }
}
