/*
 * Serializable override wrapper that lets a RectOffset replace a base layout offset.
 */
using UnityEngine;

[System.Serializable]
public class RectOffsetOvr : OverrideField<RectOffset> 
{
    public RectOffsetOvr() : base() { }
    public RectOffsetOvr(RectOffset val) : base(val) { }
}
