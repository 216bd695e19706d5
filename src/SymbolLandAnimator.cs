/*
 * Base landing effect. On Start it pops the object in by scaling from flat to full size. By
 * default it then holds, fades the sprite and destroys itself about 0.95 seconds later. Subclasses
 * replace DoAnimate and Stop, and SetReelSymbol must be called before Start for them to see the
 * symbol.
 */
using UnityEngine;
using DG.Tweening;

public class SymbolLandAnimator : MonoBehaviour
{
    public SpriteRenderer _sprite;

    public bool _animateWithTween = true;
    public bool _destroyAfterTween = true;
    public Vector3 _maxScale = new Vector3(0.4f,4f,1f);

    private Tween _tween;

    public Transform _t { get; private set; }

    protected ReelSymbol _reelSymbol { get; private set; }

    void Awake()
    {
        _t = transform;
        // Falls back to a SpriteRenderer on the same object when none is assigned.
        if (_sprite == null)
        {
            SpriteRenderer sr = GetComponent<SpriteRenderer>();
            if (sr != null)
            {
                _sprite = sr;
            }
        }
    }

    void Start()
    {
        DoAnimate();
    }

    /// <summary>
    /// Killing the tween on destroy skips its OnComplete, which would destroy this same object
    /// again.
    /// </summary>
    void OnDestroy()
    {
        if (_tween != null)
        {
            _tween.Kill();
            _tween = null;
        }
    }

    public void SetReelSymbol(ReelSymbol reelSymbol)
    {
        _reelSymbol = reelSymbol;
    }

    protected virtual void DoAnimate()
    {
        Animate(_t, _sprite);
    }

    public virtual void Stop()
    {
        if (_tween != null)
        {
            _tween.Complete();
            _tween = null;
        }
    }

    private void Animate(Transform t, SpriteRenderer sprite)
    {
        if (t == null)
        {
            return;
        }

        t.gameObject.SetActive(true);

        if (_animateWithTween)
        {
            // Starts at zero width and depth, so the OutBack ease grows it out, slightly past full
            // size.
            t.localScale = new Vector3(0.0f, 1.0f, 0.0f);

            if (_destroyAfterTween)
            {
                // Timeline: a 0.25 s scale-in, a 0.5 s hold and a 0.2 s fade, after which the
                // object destroys itself.
                _tween = DOTween.Sequence().Append(t.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack)).AppendInterval(0.50f).Append(sprite.DOFade(0.0f, 0.2f)).OnComplete(delegate
                {
                    Destroy(t.gameObject);
                });
            }
            else
            {
                _tween = t.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
            }
        }
    }
}
