/*
 * Fills a container with one instantiated text caption per positive payout, from the highest count
 * down, each reading "N: value". Payouts are resolved through PaytableSymbol.GetPayouts, and
 * unlike the single text block there they get no padding.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class PaytableSymbolPayouts : MonoBehaviour
{
	[SerializeField]
	Transform _payoutsRoot;

	public void Set(Symbol sym, TextBoxProxy textPrefab, string formatText)
	{
		SlotMachine slotMachine = SlotMachine.instance;

		PayoutTable paytable = slotMachine._spinResolver._payoutTable;
		CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] payouts = PaytableSymbol.GetPayouts(sym, slotMachine, paytable);

		for (int i = payouts.Length - 1; i >= 0; --i)
		{
			//only show payouts above 0
			if (payouts[i] > 0)
			{
				string numCoins = payouts[i].ToString();

				//remap formatting to allow the payouts to be presented in odd ways
				if (!string.IsNullOrEmpty(formatText))
				{
					numCoins = string.Format(formatText, numCoins);
				}

				numCoins = string.Format("{0}: {1}", i + 1, numCoins);

				// Each caption is a fresh copy of the prefab, kept in the root's local layout by
				// passing false to SetParent.
				TextBoxProxy newCaption = Instantiate(textPrefab);
				FCUtils.SafeSetStatus(newCaption, true);
				newCaption.text = numCoins;
				newCaption.transform.SetParent(_payoutsRoot, false);
			}
		}
	}
}
