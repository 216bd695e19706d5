/*
 * Serializable override wrapper that lets a SoundSettings value replace a base setting.
 */
using UnityEngine;


[System.Serializable]
public class SoundSettingsOvr : OverrideField<SoundSettings>
{
	public SoundSettingsOvr() { }
	public SoundSettingsOvr(SoundSettings val) : base(val) { }
}
