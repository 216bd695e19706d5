/*
 * Serializable override wrapper that lets a Sprite reference replace a base sprite.
 */
using UnityEngine;

[System.Serializable]
public class SpriteOvr : OverrideField<Sprite> 
{
    public SpriteOvr() : base() { }
    public SpriteOvr(Sprite val) : base(val) { }
}
