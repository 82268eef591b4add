/*
 * Grants daily rewards on start, restores past purchases on request and opens the purchase window
 * for a product. Start puts the component in a static field so RestoreAllProducts can reach it,
 * and subscribes to InAppsManager's start and end events. Those events disable and re-enable every
 * IAPButton under this object and set _isOpened. SpawnIapWindow uses _isOpened to refuse a second
 * window, then hands the product to InAppsManager.Instance, which queues it as a completed
 * purchase. Restore results arrive through OnTransactionsRestored, which spawns a success or
 * failure prefab.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class InAppsGoldChecker : MonoBehaviour
{
    [SerializeField]  Transform _prefub;
    [SerializeField]  Transform _prefubOnRestoreComplite;
    [SerializeField]  Transform _prefubOnRestoreFailed;
    [SerializeField]  Sprite _forDaylyReward;

    private static InAppsGoldChecker _inst;

    void Start()
    {
        _inst = this;
        InAppsManager.OnStartManager += OnShow;
        InAppsManager.OnEndManager += OnClose;
        CheckDaylyReward();


    }

    /// <summary>
    /// Sums the Gold of every reward due today and saves straight away, so the executed rewards are
    /// stored even when no gold is shown. Example: rewards of 50 and 0 give one message for 50, and
    /// an empty list shows nothing.
    /// </summary>
    void CheckDaylyReward()
    {
        var rewards = GameData.GetGameData().TryExecuteRewardsOnCurrentDate();
        GameData.GetGameData().Save();

        int gold = 0;
        foreach (var r in rewards)
        {
            gold += r.Gold;
        }

        if(gold > 0)
        {
            MessagesManager.ShowReward(_forDaylyReward, gold.ToString(), false);
        }
    }

    void OnDestroy()
    {
        InAppsManager.OnStartManager -= OnShow;
        InAppsManager.OnEndManager -= OnClose;
    }

    /// <summary>
    /// Does nothing until some checker has run Start, since _inst is only set there.
    /// </summary>
    public static void RestoreAllProducts()
    {
        if (_inst != null)
            _inst.RestoreProducts();
    }
    private void RestoreProducts()
    {
        // Each store family has its own restore extension. The Microsoft branch passes no
        // callback, so no result prefab appears there.
        if (Application.platform == RuntimePlatform.WSAPlayerX86 || Application.platform == RuntimePlatform.WSAPlayerX64 || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            // Request restoration via MicrosoftExtensions
            var m = IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider.GetExtension<IMicrosoftExtensions>();
            m.RestoreTransactions();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.tvOS)
        {
            // Request that the store restore any forgotten purchases
            var apple = IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions(OnTransactionsRestored);
        }
        else if (Application.platform == RuntimePlatform.Android &&
            StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
        {
            // Request that the store restore any forgotten purchases
            var samsung = IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider.GetExtension<ISamsungAppsExtensions>();
            samsung.RestoreTransactions(OnTransactionsRestored);
        }
        else if (Application.platform == RuntimePlatform.Android &&
            StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
        {
            // Request that the store restore any forgotten purchases
            var moolah = IAPButton.IAPButtonStoreManager.Instance.ExtensionProvider.GetExtension<IMoolahExtension>();
            moolah.RestoreTransactionID((restoreTransactionIDState) =>
            {
                // Every state except disabled and failed counts as success.
                var result = restoreTransactionIDState != RestoreTransactionIDState.RestoreDisabled &&
                    restoreTransactionIDState != RestoreTransactionIDState.RestoreFailed;

                OnTransactionsRestored(result);
            });

        }
        else
        {
            Debug.LogWarning(Application.platform.ToString() +
                " is not a supported platform for the Codeless IAP restore button");
        }
    }

    void OnTransactionsRestored(bool result)
    {
        // Either prefab field may be left empty, and then nothing is spawned.
        if (result)
        {
            if(_prefubOnRestoreComplite)
            {
                Instantiate(_prefubOnRestoreComplite);
            }
            
        }else
        {
            if(_prefubOnRestoreFailed)
            {
                Instantiate(_prefubOnRestoreFailed);
            }
            
        }
    }

    void OnShow()
    {
        _isOpened = true;
        // Passing true also finds buttons on inactive children.
        var butttons = GetComponentsInChildren<IAPButton>(true);
        foreach (var btn in butttons)
        {
            btn.enabled = false;
        }
    }
    void OnClose()
    {
        _isOpened = false;
        var butttons = GetComponentsInChildren<IAPButton>(true);
        foreach (var btn in butttons)
        {
            btn.enabled = true;
        }
    }

    private bool _isOpened;

    public void SpawnIapWindow(Product p)
    {
        // A product already listed as a completed non-consumable purchase is ignored.
        if (_isOpened) return;

        if(GameData.GetGameData().ComplitedNonConcumeblePurchases.Contains(p.definition.id))
        {
            return;
        }

        // Set before the window is spawned so that an InAppsManager enabled by it skips the
        // no-internet check; OnCloseInAppPanel resets it.
        InAppsManager.workWithoutInternet = true;

        Instantiate(_prefub);
        InAppsManager.Instance.OnCompletePurchased(p);
    }
}
