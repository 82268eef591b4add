// Part of the Unity IAP stand-in (not Unity's code).
// HOST HOOK FOR TESTS ONLY: only code among the tests may set Paid. The game, the example and every
// other stand-in must leave it alone. With Paid false (the default, and after EngineHost.Reset) the
// billing stand-in answers unpaid: every purchase fails on a later frame with
// PurchaseFailureReason.PurchasingUnavailable and a restore finds nothing (false / RestoreFailed).
// With Paid true a purchase completes on a later frame (IStoreListener.ProcessPurchase with
// PurchaseEventArgs, IAPButton.onPurchaseComplete) and a restore hands back the non-consumables bought.
namespace UnityEngine.Purchasing
{
    public static class BillingStandIn
    {
        public static bool Paid;

        static BillingStandIn()
        {
            EngineHost.Resetting += () => Paid = false;
        }
    }
}
