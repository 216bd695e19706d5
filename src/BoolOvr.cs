/*
 * Serializable override wrapper that lets a bool replace a base flag value.
 */
using UnityEngine;

[System.Serializable]
public class BoolOvr : OverrideField<bool>
{
    public BoolOvr() : base() { }
    public BoolOvr(bool val) : base(val) { }
}
