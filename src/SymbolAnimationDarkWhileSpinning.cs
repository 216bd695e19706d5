/*
 * Tints the symbol's static sprite renderer dark while it is not in payline play, reacting to
 * events raised by the SymbolAnimation on the same object. Attach darkens it unless
 * _activeOnlyDuringPaylines is set, pause darkens it, and play or reel stop bring back full white.
 */
using UnityEngine;

public class SymbolAnimationDarkWhileSpinning : MonoBehaviour
{
    public bool _activeOnlyDuringPaylines;
    public Color _darkColor = new Color(0.3f, 0.3f, 0.3f, 1f);

    private SymbolAnimation _symbolAnimation;

    private void Awake()
    {
        _symbolAnimation = GetComponent<SymbolAnimation>();

        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnAttach += OnAttach;
            _symbolAnimation.OnPlay += OnPlay;
            _symbolAnimation.OnPause += OnPause;
            _symbolAnimation.OnReelStop += OnReelStop;
        }
    }

    private void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
    {
        // With _activeOnlyDuringPaylines set, a freshly attached symbol stays white and only
        // darkens on a later pause.
        if (_activeOnlyDuringPaylines)
        {
            Restore();
        }
        else
        {
            Apply();
        }
    }

    private void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
    {
        Restore();
    }

    private void OnPause(SymbolAnimation anim)
    {
        Apply();
    }

    private void OnReelStop(SymbolAnimation anim)
    {
        Restore();
    }

    public void Apply()
    {
        if (_symbolAnimation._staticAnimationSR != null)
        {
            _symbolAnimation._staticAnimationSR.color = _darkColor;
        }
    }

    public void Restore()
    {
        if (_symbolAnimation._staticAnimationSR != null)
        {
            // White is the neutral tint, so the sprite shows its own colors unchanged.
            _symbolAnimation._staticAnimationSR.color = Color.white;
        }
    }
}
