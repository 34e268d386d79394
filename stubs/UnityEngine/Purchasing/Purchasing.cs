// Stand-in for Unity IAP (UnityEngine.Purchasing): initialises at once with the configured products
// at a placeholder price, and answers every purchase unpaid (OnPurchaseFailed, PaymentDeclined).
// Only a test's own call of TestStore.PayNext() makes the next purchase pay.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// UnityPurchasing.Initialize wraps the builder's definitions in a ProductCollection and hands
    /// a StoreController to the listener; each later InitiatePurchase asks TestStore whether to
    /// pay, then calls ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    public enum InitializationFailureReason { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();
        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored and each call gives a new, empty builder; in Unity IAP the
        /// module decides which store is used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        /// <summary>
        /// Unlike Unity IAP, the product type is dropped and the store-specific id is always the
        /// id.
        /// </summary>
        internal ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata
    {
        /// <summary>Placeholder price: the stand-in store has no real prices.</summary>
        public decimal localizedPrice { get { return 0.99m; } }
    }

    public class Product
    {
        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata();
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            foreach (ProductDefinition d in definitions) all.Add(new Product(d));
        }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreController controller = new StoreController(listener, new ProductCollection(builder.definitions));
            listener.OnInitialized(controller, new StoreExtensions());
        }
    }

    /// <summary>
    /// Test-facing (internal, seen by Game.Tests only, so that the host's public "call" cannot reach it):
    /// PayNext() makes the next InitiatePurchase pay, calling ProcessPurchase instead of OnPurchaseFailed.
    /// </summary>
    internal static class TestStore
    {
        static bool payNext;

        internal static void PayNext() { payNext = true; }

        /// <summary>Whether this purchase pays; a PayNext() counts for one purchase only.</summary>
        internal static bool TakePayment()
        {
            bool pays = payNext;
            payNext = false;
            return pays;
        }
    }

    internal sealed class StoreController : IStoreController
    {
        readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(Product product)
        {
            if (TestStore.TakePayment())
            {
                // The returned result is ignored; in Unity IAP a Pending result would keep the
                // purchase open, but only Complete exists here.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }

    internal sealed class StoreExtensions : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        /// <summary>Nothing was ever paid, so there is nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null) callback(true);
        }
    }
}
