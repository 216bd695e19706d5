/*
 * Draws one reel symbol as a mesh placed on a circular 3D reel, using shader properties on its own
 * material copies. Init clones the symbol and divider materials, and OnDestroy destroys those
 * clones, so each instance can change shader floats without touching other symbols. SetSpriteData
 * chooses the sprites, maps their atlas regions to texture offset and scale, and sets highlight
 * values. It then calls SetVfx, which sets up rainbow mode or a looping blink tween and ends by
 * forcing TurnOn or TurnOff. SetRotation places the symbol on the circle and keeps its inputs so
 * GetPosition can rebuild the unshifted position.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

public sealed class ReelSymbol3D : ReelSymbol
{
    /// <summary>
    /// Glow used while lit. Special symbols get 0 instead, and the blink tween scales this value by
    /// the curve.
    /// </summary>
    public float _glowIntensity = 0.5f;
    /// <summary>
    /// Brighten value that SetHighlightType writes unless the animation asks for a colour-only
    /// highlight, which writes 0.
    /// </summary>
    public float _defaultBrightenMod = 0.7f;

    [SerializeField] private MeshRenderer _symbol;
    [SerializeField] private MeshRenderer _divider;
    [SerializeField] private Transform _root;
    [SerializeField] private Vector3 _normalScale;
    [SerializeField] private Vector3 _tallScale;
    /// <summary>
    /// Local x shift of _root that SetRotation applies only to tall symbols.
    /// </summary>
    [SerializeField] private float _zOffestTall;

    /// <summary>
    /// True only for non-stackable tall pieces. SetRotation then uses the tall scale and shift, and
    /// TurnOn returns early for a piece whose _TallPos is not 0.
    /// </summary>
    private bool _isTall;
    private Material _symbolMaterial;
    private Material _dividerMaterial;
    /// <summary>
    /// Glow actually applied when lit: 0 for special symbols, otherwise _glowIntensity.
    /// </summary>
    private float _actualGlowIntensity;
    /// <summary>
    /// Looping blink tween. It is killed before SetVfx builds a new one and when the object is
    /// disabled, so at most one tween writes these materials.
    /// </summary>
    private Tweener _blinkTweener;
    private bool _blinkLow;
    /// <summary>
    /// Base colour from the VFX config, or white. While blinking, the divider colour is this value
    /// times the curve value.
    /// </summary>
    private Color _originalColor;
    private bool _rainbow;
    private bool _isSpecial;
    /// <summary>
    /// Angle offset in degrees added in SetRotation, equal to _TallPos times the stack offset.
    /// Example: tall position 0 gives _TallPos 1, so the full stack offset is added; tall position
    /// 1 gives 0.
    /// </summary>
    private float _extraPosOffset;
    /// <summary>
    /// The last angle, radius and z offset passed to SetRotation, before the stack offset is added;
    /// GetPosition reuses them.
    /// </summary>
    private float _posNoOffset;
    private float _radius;
    private float _zOffset;
    /// <summary>
    /// Set only through SetHighlightAlpha and read in SetHighlightType, so a new value takes effect
    /// on the next SetSpriteData.
    /// </summary>
    private float _defaultHighlightAlpha;
    /// <summary>
    /// Lit state. TurnOn and TurnOff skip redundant calls with it unless forced, and the blink
    /// callback only writes while it is true.
    /// </summary>
    private bool _isOn;

    public override void Init(int reelId, Transform parent, float width, float height, bool overlappingMasks)
    {
        // Base setup runs first. Each renderer then gets a new Material copied from its shared
        // one, or an Unlit/Texture material if there is none, so the per-symbol SetFloat calls
        // below do not change the material of other symbols.
        base.Init(reelId, parent, width, height, overlappingMasks);
        _symbolRoot = _symbol.transform;
        if (_symbol != null && _symbol.sharedMaterial != null)
        {
            _symbolMaterial = new Material(_symbol.sharedMaterial);
        }
        else
        {
            _symbolMaterial = new Material(Shader.Find("Unlit/Texture"));
        }
        _symbol.sharedMaterial = _symbolMaterial;
        if (_divider != null && _divider.sharedMaterial != null)
        {
            _dividerMaterial = new Material(_divider.sharedMaterial);
        }
        else
        {
            _dividerMaterial = new Material(Shader.Find("Unlit/Texture"));
        }
        _divider.sharedMaterial = _dividerMaterial;
    }

    protected override void OnDestroy()
    {
        // The two materials were created in Init and belong to this instance alone, so they are
        // destroyed here together with it.
        base.OnDestroy();
        if (_symbolMaterial != null)
        {
            Destroy(_symbolMaterial);
        }
        if (_dividerMaterial != null)
        {
            Destroy(_dividerMaterial);
        }
    }

    public override Vector3 GetPosition(bool includeOffset = false)
    {
        // With a stack offset, the position is rebuilt from the stored unshifted angle, so it
        // points to where the symbol would sit without the offset. Example: angle 0, radius 2, z
        // offset 0.5 gives the parent position plus (0, 0, -2.5).
        if (includeOffset && _extraPosOffset != 0)
        {
            float x = Mathf.Cos(_posNoOffset * Mathf.Deg2Rad) * _radius;
            float y = Mathf.Sin(_posNoOffset * Mathf.Deg2Rad) * _radius;
            return transform.parent.position + new Vector3(0, y, -x - _zOffset);
        }
        return base.GetPosition(includeOffset);
    }

    public void TurnOn(bool force = false)
    {
        // Unforced calls return when the symbol is already lit or has no symbol value. Forced
        // calls from SetVfx skip this check but still pass the tall-piece check below.
        if (!force && (_isOn || _SpriteData == null || _SpriteData._symbolValue == SymbolValue.None))
        {
            return;
        }
        // Of a non-stackable tall symbol, only the piece with _TallPos 0 (tall position 1) is lit.
        if (_isTall && _TallPos != 0)
        {
            return;
        }
        _isOn = true;
        // Lit state: light fader 1, glow restored, divider shown, and rainbow mode set again from
        // _rainbow, since TurnOff cleared it.
        _symbolMaterial.SetFloat("_LightFader", 1);
        _symbolMaterial.SetFloat("_GlowIntensity", _actualGlowIntensity);
        _divider.gameObject.SetActive(true);
        _symbolMaterial.SetFloat("_RainbowMode", _rainbow ? 1 : 0);
        _dividerMaterial.SetFloat("_RainbowMode", _rainbow ? 1 : 0);
    }

    public void TurnOff(bool force = false)
    {
        // Unforced calls return when already off; forcing applies the dark state again anyway.
        if (!_isOn && !force)
        {
            return;
        }
        _isOn = false;
        _symbolMaterial.SetFloat("_LightFader", 0);
        _symbolMaterial.SetFloat("_GlowIntensity", 0);
        _divider.gameObject.SetActive(false);
        _symbolMaterial.SetFloat("_RainbowMode", 0);
        _dividerMaterial.SetFloat("_RainbowMode", 0);
    }

    public override void OnSymbolStopped(bool visible)
    {
        base.OnSymbolStopped(visible);
        // Visible stopped symbols are lit and hidden ones turned off. The blur fader is then reset
        // to 0 in both cases.
        if (visible)
        {
            TurnOn();
        }
        else
        {
            TurnOff();
        }
        SetBlur(0);
    }

    /// <summary>
    /// Only stores the value; SetHighlightType applies it later.
    /// </summary>
    public void SetHighlightAlpha(float alpha)
    {
        _defaultHighlightAlpha = alpha;
    }

    public override void SetSpriteData(SymbolSpriteData data, bool fromCycleSymbol = false, ReelSpinVFXConfiguration vfxConfig = null, string customSizedSymbolId = "")
    {
        base.SetSpriteData(data, fromCycleSymbol, vfxConfig, customSizedSymbolId);
        // An empty slot or a None symbol hides both renderers and returns before any texture or
        // VFX setup.
        if (data == null || data._symbolValue == SymbolValue.None)
        {
            _divider.gameObject.SetActive(false);
            _symbol.gameObject.SetActive(false);
            gameObject.name = "Reel3dSymbolSlot - None";
            return;
        }
        
        // For tall symbols, _TallPos = 1 - position, so positions 0, 1 and 2 give 1, 0 and -1. A
        // non-stackable piece at any position other than 1 is hidden and returns, so only that one
        // piece draws the tall art. Stackable short pieces keep _isTall false and each draws
        // itself.
        if (data._tallSymbolPosition >= 0)
        {
            gameObject.name = "Reel3dSymbolSlot - " + _SpriteData._symbolValue + " _tallPos: " +
                              data._tallSymbolPosition;
            _TallPos = 1 - data._tallSymbolPosition;
            _TallSymbolHeight = data._tallSymbolHeight;
            if (data._stackableShortSymbol)
            {
                _isTall = false;
            }
            else
            {
                _isTall = true;
                if (data._tallSymbolPosition != 1)
                {
                    _divider.gameObject.SetActive(false);
                    _symbol.gameObject.SetActive(false);
                    return;
                }
            }
        }
        else
        {
            _isTall = false;
            _TallPos = -1;
            _TallSymbolHeight = 0;
            gameObject.name = "Reel3dSymbolSlot - " + _SpriteData._symbolValue;
        }

        // Special symbols get no glow, and SetRotation sorts them 5 orders above their id.
        _isSpecial = Symbol.IsSpecialSymbol(_SpriteData._symbolValue, true);
        _actualGlowIntensity = _isSpecial ? 0 : _glowIntensity;

        // Starts from the reel's static symbol. A stackable piece whose position indexes
        // _dynamicHeightTallSymbols uses that entry's art instead.
        SymbolAnimation sa = data.GetCurrentStaticSymbol(_ReelId);

        if (data._stackableShortSymbol && data._tallSymbolPosition >= 0 && data._tallSymbolPosition < data._dynamicHeightTallSymbols.Length)
        {
            sa = data._dynamicHeightTallSymbols[data._tallSymbolPosition];
        }
        
        // Set before the null check below, so the angle offset is updated even when the method
        // returns early.
        _extraPosOffset = _TallPos * data._stackPositionOffset;

        if (sa == null)
        {
            Debug.LogError("Reel3dSymbolSlot.SetSpriteData: Static Symbol Animation not set");
            return;
        }
        Sprite normal = sa._normalSprite;
        Sprite highlight = sa._highlightSprite;
        Sprite blurred = sa._blurredSprite;
        bool onlyColorHighlight = sa._onlyColorHighlight;
        // Each sprite the art provider returns replaces the serialized one; a null result keeps
        // the serialized sprite.
        if (sa._artProvider != null)
        {
            Sprite normalProvided = sa._artProvider.GetNormalSprite();
            if (normalProvided != null)
            {
                normal = normalProvided;
            }
            Sprite highlightProvided = sa._artProvider.GetHighlightSprite();
            if (highlightProvided != null)
            {
                highlight = highlightProvided;
            }
            Sprite blurredProvided = sa._artProvider.GetBlurredSprite();
            if (blurredProvided != null)
            {
                blurred = blurredProvided;
            }
        }

        // Normal and highlight sprites are required; blurred is optional. If one is missing and
        // the animation has no sprite renderer, only an error is logged and the renderers stay as
        // they were. Otherwise both renderers are hidden.
        if (normal == null || highlight == null)
        {
            if (sa._staticAnimationSR == null)
            {
                Debug.LogError("Reel3dSymbolSlot.SetSpriteData: no valid sprite " + sa.name);
                return;
            }
            
            _divider.gameObject.SetActive(false);
            _symbol.gameObject.SetActive(false);
            return;
        }
        
        Texture2D normalTexture = normal.texture;
        Texture2D highlightTexture = highlight.texture;
        // With no blurred sprite, the blurred slot gets a null texture and a zero rect, so its
        // offset and scale are both zero.
        Texture2D blurredTexture = blurred != null ? blurred.texture : null;

        // Converts each sprite's pixel rect to 0–1 UVs, so the material samples only that sprite's
        // region of a packed texture.
        Rect normalRect = GetAtlasRect(normal);
        Rect highlightRect = GetAtlasRect(highlight);
        Rect blurredRect = GetAtlasRect(blurred);

        SetTextureToAtlasRect(_symbolMaterial, "_NormalSymbol", normalTexture, normalRect);
        SetTextureToAtlasRect(_symbolMaterial, "_HighlightSymbol", highlightTexture, highlightRect);
        SetTextureToAtlasRect(_symbolMaterial, "_BlurredSymbol", blurredTexture, blurredRect);

        SetHighlightType(sa);

        // Shows the renderers again after an earlier None or hidden tall piece turned them off.
        _divider.gameObject.SetActive(_SpriteData != null);
        _symbol.gameObject.SetActive(_SpriteData != null);
        
        // VFX setup runs last because it ends by forcing the final on or off state.
        SetVfx(vfxConfig);
    }

    /// <summary>
    /// Writes four highlight floats: defaults from the fields, or a colour-only set (alpha 0.4, no
    /// brighten, no lightening, colour flag 1). A rainbow texture from the animation is applied if
    /// present, and a Rainbow VFX can replace it afterwards in SetVfx.
    /// </summary>
    public void SetHighlightType(SymbolAnimation sa)
    {
        // defaults
        float il = _defaultHighlightAlpha;
        float br = _defaultBrightenMod;
        float hl = 1;
        float co = 0;

        // overrides
        if (sa._onlyColorHighlight)
        {
            il = 0.4f;
            br = 0;
            hl = 0;
            co = 1;
        }
        
        // set
        if (_symbolMaterial != null)
        {
            _symbolMaterial.SetFloat("_HighlightAlpha", il);
            _symbolMaterial.SetFloat("_BrightenMod", br);
            _symbolMaterial.SetFloat("_HighlightLightens", hl);
            _symbolMaterial.SetFloat("_ColorHighlightOnly", co);
            if (sa._defaultRainbow != null)
            {
                _symbolMaterial.SetTexture("_Rainbow", sa._defaultRainbow);
            }
        }
    }

    public override void SetVfx(ReelSpinVFXConfiguration vfxConfig)
    {
        base.SetVfx(vfxConfig);
        if (_SpriteData == null || vfxConfig == null)
        {
            return;
        }
        // A per-symbol override replaces the config when one exists.
        vfxConfig = vfxConfig.TryGetSymbolOverride(_SpriteData._symbolValue) ?? vfxConfig;
        
        if (_blinkTweener != null)
        {
            _blinkTweener.Kill();
            _blinkTweener = null;
        }

        ReelSpinVFXConfiguration.ReelSpinVfxType vfxType = vfxConfig._type;

        _originalColor = vfxConfig.UsesColor ? vfxConfig.GetColor() : Color.white;
        
        // Rainbow mode takes its texture from UiManagerLights, choosing the theme texture or the
        // general one by rainbow type. If the manager or the texture is missing, the _Rainbow
        // texture already on the material stays. Speed and start are written to both materials.
        if (vfxType == ReelSpinVFXConfiguration.ReelSpinVfxType.Rainbow)
        {
            _rainbow = true;
            if (UiManagerLights.instance != null)
            {
                Texture2D rainbowTexture = vfxConfig._rainbowType == ReelSpinVFXConfiguration.RainbowType.ThemeSpin
                    ? UiManagerLights.instance._symbolsRainbow
                    : UiManagerLights.instance._rainbowTexture;
                if (rainbowTexture != null)
                {
                    _symbolMaterial.SetTexture("_Rainbow", rainbowTexture);
                    _dividerMaterial.SetTexture("_Rainbow", rainbowTexture);
                }
            }
            _symbolMaterial.SetFloat("_RainbowMode", 1);
            _dividerMaterial.SetFloat("_RainbowMode", 1);
            _symbolMaterial.SetFloat("_RainbowSpeed", vfxConfig._rainbowSpeed);
            _dividerMaterial.SetFloat("_RainbowSpeed", vfxConfig._rainbowSpeed);
            // _UVStart is only written where the shader defines it.
            if (_symbolMaterial.HasProperty("_UVStart"))
            {
                _symbolMaterial.SetTextureOffset("_UVStart", new Vector2(0, vfxConfig._rainbowStart));
            }
            if (_dividerMaterial.HasProperty("_UVStart"))
            {
                _dividerMaterial.SetTextureOffset("_UVStart", new Vector2(0, vfxConfig._rainbowStart));
            }
        }
        else
        {
            // Non-rainbow configs clear rainbow mode and tint both materials with the base colour.
            _symbolMaterial.SetFloat("_RainbowMode", 0);
            _dividerMaterial.SetFloat("_RainbowMode", 0);
            _rainbow = false;
            _symbolMaterial.SetColor("_Color", _originalColor);
            _dividerMaterial.SetColor("_Color", _originalColor);
            if (vfxType == ReelSpinVFXConfiguration.ReelSpinVfxType.Blinking)
            {
                // The tween value is the curve time, running from 0 to the time of the last key
                // over _rainbowSpeed seconds, looping forever with the configured loop type after
                // a _rainbowStart delay. Example: last key at 2 and speed 1 plays the curve at
                // twice its own rate.
                float duration = vfxConfig._curve.keys[vfxConfig._curve.length - 1].time;
                _blinkTweener = DOTween.To(() => 0f, time =>
                {
                    // Off symbols are left dark. Lit ones take the curve value as the light fader,
                    // and the glow and divider colour are scaled by it.
                    if (_isOn)
                    {
                        float lightFader = vfxConfig._curve.Evaluate(time);
                        _symbolMaterial.SetFloat("_LightFader", lightFader);
                        _symbolMaterial.SetFloat("_GlowIntensity", _actualGlowIntensity * lightFader);
                        _dividerMaterial.SetColor("_Color", _originalColor * lightFader);
                    }
                }, duration, vfxConfig._rainbowSpeed).SetLoops(-1, vfxConfig._loopType).SetDelay(vfxConfig._rainbowStart);
            }
        }

        // Forced so the final state follows the config whatever _isOn was. Symbols the config
        // marks as off go dark, and tall pieces other than _TallPos 0 still stay unlit through
        // TurnOn's own check.
        if (vfxConfig.UsesOnOff && !vfxConfig.GetSymbolOn(_SpriteData._symbolValue))
        {
            TurnOff(true);
        }
        else
        {
            TurnOn(true);
        }
    }

    private void OnDisable()
    {
        // Stops the blink from writing to the materials while the object is disabled.
        if (_blinkTweener != null)
        {
            _blinkTweener.Kill();
            _blinkTweener = null;
        }
        _blinkLow = false;
    }

    /// <summary>
    /// Divides the pixel rect by the texture size. Example: a 256×256 sprite at (256, 0) in a
    /// 1024×512 texture gives (0.25, 0, 0.25, 0.5). A null sprite gives a zero rect.
    /// </summary>
    private Rect GetAtlasRect(Sprite sprite)
    {
        if (sprite == null)
        {
            return new Rect();
        }
        Rect spriteRect = sprite.rect;
        float left = spriteRect.x / sprite.texture.width;
        float right = spriteRect.y / sprite.texture.height;
        float rectWidth = spriteRect.width / sprite.texture.width;
        float rectHeight = spriteRect.height / sprite.texture.height;
        return new Rect(left, right, rectWidth, rectHeight);
    }

    private void SetTextureToAtlasRect(Material mat, string name, Texture texture, Rect rect)
    {
        // Offset and scale together limit the 0–1 mesh UVs to the given atlas region.
        mat.SetTexture(name, texture);
        mat.SetTextureOffset(name, new Vector2(rect.x, rect.y));
        mat.SetTextureScale(name, new Vector2(rect.width, rect.height));
    }

    /// <summary>
    /// Stores the raw inputs for GetPosition, adds the stack offset, then places the symbol on a
    /// circle in local space and rolls it by minus the angle. Example: angle 90, radius 3, z offset
    /// 0 gives x ≈ 0, y = 3, and a rotation of -90 about z.
    /// </summary>
    public void SetRotation(float pos, float radius, float zOffset)
    {
        _posNoOffset = pos;
        _radius = radius;
        _zOffset = zOffset;
        
        pos += _extraPosOffset;
        
        float x = Mathf.Cos(pos * Mathf.Deg2Rad) * radius;
        float y = Mathf.Sin(pos * Mathf.Deg2Rad) * radius;
        
        if (_isTall)
        {
            _root.localPosition = new Vector3(_zOffestTall, 0, 0);
            _root.localScale = _tallScale;
        }
        else
        {
            _root.localPosition = Vector3.zero;
            _root.localScale = _normalScale;
        }

        transform.localPosition = new Vector3(-x - zOffset, y, 0);
        transform.localRotation = Quaternion.Euler(0, 0, -pos);
        // The sorting order follows the symbol id, and special symbols get 5 added so they draw
        // above their neighbours.
        _symbol.sortingOrder = _SymbolId + (_isSpecial ? 5 : 0);
    }

    public void SetBlur(float value)
    {
        // Guarded because the material only exists after Init.
        if (_symbolMaterial != null)
        {
            _symbolMaterial.SetFloat("_BlurredFader", value);
        }
    }
}
