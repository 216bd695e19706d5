/*
 * Switches the symbol's sprite between a spinning sprite and a resting one, with free-spins
 * variants when a SymbolAnimationFreeSpinsSkin is present. Attach applies the spinning sprite
 * unless _activeOnlyDuringPaylines is set; play restores and pause reapplies unless
 * _activeOnlyDuringSpin is set; reel stop always restores. The target renderer is the free-spins
 * skin's active renderer when that component was found, otherwise the static renderer. Apply and
 * Restore are public so other symbol components can drive the same swap.
 */
using UnityEngine;

[RequireComponent(typeof(SymbolAnimation))]
public class SymbolAnimationSpinning : MonoBehaviour
{
    public bool _activeOnlyDuringPaylines;
    public bool _activeOnlyDuringSpin;

    public Sprite _sprite;
    public Sprite _spriteFS;
    public Sprite _defaultSpite;
    public Sprite _defaultSpiteFS;

    private SymbolAnimation _symbolAnimation;

    private SymbolAnimationFreeSpinsSkin _fsSkin;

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

    void Start()
    {
        // The free-spins component is only looked up when a free-spins sprite exists, so without
        // _spriteFS both modes use the normal sprites.
        if (_spriteFS != null)
        {
            _fsSkin = GetComponent<SymbolAnimationFreeSpinsSkin>();

            // A free spins sprite needs the free spins skin component
            if (_fsSkin == null)
                FC.Debug.LogError("Bad symbol configuration");
        }

        // With no default set, the resting sprite is whatever the target renderer shows at Start.
        if (_defaultSpite == null)
            _defaultSpite = GetSprite();
    }

    private void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
    {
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
        if (!_activeOnlyDuringSpin)
        {
            Restore();
        }
    }

    private void OnPause(SymbolAnimation anim)
    {
        if (!_activeOnlyDuringSpin)
        {
            Apply();
        }
    }

    private void OnReelStop(SymbolAnimation anim)
    {
        Restore();
    }

    public void Apply()
    {
        var newSprite = _fsSkin != null && _fsSkin._active ? _spriteFS : _sprite;
        SetSprite(newSprite);
    }

    public void Restore()
    {
        var newSprite = _defaultSpite;

        if (_fsSkin != null && _fsSkin._active)
            newSprite = _defaultSpiteFS;

        SetSprite(newSprite);
    }

    void SetSprite(Sprite sprite)
    {
        // A missing sprite leaves the renderer unchanged rather than blanking it, for example
        // Restore during free spins with no _defaultSpiteFS.
        if (sprite == null)
            return;

        if (_fsSkin != null)
        {
            if (_fsSkin._activeSkinSR != null)
                _fsSkin._activeSkinSR.sprite = sprite;
        }
        else if (_symbolAnimation._staticAnimationSR != null)
        {
            _symbolAnimation._staticAnimationSR.sprite = sprite;
        }
    }

    Sprite GetSprite()
    {
        if (_fsSkin != null)
        {
            if (_fsSkin._activeSkinSR != null)
                return _fsSkin._activeSkinSR.sprite;
        }
        else if (_symbolAnimation._staticAnimationSR != null)
        {
            return _symbolAnimation._staticAnimationSR.sprite;
        }

        return null;
    }
}
