using UnityEngine;

/// <summary>
/// The parts of the slot machine's buy button shown while the coin store runs a sale: the sale tag
/// and timer, and the objects of a discount or of a value-add sale.
/// </summary>
public class CustomSlotMachineButtonSaleObjects : MonoBehaviour
{
	public BuyCreditsSaleButton[] _saleButtons;
	public GameObject[] _discountSaleObjects;
	public GameObject[] _valueAddSaleObjects;

	public void SetUpSaleInfo(PromoInfo info)
	{
		foreach (BuyCreditsSaleButton button in _saleButtons)
		{
			button.SetSaleInfo(info);
		}
		foreach (GameObject go in _discountSaleObjects)
		{
			go.SetActive(info._saleType == PromoInfo.SaleType.DiscountSale);
		}
		foreach (GameObject go in _valueAddSaleObjects)
		{
			go.SetActive(info._saleType == PromoInfo.SaleType.ValueAddSale);
		}
	}
}
