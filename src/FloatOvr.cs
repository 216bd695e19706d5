/*
 * Serializable override wrapper that lets a float replace a base numeric value.
 */
using UnityEngine;

[System.Serializable]
public class FloatOvr : OverrideField<float>
{
    public FloatOvr() : base() { }
    public FloatOvr(float val) : base(val) { }
}
