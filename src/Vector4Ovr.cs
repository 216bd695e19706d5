using UnityEngine;

[System.Serializable]
public class Vector4Ovr : OverrideField<Vector4> 
{
    /// <summary>
    /// Empty override, not in use; merge keeps the base value.
    /// </summary>
    public Vector4Ovr() : base() { }
    public Vector4Ovr(Vector4 val) : base(val) { }
}
