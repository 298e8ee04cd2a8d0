/*
 * Sends Facebook app events without handling login. SharedInstance creates the object under the
 * scene's AnalyticsManager. Init initializes the SDK when needed and activates the app, and two
 * helpers log content views and purchases. Because OnApplicationPause calls Init on every resume,
 * each return to the foreground records another app activation.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ThirdParty.Analytics.Facebook
{
    public class FBAnalyticsManager : MonoBehaviour
    {
        private static FBAnalyticsManager _instance;

        public static FBAnalyticsManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_FBAnalyticsManager").AddComponent<FBAnalyticsManager>();
                    _instance.transform.parent = FindObjectOfType<AnalyticsManager>().transform;
                }

                return _instance;
            }
        }

        public void Init()
        {
            // If the SDK is already initialized, FB.Init is skipped and the callback runs at once;
            // no hide-Unity handler is passed.
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, null);
            }
            else
            {
                InitCallback();
            }
        }

        public void LogContentViewedEvent(string content, string description)
        {
            var parameters = new Dictionary<string, object>()
            {
                {AppEventParameterName.ContentType, content},
                {AppEventParameterName.Description, description}
            };
            // Logs the content-view event with a value of 1, passing the content and description
            // as parameters.
            FB.LogAppEvent("fb_mobile_content_view", 1, parameters);
        }

        public void LogPurchaeEvent(float price, string currency, string productID)
        {
            // The product id is sent under the packagename key.
            FB.LogPurchase(price, currency, new Dictionary<string, object>() {
                { "packagename", productID }
            });
        }

        void OnApplicationPause(bool pauseStatus)
        {
            // Check the pauseStatus to see if we are in the foreground
            if (!pauseStatus)
            {
                //app resume
                Init();
            }
        }

        private void InitCallback()
        {
            if (FB.IsInitialized)
            {
                // Signal an app activation App Event
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
            }
        }
    }
}
