/*
 * Runs a timed free-spins intro screen. Show starts a coroutine that fades in the bonus text and a
 * black haze, plays a voice-over or a configured custom sound, and bursts particles. It then swaps
 * to the body texts and, after that, to the start text, raising an event at each page change.
 * Finally it fades the haze out and hides. Awake must run before the coroutine, because it caches
 * the free-spin count and the global voice-over pack that the coroutine uses. Hide writes that
 * count onto the spin button and can destroy the screen.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class StaticFeatureStartScreenLights : StaticFeatureStartScreen
{
    /// <summary>
    /// Raised from ShowCor just before the body texts slide in.
    /// </summary>
    public event System.Action OnShowDescriptionPage;
    /// <summary>
    /// Raised from ShowCor after the body texts leave and the extra start delay has passed.
    /// </summary>
    public event System.Action OnShowStartPage;

    public GameObject _startEffectParticlesParent;
    public ParticleSystem[] _startEffectParticles;
    public TextMeshProUGUI _bonusText;
    public Image _blackHaze;
    public TextMeshProUGUI _freeSpinsTotalText;
    public TextMeshProUGUI _themeNameText;
    public bool _useGenericFreeSpinsMusic = true;
    public CanvasGroup _bodyTexts;
    public TextMeshProUGUI _startText;
    public bool _useFreeGamesVoiceOvers;
    /// <summary>
    /// Seconds the body texts stay on screen before sliding out left.
    /// </summary>
    public float _descriptionDelayTime = 3.5f;
    public float _extraStartDelay;

    /// <summary>
    /// One configurable sound. TryPlayCustomSound picks it by _type, checks _freeSpins only for the
    /// FreeSpin type, and passes _delay on to PlaySoundEffect.
    /// </summary>
    [System.Serializable]
    public class FreeSpinSounds
    {
        public FCSoundClip _soundClip;
        public SoundType _type;
        public enum SoundType
        {
            FreeSpin,
            DescriptionScreen,
            BonusScreen,
            StartScreen
        }

        public int _freeSpins;
        public float _delay;
    }

    public FreeSpinSounds[] _customSounds;

    /// <summary>
    /// Copied from the model in Awake. It fills the total text, selects the free-games voice-over
    /// and is written to the spin button in Hide.
    /// </summary>
    int _freeGames;
    AudioVoPack _globalVo;

    /// <summary>
    /// Stored by Show; when true, Hide destroys the whole GameObject.
    /// </summary>
    bool _autoDestroy = false;

    public void Awake()
    {
        _freeGames = SlotMachine.instance._model._numFreeSpins;
        if (_freeSpinsTotalText != null) _freeSpinsTotalText.text = _freeGames.ToString();
        if (_themeNameText != null) _themeNameText.text = SlotMachine.instance._themeConfig._name;
        _globalVo = AudioPlayer.instance._globalVo;
    }

    public override void Show(bool autoDestroy = false)
    {
        base.Show();
        _autoDestroy = autoDestroy;
        gameObject.SetActive(true);
        _shown = true;
        StartCoroutine(ShowCor());
    }

    IEnumerator ShowCor()
    {
        _bonusText.gameObject.SetActive(true);
        // From() tweens alpha from 0 up to the text's current colour over 0.5 s, so the text fades
        // in.
        DOTween.ToAlpha(() => _bonusText.color, x => _bonusText.color = x, 0, 0.5f).From();

        _blackHaze.gameObject.SetActive(true);
        DOTween.ToAlpha(() => _blackHaze.color, x => _blackHaze.color = x, 0, 1f).From();

        // Bonus VO
        if (!TryPlayCustomSound(FreeSpinSounds.SoundType.BonusScreen))
        {
            // Fallback when no BonusScreen custom sound exists. The callback given to
            // PlaySoundEffect starts the generic bonus music unless it is switched off.
            AudioPlayer.instance.PlaySoundEffect(_globalVo._lights_VO_bonus, 0, 1, null, (source) =>
            {
                if (_useGenericFreeSpinsMusic) MusicController.instance.Play(AudioPlayer.instance._globalAudio._bonusMusicClip, false, 0);
            });
        }

        yield return new WaitForSeconds(0.5f);
        _startEffectParticlesParent.SetActive(true);
        yield return new WaitForSeconds(2f);
        // At 2.5 s (0.5 + 2) emission stops, so no new particles spawn and the existing ones play
        // out.
        int totalParticles = _startEffectParticles.Length;
        for (int i = 0; i < totalParticles; i++)
        {
            _startEffectParticles[i].enableEmission = false;
        }

        UITools.TweenTextOutLeft(_bonusText.transform, 1, 0, null, null);
        DOTween.ToAlpha(() => _bonusText.color, x => _bonusText.color = x, 0, 1).OnComplete(() =>
        {
            _bonusText.gameObject.SetActive(false);
        });

        // Body texts.
        if (OnShowDescriptionPage != null) OnShowDescriptionPage();
        // The return value is ignored: a description sound is optional and has no global fallback.
        TryPlayCustomSound(FreeSpinSounds.SoundType.DescriptionScreen);

        _bodyTexts.gameObject.SetActive(true);
        UITools.TweenTextInFromRight(_bodyTexts.transform, 1, 0, null, null);
        DOTween.To(() => _bodyTexts.alpha, x => _bodyTexts.alpha = x, 0, 1).From();

        // Total free games description VO.
        if (_useFreeGamesVoiceOvers && !TryPlayCustomSound(FreeSpinSounds.SoundType.FreeSpin, _freeGames))
        {
            FCSoundClip vo = GetFreeGameTotalSound(_freeGames);
            if (vo != null && vo._audioClip != null) AudioPlayer.instance.PlaySoundEffect(vo);
        }

        yield return new WaitForSeconds(_descriptionDelayTime);
        UITools.TweenTextOutLeft(_bodyTexts.transform, 1, 0, null, null);

        // Body texts go out, start texts come in.


        yield return new WaitForSeconds(_extraStartDelay);

        if (OnShowStartPage != null) OnShowStartPage();

        _startText.gameObject.SetActive(true);
        // This is a plain tween, not From(), so the body texts fade to 0 and are then deactivated.
        DOTween.To(() => _bodyTexts.alpha, x => _bodyTexts.alpha = x, 0, 1).OnComplete(() => 
        {
            _bodyTexts.gameObject.SetActive(false);
        }) ;
        UITools.TweenTextInFromRight(_startText.transform, 1, 0, null, null);
        DOTween.ToAlpha(() => _startText.color, x => _startText.color = x, 0, 1).From();

        yield return new WaitForSeconds(1);

        if (!TryPlayCustomSound(FreeSpinSounds.SoundType.StartScreen))
        {
            AudioPlayer.instance.PlaySoundEffect(_globalVo._startVO);
        }

        // Over 1 s the start text fades out and doubles in scale while the haze fades. Hide runs
        // when the haze tween completes.
        DOTween.ToAlpha(() => _startText.color, x => _startText.color = x, 0, 1);

        _startText.transform.DOScale(2, 1);

        // Black haze goes off, then the screen hides.
        DOTween.ToAlpha(() => _blackHaze.color, x => _blackHaze.color = x, 0, 1).OnComplete(() =>
        {
            Hide();
        });
    }

    /// <summary>
    /// Scans the entries in array order, and the first match plays and returns true. For FreeSpin
    /// the count must also match: with entries [FreeSpin 12, FreeSpin 7] and freespins 7, the
    /// second plays. If nothing matches it returns false and the caller falls back.
    /// </summary>
    bool TryPlayCustomSound(FreeSpinSounds.SoundType type, int freespins = -1)
    {
        for (int i = 0; i < _customSounds.Length; i++)
        {
            if (_customSounds[i]._type == type)
            {
                if (type != FreeSpinSounds.SoundType.FreeSpin || freespins == _customSounds[i]._freeSpins)
                {
                    AudioPlayer.instance.PlaySoundEffect(_customSounds[i]._soundClip, _customSounds[i]._delay);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Only 7, 12 and 50 have clips. Any other count logs an error and returns null, which the
    /// caller skips.
    /// </summary>
    FCSoundClip GetFreeGameTotalSound(int freeGames)
    {
        FCSoundClip sound;

        switch (freeGames)
        {
            case 7:
                sound = _globalVo._youWon7FreeGames;
                break;
            case 12:
                sound = _globalVo._youWon12FreeGames;
                break;
            case 50:
                sound = _globalVo._youWon50FreeGames;
                break;
            default:
                Debug.LogError("StaticFreeSpinsStartScreen.GetFreeGameTotalSound: No sound file for " + freeGames + " free games!");
                sound = null;
                break;
        }

        return sound;
    }

    public override void Hide()
    {
        base.Hide();
        gameObject.SetActive(false);
        _shown = false;

        // Unity defers Destroy to the end of the frame, so the spin button update below still
        // runs.
        if (_autoDestroy)
            if (gameObject != null)
                Destroy(gameObject);

        SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(_freeGames);
    }
}
