/*
 * Serializable override wrapper that lets a ReelSpinManager mode value replace the base mode
 * setting.
 */
using UnityEngine;

[System.Serializable]
public class ReelSpinManagerModeOvr : OverrideField<ReelSpinManager.ReelSpinManagerMode>
{
	public ReelSpinManagerModeOvr() { }
	public ReelSpinManagerModeOvr(ReelSpinManager.ReelSpinManagerMode val) : base(val) { }
}
