/*
 * Shows a promoted game. The background and logo are downloaded into the asset cache under local
 * names built from a fixed prefix plus the URL's file name. Both are then loaded as sprites once
 * the download is ready. A failed download offers a retry that enqueues both images again. A tap
 * tracks the game's name and opens its Android store link.
 */
using System.Collections.Generic;
using System.IO;
using Assets.Scripts.Helpers;
using ThirdParty.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class DisplayOurGame : MonoBehaviour
{

	public Text txtButtonTitle;
	public Image imgGameBg,imgGameLogo;
	public AspectRatioFitter aspectRatio,aspectRatioLogo;
	string url;
	/// <summary>
	/// This name field hides the inherited object name, so assigning it does not rename the
	/// GameObject.
	/// </summary>
	string imageUrl,logoUrl,name;

	public void DisplayOurGameData(OurGamesResponse.Items item) {

		this.txtButtonTitle.text = item.button;
		this.imageUrl = item.asset.src;
		this.logoUrl = item.logo;
		this.name = item.name;
		this.url = item.store.android;

		// For example, an image URL ending in back.png is cached as promote_ui_back_back.png.
		// OnImagesLoaded rebuilds the same names to find the files, so the prefixes must stay in
		// step.
		string localFileName = "promote_ui_back_" + Path.GetFileName(this.imageUrl);
		string localLogoName = "promote_ui_logo_" + Path.GetFileName(this.logoUrl);

		_downloadPromoGfx(localFileName,localLogoName);

	}

	#region Load Dil Images
	private void _downloadPromoGfx(string promoteGfxName, string promoteGfxLogo)
	{
		Dictionary<string, Asset> assetList = new Dictionary<string,Asset>
		{
			{promoteGfxName, new Asset(){srcUrl = this.imageUrl,isExpirable = false,forceLocalFileName = promoteGfxName}},
			{promoteGfxLogo, new Asset(){srcUrl = logoUrl,isExpirable = false,forceLocalFileName = promoteGfxLogo}}
		};

		AssetCache.instance.EnqueueResAndWait(assetList, OnImagesLoaded);
	}

	private void OnImagesLoaded(bool success)
	{
		if (!success)
		{
			GameManager.instance.Response_ErrorRetry (0, delegate {
				string localFileName = "promote_ui_back_" + Path.GetFileName(this.imageUrl);
				string localLogoName = "promote_ui_logo_" + Path.GetFileName(this.logoUrl);
				_downloadPromoGfx(localFileName,localLogoName);
			});
			return;
		}

		var fn = "promote_ui_back_" + Path.GetFileName(this.imageUrl);
		imgGameBg.sprite = AssetCache.instance.LoadSprite (fn);
		// Each aspect ratio is updated only when its sprite loaded, so a missing file leaves the
		// previous ratio in place.
		if (imgGameBg.sprite != null) {
			aspectRatio.aspectRatio = (float)imgGameBg.sprite.texture.width / imgGameBg.sprite.texture.height;
		}

		var ln = "promote_ui_logo_" + Path.GetFileName(this.logoUrl);
		imgGameLogo.sprite = AssetCache.instance.LoadSprite (ln);

		if (imgGameLogo.sprite != null) {
			aspectRatioLogo.aspectRatio = (float)imgGameLogo.sprite.texture.width / imgGameLogo.sprite.texture.height;
		}

	}
	#endregion

	public void DicoverButtonClickEvent(){
		AnalyticsManager.SharedInstance.TrackContentEvent("tap_promote", this.name);
		Application.OpenURL (this.url);
	}
}
