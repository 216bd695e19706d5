/*
 * Animates a banner by sliding its root between a configured hidden position and the anchored
 * position it had at load, and by popping decoration elements in and out by scale. Awake records
 * the visible position, moves the root to the hidden position and collapses the decorations. Show
 * and Hide each first complete any running slide tween, then start a new slide whose completion
 * clears _tween and runs the caller's callback.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class SMBBannerAnimator : CustomAnimator
{
    [SerializeField] private RectTransform _root;
    [SerializeField] private Vector3 _hiddenPos;
    [SerializeField] private RectTransform[] _decor;
    [SerializeField] private float _showTime = 0.5f;
    [SerializeField] private float _hideTime = 0.5f;

    private Vector3 _visiblePos;
    private Tween _tween;

    private void Awake()
    {
        _visiblePos = _root.anchoredPosition;
        // The visible spot is read before this move, so the authored layout position is where Show
        // returns to.
        _root.anchoredPosition = _hiddenPos;

        foreach (var dec in _decor)
        {
            dec.localScale = Vector3.zero;
        }
    }

    public override void Show(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (_tween != null)
        {
            // Completing jumps the old slide to its end and fires its OnComplete, so the earlier
            // caller's callback runs before the new slide starts.
            _tween.Complete();
        }
        _tween = _root.DOAnchorPos(_visiblePos, _showTime).OnComplete(delegate
        {
            _tween = null;
            if (completeCb != null)
            {
                completeCb();
            }
        });

        foreach (var dec in _decor)
        {
            dec.localScale = Vector3.zero;
            // The decorations start scaling after the slide's duration, popping in over 0.3
            // seconds once the banner arrives.
            dec.DOScale(Vector3.one, 0.3f).SetDelay(_showTime).SetEase(Ease.OutBack);
        }
    }

    public override void Hide(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (_tween != null)
        {
            _tween.Complete();
        }
        _tween = _root.DOAnchorPos(_hiddenPos, _hideTime).OnComplete(delegate
        {
            _tween = null;
            if (completeCb != null)
            {
                completeCb();
            }
        });

        foreach (var dec in _decor)
        {
            // The shrink is also delayed by _showTime, so with the 0.5 defaults the decorations
            // start to shrink as the slide finishes.
            dec.DOScale(Vector3.zero, 0.3f).SetDelay(_showTime);
        }
    }
}
