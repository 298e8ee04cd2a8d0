/*
 * Runs the slide-in side menu. OpenMenuScreen tweens it in from an off-screen x of -900, and each
 * button either slides it back out or snaps it to that hidden spot before opening another screen.
 * Several buttons also turn off ChapterScreen after a delay, so the chapter view stays behind the
 * incoming screen while it animates. Game-data loading sets the background, the logo and which
 * special-chapter panels show, and logout hides the menu. UpdatePlayerInfo fills the daily and
 * premium energy bars.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Assets.Scripts.DressUp;
using ThirdParty.Analytics;

public class MenuScreen : MonoBehaviour
{
    public static MenuScreen instance;

    [SerializeField] private RectTransform rectTransform;
    /// <summary>
    /// This is the off-screen resting point. Every close path resets anchoredPosition here, so the
    /// next OpenMenuScreen tween starts from the left.
    /// </summary>
    private Vector2 hiddenPosition = new Vector2(-900, 0);

    public AspectRatioFitter bgRatio;
    public AspectRatioFitter logoRatio;
    public Image bg;
    public Image logo;

    // Special Chapters
    public GameObject memoriesPanel;
    public GameObject dressupPanel;
	/// <summary>
	/// These are set from outside before game data loads; OnLoadGameData copies them onto the two
	/// panels.
	/// </summary>
	[HideInInspector]
	public bool isMemoriesEnabled;
	[HideInInspector]
	public bool isDressupEnabled;

    // Management Ap/Ep
    public Image imgEnergyFillBar;
    public Text txtEnergy;
    public Text txtEnergyPremium;
    public Image imgEnergyPremiumFillBar;
    /// <summary>
    /// Static and assigned outside this class; UpdatePlayerInfo divides by it to get the daily bar
    /// fill.
    /// </summary>
    public static int maxDaily;
    public static int startEnergy;

    public CanvasGroup canvasGroup;

    void Awake()
    {
        instance = this;
        ActionEvents.OnLoadGameData += OnLoadGameData;
        ActionEvents.OnLogoutPlayer += OnLogoutPlayer;
        EnableDisableObject(false);
    }

    void OnDestroy()
    {
        ActionEvents.OnLoadGameData -= OnLoadGameData;
        ActionEvents.OnLogoutPlayer -= OnLogoutPlayer;
    }

    public void EnableDisableObject(bool value)
    {
        gameObject.SetActive(value);
    }

    void OnLogoutPlayer()
    {
        EnableDisableObject(false);
    }

    void OnLoadGameData()
    {
        // The menu is turned on briefly while its art and panels are set up, then turned off at
        // the end, so it stays closed after loading.
        EnableDisableObject(true);
        bg.sprite = Resources.Load<Sprite>("Default/chapter-background");

        if (bg.sprite != null)
        {
            bgRatio.aspectRatio = (float)bg.sprite.texture.width / bg.sprite.texture.height;
        } 

        logo.sprite = Resources.Load<Sprite>("Default/logo");
        if (logo.sprite != null)
        {
            logoRatio.aspectRatio = (float)logo.sprite.texture.width / logo.sprite.texture.height;
        }

        rectTransform.anchoredPosition = hiddenPosition;

		memoriesPanel.SetActive(isMemoriesEnabled);
		dressupPanel.SetActive(isDressupEnabled);

        EnableDisableObject(false);
    }

    public void UpdatePlayerInfo(int energyDaily, int energyPremium)
    {
        // For example, energyDaily 15 with maxDaily 30 shows "15/30" and fills the bar to 0.5.
        // Premium energy is measured against a fixed 3000, so 1500 fills half its bar.
        txtEnergy.text = energyDaily + "/" + maxDaily;
		imgEnergyFillBar.fillAmount = (float)energyDaily / maxDaily;

        txtEnergyPremium.text = "" + energyPremium;
        imgEnergyPremiumFillBar.fillAmount = energyPremium / 3000f;
    }

    #region Buttons actions

    public void OpenMenuScreen()
    {
        EnableDisableObject(true);
        // Slides from the hidden x to 0 over 0.4 s.
        rectTransform.DOAnchorPosX(0, 0.4f).SetEase(Ease.OutQuad);
    }

    public void MenuScreenClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

        // Invoke calls by method name, so renaming UpdateOpenChildObject or WaitAndDisable breaks
        // these calls with no compile error.
        ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        rectTransform.DOAnchorPosX(hiddenPosition.x, 0.2f).SetEase(Ease.InQuad);
        // The 0.25 s delay outlasts the 0.2 s slide-out, so the object is not turned off
        // mid-tween.
        Invoke("WaitAndDisable", 0.25f); // delay real for anim
    }

    public void WaitAndDisable()
    {
        EnableDisableObject(false);
        rectTransform.anchoredPosition = hiddenPosition;
    }

    public void ChaptersClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
    }

    public void BankClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        InAppPurchaseScreen.instance.OpenBankScreen(false);
        // Snaps the menu away at once instead of tweening, since the bank screen opens over it.
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
        // ChapterScreen is turned off only after 0.5 s, which leaves it visible under the opening
        // screen's animation.
        Invoke("DisableChapterScreenWithDelay", 0.5f); // Wait for tween
        AnalyticsManager.SharedInstance.TrackContentEvent("bank");
    }

    public void FreeApClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        FreeApScreen.instance.LoadChestRewards();
        FreeApScreen.instance.OpenFreeAppScreen();
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
        // Also hides the chest animation on the chapter screen.
        ChapterScreen.instance.chestAnimation.SetActive(false);
        Invoke("DisableChapterScreenWithDelay", 0.5f); // Wait for tween
    }

    public void MemoriesClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        PicturePageScreen.instance.OpenPictureScreen();
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
        Invoke("DisableChapterScreenWithDelay", 0.5f); // Wait for tween
    }

    public void DressUpClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();

		DressUpScreen.instance.OpenDressUpScreen();
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);
        Invoke("DisableChapterScreenWithDelay", 0.5f); // Wait for tween
    }

    public void OurGamesClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);

        string strURL = "https://play.google.com/store/apps/dev?id=DEVELOPER_ID";
        Application.OpenURL(strURL);
    }

    public void ActuLinkClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        rectTransform.anchoredPosition = hiddenPosition;
        EnableDisableObject(false);

        // Opens whatever link the loaded config holds under links.actu.
        Application.OpenURL(GameManager.instance.getGameData().GetBigConfig().payload.links.actu);
    }

    #endregion

    void DisableChapterScreenWithDelay()
    {
        ChapterScreen.instance.EnableDisableObject(false);
    }

    void Update()
    {
        // Update runs only while the menu is active, so Escape closes it through the same
        // slide-out path as the close button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            MenuScreenClickEvent();
        }
    }
}
