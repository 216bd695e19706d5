/*
 * Drives a full-screen image fade from UiManager's black-screen event. Fading out enables the
 * image and tweens it to _fadeOutColor; fading in tweens to _fadeInColor and then disables it.
 * Awake starts the subscription, which waits for the manager to exist.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class uGUIFadeController : MonoBehaviour
{
    public Image _fadeView;
    public Color _fadeInColor = new Color(0, 0, 0, 0);
    public Color _fadeOutColor = new Color(0, 0, 0, 3);
    public float _fadeInDuration = 0.3f;
    public float _fadeOutDuration = 0.65f;

    void Awake()
    {
        if (_fadeView == null)
        {
            FC.Debug.LogError("[uGUIFadeController] Fade view must not be null");
        }

        StartCoroutine(SubscribeUIManagerEvts());
    }

    /// <summary>
    /// Polls every 0.2 seconds because UiManager.instance may only be set after this Awake.
    /// </summary>
    IEnumerator SubscribeUIManagerEvts()
    {
        while (UiManager.instance == null)
        {
            yield return new WaitForSeconds(0.2f);
        }

        UiManager.instance._onBlackScreenChanged += OnFadeChanged;
        yield return 0;
    }

    protected void OnFadeChanged(bool isFadedOut)
    {
        if (isFadedOut)
        {
            _fadeView.enabled = true;
            HOTween.To(_fadeView, _fadeOutDuration, new TweenParms().Prop("color", _fadeOutColor));
        }
        else
        {
            // Coroutines cannot start on an inactive GameObject, so in that case the clear color
            // is applied at once.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(FadeIn());
            }
            else
            {
                _fadeView.color = _fadeInColor;
                _fadeView.enabled = false;
            }
        }
    }

    /// <summary>
    /// The image is disabled only after the tween completes, so the fade stays visible.
    /// </summary>
    IEnumerator FadeIn()
    {
        yield return StartCoroutine(
            HOTween.To(_fadeView, _fadeInDuration, new TweenParms().Prop("color", _fadeInColor)).WaitForCompletion());

        _fadeView.enabled = false;
        yield return 0;
    }
}
