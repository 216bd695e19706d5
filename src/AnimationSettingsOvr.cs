/*
 * Serializable override wrapper that lets an AnimationSettings value replace a base setting.
 */
using UnityEngine;

[System.Serializable]
public class AnimationSettingsOvr : OverrideField<AnimationSettings>
{
	public AnimationSettingsOvr() { }
	public AnimationSettingsOvr(AnimationSettings val) : base(val) { }
}
