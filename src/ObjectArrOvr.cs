/*
 * Serializable override wrapper that lets an array of Unity objects replace a base array.
 */
using UnityEngine;

[System.Serializable]
public class ObjectArrOvr : OverrideField<UnityEngine.Object[]>
{
    public ObjectArrOvr() : base() { }
    public ObjectArrOvr(UnityEngine.Object[] val) : base(val) { }
}
