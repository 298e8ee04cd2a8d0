/*
 * Fills one chapter card from a server chapter record and turns taps on it into server calls.
 * DisplayChapterData stores the record and sets the card's look: a locked chapter is greyed and
 * shows a lock, an unlocked one can show a restart button, and the completion and continue flags
 * switch their icons. Play and restart each send a PUT for the stored chapter id. On a clean
 * response they record the avatar's chapter id in ChapterScreen and switch the game to the build
 * state. Restart first asks for confirmation through a popup, which calls back into PopupCallback.
 */
using System;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Proyecto26;
using RSG;
using ThirdParty.Analytics;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class DisplayChapter : MonoBehaviour {

	public Text txtChapterTitle;
	public Image imgBg;
	public GameObject imgLock;
	public AspectRatioFitter bgRatio;
	public Button btnReload;
	public Image[] imgChapters;
	public Material grayMaterial;
	[SerializeField]GameObject checkMark;
	[SerializeField]GameObject playIcon;
	/// <summary>
	/// The record from the last DisplayChapterData call. Every click handler reads its id, slug or
	/// flags, so the card must be displayed before any of them run.
	/// </summary>
	ChaptersGroupResponse.Chapter chapterDetail;

	#region Methods



	public void DisplayChapterData (int index, Sprite sprite,ChaptersGroupResponse.Chapter chapterDetail) {
		this.chapterDetail = chapterDetail;
		// The aspect ratio comes from the default background resource, not from the sprite passed
		// in, so every card gets the same shape.
		var s = Resources.Load<Sprite>("Default/chapter-background");
		this.bgRatio.aspectRatio = (float)s.texture.width / s.texture.height;
		imgBg.sprite = sprite;
		this.txtChapterTitle.text = chapterDetail.slug;
		// The restart button and lock are hidden first, so only the branches below decide whether
		// each one shows on a card that is displayed again.
		this.btnReload.gameObject.SetActive(false);
		this.imgLock.gameObject.SetActive (false);
		// A locked chapter greys the background, title and first chapter image by both tint and
		// grayMaterial. The else branch undoes both, and a null material puts the UI element back
		// on its default.
		if(chapterDetail.locked.parent){
			this.imgLock.SetActive(true);
			this.imgBg.color = Color.gray;
			this.txtChapterTitle.color = Color.gray;
			this.imgChapters[0].color = Color.gray;
			this.imgBg.material = this.grayMaterial;
			this.txtChapterTitle.material = this.grayMaterial;
			this.imgChapters[0].material = this.grayMaterial;
		}else{
			this.imgBg.color = Color.white;
			this.txtChapterTitle.color = Color.white;
			this.imgChapters[0].color = Color.white;
			this.imgBg.material = null;
			this.txtChapterTitle.material = null;
			this.imgChapters[0].material = null;
			// Restart is offered only on unlocked chapters that have can_restart set.
			if(chapterDetail.can_restart){
				this.btnReload.gameObject.SetActive(true);
			}
		}
		this.checkMark.SetActive (chapterDetail.completed);
		this.playIcon.SetActive (chapterDetail.can_continue);

	}

	public void ReloadClickEvent(){
		// Passes this component as the popup's target, so PopupCallback runs _RestartChapter once
		// the user confirms.
		PopupScreen.instance.DisplayPopupClickEvent (LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_RESTART_TITLE"),LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_RESTART_TEXT"), this, false, false);
	}


	public void _RestartChapter(){
		LoadingPanel.instance.EnableDisableObject (true);
		CSRequestHelper newRequest = new CSRequestHelper () {
			Uri = RestApi.getAPI_ChapterRestart (chapterDetail.id),
			Method = "PUT",
			Headers = GameManager.instance.getGameData ().buildAuthDict ()
		};
		// A logged-out response stops here before any error handling, and errors are reported
		// under the endpoint's name. Only an error-free response goes on to start the chapter.
		UnityAction<string> callback = (response) => {
			ChapterDataResponse.RootObject root = JsonUtility.FromJson<ChapterDataResponse.RootObject> (response);
			if (GameManager.instance.Response_IsLoggedOut (root))
				return;
			if (GameManager.instance.Response_HasErrors (root)) {
				GameManager.instance.Response_ShowErrors ("getAPI_ChapterRestart", root);
				return;
			}
			// The current chapter becomes the avatar's chapter id from the server, while
			// StartChapter still passes this card's own id, slug and title.
			ChapterScreen.currentChapterId = root.session.avatar.chapter_id;
			StartChapter ();
			AnalyticsManager.SharedInstance.TrackContentEvent("chapter_restart",string.Empty);
		};
		ClientServerManager.SendServerCall<string> (newRequest, callback);
	}

	public void PopupCallback(){
		_RestartChapter ();
	}

	void StartChapter() {
		GameManager.instance.SwitchTo (GameState.BUILD,chapterDetail.id,chapterDetail.slug, chapterDetail.title);
		AudioManager.SharedInstance.PlayGamePlayMusic(true);
	}

	public void PlayButtonClickEvent(){
		_PlayChapter ();
	}
		
	/// <summary>
	/// Same flow as _RestartChapter but against the start endpoint, and tracked as chapter_start.
	/// </summary>
	public void _PlayChapter(){
		LoadingPanel.instance.EnableDisableObject (true);
		CSRequestHelper newRequest = new CSRequestHelper () {
			Uri = RestApi.getAPI_ChapterStart (chapterDetail.id),
			Method = "PUT",
			Headers = GameManager.instance.getGameData().buildAuthDict()
		};
		UnityAction<string> callback = (response) => {
			ChapterDataResponse.RootObject root = JsonUtility.FromJson<ChapterDataResponse.RootObject> (response);
			if (GameManager.instance.Response_IsLoggedOut (root))
				return;
			if (GameManager.instance.Response_HasErrors (root)) {
				GameManager.instance.Response_ShowErrors ("getAPI_ChapterStart", root);
				return;
			}
			ChapterScreen.currentChapterId = root.session.avatar.chapter_id;
			StartChapter ();
			AnalyticsManager.SharedInstance.TrackContentEvent("chapter_start",string.Empty);
		};
		ClientServerManager.SendServerCall<string> (newRequest, callback);
	}

	/// <summary>
	/// Shows the locked-chapter popup only when the chapter is locked; on an unlocked card this
	/// does nothing.
	/// </summary>
	public void LockedChapterClickEvent(){
		if(chapterDetail.locked.parent)
			PopupScreen.instance.DisplayPopupClickEvent (LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_LOCKED_TITLE"),LocalizationManager.SharedInstance.GetValueForKey("CHAPTER_LOCKED_TEXT"),delegate(int buttonID){
				
			}, true,true);
	}

	#endregion
}
