/*
 * A loading overlay with an optional input blocker and a splash image. It tracks whether loading
 * is in progress so other code can query IsLoading.
 */
using UnityEngine;
using UnityEngine.UI;

using Assets.Scripts.Api;

public class LoadingPanel : MonoBehaviour
{

    [SerializeField]private Image imgSplashBackground;
    [SerializeField] private GameObject uiBlocker;

    [SerializeField] private OldMoatGames.AnimatedGifPlayer gifPlayer;

    public static LoadingPanel instance { get; private set; }

    private bool isLoading;
    private bool isGifReady;

    void Awake()
    {
        instance = this;

        // Only the splash is hidden at startup. The panel's own active state is left unchanged.
        this.EnableSplashBackground(false);
    }

    public void EnableDisableObject(bool value, bool shouldUIBlock = false)
    {
        this.isLoading = value;
        // The blocker is set on every call, so a call without shouldUIBlock turns it off.
        this.uiBlocker.SetActive(shouldUIBlock);
        gameObject.SetActive(value);
    }

    public void EnableSplashBackground(bool value)
    {
        this.imgSplashBackground.gameObject.SetActive(value);
    }

    public bool IsLoading()
    {
        return this.isLoading;
    }
}
