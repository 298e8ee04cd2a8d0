/*
 * Runs the bank screen for in-app purchases. When game data loads, it requests the product list
 * from the server. It spawns a row for every product except the "best" one, which goes in the top
 * panel, and starts the store with all product ids. A purchase subscribes one-shot success and
 * failure handlers, then buys. On success, a line is appended to IAP.txt in the persistent data
 * folder before the receipt is posted to the server, and that line is removed once the server
 * accepts it. Lines still in the file are sent again on the next data load.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using DG.Tweening;

using Newtonsoft.Json;

using Proyecto26;

using Assets.Scripts.Api;
using Assets.Scripts.Helpers;

using ThirdParty.IAP;

public class InAppPurchaseScreen : MonoBehaviour
{
	public GameObject fireworks;
	public static InAppPurchaseScreen instance;

	/// <summary>
	/// Set by a successful purchase and read in CloseClickEvent to skip the leaving interstitial.
	/// It is cleared on every close.
	/// </summary>
	public bool IsProductPurchased;

	[SerializeField]
	private RectTransform rectTransform;

	[SerializeField]
	private bool triggerScreenChange;

	[SerializeField] private RectTransform scrollContainer;
	/// <summary>
	/// Rect seen in the last frame. Update compares it with the current rect to detect resizes.
	/// </summary>
	private Rect res;

    public AspectRatioFitter bgRatio;
    public Image bg;
    public Image imgCharcterTopPanel;
	
	public RectTransform bankDataParent;
	/// <summary>
	/// Off-screen resting position below the view. Open tweens up from here to y 0.
	/// </summary>
	private Vector2 hiddenPosition = new Vector2 (0, -400);

	private List<BankResponse.Item> bankDataList = new List<BankResponse.Item>(); 
	private List<GameObject> spawnObjects = new List<GameObject>();

    /// <summary>
    /// Index into bankDataList sent by the server. That item is shown in the top panel instead of
    /// as a spawned row.
    /// </summary>
    private int bestProductIndex;
    public Text txtName;
    public Text txtAmount;
    public Text txtPurchaseAmount;
    public Text txtBanner;

	public CanvasGroup canvasGroup;
    /// <summary>
    /// Chooses which screen CloseClickEvent restores: the gameplay screen or the chapter screen.
    /// </summary>
    private bool fromGamePlay;

	void Awake ()
	{
		instance = this;

		ActionEvents.OnLoadGameData += () => {
			OnLoadGameData ();
		};

		ActionEvents.OnLogoutPlayer += () => {
			OnLogoutPlayer ();
		};

		// The handlers are subscribed before the object is deactivated, so the screen still
		// receives load and logout events while hidden.
		EnableDisableObject (false);

		// Takes the starting rect so that Update only reacts to later size changes.
		this.res = this.rectTransform.rect;
	}

	public void EnableDisableObject (bool value)
	{
		this.gameObject.SetActive (value);
	}

	private void OnLogoutPlayer ()
	{
		//reset our date
		for (int i = 0; i < spawnObjects.Count; i++) {
			Spawner.Destroy (spawnObjects [i]);
		}

		spawnObjects.Clear ();
		bankDataList.Clear ();

		EnableDisableObject (false);
	}
    private void OnLoadGameData()
    {
        EnableDisableObject(true);

        this.bg.sprite = Resources.Load<Sprite>("Default/chapter-background");
        // Matches the fitter to the sprite's texture, e.g. 1920x1080 gives about 1.78.
        if (this.bg.sprite != null) this.bgRatio.aspectRatio = (float) this.bg.sprite.texture.width / this.bg.sprite.texture.height;

        this.imgCharcterTopPanel.sprite = Resources.Load<Sprite>("Default/npc-default");

        this.rectTransform.anchoredPosition = this.hiddenPosition;

        this.LoadBankData();

		// Resends any purchases left in IAP.txt by an earlier session that never got a server
		// response.
		ResendPendingIAPs();

		EnableDisableObject (false);
	}

	private void LoadBankData()
	{
		EnableDisableObject (true);

		ResetInAppData ();
		_LoadBankData ();
	}

	private void _LoadBankData ()
	{
		CSRequestHelper newRequest = new CSRequestHelper ();

		newRequest.Uri = RestApi.getAPI_GetBankList ();
		newRequest.Method = "GET";

		ClientServerManager.SendServerCall<string>(newRequest, response => {

			BankResponse.RootObject obj = JsonUtility.FromJson<BankResponse.RootObject>(response);
			// Replaces the list with the server's items. SpawnBankData reads this list and
			// bestProductIndex.
			this.bankDataList = obj.payload.items;

            this.bestProductIndex = obj.payload.bestProductIndex;

			//set in our spawner
			SpawnBankData ();

		});
	}

	void SpawnBankData ()
	{
		List<string> ids = new List<string> ();

		for (int i = 0; i < bankDataList.Count; i++) {

			// Every id goes to the store, the best product's too, even though it gets no spawned
			// row.
			ids.Add (bankDataList [i].id);

            if (i != bestProductIndex)
            {
                GameObject g = Spawner.Spawn("InApp");
                DisplayInApp display = g.GetComponent<DisplayInApp>();

                display.UpdateColors();

                display.DisplayInAppData(this.bankDataList[i]);
                g.transform.SetParent(bankDataParent);
                // displayOrder counts from 1 and sibling indices from 0, so displayOrder 3 puts
                // the row at index 2.
                g.transform.SetSiblingIndex(this.bankDataList[i].displayOrder - 1);
                g.transform.localScale = new Vector3(1, 1, 1);
                g.transform.position = Vector3.zero;
                g.transform.localPosition = Vector3.zero;

                spawnObjects.Add(g);
            }
        }

        this.DisplayBestProduct();

		//initialize our in app purchases
		IAPManager.SharedInstance.OnInAppPurchaseInitialized += HandleOnInAppPurchaseInitialized;
		IAPManager.SharedInstance.Init (ids);
	}

    void DisplayBestProduct()
    {
        string productPrice = IAPManager.SharedInstance.GetProductLocalizedPriceString(this.bankDataList[this.bestProductIndex].id);

        this.txtName.text = this.bankDataList[bestProductIndex].title;
        this.txtAmount.text = string.Empty + this.bankDataList[bestProductIndex].reward;
        this.txtPurchaseAmount.text = string.IsNullOrEmpty(productPrice) ? this.bankDataList[this.bestProductIndex].price.ToString() : productPrice;
        // The banner parent is shown first and hidden again when there is no bonus. A bonus of 50
        // shows "+50".
        this.txtBanner.transform.parent.gameObject.SetActive(true);
        if (this.bankDataList[bestProductIndex].bonus > 0)
        {
            this.txtBanner.text = "+" + this.bankDataList[bestProductIndex].bonus;
        }
        else
        {
            this.txtBanner.transform.parent.gameObject.SetActive(false);
        }
    }

    public void InAppBestProductClickEvent()
    {
        // An index outside the list (for example -1) makes the tap do nothing.
        if(this.bestProductIndex >= 0 && this.bestProductIndex < this.bankDataList.Count)
        {
            LoadingPanel.instance.EnableDisableObject(true);

            // The handlers are added for each purchase. Both success and failure remove both
            // handlers, so only one outcome is handled per buy.
            IAPManager.SharedInstance.OnInAppPurchaseSuccessful += HandleOnIAPSuccess;
            IAPManager.SharedInstance.OnInAppPurchaseFailed += HandleOnIAPFailed;

            IAPManager.SharedInstance.BuyConsumable(this.bankDataList[this.bestProductIndex].id);

            IAPAnalytics.TrackEvent(IAPAnalytics.IAPState.init, this.bankDataList[this.bestProductIndex].id,
                IAPManager.SharedInstance.GetProductCurrencyCode(this.bankDataList[this.bestProductIndex].id), string.Empty, string.Empty);

            // Analytics => Tap on In-App product
            ThirdParty.Analytics.AnalyticsManager.SharedInstance.TrackContentEvent("tap_iap_product", "IAP Best Product {" + bankDataList[bestProductIndex].id + "}");
        }
    }

	void ResetInAppData ()
	{
		//reset our date
		for (int i = 0; i < spawnObjects.Count; i++) {
			Spawner.Destroy (spawnObjects [i]);
		}

		spawnObjects.Clear ();
		bankDataList.Clear ();
	}

	void OnEnable ()
	{
		instance = this;
	}

	public void OpenBankScreen (bool fromGamePlay)
	{
        // Alpha starts at 0 so the fade to 1 runs together with the 0.3s slide up from the hidden
        // position.
        this.canvasGroup.alpha = 0;
        this.fromGamePlay = fromGamePlay;
		EnableDisableObject(true);

		rectTransform.DOAnchorPosY (0, 0.3f).SetEase (Ease.InQuad);
        this.canvasGroup.DOFade(1, 0.3f);
	}

	public void CloseClickEvent ()
	{
		AudioManager.SharedInstance.PlayButtonClickedSound(null);

        if (fromGamePlay)
        {
            GamePlayScreen.instance.Invoke("UpdateOpenChildObject", .15f);
        }
        else
        {
            ChapterScreen.instance.EnableDisableObject(true);
            ChapterScreen.instance.Invoke("UpdateOpenChildObject", 0.15f);
        }

		rectTransform.DOAnchorPosY (hiddenPosition.y, 0.3f).SetEase (Ease.InQuad);
        this.canvasGroup.DOFade(0, 0.3f);
		// 0.75s outlasts the 0.3s slide and fade before the object is turned off.
		Invoke ("WaitAndDisable", 0.75f);

		PromoteGame.instance.DisplayPromoteData ();

		if (!this.IsProductPurchased)
		{
			// The interstitial is shown 0.5s after closing, and only if nothing was bought during
			// this visit.
			this.Invoke(nameof(this.ShowAdWithDelay), 0.5f);
		}

		this.IsProductPurchased = false;
	}

	private void ShowAdWithDelay ()
	{
		ThirdParty.Mediation.MediationManager.SharedInstance.ShowInterstitial(GameManager.instance.getGameData().GetUserId().ToString(), "In-Game Leaving Bank");
		ThirdParty.Analytics.AnalyticsManager.SharedInstance.TrackContentEvent("show_ad", "On Leave Bank Screen (Interstitial)");
	}

	void WaitAndDisable ()
	{
		EnableDisableObject (false);
		rectTransform.anchoredPosition = hiddenPosition;
	}

	private void HandleOnInAppPurchaseInitialized (bool result)
	{

		// One-shot. Without the removal, each later SpawnBankData would add another subscription.
		IAPManager.SharedInstance.OnInAppPurchaseInitialized -= HandleOnInAppPurchaseInitialized;

		if (result) {
			for (int i = 0; i < spawnObjects.Count; i++) {
				spawnObjects [i].GetComponent<DisplayInApp> ().UpdateLocalPrice ();
			}

            // Update the best product local price
            if (this.bestProductIndex < this.bankDataList.Count)
            {
                // Replaces the fallback server price with the store's localised price once the
                // store is ready.
                this.txtPurchaseAmount.text = IAPManager.SharedInstance.GetProductLocalizedPriceString(this.bankDataList[this.bestProductIndex].id);
            }
		}
	}

	private void HandleOnIAPSuccess (string _productID, string _purchaseTokenReceipt, string _transactionID)
	{
		IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;

		IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;

		IsProductPurchased = true;

		IAPAnalytics.TrackEvent (IAPAnalytics.IAPState.validated, _productID,
			IAPManager.SharedInstance.GetProductCurrencyCode (_productID), _transactionID, _purchaseTokenReceipt);

		// The record is written before the request, so it stays on disk if the request fails or
		// the app closes. RemoveCompletedTransaction deletes it after the server accepts the
		// purchase.
		SavePending (_productID, _purchaseTokenReceipt, _transactionID);
		_SendPurchaseIAPInfo (_productID, _purchaseTokenReceipt, _transactionID);
	}

	// ReSharper disable UnusedParameter.Local
	private void _SendPurchaseIAPInfo (string _productID, string _purchaseTokenReceipt, string _transactionID)
	{
		// Posts the purchase to the server. A response without errors removes the pending record.
		// If the server does not mark it a duplicate, energy and ads data are updated and a reward
		// popup with fireworks is shown. A failed request is reported and offered for retry with
		// the same arguments.
		RequestHelper newRequest = new RequestHelper ();
		newRequest.Uri = RestApi.getAPI_PurchaseIAP ();
		newRequest.Method = "POST";
		newRequest.Headers = GameManager.instance.getGameData ().buildAuthDict ();

		newRequest.Body = new InAppPurchaseResponse.InputParamsAndroid () {
			productId = _productID,
			purchaseToken = _purchaseTokenReceipt,
			transactionId = _transactionID,
            clientVersion = Application.version
		};

		RestClient.Post (newRequest)
		.Then (response => {
			try {
				LoadingPanel.instance.EnableDisableObject (false);

				InAppPurchaseResponse.RootObject rootObject = JsonUtility.FromJson<InAppPurchaseResponse.RootObject>(response.Text);

				if (GameManager.instance.Response_IsLoggedOut(rootObject))
				{
					// Returns before RemoveCompletedTransaction, so the record stays in IAP.txt
					// and is resent after the next data load.
					return;
				}

				if (GameManager.instance.Response_HasErrors(rootObject))
				{
					GameManager.instance.Response_ShowErrors("getAPI_PurchaseIAP", rootObject, true);
				}
				else
				{
				    // Removed before the duplicate check, so a purchase the server already knew
				    // also clears its pending line.
				    RemoveCompletedTransaction(_productID, _purchaseTokenReceipt, _transactionID);

                    //if duplicate is false
					if (!rootObject.payload.duplicate)
                    {
                        GameManager.instance.getGameData().UpdateEnergyInfo(rootObject.session.avatar.energy_daily, rootObject.session.avatar.energy_premium);
                        GameManager.instance.UpdateSessionAdsData(rootObject.session.ads);

                        // Show firework
                        this.fireworks.SetActive(true);

						//show msg
						PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION", false),
							LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION_TEXT", false) +
                            " " + rootObject.payload.purchase.reward +
                            " PAs.", onButtonClick =>
                            {
                                // Hide firework
                                this.fireworks.SetActive(false);

                            }, true, true);

                        //analytics
                        ThirdParty.Analytics.AnalyticsManager.SharedInstance.TrackIAPEvent (rootObject.payload.purchase.price, rootObject.payload.purchase.currency, _productID);
                        IAPAnalytics.TrackEvent(IAPAnalytics.IAPState.completed, _productID,
                            IAPManager.SharedInstance.GetProductCurrencyCode(_productID), string.Empty, string.Empty);
                    }
				}

			} catch (Exception e) {
                // An exception while handling the response is reported and tracked but not
                // retried. The pending line stays unless it was already removed.
                ErrorReporting.Send(newRequest, response, e.ToString());
                IAPAnalytics.TrackEvent(IAPAnalytics.IAPState.completed_error, _productID,
                        IAPManager.SharedInstance.GetProductCurrencyCode(_productID), string.Empty, string.Empty);
			}
		})
		.Catch(err => {
            ErrorReporting.Send(newRequest, err.ToString());
			// The retry calls this method again with the same three values. The record saved
			// earlier is not written a second time.
			GameManager.instance.Response_ErrorRetry(0, () => {
				_SendPurchaseIAPInfo(_productID, _purchaseTokenReceipt, _transactionID);
			});
            IAPAnalytics.TrackEvent(IAPAnalytics.IAPState.completed_error, _productID,
                        IAPManager.SharedInstance.GetProductCurrencyCode(_productID), string.Empty, string.Empty);
		});
	}
	// ReSharper restore UnusedParameter.Local

	private void HandleOnIAPFailed (string failureReason, bool showToUser)
	{
		// Removes both handlers, as the success path does, so the next purchase starts with fresh
		// subscriptions.
		IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;

		IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;

		LoadingPanel.instance.EnableDisableObject (false);

		// The InfoPanel message appears only in dev mode. The user sees a dialog only when
		// showToUser is true.
		InfoPanel.instance.ShowErrorMessage (failureReason);

		//if show to user is true
		if (showToUser) {
			GameManager.instance.ShowErrorMessage ("Purchase Failed", failureReason);
		}
	}


	public void SavePending (string productId, string purchaseTokenReceipt, string transactionId)
	{
		try {
		    // One line per purchase: product id, token and transaction id separated by spaces,
		    // ended by Environment.NewLine. RemoveCompletedTransaction and ResendPendingIAPs
		    // depend on this layout.
		    File.AppendAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt", productId + " " + purchaseTokenReceipt + " " + transactionId + Environment.NewLine);

		} catch (Exception ex) {
			InfoPanel.instance.ShowErrorMessage ("Exception: " + ex.Message);
		}
	}

	public void ResendPendingIAPs ()
	{
		try {
		    if (File.Exists(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt"))
		    {
		        // The file is read and then deleted. Each valid line is written back through
		        // SavePending below, so the file is rebuilt from the lines that parse.
		        string text = File.ReadAllText(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt");
		        File.Delete(Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt");

		        if (!string.IsNullOrEmpty(text))
		        {
		            // The trailing newline leaves a last empty piece. It splits into one part and
		            // is skipped by the length check.
		            string[] productInfo = text.Split('\n');
		            for (int i = 0; i < productInfo.Length; i++)
		            {
		                string[] v = productInfo[i].Split(' ');
		                if (v.Length >= 3)
		                {
		                    SavePending(v[0], v[1], v[2]);
		                    // Each resent purchase is saved again first, so it stays pending until
		                    // the server accepts it.
		                    _SendPurchaseIAPInfo(v[0], v[1], v[2]);
		                }
		            }
		        }
		    }
		} catch (Exception e) {
			InfoPanel.instance.ShowErrorMessage ("Exception: " + e.Message);
		}
	}

	public void RemoveCompletedTransaction (string productId, string purchaseToken, string transactionId)
	{
		// The key includes the newline so that only a whole matching line is removed. Replace
		// removes every identical copy.
		string key = productId + " " + purchaseToken + " " + transactionId + Environment.NewLine;

		try {
			// If the file does not exist, ReadAllText throws. The catch below only shows a
			// message.
			string text = File.ReadAllText (Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt");
			text = text.Replace (key, "");
			File.WriteAllText (Application.persistentDataPath + Path.DirectorySeparatorChar + "IAP.txt", text);

		} catch (Exception ee) {
			InfoPanel.instance.ShowErrorMessage ("Exception: " + ee.Message);
		}
	}

	private void OnScreenSizeChange() {
        // Portrait: the scroll container fills the height and the list is 500 shorter (height 1920
        // gives 1420). Landscape uses fixed 1600 and 1100.
        if (this.rectTransform.rect.width < this.rectTransform.rect.height)
        {
            this.scrollContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.rectTransform.rect.height);
            this.bankDataParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, this.rectTransform.rect.height - 500f);
        }
        else
        {
            this.scrollContainer.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1600f);
            this.bankDataParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 1100f);
        }
	}

	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
			CloseClickEvent ();
		}

		// Checked every frame. A rotation or window resize changes the rect and reruns the layout
		// once.
		if (!this.res.Equals(this.rectTransform.rect))
		{
			this.res = this.rectTransform.rect;
			this.OnScreenSizeChange();
		}
	}
	
}
