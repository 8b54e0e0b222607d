// Stand-in for Unity IAP (UnityEngine.Purchasing; the store is not reached): the store answers not paid — initialization fails as unavailable unless a test sets StandardPurchasingModule.TestPurchaseSucceeds.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public interface IPurchasingModule
    {
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        // Test-only: when true the store initializes and every purchase succeeds with a stand-in receipt.
        public static bool TestPurchaseSucceeds;

        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class IDs
    {
        internal string storeSpecificId;

        /// <summary>
        /// Keeps only the last id and ignores the store names, where Unity's IDs holds one id per
        /// store.
        /// </summary>
        public void Add(string id, params string[] stores)
        {
            storeSpecificId = id;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        /// <summary>
        /// Always true in this stub; in Unity it comes from the store's product data.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public class ConfigurationBuilder
    {
        internal readonly ProductCollection products = new ProductCollection();

        /// <summary>
        /// The modules passed in are ignored.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            ProductDefinition d = new ProductDefinition { id = id, storeSpecificId = storeIDs?.storeSpecificId ?? id, type = type };
            products.all.Add(new Product { definition = d });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (StandardPurchasingModule.TestPurchaseSucceeds)
            {
                StoreController store = new StoreController { listener = listener, products = builder.products };
                listener.OnInitialized(store, store);
            }
            else
            {
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
            }
        }

        private class StoreController : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;

            public ProductCollection products { get; set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                if (product == null || !StandardPurchasingModule.TestPurchaseSucceeds)
                {
                    listener.OnPurchaseFailed(product, product == null ? PurchaseFailureReason.ProductUnavailable : PurchaseFailureReason.UserCancelled);
                    return;
                }
                product.receipt = MiniJson.JsonEncode(new Dictionary<string, object>
                {
                    ["Store"] = AppleAppStore.Name,
                    ["TransactionID"] = Guid.NewGuid().ToString("N"),
                    ["Payload"] = "stand-in-receipt:" + product.definition.storeSpecificId
                });
                // The returned PurchaseProcessingResult is ignored, so returning Pending leaves
                // nothing to confirm, whereas Unity keeps such a purchase open until
                // ConfirmPendingPurchase is called.
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }
        }
    }
}

namespace UnityEngine.Purchasing.Security
{
}
