/*
 * Controls one prize tile in a selection game: Start writes the short-notation prize into
 * whichever text components exist, and the tween methods reveal, flash or dim the tile. Every
 * tween is tagged with the tile's instance ID so that SetHighlight can finish them before it
 * switches between lit and dimmed looks. The resting colour is black with an additive material and
 * white otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class LightsSelectionPrize : MonoBehaviour{

    public SpriteRenderer _prizeSprite;
    public GameObject _prizeSpriteDark;
    public ParticleSystem _selectedGlow;
    public Color _primaryRayColor;
    public Color _secondaryRayColor;

    [SerializeField]
    private TextMeshPro _prizeText;
    [SerializeField]
    private TextBoxProxy _prizeAmountText;
    [SerializeField]
    private GameObject _darkText;

    public GameObject _vfxBehindText;
    public GameObject _vfxIdle;

    [HideInInspector]
    public double _prize;
    [HideInInspector]
    public int _prizeNotationLetterIndex;

    public bool _usesAdditiveMaterial = true;


	/// <summary>
	/// _prize and _prizeNotationLetterIndex are hidden from the inspector, so they must be set in
	/// code before Start runs.
	/// </summary>
	void Start()
	{
		int scale;
		string prize = HelperMethods.ConvertToShortNumberNotation(_prize, out scale, _prizeNotationLetterIndex);

        if (_prizeText != null)
        {
            _prizeText.text = prize;
        }

        if (_prizeAmountText != null)
        {
            _prizeAmountText.text = prize;
        }

        _selectedGlow.gameObject.SetActive(false);
	}

    /// <summary>
    /// From() fades the sprite in from transparent.
    /// </summary>
    public Tweener TweenAlpha(float animTime)
    {
        return _prizeSprite.DOFade(0, animTime).From().SetId(GetInstanceID());
    }

    /// <summary>
    /// Reveal sequence: tint to the resting colour, then show the texts, fade the label in, bounce
    /// the amount once, and start the idle effect.
    /// </summary>
    public Tweener FadeToNormalColor(float animTime)
    {
        Color targetColor = _usesAdditiveMaterial ? Color.black : Color.white;
        return _prizeSprite.DOColor(targetColor, animTime).SetEase(Ease.InCubic).SetId(GetInstanceID()).OnComplete(() =>
        {
            if (_prizeText != null)
            {
                _prizeText.gameObject.SetActive(true);
                DOTween.ToAlpha(() => _prizeText.color, (x) => _prizeText.color = x, 0, 0.5f).From().SetId(GetInstanceID());
            }

            if (_prizeAmountText != null)
            {
                _prizeAmountText.gameObject.SetActive(true);
                _prizeAmountText.transform.DOScaleY(1.05f, 0.2f).SetLoops(2, LoopType.Yoyo).SetId(GetInstanceID());
            }
            StartCoroutine(DelayVfxActivation());
        });
    }

    IEnumerator DelayVfxActivation()
    {
        // Staggers each tile's idle effect by 0.1 to 0.5 s.
        var rand = Random.Range(0.1f, 0.5f);
        yield return new WaitForSeconds(rand);
        _vfxIdle.SetActive(true);

    }

    /// <summary>
    /// Gives the revealed look at once, without tweens.
    /// </summary>
    public void SetPrizeForSpin()
    {
        _vfxIdle.gameObject.SetActive(true);

        if (_prizeText != null)
        {
            _prizeText.gameObject.SetActive(true);
        }
        if (_prizeAmountText != null)
        {
            _prizeAmountText.gameObject.SetActive(true);
        }
        _prizeSprite.color = _usesAdditiveMaterial ? Color.black : Color.white;
    }

    /// <summary>
    /// Prefers the amount proxy and returns null when neither text exists.
    /// </summary>
    public Transform GetPrizeTextTransform()
    {
        if (_prizeAmountText != null)
        {
            return _prizeAmountText.transform;
        }
        else if (_prizeText != null)
        {
            return _prizeText.transform;
        }
        return null;
    }

    /// <summary>
    /// Flashes to white, then back to the resting colour, each half taking half of speed.
    /// </summary>
    public void PlaySelectedEffects(float speed)
    {
        Color targetColor = _usesAdditiveMaterial ? Color.black : Color.white;
        _prizeSprite.DOColor(Color.white, speed / 2f).SetEase(Ease.InQuint).SetId(GetInstanceID())
            .OnComplete(() =>
            {
                _prizeSprite.DOColor(targetColor, speed / 2f).SetEase(Ease.InQuint).SetId(GetInstanceID());
            });
    }

    public void SetHighlight(bool val)
    {
        // Jumps this tile's running tweens to their end so they cannot overwrite the colours set
        // below.
        DOTween.Complete(GetInstanceID());
        if (val)
        {
            // With the GameSettings flag the tile toggles its dark overlay object; otherwise it
            // tints the sprite to 0.3 gray at 0.7 alpha.
            if (GameSettings.instance._isSegaOrAtlanta)
            {
                if (_prizeSpriteDark != null)
                {
                    _prizeSpriteDark.gameObject.SetActive(false);
                }
            }
            else
            {
                _prizeSprite.color = _usesAdditiveMaterial ? Color.black : Color.white;
            }

            if (_darkText != null)
            {
                _darkText.gameObject.SetActive(false);
            }
        }
        else
        {
            if (GameSettings.instance._isSegaOrAtlanta)
            {
                if (_prizeSpriteDark != null)
                {
                    _prizeSpriteDark.gameObject.SetActive(true);
                }
            }
            else
            {
                _prizeSprite.color = new Color(0.3f, 0.3f, 0.3f, 0.7f);
            }

            if (_darkText != null)
            {
                _darkText.gameObject.SetActive(true);
            }
        }
    }
}
