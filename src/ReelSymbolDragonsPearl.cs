/*
 * Shows a reel symbol as a UI Image sized to its sprite, with a jackpot overlay. Init centres the
 * symbol root horizontally and sizes the rect to one cell. SetSpriteData copies the static sprite
 * and shows the overlay for jackpot symbols, dimming the rest.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReelSymbolDragonsPearl : ReelSymbol
{
    public Image _image;
    public DragonsPearlJackpotSymbol _jpSymbol;
    public RectTransform _rectTransform;

    private readonly Color _dimColor = new Color(0.4f, 0.4f, 0.4f, 1);
    
    public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        base.Init(reelId, parent, width, height, overlappingMasks);
        // Zeroes x and keeps y and z.
        _symbolRoot.localPosition = new Vector3(0, _symbolRoot.localPosition.y, _symbolRoot.localPosition.z);
        _rectTransform.sizeDelta = new Vector2(width, height);
    }
    
    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        if (data != null)
        {
            _image.sprite = data._symbolAnimationPrefab._staticAnimationSR.sprite;
            // Uses the sprite's pixel size, unscaled.
            _image.GetComponent<RectTransform>().sizeDelta = _image.sprite.rect.size;
            if (data._symbolValue == SymbolValue.Jackpot_Symbol)
            {
                _image.color = Color.white;
                // The overlay's row is _reelStripOffset minus _reelStripPosition.
                _jpSymbol.SetupData(new SymbolPosition(data._reelId, data._reelStripOffset - data._reelStripPosition));
            }
            else
            {
                _jpSymbol.Hide();
                // None stays white; other non-jackpot symbols are dimmed to 40% grey.
                _image.color = data._symbolValue == SymbolValue.None ? Color.white : _dimColor;
            }
        }
    }
}
