/*
 * Pulses the landed symbol's root to _targetScale and back instead of running the base tween.
 */
using UnityEngine;
using DG.Tweening;

public class SymbolLandAnimatorWithScale : SymbolLandAnimator
{
    [SerializeField] private Vector3 _targetScale = new Vector3(1.2f, 1.2f, 1.0f);
    [SerializeField] private float _animTime = 0.1f;

    protected override void DoAnimate()
    {
        if (_reelSymbol != null)
        {
            // Two yoyo loops end at the starting scale. Using the root as the tween id lets Stop
            // kill the tween and complete it.
            _reelSymbol._SymbolRoot.DOScale(_targetScale, _animTime).SetLoops(2, LoopType.Yoyo).SetId(_reelSymbol._SymbolRoot);
        }
    }

    public override void Stop()
    {
        if (_reelSymbol != null)
        {
            DOTween.Kill(_reelSymbol._SymbolRoot, true);
        }
    }
}
