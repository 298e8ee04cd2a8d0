using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tells the player a newer version of the game is out. Update opens the store; Later, offered only
/// when the update is not forced, answers PopupScreen.DIALOG_NO so the game goes on.
/// </summary>
public class UpdatePopup : MonoBehaviour
{
    public static UpdatePopup instance;

    public Text txtTitle;
    public Text txtMessage;
    public GameObject btnLater;

    Action<int> optionEvent;

    void Awake()
    {
        instance = this;
        EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    public void DisplayUpdatePopup(bool forceUpdate, Action<int> optionEvent)
    {
        this.optionEvent = optionEvent;
        txtTitle.text = LocalizationManager.SharedInstance.GetValueForKey("UPDATE_TITLE");
        txtMessage.text = LocalizationManager.SharedInstance.GetValueForKey(forceUpdate ? "UPDATE_REQUIRED_TEXT" : "UPDATE_AVAILABLE_TEXT");
        btnLater.SetActive(!forceUpdate);
        EnableDisableObject(true);
    }

    public void UpdateClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        Application.OpenURL(Utils.GetStoreLink());
        if (optionEvent != null)
            optionEvent(PopupScreen.DIALOG_OK);
    }

    public void LaterClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject(false);
        if (optionEvent != null)
            optionEvent(PopupScreen.DIALOG_NO);
    }
}
