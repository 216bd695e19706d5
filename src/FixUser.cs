/*
 * Offers small repair routines that adjust a player's persisted data in place.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = ZENLANIX.Debug;

public static class FixUser {
	public static void ResetFreeSpins(PersistedData pd) {
		SlotMachineModel.ResetFreeSpins(pd);
	}

	internal static void RemovePurchasedSkuPrefixes(PersistedData _data) {
		// String.Replace throws on an empty search string, so an empty prefix must return here.
		// Every occurrence is removed, e.g. prefix "x." turns "x.gems" into "gems".
		if (_data.purchasedSkus == null || string.IsNullOrEmpty(Managers._symmetricSkuPrefix)) {
			return;
		}
		// Counts of a sku bought with and without the prefix are added together.
		var skus = new Dictionary<string, int>();
		foreach (var kvp in _data.purchasedSkus) {
			string sku = kvp.Key.Replace(Managers._symmetricSkuPrefix, string.Empty);
			int count;
			skus.TryGetValue(sku, out count);
			skus[sku] = count + kvp.Value;
		}
		_data.purchasedSkus = skus;
	}
}
