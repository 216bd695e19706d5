/*
 * Drives one concrete bonus wheel: it slides the wheel on and off screen, runs each spin, and
 * animates prize multipliers. Awake records the camera's home y and the spin button's resting y,
 * then parks the camera at _offscreenY so Show can slide it in. Show moves the camera back, starts
 * the pre-spin music loop and can reveal the spin button. Spin works only after that button has
 * finished sliding in. SpinCor wraps the base DoSpin, then plays the win effects and either
 * re-arms the button for the next spin or reports that all spins are complete. MultiplyPrizes
 * ripples new values around the visible slices, and the skip methods set final values at once.
 */
using System;
using System.Collections;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;
 

public class BonusWheel : BonusWheelBase
{
    public float _spinButtonShowTime = 0.35f;
    public Transform _cameraTransform;
    public RectTransform _spinButton;
    /// <summary>
    /// Slice indices that bound the visible arc, used by MultiplyPrizesCor. With the defaults 5 and
    /// 17, slices 5 down to 0 and then the last slice down to 17 animate, and slices 6 to 16 update
    /// without animation.
    /// </summary>
    public int _lastVisibleSliceClockwise = 17;
    public int _lastVisibleSliceCounterClockwise = 5;
    public float _showTime;
    public bool _showSpinButtonImmediately = true;

    public float _spinButtonY;
    /// <summary>
    /// Resting y of the spin button, restored by HideSpinButton.
    /// </summary>
    private float _spinButtonStartY;
    public float _offscreenY;
    /// <summary>
    /// Home camera y that Show slides back to; Awake captures it before moving the camera off
    /// screen.
    /// </summary>
    private float _startY;

    public GameObject _preSpinVFX;
    public GameObject _duringSpinVFX;
    public GameObject _postSpinVFX;
    public GameObject _underSpinButtonVFX;

    public FCSoundClip _wheelInWoosh;
    public FCSoundClip _wheelOutWoosh;
    public FCSoundClip _preSpinLoop;
    public FCSoundClip _spinButtonPress;
    public FCSoundClip _spinMusic;
    public FCSoundClip _pegSound;
    public FCSoundClip _winSound;
    public FCSoundClip _startSound;

    private AudioSource _preSpinLoopSource;
    private AudioSource _spinLoopSource;
    private AudioSource _prizeCountSource;

    /// <summary>
    /// Set by SkipToSpin so that any later MultiplyPrizesCor exits without touching the values.
    /// </summary>
    private bool _skippingToSpin;
    [HideInInspector] public bool _multipliersSet;

    #region Events

    public event Action OnShowComplete;

    #endregion

    public bool _shown;
    public bool _spinButtonShown;
    /// <summary>
    /// Non-null while the show slide is running; Show returns early instead of starting a second
    /// tween.
    /// </summary>
    Tween _showTween;
    Tween _showSpinButtonTween;

    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();
        // These reads must come before the camera is moved on the next lines.
        _startY = _cameraTransform.position.y;
        _spinButtonStartY = _spinButton.localPosition.y;
        _cameraTransform.position = new Vector3(_cameraTransform.position.x, _offscreenY, _cameraTransform.position.z);
        _spinButtonShown = false;
        _preSpinVFX.gameObject.SetActive(true);
        _duringSpinVFX.gameObject.SetActive(false);
        _postSpinVFX.gameObject.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    #endregion

    #region State Changes

    public void Spin(Button button)
    {
        // _spinButtonShown becomes true only when the button's show tween completes, and Hide
        // clears it, so presses made before then are ignored.
        if (!_spinButtonShown)
            return;

        AudioPlayer.instance.PlaySoundEffect(_spinButtonPress);

        // Fades out the pre-spin loop that Show captured, if one exists.
        if (_preSpinLoopSource != null && _preSpinLoopSource.clip != null)
            AudioPlayer.instance.FadeAudioSource(_preSpinLoopSource, 0.1f, 0f, 0f, false, true);

        // Spin music plays only when the music group is enabled; its source is kept so SpinCor can
        // fade it after landing.
        if (AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
        {
            AudioPlayer.instance.PlaySoundEffect(_spinMusic, 0.3f, 1f, delegate(AudioSource source)
            {
                _spinLoopSource = source;
            });
        }

        // The start sound is optional and plays only if a clip is assigned.
        if (_startSound._audioClip != null)
            AudioPlayer.instance.PlaySoundEffect(_startSound);

        _preSpinVFX.gameObject.SetActive(false);
        _duringSpinVFX.gameObject.SetActive(true);

        StartCoroutine(SpinCor(button));
    }

    protected IEnumerator SpinCor(Button button)
    {
        // The button stays disabled and _spinning stays true for the whole spin; both are reset in
        // either branch at the end.
        _spinning = true;
        button.interactable = false;

        if (_stopButton != null)
            _stopButton.gameObject.SetActive(true);

        HideSpinButton();

        // Waits for the full base sequence of spin-up, hold and slow-down to finish.
        yield return StartCoroutine(DoSpin());

        _duringSpinVFX.gameObject.SetActive(false);
        _postSpinVFX.gameObject.SetActive(true);

        AudioPlayer.instance.PlaySoundEffect(_winSound);

        // Plays a random voice exclamation once if the landed slice is one of the gold slices.
        for (int s = 0; s < _goldSlices.Length; s++)
        {
            if (_targetSlice[_currentSpin] == _goldSlices[s])
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo.GetRandomExclamation());
                break;
            }
        }

        //play win vfx
        BonusWheelSlice targetSlice = _slices[_targetSlice[_currentSpin]];
        if (targetSlice._isJackpotSlice)
            targetSlice.PlayJackpotVFX();

        // Every slice plays its normal land effect, including a jackpot slice that already played
        // its jackpot effect.
        for (int i = 0; i < _slices.Count; i++)
            _slices[i].PlayNormalLandVFX();

        if (_spinLoopSource != null && _spinLoopSource.clip != null)
            AudioPlayer.instance.FadeAudioSource(_spinLoopSource, 0.5f, 0f, 0f, false, true);

        // _currentSpin indexes _targetSlice. With three targets, spins 0 and 1 take this branch,
        // and the last spin raises the all-complete event. The single-spin event is raised before
        // the increment because it reads the current target.
        if (_currentSpin + 1 < _numSpins)
        {
            _spinning = false;
            button.interactable = true;

            ShowSpinButton();

            InvokeOnSingleSpinComplete();

            _currentSpin++;
        }
        else
        {
            InvokeOnAllSpinsComplete();
            _spinning = false;
        }
    }

    public override void Show()
    {
        base.Show();
        if (_showTween != null)
            return;

        AudioPlayer.instance.PlaySoundEffect(_wheelInWoosh);

        // Tweens the whole camera position to the stored home y, keeping the current x and z.
        _showTween = DOTween.To(() => _cameraTransform.position,
                pos => _cameraTransform.position = pos,
                new Vector3(_cameraTransform.position.x, _startY, _cameraTransform.position.z),
                _showTime)
            .OnComplete(() =>
            {
                _showTween = null;
                _shown = true;

                if (AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
                {
                    AudioPlayer.instance.PlaySoundEffect(_preSpinLoop, 0f, 1f, delegate(AudioSource source)
                    {
                        _preSpinLoopSource = source;
                    });
                }

                if (_showSpinButtonImmediately)
                    ShowSpinButton();

                if (OnShowComplete != null)
                    OnShowComplete();
            });
    }

    public override void Hide()
    {
        _spinButtonShown = false;
        AudioPlayer.instance.PlaySoundEffect(_wheelOutWoosh);
        // The object is destroyed after sliding out, so its OnDestroy clears the instance and the
        // physics flag.
        _cameraTransform.DOMoveY(_offscreenY, _showTime).OnComplete(() => { Destroy(gameObject); });
    }

    public override void ShowSpinButton()
    {
        // Only y is tweened; x is forced to 0 on every step. Completion is what enables Spin.
        _showSpinButtonTween = DOTween.To(
                delegate
                {
                    return _spinButton.localPosition.y;
                },
                delegate(float y)
                {
                    _spinButton.localPosition = new Vector2(0, y);
                },
                _spinButtonY, _spinButtonShowTime)
            .OnComplete(delegate
            {
                _spinButtonShown = true;
                _showSpinButtonTween = null;
            });

        if (_underSpinButtonVFX != null)
            _underSpinButtonVFX.SetActive(true);
    }

    public override void HideSpinButton()
    {
        // Slides the button back to its resting y over 0.35 seconds, with no completion callback.
        DOTween.To(
            delegate
            {
                return _spinButton.localPosition.y;
            },
            delegate(float y)
            {
                _spinButton.localPosition = new Vector2(0, y);
            },
            _spinButtonStartY, 0.35f);

        if (_underSpinButtonVFX != null)
            _underSpinButtonVFX.SetActive(false);
    }

    public void MultiplyPrizes(double multiplier, float delay, float animTime, Action OnComplete = null)
    {
        // The handle is kept so SkipPrizeMultiplierTweens can stop the coroutine midway.
        _multiplyPrizesCor = StartCoroutine(MultiplyPrizesCor(multiplier, delay, animTime, OnComplete));
    }

    private Coroutine _multiplyPrizesCor;

    public IEnumerator MultiplyPrizesCor(double multiplier, float delay, float animTime, Action OnComplete)
    {
        if (_skippingToSpin)
            yield break;

        // Multipliers compound: two calls with 2 and then 3 leave _multiplier at 6.
        _multiplier *= multiplier;

        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._dailyBonusCounter, 0f, 1, delegate(AudioSource source)
        {
            _prizeCountSource = source;
        });

        float delayMultiplier = 1f;

        // delayMultiplier starts at 1 and increases for each animated slice. With delay 0.1 and
        // the default bounds, slice 5 starts animating at 0.1 s with its effect at 0, slice 4 at
        // 0.2 s, and so on to slice 0 at 0.6 s.
        for (int i = _lastVisibleSliceCounterClockwise; i >= 0; i--)
        {
            _slices[i]._vfx.gameObject.SetActive(true);
            // Each slice's effect starts one delay step before its value animation does.
            _slices[i]._vfx.startDelay = delay * delayMultiplier - delay;

            _slices[i]
                .IncreaseValueAnimation(multiplier, animTime, delay * (delayMultiplier++));
        }

        // The ripple continues from the last slice backward to _lastVisibleSliceClockwise, keeping
        // the same running delay count.
        for (int i = _slices.Count - 1; i >= _lastVisibleSliceClockwise; i--)
        {
            _slices[i]._vfx.gameObject.SetActive(true);
            _slices[i]._vfx.startDelay = delay * delayMultiplier - delay;
            _slices[i]
                .IncreaseValueAnimation(multiplier, animTime, delay * (delayMultiplier++));
        }

        // Slices between the two bounds get the new value instantly.
        for (int i = _lastVisibleSliceCounterClockwise + 1; i < _lastVisibleSliceClockwise; i++)
            _slices[i].IncreaseValueNoAnimation(multiplier);

        // After the loops, delayMultiplier is one past the last value used, so the wait covers the
        // last slice's delay, its animation time and one extra step.
        yield return new WaitForSeconds(animTime + (delay * delayMultiplier));

        _multipliersSet = true;

        if (OnComplete != null)
            OnComplete();

        if (_prizeCountSource != null)
        {
            // Fades out the counter sound over 0.1 seconds and drops the reference so the skip
            // path does not fade it again.
            AudioPlayer.instance.FadeAudioSource(_prizeCountSource, 0.1f, 0f, 0f, true, true);
            _prizeCountSource = null;
        }

        _multiplyPrizesCor = null;
    }

    public void SkipPrizeMultiplierTweens(double multiplier)
    {
        // This assigns rather than multiplies, so it replaces any multiplier already compounded.
        _multiplier = multiplier;
        for (int i = 0, max = _slices.Count; i < max; i++)
        {
            // Each final value is computed from the original prize value, so any animation still
            // running is overridden.
            _slices[i].SetValue(_prizeValues[i]._value * multiplier);
            _slices[i].KillTweens(true);
        }

        if (_multiplyPrizesCor != null)
            StopCoroutine(_multiplyPrizesCor);

        if (_prizeCountSource != null)
        {
            AudioPlayer.instance.FadeAudioSource(_prizeCountSource, 0f, 0f, 0f, true, true);
            _prizeCountSource = null;
        }

        _multipliersSet = true;
    }

    public void SkipToSpin(float multiplier)
    {
        // Set before the skip so that a MultiplyPrizes call arriving later does nothing.
        _skippingToSpin = true;
        SkipPrizeMultiplierTweens(multiplier);
        ShowSpinButton();
    }

    #endregion
}
