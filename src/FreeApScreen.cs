/*
 * Shows three energy chests (a daily reward, a random chest and a calendar chest), each with a
 * server-supplied countdown, and lets the player open a chest that is ready, usually after a
 * rewarded video. Awake registers the static instance and subscribes to the game-data event, whose
 * handler loads artwork and hides the panel. LoadChestRewards fires three GET requests whose
 * callbacks store timers and set per-chest loaded flags, and Update counts those timers down every
 * frame. Click handlers disable native ad clicks, show popups or videos and call an open endpoint.
 * Its response updates energy and starts a coroutine chain that reloads chest state, animates the
 * chest and finally re-enables native ad clicks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using DG.Tweening;
using ThirdParty.Analytics;
using ThirdParty.Mediation;
using UnityEngine;
using UnityEngine.UI;

public class FreeApScreen : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Assigned in Awake, so it points at the most recently awakened instance; other screens reach
    /// this panel through it.
    /// </summary>
    public static FreeApScreen instance;

    [SerializeField]
    private Text dailyRewardAmountText;
    [SerializeField]
    private Text dailyRewardTimerText;
    [SerializeField]
    private Image dailyRewardChestImage;
    [SerializeField]
    private Text randomChestAmountText;
    [SerializeField]
    private Text randomeChestTimerText;
    [SerializeField]
    private Image randomChestImage;
    
    [SerializeField]
    private GameObject rewardPrefab;
    [SerializeField]
    private Transform rewardListConent;
    [SerializeField]
    private GameObject rewardPopup;
    [SerializeField]
    private GameObject chestParticle;

    public AspectRatioFitter bgRatio;
    public Image bg;
    public Image imgCharcter;

    [SerializeField]
    private Transform freeAppParent;

    [SerializeField]
    private Image calendarBg;

    [SerializeField]
    private Image calendarChestImage;

    [SerializeField]
    private Text txtCalendarRewardName, txtCalendarRewardAmount, txtCalendarRewardBonus, txtCalendarTimer;

    [SerializeField]
    private GameObject calendarRewardNormalPrefab, calendarRewardGrayPrefab;

    [SerializeField]
    private Transform calendarRewardParent;

    [Header("Gray Scaled Objects")]

    [SerializeField]
    private Image[] grayScaleImages;

    [SerializeField]
    private Text[] grayScaleTexts;

    /// <summary>
    /// Copies of the colors of grayScaleImages and grayScaleTexts, filled by InitGrayScaleColors in
    /// Awake in the same index order as the serialized arrays.
    /// </summary>
    private Color[] imageColors;
    private Color[] textColors;

    /// <summary>
    /// Seconds left until the daily reward can be opened. It is set from the server in
    /// _checkDailyReward and decremented in Update; zero or below means it is ready.
    /// </summary>
    private float dailyRewardTimer;
    /// <summary>
    /// Seconds left until the random chest can be opened, set in _LoadRandomChest and decremented
    /// in Update like the daily timer.
    /// </summary>
    private float randomChestTimer;

    /// <summary>
    /// Off-screen anchored position, 400 units below the resting spot. OpenFreeAppScreen slides Y
    /// to 0 from here and CloseClickEvent slides back to -400.
    /// </summary>
    private Vector2 hiddenPosition = new Vector2(0, -400f);
    /// <summary>
    /// Becomes true only after a successful daily-reward response, and Update and the click handler
    /// ignore the timer until then. OnDisable clears it so a reopened screen shows loading text
    /// instead of a stale countdown.
    /// </summary>
    private bool isDailyRewardLoaded;
    private bool isRandomChestLoaded;
    /// <summary>
    /// Set by LoadChestImages once game data has loaded; it gates every chest sprite swap in Update
    /// and in the calendar callback.
    /// </summary>
    private bool isChestImageLoaded;
    /// <summary>
    /// Written only through SetGrayScale from Update. While true, OpenSafeWinsClickEvent shows an
    /// error popup instead of opening the random chest.
    /// </summary>
    private bool currentGrayScale;
    private RectTransform rectTransform;

    /// <summary>
    /// True once the calendar callback has built the day list. LoadCalendarChest returns early
    /// while it is set, so ShowPreRewardAnimation clears it to force a refetch.
    /// </summary>
    private bool isCalendarChestLoaded;
    /// <summary>
    /// Assigned in the calendar callback before the logout and error checks, so it holds whatever
    /// payload the last response carried.
    /// </summary>
    private CalendarResponse.Payload calendarPayload;
    private float calendarTimer;
    /// <summary>
    /// Native ad created lazily by OpenFreeAppScreen and disposed in OnDisable. The `if
    /// (nativeAdGO)` checks use Unity's implicit bool, which is also false for a destroyed object.
    /// </summary>
    private GameObject nativeAdGO;

    public CanvasGroup canvasGroup;
    [SerializeField]
    private GameObject rewardAnimation;
    [SerializeField]
    private Image chestOpened;
    [SerializeField]
    private Image chestClosed;
    #endregion

    #region Initialization

    void Awake()
    {
        instance = this;
        // Cached for the slide tweens and the hidden-position resets.
        rectTransform = GetComponent<RectTransform>();

        // Subscribed in Awake, so the handler still runs while the panel is inactive later on.
        ActionEvents.OnLoadGameData += OnLoadGameData;
        
        // The panel starts hidden and is only shown through OpenFreeAppScreen.
        EnableDisableObject(false);
        // Colors are captured here, before anything can alter them.
        InitGrayScaleColors();
    }

    /// <summary>
    /// Runs when the panel is deactivated, for example by WaitAndDisable. It puts both countdown
    /// texts back to the loading text and clears their loaded flags, so Update shows no stale
    /// timers until the chests are reloaded. It also disposes the native ad so the next opening
    /// creates a fresh one.
    /// </summary>
    void OnDisable()
    {
        if (isDailyRewardLoaded && dailyRewardTimerText != null)
        {
            isDailyRewardLoaded = false;
            dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3", true);
        }

        if (isRandomChestLoaded && randomeChestTimerText != null)
        {
            isRandomChestLoaded = false;
            randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3", true);
        }

        if (nativeAdGO)
        {
            nativeAdGO.GetComponent<NativeAdView>().DisposeAd();
            nativeAdGO = null;
        }
    }

    /// <summary>
    /// Each frame, for every loaded chest, it writes the countdown text and then subtracts
    /// Time.deltaTime, so the text lags one frame behind the timer. Example: 3725.4 is truncated to
    /// 3725 and shown as "01:02:05". Once a timer reaches zero or below, the localized "OPEN" text
    /// is shown instead.
    /// </summary>
    private void Update()
    {
        if (isDailyRewardLoaded)
        {
            if (dailyRewardTimer > 0)
            {
                dailyRewardTimerText.text = ConvertSecondsToTimeString((int)dailyRewardTimer);
                dailyRewardTimer -= Time.deltaTime;

                // While the timer runs the "opened" sprite is shown, and "closed" once it is
                // ready. Resources.Load is called every frame in both branches.
                if (isChestImageLoaded)
                {
                    dailyRewardChestImage.sprite = Resources.Load<Sprite>("Default/opened");
                }
            }
            else
            {
                dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);

                if (isChestImageLoaded)
                {
                    dailyRewardChestImage.sprite = Resources.Load<Sprite>("Default/closed");
                }
            }
        }

        if (isRandomChestLoaded)
        {
            if (randomChestTimer > 0)
            {
                randomeChestTimerText.text = ConvertSecondsToTimeString((int)randomChestTimer);
                randomChestTimer -= Time.deltaTime;

                if (isChestImageLoaded)
                {
                    randomChestImage.sprite = Resources.Load<Sprite>("Default/opened");
                }
            }
            else
            {
                randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);

                if (isChestImageLoaded)
                {
                    randomChestImage.sprite = Resources.Load<Sprite>("Default/closed");
                }

                // The gray-scale flag only changes in this branch, where the random chest is
                // ready. It turns true when the calendar chest is loaded and ready too, which
                // makes a random-chest click show the error popup.
                if (isCalendarChestLoaded && calendarTimer <= 0)
                {
                    SetGrayScale(true);
                }
                else
                {
                    SetGrayScale(false);
                }
            }
        }

        if (isCalendarChestLoaded)
        {
            if (calendarTimer > 0)
            {
                txtCalendarTimer.text = ConvertSecondsToTimeString((int)calendarTimer);
                calendarTimer -= Time.deltaTime;
            }
            else
            {
                txtCalendarTimer.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
            }
        }

        // Unity also reports the Android back button as KeyCode.Escape, so either input closes the
        // panel.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseClickEvent();
        }
    }

    #endregion

    #region Actions

    /// <summary>
    /// Toggles the whole GameObject; deactivating it stops Update and triggers OnDisable.
    /// </summary>
    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    /// <summary>
    /// Runs on the game-data event. It activates the panel for setup, loads the background and
    /// sizes it by texture width over height (1920x1080 gives about 1.778), then parks the panel at
    /// hiddenPosition and hides it. If a sprite fails to load, its aspect ratio is left unchanged.
    /// </summary>
    void OnLoadGameData()
    {
        EnableDisableObject(true);
        bg.sprite = Resources.Load<Sprite>("Default/chapter-background");

        if (bg.sprite != null)
        {
            bgRatio.aspectRatio = (float)bg.sprite.texture.width / bg.sprite.texture.height;
        }

        imgCharcter.sprite = Resources.Load<Sprite>("Default/npc-default");

        // Calendar background set
        calendarBg.sprite = bg.sprite;
        if (calendarBg.sprite != null)
        {
            // The calendar background gets its own AspectRatioFitter, set from the same texture
            // ratio.
            calendarBg.GetComponent<AspectRatioFitter>().aspectRatio = (float)calendarBg.sprite.texture.width / calendarBg.sprite.texture.height;
        }

        // Resetting here makes OpenFreeAppScreen's slide start from below.
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
        // Runs last, after the panel is hidden; it does not depend on the panel being active.
        LoadChestImages();
    }

    /// <summary>
    /// Starts three independent requests. Their callbacks may arrive in any order and each sets
    /// only its own chest state.
    /// </summary>
    public void LoadChestRewards()
    {
        LoadRandomChest();
        LoadCalendarChest();
        LoadDailyReward();
    }

    /// <summary>
    /// Covers both arrival orders for the calendar chest sprite. If the calendar response came
    /// first, the sprite is set here; otherwise the calendar callback sets it, since
    /// isChestImageLoaded is already true.
    /// </summary>
    void LoadChestImages()
    {
        isChestImageLoaded = true;

        chestOpened.sprite = Resources.Load<Sprite>("Default/opened");
        chestClosed.sprite = Resources.Load<Sprite>("Default/closed");

        if (isCalendarChestLoaded)
        {
            if (calendarPayload.current.completed)
            {
                calendarChestImage.sprite = Resources.Load<Sprite>("Default/opened");
            }
            else
            {
                calendarChestImage.sprite = Resources.Load<Sprite>("Default/closed");
            }
        }
    }

    /// <summary>
    /// The amount comes from local config, while the countdown comes from the server through
    /// _checkDailyReward.
    /// </summary>
    void LoadDailyReward()
    {
        // Set daily reward amount
        dailyRewardAmountText.text = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.player.energy.daily.ToString();

        _checkDailyReward();
    }

    /// <summary>
    /// The exact amount is shown only when min equals max: min 5 and max 5 shows "5", while min 5
    /// and max 10 shows "???".
    /// </summary>
    void LoadRandomChest()
    {
        int randomEnergyAmountMin = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.energy.amount.min;
        int randomEnergyAmountMax = GameManager.instance.getGameData().GetBigConfig().payload.game.ux.plugins.gatcha.rewards.energy.amount.max;

        if (randomEnergyAmountMin == randomEnergyAmountMax)
        {
            randomChestAmountText.text = randomEnergyAmountMax.ToString();
        }
        else
        {
            randomChestAmountText.text = "???";
        }

        _LoadRandomChest();
    }

    /// <summary>
    /// Fetches the calendar only while isCalendarChestLoaded is false. The flag is set at the very
    /// end of a successful callback, so a logout or error response leaves it false and the next
    /// call retries.
    /// </summary>
    void LoadCalendarChest()
    {
        if (isCalendarChestLoaded)
        {
            return;
        }

        // Built the same way as the other requests in this class: GET with the auth headers from
        // game data.
        CSRequestHelper request = new CSRequestHelper
        {
            Uri = RestApi.GetAPI_GetCalendarData(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(request, (response) => 
        {
            CalendarResponse.RootObject obj = JsonUtility.FromJson<CalendarResponse.RootObject>(response);
            calendarPayload = obj.payload;

            if (GameManager.instance.Response_IsLoggedOut(obj))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(obj))
            {
                GameManager.instance.Response_ShowErrors("GetAPI_GetCalendarData", obj, true);
                return;
            }

            calendarTimer = calendarPayload.timer;

            txtCalendarRewardName.text = calendarPayload.current.name;
            txtCalendarRewardAmount.text = calendarPayload.current.reward.ToString();
            txtCalendarRewardBonus.text = calendarPayload.current.bonus.ToString();
            // Hides the bonus row, two levels above the bonus text, when the bonus is zero.
            txtCalendarRewardBonus.transform.parent.parent.gameObject.SetActive(calendarPayload.current.bonus != 0);

            if (isChestImageLoaded)
            {
                if (calendarPayload.current.completed)
                {
                    calendarChestImage.sprite = Resources.Load<Sprite>("Default/opened");
                }
                else
                {
                    calendarChestImage.sprite = Resources.Load<Sprite>("Default/closed");
                }
            }
            
            // Old day entries are removed before the list is rebuilt, so refetches do not
            // duplicate days.
            if (calendarRewardParent.childCount > 0)
            {
                RemoveAllChildren(calendarRewardParent);
            }

            for (int i = 0; i < calendarPayload.calendar.Count; i++)
            {
                // Completed days use the gray prefab and the rest use the normal prefab; both are
                // initialized with the same name and reward.
                if (calendarPayload.calendar[i].completed)
                {
                    GameObject go = Utils.Instantiate(calendarRewardGrayPrefab);
                    go.transform.SetParent(calendarRewardParent);
                    // SetParent keeps world transforms by default, so scale and position are reset
                    // to fit the layout parent.
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    go.GetComponent<CalendarRewardView>().Init(calendarPayload.calendar[i].name, calendarPayload.calendar[i].reward);
                }
                else
                {
                    GameObject go = Utils.Instantiate(calendarRewardNormalPrefab);
                    go.transform.SetParent(calendarRewardParent);
                    go.transform.localScale = Vector3.one;
                    go.transform.localPosition = Vector3.zero;
                    go.GetComponent<CalendarRewardView>().Init(calendarPayload.calendar[i].name, calendarPayload.calendar[i].reward);
                }
            }

            isCalendarChestLoaded = true;

        }, true);
    }

    /// <summary>
    /// On success it stores the timer and sets isDailyRewardLoaded. If the timer is already zero or
    /// below, it raises ChestRewardIsAvailable and shows the "OPEN" text at once, without waiting
    /// for Update.
    /// </summary>
    void _checkDailyReward()
    {
        CSRequestHelper request = new CSRequestHelper
        {
            Uri = RestApi.getAPI_checkDailyReward(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(request, (response) => 
        {
            DailyRewardResponse.Timer.RootObject obj = JsonUtility.FromJson<DailyRewardResponse.Timer.RootObject>(response);

            if (GameManager.instance.Response_IsLoggedOut(obj))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(obj))
            {
                GameManager.instance.Response_ShowErrors("getAPI_checkDailyReward", obj, true);
                return;
            }

            dailyRewardTimer = obj.payload.timer;
            isDailyRewardLoaded = true;

            if (obj.payload.timer <= 0)
            {
                ActionEvents.ChestRewardIsAvailable();
                dailyRewardTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
            }
        }, true);
    }

    /// <summary>
    /// Same flow as the daily check, for the random chest. A response that parses to null is passed
    /// to Response_ErrorRetry with a callback that re-runs this method.
    /// </summary>
    void _LoadRandomChest()
    {
        CSRequestHelper request = new CSRequestHelper
        {
            Uri = RestApi.getAPI_checkRandomChest(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(request, (response) => 
        {
            RandomChestResponse.Timer.RootObject obj = JsonUtility.FromJson<RandomChestResponse.Timer.RootObject>(response);

            if (obj == null)
            {
                GameManager.instance.Response_ErrorRetry(0, () => 
                {
                    _LoadRandomChest();
                });
                return;
            }

            if (GameManager.instance.Response_IsLoggedOut(obj))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(obj))
            {
                GameManager.instance.Response_ShowErrors("getAPI_checkRandomChest", obj, true);
                return;
            }

            randomChestTimer = obj.payload.timer;
            isRandomChestLoaded = true;

            if (obj.payload.timer <= 0)
            {
                ActionEvents.ChestRewardIsAvailable();
                randomeChestTimerText.text = LocalizationManager.SharedInstance.GetValueForKey("OPEN", true);
            }
        }, true);
    }

    /// <summary>
    /// Acts only when the calendar data is loaded and its timer has run out. Native ad clicks are
    /// disabled while the popup is up.
    /// </summary>
    public void ClaimCalendarChestClickEvent()
    {
        if (isCalendarChestLoaded && calendarTimer <= 0)
        {
            if (nativeAdGO)
            {
                nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
            }

            // Fills the "{{ amount }}" placeholder with the payload's rewardVideo value.
            string content = LocalizationManager.SharedInstance.GetValueForKey("WATCH_REWARD_VIDEO_TEXT", false).Replace("{{ amount }}", calendarPayload.rewardVideo.ToString());
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("WATCH_VIDEO", false), content, (button) =>
            {
                switch (button)
                {
                    case PopupScreen.DIALOG_OK: // Watch video
                        // These are the daily-reward handlers, so a fully watched video leads to
                        // _connectRewards(true). If ShowRewardedVideo returns false, the close
                        // handler runs at once to unsubscribe them and re-enable ad clicks.
                        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely += OnRewardedVideoForDailyRewardCompleted;
                        MediationManager.SharedInstance.OnRewardedVideoClosed += HandleOnRewardedVideoClosedDailyReward;

                        if (!MediationManager.SharedInstance.ShowRewardedVideo(GameManager.instance.getGameData().GetUserId().ToString(), "open_calendar_reward_chest"))
                            HandleOnRewardedVideoClosedDailyReward();
                        AnalyticsManager.SharedInstance.TrackContentEvent("open_calendar_reward_chest", "[\"rewardVideo\":true]");
                        break;
                    case PopupScreen.DIALOG_NO: // No

                        // Declining the video still opens the reward, through
                        // _connectRewards(false).
                        _connectRewards(false);
                        AnalyticsManager.SharedInstance.TrackContentEvent("open_calendar_reward_chest", "[\"rewardVideo\":false]");
                        break;
                }
            }, false, true);
        }
    }

    /// <summary>
    /// Re-enables native ad clicks, undoing the disabling done before popups.
    /// </summary>
    void PopupCallback()
    {
        if (nativeAdGO)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
        }
    }

    /// <summary>
    /// The gray-scale check comes first, so a set flag blocks the random chest even when its own
    /// timer is ready.
    /// </summary>
    public void OpenSafeWinsClickEvent()
    {
        if (currentGrayScale)
        {
            if (nativeAdGO)
            {
                nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
            }

            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("RANDOM_CHEST_ERROR_TITLE", false), LocalizationManager.SharedInstance.GetValueForKey("RANDOM_CHEST_ERROR_BODY", false), this, true, true);
            return;
        }

        if (isRandomChestLoaded && randomChestTimer <= 0)
        {
            // Handlers are subscribed before ShowRewardedVideo, so no mediation event can be
            // missed.
            MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely += OnRewardedVideoForRandomChestCompleted;
            MediationManager.SharedInstance.OnRewardedVideoClosed += HandleOnRewardedVideoClosedRandomChest;

            if (nativeAdGO) {
                nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
            }

            bool isVideoLoaded = MediationManager.SharedInstance.ShowRewardedVideo(GameManager.instance.getGameData().GetUserId().ToString(), "open_random_chest");
            // When no video could be shown, both handlers are removed and a popup explains it;
            // closing that popup re-enables native ad clicks.
            if (!isVideoLoaded)
            {
                MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
                MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedRandomChest;

                PopupScreen.instance.DisplayPopupClickEvent(
                    LocalizationManager.SharedInstance.GetValueForKey("NO_VIDEO_ADS_TITLE", false),
                    LocalizationManager.SharedInstance.GetValueForKey("NO_VIDEO_ADS_BODY", false),
                    (button) =>
                    {
                        if (nativeAdGO)
                        {
                            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
                        }
                    },
                    true,
                    true
                );
            }

            // Tracked whenever the chest was ready, whether or not a video was shown.
            AnalyticsManager.SharedInstance.TrackContentEvent("open_random_chest", string.Empty);
        }
    }

    /// <summary>
    /// Same pattern as the calendar click. It requires a loaded daily timer at zero or below,
    /// offers a video through a popup, and falls back to _connectRewards(false) if the player
    /// declines.
    /// </summary>
    public void OpenDailyEarningClickEvent()
    {
        if (isDailyRewardLoaded && dailyRewardTimer <= 0)
        {
            if (nativeAdGO)
            {
                nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(false);
            }

            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("WATCH_VIDEO", false), LocalizationManager.SharedInstance.GetValueForKey("REWARD_VIDEO_TEXT", false), (button) =>
            {
                switch (button)
                {
                    case PopupScreen.DIALOG_OK: // Watch video
                        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely += OnRewardedVideoForDailyRewardCompleted;
                        MediationManager.SharedInstance.OnRewardedVideoClosed += HandleOnRewardedVideoClosedDailyReward;

                        if (!MediationManager.SharedInstance.ShowRewardedVideo(GameManager.instance.getGameData().GetUserId().ToString(), "open_daily_reward_chest"))
                            HandleOnRewardedVideoClosedDailyReward();
                        AnalyticsManager.SharedInstance.TrackContentEvent("open_daily_reward_chest", "[\"rewardVideo\":true]");
                        break;
                    case PopupScreen.DIALOG_NO: // No
                        _connectRewards(false);
                        AnalyticsManager.SharedInstance.TrackContentEvent("open_daily_reward_chest", "[\"rewardVideo\":false]");
                        break;
                }
            }, false, true);
        }
    }
    
    /// <summary>
    /// Both handlers are removed first, so one video completion sends one open request and the
    /// later close event does not run HandleOnRewardedVideoClosedDailyReward.
    /// </summary>
    private void OnRewardedVideoForDailyRewardCompleted()
    {
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForDailyRewardCompleted;
        MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedDailyReward;

        _connectRewards(true);
    }

    /// <summary>
    /// Opens the daily reward for the current avatar, passing whether a video was watched. The
    /// loading panel is shown before the request and hidden first in the callback, so it goes away
    /// even on logout or error responses.
    /// </summary>
    void _connectRewards(bool isVideoWatched)
    {
        int avatarId = GameManager.instance.getGameData().GetAvatarId();

        CSRequestHelper request = new CSRequestHelper
        {
            Uri = RestApi.getAPI_openDailyReward(avatarId, isVideoWatched),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };
        LoadingPanel.instance.EnableDisableObject(true, false);

        ClientServerManager.SendServerCall<string>(request, (response) => 
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            RandomChestResponse.Open.RootObject obj = JsonUtility.FromJson<RandomChestResponse.Open.RootObject>(response);

            if (GameManager.instance.Response_IsLoggedOut(obj))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(obj))
            {
                GameManager.instance.Response_ShowErrors("getAPI_openDailyReward", obj, true);
                return;
            }

            // On success, energy and ads session data are updated before the animation. A null
            // item list selects the single-reward path in ShowPreRewardAnimation, with
            // payload.energy as the amount.
            GameManager.instance.getGameData().UpdateEnergyInfo(obj.session.avatar.energy_daily, obj.session.avatar.energy_premium);
            GameManager.instance.UpdateSessionAdsData(obj.session.ads);

            StartCoroutine(ShowPreRewardAnimation(null,obj.payload.energy));
        }, true);

        // Sent when the request is made, for either value of isVideoWatched.
        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Daily Reward Chest Open (Video).");
    }

    /// <summary>
    /// The loading panel is shown here and hidden by _RewardOpenBox's callback.
    /// </summary>
    private void OnRewardedVideoForRandomChestCompleted()
    {
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
        MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedRandomChest;

        LoadingPanel.instance.EnableDisableObject(true, false);
        _RewardOpenBox();
    }

    /// <summary>
    /// Opens the random chest and passes the returned item list to the animation. A non-null list
    /// selects the per-item reward path.
    /// </summary>
    void _RewardOpenBox()
    {
        CSRequestHelper request = new CSRequestHelper
        {
            Uri = RestApi.getAPI_openRandomChest(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };

        ClientServerManager.SendServerCall<string>(request, (response) => 
        {
            LoadingPanel.instance.EnableDisableObject(false, false);
            RandomChestResponse.Open.RootObject obj = JsonUtility.FromJson<RandomChestResponse.Open.RootObject>(response);

            if (GameManager.instance.Response_IsLoggedOut(obj))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(obj))
            {
                GameManager.instance.Response_ShowErrors("getAPI_openRandomChest", obj, true);
                return;
            }

            GameManager.instance.getGameData().UpdateEnergyInfo(obj.session.avatar.energy_daily, obj.session.avatar.energy_premium);
            GameManager.instance.UpdateSessionAdsData(obj.session.ads);
                        
            StartCoroutine(ShowPreRewardAnimation(obj.payload.items));
        }, true);

        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Random Chest Open (Video)");
    }

    /// <summary>
    /// Unsubscribes both handlers. If the video completed first, they were already removed;
    /// removing a delegate that is not subscribed does nothing in C#.
    /// </summary>
    private void HandleOnRewardedVideoClosedRandomChest()
    {
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForRandomChestCompleted;
        MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedRandomChest;

        if (nativeAdGO) {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
        }
    }

    /// <summary>
    /// Same cleanup as the random-chest close handler, but for the daily handlers; it is also
    /// called directly when no video could be shown.
    /// </summary>
    private void HandleOnRewardedVideoClosedDailyReward()
    {
        MediationManager.SharedInstance.OnRewardedVideoWatchedCompletely -= OnRewardedVideoForDailyRewardCompleted;
        MediationManager.SharedInstance.OnRewardedVideoClosed -= HandleOnRewardedVideoClosedDailyReward;

        if (nativeAdGO)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
        }
    }

    #endregion

    #region Utils

    /// <summary>
    /// Creates the native ad only on the first opening after a dispose, then fades in from alpha 0
    /// while sliding up. Both 0.3 second tweens run at the same time.
    /// </summary>
    public void OpenFreeAppScreen()
    {
        if (nativeAdGO == null)
        {
            GameObject nativeAdPrefab = Resources.Load<GameObject>("Prefabs/NativeAds/NativeAd-FreePA");
            nativeAdGO = Utils.CreateNativeAd(nativeAdPrefab, freeAppParent, 2);
            UpdateNativeAdColors();
        }

        canvasGroup.alpha = 0;
        EnableDisableObject(true);
        rectTransform.DOAnchorPosY(0f, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(1f, 0.3f);

        AnalyticsManager.SharedInstance.TrackContentEvent("free_pa", string.Empty);
    }

    void UpdateNativeAdColors()
    {
        CustomizeUI[] customUIComponents = nativeAdGO.GetComponentsInChildren<CustomizeUI>();
        foreach (var f in customUIComponents)
        {
            f.UpdateColors();
        }
    }

    /// <summary>
    /// Plays the click sound, brings the chapter screen back, and starts the slide (0.3 s) and fade
    /// (0.4 s). The interstitial follows at 0.5 s and deactivation at 0.75 s, after both tweens
    /// finish. Invoke looks methods up by their name strings, so renaming those methods means
    /// updating the strings.
    /// </summary>
    public void CloseClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        ChapterScreen.instance.EnableDisableObject(true);
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", .15f);

        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
        canvasGroup.DOFade(0f, 0.4f);
        Invoke("ShowAdWithDelay", .5f);
        Invoke("WaitAndDisable", 0.75f);
        PromoteGame.instance.DisplayPromoteData();
    }
    
    /// <summary>
    /// Called by Invoke from CloseClickEvent, after the close tweens have mostly finished.
    /// </summary>
    void ShowAdWithDelay()
    {
        MediationManager.SharedInstance.ShowInterstitial(GameManager.instance.getGameData().GetUserId().ToString(), "Free PA Screen");
        AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "At Free PA Screen (Interstitial)");
    }

    /// <summary>
    /// Deactivation triggers OnDisable, which disposes the native ad and clears the loaded timers.
    /// The position is then snapped back to hiddenPosition for the next opening.
    /// </summary>
    void WaitAndDisable()
    {
        EnableDisableObject(false);
        rectTransform.anchoredPosition = hiddenPosition;
    }

    /// <summary>
    /// Formats a second count as two-digit hours, minutes and seconds taken from the TimeSpan; for
    /// example, 3725 becomes "01:02:05".
    /// </summary>
    string ConvertSecondsToTimeString(int seconds)
    {
        TimeSpan t = TimeSpan.FromSeconds(seconds);

        return string.Format("{0:D2}:{1:D2}:{2:D2}",
                        t.Hours,
                        t.Minutes,
                        t.Seconds);
    }

    /// <summary>
    /// Both color arrays are sized from the serialized arrays and filled in the same index order.
    /// </summary>
    void InitGrayScaleColors()
    {
        imageColors = new Color[grayScaleImages.Length];
        textColors = new Color[grayScaleTexts.Length];

        for (int i = 0; i < imageColors.Length; i++)
        {
            imageColors[i] = grayScaleImages[i].color;
        }

        for (int i = 0; i < textColors.Length; i++)
        {
            textColors[i] = grayScaleTexts[i].color;
        }
    }

    /// <summary>
    /// Only stores the flag, which OpenSafeWinsClickEvent reads.
    /// </summary>
    void SetGrayScale(bool value)
    {
        if (currentGrayScale != value)
        {
            currentGrayScale = value;
        }
    }

    /// <summary>
    /// A null item list means a daily or calendar open. In that case it clears the calendar flag so
    /// LoadCalendarChest refetches, and reloads the daily reward; otherwise it reloads the random
    /// chest. Reloads start before the animation, so timers refresh while it plays. Timeline: the
    /// closed chest scales to 1 over 0.75 s; at 1 s it fades out, 0.35 s later the opened chest
    /// fades in, 1.5 s later the opened chest moves down 35, and 0.85 s after that rewards start,
    /// about 3.7 s in.
    /// </summary>
    IEnumerator ShowPreRewardAnimation(List<RandomChestResponse.Open.Item> itemList,int points = 0)
    {
        chestParticle.SetActive(true);

        if(itemList == null)
        {
            isCalendarChestLoaded = false;
            LoadCalendarChest();
            LoadDailyReward();
        }
        else
        {
            LoadRandomChest();
        }
        // The opened chest starts transparent so the cross-fade can bring it in.
        chestOpened.canvasRenderer.SetAlpha(0f);
        rewardAnimation.SetActive(true);

        iTween.ScaleTo(chestClosed.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.75f,"islocal",true));

        yield return new WaitForSeconds(1f);
        chestClosed.GetComponent<Image>().CrossFadeAlpha(0f, 0.75f, false);
        yield return new WaitForSeconds(.35f);
        chestOpened.GetComponent<Image>().CrossFadeAlpha(1f, 0.85f, false);

        yield return new WaitForSeconds(1.5f);
        iTween.MoveBy(chestOpened.gameObject, iTween.Hash("y", -35, "time", 0.75f, "islocal", true));
        
        yield return new WaitForSeconds(0.85f);
        StartCoroutine(ShowRewardAnimation(itemList,points));     
    }

    /// <summary>
    /// Shows one reward view per item, 2.25 s apart, so three items take 6.75 s. With a null list
    /// it shows a single view with the energy points and a fixed icon key. Views are parented under
    /// rewardAnimation, which ResetAnim hides.
    /// </summary>
    IEnumerator ShowRewardAnimation(List<RandomChestResponse.Open.Item> itemList,int points)
    {
        if(itemList != null)
        {
            for (int i = 0; i < itemList.Count; i++)
            {
                GameObject go = Instantiate(rewardPrefab, rewardAnimation.transform);

                go.transform.localScale = Vector3.one;
                go.transform.position = Vector3.zero;
                go.transform.localPosition = Vector3.zero;
                // Each view is named after its index; the single daily view is named "0" to match.
                go.transform.name = i.ToString();
                go.GetComponent<RandomRewardView>().InitReward(itemList[i].asset, itemList[i].value, itemList[i].type + " " + itemList[i].energyType);

                yield return new WaitForSeconds(2.25f);

            }
        }
        else
        {
            GameObject go = Instantiate(rewardPrefab, rewardAnimation.transform);

            go.transform.localScale = Vector3.one;
            go.transform.position = Vector3.zero;
            go.transform.localPosition = Vector3.zero;
            go.transform.name = "0";

            go.GetComponent<RandomRewardView>().InitReward(string.Empty, points, "daily_chest_reward_icon");
            yield return new WaitForSeconds(2.25f);

        }

        StartCoroutine(ShowPostRewardAnimation());
    }

    /// <summary>
    /// Reverses the opening: the opened chest moves back up 35 and fades out, and the closed chest
    /// fades in. After 1 s the closed chest shrinks to 0.01 over 0.25 s, and ResetAnim runs 0.1 s
    /// later.
    /// </summary>
    IEnumerator ShowPostRewardAnimation()
    {
        iTween.MoveBy(chestOpened.gameObject, iTween.Hash("y", 35, "time", 0.75f, "islocal", true));
        yield return new WaitForSeconds(.85f);
        chestOpened.CrossFadeAlpha(0f, 0.75f, false);
        yield return new WaitForSeconds(.35f);

        chestClosed.CrossFadeAlpha(1, 0.85f, false);

        yield return new WaitForSeconds(1f);
        iTween.ScaleTo(chestClosed.gameObject, iTween.Hash("scale", Vector3.one * 0.01f, "time", 0.25f, "islocal", true));
        yield return new WaitForSeconds(0.1f);
        ResetAnim();
    }

    /// <summary>
    /// Hides the reward container and particles, snaps the opened chest back to its local origin
    /// and re-enables the native ad clicks that the click handlers disabled.
    /// </summary>
    void ResetAnim()
    {
        rewardAnimation.SetActive(false);
        chestOpened.transform.localPosition = Vector3.zero;
        chestParticle.SetActive(false);
        if (nativeAdGO)
        {
            nativeAdGO.GetComponent<NativeAdView>().EnableDisableAdClicks(true);
        }
    }

    /// <summary>
    /// The child count is read once before the loop. Unity's Destroy takes effect at the end of the
    /// frame, so GetChild(i) indices stay valid while the loop runs.
    /// </summary>
    void RemoveAllChildren(Transform parent)
    {
        int count = parent.childCount;
        for (int i = 0; i < count; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }
    }

    #endregion
}
