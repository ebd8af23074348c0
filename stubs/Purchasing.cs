// Stands in for Unity IAP (UnityEngine.Purchasing): a store that answers every purchase unpaid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    /// <summary>Store-specific ids: { id, storeName }.</summary>
    public class IDs : Dictionary<string, string> { }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = id;
            // Every store gets the last key of storeIDs as its store id, whichever store that
            // key's value names; Unity IAP picks the id listed for the store in use.
            foreach (string key in storeIDs.Keys) storeId = key;
            products.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = storeId } });
            return this;
        }
    }

    public class ProductDefinition { public string id; public string storeSpecificId; }

    /// <summary>
    /// Every product shows $0.99 in USD here; Unity IAP fills these in from the store.
    /// </summary>
    public class ProductMetadata { public string localizedPriceString = "$0.99"; public string isoCurrencyCode = "USD"; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata = new ProductMetadata();
        public bool availableToPurchase = true;
        public bool hasReceipt;
    }

    public class ProductCollection
    {
        internal List<Product> all;
        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs { public Product purchasedProduct; }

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
    public interface IAppleExtensions : IStoreExtension { void RestoreTransactions(Action<bool> callback); }
    public interface IExtensionProvider { T GetExtension<T>() where T : IStoreExtension; }

    public static class UnityPurchasing
    {
        /// <summary>Answers synchronously: the listener's OnInitialized runs before this returns.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, builder.products);
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>
    /// The store behind IStoreController and IExtensionProvider. Only tests set TestPaid: then a
    /// purchase is paid and ends in ProcessPurchase; otherwise it ends in OnPurchaseFailed.
    /// </summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        public static bool TestPaid;
        private IStoreListener listener;
        public ProductCollection products { get; private set; }

        internal StandInStore(IStoreListener listener, List<Product> all)
        {
            this.listener = listener;
            products = new ProductCollection { all = all };
        }

        public void InitiatePurchase(Product product)
        {
            if (TestPaid)
                listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            else
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>
        /// Calls back true at once and replays nothing, where Unity IAP's Apple restore first sends
        /// restored purchases to ProcessPurchase.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback) { callback(true); }
    }
}
