/*
 * Shows and hides a full-screen window by tweening its main panel's scale between zero and one,
 * with configurable durations and easing.
 */
using UnityEngine;
using System;
using DG.Tweening;

/// <summary>
/// FSW animator which animates main panel scale for show/hide.
/// </summary>
public class ScaleFSWAnimator : FullScreenWindowAnimator
{
    public Transform _mainPanel;
    public float _showTime = 0.5f;
    public float _hideTime = 0.5f;
    public Ease _ease = Ease.Linear;

    /// <summary>
    /// Starts collapsed so the first Show grows the panel from zero.
    /// </summary>
    void Awake() 
    {
        // default scale
        _mainPanel.localScale = Vector3.zero;    
    }

    public override YieldInstruction Show(object sender, Action cb = null)
    {
        return DoAnimate(Vector3.one, _showTime, cb);
    }

    public override YieldInstruction Hide(object sender, Action cb = null)
    {
        return DoAnimate(Vector3.zero, _hideTime, cb);
    }

    /// <summary>
    /// Returns a yield instruction that completes with the tween so a coroutine can wait on it;
    /// with no panel it returns null and cb is never called.
    /// </summary>
    private YieldInstruction DoAnimate(Vector3 scale, float time, Action cb)
    {
        if(_mainPanel == null)
            return null;
            
        Tweener tween = _mainPanel.DOScale(scale, time).SetEase(_ease).OnComplete(() =>{
            if(cb != null)
                cb();
        });
        return tween != null ? tween.WaitForCompletion() : null;
    }
}
