using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Assets.Scripts.Helpers;

namespace ThirdParty.IAP
{
    /// <summary>
    /// https://docs.unity3d.com/Manual/UnityIAP.html
    /// </summary>
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        /// <summary>
        /// Parameter in callback is success
        /// </summary>
        public UnityAction<bool> OnInAppPurchaseInitialized;
        /// <summary>
        /// Parameters in callback: productId, purchaseToken, transactionId
        /// </summary>
        public UnityAction<string, string, string> OnInAppPurchaseSuccessful;
        /// <summary>
        /// string - result, bool success
        /// </summary>
        public UnityAction<string, bool> OnInAppPurchaseFailed;

        // Unity IAP objects 
        private static IStoreController m_StoreController;
        private static IExtensionProvider m_StoreExtensionProvider; 

        /// <summary>
        /// List of product ids
        /// </summary>
        private List<string> productIDs;


        private static IAPManager _instance;

        /// <summary>
        /// Shared instance.
        /// </summary>
        public static IAPManager SharedInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new GameObject("_IAPManager").AddComponent<IAPManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }

                return _instance;
            }
        }

        // ----------------------------------- Public -----------------------------------

        /// <summary>
        /// Init the specified productIDs.
        /// </summary>
        /// <param name="productIDs">Product I ds.</param>
        public void Init(List<string> productIDs)
        {
            // If we haven't set up the Unity Purchasing reference
            if (m_StoreController == null)
            {
                this.productIDs = productIDs;
                InitializePurchasing();
            }
        }

        /// <summary>
        /// Gets the product localized price.
        /// </summary>
        /// <returns>The product localized price.</returns>
        /// <param name="productID">Product I.</param>
        public string GetProductLocalizedPriceString(string productID)
        {
            if (IsInitialized())
            {
                return m_StoreController.products.WithID(productID).metadata.localizedPriceString;
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the product currency code.
        /// </summary>
        /// <returns>The product currency code.</returns>
        /// <param name="productID">Product I.</param>
        public string GetProductCurrencyCode(string productID)
        {
            if (IsInitialized())
            {
                return m_StoreController.products.WithID(productID).metadata.isoCurrencyCode;
            }

            return string.Empty;
        }

        // ----------------------------------- Private -----------------------------------

        /// <summary>
        /// Initializes the purchasing.
        /// </summary>
        private void InitializePurchasing(bool forced = false)
        {
            if (IsInitialized() && !forced)
            {
                return;
            }

            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            for (int i = 0; i < this.productIDs.Count; i++)
            {
                builder.AddProduct(this.productIDs[i], ProductType.Consumable);
            }

            UnityPurchasing.Initialize(this, builder);
            
        }

        /// <summary>
        /// Determines whether this instance is initialized.
        /// </summary>
        /// <returns><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</returns>
        private bool IsInitialized()
        {
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }
        
        /// <summary>
        /// Buys the product.
        /// </summary>
        /// <param name="productID">Product I.</param>
        public void BuyConsumable(string productID)
        {
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productID);

                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));

                    m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    if (OnInAppPurchaseFailed != null)
                    {
                        OnInAppPurchaseFailed(string.Format("BuyProduct FAIL. Not purchasing product '{0}', either is not found or is not available for purchase", productID), true);
                    }
                }
            }
            // Otherwise ...
            else
            {
                Debug.Log(string.Format("BuyProductID FAIL. Not initialized."));

                if (OnInAppPurchaseFailed != null)
                {
                    OnInAppPurchaseFailed("BuyProduct FAIL. Not initialized.", true);
                }
            }
        } 

        /// <summary>
        /// Confirms the pending purchase.
        /// </summary>
        /// <param name="productID">Product I.</param>
        public void ConfirmPendingPurchase(string productID){
            if (IsInitialized())
            {
                Product product = m_StoreController.products.WithID(productID);
                m_StoreController.ConfirmPendingPurchase(product);
            }
        }

        // ----------------------------------- IStoreListener Callback Implementation -----------------------------------

        /// <summary>
        /// Called when the store action initialization complete.
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("OnInitialized: PASS");

            // Overall Purchasing system, configured with products for this application.
            m_StoreController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            m_StoreExtensionProvider = extensions;

            if (OnInAppPurchaseInitialized != null)
            {
                OnInAppPurchaseInitialized(true);
            }
        }

        /// <summary>
        /// Called when the store action initialization fails.
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);

            if (OnInAppPurchaseInitialized != null)
            {
                OnInAppPurchaseInitialized(false);
            }
        }

        /// <summary>
        /// When purchase complete.
        /// </summary>
        /// <returns>The purchase complete.</returns>
        /// <param name="args">Arguments.</param>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            bool validPurchase = true; // Presume valid for platforms with no R.V.

            // Prepare the validator with the secrets we prepared in the Editor
            // obfuscation window.
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);

            try
            {
                // On Google Play, result has a single product ID.
                // On Apple stores, receipts contain multiple products.
                var result = validator.Validate(args.purchasedProduct.receipt);
                
                foreach (IPurchaseReceipt productReceipt in result)
                {
                    GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
                    if (null != google && validPurchase)
                    {
                        if (OnInAppPurchaseSuccessful != null)
                        {
                            OnInAppPurchaseSuccessful(productReceipt.productID, google.purchaseToken, google.transactionID);
                        }
                    }
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;

                if (OnInAppPurchaseFailed != null)
                {
                    OnInAppPurchaseFailed("Invalid receipt, not unlocking content.", true);
                }
            }

            if (!validPurchase)
            {
                IAPAnalytics.TrackEvent(IAPAnalytics.IAPState.validation_error,
                                        args.purchasedProduct.definition.storeSpecificId,
                                        IAPManager.SharedInstance.GetProductCurrencyCode(args.purchasedProduct.definition.storeSpecificId),
                                        string.Empty,
                                        string.Empty);
            }

            // You choose how to handle the purchase (after receipt validation).
            return PurchaseProcessingResult.Complete; // or Pending for manual handling
        }

        /// <summary>
        /// Raises the purchase failed event.
        /// </summary>
        /// <param name="product">Product.</param>
        /// <param name="failureReason">Failure reason.</param>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
          Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

            if (OnInAppPurchaseFailed != null)
            {
                OnInAppPurchaseFailed(string.Format("PurchaseFailureReason: {0}", failureReason), failureReason != PurchaseFailureReason.UserCancelled);
            }

            if (failureReason == PurchaseFailureReason.UserCancelled)
            {
                IAPAnalytics.TrackEvent(IAPAnalytics.IAPState.canceled,
                                        product.definition.storeSpecificId,
                                        IAPManager.SharedInstance.GetProductCurrencyCode(product.definition.storeSpecificId),
                                        string.Empty,
                                        string.Empty);
            }

            if (failureReason == PurchaseFailureReason.DuplicateTransaction)
            {
                InitializePurchasing(true);
            }
        }
    }
}
