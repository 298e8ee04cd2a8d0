/*
 * Runs the settings panel that slides in from above, shows music and sound-effect toggles taken
 * from AudioManager, and can send the player back to the title scene. OpenSettingsScreen activates
 * the panel, places it at the hidden offset and tweens it to y 0. CloseTheScreenClickEvent tweens
 * it back, then WaitAndDisable turns it off once the tween has had time to finish.
 */
using RSG;

using Newtonsoft.Json;

using Proyecto26;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Security;

public class GameOptionsScreen : MonoBehaviour
{
	public static GameOptionsScreen instance;

	[SerializeField]
	private RectTransform rectTransform;
	public Toggle musicToggle;
	public Toggle backgroundEffectToggle;

	public CanvasGroup canvasGroup;

	private Vector2 hiddenPosition = new Vector2 (0, 500);

	void Awake ()
	{
		instance = this;

		// Starts hidden but keeps its static reference, so other screens can open it later through
		// instance.
		EnableDisableObject (false);
	}

	public void EnableDisableObject (bool value)
	{
		gameObject.SetActive (value);

		if (value) {
			// The toggles are refreshed from AudioManager each time the panel is shown, so they
			// match any change made elsewhere.
			musicToggle.isOn = AudioManager.SharedInstance.IsMusicEnabled();
		    backgroundEffectToggle.isOn = AudioManager.SharedInstance.IsSfxEnabled();


		}

		// Moving to the hidden offset (y 500) on every call means an open tween always starts from
		// above the screen.
		rectTransform.anchoredPosition = hiddenPosition;
	}

	void OnLoadGameData ()
	{

	}

	public void EnableMusicClickEvent ()
	{
		AudioManager.SharedInstance.ToggleMusicSettings();
		AudioManager.SharedInstance.PlayButtonClickedSound(null);
	}
	public void EnableBackgroundClickEvent ()
	{
		AudioManager.SharedInstance.ToggleSfxSettings();
		AudioManager.SharedInstance.PlayButtonClickedSound(null);
	}
	public void ExitTheGameClickEvent ()
	{
		CloseTheScreenClickEvent();

		GameManager.instance.SwitchTo (SceneList.TitleScene, 0, string.Empty, string.Empty);
		PromoteGame.instance.DisplayPromoteData ();
		AudioManager.SharedInstance.PlayBackgroundMusic(true, 0.0f);
	}
	public void ReportClickEvent ()
	{
	}

	public void PreviuslyClickEvent ()
	{
	}
	public void EnableEffectsClickEvent ()

	{

	}

	public void OpenSettingsScreen ()

	{

		EnableDisableObject (true);

		rectTransform.DOAnchorPosY (0, 0.3f).SetEase (Ease.OutQuad);
	}

	public void CloseTheScreenClickEvent ()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound(null);

		// Refreshes the gameplay screen by method name after 0.15s, so the refresh happens while
		// this panel is still sliding away.
		GamePlayScreen.instance.Invoke ("UpdateOpenChildObject", 0.15f);

		rectTransform.DOAnchorPosY (hiddenPosition.y, 0.3f).SetEase (Ease.OutQuad);

		// 0.45s is longer than the 0.3s slide, so the panel is only turned off after it has moved
		// off screen.
		Invoke ("WaitAndDisable", 0.45f);
	}

	void WaitAndDisable ()
	{
		rectTransform.anchoredPosition = hiddenPosition;
		EnableDisableObject (false);
	}

	void Update ()
	{
		// Update only runs while the panel is active, so Escape closes it only when it is showing.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			CloseTheScreenClickEvent ();
		}
	}
}
