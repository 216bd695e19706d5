// Stand-in for Prime31's GoogleSkuInfo: one product of the billing stand-in's catalog.
namespace Prime31
{
    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string priceCurrencyCode;

        public GoogleSkuInfo(string productId, string price, string priceCurrencyCode)
        {
            this.productId = productId;
            this.price = price;
            this.priceCurrencyCode = priceCurrencyCode;
        }

        public override string ToString()
        {
            return string.Format("<GoogleSkuInfo> productId: {0}, price: {1}, priceCurrencyCode: {2}", productId, price, priceCurrencyCode);
        }
    }
}
