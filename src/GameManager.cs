using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Api;
using ThirdParty.Analytics;
using ThirdParty.Facebook;
using ThirdParty.Mediation;
using ThirdParty.Notifications;
using UnityEngine;

/// <summary>
/// The prefab the Loader spawns once and keeps across scene loads. It starts the game (splash),
/// switches between the main screens, holds the game data and handles the server's answer envelope.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public enum SceneType
    {
        splash = 0,
        loadingFromSplash = 1,
        mainmenu = 3
    }

    // Settings of the build (Config reads them).
    public TextAsset configJSON;

    private GameData gameData = new GameData();
    private poco.Ads sessionAds;
    private int currentScene = -1;
    private bool servicesStarted;
    private readonly List<Action> pendingRetries = new List<Action>();

    private const float RETRY_DELAY = 1f;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        if (configJSON == null)
            configJSON = Resources.Load<TextAsset>("config");

        // The services live on this object unless the scene already holds them.
        if (AssetCache.instance == null)
            gameObject.AddComponent<AssetCache>();
        if (AudioManager.SharedInstance == null)
            gameObject.AddComponent<AudioManager>();

        ActionEvents.OnLoadGameData += OnLoadGameData;
    }

    void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
    }

    void Start()
    {
        AdvertisingID.Init();
        SwitchTo(SceneType.splash);
    }

    /// <summary>
    /// The big configuration is in: starts the services that wait for it, once.
    /// </summary>
    void OnLoadGameData()
    {
        if (servicesStarted)
            return;
        servicesStarted = true;

        MediationManager.SharedInstance.Init(gameData.GetBigConfig().payload.mediation);
        MediationManager.SharedInstance.RequestInterstitialLoad();
        MediationManager.SharedInstance.RequestRewardedVideoLoad();
        AnalyticsManager.SharedInstance.Init();
        OneSignalManager.SharedInstance.Init();
        FBManager.SharedInstance.Init();
    }

    public GameData getGameData()
    {
        return gameData;
    }

    public static void SetRotationAuto()
    {
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.orientation = ScreenOrientation.AutoRotation;
    }

    #region Screens

    public void SwitchTo(SceneType scene)
    {
        SwitchTo((int)scene, 0, string.Empty, string.Empty);
    }

    public void SwitchTo(int scene)
    {
        SwitchTo(scene, 0, string.Empty, string.Empty);
    }

    /// <summary>
    /// Hides the screen being left and shows the one asked for: 0 the splash, 1 the title screen,
    /// 3 the chapter list (value 1 starts the current chapter), GameState.BUILD the chapter numbered
    /// value, shown with its slug and title once its data is in.
    /// </summary>
    public void SwitchTo(int scene, int value, string slug, string title)
    {
        // The chapter list needs a session; without one the player starts from the title screen.
        if (scene == (int)SceneType.mainmenu && !gameData.IsUserLoggedIn())
            scene = (int)SceneType.loadingFromSplash;

        HideScene(currentScene, scene);
        currentScene = scene;

        switch (scene)
        {
            case (int)SceneType.splash:
                SplashScreen.instance.EnableDisableObject(true);
                SplashScreen.instance.CustomInit();
                break;
            case (int)SceneType.loadingFromSplash:
                TitleScreen.instance.EnableDisableObject(true);
                break;
            case (int)SceneType.mainmenu:
                // The chapter list comes up with none of its child screens open.
                ChapterScreen.isOpenChildObject = false;
                ChapterScreen.instance.CustomInit(value);
                break;
            case GameState.BUILD:
                GamePlayScreen.instance.wrapper.StartChapter(value, () =>
                {
                    GamePlayScreen.instance.EnableDisableObject(true);
                    GamePlayScreen.instance.CustomInit(value, slug, title);
                }, null);
                break;
        }
    }

    private void HideScene(int scene, int nextScene)
    {
        switch (scene)
        {
            case (int)SceneType.splash:
                SplashScreen.instance.EnableDisableObject(false);
                break;
            case (int)SceneType.loadingFromSplash:
                TitleScreen.instance.EnableDisableObject(false);
                break;
            case (int)SceneType.mainmenu:
                ChapterScreen.instance.EnableDisableObject(false);
                break;
            case GameState.BUILD:
                GamePlayScreen.instance.CustomDone();
                GamePlayScreen.instance.EnableDisableObject(false);
                GameSceneView.instance.EnableDisable(false);
                GameSceneWeather.instance.EnableDisable(false);
                if (nextScene != GameState.BUILD)
                    AudioManager.SharedInstance.PlayBackgroundMusic(true, 0f);
                break;
        }
    }

    #endregion

    #region Server answers

    public void UpdateSessionAdsData(poco.Ads ads)
    {
        sessionAds = ads;
    }

    /// <summary>
    /// Which ad kinds the server allows in this session; null until a response has told.
    /// </summary>
    public poco.Ads GetSessionAdsData()
    {
        return sessionAds;
    }

    /// <summary>
    /// True when the server ended the session (failback.logout, or an expired session): the session
    /// is forgotten, the server's message shown and the game goes back to the splash.
    /// </summary>
    public bool Response_IsLoggedOut(poco.BaseRootObject response)
    {
        if (response == null)
            return false;
        bool logout = response.failback != null && response.failback.logout;
        bool expired = response.session != null && response.session.expired;
        if (!logout && !expired)
            return false;

        LoadingPanel.instance.EnableDisableObject(false, false);
        gameData.ResetPersistentUser(true);
        FBManager.SharedInstance.LogoutUser();
        ActionEvents.LogoutPlayer();
        // Several answers may tell it at once; the splash is started again only once.
        if (currentScene != (int)SceneType.splash)
            SwitchTo(SceneType.splash);

        if (response.failback != null && !string.IsNullOrEmpty(response.failback.message))
            ShowErrorMessage(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), response.failback.message);
        return true;
    }

    public bool Response_HasErrors(poco.BaseRootObject response)
    {
        if (response == null)
            return true;
        if (response.errors != null && response.errors.Count > 0)
            return true;
        return !string.IsNullOrEmpty(response.status) && response.status != "success";
    }

    /// <summary>
    /// Shows the server's errors in a popup; apiName goes to the log. hideLoading also takes the
    /// loading panel down.
    /// </summary>
    public void Response_ShowErrors(string apiName, poco.BaseRootObject response, bool hideLoading = false)
    {
        string message = LocalizationManager.SharedInstance.GetValueForKey("ERROR");
        if (response != null && response.errors != null && response.errors.Count > 0)
            message = string.Join("\n", response.errors);
        else if (response != null && response.failback != null && !string.IsNullOrEmpty(response.failback.message))
            message = response.failback.message;

        Debug.Log(apiName + ": " + message);
        InfoPanel.instance.ShowErrorMessage(apiName + ": " + message);

        if (hideLoading)
            LoadingPanel.instance.EnableDisableObject(false, false);

        ShowErrorMessage(LocalizationManager.SharedInstance.GetValueForKey("ALERT_ERRORS_TITLE"), message);
    }

    /// <summary>
    /// A failed call: while retryCounter is above 0 the call is made again after a second, silently;
    /// then a popup offers to retry. Returns the counter for the next failure.
    /// </summary>
    public int Response_ErrorRetry(int retryCounter, Action retry)
    {
        if (retryCounter > 0)
        {
            StartCoroutine(RetryLater(retry));
            return retryCounter - 1;
        }

        // Calls failing together are all retried from the one popup.
        pendingRetries.Add(retry);
        LoadingPanel.instance.EnableDisableObject(false, false);
        PopupScreen.instance.DisplayPopupClickEvent(
            LocalizationManager.SharedInstance.GetValueForKey("ERROR"),
            LocalizationManager.SharedInstance.GetValueForKey("CONNECTION_ERROR_RETRY"),
            (int button) =>
            {
                List<Action> retries = new List<Action>(pendingRetries);
                pendingRetries.Clear();
                if (button == PopupScreen.DIALOG_OK)
                {
                    foreach (Action a in retries)
                        a();
                }
            },
            true, true);
        return 0;
    }

    private IEnumerator RetryLater(Action retry)
    {
        yield return new WaitForSeconds(RETRY_DELAY);
        retry();
    }

    public void ShowErrorMessage(string title, string message)
    {
        PopupScreen.instance.DisplayPopupClickEvent(title, message, (MonoBehaviour)null, true, true);
    }

    #endregion
}
