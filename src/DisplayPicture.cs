/*
 * Shows one gallery picture. A locked item is tinted black with a lock icon and nothing is
 * downloaded. An unlocked item downloads its media into the asset cache as picture_ui_back_ plus
 * the file name, then sets the sprite and aspect ratio. A failed download offers a retry. A tap
 * puts the cached sprite into the screen's shared image view and opens its parent.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Helpers;
using UnityEngine;
using UnityEngine.UI;

public class DisplayPicture : MonoBehaviour
{
	public Text txtName;
	public AspectRatioFitter aspectRatio;
	string imageUrl;
	public Image imgGameBg,imgLock;

	public void DisplayPictureData(PicturePageResponse.Items item){
		
		this.txtName.text = item.name;
		// imageUrl is set only in this branch, so it keeps any earlier value for a locked item.
		if (item.unlocked) {
			imgLock.gameObject.SetActive (false);
			imgGameBg.color = Color.white;
			this.imageUrl = item.media;
			_DownloadPictureData ();
		} else {
			imgGameBg.color = Color.black;
			imgLock.gameObject.SetActive (true);
		}
	}

	#region Load Dil Images
	private void _DownloadPictureData()
	{
		string localFileName = "picture_ui_back_" + Path.GetFileName(imageUrl);

		Dictionary<string, Asset> assetList = new Dictionary<string,Asset>
		{
			{localFileName, new Asset(){srcUrl = imageUrl,isExpirable = false}},
		};

		AssetCache.instance.EnqueueResAndWait(assetList,OnImagesLoaded);
	}

	private void OnImagesLoaded(bool success)
	{
		if (!success)
		{
			GameManager.instance.Response_ErrorRetry (0, delegate {
				_DownloadPictureData();
			});
			return;
		}
		var fileName = "picture_ui_back_" + Path.GetFileName(imageUrl);
		// The ratio is width over height; for example, a 1024 by 768 texture gives about 1.33.
		aspectRatio.aspectRatio = (float)AssetCache.instance.LoadSprite(fileName).texture.width / AssetCache.instance.LoadSprite(fileName).texture.height;
		imgGameBg.sprite = AssetCache.instance.LoadSprite (fileName);
	}
	#endregion

	public void ImageViewClickEvent(){
		var fileName = "picture_ui_back_" + Path.GetFileName(imageUrl);
		aspectRatio.aspectRatio = (float)AssetCache.instance.LoadSprite(fileName).texture.width / AssetCache.instance.LoadSprite(fileName).texture.height;
		PicturePageScreen.instance.imageView.sprite = AssetCache.instance.LoadSprite (fileName);
		PicturePageScreen.instance.imageView.transform.parent.gameObject.SetActive (true);

	}
}
