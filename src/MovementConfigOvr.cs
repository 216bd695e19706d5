/*
 * Serializable override wrapper that lets a ReelSpinMovementConfiguration array replace a base
 * movement setup.
 */
using UnityEngine;


[System.Serializable]
public class MovementConfigOvr : OverrideField<ReelSpinMovementConfiguration[]>
{
	public MovementConfigOvr() { }
	public MovementConfigOvr(ReelSpinMovementConfiguration[] val) : base(val) { }
}
