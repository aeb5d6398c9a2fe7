// Stand-in for Unity IAP (namespace UnityEngine.Purchasing): a plain stand-in so the project's code runs
// without the real library. Only the two failure reasons the purchase delegate receives.
namespace UnityEngine.Purchasing
{
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }
}
