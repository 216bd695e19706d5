/*
 * Draws one prize panel of the bonus game: Fill creates a grayed sprite and a hidden lit sprite at
 * each position, or uses the positions themselves as lights. RevealNext then switches lights on in
 * Fill order with a scale-in, and SetPrizeAmount shows the prize value, optionally with a count-up
 * tween. AnimateWin runs repeated particle bursts over the positions, and DarkenPremadePanel grays
 * a premade panel's title. Fill must run before RevealNext, because _visibleCount indexes the
 * _lights list that Fill builds.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ClueBonusGamePanel : MonoBehaviour
{
    public TextBoxProxy _text;
    public Transform[] _positions;
    public Transform _bumpPos;
    public bool _createDarkView = true;
    public bool _useShortNotation;
    public bool _useTextColor;
    /// <summary>
    /// Scale given to created sprites, and the size each light tweens up to when it is revealed.
    /// </summary>
    public Vector3 _targetScale = new Vector3(0.5f, 0.5f, 0.5f);
    public bool _premadeLights;

    public TextBoxProxy _frontText;
    public Sprite _endScreenBg;
    public Sprite _endScreenTitle;
    public Image _titleImage;
    public CanvasGroup _darkText;

    /// <summary>
    /// Index of the next light to reveal; each RevealNext call advances it by one.
    /// </summary>
    int _visibleCount;
    /// <summary>
    /// Currently shown value that the count-up tween moves toward its target.
    /// </summary>
    double _amount;
    Tween _prizeUpdateTween;

    List<GameObject> _darks = new List<GameObject>();
    List<GameObject> _lights = new List<GameObject>();

    readonly Color GRAYED_COLOR = new Color(0.4f, 0.4f, 0.4f, 1);

    /// <summary>
    /// count must not exceed _positions.Length, and the lists only grow, so a second call appends
    /// more entries.
    /// </summary>
    public void Fill(Sprite sprite, Color textColor, int count)
    {
        for (int i = 0; i < count; i++)
        {
            var pos = _positions[i];
            if (_createDarkView)
            {
                var item = CreateSprite("dark" + i, sprite, GRAYED_COLOR, "Minigame", 201, pos);
                _darks.Add(item);
            }
            // Lights start hidden; RevealNext turns them on.
            var light = _premadeLights ? _positions[i].gameObject : CreateSprite("light" + i, sprite, Color.white, "Minigame", 202, pos);
            _lights.Add(light);
            light.SetActive(false);
        }

        if (_useTextColor && _text != null)
        {
            _text.color = textColor;
        }
    }

    public void SetPrizeAmount(double amount, bool animated, float animTime = 0.5f)
    {
        if (_text != null)
        {
            if (animated)
            {
                // From() makes the text start at 1.2 scale and settle back to its current size.
                _text.transform.DOScale(new Vector3(1.2f, 1.2f, 1.2f), animTime).From().SetEase(Ease.OutBack);
                // Counts up from the shown value to the new one in 0.2 s, whatever animTime is;
                // OnUpdate rewrites the text on every tween step.
                _prizeUpdateTween = DOTween.To(() => _amount, (x) => _amount = x, amount, 0.2f).OnUpdate(() =>
                {
                    if (_useShortNotation)
                    {
                        _text.text = HelperMethods.ConvertToShortNumberNotation(_amount, false);
                    }
                    else
                    {
                        _text.text = _amount.ToString("N0");
                    }
                });
            }
            else
            {
                // Stops a running count-up so it cannot overwrite the value set here.
                if (_prizeUpdateTween != null)
                {
                    _prizeUpdateTween.Kill();
                }
                _amount = amount;
                if (_useShortNotation)
                {
                    _text.text = HelperMethods.ConvertToShortNumberNotation(amount, false);
                }
                else
                {
                    _text.text = _amount.ToString("N0");
                }
            }
        }
    }

    /// <summary>
    /// Shows e.g. "3x"; unlike SetPrizeAmount it expects _text to be assigned.
    /// </summary>
    public void SetPrizeMultiplier(double multiplier)
    {
        _text.text = multiplier.ToString("N0") + "x";
    }

    /// <summary>
    /// Returns the light's world position; calling it more times than lights were filled throws.
    /// </summary>
    public Vector3 RevealNext(float delay)
    {
        var light = _lights[_visibleCount];
        var t = light.transform;
        light.SetActive(true);
        t.localScale = Vector3.zero;

        t.DOScale(_targetScale, 0.3f).SetDelay(delay).SetEase(Ease.OutBack);

        _visibleCount++;
        return t.position;
    }

    public void ReparentTextTo(Transform t)
    {
        UITools.ParentToStretched(_text.transform, t);
    }

    public void AnimateWin(ParticleSystem pref)
    {
        StartCoroutine(AnimateWinCor(pref));
    }

    /// <summary>
    /// Does nothing for a null prefab; otherwise waits 1.5 s, then spawns one particle per position
    /// every 2 s for 15 waves.
    /// </summary>
    IEnumerator AnimateWinCor(ParticleSystem pref)
    {
        if (pref == null)
        {
            yield break;
        }

        yield return new WaitForSeconds(1.5f);
        for (int i = 0; i < 15; i++)
        {
            foreach (var p in _positions)
            {
                var ps = Instantiate(pref);
                ps.transform.SetParent(this.transform);
                ps.transform.position = p.position;
            }
            yield return new WaitForSeconds(2);
        }
    }

    public void DarkenPremadePanel(float delay, float animTime)
    {
        _titleImage.DOColor(GRAYED_COLOR, animTime).SetDelay(delay);
        _darkText.DOFade(1f, animTime).SetDelay(delay);
    }

    /// <summary>
    /// Darks use order 201 and lights 202, so a lit sprite draws over its gray copy.
    /// </summary>
    GameObject CreateSprite(string name, Sprite sprite, Color color, string sortingLayer, int sortinOrder, Transform parent)
    {
        var go = new GameObject(name);
        var s = go.AddComponent<SpriteRenderer>();
        s.sprite = sprite;
        s.color = color;
        s.sortingLayerName = sortingLayer;
        s.sortingOrder = sortinOrder;

        go.layer = Layers.uiLayerMask;

        go.transform.parent = parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = _targetScale;

        return go;
    }
}
