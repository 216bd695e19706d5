using UnityEngine;
using Debug = ZENLANIX.Debug;

public static class FixUser {
	public static void ResetFreeSpins(PersistedData pd) {
		SlotMachineModel.ResetFreeSpins(pd);
	}

	internal static void RemovePurchasedSkuPrefixes(PersistedData _data) {
	}
}
