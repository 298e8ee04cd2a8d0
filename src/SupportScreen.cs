/*
 * Shows the support screen with an FAQ list fetched from the server whenever game data loads. Each
 * response replaces the previous items: ResetData destroys the spawned FAQ objects and clears both
 * lists before a new request, and SpawnFAQQuestions builds one item per entry under faqParent. The
 * panel rests at y -400 and slides to 0 while fading in. Closing reverses this and deactivates the
 * panel on a timer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using DG.Tweening;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class SupportScreen : MonoBehaviour
{
    public static SupportScreen instance;
    private RectTransform rectTransform;
    public Image bg, imgLogo;
    public AspectRatioFitter logoRatio;
    public Transform faqParent;
    public CanvasGroup canvasGroup;
    private Vector2 hiddenPosition = new Vector2(0, -400);
    private List<GetContactFAQ.Item> faqList = new List<GetContactFAQ.Item>();
    /// <summary>
    /// Every spawned FAQ object is kept here so ResetData can destroy them through Spawner.
    /// </summary>
    private List<GameObject> spawnObjects = new List<GameObject>();

    void Awake() {
        instance = this;
        rectTransform = GetComponent<RectTransform>();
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
            logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
        }
        rectTransform.anchoredPosition = hiddenPosition;
        LoadFAQQuestions();
    }

    void ResetData() {
        for (int i = 0; i < spawnObjects.Count; i++) {
            Spawner.Destroy(spawnObjects[i]);
        }
        spawnObjects.Clear();
        faqList.Clear();
    }

    void OnLogoutPlayer() {
        ResetData();
        EnableDisableObject(false);
    }

    public void LoadFAQQuestions() {
        // Clearing before the request means a failed request leaves the list empty rather than
        // stale.
        ResetData();

        var currentRequest = new CSRequestHelper {
            Uri = RestApi.getAPI_GetFaqList(),
            Method = "GET"
        };

        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            GetContactFAQ.RootObject rootObject = JsonUtility.FromJson<GetContactFAQ.RootObject>(response);
            if (GameManager.instance.Response_HasErrors(rootObject)) {
                GameManager.instance.Response_ShowErrors("getAPI_GetFaqList", rootObject, true);
                return;
            }

            faqList = rootObject.payload.items;
            SpawnFAQQuestions();
        });
    }

    void SpawnFAQQuestions() {
        for (var i = 0; i < faqList.Count; i++) {
            GameObject itemObject = Spawner.Spawn("FAQ");
            DisplayFAQQuestion itemScript = itemObject.GetComponent<DisplayFAQQuestion>();
            itemScript.DisplayFAQData(faqList[i]);

            // After parenting, the local position and scale are reset so each item is laid out by
            // the parent rather than keeping its spawn transform.
            itemObject.transform.SetParent(faqParent);
            itemObject.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
            itemObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            spawnObjects.Add(itemObject);
        }
    }

    public void MenuButtonClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        MenuScreen.instance.EnableDisableObject(true);
    }

    public void SettingsButtonClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SettingsScreen.instance.EnableDisableObject(true);
    }

    public void SupportSelectionClickEvent(int index) {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
    }

    public void OpenSupportScreen() {
        // Cancels a pending WaitAndDisable from a recent close so it cannot hide the screen that
        // was just reopened.
        CancelInvoke("WaitAndDisable");
        EnableDisableObject(true);
        canvasGroup.alpha = 0;
        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(1.0f, 0.3f);
    }

    public void CloseClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // The chapter screen is reactivated at once; this panel slides and fades for 0.3 s and is
        // disabled at 0.75 s.
        ChapterScreen.instance.EnableDisableObject(true);
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(0f, 0.3f);
        Invoke("WaitAndDisable", 0.75f);

        PromoteGame.instance.DisplayPromoteData();
    }

    public void WaitAndDisable() {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }
    // Update is called once per frame
    void Update () {
        // Escape runs the same close sequence as the close button while the screen is active.
        if (Input.GetKeyDown (KeyCode.Escape)) {
            CloseClickEvent ();
        }
    }
}
