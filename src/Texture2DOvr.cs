/*
 * Serializable override wrapper that lets a Texture2D replace a base texture reference.
 */
using UnityEngine;

[System.Serializable]
public class Texture2DOvr : OverrideField<Texture2D> 
{
    public Texture2DOvr() : base() { }
    public Texture2DOvr(Texture2D val) : base(val) { }
}
