/*
 * Drives Facebook login and profile loading as a persistent singleton and reports the outcome
 * through three callbacks. InitCallback activates the app and fires OnFacebookInitialized; when a
 * session already exists, it also starts the profile fetch. LoginWithReadPerm asks for email and
 * public_profile, then reaches the same AuthCallback. AuthCallback stores the access token and
 * requests the profile. HandleResult then fires either OnFacebookProfileLoaded with the token, id,
 * email and username, or OnFacebookProfileError with an ERROR code. Subscribe before calling Init,
 * since the callbacks can run synchronously.
 */
using Facebook.Unity;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ThirdParty.Facebook
{
    public class FBManager : MonoBehaviour
    {
        private static FBManager _instance;

        public static FBManager SharedInstance {
            get {
                if (_instance == null) {
                    _instance = new GameObject("_FBManager").AddComponent<FBManager> ();

                    // Tell unity not to destroy this object when loading a new scene!
                    DontDestroyOnLoad (_instance.gameObject);
                }

                return _instance;
            }
        }
        /// <summary>
        /// These are cached between AuthCallback and HandleResult; accToken keeps its earlier value
        /// when no current token exists.
        /// </summary>
        string accToken;
        string fbEmail;
        string fbUsername;
        string fbId;

        /// <summary>
        /// Each callback is null-checked before use, so leaving one unsubscribed is allowed.
        /// </summary>
        public UnityAction<bool> OnFacebookInitialized;
        public UnityAction<string, string, string, string> OnFacebookProfileLoaded;
        public UnityAction<int> OnFacebookProfileError;

        /// <summary>
        /// Codes passed to OnFacebookProfileError, each tied to one exit path in HandleResult.
        /// </summary>
        public const int ERROR_NO_RESULT = 1;
        public const int ERROR_EMAIL = 2;
        public const int ERROR_FB_ID = 3;
        public const int ERROR_USERNAME = 4;
        public const int ERROR_USER_CANCELLED = 5;
        public const int ERROR_UNKNOWN = 6;

        #region Custom API

        public void Init()
        {
            if (!FB.IsInitialized)
            {
                FB.Init(InitCallback, OnHideUnity);
            }
            else
            {
                InitCallback();
            }
        }
        /// <summary>
        /// Returns false before initialization, because FB.IsLoggedIn is only consulted after
        /// FB.IsInitialized.
        /// </summary>
        public bool IsLoggedIn()
        {
            return FB.IsInitialized && FB.IsLoggedIn;
        }

        /// <summary>
        /// Reads FB.IsLoggedIn directly, so Init should have completed first. An existing session
        /// skips the dialog and fetches the profile at once.
        /// </summary>
        public void LoginWithReadPerm()
        {
            if (!FB.IsLoggedIn)
            {
                var perms = new List<string>() { "email", "public_profile" };
                FB.LogInWithReadPermissions(perms, AuthCallback);
            }
            else
            {
                AuthCallback(null);
            }
        }

        /// <summary>
        /// Does nothing before initialization. It fires no callback and leaves the cached token and
        /// profile fields unchanged.
        /// </summary>
        public void LogoutUser() {
            
            if(FB.IsInitialized)
                FB.LogOut();
        }

        #endregion

        #region private methods

        public void LogContentViewedEvent(string content,string description)
        {
            var parameters = new Dictionary<string, object>()
            {
                {AppEventParameterName.ContentType, content},
                {AppEventParameterName.Description, description}
            };
            FB.LogAppEvent("fb_mobile_content_view",1,parameters);
        }

        public void LogPurchaeEvent(float price, string currency, string productID)
        {
            FB.LogPurchase(price, currency, new Dictionary<string, object>(){
                { "packagename", productID }
            });
        }

        /// <summary>
        /// Each resume reruns Init. Since the SDK is then already initialized, InitCallback fires
        /// OnFacebookInitialized(true) again and refetches the profile if the user is logged in.
        /// </summary>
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
                FB.ActivateApp ();

                if (FB.IsLoggedIn)
                {
                    AuthCallback(null);
                }

                if (OnFacebookInitialized!=null)
                    OnFacebookInitialized(true);
            }
            else
            {
                Debug.Log("Failed to Initialize the Facebook SDK");
                if (OnFacebookInitialized != null)
                    OnFacebookInitialized(false);
            }
        }

        /// <summary>
        /// Freezes game time while the Facebook UI hides the game and restores normal speed when
        /// the game is shown again.
        /// </summary>
        private void OnHideUnity(bool isGameShown)
        {
            if (!isGameShown)
            {
                // Pause the game - we will need to hide            
                Time.timeScale = 0;
            }
            else
            {
                // Resume the game - we're getting focus again
                Time.timeScale = 1;
            }
        }

        /// <summary>
        /// result is used only in the log message, and both internal callers pass null. A login
        /// that ends without a session only logs; it fires no error callback.
        /// </summary>
        private void AuthCallback(ILoginResult result)
        {
            if (FB.IsLoggedIn)
            {
                // AccessToken class will have session details
                if (AccessToken.CurrentAccessToken != null)
                {
                    accToken = AccessToken.CurrentAccessToken.TokenString;
                }

                // Requests the fields that HandleResult requires; the reply arrives
                // asynchronously.
                FB.API("/me?fields=first_name,last_name,email", HttpMethod.GET, HandleResult);
            }
            else
            {
                Debug.Log("User cancelled login + " + result);
            }
        }
        void HandleResult(IResult result)
        {
            // Checks run in order: null result, SDK error (ERROR_UNKNOWN), cancellation, then
            // email, names and id. The first failure fires its code and stops.
            if (result == null)
            {
                if (OnFacebookProfileError != null)
                    OnFacebookProfileError(ERROR_NO_RESULT);

                return;
            }
            if (string.IsNullOrEmpty(result.Error))
            {
                if (result.Cancelled)
                {
                    Debug.Log("Cancelled Response:\n" + result.RawResult);

                    if (OnFacebookProfileError != null) OnFacebookProfileError(ERROR_USER_CANCELLED);
                    return;
                }

                System.Collections.Generic.IDictionary<string, object> fbDictionary = result.ResultDictionary;
                // An empty raw reply only logs and fires neither callback.
                if (!string.IsNullOrEmpty(result.RawResult))
                {
                    if (fbDictionary.ContainsKey("email"))
                    {
                        fbEmail = fbDictionary["email"].ToString();
                    }
                    else
                    {
                        if (OnFacebookProfileError != null)
                            OnFacebookProfileError(ERROR_EMAIL);

                        return;
                    }

                    if (fbDictionary.ContainsKey("first_name") && fbDictionary.ContainsKey("last_name"))
                    {

                        // Joins the names with an underscore; for example, first name "A" and last
                        // name "B" give "A_B".
                        fbUsername = fbDictionary["first_name"].ToString() + "_" + fbDictionary["last_name"];
                    }
                    else
                    {
                        if (OnFacebookProfileError != null)
                            OnFacebookProfileError(ERROR_USERNAME);

                        return;
                    }

                    if (fbDictionary.ContainsKey("id"))
                    {
                        fbId = fbDictionary["id"].ToString();
                    }
                    else
                    {
                        if (OnFacebookProfileError != null)
                            OnFacebookProfileError(ERROR_FB_ID);

                        return;
                    }

                    if (OnFacebookProfileLoaded != null)
                        OnFacebookProfileLoaded(accToken, fbId, fbEmail, fbUsername);
                }
                else
                {
                    Debug.Log("Else part....");
                }
            }
            else
            {
                if (OnFacebookProfileError != null)
                    OnFacebookProfileError(ERROR_UNKNOWN);
            }
        }
        #endregion
    }
}
