/*
 * Serializable override wrapper that lets a Unity object reference replace a base reference.
 */
using UnityEngine;

[System.Serializable]
public class ObjectOvr : OverrideField<UnityEngine.Object>
{
    public ObjectOvr() : base() { }
    public ObjectOvr(UnityEngine.Object val) : base(val) { }
}
