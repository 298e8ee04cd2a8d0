/*
 * Shows one reward as an icon and an x-amount label, loading the icon through AssetCache and
 * playing a short pop-in before the object deactivates itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomRewardView : MonoBehaviour
{
	[SerializeField] Image iconImage;
	[SerializeField] Text amountText;
    string imageKey = string.Empty;

    public void InitReward (string imgURL, int amount, string name)
	{
		// Adding the object name keeps cache keys apart when several views show a reward with the
		// same name.
		imageKey = "chest_reward_" + name + "_" + gameObject.name;
		if (!string.IsNullOrEmpty (imgURL))
        {
            AssetCache.instance.EnqueueOneResAndWait(imageKey, imgURL, (success) =>
            {
                if (!success)
                {
                    // A retry reruns the whole of InitReward, which restarts the label and the
                    // animation as well.
                    GameManager.instance.Response_ErrorRetry(0, () => { InitReward(imgURL, amount, name); });
                    return;
                }
                iconImage.sprite = AssetCache.instance.LoadSprite(imageKey);
            });
        }

        amountText.text = "x" + amount;
        amountText.canvasRenderer.SetAlpha (0);
        iconImage.transform.localScale = Vector3.zero;
        StartCoroutine (StartAnim ());
    }

    IEnumerator StartAnim ()
    {
        iTween.ScaleTo (iconImage.gameObject, iTween.Hash ("scale", Vector3.one, "time", 0.5f, "islocal", true));
        iTween.MoveBy (iconImage.gameObject, iTween.Hash ("y", 5, "time", 0.5f, "islocal", true));
        amountText.CrossFadeAlpha (1, 0.5f, false);
        // The object deactivates 2 s after the start, which is 1.5 s after the 0.5 s tweens end.
        yield return new WaitForSeconds (2f);
        gameObject.SetActive (false);
    }
}
