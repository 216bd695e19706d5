/*
 * Serializable override wrapper that lets a SlotMachineLobbyConfig array replace the base array of
 * lobby configurations.
 */
using UnityEngine;

[System.Serializable]
public class SlotMachineLobbyConfigArrOvr : OverrideField<SlotMachineLobbyConfig[]>
{
	public SlotMachineLobbyConfigArrOvr() { }
	public SlotMachineLobbyConfigArrOvr(SlotMachineLobbyConfig[] val) : base(val) { }
}
