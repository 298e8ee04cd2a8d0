/*
 * Runs the chapter home screen: it requests the chapter list, fills season rows and the top panel,
 * and starts the current chapter on Play or automatically. CustomInit clears old rows, records the
 * autostart choice and sends the list request; its callback either enters the chapter or builds
 * the view, and a delayed Enable shows the screen, fixes layouts and loads chest rewards. Static
 * fields share the instance, the current chapter id, the UI canvas and whether a child screen such
 * as menu or settings is open, which gates the back key.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class ChapterScreen : MonoBehaviour {
    /// <summary>
    /// currentChapterId is replaced by each chapter-list response and again by the chapter-start
    /// response; canvas is read by other screens for their off-screen positions.
    /// </summary>
    public static ChapterScreen instance = null;
    public static int currentChapterId = 0;
	public static RectTransform canvas;

	/// <summary>
	/// Read by the next chapter-list response and reset to false there, so an autostart applies
	/// once per CustomInit(1).
	/// </summary>
	public bool initParamAutostartChapter = false;
    [SerializeField]
    private Image chestImage;
    public GameObject chestAnimation;

    public Image imgBGTopPanel;
    public Image logo;

    public Image imgCharcterTopPanel;
    public Text txtChapterDesc1TopPanel;
    public Text txtChapterDesc2TopPanel;

    public AspectRatioFitter bgRatio; 

    public GameObject chapterObject;
    public Transform chapterObjectParent;

    [HideInInspector]
    public ChaptersGroupResponse.Chapter currentChapterData;
    private List<ChaptersGroupResponse.Items> itemsData = new List<ChaptersGroupResponse.Items>();
    /// <summary>
    /// Spawned season rows, kept so ClearCurrentData can clear and destroy them.
    /// </summary>
    private List<GameObject> seasonsList = new List<GameObject>();

    public Button btnPlay;
    public Button btnCompleted;

    /// <summary>
    /// True while menu or settings is open over this screen, which makes the back key do nothing
    /// here; set false by UpdateOpenChildObject and on logout.
    /// </summary>
    public static bool isOpenChildObject;

    private void Awake()
    {
		instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
		ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        ActionEvents.OnChestRewardAvailable += HandleOnChestRewardAvailable;

        // Requires a GameObject named UICanvas in the scene when this wakes.
        canvas = GameObject.Find("UICanvas").transform.GetComponent<RectTransform>();

        EnableDisableObject(false);
    }

    private void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
        ActionEvents.OnLogoutPlayer -= OnLogoutPlayer;
        ActionEvents.OnChestRewardAvailable -= HandleOnChestRewardAvailable;
    }

    /// <summary>
    /// Puts the top-panel character back at its anchored start each time the screen is shown.
    /// </summary>
    private void OnEnable() {
        imgCharcterTopPanel.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-155, 53, 0);
    }

    public void EnableDisableObject(bool value)
    {
		this.gameObject.SetActive(value);

        // The rate prompt check runs only when showing, not when hiding.
        if (value) {
            RateUs.SharedInstance.ShowRateUsOnDayBasis();
        }
	}

    private void OnLoadGameData()
	{
        //Loading Background image
        imgBGTopPanel.sprite = Resources.Load<Sprite>("Default/chapter-background");
        if (imgBGTopPanel.sprite != null)
        {
            // The float cast keeps the ratio fractional; a 1920x1080 texture gives about 1.78.
            bgRatio.aspectRatio = (float)imgBGTopPanel.sprite.texture.width / imgBGTopPanel.sprite.texture.height;
        }

        //Loading Logo image
        logo.sprite = Resources.Load<Sprite>("Default/logo");
        if (logo.sprite != null)
        {
            logo.GetComponent<AspectRatioFitter>().aspectRatio = (float)logo.sprite.texture.width / logo.sprite.texture.height;
        }

        //Loading TopPanel NPC
        imgCharcterTopPanel.sprite = Resources.Load<Sprite>("Default/npc-default");

        //Loading chest images
        chestImage.sprite = Resources.Load<Sprite>("Default/closed");
    }

    private void OnLogoutPlayer()
    {
        ClearCurrentData();
        ChapterScreen.isOpenChildObject = false;
    }

    public void BuildChaptersPageView()
    {
        LoadingPanel.instance.EnableDisableObject(true);

        CSRequestHelper requestHelper = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_GetChaptersGroupList(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
        };

        ClientServerManager.SendServerCall<string>(requestHelper, (string response) =>
        {
            ChaptersGroupResponse.RootObject chaptersResponse = JsonUtility.FromJson<ChaptersGroupResponse.RootObject>(response);

            // A logged-out response ends the callback with no screen changes; an error response
            // shows the errors and also stops.
            if (GameManager.instance.Response_IsLoggedOut(chaptersResponse))
            {
                return;
            }
            if (GameManager.instance.Response_HasErrors(chaptersResponse))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetChaptersGroupList", chaptersResponse);
                return;
            }

            currentChapterId = chaptersResponse.payload.chapter.id;
            itemsData = chaptersResponse.payload.items;
            currentChapterData = chaptersResponse.payload.chapter;

            // Energy and ads come from the session block of the same response.
            GameManager.instance.getGameData().UpdateEnergyInfo(chaptersResponse.session.avatar.energy_daily, chaptersResponse.session.avatar.energy_premium);
            GameManager.instance.UpdateSessionAdsData(chaptersResponse.session.ads);

            //Check if we need to automatically start the chapter
            if (this.initParamAutostartChapter && !currentChapterData.completed)
            {
                // Autostart skips building the rows; a completed chapter falls through to the
                // normal view even when autostart was requested.
                _EnterCurrentChapter();
            }
            else
            {
				PromoteGame.instance.DisplayPromoteData(chaptersResponse.payload.promote);
				DisplayMiddlePanelData();
            }

            initParamAutostartChapter = false;
            // Enable turns the splash background off again, but the autostart path never schedules
            // Enable.
            LoadingPanel.instance.EnableSplashBackground(true);
        });
    }

    public void MenuButtonClickEvent()
    {
        ChapterScreen.isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MenuScreen.instance.OpenMenuScreen();
    }

    public void SettingsButtonClickEvent()
    {
        ChapterScreen.isOpenChildObject = true;
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SettingsScreen.instance.OpenSettingsScreen();
    }

    public void PlayButtonClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        _EnterCurrentChapter();
    }

    private void _EnterCurrentChapter()
    {
        CSRequestHelper requestHelper = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_ChapterStart(currentChapterId),
            Method = "PUT",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
        };

        ClientServerManager.SendServerCall<string>(requestHelper, (string response) =>
        {
            ChapterDataResponse.RootObject chapterData = JsonUtility.FromJson<ChapterDataResponse.RootObject>(response);

            if (GameManager.instance.Response_IsLoggedOut(chapterData))
            {
                return;
            }
            if (GameManager.instance.Response_HasErrors(chapterData))
            {
                GameManager.instance.Response_ShowErrors("getAPI_ChapterStart", chapterData);
                return;
            }

            // The id from the start response's session replaces the one from the list;
            // StartChapter pairs it with the slug and title kept from the list.
            currentChapterId = chapterData.session.avatar.chapter_id;
            StartChapter();
        });
    }

    private void StartChapter()
    {
        GameManager.instance.SwitchTo(GameState.BUILD, currentChapterId, currentChapterData.slug, currentChapterData.title);
        AudioManager.SharedInstance.PlayGamePlayMusic(true);
    }

    public void DisplayMiddlePanelData()
    {
        // One spawned row per item group, each filled before it is parented.
        for (int i = 0; i < itemsData.Count; i++)
        {
            GameObject newSeasonObject = Spawner.Spawn("SeasonData");

            DisplaySeason ds = newSeasonObject.GetComponent<DisplaySeason>();
            ds.DisplaySeasonData(itemsData[i].groupName, itemsData[i].items);

            newSeasonObject.transform.SetParent(chapterObjectParent);
            // SetParent keeps the world transform by default, so scale and position are reset to
            // fit the new parent.
            newSeasonObject.transform.localScale = new Vector2(1, 1);
            newSeasonObject.transform.localPosition = Vector3.zero;

            seasonsList.Add(newSeasonObject);
        }

		// Places the promote block at sibling index 1, right after the first child.
		PromoteGame.instance.transform.SetSiblingIndex (1);
        CurrentChapterDataDisplay();
        // 0.25 s passes before the screen is shown and its layouts recomputed.
        this.Invoke("Enable", 0.25f);
    }

    /// <summary>
    /// Forces an immediate rebuild: canvases update, sizes and positions are recalculated, and
    /// toggling enabled marks the group dirty for another pass.
    /// </summary>
    private void ForceVerticalLayoutGroupToRecalc(VerticalLayoutGroup vlg)
    {
        Canvas.ForceUpdateCanvases();
        vlg.CalculateLayoutInputHorizontal();
        vlg.CalculateLayoutInputVertical();

        vlg.SetLayoutHorizontal();
        vlg.SetLayoutVertical();
        vlg.enabled = false;
        vlg.enabled = true;
    }

    private void Enable()
    {
		PromoteGame.instance.EnableDisableObject (true);
        EnableDisableObject(true);
        LoadingPanel.instance.EnableSplashBackground(false);
        LoadingPanel.instance.EnableDisableObject(false);
		
		//Recalculate Vertical Layouts
        VerticalLayoutGroup vlg = chapterObjectParent.GetComponent<VerticalLayoutGroup>();
		ForceVerticalLayoutGroupToRecalc (vlg);
        VerticalLayoutGroup vlgParent = chapterObjectParent.transform.parent.GetComponent<VerticalLayoutGroup>();
		ForceVerticalLayoutGroupToRecalc (vlgParent);

		FreeApScreen.instance.LoadChestRewards();
    }

    //Loading Chapter Data
    public void CurrentChapterDataDisplay()
    {
        string description = LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_SLUG");
        // Fills the localized template; a value "Chapter {{ slug }}" with slug "4" becomes
        // "Chapter 4". The placeholder must match exactly, spaces included.
        description = description.Replace("{{ slug }}", currentChapterData.slug);
        txtChapterDesc1TopPanel.text = description;
        txtChapterDesc2TopPanel.text = "" + currentChapterData.title;

        // Exactly one of Play and Completed is shown.
        if (currentChapterData.completed)
        {
            btnPlay.gameObject.SetActive(false);
            btnCompleted.gameObject.SetActive(true);
        }
        else
        {
            btnPlay.gameObject.SetActive(true);
            btnCompleted.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// "hello" gives "Hello"; null or empty gives an empty string; only the first character
    /// changes.
    /// </summary>
    public static string FirstCharToUpper(string s)
    {
        // Check for empty string.
        if (string.IsNullOrEmpty(s))
        {
            return string.Empty;
        }
        // Return char and concat substring.
        return char.ToUpper(s[0]) + s.Substring(1);
    }

    public void ClearCurrentData()
    {
        txtChapterDesc1TopPanel.text = string.Empty;
        txtChapterDesc2TopPanel.text = string.Empty;

        // Every row is cleared before any is destroyed.
        for (int i = 0; i < seasonsList.Count; i++) {
            DisplaySeason ds = seasonsList[i].GetComponent<DisplaySeason>();
            ds.ClearCurrentData();
        }

        for (int i = 0; i < seasonsList.Count; i++) {
            Spawner.Destroy(seasonsList[i]);
            // Detaching removes the row from chapterObjectParent at once, so later layout passes
            // no longer count it.
            seasonsList[i].transform.parent = null;
		}
		seasonsList.Clear ();

        itemsData.Clear();
    }

	public void CustomInit(int valueParam = 0)
    {
		// Only 1 turns autostart on; 0, the default, or any other value turns it off.
		initParamAutostartChapter = (valueParam == 1) ? true : false;

		PromoteGame.instance.EnableDisableObject (false);
		
		// Old rows are removed before the request so the view is not duplicated.
		ClearCurrentData();
        BuildChaptersPageView();
	}

	/// <summary>
	/// Logs out through the settings screen; BackEvent passes this screen to the logout popup.
	/// </summary>
	public void PopupCallback ()
    {
        SettingsScreen.instance.LogoutClickEvent();
	}

    private void Update()
    {
		if (Input.GetKeyDown(KeyCode.Escape))
        {
			// With no child screen open, the back key asks to log out if no popup is up, or closes
			// the open popup.
			if(!ChapterScreen.isOpenChildObject && !PopupScreen.instance.PopupState())
            {
				BackEvent();
			}
            else if(!ChapterScreen.isOpenChildObject && PopupScreen.instance.PopupState())
            {
				PopupScreen.instance.EnableDisableObject (false);
			}
		}
	}

	public void UpdateOpenChildObject()
    {
        ChapterScreen.isOpenChildObject = false;
	}

	private void BackEvent()
    {
        PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("LOG_OUT"), LocalizationManager.SharedInstance.GetValueForKey("LOGOUT_TEXT"), this);
    }

    private void HandleOnChestRewardAvailable() {
        // Unsubscribes on the first event, so the chest animation starts at most once per
        // instance.
        ActionEvents.OnChestRewardAvailable -= HandleOnChestRewardAvailable;

        chestAnimation.SetActive(true);

        // Bobs the first child 15 units up and back in a ping-pong loop every 1.5 s while its
        // child pulses to 1.1 scale on the same loop, both ignoring time scale.
        iTween.MoveBy(chestAnimation.transform.GetChild(0).gameObject, iTween.Hash(
            "y", 15,
			"time", 1.5f,
			"space", Space.Self,
			"easetype", iTween.EaseType.easeInElastic,
			"looptype", iTween.LoopType.pingPong,
			"ignoretimescale", true,
            "islocal", true
        ));
        iTween.ScaleTo(chestAnimation.transform.GetChild(0).GetChild(0).gameObject, iTween.Hash(
			"scale", new Vector3(1.1f, 1.1f, 0),
            "time", 1.5f,
            "easetype", iTween.EaseType.easeInOutQuint,
            "looptype", iTween.LoopType.pingPong,
            "ignoretimescale", true,
            "islocal", true
        ));
    }

    public void OnChestIconClickEvent() {
        // Hides the chest and then hands off to MenuScreen.FreeApClickEvent.
        chestAnimation.SetActive(false);
        MenuScreen.instance.FreeApClickEvent();
    }
}
