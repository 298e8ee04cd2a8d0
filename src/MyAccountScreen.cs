/*
 * Runs the account panel, which slides up from y = -400 and fades in. CustomInit fills the
 * information text and calls LoadUserName, which fetches the username and rename price and stores
 * both in game data; UpdateUserName sends a new name and shows the result. Other actions open the
 * language, sign-up, linking, menu and settings screens. Account deletion asks for confirmation
 * first, then resets data, logs out and returns to the splash scene. Events for game-data load,
 * language change and logout keep the art, flag and visibility in step.
 */
using DG.Tweening;
using ThirdParty.Facebook;
using UnityEngine;
using UnityEngine.UI;

public class MyAccountScreen : MonoBehaviour
{
    public static MyAccountScreen instance;
    RectTransform rectTransform;
    /// <summary>
    /// True while the language screen opened from here is up. Update ignores Escape then, so one
    /// press doesn't also close this panel.
    /// </summary>
    bool isLangPopupShown;
    [SerializeField] private GameObject mergeAccountSection;

    public Image flag;
    public Text Language;

    public Image bg;
    public Image imgLogo;
    public AspectRatioFitter logoRatio;
    public Text textMyInformation;
    public Text textChangeNameInformation;
    public InputField inputFieldUserName;
	public CanvasGroup canvasGroup;

    public Toggle deleteAccountThisGame;
    public Toggle deleteAccountAllGames;
    /// <summary>
    /// The resting offset below the visible spot; the tweens move between it and y = 0.
    /// </summary>
    Vector2 hiddenPosition = new Vector2(0, -400);
    /// <summary>
    /// Stays negative until CustomInit first records the info box height; later calls reuse that
    /// value, so the box grows only once.
    /// </summary>
    float infoHeight = -1;

    void Awake()
    {
        instance = this;
        rectTransform = GetComponent<RectTransform>();
        ActionEvents.OnLoadGameData += OnLoadGameData;
        // The same handler runs again on language change, so the flag and language name follow the
        // new locale.
        ActionEvents.OnLanguageChanged += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    void OnEnable()
    {
        // The user-id check below sets the final state: id 0 shows the merge section and hides the
        // all-games delete toggle, and any other id does the reverse.
        mergeAccountSection.SetActive(GameManager.instance.getGameData().IsGuestUser);

        if (GameManager.instance.getGameData().GetUserId() == 0)
        {
            mergeAccountSection.SetActive(true);
            deleteAccountAllGames.gameObject.SetActive(false);
        }
        else
        {
            mergeAccountSection.SetActive(false);
            deleteAccountAllGames.gameObject.SetActive(true);
        }
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLoadGameData()
    {
        bg.sprite = Resources.Load<Sprite>("Default/chapter-background");

        imgLogo.sprite = Resources.Load<Sprite>("Default/logo");
        if (imgLogo.sprite != null)
        {
            logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
        }

        // The flag sprite is loaded from Resources by locale code, and the language label uses the
        // same code.
        flag.sprite = Resources.Load<Sprite>("Flags/" + Utils.GetLocaleCode());
        Language.text = Utils.GetLanguageName(Utils.GetLocaleCode());

        // Resets to hidden so OpenMyAccountScreen always slides up from y = -400.
        rectTransform.anchoredPosition = hiddenPosition;
    }

    public void LoadUserName()
    {
        Assets.Scripts.Helpers.CSRequestHelper helper = new Assets.Scripts.Helpers.CSRequestHelper();
        helper.Uri = Assets.Scripts.Api.RestApi.getAPI_GetUserName(GameManager.instance.getGameData().GetAvatarId());
        helper.Method = "GET";
        helper.Headers = GameManager.instance.getGameData().buildAuthDict();

        Assets.Scripts.Helpers.ClientServerManager.SendServerCall<string>(helper, (response) =>
        {
            GetUserName.RootObject data = JsonUtility.FromJson<GetUserName.RootObject>(response);
            // A logged-out reply stops processing here. An error reply is shown with the endpoint
            // name and leaves the fields untouched.
            if (GameManager.instance.Response_IsLoggedOut(data))
                return;

            if (GameManager.instance.Response_HasErrors(data))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetUserName", data);
                return;
            }

            // The reply's session also refreshes energy and ads data, not just the name.
            GameManager.instance.getGameData().UpdateEnergyInfo(data.session.avatar.energy_daily, data.session.avatar.energy_premium);
            GameManager.instance.UpdateSessionAdsData(data.session.ads);
            GameManager.instance.getGameData().Username = data.payload.username;
            GameManager.instance.getGameData().ChangePAPrice = data.payload.price;
            inputFieldUserName.text = "" + data.payload.username;
            // 1. Ver si tiene la cuenta linkeada por primera vez
            if (GameManager.instance.getGameData().ChangePAPrice <= 0)
            {
                // A price of zero or less shows the free-rename text. Otherwise the price replaces
                // "{{ price }}" in the localized template, so a price of 50 puts "50" in its
                // place.
                textChangeNameInformation.text = LocalizationManager.SharedInstance.GetValueForKey("CHANGE_GAME_NAME_FREE_TEXT");
            }
            else // 2. Puede cambiar su username y pagar por ello.
            {
                textChangeNameInformation.text = LocalizationManager.SharedInstance.GetValueForKey("CHANGE_GAME_NAME_TEXT").Replace("{{ price }}", GameManager.instance.getGameData().ChangePAPrice.ToString());
            }
        });
    }
	
    void HandleOnLanguageChange(int selected)
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Maps the selected index into the language list and stores that entry as the new locale
        // code.
        string key = LangaugeList.langaugeList.items[selected];
        Utils.SetLocaleCode(key);
    }

	public void ChangeLanguageClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        LanguageScreen.instance.EnableDisableObject(true);
		// Set here and cleared by OnLanguagePopupClosed.
		isLangPopupShown = true;
    }

    void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    #region Actions

    public void MenuButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        MenuScreen.instance.EnableDisableObject(true);
    }

    public void SettingsButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SettingsScreen.instance.EnableDisableObject(true);
    }

    public void OpenMyAccountScreen()
    {
        EnableDisableObject(true);
        // Alpha is zeroed first so the 0.3 s fade-in starts from invisible while the panel slides
        // to y = 0.
        canvasGroup.alpha = 0;
        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(1, 0.3f);
    }

    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // The chapter screen is turned back on before this panel slides away, so it is already
        // there underneath.
        ChapterScreen.instance.EnableDisableObject(true);
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
        canvasGroup.DOFade(0, 0.4f);
        // The 0.75 s delay outlasts the 0.3 s slide and the 0.4 s fade, so the object is turned
        // off only after both end; WaitAndDisable also snaps it back to the hidden spot.
        Invoke("WaitAndDisable", 0.75f);
		PromoteGame.instance.DisplayPromoteData();
    }

    public void CloseFromLanguageScreen()
    {
        // Same exit as CloseClickEvent but without the click sound, the promotion refresh or
        // turning the chapter screen back on, and with a 0.5 s fade.
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
		canvasGroup.DOFade(0, 0.5f);
        Invoke("WaitAndDisable", 0.75f);
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
    }

    void WaitAndDisable()
    {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    public void AlreadyWelsanoAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        AlreadyHaveWelsanoAccount.instance.OpenAlreadyHaveWelsanoAccountScreen();
        EnableDisableObject(false);
    }

    public void DontHaveWelsanoClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SignupWelsanoAccount.instance.OpenSignUpWelsanoAccount();
        EnableDisableObject(false);
    }

    public void DeleteAccountClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        string strDeleteURL = string.Empty;
        // The all-games toggle wins when both are on. With neither on the URL stays empty and
        // nothing happens.
        if (deleteAccountAllGames.isOn)
        {
            strDeleteURL = Assets.Scripts.Api.RestApi.getAPI_deleteAccountAllGames();
        }
        else if (deleteAccountThisGame.isOn)
        {
            strDeleteURL = Assets.Scripts.Api.RestApi.getAPI_deleteAccountThisGame();
        }

        if (strDeleteURL != string.Empty)
        {
            // The closure captures the chosen URL; only confirm == 1 from the warning popup sends
            // the DELETE.
            System.Action<int> OnUserWantsToDeleteAccountEvent = (confirm) =>
            {
                if (confirm == 1)
                {
                    Assets.Scripts.Helpers.CSRequestHelper helper = new Assets.Scripts.Helpers.CSRequestHelper();
                    helper.Uri = strDeleteURL;
                    helper.Method = "DELETE";
                    helper.Headers = GameManager.instance.getGameData().buildAuthDict();

                    Assets.Scripts.Helpers.ClientServerManager.SendServerCall<string>(helper, (response) =>
                    {
                        LoginResponse.RootObject data = JsonUtility.FromJson<LoginResponse.RootObject>(response);
                        if (data.status == "success")
                        {
                            OnUserDeleted();
                        }
                        else
                        {
                            // DeleteAccountClickEvent is passed as the retry action, so if it runs
                            // it reads the toggles again and shows the confirmation popup again.
                            GameManager.instance.Response_ErrorRetry(0, DeleteAccountClickEvent);
                        }
                    });
                }
            };

            PopupScreen.instance.DisplayPopupClickEvent(
                LocalizationManager.SharedInstance.GetValueForKey("WARNING_TITLE"),
                LocalizationManager.SharedInstance.GetValueForKey("WARNING_REMOVE_ACCOUNT_TEXT"),
                OnUserWantsToDeleteAccountEvent,
                false,
                true
            );
        }
    }
	
    /// <summary>
    /// The order of steps matters. Persistent user data is reset and Facebook is logged out before
    /// LogoutPlayer is broadcast, which hides this panel and the menu, and only then is the splash
    /// scene loaded.
    /// </summary>
    void OnUserDeleted()
    {
        GameManager.instance.getGameData().ResetPersistentUser(false);
        FBManager.SharedInstance.LogoutUser();
        ActionEvents.LogoutPlayer();
        GameManager.instance.SwitchTo(GameManager.SceneType.splash);
    }

    #endregion

    public void CustomInit()
    {
        textMyInformation.text = BuildMyInformation();
        // For a non-zero user id the info box grows by 50 to fit the email line. E.g. an original
        // height of 120 becomes 170 on every call, because infoHeight keeps the first measurement.
        if (GameManager.instance.getGameData().GetUserId() != 0)
        {
            RectTransform rt = textMyInformation.transform.parent.GetComponent<RectTransform>();
            Vector2 V = rt.sizeDelta;
            if (infoHeight < 0) infoHeight = V.y;
            V.y = infoHeight + 50;
            rt.sizeDelta = V;
        }
        LoadUserName();
    }
	
	public void UpdateUserName(InputField inputField)
    {
        // The loading panel is shown only when a request will be sent; empty text hides it and
        // sends nothing.
        LoadingPanel.instance.EnableDisableObject(inputField.text != string.Empty, false);
        if (inputField.text != string.Empty)
        {
            _UpdateUserName(inputField);
        }
    }

    void _UpdateUserName(InputField inputField)
    {
        Assets.Scripts.Helpers.CSRequestHelper helper = new Assets.Scripts.Helpers.CSRequestHelper();
        // The new name goes both into the URL and into the PUT body.
        helper.Uri = Assets.Scripts.Api.RestApi.postAPI_PostUpdateUserName(GameManager.instance.getGameData().GetAvatarId(), inputField.text);
        helper.Method = "PUT";
        helper.Headers = GameManager.instance.getGameData().buildAuthDict();

        GetUserName.WelsanoChangeUserNameInputParams  p = new GetUserName.WelsanoChangeUserNameInputParams();
        p.username = inputField.text;
        helper.Body = p;

         Assets.Scripts.Helpers.ClientServerManager.SendServerCall<string>(helper, (response)=>
        {
            GetUserName.RootObject data = JsonUtility.FromJson<GetUserName.RootObject>(response);
            if (GameManager.instance.Response_IsLoggedOut(data))
                return;

            if (GameManager.instance.Response_HasErrors(data))
            {
                GameManager.instance.Response_ShowErrors("postAPI_PostUpdateUserName", data);
                return;
            }

            LoadingPanel.instance.EnableDisableObject(false, false);

            GameManager.instance.getGameData().UpdateEnergyInfo(data.session.avatar.energy_daily, data.session.avatar.energy_premium);

            GameManager.instance.UpdateSessionAdsData(data.session.ads);
            GameManager.instance.getGameData().Username = data.payload.username;
            // The field shows the name stored from the server reply, not the raw input.
            inputField.text = "" + GameManager.instance.getGameData().Username;

            PopupScreen.instance.DisplayPopupClickEvent(
                string.Empty,
                LocalizationManager.SharedInstance.GetValueForKey("UPDATE_DONE"),
                this
            );
        });
    }

    /// <summary>
    /// Builds rich text with bold tags: the avatar id line, then an email line only for a non-zero
    /// user id, a blank line, then the localized version text.
    /// </summary>
    string BuildMyInformation()
    {
        string str = string.Empty;
        str += LocalizationManager.SharedInstance.GetValueForKey("YOUR_AVATAR_ID");
        str += " <b>";
        str += GameManager.instance.getGameData().GetAvatarId();
        str += "</b>\n";

        if (GameManager.instance.getGameData().GetUserId() != 0)
        {
            str += LocalizationManager.SharedInstance.GetValueForKey("EMAIL");
            str += " <b>";
            str += GameManager.instance.getGameData().EmailId;
            str += "</b>\n";
            str += "\n";
        }
        else
        {
            str += "\n";
        }

        str += LocalizationManager.SharedInstance.GetValueForKey("VERSION");
        // Replace runs on the whole string and fills "{{ version }}" in the version template with
        // the bold app version.
        str = str.Replace("{{ version }}", "<b>" + Application.version + "</b>");

        return str;
    }

    void OnLanguagePopupClosed()
    {
        // Clears the flag so Escape can close this panel again.
        isLangPopupShown = false;
    }

    void Update()
    {
        // Escape closes the panel only when no language popup opened from here is showing.
        if (Input.GetKeyDown(KeyCode.Escape) && !isLangPopupShown)
        {
            CloseClickEvent();
        }
    }
}
