/*
 * Toggles the snow, rain and fire particle groups by activating their parent objects, driven by
 * two sets of flags. Each scene follows the same order: StartAdding copies current to previous and
 * clears current, SetWeather fills current from the parsed state, then Anim_ApplyNewSceneView
 * runs. That call turns off effects that were on and now are not, then turns on newly wanted ones.
 * CustomInit clears both sets.
 */
using System;
using Assets.Scripts.GamePlay;
using UnityEngine;

public class GameSceneWeather : MonoBehaviour
{
	public static GameSceneWeather instance;

	#region Editor Fields

	[SerializeField]
	private ParticleSystem[] snow, rain;
	[SerializeField]
	private ParticleSystem fire;

	#endregion

	#region Private Fields

	private GameObject snowParent;
	private GameObject rainParent;
	private GameObject fireParent;
	/// <summary>
	/// currState is the weather wanted for the next scene, and prevState is the weather shown
	/// before it.
	/// </summary>
	private GameSceneWeatherState currState, prevState;

	private class GameSceneWeatherState {
		public bool isWeatherRain, isWeatherSnow, isWeatherFire;
		public GameSceneWeatherState() {
		}

		public void CopyTo(GameSceneWeatherState t) {
			t.isWeatherRain = this.isWeatherRain;
			t.isWeatherSnow = this.isWeatherSnow;
			t.isWeatherFire = this.isWeatherFire;
		}

		public void Reset() {
			isWeatherRain = false;
			isWeatherSnow = false;
			isWeatherFire = false;
		}
	}

	#endregion

	private void Awake() { 
		instance = this;
		currState = new GameSceneWeatherState ();
		prevState = new GameSceneWeatherState ();
		// Only the first element's parent is toggled, so each array needs at least one element,
		// and its effects switch as one group through that parent.
		snowParent = snow [0].transform.parent.gameObject;
		rainParent = rain [0].transform.parent.gameObject;
		fireParent = fire.transform.parent.gameObject;

		DisableAllEffects ();
	}

	void DisableAllEffects()
	{
		snowParent.SetActive (false);
		rainParent.SetActive (false);
		fireParent.SetActive (false);
	}

	public void CustomInit() {
		currState.Reset ();
		prevState.Reset ();
	}

	public void StartAdding() {
		currState.CopyTo (prevState);
		currState.Reset ();
	}

	/// <summary>
	/// Returns how long new effects wait: 1 second if any effect was turned off, otherwise 0.
	/// Example: with rain before and snow now, rain goes off at once and snow comes on one second
	/// later. An effect on in both states is left untouched.
	/// </summary>
	public float Anim_ApplyNewSceneView() {
		float maxDuration = 0f;
		if (prevState.isWeatherFire && prevState.isWeatherFire != currState.isWeatherFire) {
			maxDuration = Math.Max (maxDuration, Anim_FadeOutFire ());
		}
		if (prevState.isWeatherSnow && prevState.isWeatherSnow != currState.isWeatherSnow) {
			maxDuration = Math.Max (maxDuration, Anim_FadeOutSnow ());
		}
		if (prevState.isWeatherRain && prevState.isWeatherRain != currState.isWeatherRain) {
			maxDuration = Math.Max (maxDuration, Anim_FadeOutRain ());
		}

		if(maxDuration > 0f) {
			// Invoke finds the method by its name string, so renaming Anim_OpenNewWeather would
			// silently break this delayed call.
			Invoke ("Anim_OpenNewWeather", maxDuration);
		} else {
			Anim_OpenNewWeather ();
		}
		return maxDuration;
	}

	float Anim_FadeOutFire() {
		fireParent.SetActive (false);
		return 1f;
	}

	float Anim_FadeOutSnow() {
		snowParent.SetActive (false);
		return 1f;
	}

	float Anim_FadeOutRain() {
		rainParent.SetActive (false);
		return 1f;
	}

	void Anim_FadeInFire() {
		fireParent.SetActive (true);
	}

	void Anim_FadeInSnow() {
		snowParent.SetActive (true);
	}

	void Anim_FadeInRain() {
		rainParent.SetActive (true);
	}
		
	void Anim_OpenNewWeather() {
		if (currState.isWeatherFire && prevState.isWeatherFire != currState.isWeatherFire) {
			Anim_FadeInFire ();
		}

		if (currState.isWeatherSnow && prevState.isWeatherSnow != currState.isWeatherSnow) {
			Anim_FadeInSnow ();
		}

		if (currState.isWeatherRain && prevState.isWeatherRain != currState.isWeatherRain) {
			Anim_FadeInRain ();
		}
	}

	public void CleanForEndOfChapter()
	{
	}

	public void Anim_SceneAnimNew() {
	}

	public void EnableDisable(bool v) {
		this.gameObject.SetActive (v);
	}
		
	public void SetWeather(GamePlayScreenState state) {
		currState.isWeatherFire = state.weather.isWeatherFire;
		currState.isWeatherSnow = state.weather.isWeatherSnow;
		currState.isWeatherRain = state.weather.isWeatherRain;
	}
}
