/*
 * Shows one bank product and runs its purchase. A purchase tap subscribes to the IAP manager's
 * success and failure events and starts a consumable buy. Whichever handler fires removes both
 * subscriptions before acting. On success the receipt is saved as pending and posted to the
 * server, then removed from pending once the server replies without errors. Energy, ads data and a
 * congratulation popup follow only when the server does not mark the purchase as a duplicate.
 */
using Assets.Scripts.Api;
using Assets.Scripts.Helpers;
using Proyecto26;
using RSG;
using System;
using ThirdParty.Analytics;
using ThirdParty.IAP;
using UnityEngine;
using UnityEngine.UI;

public class DisplayInApp : MonoBehaviour
{
	public Text txtName;
	public Text txtAmount;
	public Text txtPurchaseAmount;
	public Text txtBanner;
	public Image imgBanner;
	public Button btnPurchase;
	public Text txtBtnPurchase;

	private BankResponse.Item item;

	public void DisplayInAppData(BankResponse.Item item) {
		string localizedPrice = IAPManager.SharedInstance.GetProductLocalizedPriceString(item.id);
		this.item = item;
		txtName.text = item.title;
		txtAmount.text = string.Empty + item.reward;
		// An empty or null localized price falls back to the catalogue price from the item.
		txtPurchaseAmount.text = string.IsNullOrEmpty(localizedPrice) ? item.price.ToString() : localizedPrice;
		// The banner's parent is switched back on first, so a row shown again after a zero bonus
		// can display it. For example, bonus 5 reads "+5", and a bonus of 0 or less hides the
		// banner.
		txtBanner.transform.parent.gameObject.SetActive (true);
		if (item.bonus > 0) {
			txtBanner.text = "+"+item.bonus;
		}else{
			txtBanner.transform.parent.gameObject.SetActive (false);
		}
	}

	public void UpdateColors(){
		GetComponent<CustomizeUI> ().UpdateColors ();
		txtName.GetComponent<CustomizeUI> ().UpdateColors ();
		txtAmount.GetComponent<CustomizeUI> ().UpdateColors ();
		txtPurchaseAmount.GetComponent<CustomizeUI> ().UpdateColors ();
		txtBanner.GetComponent<CustomizeUI> ().UpdateColors ();
		btnPurchase.GetComponent<CustomizeUI> ().UpdateColors ();
		txtBtnPurchase.GetComponent<CustomizeUI> ().UpdateColors ();
		imgBanner.GetComponent<CustomizeUI> ().UpdateColors ();
	}

	/// <summary>
	/// Writes the store's localized string directly, without the catalogue fallback used in
	/// DisplayInAppData.
	/// </summary>
	public void UpdateLocalPrice(){
		txtPurchaseAmount.text = IAPManager.SharedInstance.GetProductLocalizedPriceString(item.id);
	}

	public void InAppPurchaseClickEvent() {
		LoadingPanel.instance.EnableDisableObject (true);

		// Handlers are added on every tap and removed by whichever one fires first. This keeps a
		// later purchase from reaching this row's handlers.
		IAPManager.SharedInstance.OnInAppPurchaseSuccessful += HandleOnIAPSuccess;
		IAPManager.SharedInstance.OnInAppPurchaseFailed += HandleOnIAPFailed;
		IAPManager.SharedInstance.BuyConsumable(item.id);

		IAPAnalytics.TrackEvent (IAPAnalytics.IAPState.init, item.id, IAPManager.SharedInstance.GetProductCurrencyCode(item.id), string.Empty, string.Empty);
		AnalyticsManager.SharedInstance.TrackContentEvent ("tap_iap_product", "IAP Normal Product {" + item.id + "}");
	}

	private void HandleOnIAPSuccess(string _productID,string _purchaseTokenReceipt,string _transactionID)
	{
		IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;
		IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;
		// The purchase is stored as pending before the server call. RemoveCompletedTransaction
		// runs only after an error-free server reply, including for duplicates.
		InAppPurchaseScreen.instance.IsProductPurchased = true;

		IAPAnalytics.TrackEvent (IAPAnalytics.IAPState.validated, _productID, IAPManager.SharedInstance.GetProductCurrencyCode(_productID), _transactionID, _purchaseTokenReceipt);
		InAppPurchaseScreen.instance.SavePending (_productID, _purchaseTokenReceipt, _transactionID);
		_SendPurchaseIAPInfo (_productID, _purchaseTokenReceipt, _transactionID);
	}

	/// <summary>
	/// Posts the product id, token, transaction id and app version. Network failures go to Catch,
	/// which reports them and offers a retry that calls this method again with the same values.
	/// Exceptions raised while handling a received reply are reported and tracked, but not retried.
	/// </summary>
	private void _SendPurchaseIAPInfo(string _productID,string _purchaseTokenReceipt,string _transactionID) {
		RequestHelper newRequest = new RequestHelper () {
			Uri = RestApi.getAPI_PurchaseIAP (),
			Method = "POST",
			Headers = GameManager.instance.getGameData ().buildAuthDict (),
			Body = new InAppPurchaseResponse.InputParamsAndroid () {
				productId = _productID,
				purchaseToken = _purchaseTokenReceipt,
				transactionId = _transactionID,
                clientVersion = Application.version
			}
		};

		RestClient.Post (
			newRequest
		).Then (response => {
			try {
				// The loading panel is hidden before parsing, so it goes away for every received
				// reply, including logged-out and error replies.
				LoadingPanel.instance.EnableDisableObject (false);
				InAppPurchaseResponse.RootObject root = JsonUtility.FromJson<InAppPurchaseResponse.RootObject> (response.Text);
				if (GameManager.instance.Response_IsLoggedOut (root))
					return;
				if (GameManager.instance.Response_HasErrors (root)) {
					GameManager.instance.Response_ShowErrors ("getAPI_PurchaseIAP", root);
					return;
				}
				InAppPurchaseScreen.instance.RemoveCompletedTransaction (_productID, _purchaseTokenReceipt, _transactionID);
				// For a duplicate, the transaction has already been cleared from pending above,
				// but energy, ads, popup and completion tracking are all skipped.
				if (!root.payload.duplicate) {
					GameManager.instance.getGameData ().UpdateEnergyInfo(root.session.avatar.energy_daily, root.session.avatar.energy_premium);

					GameManager.instance.UpdateSessionAdsData (root.session.ads);

					// Show congratulation dialog
					InAppPurchaseScreen.instance.fireworks.SetActive(true);
					// The fireworks are switched on together with the popup and switched off by
					// the popup's button delegate.
					PopupScreen.instance.DisplayPopupClickEvent(LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION"),LocalizationManager.SharedInstance.GetValueForKey("IN_APP_PURCHASE_CONFIRMATION_TEXT") + " " + root.payload.purchase.reward + " PA.", delegate(int button){
						InAppPurchaseScreen.instance.fireworks.SetActive(false);
					}, true,true);
					AnalyticsManager.SharedInstance.TrackIAPEvent(root.payload.purchase.price,root.payload.purchase.currency,_productID);
					IAPAnalytics.TrackEvent (IAPAnalytics.IAPState.completed, _productID, IAPManager.SharedInstance.GetProductCurrencyCode(_productID), string.Empty, string.Empty);
				}
			} catch (Exception ex) {
				ErrorReporting.Send (newRequest, response, ex.ToString());
				IAPAnalytics.TrackEvent (IAPAnalytics.IAPState.completed_error, _productID, IAPManager.SharedInstance.GetProductCurrencyCode(_productID), string.Empty, string.Empty);
			}  
		}).Catch (err => {
			ErrorReporting.Send (newRequest, err.ToString ());
			GameManager.instance.Response_ErrorRetry (0, delegate {
				_SendPurchaseIAPInfo (_productID, _purchaseTokenReceipt, _transactionID);
			});
			IAPAnalytics.TrackEvent (IAPAnalytics.IAPState.completed_error, _productID, IAPManager.SharedInstance.GetProductCurrencyCode(_productID), string.Empty, string.Empty);
		});
	}

	/// <summary>
	/// Always hides the loading panel and shows the reason in the info panel. A game error dialog
	/// is added only when showToUser is true.
	/// </summary>
	private void HandleOnIAPFailed(string failureReason, bool showToUser)
	{
		IAPManager.SharedInstance.OnInAppPurchaseSuccessful -= HandleOnIAPSuccess;
		IAPManager.SharedInstance.OnInAppPurchaseFailed -= HandleOnIAPFailed;
		LoadingPanel.instance.EnableDisableObject (false);
		InfoPanel.instance.ShowErrorMessage (failureReason);
		if (showToUser)
			GameManager.instance.ShowErrorMessage("IAP Failed",failureReason);
	}
}
