/*
 * Exposes Google in-app billing to the CUDLR debug console, so a tester can query inventory,
 * purchase or consume a SKU, or check subscription support. Each command that starts an
 * asynchronous billing request first attaches the handlers below to GoogleIABManager's events.
 * Those handlers only write each result or error to the log as a warning. Apart from those event
 * subscriptions, the class keeps no state.
 */
using System.Collections.Generic;
using ZENLANIX;
using Prime31;

public static class CudlrIap
{
    static void SetupIapCallbacks()
    {
        // Detaching before attaching keeps exactly one copy of each handler, however many commands
        // run. Removing a delegate that was never added does nothing, so the first call is fine.
        // Without this, each repeated command would log every result one more time.
        GoogleIABManager.queryInventorySucceededEvent -= QueryInventorySuccess;
        GoogleIABManager.queryInventoryFailedEvent -= QueryInventoryFail;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= PurchaseCompleteAwaitingVerification;
        GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= ConsumePurchased;
        GoogleIABManager.consumePurchaseFailedEvent -= ConsumePurchasedFail;

        GoogleIABManager.queryInventorySucceededEvent += QueryInventorySuccess;
        GoogleIABManager.queryInventoryFailedEvent += QueryInventoryFail;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += PurchaseCompleteAwaitingVerification;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
        GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += ConsumePurchased;
        GoogleIABManager.consumePurchaseFailedEvent += ConsumePurchasedFail;
    }

    static void QueryInventorySuccess(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        Debug.LogWarning("QueryInventorySuccess");
        // Logs the count, then one entry per line. Purchases are shown by their raw JSON, and an
        // empty list prints just "0 Purchases:".
        Debug.LogWarning(skus.Count + " Skus:\n" + string.Join("\n", skus.MapArr(s => s.ToString())));
        Debug.LogWarning(purchases.Count + " Purchases:\n" + string.Join("\n", purchases.MapArr(p => p.originalJson)));
    }

    static void QueryInventoryFail(string error)
    {
        Debug.LogWarning("QueryInventoryFail error: " + error);
    }

    static void PurchaseCompleteAwaitingVerification(string purchaseData, string signature)
    {
        Debug.LogWarning("PurchaseCompleteAwaitingVerification purchaseData:\n" + purchaseData + "\nsignature:\n" + signature);
    }

    static void PurchaseSucceeded(GooglePurchase purchase)
    {
        Debug.LogWarning("PurchaseSucceeded purchase:\n" + purchase);
    }

    static void PurchaseFailed(string error, int responseCode)
    {
        Debug.LogWarning("PurchaseFailed error: " + error + "\nresponseCode: " + responseCode);
    }

    static void ConsumePurchased(GooglePurchase purchase)
    {
        Debug.LogWarning("ConsumePurchased purchase:\n" + purchase);
    }

    static void ConsumePurchasedFail(string error)
    {
        Debug.LogWarning("ConsumePurchasedFail error: " + error);
    }

    [CUDLR.Command("iap consume", "tries to consume the provided sku", true)]
    public static void ConsumeSku(string[] args)
    {
        // Only the first argument is used, and extra arguments are ignored.
        if (args == null || args.Length == 0)
        {
            Debug.LogWarning("cudlr iap consume error: 1 argument required, provide sku ID to purchase");
            return;
        }

        // Handlers are attached before the request so that its asynchronous result is logged.
        SetupIapCallbacks();
        // Concatenating with a string turns a null element into an empty string, so consumeProduct
        // never receives null.
        string sku = string.Empty + args[0];
        GoogleIAB.consumeProduct(sku);
    }

    [CUDLR.Command("iap sub_supported", "shows if subscriptions are supported on the device", true)]
    public static void SubscriptionsSupported()
    {
        // A synchronous query, so no callbacks are attached.
        Debug.LogWarning("Subscriptions Supported: " + GoogleIAB.areSubscriptionsSupported());
    }

    [CUDLR.Command("iap purchase", "tries to purchase the provided sku", true)]
    public static void PurchaseSku(string[] args)
    {
        if (args == null || args.Length == 0)
        {
            Debug.LogWarning("cudlr iap purchase error: 1 argument required, provide sku ID to purchase");
            return;
        }

        string sku = string.Empty + args[0];
        SetupIapCallbacks();
        // The persisted data's guid is sent along with the purchase request.
        GoogleIAB.purchaseProduct(sku, DataPersister.instance._data.guid);
    }

    [CUDLR.Command("iap query_inventory", "sends a query inventory request with iap manager master sku list", true)]
    public static void QueryInvetory()
    {
        // The whole master SKU list is queried, and the result arrives through
        // QueryInventorySuccess or QueryInventoryFail.
        Debug.LogWarning("Query Inventory: master sku list count " + IAPManager.instance._masterSkuList.Length);
        SetupIapCallbacks();
        GoogleIAB.queryInventory(IAPManager.instance._masterSkuList);
    }
}
