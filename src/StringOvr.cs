/*
 * Serializable override wrapper that lets a string replace a base text value.
 */
using UnityEngine;

[System.Serializable]
public class StringOvr : OverrideField<string>
{
    public StringOvr() : base() { }
    public StringOvr(string val) : base(val) { }
}
