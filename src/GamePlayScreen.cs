/*
 * Runs one chapter's story screen. It keeps two GamePlayScreenState snapshots, the step on show
 * and the one it replaces, and compares them flag by flag to decide which bubbles, phone views,
 * avatar sprites and filters fade out or in. CustomInit resets everything, takes the wrapper's
 * first state and calls SetupChapterData. A tap or answer goes through SendDelayedChapterAnswer
 * and _PutChapterAnswer, which shift current to previous and send the choice to the wrapper; its
 * callback OnDataParsed installs the next state and calls SetupChapterData again. Several steps
 * are chained with Invoke by method name, so renaming those methods silently breaks the timed
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Api;
using Assets.Scripts.DressUp;
using Assets.Scripts.GamePlay;
using Assets.Scripts.Helpers;
using Assets.Scripts.poco;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using RedBlueGames.Tools.TextTyper;
using ThirdParty.Analytics;
using ThirdParty.Mediation;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GamePlayScreen : MonoBehaviour, IPointerClickHandler
{
    /// <summary>
    /// Set in Awake to the most recently awoken instance; other screens reach this one through it.
    /// </summary>
    public static GamePlayScreen instance = null;

    /// <summary>
    /// Fade durations in seconds. Anim_ClosePrevItems returns the fade-out time as its delay, and
    /// Anim_ApplyBubblesShow waits at least the fade-in time before allowing clicks.
    /// </summary>
    const float TIME_BUBBLE_FADEOUT = 0.5f;
    const float TIME_BUBBLE_FADEIN = 0.5f;

    /// <summary>
    /// CustomInit overwrites this, and the same value is copied into EndOfChapter; here it is read
    /// only for the end-of-chapter analytics label.
    /// </summary>
    private int currentChapterId = 29;

    //v3
    public BaseGameWrapper wrapper { get; private set; }
    
    /// <summary>
    /// currState is the step being shown and prevState the step it replaced. Transitions test pairs
    /// of flags; for example, narrative in prev but not in curr makes the narrative panel fade out
    /// and then be deactivated.
    /// </summary>
    GamePlayScreenState currState;
    GamePlayScreenState prevState;

    /// <summary>
    /// Minimum gap in seconds between two answer requests, measured from startTick by
    /// SendDelayedChapterAnswer.
    /// </summary>
    private const float RESTAPI_MINIMUM_DELAY = 1f;

    /// <summary>
    /// Allows a tap on empty screen to advance. ShowElements turns it off while answers or an input
    /// box show, and the end-of-chapter branch turns it off for good.
    /// </summary>
    private bool clicksAnywhereEnabled = true;

    /// <summary>
    /// CustomInit sets ENTERING, and the first ShowExtraEvents call switches to NORMAL and hides
    /// the splash background, so the splash covers only the first step's setup.
    /// </summary>
    public const int GAMEPLAYSTATE_ENTERING = 1;
    public const int GAMEPLAYSTATE_NORMAL = 2;
    private int gamePlayState;
    
    /// <summary>
    /// One-based number of the chosen answer. SetupChapterData resets it to 1, so a plain tap on a
    /// step without buttons sends answer 1.
    /// </summary>
    private int answerSelected;
    
    public Camera gameCamera;
    
    /// <summary>
    /// startTick holds the time of the latest request, or of chapter entry before any request;
    /// startTick0 keeps the chapter entry time.
    /// </summary>
    private float startTick;
    private float startTick0;

    //event image
    public GameObject eventImageHolder;
    public Image eventImage;
    public GameObject eventImageFrame;
    public AspectRatioFitter eventImageRatio;

    //npc
    public CanvasGroup npcPanel;
    public Text textNPCMiddle;
    public TextTyper textNPCMiddleTextTyper;
    public Text textNPCHeader;
    public Image imageNPCHeaderBackground;
    public Image imageNPCVoiceTriangle;

    //input
    public Text textAskDialogBoxHeader;
    public Text textAskDialogInputField;
    public Text textAskDialogInputPlaceholder;
    public CanvasGroup inputBoxPanel;

    //nrrative
    public CanvasGroup narrativePanel;
    public Text textNarrative;
    public TextTyper textNarrativeTextTyper;

    //phone
    public GameObject phonePanel;
    public GameObject callPhonePanel;

    //me
    public CanvasGroup mePanel;
    public Text mePanelText;
    public TextTyper mePanelTextTyper;
    public Image mePanelHeaderBackground;
    public Text mePanelHeaderText;

    public CanvasGroup mePanelThoughts;
    public Text mePanelThoughtsText;
    public TextTyper mePanelThoughtsTextTyper;
    public Image mePanelThoughtsHeaderBackground;
    public Text mePanelThoughtsHeaderText;

    public Transform answersContainer;

    //answers
    public CanvasGroup answersPanel;
    /// <summary>
    /// Parallel arrays indexed by button position. Anim_ApplyBubblesShow fills the first N from
    /// currState.answerTexts and deactivates the rest up to index 7.
    /// </summary>
    public GameObject[] answerObj;
    public Text[] answerObjText;

    //roperoPJ
    public GameObject btnDressUp;

    [SerializeField]
    private RectTransform slideInTopPanel;

    [SerializeField]
    private Text slideInTopPanelText;

    [SerializeField]
    private RectTransform slideInBottomDressUpButton;

    /// <summary>
    /// Gates advancing. SetAllowClicksTrue sets it after the bubbles have faded in, and every send
    /// path clears it first, so a double tap sends only one answer.
    /// </summary>
    private bool nextEnabled;

    /// <summary>
    /// While true, a tap skips the typer held in currentTextTyping instead of advancing;
    /// OnTypeTextCompleted clears it.
    /// </summary>
    private bool isTextTyping;
    private TextTyper currentTextTyping;
    
    /// <summary>
    /// Hides the screen and all bubbles, then creates the GameV3Wrapper that supplies states, and
    /// two empty states so CustomInit's Reset calls have objects to act on.
    /// </summary>
    void Awake()
    {
        instance = this;

        EnableDisableObject(false);
        
        HideGamePlayUIElements();

        wrapper = new GameV3Wrapper();

        currState = new GamePlayScreenState();
        prevState = new GamePlayScreenState();
    }

    /// <summary>
    /// Used at startup and again at the start of each chapter, so no panel left from a previous
    /// chapter stays visible.
    /// </summary>
    private void HideGamePlayUIElements()
    {
        EnableDisableInputBox(false);
        EnableDisableNarrative(false);
        EnableDisableNPCPanel(false);
        EnableDisableMePanel(false);
        EnableDisableMePanelThoughts(false);
        EnableDisableAnswersPanel(false);
        EnableDisableEventImage(false);
        EndOfChapter.instance.EnableDisable(false);
    }

    /// <summary>
    /// Deactivating also destroys the spawned avatar objects, so a later chapter needs
    /// LoadCurrentDressing to rebuild them.
    /// </summary>
    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
        if (!value)
        {
            ClearAvatarObjects();
        }
    }

    //PRESSED OPTIONS BUTTON
    public void GamesOptionsClickEvent()
    {
        // Marks that another screen is open over gameplay. processClick and the Escape handling
        // ignore input while it is set, until UpdateOpenChildObject clears it.
        isOpenChildObject = true;

        AudioManager.SharedInstance.PlayButtonClickedSound();

        GameOptionsScreen.instance.OpenSettingsScreen();
    }

    public void DressUpClickEvent()
    {
        isOpenChildObject = true;

        AudioManager.SharedInstance.PlayButtonClickedSound();

        DressUpScreen.instance.OpenDressUpScreen(true);
    }

    public void InAppClickEvent()
    {
        isOpenChildObject = true;
        
        AudioManager.SharedInstance.PlayButtonClickedSound();

        InAppPurchaseScreen.instance.OpenBankScreen(true);
        AnalyticsManager.SharedInstance.TrackContentEvent("bank", String.Empty);
    }

    public void CustomDone()
    {
        MediationManager.SharedInstance.HideBanner();
        GameSceneView.instance.RemoveAnimationObjects();
    }

    /// <summary>
    /// Static, so the flag is shared by every instance; CustomInit clears it for each new chapter.
    /// </summary>
    public static bool isOpenChildObject = false;

    /// <summary>
    /// Prepares the screen for a chapter. Order matters here: both states are reset,
    /// MoveCurrStateToPrev then turns the empty current state into prev, and only then is the
    /// wrapper's first state installed. As a result the first step animates in from nothing.
    /// </summary>
    public void CustomInit(int chapterIndex, string slug, string title)
    {
        GameManager.SetRotationAuto();

        currentChapterId = chapterIndex;
        EndOfChapter.instance.currentChapterId = chapterIndex;

        // Starting the timer here means even the first answer keeps RESTAPI_MINIMUM_DELAY,
        // measured from chapter entry.
        startTick = Time.fixedTime;
        startTick0 = startTick;

        gamePlayState = GAMEPLAYSTATE_ENTERING;

        LoadingPanel.instance.EnableSplashBackground(true);

        currState.Reset();
        prevState.Reset();

        GameSceneView.instance.EnableDisable(true);
        GameSceneView.instance.CustomInit();

        GameSceneWeather.instance.EnableDisable(true);
        GameSceneWeather.instance.CustomInit();
        
        GamePlayPhoneCall.instance.CustomInit();
        GamePlayPhoneSMS.instance.CustomInit();
        
        isOpenChildObject = false;
        isTextTyping = false;
            
        mePanelHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR;
        mePanelThoughtsHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_ME_BKCOLOR;

        mePanelHeaderText.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        mePanelThoughtsHeaderText.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        
        TapAnimation.instance.EnableDisableObject(false);
        
        HideGamePlayUIElements();

        // With dress-up off, no avatar is requested and dressUpCurrent stays unset; the avatar
        // code paths test isDressupEnabled before touching it.
        if (MenuScreen.instance.isDressupEnabled)
            LoadCurrentDressing();//load dressing data
        else
            btnDressUp.SetActive(false); 
            
        // Drops any pending auto-hide of the title panel left from a previous chapter before the
        // slide-in restarts.
        CancelInvoke("OnTopScreenClicked");
        //animation
        slideInTopPanel.anchoredPosition = new Vector2(0f, 100f);
        slideInTopPanelText.text = slug + ", " + title;
        slideInBottomDressUpButton.anchoredPosition = new Vector2(0f, -140f);
        // The lines above put the panels at their hidden positions (top y 100, bottom y -140), so
        // this call sees y > -100 and slides them in.
        OnTopScreenClicked();

        MoveCurrStateToPrev();

        currState = wrapper.GetInitialGamePlayScreenState();
        SetupChapterData();
    }

    [SerializeField]
    private GameObject avatarImageHolder;

    [SerializeField]
    private GameObject avatarImageHolder2;

    [SerializeField]
    private GameObject avatarImageHolderOnScene;

    /// <summary>
    /// Requests the player's current avatar with a GET carrying the auth headers. A logged-out
    /// response returns without further action, an error response is reported and shown, and a good
    /// response is stored in dressUpCurrent before its images are fetched.
    /// </summary>
    public void LoadCurrentDressing()
    {
        LoadingPanel.instance.EnableDisableObject(true,false);

        CSRequestHelper cwh = new CSRequestHelper();
        cwh.Uri = RestApi.getAPI_DressUp_GetItemAvatar();
        cwh.Method = "GET";
        cwh.Headers = GameManager.instance.getGameData().buildAuthDict();

        ClientServerManager.SendServerCall<string>(cwh, response =>
        {
            // The loading panel shown before the request is hidden first, so it is also cleared on
            // the logout and error paths.
            LoadingPanel.instance.EnableDisableObject(false, false);

            Assets.Scripts.poco.DressUpCurrentAvatar.RootObject _dressupCurrent =
                JsonUtility.FromJson<Assets.Scripts.poco.DressUpCurrentAvatar.RootObject>(response);

            if (GameManager.instance.Response_IsLoggedOut(_dressupCurrent))
            {
                return;
            }

            if (GameManager.instance.Response_HasErrors(_dressupCurrent))
            {
                ErrorReporting.Send(cwh, response.ToString());
                GameManager.instance.Response_ShowErrors(
                    "getAPI_DressUp_GetItemAvatar", _dressupCurrent, true
                );
            }
            else
            {
                dressUpCurrent = _dressupCurrent;

                LoadDressUpImages();
            }
        }, true, false);
    }

    /// <summary>
    /// Builds one download entry per distinct image URL from the body and dress-up lists, keyed by
    /// URL. For example, two bodies and three items where one item repeats a body URL give four
    /// downloads. Each file is stored locally as "image_" plus the URL's last path segment, and
    /// OnDressUpImagesLoaded runs once all of them finish.
    /// </summary>
    private void LoadDressUpImages()
    {
        LoadingPanel.instance.EnableDisableObject(true, false);

        Dictionary<string, Asset> assets = new Dictionary<string, Asset>();

        foreach (Assets.Scripts.poco.DressUpCurrentAvatar.Body body in dressUpCurrent.payload.bodies)
        {
            if (assets.ContainsKey(body.media.image)) continue;

            Asset res = new Asset
            {
                srcUrl = body.media.image,
                isExpirable = false,
                forceLocalFileName =  "image_" + Path.GetFileName(body.media.image)
            };

            assets.Add(body.media.image, res);
        }

        foreach (Assets.Scripts.poco.DressUpCurrentAvatar.Dressup d in dressUpCurrent.payload.dressup)
        {
            if (assets.ContainsKey(d.media.image)) continue;

            Asset res = new Asset
            {
                srcUrl = d.media.image,
                isExpirable = false,
                forceLocalFileName =  "image_" + Path.GetFileName(d.media.image)
            };

            assets.Add(d.media.image, res);
        }

        AssetCache.instance.EnqueueResAndWait(assets, OnDressUpImagesLoaded, null);
    }

    /// <summary>
    /// On failure the retry is given LoadDressUpImages itself, so the whole set is queued again.
    /// </summary>
    private void OnDressUpImagesLoaded(bool success)
    {
        LoadingPanel.instance.EnableDisableObject(false, false);
        
        if (!success)
        {
            GameManager.instance.Response_ErrorRetry(1, LoadDressUpImages);
        }
        else
        {
            this.BuildAvatarObjects();
        }
    }

    /// <summary>
    /// Destroys each spawned avatar object through Spawner and empties the list. BuildAvatarObjects
    /// calls it first, so rebuilding never stacks duplicates.
    /// </summary>
    private void ClearAvatarObjects()
    {
        for (int i = 0; i < spawnAvatarObjects.Count; i++)
        {
            Spawner.Destroy(spawnAvatarObjects[i]);
        }
        spawnAvatarObjects.Clear();
    }

    private List<GameObject> spawnAvatarObjects = new List<GameObject>();
    /// <summary>
    /// Supports two layouts. If avatarImageHolderOnScene is set, every layer is merged into one
    /// texture and shown as a single scene sprite. Otherwise each layer becomes a UI Image under
    /// both avatarImageHolder and avatarImageHolder2; the two loops below act only in that case.
    /// </summary>
    private void BuildAvatarObjects()
    {
        ClearAvatarObjects();

        if (avatarImageHolderOnScene != null)
        {
            TextureMerger textureMerger = new TextureMerger();
            textureMerger.Start();

            // Layers are applied in a fixed order, bodies first and then dress-up items, the same
            // order the UI layout uses for sibling indices.
            for (int i = 0; i < dressUpCurrent.payload.bodies.Count; i++)
            {
                Texture2D t = AssetCache.instance.LoadImage(dressUpCurrent.payload.bodies[i].media.image);
                textureMerger.ApplyTexture(t);
            }
            for (int i = 0; i < dressUpCurrent.payload.dressup.Count; i++)
            {
                Texture2D t = AssetCache.instance.LoadImage(dressUpCurrent.payload.dressup[i].media.image);
                textureMerger.ApplyTexture(t);
            }

            Texture2D avatarTexture = textureMerger.Finish();
            
            GameObject go = Spawner.Spawn("InGameAvatarElement2");
            go.transform.SetParent(avatarImageHolderOnScene.transform);
            // Height offset is 0.5 plus payload.bottom / 10; for example, bottom 3 gives local y
            // 0.8.
            go.transform.localPosition = new Vector3(0f, 0.5f + dressUpCurrent.payload.bottom / 10f, 1f);
            // The sprite spans the whole merged texture with its pivot at the centre.
            Sprite avatarSprite = Sprite.Create(avatarTexture, new Rect(0.0f, 0.0f, avatarTexture.width, avatarTexture.height), new Vector2(0.5f, 0.5f));
            go.GetComponent<SpriteRenderer>().sprite = avatarSprite;
            go.GetComponent<SpriteRenderer>().sortingOrder = 1;//must show in front of all elements
            // The sprite is visible at once only if the current step has the player speaking or
            // thinking; otherwise FadeInAvatar shows it later.
            go.GetComponent<SpriteRenderer>().enabled = currState.sceneHasMe || currState.sceneHasMeThoughts;
            spawnAvatarObjects.Add(go);
        }
        
        for (int i=0; i< dressUpCurrent.payload.bodies.Count; i++)
        {
            if (avatarImageHolderOnScene == null)
            {
                GameObject go = Spawner.Spawn("InGameAvatarElement");
                go.transform.SetParent(avatarImageHolder.transform);
                go.transform.localScale = new Vector2(1, 1);
                RectTransform rt = go.transform.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                // Sibling index equals the layer position. Bodies take 0 to bodies-1 and dress-up
                // items follow at i + bodies.Count; with two bodies and three items, the items sit
                // at 2, 3 and 4 and draw over the bodies.
                go.transform.SetSiblingIndex(i);
                go.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.bodies[i].media.image);
                spawnAvatarObjects.Add(go);
                
                go = Spawner.Spawn("InGameAvatarElement");
                go.transform.SetParent(avatarImageHolder2.transform);
                go.transform.localScale = new Vector2(1, 1);
                rt = go.transform.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                go.transform.SetSiblingIndex(i);
                go.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.bodies[i].media.image);
                spawnAvatarObjects.Add(go);
            }
        }
        for (int i = 0; i < dressUpCurrent.payload.dressup.Count; i++)
        {
            if (avatarImageHolderOnScene == null)
            {
                GameObject go = Spawner.Spawn("InGameAvatarElement");
                go.transform.SetParent(avatarImageHolder.transform);
                go.transform.localScale = new Vector2(1, 1);
                RectTransform rt = go.transform.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                go.transform.SetSiblingIndex(i + dressUpCurrent.payload.bodies.Count);
                go.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.dressup[i].media.image);
                spawnAvatarObjects.Add(go);

                go = Spawner.Spawn("InGameAvatarElement");
                go.transform.SetParent(avatarImageHolder2.transform);
                go.transform.localScale = new Vector2(1, 1);
                rt = go.transform.GetComponent<RectTransform>();
                rt.anchoredPosition = new Vector2(0.0f, 0.0f);
                go.transform.SetSiblingIndex(i + dressUpCurrent.payload.bodies.Count);
                go.GetComponent<Image>().sprite = AssetCache.instance.LoadSprite(dressUpCurrent.payload.dressup[i].media.image);
                spawnAvatarObjects.Add(go);
            }
        }
    }

    /// <summary>
    /// Target for FadeOutAvatar: white with zero alpha, so the tween changes only opacity.
    /// </summary>
    private Color transparentShitColor = new Color(1.0f,1.0f,1.0f, 0.0f);
    /// <summary>
    /// Tweens each spawned object's SpriteRenderer to transparent and disables the renderer when
    /// its tween ends. Only the on-scene build gives objects with a SpriteRenderer, so callers
    /// first check that avatarImageHolderOnScene is not null.
    /// </summary>
    private void FadeOutAvatar(float fFadeTime)
    {
        for (int i = 0; i < spawnAvatarObjects.Count; i++)
        {    
            GameObject avatarObject = spawnAvatarObjects[i];
            avatarObject.GetComponent<SpriteRenderer>().DOColor(transparentShitColor,fFadeTime).OnComplete
            (delegate ()
            {
                avatarObject.GetComponent<SpriteRenderer>().enabled = false;
            });
        }
    }

    /// <summary>
    /// Enables each renderer before tweening it back to opaque white, so the fade is visible from
    /// the start.
    /// </summary>
    private void FadeInAvatar(float fFadeTime)
    {
        for (int i = 0; i < spawnAvatarObjects.Count; i++)
        {    
            spawnAvatarObjects[i].GetComponent<SpriteRenderer>().enabled = true;
            spawnAvatarObjects[i].GetComponent<SpriteRenderer>().DOColor(Color.white,fFadeTime);
        }
    }

    /// <summary>
    /// Copies the current state into previous, then clears current. The next state is therefore
    /// built from empty, and transitions compare it against what was on screen.
    /// </summary>
    public void StartAdding()
    {
        currState.CopyTo(prevState);//sends current to prev
        currState.Reset();//resets current                        
    }

    /// <summary>
    /// Waits for the longer of the scene-view and weather transitions before the bubbles appear.
    /// Phone SMS and call views switch only on a change of mode (false to true shows, true to false
    /// hides), so consecutive steps in one mode keep the phone open.
    /// </summary>
    public void Anim_ApplyNewView()
    {
        float timeForCloseAndEnterElements = 0.0f;
        timeForCloseAndEnterElements = GameSceneView.instance.Anim_ApplyNewSceneView();

        timeForCloseAndEnterElements = Math.Max(
            timeForCloseAndEnterElements,
            GameSceneWeather.instance.Anim_ApplyNewSceneView()
        );
        
        //apply new views
        if (currState.npc_id == 0 || currState.npc_id != prevState.npc_id)
        {
            // SMS history is cleared when there is no NPC (id 0) or the NPC changed, so messages
            // with one NPC build up across consecutive steps.
            GamePlayPhoneSMS.instance.ClearMessagesContainer();
        }

        if (!prevState.isSMSMode && currState.isSMSMode)
        {
            GamePlayPhoneSMS.instance.ShowPhoneInAnim(currState.npc_id);
        }
        if (prevState.isSMSMode && !currState.isSMSMode)
        {
            GamePlayPhoneSMS.instance.HidePhoneOutAnim();
        }
        
        if (!prevState.isCallMode && currState.isCallMode)
        {
            GamePlayPhoneCall.instance.ShowPhoneInAnim();
        }
        if (prevState.isCallMode && !currState.isCallMode)
        {
            GamePlayPhoneCall.instance.HidePhoneOutAnim();
        }
        
        // A zero delay runs the bubbles at once rather than through Invoke.
        if (timeForCloseAndEnterElements > 0.0f)
        {
            Invoke("Anim_ApplyBubblesShow",timeForCloseAndEnterElements);
        }
        else
        {
            Anim_ApplyBubblesShow();
        }

    }

    /// <summary>
    /// Ends the typing state and the speaking animation, and schedules the tap hint 3 seconds later
    /// unless a tap or the next SetupChapterData cancels it.
    /// </summary>
    public void OnTypeTextCompleted()
    {
        isTextTyping = false;
        GameSceneView.instance.StopSpeakAnimation();
        Invoke("EnableTapHelper",3f);
    }

    /// <summary>
    /// For each flag in currState, activates the panel, fades it in from zero alpha and starts
    /// typing. If several text flags are set, currentTextTyping ends on the last one handled, so a
    /// tap skips only that typer. The delay before SetAllowClicksTrue is never below
    /// TIME_BUBBLE_FADEIN, even when nothing is shown.
    /// </summary>
    private void Anim_ApplyBubblesShow()
    {
        float timeForThisAnim = 0.0f;
        if (currState.sceneHasNarrative)
        {
            EnableDisableNarrative(true);
            // The typer is started only if it is active and enabled; the panel was activated on
            // the line above.
            if (textNarrativeTextTyper.isActiveAndEnabled)
            {
                textNarrativeTextTyper.TypeText(currState.text);
            }

            currentTextTyping = textNarrativeTextTyper;
            isTextTyping = true;

            narrativePanel.alpha = 0.0f;
            narrativePanel.DOFade(1, TIME_BUBBLE_FADEIN);
            
            timeForThisAnim = Math.Max(timeForThisAnim, TIME_BUBBLE_FADEIN);
        }

        if (currState.sceneHasNPC)
        {
            // In SMS mode the NPC's line goes to the phone view as a coroutine instead of the NPC
            // bubble.
            if (currState.isSMSMode)
            {
                StartCoroutine(GamePlayPhoneSMS.instance.SetupNPC(currState));
            }
            else
            {
            EnableDisableNPCPanel(true);
            npcPanel.alpha = 0.0f;
            npcPanel.DOFade(1, TIME_BUBBLE_FADEIN);
            textNPCHeader.text = currState.npcHeaderText;
            if (textNPCMiddleTextTyper.isActiveAndEnabled)
            {
                textNPCMiddleTextTyper.TypeText(currState.text);
            }
            currentTextTyping = textNPCMiddleTextTyper;
            isTextTyping = true;
            timeForThisAnim = Math.Max(timeForThisAnim, TIME_BUBBLE_FADEIN);
        }
        }

        if (currState.sceneHasMe)
        {
            if (currState.isSMSMode)
            {
                StartCoroutine(GamePlayPhoneSMS.instance.SetupMe(currState.npcHeaderText, currState.text));
            }
            else
            {
            EnableDisableMePanel(true);
            if (mePanelTextTyper.isActiveAndEnabled)
            {
                mePanelTextTyper.TypeText(currState.text);
            }
            currentTextTyping = mePanelTextTyper;
            isTextTyping = true;
            mePanelHeaderText.text = currState.npcHeaderText;
            mePanel.alpha = 0.0f;
            mePanel.DOFade(1, TIME_BUBBLE_FADEIN);

            // The avatar fades in only on entering a player step from one with neither speech nor
            // thoughts; consecutive player steps leave it shown.
            if (MenuScreen.instance.isDressupEnabled && avatarImageHolderOnScene != null &&
                !prevState.sceneHasMe && !prevState.sceneHasMeThoughts)
            {
                FadeInAvatar(TIME_BUBBLE_FADEIN);
            }

            timeForThisAnim = Math.Max(timeForThisAnim, TIME_BUBBLE_FADEIN);

            // With dress-up on but no on-scene holder, the header backgrounds of both player
            // panels are hidden; in every other case both text layouts get a left padding of 20.
            if (MenuScreen.instance.isDressupEnabled && (avatarImageHolderOnScene == null))
            {
                //hide shape bocadillo
                mePanelHeaderBackground.gameObject.SetActive(false);
                mePanelThoughtsHeaderBackground.gameObject.SetActive(false);
            }
            else
            {
                //change margin for bigger bocadillo
                var thoughtsLayout = mePanelThoughtsText.transform.parent.GetComponent<VerticalLayoutGroup>();
                thoughtsLayout.padding.left = 20;
                var meLayout = mePanelText.transform.parent.GetComponent<VerticalLayoutGroup>();
                meLayout.padding.left = 20; 
            }
        }
        }

        if (currState.sceneHasMeThoughts)
        {
            EnableDisableMePanelThoughts(true);
            if (mePanelThoughtsTextTyper.isActiveAndEnabled)
            {
                mePanelThoughtsTextTyper.TypeText(currState.text);
            }
            currentTextTyping = mePanelThoughtsTextTyper;
            isTextTyping = true;
            mePanelThoughtsHeaderText.text = currState.npcHeaderText;
            mePanelThoughts.alpha = 0.0f;
            mePanelThoughts.DOFade(1, TIME_BUBBLE_FADEIN);

            if (MenuScreen.instance.isDressupEnabled && avatarImageHolderOnScene != null && 
                !prevState.sceneHasMe && !prevState.sceneHasMeThoughts)
            {
                FadeInAvatar(TIME_BUBBLE_FADEIN);
            }

            timeForThisAnim = Math.Max(timeForThisAnim, TIME_BUBBLE_FADEIN);
        }

        if (currState.sceneHasAnswers)
        {
            EnableDisableAnswersPanel(true);

            int i = 0;
            // i carries over between the two loops. With 3 answers, buttons 0 to 2 are filled and
            // shown and buttons 3 to 7 are hidden.
            for (; i < currState.answerTexts.Count; i++)
            {
                answerObj[i].gameObject.SetActive(true);
                answerObjText[i].text = currState.answerTexts[i];
            }

            for (; i < 8 ; i++)
            {
                answerObj[i].SetActive(false);
            }

            answersPanel.alpha = 0.0f;
            answersPanel.DOFade(1, TIME_BUBBLE_FADEIN);

            timeForThisAnim = Math.Max(timeForThisAnim, TIME_BUBBLE_FADEIN);
        }

        if (currState.sceneHasInputPanel)
        {
            // The placeholder is set before showing, because ReadDialogInputFieldText falls back
            // to it when the field is empty.
            textAskDialogInputPlaceholder.text = currState.sceneInputPanelPlaceholderText;
            EnableDisableInputBox(true);
            inputBoxPanel.alpha = 0.0f;
            inputBoxPanel.DOFade(1, TIME_BUBBLE_FADEIN);
            
            timeForThisAnim = Math.Max(timeForThisAnim, TIME_BUBBLE_FADEIN);
        }

        // Guarantees the fade-in time before clicks are allowed, even if no panel was shown.
        if (timeForThisAnim < TIME_BUBBLE_FADEIN)
        {
            timeForThisAnim = TIME_BUBBLE_FADEIN;
        }
        
        Invoke("SetAllowClicksTrue", timeForThisAnim);
    }

    /// <summary>
    /// Locks input, shows loading and spaces requests at least RESTAPI_MINIMUM_DELAY apart using
    /// Time.fixedTime. For example, a tap 0.3 s after the last request invokes _PutChapterAnswer
    /// 0.7 s later.
    /// </summary>
    private void SendDelayedChapterAnswer()
    {
        nextEnabled = false;
        LoadingPanel.instance.EnableDisableObject(true, false);

        var tick = Time.fixedTime;
        var diff = tick - startTick;
        if (diff < RESTAPI_MINIMUM_DELAY)
        {
            Invoke("_PutChapterAnswer", RESTAPI_MINIMUM_DELAY - diff);
        }
        else
        {
            _PutChapterAnswer();
        }
    }

    /// <summary>
    /// Restarts the delay timer and sends the step's reply: typed text for an input step, otherwise
    /// answerSelected. OnDataParsed receives the result.
    /// </summary>
    private void _PutChapterAnswer()
    {
        LoadingPanel.instance.EnableDisableObject(true, false);
        startTick = Time.fixedTime;

        // This check has to run before MoveCurrStateToPrev, because that call resets currState and
        // clears this flag.
        if (currState.sceneHasInputPanel)
        {
            MoveCurrStateToPrev();
            wrapper.SendInputString(this.ReadDialogInputFieldText(), OnDataParsed);
            return;
        }

        MoveCurrStateToPrev();
        wrapper.SendAnswer(answerSelected, OnDataParsed);
    }

    /// <summary>
    /// Wrapper callback. prevState already holds the answered step, so installing the new state and
    /// calling SetupChapterData animates from one to the other.
    /// </summary>
    private void OnDataParsed(GamePlayScreenState state)
    {
        this.currState = state;
        this.SetupChapterData();
        LoadingPanel.instance.EnableDisableObject(false, false);
    }

    /// <summary>
    /// Slides the frame down by its own height over 0.5 s, then back to 0 from 2.5 s to 3 s.
    /// </summary>
    private void LaunchEventImageFrameAnim()
    {
        RectTransform eventImageRT = eventImageFrame.GetComponent<RectTransform>();

        var sequence = DOTween.Sequence();
        sequence.Insert(0f, eventImageFrame.transform.DOLocalMoveY(-eventImageRT.rect.height, 0.5f));
        sequence.Insert(2.5f, eventImageFrame.transform.DOLocalMoveY(0, 0.5f));
    }

    /// <summary>
    /// Shifts the scene view, the weather and this screen together, so all three compare against
    /// the same previous step.
    /// </summary>
    private void MoveCurrStateToPrev()
    {
        //terminamos de teclear todo lo de la pantalla anterior
        GameSceneView.instance.StartAdding();
        GameSceneWeather.instance.StartAdding();
        this.StartAdding();
    }

    /// <summary>
    /// Has two branches. At chapter end it passes on the next chapter, closes the old bubbles,
    /// applies the final view and blocks taps. Otherwise it sets the background and characters,
    /// fades out the previous bubbles and runs ShowElements once they are gone; extra events start
    /// at once without waiting for the fade.
    /// </summary>
    private void SetupChapterData()
    {
        if (currState.endOfChapter_Completed)
        {
            // Both branches copy the same value, so -1 passes through unchanged.
            if (currState.endOfChapter_Next == -1)
            {
                EndOfChapter.instance.nextChapterValue = -1;
            }
            else
            {
                EndOfChapter.instance.nextChapterValue = currState.endOfChapter_Next;
            }
            EndOfChapter.instance.EnableDelayed();

            AnalyticsManager.SharedInstance.TrackContentEvent("end_of_chapter", "End Of Chapter {" + currentChapterId + "}");
            GameSceneView.instance.CleanForEndOfChapter();
            GameSceneWeather.instance.CleanForEndOfChapter();

            float timeForCloseClearEnd = Anim_ClosePrevItems();
            if (timeForCloseClearEnd > 0.0f)
            {
                Invoke("Anim_ApplyNewView", timeForCloseClearEnd);
            }
            else
            {
                Anim_ApplyNewView();
            }
            
            nextEnabled = false;
            clicksAnywhereEnabled = false;
            return;
        }

        answerSelected = 1;

        //cambio fondo
        if (!String.IsNullOrEmpty(currState.sceneBackgroundUrl))
        {
            GameSceneView.instance.SetBackground(
                AssetCache.instance.LoadSprite(currState.sceneBackgroundUrl)
            );
        }

        // Characters are rebuilt from zero at every step.
        GameSceneView.instance.SetNumberOfCharacters(0);

        //add images no avatar
        if (!MenuScreen.instance.isDressupEnabled || avatarImageHolderOnScene == null ||
            (!currState.sceneHasMe && !currState.sceneHasMeThoughts))
        {
            // Characters are added only when dress-up is off, there is no on-scene avatar, or the
            // step has neither player flag, so NPC figures are left out while the merged avatar is
            // on screen.
            for (int i = 0; i < currState.characters.Count; i++)
            {
                GamePlayScreenState.Character npc = currState.characters[i];

                // Animated characters receive the media URL itself; the others get a sprite from
                // the cache, or null when there is no URL.
                if (npc.isAnimation == true)
                { 
                    GameSceneView.instance.AddCharacterAnimation(npc.characterName, npc.npc_id, npc.mediaUrl);
                    continue;
                }
                
                if (!String.IsNullOrEmpty(npc.mediaUrl))
                {
                    GameSceneView.instance.AddCharacterImage(
                        npc.characterName, npc.npc_id,
                        AssetCache.instance.LoadSprite(npc.mediaUrl));
                }
                else
                {
                    GameSceneView.instance.AddCharacterImage(
                        npc.characterName, npc.npc_id,
                        null
                    );
                }
            }
        }

        // A new step has begun, so any pending or visible tap hint is withdrawn.
        CancelInvoke("EnableTapHelper");
        TapAnimation.instance.EnableDisableObject(false);

        float timeForCloseClear = this.Anim_ClosePrevItems();
        if (timeForCloseClear > 0.0f)
        {
            Invoke("ShowElements", timeForCloseClear);
        }
        else
        {
            ShowElements();
        }

        ShowExtraEvents();
    }

    /// <summary>
    /// Handles the step's event image, vibration and sound. The image retry calls this with
    /// imageOnly true, so retrying does not vibrate or queue the sound again.
    /// </summary>
    private void ShowExtraEvents(bool imageOnly = false)
    {
        // Sound stops only when the previous step had sound and this one does not; if both have
        // sound, the new one is queued below without a stop here.
        if (prevState.events_hasSound && !currState.events_hasSound)
        {
            AudioManager.SharedInstance.StopAssetCacheSound();
        }

        if (currState.events_hasImage)
        {
            string mediatUrl = currState.events_imageUrl;

            // The image is cached under Utils.UrlAsKey of its URL, and the same key is used to
            // load it back in the callback.
            AssetCache.instance.EnqueueOneResAndWait(
                Utils.UrlAsKey(mediatUrl),
                mediatUrl,
                (bool success) => {
                    if (!success) {
                        GameManager.instance.Response_ErrorRetry(
                            1, () => { ShowExtraEvents(true); }
                        );
                        return;
                    }

                    EnableDisableEventImage(true);
                    Sprite sprite = AssetCache.instance.LoadSprite(Utils.UrlAsKey(mediatUrl));
                    // Aspect ratio is width over height; an 800 by 600 image gives about 1.333.
                    eventImageRatio.aspectRatio =
                        (float)sprite.texture.width / sprite.texture.height ;
                    this.eventImage.sprite = sprite;
                    Invoke("LaunchEventImageFrameAnim", 0.5f);

                    AnalyticsManager.SharedInstance.TrackContentEvent("picture_unlocked", String.Empty);
                },
                false, String.Empty
            );
        }

        if (currState.events_hasVibrate && !imageOnly)
        {
            VibrateByPlanEvent(currState.events_vibrationPlan);
        }

        if (currState.events_hasSound && !imageOnly)
        {
            string mediatUrl = currState.events_soundUrl;
            AssetCache.instance.EnqueueOneResAndWait(
                Utils.UrlAsKey(mediatUrl), mediatUrl,
                (bool success) => {
                    if (!success) return;
                    AudioManager.SharedInstance.PlayAssetCacheSound(
                        Utils.UrlAsKey(mediatUrl)
                    );
                },
                false, String.Empty
            );
        }

        // The first step to reach this point ends the entering phase and hides the splash
        // background.
        if (gamePlayState == GAMEPLAYSTATE_ENTERING)
        {
            gamePlayState = GAMEPLAYSTATE_NORMAL;
            LoadingPanel.instance.EnableSplashBackground(false);
        }
    }

    /// <summary>
    /// Parses a comma-separated list of integers into the vibration pattern and passes it with
    /// repeat -1; for example, "0,200,100,200" becomes {0,200,100,200}.
    /// </summary>
    private void VibrateByPlanEvent(string vibPlan)
    {
        string[] vibsSplit = vibPlan.Split(',');
        
        long[] planVib = new long[vibsSplit.Length];
        for (int k = 0; k < vibsSplit.Length; k++)
        {
            long vib = int.Parse(vibsSplit[k]);
            planVib[k] = vib;
        }

        MMVibrationManager.AndroidVibrate(planVib, -1);
    }

    /// <summary>
    /// Runs after the previous bubbles have faded. It re-enables tap-anywhere, then disables it
    /// again if the step has answers or an input box, applies named filters, removes characters in
    /// phone modes and finally calls Anim_ApplyNewView.
    /// </summary>
    private void ShowElements()
    {
        this.clicksAnywhereEnabled = true;

        GameSceneWeather.instance.SetWeather(currState);

        // Each known filter name is checked separately, so several filters can apply in one step.
        if (currState.filters.Count > 0)
        {
            if (currState.filters.Contains("black"))
            {
                GameSceneView.instance.SetFilter_Black();
            }

            if (currState.filters.Contains("black-and-white"))
            {
                GameSceneView.instance.SetFilter_Grayscale();
            }

            if (currState.filters.Contains("blood"))
            {
                GameSceneView.instance.SetFilter_Blood();
            }

            if (currState.filters.Contains("flashback"))
            {
                GameSceneView.instance.SetFilter_Flashback();
            }

            if (currState.filters.Contains("blur"))
            {
                GameSceneView.instance.SetFilter_Blur();
            }

            if (currState.filters.Contains("trauma"))
            {
                GameSceneView.instance.SetFilter_Trauma();
            }

            if (currState.filters.Contains("drunk"))
            {
                GameSceneView.instance.SetFilter_Drunk();
            }

            if (currState.filters.Contains("thoughts"))
            {
                GameSceneView.instance.SetFilter_Thought();
            }
        }

        if (currState.isSMSMode)
        {
            GamePlayPhoneSMS.instance.ClearAnswers();
        }

        if (currState.sceneHasInputPanel || currState.sceneHasAnswers)
        {
            //cant next screen by tapping anywhere
            this.clicksAnywhereEnabled = false;
        }

        if (currState.sceneHasAnswers && currState.isSMSMode)
        {
            GamePlayPhoneSMS.instance.SetupAnswers(currState);
        }

        if (currState.sceneHasNPC)
        {
            SetupNPC();
        }

        // Characters are cleared from the scene in both call and SMS modes.
        if (currState.isCallMode || currState.isSMSMode)
        {
            GameSceneView.instance.ForceNoCharacters();
        }

        //meto todo esto en una session 
        Anim_ApplyNewView();
    }

    /// <summary>
    /// Fades out every panel shown in prevState and returns 0.5 if any fade started, else 0. Each
    /// completion callback reads currState when the fade ends, which by then is the new step, and
    /// deactivates the panel only if that step does not use it. A reused panel therefore stays
    /// active, and Anim_ApplyBubblesShow fades it back in.
    /// </summary>
    private float Anim_ClosePrevItems()
    {
        EnableDisableEventImage(false);

        float timeForCloseClear = 0.0f;
        if (prevState.sceneHasNarrative)
        {
            narrativePanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(delegate()
            {
                if (!currState.sceneHasNarrative)
                {
                    EnableDisableNarrative(false);
                }
            });
            timeForCloseClear = TIME_BUBBLE_FADEOUT;
        }
        
        // NPC and player bubbles are skipped in SMS mode because the phone view shows those lines.
        if (prevState.sceneHasNPC && !prevState.isSMSMode)
        {
            npcPanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(delegate ()
            {
                if (!currState.sceneHasNPC)
                {
                    EnableDisableNPCPanel(false);
                }
            });
            timeForCloseClear = TIME_BUBBLE_FADEOUT;
        }
        if (prevState.sceneHasMe && !prevState.isSMSMode)
        {
            mePanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(delegate ()
            {
                if (!currState.sceneHasMe)
                {
                    EnableDisableMePanel(false);
                }
            });
            timeForCloseClear = TIME_BUBBLE_FADEOUT;

            // The avatar fades out only when leaving player steps altogether, not when moving
            // between speech and thoughts.
            if (MenuScreen.instance.isDressupEnabled && avatarImageHolderOnScene != null &&
                !currState.sceneHasMe && !currState.sceneHasMeThoughts)
            {
                FadeOutAvatar(TIME_BUBBLE_FADEOUT);
            }
        }
        if (prevState.sceneHasMeThoughts)
        {
            mePanelThoughts.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(delegate ()
            {
                if (!currState.sceneHasMeThoughts)
                {
                    EnableDisableMePanelThoughts(false);
                }
            });
            timeForCloseClear = TIME_BUBBLE_FADEOUT;

            if (MenuScreen.instance.isDressupEnabled && avatarImageHolderOnScene != null && 
                !currState.sceneHasMe && !currState.sceneHasMeThoughts)
            {
                FadeOutAvatar(TIME_BUBBLE_FADEOUT);
            }
        }
        if (prevState.sceneHasAnswers)
        {
            answersPanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(delegate ()
            {
                if (!currState.sceneHasAnswers)
                {
                    EnableDisableAnswersPanel(false);
                }
            });
            timeForCloseClear = TIME_BUBBLE_FADEOUT;
        }
        if (prevState.sceneHasInputPanel)
        {
            inputBoxPanel.DOFade(0, TIME_BUBBLE_FADEOUT).OnComplete(delegate ()
                {
                    if (!currState.sceneHasInputPanel)
                    {
                        EnableDisableInputBox(false);
                    }
                });
            timeForCloseClear = TIME_BUBBLE_FADEOUT;
        }
        return timeForCloseClear;
    }

    /// <summary>
    /// Ends the lock set while bubbles fade in; invoked by name from Anim_ApplyBubblesShow.
    /// </summary>
    void SetAllowClicksTrue()
    {
        this.nextEnabled = true;
    }

    void EnableTapHelper()
    {
        TapAnimation.instance.EnableDisableObject(true);
    }

    /// <summary>
    /// Focuses on the speaking NPC by name and zooms in when the step asks for it. The "hide" and
    /// "voice" faces hide the figure and show the voice triangle. Header colours change only for
    /// "male" or "female", so any other value keeps the previous colours.
    /// </summary>
    void SetupNPC()
    {
        GameSceneView.instance.SetFocusOn(currState.npcName);
        if (currState.npcZoom)
        {
            GameSceneView.instance.SetZoomInCharacter(currState.npcName);
        }
        
        //has any face animation (voice, hide, etc)
        if (currState.npcFace.Equals("hide") || currState.npcFace.Equals("voice"))
        {
            // The character is hidden and the triangle marks an off-screen voice.
            GameSceneView.instance.SetHideCharacter(currState.npcName);
            imageNPCVoiceTriangle.enabled = true;
        }
        else
        {
            imageNPCVoiceTriangle.enabled = false;
        }

        GameSceneView.instance.SetFace(currState.npcFace);
        
        if ("male".Equals(currState.gender))
        {
            imageNPCHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_MALE_BKCOLOR;
            textNPCHeader.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        }
        
        if ("female".Equals(currState.gender))
        {
            imageNPCHeaderBackground.color = Config.GAMEPLAY_BUBBLE_LABEL_FEMALE_BKCOLOR;
            textNPCHeader.color = Config.GAMEPLAY_BUBBLE_LABEL_TEXT_COLOR;
        }
    }

    /// <summary>
    /// Advances only when nextEnabled is set and no child screen is open; it also cancels the tap
    /// hint before sending.
    /// </summary>
    void processClick()
    {
        if (nextEnabled)
        {
            if (isOpenChildObject) return;

            CancelInvoke("EnableTapHelper");
            TapAnimation.instance.EnableDisableObject(false);
            AudioManager.SharedInstance.PlayTapSound();

            nextEnabled = false;
            SendDelayedChapterAnswer();
        }
    }

    /// <summary>
    /// A tap during typing only skips the current typer. Otherwise it advances if tap-anywhere is
    /// allowed and nothing is loading.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (isTextTyping)
        {
            currentTextTyping.Skip();
            AudioManager.SharedInstance.PlayTapSound();
            return;
        }

        if (clicksAnywhereEnabled && 
            !LoadingPanel.instance.IsLoading())
        {
            this.processClick();
        }
    }

    public void EnableDisableInputBox(bool b)
    {
        inputBoxPanel.gameObject.SetActive(b);
    }

    public void EnableDisableNarrative(bool b)
    {
        narrativePanel.gameObject.SetActive(b);
    }

    public void EnableDisableNPCPanel(bool b)
    {
        npcPanel.gameObject.SetActive(b);
    }

    public void EnableDisableMePanel(bool b)
    {
        mePanel.gameObject.SetActive(b);
    }

    public void EnableDisableMePanelThoughts(bool b)
    {
        mePanelThoughts.gameObject.SetActive(b);
    }

    public void EnableDisableAnswersPanel(bool b)
    {
        answersPanel.gameObject.SetActive(b);
    }

    public void EnableDisableEventImage(bool b)
    {
        eventImageHolder.SetActive(b);
        eventImage.gameObject.SetActive(b);
        eventImageFrame.gameObject.SetActive(b);
    }

    /// <summary>
    /// Button handler: n is the zero-based button index, and it calls the two-argument overload
    /// without bypassing nextEnabled.
    /// </summary>
    public void OnAnswerButton(int n)
    {
        this.OnAnswerButton(n, false);
        TapAnimation.instance.EnableDisableObject(false);
    }

    /// <summary>
    /// Stores n + 1 as the answer number even when sending is not yet allowed. ignoreNextEnabled
    /// lets a caller send before the bubbles finish, but loading always blocks.
    /// </summary>
    public void OnAnswerButton(int n, bool ignoreNextEnabled = false)
    {
        if (LoadingPanel.instance.IsLoading())
        {
            return;
        }

        answerSelected = n + 1;

        if (nextEnabled || ignoreNextEnabled)
        {
            AudioManager.SharedInstance.PlayTapSound();
            nextEnabled = false;
            SendDelayedChapterAnswer();
        }
    }

    /// <summary>
    /// Sends only if the text is non-empty after the placeholder fallback. _PutChapterAnswer reads
    /// the field again when the delayed send runs.
    /// </summary>
    public void OnInputDataOK()
    {
        if (LoadingPanel.instance.IsLoading())
        {
            return;
        }

        if (nextEnabled)
        {
            string key = ReadDialogInputFieldText();
            if (key.Length > 0)
            {
                AudioManager.SharedInstance.PlayTapSound();
                nextEnabled = false;
                SendDelayedChapterAnswer();
            }
        }
    }

    /// <summary>
    /// Trims the typed text; an empty result is replaced by the trimmed placeholder, so a blank
    /// field can still send the suggested value.
    /// </summary>
    private string ReadDialogInputFieldText()
    {
        string key = textAskDialogInputField.text.Trim();
        if (key.Length == 0)
        {
            key = textAskDialogInputPlaceholder.text.Trim();
        }
        return key;
    }

    /// <summary>
    /// Escape returns to the main menu unless a child screen is open over gameplay.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (!isOpenChildObject)
            {
                BackEvent();
            }
        }
    }

    public void BackEvent()
    {
        GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
        return;
    }

    public ChapterDataResponse.RootObject postponeResponse;

    //called from others
    public void UpdateOpenChildObject()
    {
        // Called by other screens when they close: clears the child-screen flag and restores
        // automatic rotation.
        isOpenChildObject = false;

        GameManager.SetRotationAuto();
    }

    private Assets.Scripts.poco.DressUpCurrentAvatar.RootObject dressUpCurrent;//from server

    public void BtnEventImageClicked()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        this.EnableDisableEventImage(false);
    }

    public bool devMode_forceEndOfChapter;

    /// <summary>
    /// Toggles the title panel and dress-up button. Any top y above -100 counts as hidden, so
    /// CustomInit's y of 100 makes it slide in to -120, with the button going to 0.
    /// </summary>
    public void OnTopScreenClicked()
    {
        if (slideInTopPanel.anchoredPosition.y > -100f)
        {
            slideInTopPanel.DOAnchorPosY(-120f, 0.5f).SetEase(Ease.OutQuad);
            slideInBottomDressUpButton.DOAnchorPosY(0f, 0.5f).SetEase(Ease.OutQuad);
            // Schedules this same method in 5 s; it then finds y at -120, slides both out and
            // cancels further calls.
            Invoke("OnTopScreenClicked", 5f);
        }
        else
        {
            slideInTopPanel.DOAnchorPosY(100f, 0.6f).SetEase(Ease.OutQuad);
            slideInBottomDressUpButton.DOAnchorPosY(-140f, 0.5f).SetEase(Ease.OutQuad);
            CancelInvoke("OnTopScreenClicked");
        }
    }
}
