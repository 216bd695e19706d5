/*
 * Shows a sale tag and a countdown to the promo's end, recomputed every frame against server time.
 */
using System;
using TMPro;
using UnityEngine;

public class BuyCreditsSaleButton : MonoBehaviour
{
	public TextMeshProUGUI _saleTimerText;

	public TextMeshProUGUI _saleTagText;

	public bool _addSaleText;

	private DateTime _saleEndTime;

	private void Update()
	{
		SetSaleTimerText();
	}

	public void SetSaleInfo(PromoInfo promo)
	{
		_saleEndTime = promo._endDateUTC;
		SetSaleTimerText();
		if (_saleTagText != null)
		{
			// The percent format multiplies by 100, so 0.25 shows as "25%", followed by OFF for a
			// discount sale and MORE for any other type.
			_saleTagText.text = promo._salePercent.ToString("#0%") + "\n";
			_saleTagText.text += ((promo._saleType == PromoInfo.SaleType.DiscountSale) ? "OFF" : "MORE");
		}
	}

	private void SetSaleTimerText()
	{
		TimeSpan timeSpan = _saleEndTime - ServerTimeManager.instance.GetServerTimeUtcNow(false);
		if (_addSaleText)
		{
			// Total hours are used rather than the day-wrapped part, so 26 hours 5 minutes shows
			// as 26:05.
			_saleTimerText.text = string.Format("SALE! {0}:{1}", ((int)timeSpan.TotalHours).ToString("00"), timeSpan.Minutes.ToString("00"));
		}
		else
		{
			_saleTimerText.text = string.Format("{0}:{1}", ((int)timeSpan.TotalHours).ToString("00"), timeSpan.Minutes.ToString("00"));
		}
	}
}
