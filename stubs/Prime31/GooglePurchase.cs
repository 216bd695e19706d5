// Stand-in for Prime31's GooglePurchase: one purchase that the billing stand-in holds for the
// player. The stand-in's store answers unpaid, so there is one only after a test's own call.
namespace Prime31
{
    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased
        }

        public string orderId;
        public string productId;
        public string purchaseToken;
        public GooglePurchaseState purchaseState;
        public string originalJson;
        public string signature;

        public override string ToString()
        {
            return string.Format("<GooglePurchase> productId: {0}, orderId: {1}, purchaseState: {2}, purchaseToken: {3}", productId, orderId, purchaseState, purchaseToken);
        }
    }
}
