/*
 * Serializable override wrapper that lets a GameObject reference replace a base object.
 */
using UnityEngine;

[System.Serializable]
public class GameObjectOvr : OverrideField<GameObject> 
{
    public GameObjectOvr() : base() { }
    public GameObjectOvr(GameObject val) : base(val) { }
}
