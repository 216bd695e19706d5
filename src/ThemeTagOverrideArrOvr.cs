/*
 * Serializable override wrapper that lets a ThemeTagOverride array replace a base array.
 */
using UnityEngine;

[System.Serializable]
public class ThemeTagOverrideArrOvr : OverrideField<ThemeTagOverride[]>
{
	public ThemeTagOverrideArrOvr() { }
	public ThemeTagOverrideArrOvr(ThemeTagOverride[] val) : base(val) { }
}
