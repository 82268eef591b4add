// Stand-in for Unity IAP's UnityEngine.Purchasing.Security namespace (not Unity's code): the game only imports it.
namespace UnityEngine.Purchasing.Security
{
    internal static class ReceiptValidationUnused
    {
    }
}
