/*
 * Runs the sign-in panel. It checks an email and password, or starts a Facebook login, then sends
 * a PUT request to the matching login endpoint and passes the parsed reply to the game data's
 * SetLoggedState. A true result switches to the main menu scene and hides the panel. A false
 * result turns the loading panel and splash background back off and reports errors. The panel
 * hides itself in Awake, other code reaches it through the static instance, and OnLoadGameData
 * refreshes its art whenever game data loads.
 */
using System;
using Assets.Scripts.Helpers;
using ThirdParty.Facebook;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoginScreen : MonoBehaviour
{
    [SerializeField]
    private Button fbBtn;
    [SerializeField]
    private GameObject orTxt;

    /// <summary>
    /// Set in Awake, so it points at the most recently awakened LoginScreen; other screens use it
    /// to show or hide this panel.
    /// </summary>
    public static LoginScreen instance;

    public Image bg;
    public Image imgLogo;
    public AspectRatioFitter logoRatio;
    public Text txtFacebook;
    public InputField inputEmailAddress;
    public InputField inputPassword;

    void Awake()
    {
        instance = this;
        // Subscribed here and removed in OnDestroy, so a destroyed panel is not called when game
        // data loads again.
        ActionEvents.OnLoadGameData += OnLoadGameData;
        // The panel starts hidden; other code opens it with EnableDisableObject(true).
        EnableDisableObject(false);
    }

    void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
    }

    void OnLoadGameData()
    {
        bg.sprite = Resources.Load<Sprite>("Default/homepage-background");
        txtFacebook.text = "Login with Facebook";

        imgLogo.sprite = Resources.Load<Sprite>("Default/logo");
        if (imgLogo.sprite != null)
        {
            // Matches the logo layout to the texture shape, e.g. a 1024x512 texture gives 2.0. The
            // float cast avoids integer division, which would give 0 for a 512x1024 texture. This
            // step is skipped when the sprite failed to load.
            logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
        }
    }

    #region Actions

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void SignInWithWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        string _email = inputEmailAddress.text;
        string _pwd = inputPassword.text;

        // An empty email or password stops here with a localized error popup and sends no request.
        // A password under 4 characters, e.g. "abc", is rejected next. Only input that passes both
        // checks shows the loading panel and goes to the server.
        if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_pwd))
        {
            PopupScreen.instance.DisplayPopupClickEvent(
                    LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                    LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY"),
                    this
                );
        }
        else if (_pwd.Length < 4)
        {
            PopupScreen.instance.DisplayPopupClickEvent(
                LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT"),
                 this
                );
        }
        else
        {
            LoadingPanel.instance.EnableDisableObject(true, true);
            _SignInWithWelsanoAccount(_email, _pwd);
        }
    }

    /// <summary>
    /// Builds a PUT to the email login endpoint with the auth headers, the credentials, the
    /// advertising id and the game-center user id, then handles the JSON reply in the callback.
    /// </summary>
    void _SignInWithWelsanoAccount(string _email, string _pwd)
    {
        CSRequestHelper helper = new CSRequestHelper();
        helper.Uri = Assets.Scripts.Api.RestApi.getAPI_welsanoUserLogin();
        helper.Method = "PUT";
        helper.Headers = GameManager.instance.getGameData().buildAuthDict();

        LoginResponse.WelsanoLoginInputParams p = new LoginResponse.WelsanoLoginInputParams();
        p.email = _email;
        p.password = _pwd;
        p.adId = Assets.Scripts.Api.AdvertisingID.getAdvertisingID();
        p.gameCenterId = SocialManager.SharedInstance.GetUserID();
        helper.Body = p;

        ClientServerManager.SendServerCall<string>(helper, (response) =>
        {
            LoadingPanel.instance.EnableDisableObject(true, false);
            LoadingPanel.instance.EnableSplashBackground(true);
            LoginResponse.RootObject data = JsonUtility.FromJson<LoginResponse.RootObject>(response);
            // SetLoggedState decides success from the parsed reply; the scene switch, panel hiding
            // and field clearing happen only when it returns true.
            if (GameManager.instance.getGameData().SetLoggedState(data))
            {
                GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
                EnableDisableObject(false);
                // The fields are cleared only after success, so a failed attempt keeps what the
                // user typed.
                inputEmailAddress.text = string.Empty;
                inputPassword.text = string.Empty;
                PopupScreen.instance.DisplayPopupClickEvent(
                    LocalizationManager.SharedInstance.GetValueForKey("SIGN_IN"),
                    LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK"),
                    (confirm) => { }
                );
            }
            else
            {
                // On failure both loading visuals are undone so the user can retry. Only the first
                // server error is shown, and nothing is shown when the error list is null or
                // empty.
                LoadingPanel.instance.EnableDisableObject(false); LoadingPanel.instance.EnableSplashBackground(false);
                if (data.errors != null && data.errors.Count > 0)
                {
                    PopupScreen.instance.DisplayPopupClickEvent(
                        LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
                        data.errors[0],
                        this
                    );
                }
            }
        });
    }

    public void LoginWithFacebookClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Removing each handler before adding it keeps exactly one subscription, so repeated taps
        // don't make LoginUserWithFB run several times for one profile load.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError -= HandleOnFacebookProfileError;
        FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError += HandleOnFacebookProfileError;
        FBManager.SharedInstance.LoginWithReadPerm();
    }

    public void RecoverAPasswordClickEvent()
    {
        RecoverPasswordScreen.instance.EnableDisableObject(true);
        EnableDisableObject(false);
    }

    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
    }

    void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        // Both handlers unsubscribe on whichever outcome arrives first, so a later profile event
        // from FBManager no longer starts a login from this screen.
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError -= HandleOnFacebookProfileError;
        _LoginUserWithFB(accToken, fbID, fbEmail, fbUsername);
    }

    void HandleOnFacebookProfileError(int errorCode)
    {
        FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        FBManager.SharedInstance.OnFacebookProfileError -= HandleOnFacebookProfileError;
        // The error is only logged and the panel stays open, so the user can tap the Facebook
        // button again.
        Debug.Log("HandleOnFacebookProfileError = " + errorCode);
    }

    /// <summary>
    /// Follows the same request flow as the email login, but sends the Facebook id, email, username
    /// and access token instead of a password.
    /// </summary>
    void _LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername)
    {
        CSRequestHelper helper = new CSRequestHelper();
        helper.Uri = Assets.Scripts.Api.RestApi.getAPI_FbLoginUser();
        helper.Method = "PUT";
        helper.Headers = GameManager.instance.getGameData().buildAuthDict();

        LoginResponse.FBInputParams p = new LoginResponse.FBInputParams();
        p.facebook_id = fbID;
        p.email = fbEmail;
        p.adId = Assets.Scripts.Api.AdvertisingID.getAdvertisingID();
        p.username = fbUsername;
        p.accessToken = accToken;
        p.gameCenterId = SocialManager.SharedInstance.GetUserID();
        helper.Body = p;

        ClientServerManager.SendServerCall<string>(helper, (response) =>
        {
            LoadingPanel.instance.EnableDisableObject(true, false);
            LoadingPanel.instance.EnableSplashBackground(true);
            LoginResponse.RootObject data = JsonUtility.FromJson<LoginResponse.RootObject>(response);
            if (GameManager.instance.getGameData().SetLoggedState(data))
            {
                // OK
                GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
                EnableDisableObject(false);
                PopupScreen.instance.DisplayPopupClickEvent(
                    LocalizationManager.SharedInstance.GetValueForKey("SIGN_IN"),
                    LocalizationManager.SharedInstance.GetValueForKey("LOGGED_OK"),
                    this
                );
            }
            else
            {
                LoadingPanel.instance.EnableDisableObject(false); LoadingPanel.instance.EnableSplashBackground(false);
                // Error
                if (GameManager.instance.Response_HasErrors(data))
                {
                    GameManager.instance.Response_ShowErrors("getAPI_FbLoginUser", data);
                }
            }
        });
    }

    #endregion
}
