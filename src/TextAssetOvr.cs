/*
 * Serializable override wrapper that lets a TextAsset replace a base text asset.
 */
using UnityEngine;

[System.Serializable]
public class TextAssetOvr : OverrideField<TextAsset> 
{
    public TextAssetOvr() : base() { }
    public TextAssetOvr(TextAsset val) : base(val) { }
}
