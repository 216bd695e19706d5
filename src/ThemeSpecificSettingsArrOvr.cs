/*
 * Serializable override wrapper that lets a ThemeSpecificSettings array replace a base settings
 * array.
 */
using UnityEngine;

[System.Serializable]
public class ThemeSpecificSettingsArrOvr : OverrideField<ThemeSpecificSettings[]>
{
	public ThemeSpecificSettingsArrOvr() { }
	public ThemeSpecificSettingsArrOvr(ThemeSpecificSettings[] val) : base(val) { }
}
