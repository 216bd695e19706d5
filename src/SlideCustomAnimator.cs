/*
 * Slides a RectTransform between the anchored position it has at Awake and a configured hidden
 * position. Show and Hide first complete any running tween, so its callback fires, then start a
 * new eased move and keep a reference to it until it finishes.
 */
using DG.Tweening;
using System;
using UnityEngine;

public class SlideCustomAnimator : CustomAnimator
{

    [SerializeField]
    private RectTransform _root;
    [SerializeField]
    private float _showTime = 0.5f, _hideTime = 0.5f;
    [SerializeField]
    private Ease _ease = Ease.Linear;
    [SerializeField]
    private bool _initiallyHidden = true;
    [SerializeField]
    private Vector2 _hiddenPos;

    private Vector3 _visiblePos;

    Tween _tween = null;

    /// <summary>
    /// The visible position must be captured before the root is moved to the hidden position, or
    /// the hidden position would be recorded as visible.
    /// </summary>
    private void Awake()
    {
        _visiblePos = _root.anchoredPosition;
        if (_initiallyHidden)
        {
            _root.anchoredPosition = _hiddenPos;
        }
    }

    public override void Show(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (_tween != null)
            _tween.Complete();

        _tween = DoAnimate(_visiblePos, _showTime, completeCb);
    }

    public override void Hide(AnimatedBehaviour ui, Action completeCb, params object[] data)
    {
        if (_tween != null)
            _tween.Complete();

        _tween = DoAnimate(_hiddenPos, _hideTime, completeCb);
    }

    /// <summary>
    /// Returns null without calling cb when there is no root. Otherwise the completion handler
    /// calls cb and then clears _tween.
    /// </summary>
    private Tween DoAnimate(Vector2 position, float time, Action cb)
    {
        if (_root == null)
        {
            return null;
        }

        Tweener tween = _root.DOAnchorPos(position, time)
            .SetEase(_ease)
            .OnComplete(()=> {
                if (cb != null)
                {
                    cb();
                }
                _tween = null;
            });

        return tween;
    }
}
