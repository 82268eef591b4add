/*
 * Acts as a Unity IAP store listener. Init registers one consumable product with separate IDs for
 * Google Play and the Mac App Store, then starts initialization with this component as the
 * listener. A successful initialization stores the controller and the extension provider, and
 * every purchase is reported back as Complete.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;

public class StoreListner : MonoBehaviour, IStoreListener
{
    void Start()
    {
    }
    private void Init()
    {
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(
            module, new IPurchasingModule[] { }
        );

        builder.AddProduct("100_gold_coins", ProductType.Consumable, new IDs()
    {
        {"100_gold_coins_google", GooglePlay.Name },
        {"100_gold_coins_mac", MacAppStore.Name }
    });
        UnityPurchasing.Initialize(this, builder);
    }
    IStoreController controller;
    IExtensionProvider extensions;

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {

    }



    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {


        // Returning Complete tells Unity IAP that the purchase is finished, so it is not delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {

    }
}
