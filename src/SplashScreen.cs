/*
 * Shows the splash image, fetches the large configuration from the server and hands off to the
 * main menu or the first-run loading flow. logoId tracks the stage: the first CustomInit moves it
 * from 0 to 1 and loads at once, while a later call swaps in nextLogoSprite (stage 2) and fades
 * the image in first. The configuration response may clear the asset cache and is stored in game
 * data. When an update is flagged, the update popup gates the game before LoadGame applies the
 * language and menu settings and broadcasts the data-load event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class SplashScreen : MonoBehaviour
{
    public static SplashScreen instance;
    public Image imgBackground;
    public AspectRatioFitter arfBack;
    private float startTick;
    public Sprite nextLogoSprite;
    /// <summary>
    /// 0 before the first CustomInit, 1 after it, and 2 once the second logo has replaced the
    /// first.
    /// </summary>
    private int logoId = 0;

    void Awake() {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value) {
        gameObject.SetActive(value);
        // From stage 2 on, the image scale is reset to one on every show or hide.
        if (logoId > 1) {
            imgBackground.transform.localScale = Vector3.one;
        }

    }

    public void CustomInit() {
        startTick = Time.fixedTime;
        if (logoId == 1) {
            ReplaceLogoImage();
        }

        if (logoId == 0) {
            logoId = 1;
            imgBackground.color = Color.white;
            LoadingPanel.instance.EnableSplashBackground(false);

            LoadDataFromServer();
        } else {
            imgBackground.DOFade(1f, 0.5f).OnComplete(LoadDataFromServer);
        }
    }

    void GoToNextScreenEvent() {
        EnableDisableObject(false);
        // A persisted user goes to the main menu behind the splash loading panel; otherwise
        // platform authentication starts and the first-run loading scene is used.
        if (GameManager.instance.getGameData().IsUserPersisted()) {
            LoadingPanel.instance.EnableDisableObject(true, false);
            LoadingPanel.instance.EnableSplashBackground(true);
            GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
        } else {
            SocialManager.SharedInstance.AuthenticateUser();
            GameManager.instance.SwitchTo(GameManager.SceneType.loadingFromSplash);
        }
    }

    void LoadDataFromServer() {
        LoadingPanel.instance.EnableDisableObject(false, false);

        // Polls every 0.2 s until an advertising ID is available, and no request is sent before
        // then.
        if (string.IsNullOrEmpty(AdvertisingID.getAdvertisingID())) {
            Invoke("LoadDataFromServer", 0.2f);
            return;
        }

        var currentRequest = new CSRequestHelper {
            Uri = RestApi.getAPI_BigConfiguration(),
            Method = "GET",
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            ConfigBig.RootObject rootObject = JsonUtility.FromJson<ConfigBig.RootObject>(response);
            if (rootObject == null) {
                ErrorReporting.Send(currentRequest, response, "ERR01 rootObject==null");
            } else if (rootObject.payload == null) {
                ErrorReporting.Send(currentRequest, response, "ERR02 rootObject.payload==null");
            }
            else if (rootObject.payload.game == null) {
                ErrorReporting.Send(currentRequest, response, "ERR03 rootObject.payload.game==null");
            }

            
            // The cache is cleared whenever the server's appCacheVersion differs from the value
            // stored in PlayerPrefs; with no stored key, the comparison is against string.Empty.
            if(rootObject.payload.game.appCacheVersion != null)
            {
                string VersionFile = string.Empty;
                if (PlayerPrefs.HasKey("_payload_appCacheVersion"))
                {
                   VersionFile = PlayerPrefs.GetString("_payload_appCacheVersion");
                }

                if (rootObject.payload.game.appCacheVersion.Equals(VersionFile) == false)
                {
                    
                    AssetCache.instance.ClearAllCache();
                }
            }
            

            GameManager.instance.getGameData().SetBigConfig(rootObject);

            // Handling app updates
            if (!string.IsNullOrEmpty(rootObject.payload.game.updateRequired)) {
                Dictionary<string, Asset> resAssets = new Dictionary<string, Asset>(){
                    {
                        "game_json_localize_" + Utils.GetLocaleCode(),
                        new Asset {
                            srcUrl = RestApi.getAPI_downloadLocalization(),
                            isExpirable = true,
                            forceLocalFileName = "game_json_localize_" + Utils.GetLocaleCode()
                        }
                    }
                };
                AssetCache.instance.EnqueueResAndWait(resAssets, (result) => {
                    // Load our localization dictionary
                    if (result) LocalizationManager.SharedInstance.LoadDictionary();

                    bool forceUpdate = false;
                    // A missing or unparsable updateForce leaves false, while 'true' and 'True'
                    // both parse to true.
                    bool.TryParse(rootObject.payload.game.updateForce, out forceUpdate);
                    UpdatePopup.instance.DisplayUpdatePopup(forceUpdate, (int buttonID) => {
                        // Only button 0 continues into the game; any other button leaves the
                        // splash in place.
                        if (buttonID == 0) {
                            LoadGame(rootObject);
                        }
                    });
                });
            } else {
                LoadGame(rootObject);
            }
        }, false, false);
    }

    private void LoadGame(ConfigBig.RootObject response) {
        LangaugeList.langaugeList = response.payload.game.ux.languages;
        LangaugeList.defaultLang = response.payload.game.ux.languages.@default;
        MenuScreen.instance.isMemoriesEnabled = response.payload.game.ux.plugins.collect.enable;
        MenuScreen.instance.isDressupEnabled = response.payload.game.ux.plugins.dressing.enable;
        OnImagesLoaded(true);
    }

    void OnImagesLoaded(bool success) {
        if (!success) {
            // On failure, the retry reruns LoadGame from the configuration already stored in game
            // data, without a new request.
            GameManager.instance.Response_ErrorRetry(0, () => {
                LoadGame(GameManager.instance.getGameData().GetBigConfig());
            });
            return;
        }
        // The persisted user is loaded before the data-load broadcast, so subscribers see the user
        // state.
        GameManager.instance.getGameData().LoadUserIfPersisted();

        ActionEvents.LoadGameData();
        LoadingPanel.instance.EnableDisableObject(false, false);
        // Stages 0 and 1 fade the image out over 1 s after a 0.5 s pause; stage 2 moves on
        // immediately.
        if (logoId < 2) {
            Invoke("FadeOut", 0.5f);
        } else {
            GoToNextScreenEvent();
        }
    }

    void FadeOut() {
        imgBackground.DOFade(0.0f, 1f).OnComplete(GoToNextScreenEvent);
    }

    void OnProgress(string assetName, int index, int allCnt) {
    }


    #region newChanges
    void ReplaceLogoImage() {
        logoId = 2;
        imgBackground.transform.localScale = Vector3.one;
        // EnvelopeParent with a ratio of 1 makes the new logo cover the whole parent as a square,
        // cropping the longer side.
        arfBack.aspectMode = AspectRatioFitter.AspectMode.EnvelopeParent;
        arfBack.aspectRatio = 1f;
        imgBackground.sprite = nextLogoSprite;
    }
    #endregion
}
