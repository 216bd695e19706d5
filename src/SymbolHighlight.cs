/*
 * Shows a symbol highlight under the payline controller and animates its effect material by
 * scrolling shader values each frame. The static _gotHighlightController is shared by every
 * instance, so only the first instance to call PlaySymbolEffect_HighlightMask or
 * PlaySymbolEffect_ColorScroll starts an animation coroutine. Those coroutines loop forever until
 * Setup calls StopAllCoroutines or the object is disabled.
 */
using UnityEngine;
using System.Collections;

public partial class SymbolHighlight : MonoBehaviour {
    private const float HIGHLIGHT_ANIM_STEP = 0.6f;

    public tk2dSprite _effectSprite;
    public Material _effectMat;

    public static bool _gotHighlightController = false;

    public Transform _t;
    public GameObject _go;
    public GameObject _animGo;
    public tk2dAnimatedSprite  _animSprite;
    public Vector3 _oldPos;
    public Vector3 _targetPos;
    public Color _oldColor;
    public Color _targetColor;
    public bool _visible;
    public bool _animating;
    public float _totalTime;
    public float _runTime;
    public int _row, _col;

    protected virtual void Awake()
    {
        // Every highlight starts hidden, and SetupEffectMaterial is what activates it.
        Hide();
    }

    public void Setup(Vector3 localPos, int col, int row)
    {
        // Stops any animation loop left over from an earlier use before the highlight is moved to
        // a new cell.
        StopAllCoroutines();

        _t.parent = PaylineController.instance.transform;
        _t.localScale = new Vector3(1, 1, 1);

        _row = row;
        _col = col;

        _t.localPosition = localPos;
    }

    public void SetupEffectMaterial(SymbolValue symbolValue, SymbolSpriteData newSprite, Shader shader, Texture maskTex)
    {		_go.SetActive(true);
        _effectSprite.gameObject.SetActive(true);

        _effectMat.SetTexture("_MaskTex", maskTex);
        _effectMat.shader = shader;
        _effectSprite.GetComponent<Renderer>().sharedMaterial = _effectMat;
    }

    public void PlaySymbolEffect_HighlightMask()
    {
        if (!_gotHighlightController)
        {
            _gotHighlightController = true;
            StartCoroutine(HighlightMaskAnimateCor());
        }
    }

    protected IEnumerator HighlightMaskAnimateCor()
    {
        // _ScrollU starts at 0.6 and falls by 0.6 per second without bound; after 2 seconds it is
        // -0.6.
        float uvx = HIGHLIGHT_ANIM_STEP;
        while (true)
        {
            _effectMat.SetFloat("_ScrollU", uvx);
            uvx += Time.deltaTime * -HIGHLIGHT_ANIM_STEP;
            yield return 0;
        }
    }

    public void PlaySymbolEffect_ColorScroll()
    {
        if (!_gotHighlightController)
        {
            _gotHighlightController = true;
            StartCoroutine(ColorScrollAnimateCor());
        }
    }

    protected IEnumerator ColorScrollAnimateCor()
    {
        _effectMat.SetFloat("_ScrollU", HIGHLIGHT_ANIM_STEP);
        var t = 0f;
        var currentTime = 0f;
        var endTime = SlotMachine._paylineAnimTime;
        
        while (true)
        {
            // t is the elapsed time over the payline animation time and is not clamped, so it
            // passes 1 once one payline animation has elapsed.
            t = currentTime / endTime;
            _effectMat.SetFloat("_ColorScroll", t);
            yield return 0;
            currentTime += Time.deltaTime;
        }
    }

    public virtual void FlashColor()
    {
    }

    /// <summary>
    /// Turns the highlight off until SetupEffectMaterial shows it again.
    /// </summary>
    public void Hide()
    {
        _visible = false;
        _animating = false;
        FCUtils.SafeSetStatus(_go, false);
    }
}
