// Stand-in for Prime31's GoogleIABManager: the events through which the billing stand-in
// (GoogleIAB) answers the game.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        // The stand-in's reset: the store forgets who listened.
        internal static void RemoveListeners()
        {
            billingSupportedEvent = null;
            billingNotSupportedEvent = null;
            queryInventorySucceededEvent = null;
            queryInventoryFailedEvent = null;
            purchaseCompleteAwaitingVerificationEvent = null;
            purchaseSucceededEvent = null;
            purchaseFailedEvent = null;
            consumePurchaseSucceededEvent = null;
            consumePurchaseFailedEvent = null;
        }

        internal static void BillingSupported()
        {
            if (billingSupportedEvent != null) billingSupportedEvent();
        }

        internal static void QueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
        }

        internal static void PurchaseCompleteAwaitingVerification(string purchaseData, string signature)
        {
            if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
        }

        internal static void PurchaseSucceeded(GooglePurchase purchase)
        {
            if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
        }

        internal static void PurchaseFailed(string error, int response)
        {
            if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
        }

        internal static void ConsumePurchaseSucceeded(GooglePurchase purchase)
        {
            if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
        }

        internal static void ConsumePurchaseFailed(string error)
        {
            if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
        }
    }
}
