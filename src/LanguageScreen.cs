/*
 * Runs the language picker popup. When game data loads, it spawns one toggle per available
 * language into a shared toggle group. Showing the popup remembers the active toggle so Cancel can
 * restore it. Confirming first deletes the avatar cache on the server when the user is logged in,
 * then applies the locale, raises LanguageChanged and reloads the gameplay scene. Hiding the popup
 * notifies the title and account screens.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using RSG;

using Newtonsoft.Json;

using Proyecto26;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Security;

using DG.Tweening;
using Assets.Scripts.Helpers;
using Assets.Scripts.Api;
using poco;

public class LanguageScreen : MonoBehaviour
{
    public static LanguageScreen instance;

    public GameObject langObject;
    public List<GameObject> langObjects = new List<GameObject>();
    /// <summary>
    /// Toggle that was active when the popup opened. CancelClickEvent turns it back on.
    /// </summary>
    private Toggle preselected;
    public Transform langParent;

    public ToggleGroup tglGroup;
	void Awake ()
	{
		instance = this;
        // Subscribed in Awake before deactivation and removed in OnDestroy, so the list is rebuilt
        // even while hidden.
        ActionEvents.OnLoadGameData += OnLoadGameData;

        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;

        EnableDisableObject(false);
	}

    void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
        ActionEvents.OnLogoutPlayer -= OnLogoutPlayer;
    }

	public void EnableDisableObject (bool value)
	{
		gameObject.SetActive (value);
        if (value)
        {
            // If no toggle is active, preselected is null.
            this.preselected = this.tglGroup.ActiveToggles().FirstOrDefault();
        }
        else
        {
            if (TitleScreen.instance != null)
            {
                // The title and account screens are notified by method name after 0.01s, on every
                // hide, whether cancelled or confirmed.
                TitleScreen.instance.Invoke("OnLanguagePopupClosed", 0.01f);
            }
            if (MyAccountScreen.instance != null)
            {
                MyAccountScreen.instance.Invoke("OnLanguagePopupClosed", 0.01f);
            }
        }
    }
    private void OnLogoutPlayer()
    {
        ResetData ();
    }

    void OnLoadGameData ()
	{
        for(int i = 0; i < LangaugeList.langaugeList.availables.Count; i++)
        {
            GameObject g = Spawner.Spawn("Lang1");
            DisplayLanguage display = g.GetComponent<DisplayLanguage>();
            // The toggle joins tglGroup, so only one language can be on at a time.
            display.DisplayLanguageData(LangaugeList.langaugeList.availables[i].code, tglGroup);
            g.transform.SetParent(langParent);
            g.transform.localScale = new Vector2(1, 1);
            g.transform.localPosition = Vector3.zero;
            langObjects.Add(g);
        }
    }

    public void UpdateLanguageClickEvent()
    {

        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        SendDeleteCacheRequest();
    }

    //Apply the selected language and reload the game play scene
    private void FinishChangingLanguage(bool closeMyAccount)
    {
        if (this.tglGroup.ActiveToggles() != null)
        {
            Toggle t = tglGroup.ActiveToggles().FirstOrDefault();
            if (t != null)
            {
                // The active toggle's name is used as the locale code. If no toggle is on, the
                // locale is left as it is, but the reload still happens.
                Utils.SetLocaleCode(t.name);
            }
            ActionEvents.LanguageChanged();

            if (closeMyAccount) MyAccountScreen.instance.CloseFromLanguageScreen();
            
            GameManager.instance.SwitchTo(SceneList.GamePlayScene, 0, string.Empty, string.Empty);
            // The rows are destroyed and rebuilt after the language change.
            ResetData();
            OnLoadGameData();
            EnableDisableObject(false);
        }
    }

    private void SendDeleteCacheRequest()
    {
        // Only logged-in users have a server cache to delete. Guests go straight to
        // FinishChangingLanguage.
        if (GameManager.instance.getGameData().IsUserLoggedIn())
        {
            CSRequestHelper newRequest = new CSRequestHelper();

            newRequest.Uri = RestApi.getAPI_deleteAvatarsCurrentCache();
            newRequest.Method = "DELETE";
            newRequest.Headers = GameManager.instance.getGameData().buildAuthDict();

            ClientServerManager.SendServerCall<string>(newRequest, response =>
            {

                BaseRootObject rootObject = JsonUtility.FromJson<BaseRootObject>(response);

                // Only a "success" status applies the language. Any other status shows the errors
                // and leaves the popup open.
                if (rootObject.status == "success")
                {
                    FinishChangingLanguage(true);
                }
                else
                {
                    GameManager.instance.Response_ShowErrors("getAPI_deleteAvatarsCurrentCache", rootObject);
                }

            }, true);
        }
        else
        {
            FinishChangingLanguage(false);
        }
    }

    public void ResetData ()
    {
        //destroy
        for (int i = 0; i < langObjects.Count; i++)
        {
            Spawner.Destroy (langObjects [i]);
        }

        langObjects.Clear ();
    }

    public void CancelClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound(null);

        if (this.tglGroup.ActiveToggles().Count() > 0)
        {
            Toggle t = tglGroup.ActiveToggles().FirstOrDefault();
            if(t != null)
            {
                // The current choice is turned off before the remembered one is turned back on,
                // which undoes a change the user did not confirm.
                t.isOn = false;
            }
            this.preselected.isOn = true;

        }

        EnableDisableObject(false);
    }

    /// <summary>
    /// Escape behaves like Cancel, but only while the popup is active.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CancelClickEvent();
        }
    }

}
