/*
 * Provides a password recovery form that posts the entered email to the server and reports the
 * outcome in the shared popup. Loading game data resets the background and logo to default
 * resources. Both the sign-in and close buttons swap this form for the login screen.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class RecoverPasswordScreen : MonoBehaviour {

	public static RecoverPasswordScreen instance;

	public Image bg;
	public Image imgLogo;
	public AspectRatioFitter logoRatio;

	public InputField inputFieldEmail;


	void Awake()
	{
		instance = this;
		ActionEvents.OnLoadGameData += OnLoadGameData;
		EnableDisableObject (false);
	}

	public void EnableDisableObject(bool value)
	{
		this.gameObject.SetActive(value);
	}

	void OnLoadGameData()
	{
		bg.sprite = Resources.Load<Sprite>("Default/homepage-background");
		imgLogo.sprite = Resources.Load<Sprite>("Default/logo");

		if(imgLogo.sprite != null)
		{
			// Width over height of the logo texture, so the fitter keeps the logo's shape.
			logoRatio.aspectRatio = (float)imgLogo.sprite.texture.width / imgLogo.sprite.texture.height;
		}
	}

	#region Click Events
	public void RecoverPasswordClickEvent()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound ();
		string _email = inputFieldEmail.text;

		if (string.IsNullOrEmpty (_email)) {
            // Passing this makes the popup's OK button invoke PopupCallback on this component, and
            // the trailing true hides the No button.
            PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), LocalizationManager.SharedInstance.GetValueForKey("EMAIL_CANT_BE_EMPTY"),this,true);
			return;
		}

		_RecoverPassword (_email);
	}

	void _RecoverPassword(string _email)
	{
		CSRequestHelper currentRequest = new CSRequestHelper () {
			Uri = RestApi.getAPI_recoverPassword(),
			Method = "POST",
			Headers = GameManager.instance.getGameData().buildAuthDict(),
			Body = new RecoverPasswordResponse.InputParams () {
				email = _email
			}
		};
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {


            RecoverPasswordResponse.RootObject data = JsonUtility.FromJson<RecoverPasswordResponse.RootObject>(response);

            // A null or empty error list counts as success: the server message is shown and the
            // field is cleared. Otherwise only the first error is shown.
            if (data.errors == null || data.errors.Count <= 0)
            {
                PopupScreen.instance.DisplayPopupClickEvent(string.Empty, data.payload.message, this,true);
                inputFieldEmail.text = string.Empty;
            }
            else if (data.errors != null && data.errors.Count > 0)
            {
                PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("ERROR"), data.errors[0], this, true);
            }
        }, true);
    }

	public void SignInNowClickEvent()
	{
		LoginScreen.instance.EnableDisableObject (true);
		EnableDisableObject (false);
	}

	public void CloseClickEvent()
	{
        // Unlike the sign-in button, closing plays the click sound first.
        AudioManager.SharedInstance.PlayButtonClickedSound();
		EnableDisableObject (false);
		LoginScreen.instance.EnableDisableObject(true);
	}
	#endregion
}
