// Stand-in for Unity IAP (UnityEngine.Purchasing; no store here): it answers unpaid; only a test's own call may make a purchase pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { PaymentDeclined }
    // Never reported: the stand-in always initialises.
    public enum InitializationFailureReason { }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            // The type argument is dropped and the definition keeps only the id, whereas Unity IAP
            // stores the product type on the definition.
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }

        internal ProductDefinition(string id) { this.id = storeSpecificId = id; }
    }

    public class ProductMetadata
    {
        // A made-up local price: there is no store to ask.
        public string localizedPriceString { get; } = "$0.99";
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Fixed at true for every product; in Unity IAP this depends on what the store reports for
        /// that product.
        /// </summary>
        public bool availableToPurchase => true;
        public bool hasReceipt { get; internal set; }

        internal Product(ProductDefinition definition) { this.definition = definition; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) => all.Find(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        static Store store;

        // Reports the configured products to the listener at once.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            store = new Store(listener);
            foreach (var definition in builder.products) store.products.all.Add(new Product(definition));
            listener.OnInitialized(store, store);
        }

        // For tests only: the one way a purchase is paid. Hands the product to the listener as the store would.
        public static PurchaseProcessingResult CompletePurchaseForTest(string productId)
        {
            Product product = store?.products.WithID(productId);
            if (product == null) throw new InvalidOperationException("No initialised product " + productId);
            product.hasReceipt = true;
            return store.listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public readonly IStoreListener listener;
            public Store(IStoreListener listener) { this.listener = listener; }
            public ProductCollection products { get; } = new ProductCollection();

            // Unpaid: every purchase is declined.
            public void InitiatePurchase(Product product) => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);

            /// <summary>
            /// The store casts itself to whatever extension is asked for, so only IAppleExtensions
            /// (or IStoreExtension) can be requested here; any other extension type throws an
            /// InvalidCastException from this cast.
            /// </summary>
            public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

            // Restores nothing: succeeds without any ProcessPurchase.
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }
    }
}
