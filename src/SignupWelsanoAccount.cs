/*
 * Runs the email and password signup form and the Facebook signup route. Input is checked locally
 * and sent as a POST. On success the session and energy values are stored through the game data:
 * email signup then returns to the account screen, while Facebook signup switches to the main
 * menu. The panel sits one canvas height below the view and slides up with iTween while its
 * CanvasGroup alpha is tweened from 0 to 1. Closing reverses both before a timed WaitAndDisable
 * parks it again.
 */
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class SignupWelsanoAccount : MonoBehaviour {

    public static SignupWelsanoAccount instance;
    [SerializeField] private Image imgLogo;
    [SerializeField] private Button fbBtn;
    [SerializeField] private GameObject orTxt;
    public Image bg;
    public InputField inputEmailAddress;
    public InputField inputPassword;
    public InputField inputNameOfCharacter;
    /// <summary>
    /// Y of the hidden position, the negative canvas height; it is set in OnLoadGameData and reused
    /// by every reset.
    /// </summary>
    private float startingPos;
    public CanvasGroup canvasGroup;

    void Awake() {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value) {
        gameObject.SetActive(value);
    }

    void OnLoadGameData() {
        bg.sprite = Resources.Load<Sprite>("Default/homepage-background");
        imgLogo.sprite = Resources.Load<Sprite>("Default/logo");
        if (imgLogo.sprite != null) {
            // Cast to float so the ratio is not integer division: a 300 x 200 texture gives 1.5
            // rather than 1.
            imgLogo.GetComponent<AspectRatioFitter>().aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
        }
        startingPos = -ChapterScreen.canvas.rect.height;
        transform.localPosition = new Vector2(0, startingPos);
    }

    private void OnLogoutPlayer() {
        EnableDisableObject(false);
    }

    public void SignUpWithWelsanoAccountClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        string _email = inputEmailAddress.text;
        string _pwd = inputPassword.text;
        string _username = inputNameOfCharacter.text;
        // Email and password are required; the character name may be empty and is sent as it is.
        if (string.IsNullOrEmpty(_email) || string.IsNullOrEmpty(_pwd)) {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("EMAIL_OR_PASSWORD_CANT_BE_EMPTY"), this);
            return;
        }
        // Rejects passwords under four characters: 'abc' (length 3) shows the popup, while 'abcd'
        // proceeds.
        if (_pwd.Length < 4) {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("PASSWORD_TOO_SHORT"), this);
            return;
        }
        _SignupWithWelsanoAccount(_email, _pwd, _username);
    }

    void _SignupWithWelsanoAccount(string _email, string _pwd, string _username) {
        // The loading panel is shown before the request and hidden first thing in the callback,
        // whatever the outcome.
        LoadingPanel.instance.EnableDisableObject(true, true);

        var currentRequest = new CSRequestHelper {
            Uri = RestApi.getAPI_welsanoUserLogin(),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.WelsanoSignupInputParams {
                email = _email,
                password = _pwd,
                username = _username,
                adId = AdvertisingID.getAdvertisingID(),
                gameCenterId = SocialManager.SharedInstance.GetUserID()
            }
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            LoadingPanel.instance.EnableDisableObject(false, false);
            LoginResponse.RootObject rootObject = JsonUtility.FromJson<LoginResponse.RootObject>(response);

            // SetLoggedState decides success; on success the form fields are cleared so the next
            // open starts blank.
            if (GameManager.instance.getGameData().SetLoggedState(rootObject)) {
                GameManager.instance.getGameData().UpdateEnergyInfo(rootObject.session.avatar.energy_daily, rootObject.session.avatar.energy_premium);
                MyAccountScreen.instance.EnableDisableObject(true);
                MyAccountScreen.instance.CustomInit();
                EnableDisableObject(false);
                inputEmailAddress.text = string.Empty;
                inputPassword.text = string.Empty;
                inputNameOfCharacter.text = string.Empty;
            } else if (rootObject.errors != null && rootObject.errors.Count > 0) {
                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), rootObject.errors[0], this);
            }
        });
    }

    public void SignUpWithFacebookClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Removing before adding keeps exactly one subscription, however many times the button is
        // pressed.
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded += LoginUserWithFB;
        ThirdParty.Facebook.FBManager.SharedInstance.LoginWithReadPerm();
    }

    public void OpenSignUpWelsanoAccount() {
        EnableDisableObject(true);
        canvasGroup.alpha = 0.0f;
        // The panel moves up by one Screen.height over 0.5 s after a 0.12 s delay. Alpha tweens
        // from 0 to 1 after 0.2 s, with ChangeMotionBlur receiving each value and OnCompleteBlur
        // getting 1 at the end.
        iTween.MoveBy(gameObject, iTween.Hash("y", Screen.height, "delay", 0.12f, "easeType", "easeOutQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1.0f, "delay", 0.2f, "time", 0.3f, "onupdate", "ChangeMotionBlur", "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 1));
    }

    public void CloseClickEvent() {
        MyAccountScreen.instance.EnableDisableObject(true);
        MyAccountScreen.instance.CustomInit();
        // Moves back down by Screen.height in 0.5 s while alpha goes from 1 to 0 in 0.25 s;
        // WaitAndDisable at 0.75 s runs after both have finished.
        iTween.MoveBy(gameObject, iTween.Hash("y", -Screen.height, "easeType", "easeInQuad", "time", 0.5f, "ignoretimescale", true));
        iTween.ValueTo(gameObject, iTween.Hash("from", 1, "to", 0.0f, "time", 0.25f, "onupdate", "ChangeMotionBlur", "onupdatetarget", gameObject, "oncomplete", "OnCompleteBlur", "oncompleteparams", 0));
        Invoke("WaitAndDisable", 0.75f);
    }

    public void WaitAndDisable() {
        // Snaps to startingPos instead of relying on where the tween ended, then deactivates.
        transform.localPosition = new Vector2(0, startingPos);
        EnableDisableObject(false);
    }

    private void ChangeMotionBlur(float newValue) {
        canvasGroup.alpha = newValue;
    }

    /// <summary>
    /// Receives the integer from oncompleteparams, so alpha ends on exactly 0 or 1.
    /// </summary>
    private void OnCompleteBlur(int value) {
        canvasGroup.alpha = value;
    }

    #region facebook
    private void LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername) {
        // Unsubscribes at once so a later Facebook profile load from elsewhere does not run this
        // signup again.
        ThirdParty.Facebook.FBManager.SharedInstance.OnFacebookProfileLoaded -= LoginUserWithFB;
        LoadingPanel.instance.EnableDisableObject(true, false);
        _LoginUserWithFB(accToken, fbID, fbEmail, fbUsername);
    }

    private void _LoginUserWithFB(string accToken, string fbID, string fbEmail, string fbUsername) {
        var currentRequest = new CSRequestHelper {
            Uri = RestApi.getAPI_FbRegisterUser(),
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new LoginResponse.FBInputParams {
                facebook_id = fbID,
                email = fbEmail,
                adId = AdvertisingID.getAdvertisingID(),
                username = fbUsername,
                accessToken = accToken,
                gameCenterId = SocialManager.SharedInstance.GetUserID()
            }
        };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            LoadingPanel.instance.EnableDisableObject(false, false);
            LoginResponse.RootObject rootObject = JsonUtility.FromJson<LoginResponse.RootObject>(response);

            if (GameManager.instance.getGameData().SetLoggedState(rootObject)) {
                GameManager.instance.getGameData().UpdateEnergyInfo(rootObject.session.avatar.energy_daily, rootObject.session.avatar.energy_premium);
                // Facebook signup also stores the session ad data, goes straight to the main menu
                // and then shows the registered-success popup.
                GameManager.instance.UpdateSessionAdsData(rootObject.session.ads);
                GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
                EnableDisableObject(false);
                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_REGISTERED_SUCCESS"), this);
            } else {
                InfoPanel.instance.ShowErrorMessage("SHOW THE ERROR MESSAGE TO USER!!!");
            }
        });
    }
    #endregion

    // Update is called once per frame
    void Update() {
        // Escape returns to the support screen instantly, with no tween, and resets the position
        // so a later open starts from below.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            SupportScreen.instance.EnableDisableObject(true);
            transform.localPosition = new Vector2(0, startingPos);
            EnableDisableObject(false);
        }
    }
}
