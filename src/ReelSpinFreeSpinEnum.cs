/*
 * Free-spin conditions for a reel spin; DontCare is 0 and so is the default.
 */
using UnityEngine;

public enum ReelSpinFreeSpinEnum 
{
	DontCare,
	FreeSpinning,
	NotFreeSpinning,
	WonFreeSpins,
	WonMoreFreeSpins
}
