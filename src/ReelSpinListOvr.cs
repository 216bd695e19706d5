/*
 * Serializable override wrapper that lets a ReelSpinList value replace a base list.
 */
using UnityEngine;

[System.Serializable]
public class ReelSpinListOvr : OverrideField<ReelSpinList>
{
	public ReelSpinListOvr() { }
	public ReelSpinListOvr(ReelSpinList val) : base(val) { }
}
