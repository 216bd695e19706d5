/*
 * Shows each symbol by parenting a pooled static animation under the symbol root on the 3D mask
 * layer, scaled by _tempScaleMod. ClearData returns that instance to the pool.
 */
using UnityEngine;

public class ReelSymbolFerrisWheel : ReelSymbol
{
    private SymbolAnimation _staticAnimation;
    /// <summary>
    /// Uniform scale applied to the pooled animation.
    /// </summary>
    public float _tempScaleMod;
    
    public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        base.Init(reelId, parent, width, height, overlappingMasks);
        gameObject.layer = LayerMask.NameToLayer(Layers.scene3D);
    }
    
    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        if (data == null)
        {
            return;
        }
        SymbolAnimation staticAnimation = SymbolPoolManager.GetFromPool(data._symbolStaticPrefab);
        HelperMethods.ChangeLayer(staticAnimation.gameObject, Layers.scene3DMask, true);
        // Reparented and reset so the pooled object sits at the root's origin.
        staticAnimation._t.parent = _SymbolRoot;
        staticAnimation._t.localPosition = Vector3.zero;
        staticAnimation._t.localScale = Vector3.one * _tempScaleMod;
        // Holds only the latest pooled instance; ClearData returns it and clears the reference.
        _staticAnimation = staticAnimation;
    }

    public override void ClearData()
    {
        base.ClearData();
        if (_staticAnimation != null)
        {
            SymbolPoolManager.ReturnToPool(_staticAnimation);
            _staticAnimation = null;
        }
    }
}
