/*
 * Shows a picture gallery panel that requests its item list from the server each time it opens,
 * spawns one display object per item under pictureDataParent, and slides and fades in from below.
 * Closing destroys the spawned items at once, returns to the chapter screen and deactivates the
 * panel after a delay, which a later open cancels. Loading game data hides the panel and moves it
 * back below the screen.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class PicturePageScreen : MonoBehaviour {
	public static PicturePageScreen instance;

	RectTransform rectTransform;

	public Transform pictureDataParent;
	List<PicturePageResponse.Items> pictureDataList = new List<PicturePageResponse.Items>();
	List<GameObject> spawnObjects = new List<GameObject>();
	public CanvasGroup canvasGroup;
	public Image imageView;

	private Vector2 hiddenPosition;
	void Awake()
	{
		instance = this;
		hiddenPosition = new Vector2(0, -Screen.height);
		rectTransform = GetComponent<RectTransform>();
		ActionEvents.OnLoadGameData += OnLoadGameData;
		EnableDisableObject(false);
	}

	public void EnableDisableObject(bool value)
	{
		this.gameObject.SetActive(value);
	}

	void OnLoadGameData()
	{
		EnableDisableObject(false);
		rectTransform.anchoredPosition = hiddenPosition;
	}

    /// <summary>
    /// The loading panel is hidden before the response is parsed, so it closes on every response
    /// that reaches this callback. A logged-out response returns before the error check. Only a
    /// clean response replaces the list and the spawned items.
    /// </summary>
    void LoadPictureData()
    {
        LoadingPanel.instance.EnableDisableObject(true, false);
        CSRequestHelper currentRequest = new CSRequestHelper()
		{
			Uri = RestApi.getAPI_GetPictureList(),
			Method = "GET",
			Headers = GameManager.instance.getGameData().buildAuthDict()
		};
		ClientServerManager.SendServerCall<string>(currentRequest,(response)=>{
			LoadingPanel.instance.EnableDisableObject (false,false);
			PicturePageResponse.RootObject data = JsonUtility.FromJson<PicturePageResponse.RootObject>(response);

			if(GameManager.instance.Response_IsLoggedOut(data))
				return;

			if(GameManager.instance.Response_HasErrors(data)){
				GameManager.instance.Response_ShowErrors("getAPI_GetPictureList", data,true);
				return;
			}
			// Old items are cleared only after a response passes both checks, so a failed request
			// leaves the current list on screen.
			ResetData();
			pictureDataList = data.payload.items;
			SpawnPictureData();
		},true);
	}

	void SpawnPictureData()
	{
		for(int i=0;i<pictureDataList.Count;i++)
		{
			GameObject _spawn = Spawner.Spawn("Picture");
			DisplayPicture _script = _spawn.GetComponent<DisplayPicture>();

			_script.DisplayPictureData(pictureDataList[i]);

			_spawn.transform.SetParent(pictureDataParent);
			// SetParent keeps world scale by default, so scale is reset to one to make items match
			// the parent layout.
			_spawn.transform.localScale = new Vector3(1, 1, 1);
			spawnObjects.Add(_spawn);
		}
	}

	void ResetData()
	{
		for(int i=0;i<spawnObjects.Count;i++)
		{
			Spawner.Destroy(spawnObjects[i]);
		}
		spawnObjects.Clear();
		pictureDataList.Clear();

	}

	#region Click Events
	public void OpenPictureScreen()
	{
		CancelInvoke("WaitAndDisable");
		// The request is sent before the panel becomes visible, so items appear whenever the
		// callback runs.
		LoadPictureData();
		canvasGroup.alpha = 0;
		EnableDisableObject(true);
		rectTransform.DOAnchorPosY(0, 0.3f).SetEase(Ease.InQuad);
		canvasGroup.DOFade(1, 1);
	}

	public void CloseClickEvent()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound ();
		ChapterScreen.instance.EnableDisableObject(true);
		ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
		rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
		canvasGroup.DOFade(0, 0.5f);
		// Items are destroyed right away while the slide and fade are still running; the object is
		// deactivated 0.75 s later, after both tweens end.
		ResetData();
		Invoke("WaitAndDisable",0.75f);
	}

	public void WaitAndDisable()
	{
		EnableDisableObject(false);
		rectTransform.anchoredPosition = hiddenPosition;	
	}
	#endregion

	void Update()
	{
		if (Input.GetKeyDown (KeyCode.Escape))
			CloseClickEvent ();
	}
}
