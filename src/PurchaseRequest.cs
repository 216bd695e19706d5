/*
 * Plain data for purchases: PurchaseRequest carries a SKU, prize id and quantity under their JSON
 * names, and PurchaseResult bundles VIP points, package and coin amount.
 */
using JsonFx.Json;
public class PurchaseRequest
{
	[JsonName("sku")]  public string _sku;
	[JsonName("prizeId")]  public int _prizeId;
	[JsonName("quantity")]  public double _quantity;
	public PurchaseRequest(string sku, TreasurePrizeType type = TreasurePrizeType.None, double quantity = 0)
	{
		_sku = sku;
		// The prize enum is sent as its integer value.
		_prizeId = (int)type;
		_quantity = quantity;
	}
}
public class PurchaseResult
{
	public VipManagerModel.AddPointsResult _vipPoints;
	public IAPPackageData _package;
	public double _coinsAmount;
}
