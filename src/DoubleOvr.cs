/*
 * Serializable override wrapper that lets a double replace a base numeric value.
 */
using UnityEngine;

[System.Serializable]
public class DoubleOvr : OverrideField<double>
{
    public DoubleOvr() : base() { }
    public DoubleOvr(double val) : base(val) { }
}
