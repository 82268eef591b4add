// Stand-in for Unity IAP's codeless IAPButton and its IAPButtonStoreManager (not Unity's code): a
// click on the Button beside it asks the store manager to buy productId; the answer, on a later
// frame, goes to every enabled IAPButton of that product (onPurchaseComplete or onPurchaseFailed).
// Unpaid (see BillingStandIn) the answer is always onPurchaseFailed with PurchasingUnavailable.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public class IAPButton : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        [Serializable]
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason>
        {
        }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void Start()
        {
            Button button = GetComponent<Button>();
            if (button != null)
            {
                button.onClick.AddListener(PurchaseProduct);
            }
        }

        private void OnEnable()
        {
            IAPButtonStoreManager.Instance.AddButton(this);
        }

        private void OnDisable()
        {
            IAPButtonStoreManager.Instance.RemoveButton(this);
        }

        private void PurchaseProduct()
        {
            IAPButtonStoreManager.Instance.InitiatePurchase(productId);
        }

        public class IAPButtonStoreManager : IStoreListener
        {
            private static IAPButtonStoreManager s_Instance;

            private readonly List<IAPButton> m_ActiveButtons = new List<IAPButton>();
            private readonly StandInStore m_Store;

            static IAPButtonStoreManager()
            {
                EngineHost.Resetting += () => s_Instance = null;
            }

            private IAPButtonStoreManager()
            {
                m_Store = new StandInStore(this, new List<Product>(), true);
            }

            public static IAPButtonStoreManager Instance
            {
                get
                {
                    if (s_Instance == null)
                    {
                        s_Instance = new IAPButtonStoreManager();
                    }
                    return s_Instance;
                }
            }

            public IExtensionProvider ExtensionProvider
            {
                get { return m_Store; }
            }

            // The product of that id (made from the id on first ask); null for an empty id.
            public Product GetProduct(string productId)
            {
                return m_Store.Find(productId);
            }

            public void InitiatePurchase(string productId)
            {
                m_Store.InitiatePurchase(productId);
            }

            public void AddButton(IAPButton button)
            {
                m_ActiveButtons.Add(button);
            }

            public void RemoveButton(IAPButton button)
            {
                m_ActiveButtons.Remove(button);
            }

            private List<IAPButton> ButtonsOf(Product product)
            {
                string id = product != null ? product.definition.id : null;
                return m_ActiveButtons.FindAll(b => b != null && b.productId == id);
            }

            public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
            {
            }

            public void OnInitializeFailed(InitializationFailureReason error)
            {
                Debug.Log("IAP stand-in: initialization failed: " + error);
            }

            public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
            {
                foreach (IAPButton button in ButtonsOf(e.purchasedProduct))
                {
                    button.onPurchaseComplete.Invoke(e.purchasedProduct);
                }
                return PurchaseProcessingResult.Complete;
            }

            public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
            {
                Debug.Log("IAP stand-in: purchase of " + (product != null ? product.definition.id : "(none)") + " failed: " + reason);
                foreach (IAPButton button in ButtonsOf(product))
                {
                    button.onPurchaseFailed.Invoke(product, reason);
                }
            }
        }
    }
}
