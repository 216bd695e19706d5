/*
 * Runs the intro of the OptionPickScreen on the same GameObject, which it needs and subscribes to
 * in Awake. When the screen is about to show, a timed coroutine fades in a haze and bonus title,
 * bursts start particles, slides help texts in and out, then fades in the selection panel and
 * finally invokes the screen's callback. While the selection is up, Update moves a highlight
 * particle between options every two seconds. Picking an option stops that cycling and fades the
 * panel out in favour of the start text.
 */
using FC;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class OptionPickScreenAnimator : MonoBehaviour
{
    #region Public Members

    public float _helpTextsDelayTime = 3.5f;
    public bool _useGenericFreeSpinsMusic = true;
    public Image _blackHaze;
    public TextBoxProxy _bonusText;
    public GameObject _startEffectParticlesParent;
    public ParticleSystem[] _startEffectParticles;
    public List<ParticleSystem> _optionsHighlight = new List<ParticleSystem>();
    public CanvasGroup _helpTexts;
    public float _selectionScreenDelay;
    public CanvasGroup _selectionScreen;
    public Image[] _selectionImages;
    public TextBoxProxy _startText;

    public event Action OnShowDescriptionPage;
    public event Action OnShowStartPage;

    #endregion

    #region Private Members

    private OptionPickScreen _pickScreen;
    private AudioVoPack _globalVo;
    /// <summary>
    /// Set true at the end of Show and false when an option is picked, so the highlight cycling in
    /// Update only runs while the selection is on screen.
    /// </summary>
    private bool _playing;
    /// <summary>
    /// Index of the highlight whose GameObject is active; Update advances it and deactivates every
    /// other entry.
    /// </summary>
    private int _option;
    private float _timeSinceHighightChange;

    #endregion

    #region Methods

    private void Awake()
    {
        _pickScreen = GetComponent<OptionPickScreen>();

        if (_pickScreen == null)
        {
            FC.Debug.LogError("OptionPickScreen required.");
        }
        else
        {
            _pickScreen.OnBeforeShow += OnBeforeShow;
            _pickScreen.OnOptionSelect += OnOptionSelect;
        }

        _globalVo = AudioPlayer.instance._globalVo;
        _optionsHighlight.Shuffle();

        _option = 0;
    }

    private void OnBeforeShow(Action cb)
    {
        StartCoroutine(Show(cb));
    }

    /// <summary>
    /// Show the screen and play the animation and sounds.
    /// </summary>
    private IEnumerator Show(Action cb)
    {
        PlaySounds();

        _blackHaze.gameObject.SetActive(true);
        // With From(), DOTween animates from alpha 0 up to the colour's current alpha, so the haze
        // fades in over one second.
        DOTween.ToAlpha(() => _blackHaze.color, x => _blackHaze.color = x, 0f, 1f).From();

        _bonusText.gameObject.SetActive(true);
        DOTween.ToAlpha(() => _bonusText.color, x => _bonusText.color = x, 0f, 0.5f).From();

        // Timeline with defaults: particles start at 0.5 s, emission stops at 2.5 s, and with
        // _helpTextsDelayTime 3.5 and _selectionScreenDelay 0 the selection panel appears at 6 s.
        yield return new WaitForSeconds(0.5f);

        _startEffectParticlesParent.SetActive(true);

        yield return new WaitForSeconds(2f);

        // kill emissions of all particle systems.
        int totalParticles = _startEffectParticles.Length;
        // Only new emission stops; particles already alive finish on their own.
        for (int i = 0; i < totalParticles; i++)
        {
            _startEffectParticles[i].enableEmission = false;
        }

        _bonusText.transform.TweenTextOutLeft(1);

        DOTween.ToAlpha(() => _bonusText.color, x => _bonusText.color = x, 0f, 1f).OnComplete(() =>
        {
            _bonusText.gameObject.SetActive(false);
        });

        _helpTexts.gameObject.SetActive(true);
        _helpTexts.transform.TweenTextInFromRight(1);
        DOTween.To(() => _helpTexts.alpha, x => _helpTexts.alpha = x, 0f, 1f).From();

        yield return new WaitForSeconds(_helpTextsDelayTime);

        _helpTexts.transform.TweenTextOutLeft(1);

        yield return new WaitForSeconds(_selectionScreenDelay);

        _selectionScreen.gameObject.SetActive(true);

        // Images start fully transparent and fade to white only after the panel's own fade-in
        // completes.
        foreach (var img in _selectionImages)
        {
            img.color = new Color(1, 1, 1, 0);
        }

        _selectionScreen.transform.TweenTextInFromRight(1);
        DOTween.To(() => _selectionScreen.alpha, x => _selectionScreen.alpha = x, 0f, 1f).From().OnComplete(() =>
        {
            _helpTexts.gameObject.SetActive(false);
            foreach (var img in _selectionImages)
            {
                img.DOColor(Color.white, 0.25f);
            }
        });

        _playing = true;

        // Runs right after the panel fade starts, not when it completes.
        if (cb != null)
        {
            cb();
        }
    }

    private void Update()
    {
        if (_playing)
        {
            _timeSinceHighightChange += Time.deltaTime;

            // Advances the highlight once more than two seconds have built up, then restarts the
            // timer.
            if (_timeSinceHighightChange > 2)
            {
                _option++;
                _timeSinceHighightChange = 0;

                if (_option > _optionsHighlight.Count)
                {
                    _option = 0;
                }

                for (int i = 0; i < _optionsHighlight.Count; i++)
                {
                    ParticleSystem ps = _optionsHighlight[i];
                    ps.gameObject.SetActive(i == _option);
                }
            }
        }
    }

    /// <summary>
    /// Option selected, we hide the options and show
    /// the "selected option" screen with the corresponding text.
    /// </summary>
    private void OnOptionSelect(OptionPickScreenButton button)
    {
        ShowStartText();
        _playing = false;
    }

    private void ShowStartText()
    {
        // Fades the selection panel out and deactivates it when the tween completes, while the
        // start text slides and fades in.
        DOTween.To(() => _selectionScreen.alpha, x => _selectionScreen.alpha = x, 0f, 1f).OnComplete(() =>
        {
            _selectionScreen.gameObject.SetActive(false);
        });

        _startText.gameObject.SetActive(true);
        _startText.transform.TweenTextInFromRight(1);
        DOTween.ToAlpha(() => _startText.color, x => _startText.color = x, 0f, 1f).From();
    }

    private void PlaySounds()
    {
        // The bonus music is started from the lambda passed to PlaySoundEffect, and only when
        // _useGenericFreeSpinsMusic is set.
        AudioPlayer.instance.PlaySoundEffect(_globalVo._lights_VO_bonus, 0, 1, null, (source) =>
        {
            if (_useGenericFreeSpinsMusic)
            {
                MusicController.instance.Play(AudioPlayer.instance._globalAudio._bonusMusicClip);
            }
        });
    }

    #endregion
}
