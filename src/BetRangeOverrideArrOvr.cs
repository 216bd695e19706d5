/*
 * Serializable override wrapper that lets a BetRangeOverride array replace a base array.
 */
using UnityEngine;


[System.Serializable]
public class BetRangeOverrideArrOvr : OverrideField<BetRangeOverride[]>
{
	public BetRangeOverrideArrOvr() { }
	public BetRangeOverrideArrOvr(BetRangeOverride[] val) : base(val) { }
}
