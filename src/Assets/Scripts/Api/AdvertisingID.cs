/*
 * Collects a device id and an advertising id into public static fields that the two getters simply
 * return. Init must run first: it reads the Android secure setting for the device id and requests
 * the advertising id asynchronously on Android and iOS. The advertising id is stored only when the
 * callback arrives, so until then getAdvertisingID returns its earlier value, null on first run.
 */
using System.Runtime;
using UnityEngine;

namespace Assets.Scripts.Api
{
    /// <summary>
    /// Static helper to get device id and advertising id
    /// </summary>
    public class AdvertisingID
    {
        /// <summary>
        /// Set by Init, and left as an empty string on every platform but Android.
        /// </summary>
        public static string device_id;
        /// <summary>
        /// Written synchronously on other platforms, or later from the callback on Android and iOS.
        /// </summary>
        public static string advertisingId;

        /// <summary>
        /// Gets the device identifier.
        /// </summary>
        /// <returns></returns>
        public static string getDeviceID()
        {
            return device_id;
        }

        /// <summary>
        /// Gets the advertising identifier.
        /// </summary>
        /// <returns></returns>
        public static string getAdvertisingID()
        {
            return advertisingId;
        }







        /// <summary>
        /// The callback
        /// </summary>
        private static Application.AdvertisingIdentifierCallback advertisingIdCallback;

        /// <summary>
        /// Initializes the identifiers.
        /// </summary>
        public static void Init()
        {
            // Reset first so that non-Android platforms end with an empty string rather than null
            // or an old value.
            device_id = string.Empty;
            if (Application.platform == RuntimePlatform.Android)
            {
                // Walks through JNI from the Unity player class to the current activity and its
                // content resolver, then calls Settings.Secure.getString with the android_id key.
                AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
                AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
                device_id = secure.CallStatic<string>("getString", contentResolver, "android_id");
            }


            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
            {




                // The callback can run after Init has returned, so the field is written later.
                Application.RequestAdvertisingIdentifierAsync(
                    delegate (string advertisingId, bool trackingEnabled, string error)
                    {

                        // A non-empty error string replaces the returned id with a fixed string,
                        // while a null or empty error keeps the id as delivered.
                        if (error != null && error.Length > 0)
                        {
                            AdvertisingID.advertisingId = "00000000";
                        }
                        else
                        {
                            AdvertisingID.advertisingId = advertisingId;
                        }

                    }
                );

            }
            else
            {
                // Any other platform gets a fixed string at once, without making a request.
                AdvertisingID.advertisingId = "12345678";
            }


        }








    }
}
