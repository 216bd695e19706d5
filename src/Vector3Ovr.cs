using UnityEngine;

[System.Serializable]
public class Vector3Ovr : OverrideField<Vector3> 
{
    /// <summary>
    /// Empty override, not in use; merge keeps the base value.
    /// </summary>
    public Vector3Ovr() : base() { }
    public Vector3Ovr(Vector3 val) : base(val) { }
}
