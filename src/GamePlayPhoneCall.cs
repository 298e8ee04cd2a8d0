/*
 * Slides the phone-call overlay in from below and back out with DOTween. The first CustomInit
 * records the overlay's laid-out position and scale as its shown pose, then parks it hidden.
 * ShowPhoneInAnim and HidePhoneOutAnim tween between the two poses, and the hidden flag makes a
 * repeated call in the same direction do nothing. A hide turns the object off by a delayed Invoke,
 * which CustomInit and a later show cancel.
 */
using UnityEngine;
using DG.Tweening;

// The phone-call overlay of the gameplay screen, shown while the steps are in call mode
// (the call's lines stay in the usual npc and me bubbles).
public class GamePlayPhoneCall : MonoBehaviour
{
    private readonly Vector3 hiddenScale = new Vector3(0.5f, 0.5f, 0.5f);
    private readonly Vector3 hiddenLoc = new Vector3(0, -2000, 0);
    public static GamePlayPhoneCall instance;

    private bool hidden = true;
    /// <summary>
    /// Set once, so the shown pose is taken from the layout before any call has moved the overlay
    /// off-screen.
    /// </summary>
    private bool wasBaseInit = false;
    private Vector3 baseLoc;
    private Vector3 baseScale;

    void Awake()
    {
        instance = this;
        this.EnableDisableObject(false);
    }

    public void CustomInit()
    {
        if (!wasBaseInit)
        {
            wasBaseInit = true;
            baseLoc = transform.localPosition;
            baseScale = transform.localScale;
        }
        CancelInvoke("WaitAndDisable");
        transform.localPosition = new Vector3(hiddenLoc.x, hiddenLoc.y, hiddenLoc.z);
        transform.localScale = new Vector3(hiddenScale.x, hiddenScale.y, hiddenScale.z);
        hidden = true;
        this.EnableDisableObject(false);
    }

    public void EnableDisableObject(bool value)
    {
        this.gameObject.SetActive(value);
    }

    public void ShowPhoneInAnim()
    {
        if (hidden)
        {
            hidden = false;
            CancelInvoke("WaitAndDisable");
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(transform.DOLocalMoveY(baseLoc.y, 1, false));
            // The grow starts 0.7 s into the 1 s slide and so ends at 1.2 s.
            mySequence.Insert(0.7f, transform.DOScale(baseScale, 0.5f));

            gameObject.SetActive(true);
        }
    }

    public void HidePhoneOutAnim()
    {
        if (!hidden)
        {
            hidden = true;
            Sequence mySequence = DOTween.Sequence();
            mySequence.Append(transform.DOLocalMoveY(hiddenLoc.y, 1, false));
            mySequence.Insert(0.0f, transform.DOScale(hiddenScale, 1f));
            // Matches the 1 s tweens, so the object turns off only after it has left the screen.
            Invoke("WaitAndDisable", 1f);
        }
    }

    private void WaitAndDisable()
    {
        this.EnableDisableObject(false);
    }
}
