/*
 * Base for progress bars that clamp a value into a min/max range, turn it into a 0..1 fraction and
 * hand it to a subclass to draw instantly or animated. SetValue and SetValueRange both end in
 * UpdateView, which first jumps any tween stored in _tween to its end. Subclasses implement the
 * two view methods. When enabled, Update writes "current/span" to a text box each frame.
 */
using DG.Tweening;
using UnityEngine;

public abstract class TweenProgressBarControl : ProgressBarControlBase
{
    public Ease _easeType = Ease.Linear;
    public float _easeTime = 0.5f;
    public float _delay = 0f;
    
    public float _valueMin = 0;
    public float _valueMax = 1;
    public float _valueCur;

    public bool _updateText = false;
    public TextBoxProxy _text;

    /// <summary>
    /// For example, min 10, max 30 and current 15 give 0.25. SetValueRange keeps max different from
    /// min.
    /// </summary>
    public float _percent { get { return ( (_valueCur - _valueMin) / (_valueMax - _valueMin));} }
    protected Tween _tween;
    

    #region Control
    protected void StopTween()
    {
        if(_tween != null)
        {
            // Complete moves the tween to its end state before the reference is dropped.
            _tween.Complete();
            _tween = null;
        }
    }

    private void Update()
    {
        if(_updateText && _text != null)
        {
            // The text shows the current value over the span rather than over max: min 10, max 30
            // and current 15 read "15/20".
            _text.text = string.Format("{0}/{1}", _valueCur.ToString("N0"), (_valueMax - _valueMin).ToString("N0"));
        }
    }
    
    public override void SetValueRange(float minVal, float maxVal)
    {             
        if(minVal == maxVal)
        {
            //avoid division with 0 if possible
            maxVal += 1;
        }
        
        _valueMin = minVal;
        _valueMax = maxVal;
        // Re-clamps the existing value into the new range, so range 0..10 turns 15 into 10. It
        // then redraws through the animated path with no extra delay.
        SetValue(_valueCur, false, 0);
    }

    public override void SetValue(float newValue, bool immediate = false, float overrideDelay = 0  )
    {
        _valueCur = Mathf.Clamp( newValue, _valueMin, _valueMax);
        UpdateView(_percent, immediate, overrideDelay);
    }

    protected void UpdateView(float percent, bool immediate = false, float overrideDelay = 0)
    {
        StopTween();

        if (immediate)
        {
            UpdateViewInstant(percent);
        }
        else
        {
            UpdateViewAnimated(percent, overrideDelay);
        }
    }
    #endregion


    /// <summary>
    /// Subclasses draw the given fraction. The animated version also receives the overrideDelay
    /// passed to SetValue.
    /// </summary>
    protected abstract void UpdateViewInstant(float percent);
    protected abstract void UpdateViewAnimated(float percent, float overrideDelay);
}
