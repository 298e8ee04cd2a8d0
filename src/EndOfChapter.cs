using UnityEngine;
using DG.Tweening;

// The end-of-chapter panel of the gameplay screen: shown a moment after the chapter's last step,
// it goes on with the next chapter or back to the chapter list.
public class EndOfChapter : MonoBehaviour
{
    public static EndOfChapter instance;

    public CanvasGroup canvasGroup;
    public GameObject btnNextChapter;

    [HideInInspector]
    public int currentChapterId;
    [HideInInspector]
    public int nextChapterValue = -1;

    private const float SHOW_DELAY = 1f;

    void Awake()
    {
        instance = this;
        EnableDisable(false);
    }

    public void EnableDisable(bool value)
    {
        if (!value)
        {
            CancelInvoke("ShowPanel");
        }
        gameObject.SetActive(value);
    }

    public void EnableDelayed()
    {
        CancelInvoke("ShowPanel");
        Invoke("ShowPanel", SHOW_DELAY);
    }

    private void ShowPanel()
    {
        btnNextChapter.SetActive(nextChapterValue != -1);
        EnableDisable(true);
        canvasGroup.alpha = 0;
        canvasGroup.DOFade(1.0f, 0.5f);
    }

    public void NextChapterClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisable(false);
        // 1: the chapter list starts its current chapter, which the server has moved on to the next one.
        GameManager.instance.SwitchTo((int)GameManager.SceneType.mainmenu, 1, string.Empty, string.Empty);
    }

    public void ChaptersClickEvent()
    {
        AudioManager.SharedInstance.PlayButtonClickedSound();
        EnableDisable(false);
        GameManager.instance.SwitchTo(GameManager.SceneType.mainmenu);
    }
}
