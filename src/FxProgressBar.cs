/*
 * Animates a UI progress bar with DOTween. A normalized amount becomes a width, and the reference
 * image, fill-star effect, outline mask and right-side cap are all tweened to match it together.
 * Awake must run first: it caches the mask's RectTransform and Image and gives the image its own
 * material copy, whose outline intensity is pulsed on each change. IncreaseBar and ResetBar both
 * go through SetValue.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

[ExecuteInEditMode]
public class FxProgressBar : MonoBehaviour
{
    [HeaderAttribute("FX GameObjects")]
    public Transform _BarRightSide;
    public Transform _BarFillStars;
    public GameObject _SpriteOutlineMaskGameObject;

    [Header("Reference Image")]
    public RectTransform _RefBarImage;
    public Transform _RefValue;
    public float _maxValue;
    public float _minValue;

    [HeaderAttribute("Tween settings")]
    public float _easeTime = 0.5f;
    public Ease _easeType = Ease.Linear;

    private RectTransform _BarProgressRect;
    private Image _image;
    private float _maxIntensity;
    private Vector3 _barFillStartsOriginalPos;
    private Material _progressBarMat;
    private bool _hasOutlineIntensity;


    /// <summary>
    /// Copying the material keeps the intensity tweens from affecting other images that share it.
    /// The authored outline intensity is stored as the pulse peak and then zeroed, so the bar
    /// starts without glow.
    /// </summary>
    private void Awake()
    {
        _BarProgressRect = _SpriteOutlineMaskGameObject.GetComponent<RectTransform>();
        _image = _SpriteOutlineMaskGameObject.GetComponent<Image>();
        _progressBarMat = new Material(_image.material);
        _image.material = _progressBarMat;
        _hasOutlineIntensity = _progressBarMat.HasProperty("_OutlineIntensity");
        if (_hasOutlineIntensity)
        {
            _maxIntensity = _progressBarMat.GetFloat("_OutlineIntensity");
            _progressBarMat.SetFloat("_OutlineIntensity", 0f);
        }
        _barFillStartsOriginalPos = _BarFillStars.transform.localPosition;
        _BarProgressRect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Takes amount in the 0..1 range. For example, with amount 0.5, _maxValue 400 and reference
    /// scale x 1, the width and xPos are 200. The stars move to their original x minus 100 and
    /// scale x to about 0.33, and the cap moves to x 200. The mask is hidden first and shown again
    /// only when showVfxOverride is true and the scaled amount is positive.
    /// </summary>
    public void SetValue(float amount, bool immediate=false, bool showVfxOverride=true)
    {
        _BarProgressRect.gameObject.SetActive(false);
        if (_hasOutlineIntensity)
        {
            _progressBarMat.SetFloat("_OutlineIntensity", 0f);
        }
        amount *= _maxValue;
        float xPos = amount * _RefBarImage.localScale.x;
        bool showVFX = showVfxOverride && amount > 0;
        _RefValue.transform.localPosition = new Vector3(xPos, _BarRightSide.transform.localPosition.y,
                                                        _BarRightSide.transform.localPosition.z);
        float easeTime = _easeTime;
        if (immediate)
            easeTime = 0;

        if (showVFX)
        {
            _BarProgressRect.gameObject.SetActive(true);
        }
        _RefBarImage.DOSizeDelta(new Vector2(amount, _RefBarImage.rect.height), easeTime).SetEase(_easeType);
        ChangeProgressShaderIntensity(_maxIntensity);
        _BarFillStars.DOLocalMoveX(_barFillStartsOriginalPos.x + (xPos / 2f) - xPos, easeTime).SetEase(_easeType);
        _BarFillStars.DOScaleX(xPos / 600f, easeTime).SetEase(_easeType);
        _BarProgressRect.DOSizeDelta(new Vector2(xPos, _RefBarImage.rect.height), easeTime).SetEase(_easeType);
        _BarRightSide.DOLocalMoveX(xPos, easeTime).SetEase(_easeType);
    }

    /// <summary>
    /// Adds value to the reference marker's current local x, divides by _maxValue, and clamps the
    /// result to 0..1 before passing it to SetValue.
    /// </summary>
    public void IncreaseBar(float value)
    {
        float normalized = (_RefValue.transform.localPosition.x + value) / _maxValue;
        SetValue(Mathf.Clamp(normalized, 0, 1), false, true);
    }

    public void ResetBar()
    {
        SetValue(0f, false,true);
    }

    /// <summary>
    /// Two yoyo loops make one pulse: the intensity rises to value and then returns to where it
    /// started, with each leg lasting twice _easeTime.
    /// </summary>
    public void ChangeProgressShaderIntensity(float value)
    {
        if (_hasOutlineIntensity)
        {
            _progressBarMat.DOFloat(value, "_OutlineIntensity", _easeTime * 2f).SetEase(_easeType).SetLoops(2, LoopType.Yoyo);
        }
    }

}
