/*
 * Shows a full-screen panel that slides up from below the screen and fades in when opened, and
 * slides down, fades out and deactivates when closed. Opening and closing share a delayed
 * WaitAndDisable call, so each open cancels any pending one. Spawned list items are kept in
 * spawnObjects and destroyed together by ResetData, which also runs on logout. Closing hands
 * control back to the chapter screen and refreshes the promotion panel.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class OurGamesScreen : MonoBehaviour {
	public static OurGamesScreen instance;

    [SerializeField]
	RectTransform rectTransform;
	Vector2 hiddenPosition;

    [SerializeField]
	ScrollRectEx scroll;
	public CanvasGroup canvasGroup;

	public Transform ourGamesDataParent;
	List<OurGamesResponse.Items> ourGamesDataList = new List<OurGamesResponse.Items>();
	List<GameObject> spawnObjects = new List<GameObject>();

	void Awake()
	{
		instance = this;
		hiddenPosition = new Vector2(0, -Screen.height);
		ActionEvents.OnLoadGameData += OnLoadGameData;
		ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
		EnableDisableObject(false);


	}

	private void OnEnable()
	{
		scroll.verticalNormalizedPosition = 1;
	}

	public void EnableDisableObject(bool value)
	{
		this.gameObject.SetActive(value);
	}

	void OnLoadGameData()
	{
		rectTransform.anchoredPosition = hiddenPosition;
	}

	void OnLogoutPlayer()
	{
        ResetData();
		EnableDisableObject(false);
	}

	public void LoadOurGameData()
	{
	}

	public void OpenOurScreen()
	{
		// Without this, a close followed quickly by an open would let the pending WaitAndDisable
		// deactivate the reopened screen.
		CancelInvoke("WaitAndDisable");
		canvasGroup.alpha = 0;
		EnableDisableObject(true);
		rectTransform.DOAnchorPosY(0, 0.5f).SetEase(Ease.InQuad);
		canvasGroup.DOFade(1, 0.2f);
		ThirdParty.Analytics.AnalyticsManager.SharedInstance.TrackContentEvent("our_game", string.Empty);
	}

	void SpawnOurGamesData()
	{
		for(int i=0;i<ourGamesDataList.Count;i++)
		{
			GameObject _spawn = Spawner.Spawn("OurGame");
			DisplayOurGame _script = _spawn.GetComponent<DisplayOurGame>();
			_script.DisplayOurGameData(ourGamesDataList[i]);

			_spawn.transform.SetParent(ourGamesDataParent);
			_spawn.transform.localScale = new Vector3(1, 1, 1);
			_spawn.transform.localPosition = Vector3.zero;
			spawnObjects.Add(_spawn);
		}
	}

	public void ResetData()
	{
		for(int i=0;i<spawnObjects.Count;i++)
		{
			Spawner.Destroy(spawnObjects[i]);
		}
		spawnObjects.Clear();
		ourGamesDataList.Clear();

	}
	#region Click Events
	public void CloseClickEvent()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound ();
		ChapterScreen.instance.EnableDisableObject(true);
		ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
		rectTransform.DOAnchorPosY(hiddenPosition.y, 0.3f).SetEase(Ease.OutQuad);
		canvasGroup.DOFade(0, 0.5f);
		// 0.45 s is after the 0.3 s slide ends; WaitAndDisable then snaps the panel back to the
		// hidden position so the next open slides up again.
		Invoke("WaitAndDisable",0.45f);
		PromoteGame.instance.DisplayPromoteData();
	}

	public void WaitAndDisable()
	{
		EnableDisableObject(false);
		rectTransform.anchoredPosition = hiddenPosition;	
	}

	#endregion

	void Update()
	{
		// Update runs only while the object is active, so Escape closes this screen only when it
		// is shown.
		if (Input.GetKeyDown (KeyCode.Escape))
			CloseClickEvent ();
	}
}
