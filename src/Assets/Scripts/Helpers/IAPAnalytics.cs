/*
 * Reports each stage of an in-app purchase to the server and keeps a purchase id in PlayerPrefs
 * that ties the stages of one purchase together. TrackEvent posts the stage with product,
 * currency, locale, store provider and the stored id, and the server's reply replaces that id for
 * later stages.
 */
using Assets.Scripts.Api;
using Proyecto26;
using System;
using UnityEngine;

namespace Assets.Scripts.Helpers
{
    public class IAPAnalytics : MonoBehaviour
    {

        /// <summary>
        /// The member name is turned into text and placed in the report URL, so renaming a member
        /// changes the endpoint being called.
        /// </summary>
        public enum IAPState
        {
            init,
            canceled,
            
            validation_error,
            validated,
            
            completed_error,
            completed
        }

        public static void TrackEvent( IAPState state, string productId, string pCurrency, string transactionId="",string pReceipt="")
        {
            // A new purchase starts with id -1, so the init event itself is sent with -1 and the
            // id returned for it is used by later stages.
            if (state == IAPState.init) {
                UpdatePurchaseID(-1); // reset
            }

            // Any platform other than ios is reported as googleplay.
            string provider = "googleplay";
            if (RestApi.getPlatform () == "ios") {
                provider = "applepay";
            } else if (RestApi.getPlatform () == "android") {
                provider = "googleplay";
            }

            RequestHelper currentRequest = new RequestHelper
            {
                Uri = RestApi.PostAPI_ReportIAP(state.ToString()),

                Method = "POST",
                Headers = GameManager.instance.getGameData().buildAuthDict(),
                Body = new InputParams
                {
                    ad_id = AdvertisingID.getAdvertisingID(),
                    product_id = productId, currency = pCurrency,
                    language = Utils.GetLocaleCode(), 
                    provider = provider,
                    purchase_id = GetPurchaseID (),
                    transaction_id = transactionId,
                    receipt = pReceipt
                }
            };

            RestClient.Post(currentRequest)
            .Then(responseCallback => 
                {
                    // Any exception while reading the reply is swallowed, leaving the stored id
                    // unchanged.
                    try{
                    Debug.Log(responseCallback.Text);
                    RootObject ro = JsonUtility.FromJson<RootObject>( responseCallback.Text );
                    UpdatePurchaseID( ro.payload.purchase_id );
                    }
                    catch(Exception){}
                 })
            .Catch(errorCallback => Debug.Log("Exception=" + errorCallback));            

        }

        private static void UpdatePurchaseID( int pID ){
            PlayerPrefs.SetInt ("purchase_id", pID);
        }

        private static int GetPurchaseID(){
            return PlayerPrefs.GetInt ("purchase_id" , -1);
        }
    }

   

    [Serializable]
    public class InputParams
    {
        public string ad_id;
        public string product_id;
        public string currency;
        public string language;
        public string provider;
        public int purchase_id;
        public string transaction_id;
        public string receipt;
    }

    /// <summary>
    /// Field names must match the keys of the server reply, since JsonUtility maps JSON keys to
    /// fields by name.
    /// </summary>
    [Serializable]
    public class RootObject
    {
        public Payload payload;
    }

    [Serializable]
    public class Payload
    {
        public bool success;
        public int purchase_id;
    }
}
