// Stand-in for Prime31's GoogleIAB (Google Play billing), a service that can't be had here. It
// answers unpaid: billing is set up, the inventory owns nothing, and a purchase ends in
// purchaseFailedEvent as cancelled. Only a test's own call (GoogleIABStandIn.PayNextPurchase)
// makes the next purchase succeed: as the store does, it is first handed over for verification
// (its original JSON and signature), then reported as succeeded. Answers come through
// GoogleIABManager's events.
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public static class GoogleIAB
    {
        public const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;

        public static void enableLogging(bool shouldEnable)
        {
            Debug.Log("GoogleIAB stand-in: logging " + shouldEnable);
        }

        public static void setAutoVerifySignatures(bool shouldVerify)
        {
            Debug.Log("GoogleIAB stand-in: auto verify signatures " + shouldVerify);
        }

        public static void init(string publicKey)
        {
            Debug.Log("GoogleIAB stand-in: billing set up");
            GoogleIABManager.BillingSupported();
        }

        public static bool areSubscriptionsSupported()
        {
            return false;
        }

        public static void queryInventory(string[] skus)
        {
            var products = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                GoogleSkuInfo product;
                if (GoogleIABStandIn.catalog.TryGetValue(sku, out product))
                {
                    products.Add(product);
                }
            }
            Debug.Log(string.Format("GoogleIAB stand-in: inventory: {0} of {1} products known, {2} purchases owned", products.Count, skus.Length, GoogleIABStandIn.owned.Count));
            GoogleIABManager.QueryInventorySucceeded(new List<GooglePurchase>(GoogleIABStandIn.owned), products);
        }

        public static void purchaseProduct(string sku, string developerPayload)
        {
            GooglePurchase purchase = GoogleIABStandIn.TakePaidPurchase(sku, developerPayload);
            if (purchase == null)
            {
                Debug.Log("GoogleIAB stand-in: purchase of " + sku + " not paid: cancelled");
                GoogleIABManager.PurchaseFailed("User cancelled.", BILLING_RESPONSE_RESULT_USER_CANCELED);
                return;
            }
            Debug.Log("GoogleIAB stand-in: purchase of " + sku + " paid by the test: " + purchase.orderId);
            GoogleIABStandIn.owned.Add(purchase);
            GoogleIABManager.PurchaseCompleteAwaitingVerification(purchase.originalJson, purchase.signature);
            GoogleIABManager.PurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = GoogleIABStandIn.owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                GoogleIABManager.ConsumePurchaseFailed("Item not owned: " + sku);
                return;
            }
            GoogleIABStandIn.owned.Remove(purchase);
            GoogleIABManager.ConsumePurchaseSucceeded(purchase);
        }
    }
}
