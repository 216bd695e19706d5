/*
 * Bonus wheel contract: initialize prizes, set the winning slices, hide, and raise
 * OnAllSpinsComplete with a double.
 */
using UnityEngine;

public interface iWheel
{ 
	void Init(BonusWheelPrize[] prizes, double prizeBase, bool show = true);

	void SetWinningSlice(int[] sliceIndex);
	void Hide();
	
	bool WillAnimatePrizeAmounts();
	
	event System.Action<double> OnAllSpinsComplete;
}
