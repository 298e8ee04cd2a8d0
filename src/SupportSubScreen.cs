/*
 * Fills one support item, slides it in and out, and posts its message. EnableSubScreen sets the
 * texts and the name of the send method, and OpenSubSupportScreen animates the panel in.
 * SendClickEvent calls that method by name, which posts the field's text through
 * SendMessageToServer. CloseClickEvent brings the support list back and turns this panel off after
 * its fade.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

// One support item opened from the FAQ list: its title and description, and for items with a
// button a message field whose text is posted to the server.
public class SupportSubScreen : MonoBehaviour
{
    public static SupportSubScreen instance;
    private RectTransform rectTransform;
    public Text txtTitle;
    public Text txtDescription;
    public InputField inputFieldMessage;
    public GameObject btnSend;
    public CanvasGroup canvasGroup;
    private Vector2 hiddenPosition = new Vector2(0, -400);
    private string method;

    [Serializable]
    public class InputParams
    {
        public string message;
    }

    void Awake() {
        instance = this;
        rectTransform = GetComponent<RectTransform>();
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value) {
        gameObject.SetActive(value);
    }

    public void EnableSubScreen(int index, string title, string description, string method) {
        txtTitle.text = title;
        txtDescription.text = description;
        this.method = method;
        inputFieldMessage.text = string.Empty;
        // Only index 0 gets the message field and the send button; every other item shows just its
        // texts.
        inputFieldMessage.gameObject.SetActive(index == 0);
        btnSend.SetActive(index == 0);
    }

    public void OpenSubSupportScreen() {
        // Stops a close still waiting to turn the panel off, which would otherwise hide the panel
        // just opened.
        CancelInvoke("WaitAndDisable");
        EnableDisableObject(true);
        rectTransform.anchoredPosition = hiddenPosition;
        canvasGroup.alpha = 0;
        rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(1.0f, 0.3f);
    }

    public void SendClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        // Invoke finds the method by name on this component, so method has to name a parameterless
        // method of this class, such as ContactSend or ReportSend.
        Invoke(method, 0f);
    }

    public void CloseClickEvent() {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        SupportScreen.instance.EnableDisableObject(true);
        rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.InQuad);
        canvasGroup.DOFade(0f, 0.3f);
        // 0.75 s gives the 0.3 s tweens time to finish before the panel turns off.
        Invoke("WaitAndDisable", 0.75f);
    }

    public void WaitAndDisable() {
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
    }

    void ContactSend() {
        SendMessageToServer(RestApi.postAPI_ContactSend(), "postAPI_ContactSend");
    }

    void ReportSend() {
        SendMessageToServer(RestApi.postAPI_ReportSend(), "postAPI_ReportSend");
    }

    void SendMessageToServer(string uri, string apiName) {
        string message = inputFieldMessage.text;
        // Blank or whitespace-only text is refused with a popup, and no request is sent.
        if (string.IsNullOrWhiteSpace(message)) {
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("MESSAGE_CANT_BE_EMPTY"), (MonoBehaviour)null, true);
            return;
        }

        var currentRequest = new CSRequestHelper {
            Uri = uri,
            Method = "POST",
            Headers = GameManager.instance.getGameData().buildAuthDict(),
            Body = new InputParams { message = message }
        };

        ClientServerManager.SendServerCall<PostContact.RootObject>(currentRequest, (response) => {
            // The logout check comes first because it already resets the session, returns to the
            // splash and shows the server's message; returning here keeps the error popup from
            // following it.
            if (GameManager.instance.Response_IsLoggedOut(response)) return;
            if (GameManager.instance.Response_HasErrors(response)) {
                GameManager.instance.Response_ShowErrors(apiName, response, true);
                return;
            }
            // Cleared only on success, so a failed send leaves the text for another try.
            inputFieldMessage.text = string.Empty;
            PopupScreen.instance.DisplayPopupClickEvent(string.Empty, response.payload.message, (MonoBehaviour)null, true);
        });
    }
}
