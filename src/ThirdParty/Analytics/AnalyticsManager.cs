/*
 * Persistent entry point for analytics. SharedInstance creates one object that survives scene
 * loads, and the Adjust and Facebook-analytics managers parent themselves under it. Init starts
 * Adjust. Purchases go to both Facebook and Adjust, and content views go only to Facebook through
 * FBManager. Custom events are posted to the game's own report endpoint.
 */
using System;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Proyecto26;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ThirdParty.Analytics
{
    public class AnalyticsManager : MonoBehaviour
    {
        private static AnalyticsManager _instance;

        public static AnalyticsManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_AnalyticsManager").AddComponent<AnalyticsManager>();

                    // Tell unity not to destroy this object when loading a new scene!
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        public void Init()
        {
            ThirdParty.Analytics.AdjustSDK.AdjustManager.SharedInstance.Init();
        }

        public void TrackContentEvent(string contentName, string contentDescription = "")
        {
            ThirdParty.Facebook.FBManager.SharedInstance.LogContentViewedEvent(contentName, contentDescription);
        }

        public void TrackIAPEvent(double price, string currency, string productID)
        {
            // The price reaches Facebook as a float by formatting and reparsing the double; for
            // example, 4.99 becomes "4.99" and then 4.99f.
            ThirdParty.Facebook.FBManager.SharedInstance.LogPurchaeEvent(float.Parse(price.ToString()), currency, productID);
            ThirdParty.Analytics.AdjustSDK.AdjustManager.SharedInstance.TrackPurchaseEvent(price, currency);
        }


        /// <summary>
        /// Request body for TrackCustomServerEvent; its field names become the body keys.
        /// </summary>
        [Serializable]
        public class InputParams
        {
            public string userId;
            public string location;
            public string adType;
            public string adMediator;
        }

        public void TrackCustomServerEvent(string pUserId, string pLocation, string pAdType, string pAdMediator)
        {
            var request = new RequestHelper
            {
                Uri = RestApi.getAPI_ReportAnalytics(),
                Method = "POST",
                Body = new InputParams{ userId = pUserId, location = pLocation, adType = pAdType, adMediator = pAdMediator }
            };
            // Fire-and-forget: success is ignored and the method returns before any reply arrives.
            // A failure is reported with the request and the exception text.
            RestClient.Post(request).Then(responseHelper =>
            {
                
            }).Catch(exception =>
            {
                ErrorReporting.Send(request, exception.ToString());
            });
        }
    }
}
