/*
 * Runs a persistent, single-instance rate-the-app dialog shown on a growing day schedule stored in
 * PlayerPrefs. The first scheduled check only records the time and a one-day interval. Later
 * checks show the dialog once enough days have passed and step the interval through RATE_DAYS.
 * Rating or cancelling sets a flag that stops non-forced showings.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Assets.Scripts;

public class RateUs:MonoBehaviour
{
	private const string IS_RATED_PLAYER_PREFS_KEY = "is_rated";
	private const string LAST_SHOWN_AT = "last_rate_shown_at";
	private const string NEXT_SHOW_AT = "next_rate_show_at";
	private readonly int[] RATE_DAYS = {1,7,14,30};

	[SerializeField] private Text titleText;
	[SerializeField] private Text descriptionText;
	private static RateUs _instance;

    public static RateUs SharedInstance{
		get{return _instance;}
	}

	private void Awake()
	{
		// Any later instance destroys itself, so the first one stays across scene loads.
		if(_instance == null){
			_instance = this;
			DontDestroyOnLoad (gameObject);
			EnableDisableObject(false);
		}else{
			DestroyImmediate (gameObject);
		}
	}

	void Start()
	{
        titleText.text = LocalizationManager.SharedInstance.GetValueForKey("APP_RATE_TITLE").Replace("{{ name }}",
            GameManager.instance.getGameData().GetBigConfig().payload.game.appname);
        descriptionText.text = LocalizationManager.SharedInstance.GetValueForKey("APP_RATE_MESSAGE").Replace("{{ name }}",
            GameManager.instance.getGameData().GetBigConfig().payload.game.appname);
    }

    public void EnableDisableObject(bool value){
		// Returns early when the dialog is already shown, so the scale-in animation does not
		// restart.
		if (value && gameObject.activeSelf) {
			return;
		}
		gameObject.SetActive(value);
		if(value)
        {
            transform.GetChild(0).localScale = Vector3.zero;
            iTween.ScaleTo(transform.GetChild(0).gameObject, iTween.Hash("scale", Vector3.one, "time", 0.15f,
                "easetype", iTween.EaseType.linear));
        }
	}
	public void ShowRateUsOnDayBasis()
	{
		if (PlayerPrefs.HasKey(LAST_SHOWN_AT))
        {
            if(ShouldShow())
            {
                ShowRateUs(false);
                UpdateNextShow();
            }
        }else{
            PlayerPrefs.SetString(LAST_SHOWN_AT, DateTime.Now.ToString());
            PlayerPrefs.SetInt(NEXT_SHOW_AT, 1);
        }
	}

    bool ShouldShow()
    {
        DateTime _lastShownAt = DateTime.Parse(PlayerPrefs.GetString(LAST_SHOWN_AT));
        int _nextShowAfter = PlayerPrefs.GetInt(NEXT_SHOW_AT, 1);
        // For example, with the last showing at day 0 and an interval of 7, day 6.9 gives false
        // and day 7 gives true.
        if ((DateTime.Now - _lastShownAt).TotalDays >= _nextShowAfter)
            return true;
        return false;
    }

    void UpdateNextShow()
    {
        int _currentNextShow = PlayerPrefs.GetInt(NEXT_SHOW_AT, 1);
        int _newNextShow = -1;
        // The loop stops before the last entry, so 1 becomes 7, 7 becomes 14 and 14 becomes 30. A
        // value of 30, or any other value, matches nothing and the -1 becomes 0, after which
        // ShouldShow is true on every check.
        for (int i=0; i<RATE_DAYS.Length - 1; ++i)
        {
            if(_currentNextShow == RATE_DAYS[i])
            {
                _newNextShow = RATE_DAYS[i + 1];
                break;
            }
        }
        if (_newNextShow <= -1)
            _newNextShow++;
        PlayerPrefs.SetString(LAST_SHOWN_AT, DateTime.Now.ToString());
        PlayerPrefs.SetInt(NEXT_SHOW_AT, _newNextShow);
    }

	public void ShowRateUs(bool showForced = false){
		// Forced calls ignore the rated flag; ShowRateUsOnDayBasis calls this unforced.
		if (PlayerPrefs.GetInt(IS_RATED_PLAYER_PREFS_KEY, 0) == 0 || showForced) {
			EnableDisableObject (true);
		}
	}

	public void OnRateClickEvent(){
        string _storeLink = Utils.GetStoreLink();
        Application.OpenURL (_storeLink);
        EnableDisableObject (false);
		PlayerPrefs.SetInt(IS_RATED_PLAYER_PREFS_KEY, 1);
	}

	public void OnLaterClickEvent(){
		EnableDisableObject (false);
	}

	/// <summary>
	/// Cancel sets the same flag as rating, so the day-based prompt no longer appears; Later leaves
	/// the flag unset.
	/// </summary>
	public void OnCancelClickEvent(){
		EnableDisableObject (false);
		PlayerPrefs.SetInt (IS_RATED_PLAYER_PREFS_KEY, 1);
	}
}
