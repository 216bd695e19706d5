/*
 * Draws a reel symbol as a UI Image. Only symbols in a configured set are drawn at full
 * brightness, and jackpot names are toggled per position. Init builds the lookup set once, and
 * SetSpriteData sizes and places the image from the static animation's sprite renderer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ReelSymbolInstaPay : ReelSymbol
{
    public Image _image;
    public CustomInstaPayRespinsJackpotPrizes _jpPrizes;
    /// <summary>
    /// Values drawn in white; they are read into the set only in Init.
    /// </summary>
    public SymbolValue[] _brightSymbols;
    public RectTransform _rectTransform;
    
    private readonly Color _dimColor = new Color(0.4f, 0.4f, 0.4f, 1);
    private HashSet<SymbolValue> _brightSymbolSet;
    
    public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        base.Init(reelId, parent, width, height, overlappingMasks);
        _symbolRoot.localPosition = new Vector3(0, _symbolRoot.localPosition.y, _symbolRoot.localPosition.z);
        _rectTransform.sizeDelta = new Vector2(width, height);

        // Built once, so later changes to the array are not seen, and duplicate entries collapse
        // into one.
        _brightSymbolSet = new HashSet<SymbolValue>();
        for (int i = 0, len = _brightSymbols.Length; i < len; i++)
        {
            _brightSymbolSet.Add(_brightSymbols[i]);
        }
    }

    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        if (data != null)
        {
            _image.sprite = data._symbolAnimationPrefab._staticAnimationSR.sprite;
            _image.SetNativeSize();
            // Native pixel size divided by 100; for example, 256×128 becomes 2.56×1.28.
            _image.rectTransform.sizeDelta = new Vector2(_image.rectTransform.sizeDelta.x / 100, _image.rectTransform.sizeDelta.y / 100);
            // Copies the offset of the animation's sprite renderer.
            _image.rectTransform.anchoredPosition = data._symbolAnimationPrefab._staticAnimationSR.transform.localPosition;

            // Colour priority: bright symbols white, no sprite fully transparent, everything else
            // dimmed to 40% grey.
            if (_brightSymbolSet.Contains(data._symbolValue))
            {
                _image.color = Color.white;
            }
            else if (_image.sprite == null)
            {
                _image.color = Color.clear;
            }
            else
            {
                _image.color = _dimColor;
            }
            
            // Names show only for Jackpot_Symbol; the row is the strip offset minus the strip
            // position.
            _jpPrizes.ToggleJackpotNames(new SymbolPosition(data._reelId, data._reelStripOffset - data._reelStripPosition), data._symbolValue == SymbolValue.Jackpot_Symbol);
        }
    }
}
