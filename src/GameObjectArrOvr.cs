/*
 * Serializable override wrapper that lets a GameObject array replace a base object list.
 */
using UnityEngine;

[System.Serializable]
public class GameObjectArrOvr : OverrideField<UnityEngine.GameObject[]>
{
    public GameObjectArrOvr() : base() { }
    public GameObjectArrOvr(UnityEngine.GameObject[] val) : base(val) { }
}
