// Stand-in for Unity IAP (UnityEngine.Purchasing) and the app store behind it. No store can be had
// here, so the store answers every purchase unpaid and says so; only a test's own call may set
// StoreStandIn.AnswerPaid to make it answer paid.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown }

    public class ProductDefinition
    {
        public string id { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
    }

    /// <summary>The store's purchase button: a tap on its Button buys productId and reports the outcome.</summary>
    public class IAPButton : MonoBehaviour
    {
        public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(() => StoreStandIn.Purchase(this));
        }
    }

    public static class StoreStandIn
    {
        /// <summary>False: the store answers unpaid. Nothing but a test sets it.</summary>
        public static bool AnswerPaid;

        internal static void Purchase(IAPButton button)
        {
            var product = new Product { definition = new ProductDefinition { id = button.productId } };
            if (AnswerPaid)
            {
                Console.WriteLine("[Store] " + button.productId + ": paid");
                button.onPurchaseComplete.Invoke(product);
            }
            else
            {
                Console.WriteLine("[Store] " + button.productId + ": not paid (no app store here)");
                button.onPurchaseFailed.Invoke(product, PurchaseFailureReason.PaymentDeclined);
            }
        }
    }
}
