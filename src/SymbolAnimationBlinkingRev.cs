using System.Collections;
using UnityEngine;

/// <summary>
/// Swaps the static sprite on and off while a payline plays, and puts the resting sprite back when
/// it pauses. Every pooled reuse resets the sprite on attach.
/// </summary>
public class SymbolAnimationBlinkingRev : MonoBehaviour
{
    public Sprite _spriteReplace;
    public Sprite _spriteReplaceFS;

    private SymbolAnimation _symbolAnimation;
    private SymbolAnimationFreeSpinsSkin _fsSkin;
    private SymbolAnimationSpinning _spinAnim;

    private Sprite _offSprite;
    private IEnumerator _animCor;
    private CustomAnimationsBoardState _boardState;

    private void Awake()
    {
        _symbolAnimation = GetComponent<SymbolAnimation>();

        if (_symbolAnimation != null)
        {
            _symbolAnimation.OnPlay += OnPlay;
            _symbolAnimation.OnPause += OnPause;
            _symbolAnimation.OnAttach += OnAttach;
        }

        _fsSkin = GetComponent<SymbolAnimationFreeSpinsSkin>();

        // If we are using the free spins skin and the free spins sprite is not assigned - error out
        if (_fsSkin != null && _spriteReplaceFS == null)
            FC.Debug.LogError("Bad symbol configuration");

        _spinAnim = GetComponent<SymbolAnimationSpinning>();

        // _offSprite is always null here in Awake, so the resting sprite is taken from the
        // spinning component's default if it has one, otherwise from whatever the static renderer
        // shows now, or the normal sprite that Start puts on a renderer it makes.
        if (_offSprite == null)
        {
            // Take the default sprite in symbol spinning component, if exists.
            if (_spinAnim != null && _spinAnim._defaultSpite != null)
                _offSprite = _spinAnim._defaultSpite;

            // Otherwise, use the sprite from the static animation as a default
            else
            {
                var sr = _symbolAnimation._staticAnimationSR;
                _offSprite = sr != null ? sr.sprite : _symbolAnimation._normalSprite;
            }
        }
    }

    private void OnPlay(SymbolAnimation anim, ReelSymbol symbol, PaylineController.PaylineAnimationState state)
    {
        // Stopping the earlier loop first keeps two blink loops from writing the same renderer
        // when OnPlay fires again.
        if (_animCor != null)
        {
            StopCoroutine(_animCor);
        }

        _animCor = PlayAnimation(state);
        StartCoroutine(_animCor);
    }

    private void OnPause(SymbolAnimation anim)
    {
        StopAnimation();
    }

    private void OnAttach(SymbolAnimation anim, ReelSymbol symbol)
    {
        // A pooled symbol can come back still showing the blink sprite, so attach always starts it
        // from the resting sprite.
        if (_symbolAnimation._staticAnimationSR != null)
            _symbolAnimation._staticAnimationSR.sprite = _offSprite;

        // Find mechanics
        if (_boardState == null && SlotMachine.instance._themeLoaded)
        {
            _boardState = SlotMachine.instance._model.GetCustomMechanics<CustomAnimationsBoardState>();

            if (_boardState == null)
                FC.Debug.LogError("CustomAnimationsBoardState mechanics needed to work.");
        }
    }
    
    private IEnumerator PlayAnimation(PaylineController.PaylineAnimationState state)
    {
        if (_symbolAnimation == null || _symbolAnimation._staticAnimationSR == null)
        {
            yield break;
        }

        if (_spriteReplace == null)
            yield break;

        var sr = _symbolAnimation._staticAnimationSR;

        // IsSpecial always returns true, so only the looping branch runs.
        if (IsSpecial(state))
        {
            // One cycle lasts 0.35 s, 0.25 s lit and 0.1 s at rest. It runs until StopAnimation or
            // a new OnPlay stops it.
            while (true)
            {
                var newSprite = _spriteReplace;

                // The free spins state is checked on every cycle, so the sprite follows a mode
                // change without restarting the loop.
                if (_fsSkin != null && _fsSkin._active && _spriteReplaceFS != null)
                    newSprite = _spriteReplaceFS;

                // When there is a spinning component, its Apply and Restore set the sprites
                // instead of _spriteReplace.
                if (_spinAnim != null)
                    _spinAnim.Apply();
                else
                    sr.sprite = newSprite;

                yield return new WaitForSeconds(0.25f);

                if (_spinAnim != null)
                    _spinAnim.Restore();
                else
                    sr.sprite = _offSprite;

                yield return new WaitForSeconds(0.1f);
            }
        }
        else
        {
            var newSprite = _spriteReplace;

            if (_fsSkin != null && _fsSkin._active && _spriteReplaceFS != null)
                newSprite = _spriteReplaceFS;

            sr.sprite = newSprite;
        }
    }

    private void StopAnimation()
    {
        if (_animCor != null)
        {
            StopCoroutine(_animCor);
            _animCor = null;
        }

        if (_spinAnim != null)
            _spinAnim.Restore();
        else if (_symbolAnimation._staticAnimationSR != null)
            _symbolAnimation._staticAnimationSR.sprite = _offSprite;
    }

    bool IsSpecial(PaylineController.PaylineAnimationState state)
    {
        return true;
    }
}
