/*
 * Provides one shared message dialog with a title, a message, a No button and two alternative
 * OK-style buttons. Each overload of DisplayPopupClickEvent sets one callback style and clears the
 * other: either a component whose PopupCallback method is invoked by name, or an Action<int> given
 * DIALOG_OK or DIALOG_NO. Opening scales the first child up from zero over 0.15 s.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts;

public class PopupScreen : MonoBehaviour
{

	public static PopupScreen instance;

	public Text txtTitle;
	public Text txtMessage;
	public Button btnNo;

	public Button[] btnYesOkay;

	MonoBehaviour scriptName;

	public const int DIALOG_OK = 1;
    public const int DIALOG_NO = 0;
	Action<int> optionEvent;

	void Awake ()
	{
		instance = this;

        EnableDisableObject(false);
	}

	public void EnableDisableObject(bool value)
	{
		this.gameObject.SetActive(value);

		if (value) {
            transform.GetChild(0).localScale = Vector3.zero;
            iTween.ScaleTo(transform.GetChild(0).gameObject, iTween.Hash("scale", Vector3.one, "time", 0.15f,
                "easetype", iTween.EaseType.linear));
        }
	}

	public bool PopupState()
	{
		return this.gameObject.activeSelf;
	}

    /// <summary>
    /// With the defaults, No is shown and only btnYesOkay[1] is shown; passing isYesButtonHide
    /// false swaps in btnYesOkay[0] instead.
    /// </summary>
    public void DisplayPopupClickEvent(string title, string msg, MonoBehaviour scriptName = null,bool isNoButtonHide = false, bool isYesButtonHide = true)
	{
		optionEvent = null;

		this.scriptName = scriptName;
		txtTitle.text = title;
		txtMessage.text = msg;

		if (isNoButtonHide)
			btnNo.gameObject.SetActive (false);
		else
			btnNo.gameObject.SetActive (true);

		if(isYesButtonHide)
		{
			btnYesOkay [0].gameObject.SetActive (false);
			btnYesOkay [1].gameObject.SetActive (true);
		}
		else
		{
			btnYesOkay [0].gameObject.SetActive (true);
			btnYesOkay [1].gameObject.SetActive (false);
		}
		EnableDisableObject (true);
	}

	public void DisplayPopupClickEvent(string title, string msg, Action<int> optionEvent, bool isNoButtonHide = false, bool isYesButtonHide = true)
	{
		this.optionEvent = optionEvent;

		scriptName = null;
		txtTitle.text = title;
		txtMessage.text = msg;

		if (isNoButtonHide)
			btnNo.gameObject.SetActive (false);
		else
			btnNo.gameObject.SetActive (true);

		if(isYesButtonHide)
		{
			btnYesOkay [0].gameObject.SetActive (false);
			btnYesOkay [1].gameObject.SetActive (true);
		}
		else
		{
			btnYesOkay [0].gameObject.SetActive (true);
			btnYesOkay [1].gameObject.SetActive (false);
		}
		EnableDisableObject (true);
	}

	public void OkayClickEvent()
	{
        AudioManager.SharedInstance.PlayButtonClickedSound();
		if (scriptName != null)
			scriptName.Invoke ("PopupCallback",0.1f);

		EnableDisableObject (false);

		// The popup is hidden before the action runs, so an action that opens a new popup is not
		// closed straight afterwards.
		if (optionEvent != null)
			optionEvent (DIALOG_OK);
	}

	public void NoClickEvent()
	{
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisableObject (false);
        if (optionEvent != null)
            optionEvent(DIALOG_NO);
    }

    void Update ()
        {
            // Escape counts as No even when the No button is hidden, and only while the popup is
            // active.
            if (Input.GetKeyDown (KeyCode.Escape))
            NoClickEvent ();
        }
}
