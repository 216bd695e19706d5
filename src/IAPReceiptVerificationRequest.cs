/**class used to contain all the info we will need to upload a prospective iap for validation
*/
public class IAPReceiptVerificationRequest
{
    public string 	receipt;
    public string 	txId;
    public string 	sku;
    public int 		quantity;
    public string 	json;
    public string 	userId;
    public string 	signature;
}
