/*
 * Serializable override wrapper that lets an int replace a base numeric value.
 */
using UnityEngine;

[System.Serializable]
public class IntOvr : OverrideField<int>
{
    public IntOvr() : base() { }
    public IntOvr(int val) : base(val) { }
}
