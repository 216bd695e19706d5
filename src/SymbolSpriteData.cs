/*
 * Holds the render setup for one symbol on a reel: its symbol value, its animated and static
 * prefabs, any replacement and expanding animations, and where it sits within a tall symbol. An
 * instance is built in one of three ways: from a bare value, as a copy of another instance, or
 * from a Symbol's configured prefabs through CopySetup. SetTallSymbolData and SetStripPosition
 * return the same instance, so calls can be chained. GetAnimationPrefab prefers the animated
 * prefab. Otherwise it falls back to GetCurrentStaticSymbol, which swaps in a replacement static
 * prefab on the listed reels.
 */
using System;
using UnityEngine;

[Serializable]
public class SymbolSpriteData
{
    public SymbolValue _symbolValue;
    public SymbolValue _overlaySymbol;
    public int _reelStripPosition;
    public bool _stackableShortSymbol;
    public float _stackPositionOffset;
    public bool _useReplacementSymbolAnimation;
    public int[] _reelsToUseReplacement;

    public SymbolAnimation _symbolAnimationPrefab;
    public SymbolAnimation _symbolStaticPrefab;
    public bool _useCustomAnimationForSprite;
    public SymbolAnimation _expandingSymbolAnimation;
    public bool _playSpecialAnimationDuringExpanding;
    public SymbolAnimation _replacementStaticSymbolAnimation;
    public SymbolAnimation[] _dynamicHeightTallSymbols;
    public float _zOffset;
    public float _offscreenCameraDepthOffset;
    public int _reelId;
    public int _reelStripOffset;

    public int _tallSymbolPosition
    {
        get;
        private set;
    }

    public int _tallSymbolPositionX
    {
        get;
        private set;
    }

    public int _tallSymbolHeight
    {
        get;
        private set;
    }

    public int _bigSymbolId
    {
        get;
        set;
    }

    public SymbolSpriteData(SymbolValue value)
    {
        _symbolValue = value;
    }

    /// <summary>
    /// Arrays such as _reelsToUseReplacement and _dynamicHeightTallSymbols are copied by reference,
    /// so the copy shares them with the source. _reelId, _reelStripOffset and _bigSymbolId keep
    /// their defaults in the copy.
    /// </summary>
    public SymbolSpriteData(SymbolSpriteData sd)
    {
        _symbolValue = sd._symbolValue;
        // The new instance starts with height 0, and SetTallSymbolData ignores a height of 0. A
        // source with no tall height therefore leaves the copy at 0.
        SetTallSymbolData(sd);
        SetStripPosition(sd._reelStripPosition);
        _stackableShortSymbol = sd._stackableShortSymbol;
        _stackPositionOffset = sd._stackPositionOffset;
        _useReplacementSymbolAnimation = sd._useReplacementSymbolAnimation;
        _reelsToUseReplacement = sd._reelsToUseReplacement;

        _symbolAnimationPrefab = sd._symbolAnimationPrefab;
        _symbolStaticPrefab = sd._symbolStaticPrefab;
        _useCustomAnimationForSprite = sd._useCustomAnimationForSprite;
        _expandingSymbolAnimation = sd._expandingSymbolAnimation;
        _playSpecialAnimationDuringExpanding = sd._playSpecialAnimationDuringExpanding;
        _replacementStaticSymbolAnimation = sd._replacementStaticSymbolAnimation;
        _dynamicHeightTallSymbols = sd._dynamicHeightTallSymbols;
        _zOffset = sd._zOffset;
        _offscreenCameraDepthOffset = sd._offscreenCameraDepthOffset;
        _overlaySymbol = sd._overlaySymbol;
    }

    /// <summary>
    /// With skipSetup set, only the symbol value is taken, and every prefab stays null.
    /// </summary>
    public SymbolSpriteData(Symbol symbol, bool skipSetup = false)
    {
        _symbolValue = symbol._value;

        if (!skipSetup)
        {
            CopySetup(symbol);
        }
    }

    /// <summary>
    /// A reelId of -1 means no specific reel, so the replacement check is skipped and the plain
    /// static prefab is returned.
    /// </summary>
    public SymbolAnimation GetAnimationPrefab(int reelId = -1)
    {
        //if the skin has an animation prefab do that
        if (_symbolAnimationPrefab != null)
        {
            return _symbolAnimationPrefab;
        }

        if (reelId != -1)
        {
            var sym = GetCurrentStaticSymbol(reelId);
            return sym;
        }
        //if not just use the static version
        return _symbolStaticPrefab;
    }

    /// <summary>
    /// A height of 0 or less keeps the current height, while both positions are always overwritten.
    /// For example, an existing height of 3 with a call of (0, 1, 2) keeps height 3 and sets the
    /// positions to 1 and 2.
    /// </summary>
    public SymbolSpriteData SetTallSymbolData(int height, int pos, int posx)
    {
        if (height > 0)
        {
            _tallSymbolHeight = height;
        }

        _tallSymbolPosition = pos;
        _tallSymbolPositionX = posx;

        return this;
    }

    public SymbolSpriteData SetTallSymbolData(SymbolSpriteData data)
    {
        return SetTallSymbolData(data._tallSymbolHeight, data._tallSymbolPosition, data._tallSymbolPositionX);
    }

    public SymbolSpriteData SetTallSymbolData(OrderedReels.SymbolData data)
    {
        _bigSymbolId = data._bigSymbolId;
        return SetTallSymbolData(data._tallHeight, data._tallPosition, data._tallPositionX);
    }

    public SymbolSpriteData SetStripPosition(int pos)
    {
        _reelStripPosition = pos;
        return this;
    }

    /// <summary>
    /// Advances the tall-symbol position and the strip position together, so the two stay in step.
    /// </summary>
    public void IncTallSymbolPosition()
    {
        _tallSymbolPosition++;
        _reelStripPosition++;
    }

    public SymbolAnimation GetCurrentStaticSymbol(int reelId)
    {
        // The replacement applies only when the flag is set, the prefab exists and reelId appears
        // in _reelsToUseReplacement. The array must be non-null whenever the flag is on.
        if (_useReplacementSymbolAnimation && _replacementStaticSymbolAnimation != null)
        {
            for (int i = 0, iMax = _reelsToUseReplacement.Length; i < iMax; i++)
            {
                if (_reelsToUseReplacement[i] == reelId)
                {
                    return _replacementStaticSymbolAnimation;
                }
            }
        }

        return _symbolStaticPrefab;
    }

    public override string ToString()
    {
        return _symbolValue.ToString();
    }

    private void CopySetup(Symbol symbol)
    {
        _symbolAnimationPrefab = symbol._symbolAnimation;
        _symbolStaticPrefab = symbol._symbolStatic;
        // Marks the data as using a custom animation whenever the setup is copied from a Symbol.
        _useCustomAnimationForSprite = true;

        // Stackable short symbols may legitimately have neither prefab, so they are exempt from
        // this error.
        if (symbol._symbolAnimation == null && symbol._symbolStatic == null && symbol._stackableShortSymbol == false)
            ZENLANIX.Debug.LogErrorFormat("No symbol animation attached to symbol: {0}", symbol._value);

        if (symbol._dynamicHeightStaticSymbols != null && symbol._dynamicHeightStaticSymbols.Length > 0)
        {
            // Copied element by element into a new array, so later edits to the Symbol's array
            // don't reach this data.
            _dynamicHeightTallSymbols = new SymbolAnimation[symbol._dynamicHeightStaticSymbols.Length];
            for (var i = 0; i < symbol._dynamicHeightStaticSymbols.Length; i++)
            {
                _dynamicHeightTallSymbols[i] = symbol._dynamicHeightStaticSymbols[i];
            }
        }

        // A null expanding animation leaves any existing value in place.
        if (symbol._expandingSymbolAnimation != null)
        {
            _expandingSymbolAnimation = symbol._expandingSymbolAnimation;
        }

        _playSpecialAnimationDuringExpanding = symbol._playSpecialAnimationDuringExpanding;

        // Replacement is enabled only when the Symbol both asks for it and provides a prefab.
        if (symbol._useReplacementSymbolAnimation && symbol._replacementStaticSymbolAnimation != null)
        {
            _replacementStaticSymbolAnimation = symbol._replacementStaticSymbolAnimation;
            _useReplacementSymbolAnimation = true;
            _reelsToUseReplacement = symbol._reelsToUseReplacement;
        }

        _stackableShortSymbol = symbol._stackableShortSymbol;
        _stackPositionOffset = symbol._stackPositionOffset;
        _zOffset = symbol._zOffset;
        _offscreenCameraDepthOffset = symbol._offscreenCameraDepthOffset;
        _overlaySymbol = SymbolValue.None;

        // Set directly rather than through SetTallSymbolData, so a paytable height of 0 is stored
        // as 0.
        _tallSymbolHeight = symbol._paytableHints._symbolHeight;
    }
}
