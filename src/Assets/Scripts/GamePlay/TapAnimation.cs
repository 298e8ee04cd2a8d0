/*
 * Shows a looping hand hint. Enabling it shows the hand and its text and tweens the hand between
 * anchored Y 162 and 182, 0.7 seconds each way, repeating forever. Disabling hides both and kills
 * the tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.GamePlay
{
	public class TapAnimation : MonoBehaviour
	{
		public static TapAnimation instance;

		[SerializeField]
		private RectTransform rectHand1;
		[SerializeField]
		private Text handText;
		[SerializeField]
		private Image handMe;
		private Sequence mySequence;

		void Awake()
		{
			instance = this;
			EnableDisableObject(false);
		}

		public void EnableDisableObject(bool value)
		{
			handMe.gameObject.SetActive(value);
			handText.gameObject.SetActive(value);
			if (value)
			{
				StartAnim();
			}
			else
			{
				StopAnim();
			}
		}

		public void StartAnim()
		{
			// Killing any running sequence first keeps repeated enables from stacking loops.
			StopAnim();
			rectHand1 = handMe.GetComponent<RectTransform>();
			mySequence = DOTween.Sequence();
			mySequence.Append(rectHand1.DOAnchorPosY(162.0f, 0.7f).SetEase(Ease.InOutQuart));
			mySequence.Append(rectHand1.DOAnchorPosY(182.0f, 0.7f).SetEase(Ease.InOutQuart));
			mySequence.SetLoops(-1);
			mySequence.Play();
		}

		public void StopAnim()
		{
			if (mySequence != null)
			{
				mySequence.Kill();
			}
		}
	}
}
