/*
 * Configures a reel-spin visual effect: its kind, colour source, rainbow mode, which symbol tiers
 * light up, and optional per-reel and per-symbol nested configurations. GetColor resolves the
 * colour either from the custom field or from the active theme on the SlotMachine singleton. The
 * Uses properties report which settings apply to the chosen effect kind, and GetSymbolOn and
 * TryGetSymbolOverride answer per-symbol questions.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class ReelSpinVFXConfiguration : MonoBehaviour {

    /// <summary>
    /// Custom uses _color; every other value reads the matching colour from the theme config at
    /// call time.
    /// </summary>
    public enum ColorType {
        Custom,
        ThemeNormalReels,
        ThemeNormalSymbols,
        ThemeSecondaryReels,
        ThemeSecondarySymbols,
    }

    public enum RainbowType {
        None,
        Rainbow,
        ThemeSpin,
        ThemeAnticipation,
		RainbowSideOnly,
    }

    public enum ReelSpinVfxType {
        None,
        SolidColor,
        Blinking,
        Rainbow,
        LaughingHead,
        ReelAnimation,
        NudgeAnimation,
        RespinAnimation,
        SingleReelRespinAnimation,
    }

    public ReelSpinVfxType _type;
    public ColorType _colorType;
    public RainbowType _rainbowType;
    /// <summary>
    /// Returned for Custom and for any colour type outside the switch.
    /// </summary>
    public Color _color = Color.white;
    public float _intensity;
    public float _rainbowStart;
    public float _rainbowSpeed;
    public bool _symbolEffect;
    public bool _reelEffect;
    public bool _machineEffect;
    public bool _specialOn;
    public bool _midsOn;
    public bool _barsOn;
    public bool _turnOnLandedSymbolsOnBlockStart;
    public bool _anticipationOn;
    public bool _anticipationSecondaryOn;

    [Serializable]
    public class SymbolOverrideContainer
    {
        public SymbolValue _value;
        public ReelSpinVFXConfiguration _overrideVfx;
    }
    /// <summary>
    /// Searched in array order by TryGetSymbolOverride, so the first entry for a symbol value wins.
    /// </summary>
    public SymbolOverrideContainer[] _symbolOverrides;

    /// <summary>
    /// Nested configurations; HasReelVFX turns true once at least one entry exists.
    /// </summary>
    public ReelSpinVFXConfiguration[] _reelVfx;
    public AnimationCurve _curve;
    public LoopType _loopType;
    public string _extraData;

    /// <summary>
    /// Theme colours are read on each call, so a theme change shows on the next call. Non-Custom
    /// types need SlotMachine.instance and its theme config to be set.
    /// </summary>
    public Color GetColor() {
        switch (_colorType) {
            case ColorType.Custom: {
                return _color;
            }
            case ColorType.ThemeNormalReels: {
                return SlotMachine.instance._themeConfig._vfxColorNormalReels;
            }
            case ColorType.ThemeNormalSymbols: {
                return SlotMachine.instance._themeConfig._vfxColorNormalSymbols;
            }
            case ColorType.ThemeSecondaryReels: {
                return SlotMachine.instance._themeConfig._vfxColorSecondaryReels;
            }
            case ColorType.ThemeSecondarySymbols: {
                return SlotMachine.instance._themeConfig._vfxColorSecondarySymbols;
            }
        }
        // Reached only for enum values outside the listed cases, such as an integer cast to
        // ColorType.
        return _color;
    }

    /// <summary>
    /// False for both a null array and an empty one.
    /// </summary>
    public bool HasReelVFX {
        get {
            return _reelVfx != null && _reelVfx.Length > 0;
        }
    }

    public bool UsesExtraData {
        get {
            return _type == ReelSpinVfxType.ReelAnimation;
        }
    }

    public bool UsesColor {
        get {
            return _type == ReelSpinVfxType.SolidColor || _type == ReelSpinVfxType.Blinking;
        }
    }

    public bool UsesOnOff {
        get {
            return _type == ReelSpinVfxType.SolidColor || _type == ReelSpinVfxType.Rainbow;
        }
    }

    public bool UsesTime {
        get {
            return _type == ReelSpinVfxType.Rainbow || _type == ReelSpinVfxType.Blinking;
        }
    }

    /// <summary>
    /// Intensity matters only for a rainbow that also affects the whole machine. For example,
    /// Rainbow with _machineEffect off reports false.
    /// </summary>
    public bool UsesIntensity {
        get {
            return _type == ReelSpinVfxType.Rainbow && _machineEffect;
        }
    }

    public bool UsesCurve {
        get {
            return _type == ReelSpinVfxType.Blinking;
        }
    }

    /// <summary>
    /// True for the three basic kinds; None and the animation kinds are excluded.
    /// </summary>
    public bool NormalType {
        get {
            return _type == ReelSpinVfxType.SolidColor || _type == ReelSpinVfxType.Rainbow || _type == ReelSpinVfxType.Blinking;
        }
    }

    /// <summary>
    /// Tiers are tested in the order special, mid, low, so a value in several tiers takes the first
    /// matching flag. A symbol in no tier is off.
    /// </summary>
    public bool GetSymbolOn(SymbolValue value) {
        if (Symbol.IsSpecialSymbol(value, true)) {
            return _specialOn;
        }
        if (Symbol.IsMidSymbol(value)) {
            return _midsOn;
        }
        if (Symbol.IsLowSymbol(value)) {
            return _barsOn;
        }
        return false;
    }

    /// <summary>
    /// Linear search returning the first matching entry's effect, which may itself be null; no
    /// match, or an empty array, gives null.
    /// </summary>
    public ReelSpinVFXConfiguration TryGetSymbolOverride(SymbolValue symbolValue) {
        if (_symbolOverrides.Length == 0) {
            return null;
        }
        foreach(var symbolOverride in _symbolOverrides) {
            if (symbolOverride._value == symbolValue) {
                return symbolOverride._overrideVfx;
            }

        }
        return null;
    }
}
