// Stand-in for Unity IAP (UnityEngine.Purchasing, the interface before 4.6). There is no store here: it
// initializes on the next frame with the products the game added, priced from the settings file
// Sdk/store-products.json beside the assemblies (a product not in it has no price), and every purchase comes
// back unpaid (OnPurchaseFailed, PaymentDeclined) on the next frame. Only the tests may make it answer paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;

[assembly: InternalsVisibleTo("Game.Tests")]

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Only Consumable is declared, where Unity IAP also has NonConsumable and Subscription.
    /// AddProduct ignores the type in any case.
    /// </summary>
    public enum ProductType { Consumable = 0 }
    public enum PurchaseProcessingResult { Complete = 0, Pending = 1 }
    public enum InitializationFailureReason { PurchasingUnavailable = 0, NoProductsAvailable = 1, AppNotKnown = 2 }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable = 0, ExistingPurchasePending = 1, ProductUnavailable = 2, SignatureInvalid = 3,
        UserCancelled = 4, PaymentDeclined = 5, DuplicateTransaction = 6, Unknown = 7
    }

    public interface IExtensionProvider { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        internal ProductDefinition(string id) { this.id = storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// Always true here, where Unity IAP reports false for a product the store does not offer.
        /// </summary>
        public bool availableToPurchase { get { return true; } }
        public string receipt { get; internal set; }
        internal Product(string id, JToken price)
        {
            definition = new ProductDefinition(id);
            metadata = new ProductMetadata { localizedPriceString = (string)price?["text"] ?? string.Empty, isoCurrencyCode = (string)price?["currency"] ?? string.Empty };
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(IEnumerable<Product> products) { all = products.ToList(); }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!ids.Contains(id)) ids.Add(id);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Test switch: when true the store answers a purchase paid, with a receipt. Unpaid by default;
        /// only the test assembly can set it.</summary>
        internal static bool storeAnswersPaid;

        /// <summary>The stand-in's settings file: each product's currency code and price text.</summary>
        static readonly string productsFile = Path.Combine(AppContext.BaseDirectory, "Sdk", "store-products.json");

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var ids = builder.ids.ToList();
            Loop.After(0f, () =>
            {
                if (ids.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new Store(listener, ids), new Extensions());
            });
        }

        class Extensions : IExtensionProvider { }

        class Store : IStoreController
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; private set; }

            internal Store(IStoreListener listener, List<string> ids)
            {
                this.listener = listener;
                var prices = File.Exists(productsFile) ? JObject.Parse(File.ReadAllText(productsFile)) : new JObject();
                products = new ProductCollection(ids.Select(id => new Product(id, prices[id])));
            }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("IAP: purchase of " + product.definition.id + " sent to the store");
                Loop.After(0f, () =>
                {
                    if (!storeAnswersPaid) { listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined); return; }
                    product.receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + Guid.NewGuid().ToString("N") + "\",\"Payload\":\"\"}";
                    // The Complete or Pending answer is ignored, where Unity IAP keeps a Pending
                    // purchase open until ConfirmPendingPurchase and hands it back on the next
                    // initialization.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                });
            }

            /// <summary>
            /// Only printed, where Unity IAP finishes the pending transaction with the store.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { Debug.Log("IAP: purchase of " + product.definition.id + " confirmed"); }
        }
    }
}
