/*
 * Shows the email-and-password sign-in panel for an existing account, with a Facebook login
 * alternative, sliding it up from below the canvas and fading it in. Game-data and logout events
 * are handled from Awake on, so the panel styles itself and hides even while inactive. A valid
 * form sends a PUT login request; when SetLoggedState returns true the account screen opens, while
 * a Facebook success switches to the main menu instead. Closing slides the panel back down and,
 * after a short wait, restores its position and deactivates it.
 */
using System;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using ThirdParty.Facebook;
using UnityEngine;
using UnityEngine.UI;

public class AlreadyHaveWelsanoAccount : MonoBehaviour
{
    [SerializeField]
    private Image imgLogo;
    [SerializeField]
    private Button fbBtn;
    [SerializeField]
    private GameObject orTxt;

    /// <summary>
    /// Set in Awake, so other screens reach the last instance that woke.
    /// </summary>
    public static AlreadyHaveWelsanoAccount instance;
    /// <summary>
    /// Off-screen y position one canvas height below centre, computed on game-data load and
    /// restored every time the panel is hidden, so each open slides up from the same place.
    /// </summary>
    private float startingPos;

    public Image bg;
    public Text txtFacebook;
    public InputField inputEmailAddress;
    public InputField inputPassword;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Subscribing here, before the object is deactivated, keeps the handlers live while the panel
    /// is hidden.
    /// </summary>
    private void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;

        EnableDisableObject(false);
    }

    /// <summary>
    /// Matching unsubscribes; the events are static members of ActionEvents, so without this they
    /// would keep calling into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
        ActionEvents.OnLogoutPlayer -= OnLogoutPlayer;
    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    private void OnLoadGameData()
    {
        //Loading Background image
        bg.sprite = Resources.Load<Sprite>("Default/homepage-background");
        txtFacebook.text = "Login with Facebook";

        //Loading Logo image
        imgLogo.sprite = Resources.Load<Sprite>("Default/logo");
        // The float cast avoids integer division: a 512x1024 texture gives 0.5, where integer math
        // would give 0.
        if (imgLogo.sprite != null)
        {
            imgLogo.GetComponent<AspectRatioFitter>().aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
        }

        // Relies on ChapterScreen.canvas having been set in ChapterScreen.Awake; a canvas 1920
        // tall puts the panel at y = -1920, fully below view.
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);
    }

    private void OnLogoutPlayer()
    {
        this.EnableDisableObject(false);
    }

    #region Sign In With Obrorel Account
    private void _SignInWithObrorelAccount(string _email, string _pwd)
    {
        LoadingPanel.instance.EnableDisableObject(true, true);

        CSRequestHelper requestHelper = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_welsanoUserLogin(),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.WelsanoLoginInputParams()
            {
                email = _email,
                password = _pwd,
                adId = AdvertisingID.getAdvertisingID(),
                gameCenterId = SocialManager.SharedInstance.GetUserID()
            },
        };

        // The loading panel is hidden first in the callback, so it closes on both success and
        // failure.
        ClientServerManager.SendServerCall<string>(requestHelper, (string response) =>
        {
            LoadingPanel.instance.EnableDisableObject(false, false);

            LoginResponse.RootObject loginResponse = JsonUtility.FromJson<LoginResponse.RootObject>(response);

            // Session energy and ads are read only after SetLoggedState accepts the response; if
            // it returns false and errors is null or empty, no message is shown.
            if (GameManager.instance.getGameData().SetLoggedState(loginResponse))
            {
                MyAccountScreen.instance.EnableDisableObject(true);
                MyAccountScreen.instance.CustomInit();
                EnableDisableObject(false);

                GameManager.instance.getGameData().UpdateEnergyInfo(loginResponse.session.avatar.energy_daily, loginResponse.session.avatar.energy_premium);
                GameManager.instance.UpdateSessionAdsData(loginResponse.session.ads);
                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK"), this, true);

                // Fields are cleared only on success, so a failed attempt keeps the typed
                // credentials for correction.
                inputEmailAddress.text = string.Empty;
                inputPassword.text = string.Empty;
            }
            else if (loginResponse.errors != null && loginResponse.errors.Count > 0)
            {
                // Only the first server error is shown.
                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), loginResponse.errors[0], this, true);
            }

        });
    }
    #endregion

    public void SignInWithWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        string email_value = this.inputEmailAddress.text;
        string pwd_value = this.inputPassword.text;

        // Checks run in order: an empty field gives the empty-field message even if the password
        // is also short; otherwise a 3-character password such as "abc" gives the too-short
        // message, and 4 or more characters go to the server.
        if (string.IsNullOrEmpty(email_value) || string.IsNullOrEmpty(pwd_value))
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY"), this, true);
        }
        else if (pwd_value.Length < 4)
        {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT"), this, true);
        }
        else
        {
            _SignInWithObrorelAccount(email_value, pwd_value);
        }
    }

    public void LoginWithFacebookClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Removing before adding keeps exactly one subscription after repeated clicks, so one
        // profile load sends one login request.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        FBManager.SharedInstance.LoginWithReadPerm();
    }

    public void OpenAlreadyHaveWelsanoAccountScreen()
    {
        this.EnableDisableObject(true);
        // Alpha starts at 0 so the ValueTo fade begins from invisible.
        canvasGroup.alpha = 0f;
        // Moves up one screen height from startingPos after 0.12 s, over 0.5 s, unaffected by
        // Time.timeScale.
        iTween.MoveBy(this.gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));
        // ValueTo calls ChangeMotionBlur by name each update with a value going from 0 to 1, then
        // OnCompleteBlur with 1 to land on full opacity.
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 0, "to", 1f, "delay", 0.2f, "time", 0.3f, "onupdate", "ChangeMotionBlur", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
    }

    public void CloseClickEvent()
    {
        // The account screen is shown right away so it is visible beneath the panel as it slides
        // down.
        MyAccountScreen.instance.EnableDisableObject(true);
        MyAccountScreen.instance.CustomInit();
        iTween.MoveBy(this.gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(this.gameObject, iTween.Hash("from", 1, "to", 0f, "time", 0.25f, "onupdate", "ChangeMotionBlur", "onupdatetarget", this.gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));
        // 0.75 s is longer than the 0.5 s slide, so the position reset and deactivation come after
        // the animation.
        this.Invoke("WaitAndDisable", 0.75f);
    }

    public void WaitAndDisable()
    {
        transform.localPosition = new Vector2(0, startingPos);
        this.EnableDisableObject(false);
    }

    private void ChangeMotionBlur(float newValue)
    {
        canvasGroup.alpha = newValue;
    }

    /// <summary>
    /// Receives the oncompleteparams value, 1 after opening and 0 after closing, to set the exact
    /// final alpha.
    /// </summary>
    private void OnCompleteBlur(int value)
    {
        canvasGroup.alpha = value;
    }

    private void _LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        //Now when the user is done with the authentication, last step left is to
        //"communicate" with your backend and see if the credentials are valid.
        //Only then, the user login is complete.

        LoadingPanel.instance.EnableDisableObject(true);

        CSRequestHelper requestHelper = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_FbRegisterUser(),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.FBInputParams()
            {
                facebook_id = fbID,
                email = fbEmail,
                adId = AdvertisingID.getAdvertisingID(),
                username = fbUsername,
                accessToken = accToken,
                gameCenterId = SocialManager.SharedInstance.GetUserID()
            },
        };

        // Unlike the email flow, success here leaves by switching to the main menu scene, and
        // errors go through GameManager's shared reporting.
        ClientServerManager.SendServerCall<string>(requestHelper, (string response) =>
        {
            LoadingPanel.instance.EnableDisableObject(false);

            LoginResponse.RootObject loginResponse = JsonUtility.FromJson<LoginResponse.RootObject>(response);

            if (GameManager.instance.getGameData().SetLoggedState(loginResponse))
            {
                GameManager.instance.getGameData().UpdateEnergyInfo(loginResponse.session.avatar.energy_daily, loginResponse.session.avatar.energy_premium);
                GameManager.instance.UpdateSessionAdsData(loginResponse.session.ads);

                GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
                this.EnableDisableObject(false);
            }
            else if (GameManager.instance.Response_HasErrors(loginResponse))
            {
                GameManager.instance.Response_ShowErrors("getAPI_FbRegisterUser", loginResponse);
            }
        });
    }

    private void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        // One-shot: detaches before handling, so later profile loads start no further logins until
        // the button is clicked again.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        _LoginUserWithFB(accToken, fbID, fbEmail, fbUsername);
    }

    private void Update()
    {
        // The back key opens the support screen and hides the panel at once, skipping the slide
        // but still restoring startingPos.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SupportScreen.instance.EnableDisableObject(true);
            transform.localPosition = new Vector2(0, startingPos);
            this.EnableDisableObject(false);
        }
    }
}
