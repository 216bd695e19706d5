/*
 * Shows a reel symbol as a UI Image with a jackpot overlay. Init centres the root and sizes the
 * rect to one cell. SetSpriteData sets the image to the static sprite's native size divided by
 * 100, copies the animation's offset, then either sets up the overlay for a jackpot symbol or
 * hides it and dims other symbols.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReelSymbolSingleSymbolJackpot : ReelSymbol
{
    public Image _image;
    public SingleSymbolReelJackpotSymbol _jpSymbol;
    public RectTransform _rectTransform;

    private readonly Color _dimColor = new Color(0.4f, 0.4f, 0.4f, 1);
    
    public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        base.Init(reelId, parent, width, height, overlappingMasks);
        _symbolRoot.localPosition = new Vector3(0, _symbolRoot.localPosition.y, _symbolRoot.localPosition.z);
        _rectTransform.sizeDelta = new Vector2(width, height);
    }
    
    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        if (data != null)
        {
            _image.sprite = data._symbolAnimationPrefab._staticAnimationSR.sprite;
            _image.SetNativeSize();
            // Example: a 300×200 sprite becomes 3×2.
            _image.rectTransform.sizeDelta = new Vector2(_image.rectTransform.sizeDelta.x / 100, _image.rectTransform.sizeDelta.y / 100);
            _image.rectTransform.anchoredPosition = data._symbolAnimationPrefab._staticAnimationSR.transform.localPosition;
            if (data._symbolValue == SymbolValue.Jackpot_Symbol)
            {
                _image.color = Color.white;
                // The overlay's row is _reelStripOffset minus _reelStripPosition.
                _jpSymbol.SetupData(new SymbolPosition(data._reelId, data._reelStripOffset - data._reelStripPosition));
            }
            else
            {
                _jpSymbol.Hide();
                // None stays white; other symbols are dimmed to 40% grey.
                _image.color = data._symbolValue == SymbolValue.None ? Color.white : _dimColor;
            }
        }
    }
}
