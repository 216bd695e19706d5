/*
 * Fourteen reel movement styles; None sits at 11, not 0, so the default value is Rumble.
 */
using UnityEngine;

public enum ReelSpinMovement  
{
	Rumble,
	Normal,
	Reverse,
	BreatheUp,
	Nudge,
	ReverseNudge,
	Sync,
	Cascading,
	BounceStop,
	ReverseSync,
	ReverseCascade,
	None,
	ReverseBounceStop,
	Roulette
}
