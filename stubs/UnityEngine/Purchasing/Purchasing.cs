// Stand-in for Unity IAP's purchasing API (not Unity's code): StandardPurchasingModule, AppStore,
// ConfigurationBuilder, UnityPurchasing.Initialize, the store listener and controller, the store
// extensions used for restores, and the result enums. Answers come on a later frame; see
// BillingStandIn for paid and unpaid.
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum AppStore
    {
        NotSpecified,
        GooglePlay,
        CloudMoolah,
        SamsungApps,
        MacAppStore,
        AppleAppStore,
        WinRT
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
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
        Complete
    }

    public enum RestoreTransactionIDState
    {
        NoTransactionID,
        RestoreSucceed,
        RestoreFailed,
        RestoreDisabled
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule s_Instance;
        private AppStore? m_AppStore;

        static StandardPurchasingModule()
        {
            EngineHost.Resetting += () => s_Instance = null;
        }

        public static StandardPurchasingModule Instance()
        {
            if (s_Instance == null)
            {
                s_Instance = new StandardPurchasingModule();
            }
            return s_Instance;
        }

        // The store of the running platform; a host or test may set another (not Unity's setter).
        public AppStore appStore
        {
            get { return m_AppStore ?? StoreOfPlatform(Application.platform); }
            set { m_AppStore = value; }
        }

        private static AppStore StoreOfPlatform(RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.Android:
                    return AppStore.GooglePlay;
                case RuntimePlatform.IPhonePlayer:
                case RuntimePlatform.tvOS:
                    return AppStore.AppleAppStore;
                case RuntimePlatform.OSXPlayer:
                    return AppStore.MacAppStore;
                case RuntimePlatform.WSAPlayerX86:
                case RuntimePlatform.WSAPlayerX64:
                case RuntimePlatform.WSAPlayerARM:
                    return AppStore.WinRT;
                default:
                    return AppStore.NotSpecified;
            }
        }
    }

    public class ConfigurationBuilder
    {
        private readonly IPurchasingModule m_Module;
        private readonly List<ProductDefinition> m_Products = new List<ProductDefinition>();

        private ConfigurationBuilder(IPurchasingModule module)
        {
            m_Module = module;
        }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder(first);
        }

        public List<ProductDefinition> products
        {
            get { return m_Products; }
        }

        // The store-specific id is the one given for the module's store, else the product id.
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = null;
            StandardPurchasingModule standard = m_Module as StandardPurchasingModule;
            if (storeIDs != null && standard != null)
            {
                storeId = storeIDs.Find(standard.appStore.ToString());
            }
            m_Products.RemoveAll(p => p.id == id);
            m_Products.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }

    public class PurchaseEventArgs
    {
        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface ISamsungAppsExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IMicrosoftExtensions : IStoreExtension
    {
        void RestoreTransactions();
    }

    public interface IMoolahExtension : IStoreExtension
    {
        void RestoreTransactionID(Action<RestoreTransactionIDState> result);
    }

    public static class UnityPurchasing
    {
        // Answers on a later frame: OnInitialized with a controller holding the builder's
        // products, or OnInitializeFailed(NoProductsAvailable) when the builder has none.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = builder.products.ConvertAll(d => new Product(d));
            DeferredCalls.Post(() =>
            {
                if (products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                StandInStore store = new StandInStore(listener, products, false);
                listener.OnInitialized(store, store);
            });
        }
    }

    // The store behind the controller and the extensions. Unpaid (BillingStandIn.Paid false) every
    // purchase fails with PurchasingUnavailable and a restore finds nothing; paid, a purchase goes
    // through ProcessPurchase and a restore hands back the non-consumables bought in this store.
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions, ISamsungAppsExtensions, IMicrosoftExtensions, IMoolahExtension
    {
        private static int s_TransactionCount;

        private readonly IStoreListener m_Listener;
        private readonly List<Product> m_Products;
        private readonly bool m_AnyId;

        // anyId: an id not in the list becomes a new product (the codeless store manager has no catalogue).
        public StandInStore(IStoreListener listener, List<Product> products, bool anyId)
        {
            m_Listener = listener;
            m_Products = products;
            m_AnyId = anyId;
        }

        public Product Find(string productId)
        {
            Product product = m_Products.Find(p => p.definition.id == productId);
            if (product == null && m_AnyId && !string.IsNullOrEmpty(productId))
            {
                product = new Product(new ProductDefinition(productId, productId, ProductType.Consumable));
                m_Products.Add(product);
            }
            return product;
        }

        public void InitiatePurchase(string productId)
        {
            InitiatePurchase(Find(productId));
        }

        public void InitiatePurchase(Product product)
        {
            DeferredCalls.Post(() => FinishPurchase(product));
        }

        private void FinishPurchase(Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!BillingStandIn.Paid)
            {
                m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                return;
            }
            s_TransactionCount++;
            string store = StandardPurchasingModule.Instance().appStore.ToString();
            product.SetPurchased(store, "standin-" + s_TransactionCount);
            m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T extension ? extension : default(T);
        }

        // Paid: every non-consumable bought goes through ProcessPurchase again (consumables are
        // used up). Returns whether the restore went through.
        private bool Restore()
        {
            if (!BillingStandIn.Paid)
            {
                return false;
            }
            foreach (Product product in m_Products.FindAll(p => p.hasReceipt && p.definition.type != ProductType.Consumable))
            {
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            return true;
        }

        void IAppleExtensions.RestoreTransactions(Action<bool> callback)
        {
            DeferredCalls.Post(() => callback(Restore()));
        }

        void ISamsungAppsExtensions.RestoreTransactions(Action<bool> callback)
        {
            DeferredCalls.Post(() => callback(Restore()));
        }

        void IMicrosoftExtensions.RestoreTransactions()
        {
            DeferredCalls.Post(() => Restore());
        }

        void IMoolahExtension.RestoreTransactionID(Action<RestoreTransactionIDState> result)
        {
            DeferredCalls.Post(() => result(Restore() ? RestoreTransactionIDState.RestoreSucceed : RestoreTransactionIDState.RestoreFailed));
        }
    }
}
