/*
 * Serializable override wrapper that lets a SlotMachineLobbyConfig value replace a base lobby
 * configuration.
 */
using UnityEngine;

[System.Serializable]
public class SlotMachineLobbyConfigOvr : OverrideField<SlotMachineLobbyConfig>
{
	public SlotMachineLobbyConfigOvr() { }
	public SlotMachineLobbyConfigOvr(SlotMachineLobbyConfig val) : base(val) { }
}
