/*
 * Describes a sku substitution: either a replacement sku with its prices and discount text, or a
 * coin increase for an existing sku. Each constructor fills only its own fields and leaves the
 * rest null or 0. The VIP point increase defaults to 1.
 */
using UnityEngine;

public class IAPReplacementData 
{
	public string skuToReplace;
	public string originalPrice;
	public string newSku;
	public string newPrice;
	public string percentDiscount;
	public float percentCoinIncrease;
	public float percentVipPointIncrease;

	public IAPReplacementData(string SkuToReplace, string OriginalPrice, string NewSku, string NewPrice, string PercentDiscount, float PercentVipPointIncrease = 1f)
	{
		skuToReplace		= SkuToReplace;
		originalPrice		= OriginalPrice;
		newSku				= NewSku;
		newPrice			= NewPrice;
		percentDiscount		= PercentDiscount;
		percentVipPointIncrease = PercentVipPointIncrease;
	}

	public IAPReplacementData(string SkuToReplace, float PercentCoinIncrease, float PercentVipPointIncrease = 1f)
	{
		skuToReplace			= SkuToReplace;
		percentCoinIncrease		= PercentCoinIncrease;
		percentVipPointIncrease	= PercentVipPointIncrease;
	}
}
