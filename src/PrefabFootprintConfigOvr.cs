/*
 * Serializable override wrapper that lets a PrefabFootprintConfig value replace a base
 * configuration.
 */
using UnityEngine;



[System.Serializable]
public class PrefabFootprintConfigOvr : OverrideField<PrefabFootprintConfig>
{
	public PrefabFootprintConfigOvr() { }
	public PrefabFootprintConfigOvr(PrefabFootprintConfig val) : base(val) { }
}
