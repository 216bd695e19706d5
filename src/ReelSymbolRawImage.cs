/*
 * Draws a symbol through a MeshMask clipped to the parent's RectTransform. The mask is refreshed
 * after every position update, and jackpot symbols are shown white while others are grey.
 */
using UnityEngine;

public class ReelSymbolRawImage : ReelSymbol
{
    public MeshMask _mask;

    public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        base.Init(reelId, parent, width, height, overlappingMasks);
        // The parent must have a RectTransform to serve as the clipping border.
        _mask._border = parent.GetComponent<RectTransform>();
        _symbolRoot.localPosition = new Vector3(0, _symbolRoot.localPosition.y, _symbolRoot.localPosition.z);
    }

    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        if (data != null)
        {
            _mask._sprite = data._symbolAnimationPrefab._staticAnimationSR.sprite;
            _mask._raw.color = data._symbolValue == SymbolValue.Jackpot_Symbol ? Color.white : Color.grey;
        }
    }

    public override void UpdatePosition(float yPos, float z)
    {
        base.UpdatePosition(yPos, z);
        // Rebuilds the mask after the base class has moved the symbol.
        _mask.UpdateMask();
    }
}
