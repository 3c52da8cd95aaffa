// Stands in for Prime31's StoreKit plugin: every purchase answers unpaid unless a test has paid for the next one.
using System;

namespace Prime31
{
    public class StoreKitTransaction
    {
        public string productIdentifier;
    }

    public static class StoreKitManager
    {
        public static event Action<StoreKitTransaction> purchaseSuccessfulEvent;
        public static event Action<string> purchaseFailedEvent;

        internal static void Answer(string productId, bool paid)
        {
            if (paid)
            {
                if (purchaseSuccessfulEvent != null)
                    purchaseSuccessfulEvent(new StoreKitTransaction { productIdentifier = productId });
            }
            else if (purchaseFailedEvent != null) purchaseFailedEvent("unpaid");
        }
    }

    public static class StoreKitBinding
    {
        static bool payNext;

        // For tests only: the next purchase (one) succeeds.
        public static void PayNextPurchase() { payNext = true; }

        public static void purchaseProduct(string productId, int quantity)
        {
            bool paid = payNext;
            payNext = false;
            StoreKitManager.Answer(productId, paid);
        }
    }
}
