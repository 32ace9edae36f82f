// Stands in for the engine's in-app purchasing: a store that answers unpaid. Initialize reports the
// builder's products (no prices), every purchase is declined, restoring finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseFailureReason { PurchasingUnavailable, PaymentDeclined }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { T GetExtension<T>() where T : class; }
    public interface IAppleExtensions { void RestoreTransactions(Action<bool> callback); }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// The title, description and price are always empty in this stub, while Unity IAP fills
        /// them from the store once initialization succeeds.
        /// </summary>
        public string localizedPriceString => "";
        public string localizedTitle => "";
        public string localizedDescription => "";
    }

    public class Product
    {
        public ProductDefinition definition { get; } = new ProductDefinition();
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// Always null in this stub, even for a purchased product, which in Unity carries the
        /// store's receipt.
        /// </summary>
        public string receipt { get; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public class IDs : IEnumerable
    {
        readonly List<KeyValuePair<string, string[]>> ids = new List<KeyValuePair<string, string[]>>();
        public void Add(string id, params string[] stores) => ids.Add(new KeyValuePair<string, string[]>(id, stores));
        public IEnumerator GetEnumerator() => ids.GetEnumerator();
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        /// <summary>
        /// storeIDs is ignored, so every store sees the product under id, unlike Unity IAP, which
        /// maps each store to its own product ID.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            var p = new Product();
            p.definition.id = id;
            p.definition.type = type;
            products.Add(p);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Only test code sets this: purchases then succeed.
        internal static bool paid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
            // This stub answers synchronously, before Initialize returns, where Unity IAP calls
            // OnInitialized later once the store replies.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            public IStoreListener listener;
            public ProductCollection products { get; set; }

            // The store answers on the next frame, as the real one answers once its dialog closes.
            public void InitiatePurchase(string productId)
            {
                Product p = Array.Find(products.all, x => x.definition.id == productId);
                new GameObject("Store").AddComponent<Answer>().answer = () =>
                {
                    if (paid && p != null)
                        listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p });
                    else
                        listener.OnPurchaseFailed(p, PurchaseFailureReason.PaymentDeclined);
                };
            }

            public T GetExtension<T>() where T : class => this as T;
            /// <summary>
            /// Reports success at once and restores nothing, where Unity calls ProcessPurchase for
            /// each owned product before the callback.
            /// </summary>
            public void RestoreTransactions(Action<bool> callback) => callback(true);
        }

        class Answer : MonoBehaviour
        {
            internal Action answer;
            void Update()
            {
                Action a = answer;
                answer = null;
                Destroy(gameObject);
                a?.Invoke();
            }
        }
    }
}
