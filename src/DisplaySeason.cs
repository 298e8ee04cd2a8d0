/*
 * Builds one season section. For each chapter it spawns a card, fills it, parents it in list order
 * and keeps it so ClearCurrentData can return it. If a chapter matches ChapterScreen's current
 * chapter, the horizontal scroll moves toward that chapter. SetScroll can later move the outer
 * vertical scroll to this section.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DisplaySeason : MonoBehaviour
{
	public List<ChaptersGroupResponse.Chapter> chapters;

	public Text txtGroupName;

	public Transform chapterObjectParent;

    private List<GameObject> chaptersList = new List<GameObject>();

    GameObject nativeAdGO;
    public bool hasCurrentChapter;

	public void DisplaySeasonData(string groupName, List<ChaptersGroupResponse.Chapter> chapters)
	{
		this.chapters = chapters;
		this.txtGroupName.text = groupName;


		// These stay -1 and 0 unless the current chapter is in this season, and they are only read
		// in that case.
		int index = -1;
		int total = 0;
		for (var i=0;i<chapters.Count;i++) {
			
			var chapterObject = Spawner.Spawn ("Chapter");
			chapterObject.GetComponent<DisplayChapter> ().DisplayChapterData (i + 1, Resources.Load<Sprite> ("Default/chapter-background"), chapters [i]);
			chapterObject.transform.SetParent (chapterObjectParent);
			chapterObject.transform.localScale = new Vector2 (1f, 1f);
			chapterObject.transform.localPosition = Vector3.zero;
			chapterObject.transform.SetSiblingIndex (i);
			chaptersList.Add (chapterObject);

			if (ChapterScreen.instance.currentChapterData.id == chapters [i].id) {
				index = i;
				total = chapters.Count;
				hasCurrentChapter = true;
			}
		}

		if (nativeAdGO != null) {
			GameObject.Destroy (nativeAdGO);
			nativeAdGO = null;
		}

		if(hasCurrentChapter){
			// For example, the current chapter at index 2 of 8 gives 2 / 8 = 0.25, clamped to the
			// 0 to 1 range.
			float normValues = index / (float)total;
			ScrollRectEx sc = chapterObjectParent.parent.GetComponent<ScrollRectEx> ();
			normValues = Mathf.Clamp01 (normValues);
			sc.horizontalNormalizedPosition = normValues;
		}

	}

	public void SetScroll(){
		if (hasCurrentChapter) {
			ScrollRectEx sc = transform.parent.parent.parent.GetComponent<ScrollRectEx> ();
			// For example, sibling index 2 gives 2 / 4.5 ≈ 0.444, so the position becomes ≈ 0.556.
			// Index 5 gives 1 - 1.11 ≈ -0.11, because this value is not clamped.
			float normValues = transform.GetSiblingIndex () / 4.5f;
			sc.verticalNormalizedPosition = 1 - normValues;
		}

	}

    public void ClearCurrentData()
    {
        for(int i =0; i<chaptersList.Count; i++)
        {
            Spawner.Destroy(chaptersList[i]);
        }
        chaptersList.Clear();
        // DisplaySeasonData only ever sets this flag to true, so the reset here keeps it from
        // carrying over to the next season.
        hasCurrentChapter = false;
    }
}
