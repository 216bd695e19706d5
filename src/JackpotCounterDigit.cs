/*
 * Drives one digit of a rolling counter by sliding its RectTransform vertically, where ten equal
 * steps of _yMax span the digits and positions wrap modulo _yMax. ScrollToDigit works out a
 * forward distance, and Scroll applies it at once or through a DOTween tween, killing any running
 * tween first. The digit can also show a dollar sign or be hidden, and ResetText restores the
 * starting text and position before scrolling resumes.
 */
using DG.Tweening;
using UnityEngine;

public class JackpotCounterDigit : MonoBehaviour
{
    public TextBoxProxy _digitText;
    public GameObject _comma;
    public float _yStart;
    public float _yMax; // the max amount it will move vertically

    public bool _snapToGrid;

    private RectTransform _rt;
    private float _yStep; //using for moving to values
    private float _ySnap;
    private bool _isScrolling;
    private Tweener _tweener;
    private bool _reverse;
    
    private float _yFree;

    /// <summary>
    /// The unrounded position stays in _yFree so tweens build on a smooth value, while the
    /// on-screen position is rounded to multiples of _ySnap when _snapToGrid is set.
    /// </summary>
    private float _y
    {
        set
        {
            _yFree = value;
            if (_rt != null)
            {
                _rt.anchoredPosition = new Vector2(_rt.anchoredPosition.x, _snapToGrid ? Mathf.Round(value/_ySnap) * _ySnap : value);
            }
        }
        get { return _yFree; }
    }

    private string _startText;
    private bool _dollarSign;

    private bool _visible;

    private void Awake()
    {
        _visible = true;
        _rt = GetComponent<RectTransform>();
        // With a _yMax of 100, digits sit 10 units apart and snapping is to 1 unit.
        _yStep = _yMax / 10f;
        _ySnap = _yStep/10f;
        _startText = _digitText._tmProUGUI.text;
    }

    public void ToggleScrollDirection()
    {
        _reverse = !_reverse;
        // Negating every vertical quantity mirrors the motion, so later scrolls run the other way.
        _y *= -1f;
        _yStep *= -1f;
        _ySnap *= -1f;
        _yStart *= -1f;
        _yMax *= -1f;
    }

    public void SetDollarSign()
    {
        ResetText();
        if (_comma != null)
        {
            _comma.SetActive(false);   
        }
        _y =GameSettings.instance._isClassic && !GameSettings.instance._isLights ? -_ySnap/2f : 0f;
        _digitText.text = "$";
        _dollarSign = true;
    }

    public void SetVisisble(bool visible)
    {
        _visible = visible;
        _digitText.gameObject.SetActive(visible); 
        if (_comma != null)
        {
            _comma.SetActive(visible);   
        }
    }

    public void ResetText()
    {
        if (_tweener != null)
        {
            _tweener.Kill();
        }
        
        _y = 0f;
        SetVisisble(true);
        _digitText.text = _startText;
        _dollarSign = false;
    }
    
    public void ScrollToDigit(long digit, float animTime, bool forceCycle = false)
    {
        if (_dollarSign || _digitText.enabled == false || !_visible)
        {
            ResetText();
        }

        Scroll(GetDistanceToDigit(digit, forceCycle), animTime, !forceCycle);
    }

    public void Scroll(float distance, float animTime, bool linear = true)
    {
        if (_tweener != null)
        {
            _tweener.Kill();
        }

        if (animTime <= 0.0f)
        {
            _y += distance;
            // C# % keeps the sign of the dividend, so a reversed counter with a negative _yMax
            // still wraps within its negative range.
            _y %= _yMax;
            return;
        }

        _tweener = DOTween
            .To(() => _y, (float value) => { _y = value%_yMax; }, _y + distance, animTime)
            .SetEase(linear ? Ease.Linear : Ease.OutSine)
            .OnComplete(() => { _tweener = null; });
    }

    private float GetDistanceToDigit(long digit, bool forceCycle)
    {
        // Example: with _yStep 10, _y 70 and digit 3, the target is 30; 70 is past 30 by more than
        // the 0.1 tolerance, so _yMax 100 is added and the distance is 60, a forward roll through
        // zero.
        float toDigit = digit * _yStep;
        if (forceCycle ||
            (!_reverse && _y > toDigit + .1f || _reverse && _y < toDigit - .1f)) //going forward, add distance
        {
            toDigit += _yMax;
        }

        return toDigit - _y;
    }
}
