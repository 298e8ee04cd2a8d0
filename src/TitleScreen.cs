/*
 * Runs the title screen: once the big configuration is in, it dresses the page with the default
 * background and logo, and it answers the page's three buttons. Play goes to the chapter list,
 * first creating a guest session through a PUT to the server when none is held. Connect and
 * Language open their windows over the page. Update quits the app on the back key when none of
 * those windows is open.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The home page a player without a saved session comes to: Play (as a guest when there is no
/// session), Connect (sign in) and Language.
/// </summary>
public class TitleScreen : MonoBehaviour
{
    public static TitleScreen instance;

    public Image bg;
    public Image imgLogo;
    public AspectRatioFitter logoRatio;

    bool isLangPopupShown;

    void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        EnableDisableObject(false);
    }

    void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
    }

    void OnLoadGameData()
    {
        bg.sprite = Resources.Load<Sprite>("Default/homepage-background");

        imgLogo.sprite = Resources.Load<Sprite>("Default/logo");
        if (imgLogo.sprite != null)
        {
            // The fitter keeps the logo's proportions; a 512 by 256 texture gives 2.
            logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
        }
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    #region Actions

    public void PlayClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        // A session already held, saved or from an earlier login, skips the server call.
        if (GameManager.instance.getGameData().IsUserLoggedIn())
        {
            GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
            return;
        }

        CSRequestHelper helper = new CSRequestHelper();
        helper.Uri = RestApi.getAPI_welsanoUserLogin();
        helper.Method = "PUT";
        helper.Headers = GameManager.instance.getGameData().buildAuthDict();

        LoginResponse.InputParams p = new LoginResponse.InputParams();
        // The guest login carries the device's advertising id and the social platform's user id.
        p.adId = AdvertisingID.getAdvertisingID();
        p.gameCenterId = SocialManager.SharedInstance.GetUserID();
        helper.Body = p;

        ClientServerManager.SendServerCall<string>(helper, (response) =>
        {
            LoginResponse.RootObject data = JsonUtility.FromJson<LoginResponse.RootObject>(response);
            // SetLoggedState refuses an answer with errors or without a token and leaves the
            // session untouched, so the error popup is shown instead.
            if (GameManager.instance.getGameData().SetLoggedState(data))
            {
                if (data.session != null)
                    GameManager.instance.UpdateSessionAdsData(data.session.ads);
                LoadingPanel.instance.EnableDisableObject(true, false);
                LoadingPanel.instance.EnableSplashBackground(true);
                // The session must be stored before this call: SwitchTo sends a player without one
                // to the title screen instead of the chapter list.
                GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
            }
            else
            {
                GameManager.instance.Response_ShowErrors("getAPI_welsanoUserLogin", data);
            }
        });
    }

    public void ConnectClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        LoginScreen.instance.EnableDisableObject(true);
    }

    public void LanguageClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        LanguageScreen.instance.EnableDisableObject(true);
        // Cleared only by OnLanguagePopupClosed; while it is true, the back key does not quit.
        isLangPopupShown = true;
    }

    // Invoked by LanguageScreen when it closes.
    void OnLanguagePopupClosed()
    {
        isLangPopupShown = false;
    }

    #endregion

    void Update()
    {
        // Back on the home page leaves the game, unless a window lies over it.
        if (Input.GetKeyDown(KeyCode.Escape) && !isLangPopupShown && !PopupScreen.instance.PopupState()
            && !LoginScreen.instance.gameObject.activeSelf && !RecoverPasswordScreen.instance.gameObject.activeSelf)
        {
            Application.Quit();
        }
    }
}
