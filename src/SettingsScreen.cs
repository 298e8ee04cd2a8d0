/*
 * Drives the settings panel. It slides in from above to y 0, slides back out to a height of
 * Screen.height, and then deactivates itself on a timer. Its buttons hand off to the account,
 * support, logout and quit flows. The music and effects toggles are synced from AudioManager
 * whenever game data loads. Awake stores the static instance, subscribes to the shared logout and
 * load events and hides the object; those subscriptions stay in place while the object is
 * inactive, so both events still reach it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class SettingsScreen : MonoBehaviour {

    public static SettingsScreen instance;
    [SerializeField] private GameObject iPhoneXPadding;
    [SerializeField] private RectTransform rectTransform;
    [SerializeField] private GameObject quitBtn;
    [SerializeField] private GameObject logoutSeparator;
    [SerializeField] private Text menuItemMyAccounts;
    public Toggle musicToggle;
    public Toggle backgroundEffectToggle;
    /// <summary>
    /// Off-screen anchored position (0, Screen.height), taken once in Awake; every close tween and
    /// reset returns the panel here.
    /// </summary>
    private Vector2 hiddenPosition;
    private RectTransform canvas;
    public CanvasGroup canvasGroup;

    void Awake() {
        instance = this;
        hiddenPosition = new Vector2(0, Screen.height);
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        EnableDisableObject(false);
        quitBtn.SetActive(false);
        logoutSeparator.SetActive(false);
        iPhoneXPadding.SetActive(Utils.CheckIfSeriesX());
    }

    public void EnableDisableObject(bool value) {
        gameObject.SetActive(value);
    }

    private void EnableDisableObjectWithAnimation(bool value) {
        if (value) {
            OpenSettingsScreen();
        } else {
            // The panel slides up over 0.3 s, and WaitAndDisable runs at 0.45 s to reset the
            // position and deactivate, leaving 0.15 s of slack so the tween ends first.
            rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.InQuad);
            Invoke("WaitAndDisable", 0.45f);
        }
    }

    private void OnLogoutPlayer() {
        EnableDisableObject(false);
    }

    private void OnLoadGameData() {
        musicToggle.isOn = AudioManager.SharedInstance.IsMusicEnabled();
        backgroundEffectToggle.isOn = AudioManager.SharedInstance.IsSfxEnabled();
        // Parks the panel off-screen so the next OpenSettingsScreen slides it in from the hidden
        // position.
        rectTransform.anchoredPosition = hiddenPosition;
    }

    public void SettingsScreenClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // The chapter screen refreshes its open child 0.15 s after the close starts, while this
        // panel is still sliding away.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
        Invoke("WaitAndDisable", 0.45f);
    }

    public void MyAccountClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MyAccountScreen.instance.OpenMyAccountScreen();
        MyAccountScreen.instance.CustomInit();
        SupportScreen.instance.EnableDisableObject(false);
        SupportSubScreen.instance.EnableDisableObject(false);
        EnableDisableObjectWithAnimation(false);
        // Settings deactivates at 0.45 s and the chapter screen is hidden at 0.5 s, after the
        // account screen has already been opened.
        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }

    public void SupportClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SupportScreen.instance.OpenSupportScreen();
        EnableDisableObjectWithAnimation(false);
        Invoke("DisableChapterScreenWithDelay", 0.5f);
    }

    public void LogoutClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Clears the persisted user and signs out of Facebook, then broadcasts logout so
        // subscribed screens, this one included via OnLogoutPlayer, hide before the scene switches
        // to splash.
        GameManager.instance.getGameData().ResetPersistentUser(true);
        ThirdParty.Facebook.FBManager.SharedInstance.LogoutUser();
        ActionEvents.LogoutPlayer();
        GameManager.instance.SwitchTo(GameManager.SceneType.splash);
    }

    public void EnableMusicClickEvent() {
        // The setting is toggled before the click sound is played.
        AudioManager.SharedInstance.ToggleMusicSettings();
        AudioManager.SharedInstance.PlayButtonClickedSound();
    }

    public void EnableBackgroundClickEvent() {
        AudioManager.SharedInstance.ToggleSfxSettings();
        AudioManager.SharedInstance.PlayButtonClickedSound();
    }

    public void QuitClickEvent() {
        Application.Quit();
    }

    #region custom methods
    public void OpenSettingsScreen() {
        // Activated before the tween so the slide from the hidden position is visible; the account
        // label is refreshed on every open.
        EnableDisableObject(true);
        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
        LoadUserName();
    }

    void LoadUserName() {
        // The name is fetched only when none is cached; a reply with a blank name leaves the cache
        // empty, so the next open asks again.
        if (string.IsNullOrEmpty(GameManager.instance.getGameData().Username)) {
            var currentRequest = new CSRequestHelper {
                Uri = RestApi.getAPI_GetUserName(GameManager.instance.getGameData().GetAvatarId()),
                Method = "GET",
                Headers = GameManager.instance.getGameData().buildAuthDict()
            };

            ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
                GetUserName.RootObject rootObject = JsonUtility.FromJson<GetUserName.RootObject>(response);
                // A logged-out response or one with errors returns here without touching the
                // label, which keeps its previous text.
                if (GameManager.instance.Response_IsLoggedOut(rootObject)) return;
                if (GameManager.instance.Response_HasErrors(rootObject)) {
                    GameManager.instance.Response_ShowErrors("getAPI_GetUserName", rootObject, true);
                    return;
                }
                // Trimmed before storing, so ' player1 ' becomes 'player1' and the label reads the
                // ACCOUNT_TITLE text followed by an italic '(player1)' through rich-text tags; a
                // name made only of spaces trims to empty and shows the title alone.
                GameManager.instance.getGameData().Username = rootObject.payload.username.Trim();
                if (string.IsNullOrEmpty(GameManager.instance.getGameData().Username)) {
                    menuItemMyAccounts.text = LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_TITLE");
                } else {
                    menuItemMyAccounts.text = LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_TITLE") + " <i>(" + GameManager.instance.getGameData().Username + ")</i>";
                }
            });
        } else {
            menuItemMyAccounts.text = LocalizationManager.SharedInstance.GetValueForKey("ACCOUNT_TITLE") + " <i>(" + GameManager.instance.getGameData().Username + ")</i>";
        }
    }

    void WaitAndDisable() {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    void DisableChapterScreenWithDelay() {
        ChapterScreen.instance.EnableDisableObject(false);
    }
    #endregion

    // Update is called once per frame
    void Update() {
        // Update runs only while the panel is active, so Escape closes it the same way the close
        // button does.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            SettingsScreenClickEvent();
        }
    }
}
