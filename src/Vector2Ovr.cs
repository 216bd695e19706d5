using UnityEngine;

[System.Serializable]
public class Vector2Ovr : OverrideField<Vector2> 
{
    /// <summary>
    /// Empty override, not in use; merge keeps the base value.
    /// </summary>
    public Vector2Ovr() : base() { }
    public Vector2Ovr(Vector2 val) : base(val) { }
}
