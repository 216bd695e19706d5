// The billing stand-in's own state (not Prime31's API): the store's catalog, which the host or a
// test fills, the purchases the player owns, and the test hook that pays for the next purchase.
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIABStandIn
    {
        public static readonly Dictionary<string, GoogleSkuInfo> catalog = new Dictionary<string, GoogleSkuInfo>();

        internal static readonly List<GooglePurchase> owned = new List<GooglePurchase>();

        static bool _payNext;
        static int _orders;

        public static void AddProduct(string sku, string price, string priceCurrencyCode)
        {
            catalog[sku] = new GoogleSkuInfo(sku, price, priceCurrencyCode);
        }

        /// <summary>
        /// Test hook: the next purchase is paid instead of cancelled.
        /// </summary>
        public static void PayNextPurchase()
        {
            _payNext = true;
        }

        /// <summary>
        /// Between tests: an empty catalog, nothing owned, no listeners.
        /// </summary>
        public static void Reset()
        {
            GoogleIABManager.RemoveListeners();
            catalog.Clear();
            owned.Clear();
            _payNext = false;
        }

        internal static GooglePurchase TakePaidPurchase(string sku, string developerPayload)
        {
            if (!_payNext)
            {
                return null;
            }
            _payNext = false;
            _orders++;
            var purchase = new GooglePurchase
            {
                orderId = "GPA.STANDIN-" + _orders,
                productId = sku,
                purchaseToken = System.Guid.NewGuid().ToString("N"),
                purchaseState = GooglePurchase.GooglePurchaseState.Purchased
            };
            purchase.originalJson = System.Text.Json.JsonSerializer.Serialize(new Dictionary<string, object>
            {
                { "orderId", purchase.orderId },
                { "productId", sku },
                { "purchaseState", 0 },
                { "developerPayload", developerPayload },
                { "purchaseToken", purchase.purchaseToken }
            });
            // The stand-in's own mark over the JSON, not Google's key: the server stand-in checks none.
            purchase.signature = System.Convert.ToBase64String(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(purchase.originalJson)));
            return purchase;
        }
    }
}
