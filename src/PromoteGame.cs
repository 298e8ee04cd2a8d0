/*
 * Fills a promotion banner with a button label, background image, game logo and store link, either
 * from a server request or from promotion data passed in. Both paths store the image and logo URLs
 * in fields and queue both downloads in AssetCache, under keys built from a prefix and the file
 * name. OnImagesLoaded reads the sprites back under the same keys and sets each aspect ratio
 * fitter. A failed download is retried through the game manager using the stored URLs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

public class PromoteGame : MonoBehaviour {

	public static PromoteGame instance;
	public Text txtButtonName;
	public Image imgBg;
	public Image imgGameLogo;

	public AspectRatioFitter aspectRatio;
	public AspectRatioFitter aspectRatioLogo;

	string url;
	string imageUrl;
	string logoUrl;
	string gameName;
	void Awake ()
	{
		instance = this;

		EnableDisableObject (false);
	}

	public void EnableDisableObject(bool value)
	{
		this.gameObject.SetActive(value);
	}

    public void DisplayPromoteData()
    {
        // Nothing is requested when no user is logged in; otherwise the images are blanked and a
        // loading label is shown until the response arrives.
        if(GameManager.instance.getGameData().IsUserLoggedIn())
        {
            imgBg.sprite = null;
            imgGameLogo.sprite = null;
            txtButtonName.text = LocalizationManager.SharedInstance.GetValueForKey("LOADING3");
            _GetPromoteDetails();
        }
    }

    void _GetPromoteDetails()
    {
          CSRequestHelper currentRequest = new CSRequestHelper()
        {
            Uri = RestApi.getAPI_GetPromoteDetails(),
            Method = "GET",
            Headers = GameManager.instance.getGameData().buildAuthDict()
        };
        ClientServerManager.SendServerCall<string>(currentRequest, (response) => {
            PromoteWelsanoGames.RootObject data = JsonUtility.FromJson<PromoteWelsanoGames.RootObject>(response);
            if (GameManager.instance.Response_IsLoggedOut(data))
                return;
            if (GameManager.instance.Response_HasErrors(data))
            {
                GameManager.instance.Response_ShowErrors("getAPI_GetPromoteDetails", data);
                return;
            }

            txtButtonName.text = data.payload.item.button;
            imageUrl = data.payload.item.asset.src;
            logoUrl = data.payload.item.logo;
            Dictionary<string, Asset> _assetList = new Dictionary<string, Asset>()
            {
                { "promote_ui_back_" + Path.GetFileName(imageUrl), new Asset{ srcUrl = data.payload.item.asset.src } },
                { "promote_ui_logo_" + Path.GetFileName(logoUrl), new Asset{ srcUrl = data.payload.item.logo } }
            }
            ;
            // Only the Android store link is kept, here and in the other overload, and the
            // discover button opens it.
            url = data.payload.item.store.android;
            AssetCache.instance.EnqueueResAndWait(_assetList, OnImagesLoaded, null);
        }, true);
    }

	public void DisplayPromoteData(ChaptersGroupResponse.Promote promoteData)
	{
		txtButtonName.text = promoteData.item.button;
		imageUrl = promoteData.item.asset.src;
		logoUrl = promoteData.item.logo;
		// Only this overload sets gameName, so the analytics event sends whatever name was set last.
		gameName = promoteData.item.name;
		url = promoteData.item.store.android;
		_DownloadPromoteImage();
	}

	void _DownloadPromoteImage()
	{
		Dictionary<string, Asset> _assetList = new Dictionary<string, Asset>()
		{
			{ "promote_ui_back_" + Path.GetFileName(imageUrl), new Asset{ srcUrl = imageUrl } },
			{ "promote_ui_logo_" + Path.GetFileName(logoUrl), new Asset{ srcUrl = logoUrl } }
		}
		;

		AssetCache.instance.EnqueueResAndWait(
			_assetList,
			OnImagesLoaded,null
		);
	}

	void OnImagesLoaded(bool success)
	{
		if (!success)
		{
			// Retries _DownloadPromoteImage, which rebuilds the keys from the current imageUrl and
			// logoUrl fields, so the retry works after either the server path or the passed-in
			// data path.
			GameManager.instance.Response_ErrorRetry(0, _DownloadPromoteImage);
			return;
		}

		try
		{
			// This key must match the one used when queuing: an imageUrl ending in bg.png gives
			// promote_ui_back_bg.png.
			string _promoteSpritePath =  "promote_ui_back_" + Path.GetFileName(imageUrl);
			imgBg.sprite = AssetCache.instance.LoadSprite(_promoteSpritePath);

			if (imgBg.sprite != null)
			{
				// Width over height, so a 1024 by 512 texture gives 2 and the fitter keeps the
				// image's shape.
				aspectRatio.aspectRatio = (float)imgBg.sprite.texture.width / imgBg.sprite.texture.height;
			}

			string _promoteLogoSpritePath =  "promote_ui_logo_" + Path.GetFileName(logoUrl);
			imgGameLogo.sprite = AssetCache.instance.LoadSprite(_promoteLogoSpritePath);

			if (imgGameLogo.sprite != null)
			{
				aspectRatioLogo.aspectRatio = (float)imgGameLogo.sprite.texture.width / imgGameLogo.sprite.texture.height;
			}
		}
		catch (System.Exception)
		{

		}
	}

	#region Click Event
	public void DicoverButtonClickEvent()
	{
		ThirdParty.Analytics.AnalyticsManager.SharedInstance.TrackContentEvent("tap_promote",gameName);
		Application.OpenURL(url);
	}
	#endregion
}
