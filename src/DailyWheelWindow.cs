/*
 * Runs a daily bonus wheel window from opening to teardown. Init copies the prizes, winning slice,
 * total bonus and return-bonus flag from DailyGiftController, subscribes to the wheel's events and
 * shows the window. When the wheel finishes showing, the return-bonus and VIP multipliers are
 * animated onto the prizes before the spin button appears. After the spin, slice 0 hands off to a
 * jackpot window; any other slice opens a post-win popup whose collect button spews coins and then
 * hides the window. Hide only tears down once _prizeAwarded is set, and HideCor destroys the
 * GameObject, so each instance is used once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DailyWheelWindow : MonoBehaviour, iWindow
{
    public BonusWheel _wheel;
    public Transform _multiplierArea;
    public CanvasGroup _multiplierTexts;
    public TextMeshProUGUI _multiplierValueText;
    public TextMeshProUGUI _multiplierNameText;
    public TextMeshProUGUI _multiplierValueGreyText;
    public TextMeshProUGUI _multiplierNameGreyText;
    public Image _xImage;
    public Transform _vfx;
    public Camera _inputCamera;
    public Button _black;

    public FCSoundClip _multiplierAppear;
    public FCSoundClip _prizesIncrease;
    
    /// <summary>
    /// Seconds the wheel spends multiplying prizes; added to _minWaitTimeForMultipliers, the
    /// defaults give a 3.5 s wait per multiplier step.
    /// </summary>
    public float _increasePrizesAnimTime = 2;
    public float _increasePrizesDelayBetweenSlices = .1f;
    public float _minWaitTimeForMultipliers = 1.5f;
    public float _multiplierFadeOutTime = .5f;
    public float _coinSpewAnimTime = 1;
    public const float BONUS_COUNTUP_STEPS = 5;

    /// <summary>
    /// Set once the wheel reports its show animation complete and cleared in HideCor; Shown()
    /// reports it.
    /// </summary>
    public bool _shown;
    /// <summary>
    /// True from the collect click until the delayed hide runs, which is the only window in which
    /// GUIBlackOnClick acts.
    /// </summary>
    public bool _spewing;
    DailyGiftController _controller;
    double _totalBonus;
    bool _gotReturnBonus;
    bool _mutedMusic;
    bool _showingCongrats;
    /// <summary>
    /// Gate for Hide: until a prize path sets it, Hide only skips the multiplier animation and
    /// leaves the window open.
    /// </summary>
    bool _prizeAwarded;
    
    /// <summary>
    /// Tweens of the running multiplier phase, kept so SkipToSpin can kill them; null when that
    /// phase is not running.
    /// </summary>
    List<Tween> _returnMultiplierTweens;
    List<Tween> _vipMultiplierTweens;
    
    /// <summary>
    /// Non-null only while ShowMultipliers runs; Hide uses it to decide whether there is an
    /// animation to skip.
    /// </summary>
    Coroutine _multiplierCor;
    DailyWheelPopup _postWinPopup;
    /// <summary>
    /// Held so a second collect click does not start another hide and so a black click can stop it.
    /// </summary>
    IEnumerator _delayedHideCor;
    /// <summary>
    /// Static, so subscribers are shared across instances; HideCor invokes OnWheelClose and then
    /// removes only the callbacks this instance added.
    /// </summary>
    public static event Action OnWheelOpen;
    public static event Action OnWheelClose;

    public void Init()
    {
        InitPostWinPopup();
        DailyGiftController controller = DailyGiftController.instance;
        // The wheel takes an array of winning slices; only the controller's single index is
        // passed.
        _wheel.SetWinningSlice(new []{controller._winningIndex});
        _wheel.Init(controller._prizes.ToArray(), 1, true);
        _totalBonus = controller._totalBonus;
        _gotReturnBonus = controller._gotReturnBonus;
        _controller = controller;
        // These subscriptions drive the rest of the flow: OnShowComplete starts the multipliers
        // and OnSpinComplete resolves the prize.
        _wheel.OnAllSpinsComplete += OnSpinComplete;
        _wheel.OnShowComplete += OnShowComplete;
        
        // Music is faded only if its group is enabled, and _mutedMusic records that so
        // RestoreMusic fades it back only in that case.
        if (AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music))
        {
            AudioPlayer.instance.FadeMixer(1, false, AudioPlayer.SoundGroup.Music);
            _mutedMusic = true;
        }
        Show();

        OnWheelOpen?.Invoke();
    }

    void InitPostWinPopup()
    {
        // An empty footprint setting falls back to the default resource name; if no prefab loads,
        // _postWinPopup stays null and the congrats popup is skipped.
        string popupKey = GameSettings.instance._footprint.dailyWheelPostWinPopup;

        if (string.IsNullOrEmpty(popupKey))
        {
            popupKey = "Daily Wheel - post win dialog";
        }
        
        GameObject popupPrefab = Resources.Load(popupKey) as GameObject;
        if (popupPrefab == null)
        {
            return;
        }

        GameObject postWinPopup = Instantiate(popupPrefab);
        if (postWinPopup != null)
        {
            _postWinPopup = postWinPopup.GetComponent<DailyWheelPopup>();
            if (_postWinPopup != null)
            {
                _postWinPopup.Setup(transform, _inputCamera);
                // The popup's collect click is what starts the coin spew and the delayed hide.
                _postWinPopup._collectOnClick += PostWinOkButtonClicked;
            }
        }
    }
    
    void OnSpinComplete(double winAmount)
    {
        StartCoroutine(OnSpinCompleteCor());
    }

    IEnumerator OnSpinCompleteCor()
    {
        // The 1.5 s pause lets the wheel settle before the result is shown.
        yield return new WaitForSeconds(1.5f);
        
        if (_controller._winningIndex != 0)
        {
            ShowCongratsAndCountUpCoins();
        }

        // Slice 0 is the jackpot path: the wheel hides and the jackpot winner window is opened
        // instead of the congrats popup.
        if (_controller._winningIndex == 0)
        {
            _wheel.Hide();
            // The current OnWheelClose delegate is passed on to the jackpot window and the event
            // is then cleared, so HideCor's invoke does not call those subscribers a second time.
            UiManager.instance.ShowJackpotWinnerWindowFromBonusWheel(_totalBonus, OnWheelClose);
            _prizeAwarded = true;
            OnWheelClose = null;
            Hide();
        }
        
        yield return new WaitForSeconds(3);
    }

    void ShowCongratsAndCountUpCoins()
    {
        _showingCongrats = true;
        if (AudioPlayer.instance._globalVo != null)
        {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo._lights_VO_congratulations);
        }

        // Both multipliers default to 1; for example a VIP multiplier of 3 with no return bonus
        // gives the popup 3 and 1.
        float vipMulti = 1;
        float returningMulti = 1;
        if (Brain.instance._vipManagerModel != null)
        {
            vipMulti = Brain.instance._vipManagerModel.GetCurrentDailyGiftMultiplier();
        }

        TuningData data = TuningDataManager._data;
        
        if (data != null)
        {
            returningMulti = data.dailyReturningMultiplier;
        }

        DailyGiftController controller = DailyGiftController.instance;
        // The tuning value applies only when the controller reports a return bonus; otherwise the
        // popup gets 1 for it.
        if (controller != null && !controller._gotReturnBonus)
        {
            returningMulti = 1;
        }
        
        if (_postWinPopup != null)
        {
            _postWinPopup.Show(_totalBonus, vipMulti, returningMulti);
        }
    }

    /// <summary>
    /// Disables the popup's input, hides the wheel and spews the total bonus from the popup's coin
    /// text, then hides the window after _coinSpewAnimTime.
    /// </summary>
    void PostWinOkButtonClicked()
    {
        if (_postWinPopup != null)
        {
            _postWinPopup.DisableInput();
        }
        _wheel.Hide();
        _spewing = true;
        
        SpewManager.instance.SpewCoinsLoop(_coinSpewAnimTime, _postWinPopup._coinAmountText.transform, new Vector3(0, -100, 0), CreditBalance.instanceTotalCredits, default, _totalBonus, false, true, string.Empty, false);
    
        if (_delayedHideCor == null)
        {
            _delayedHideCor = DelayedHide(_coinSpewAnimTime);
            StartCoroutine(_delayedHideCor);
        }
    }

    /// <summary>
    /// Runs after the spew time and marks the prize awarded before calling Hide, so Hide takes the
    /// teardown branch.
    /// </summary>
    IEnumerator DelayedHide(float delay)
    {
        yield return new WaitForSeconds(delay);
        
        _prizeAwarded = true;
        _spewing = false;
        Hide();
        
        _delayedHideCor = null;
    }
    
    /// <summary>
    /// Before a prize is awarded, calling Hide while the multipliers are animating jumps straight
    /// to the spin state; otherwise it does nothing.
    /// </summary>
    public void Hide()
    {
        if (!_prizeAwarded)
        {
            if (_multiplierCor != null)
            {
                SkipToSpin();
            }
            return;
        }
        // The transition flag set here is cleared in HideCor once the window reports itself
        // hidden.
        UiManager.instance._inStateTransition = true;
        FullScreenWindow.WindowIsHiding(this);
        StartCoroutine(HideCor());
        RestoreMusic();
    }

    /// <summary>
    /// Restores music only if Init faded it: inside a slot machine whose theme has music it plays
    /// track 0, otherwise the UI manager's first music.
    /// </summary>
    void RestoreMusic()
    {
        if (_mutedMusic)
        {
            AudioPlayer.instance.FadeMixer(1, true, AudioPlayer.SoundGroup.Music);

            if (UiManager.instance.InSlotMachine && SlotMachine.instance._themeConfig != null && SlotMachine.instance._themeConfig._music != null)
            {
                MusicController.instance.PlayMusic(0);
            }
            else
            {
                UiManager.instance.PlayFirstMusic();
            }
        }
    }
    
    IEnumerator HideCor()
    {
        // The 0.5 s wait matches the popup's hide duration, so the window is not destroyed while
        // the popup is still fading.
        if (_showingCongrats && _postWinPopup != null)
        {
            _postWinPopup.Hide(.5f);
            yield return new WaitForSeconds(.5f);
        }
        FullScreenWindow.WindowIsHidden(this);
        UiManager.instance._inStateTransition = false;
        _shown = false;
        OnWheelClose?.Invoke();
        // Only the callbacks added through this window are removed; other subscribers stay.
        foreach (Action cb in _closeCallbacks) OnWheelClose -= cb;
        // Destroying the GameObject ends this instance; a new window must be created and
        // initialised for the next wheel.
        Destroy(gameObject);
    }
    
    public void Show()
    {
        UiManager.instance._inStateTransition = true;
        FullScreenWindow.WindowIsShowing(this);

        AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._dailyBonusTrigger);
    }

    /// <summary>
    /// Called by the wheel after its show animation. The _isBbc setting skips the multiplier
    /// display and offers the spin at once.
    /// </summary>
    void OnShowComplete()
    {
        _shown = true;
        FullScreenWindow.WindowHasShown(this);
        UiManager.instance._inStateTransition = false;
        if (GameSettings.instance._isBbc)
        {
            _wheel.ShowSpinButton();
        }
        else
        {
            _multiplierCor = StartCoroutine(ShowMultipliers());
        }
    }

    /// <summary>
    /// Stops the multiplier sequence, kills the tweens recorded for its current phase and hands the
    /// wheel the combined multiplier. For example, return bonus 2 and VIP 3 give 6; without a
    /// return bonus the VIP value is used alone.
    /// </summary>
    void SkipToSpin()
    {
        StopCoroutine(_multiplierCor);
        _multiplierCor = null;

        if (_returnMultiplierTweens != null)
        {
            for (int i = 0, cnt = _returnMultiplierTweens.Count; i < cnt; i++)
            {
                _returnMultiplierTweens[i].Kill();
            }
        }

        if (_vipMultiplierTweens != null)
        {
            for (int i = 0, cnt = _vipMultiplierTweens.Count; i < cnt; i++)
            {
                _vipMultiplierTweens[i].Kill();
            }
        }
        
        float returnMultiplier = _gotReturnBonus ? (float)TuningDataManager._data.dailyReturningMultiplier : 1;
        
        _wheel.SkipToSpin(returnMultiplier * Brain.instance._vipManagerModel.GetCurrentDailyGiftMultiplier());
        
        _multiplierArea.gameObject.SetActive(false);
        _multiplierTexts.gameObject.SetActive(false);
    }
    
    /// <summary>
    /// Plays two phases in order: the return bonus, shown grey with an X when it was not earned,
    /// then the VIP bonus. Each phase slides the text in and multiplies the wheel's prizes when it
    /// applies, then fades the text out. The spin button appears when the VIP fade-out ends, and
    /// _multiplierCor is cleared at the end.
    /// </summary>
    IEnumerator ShowMultipliers()
    {
        Vector3 originalPos = _multiplierTexts.transform.position;
        // Stored as the anti-cheat library's obscured float; the same value both labels the text
        // and multiplies the prizes.
        ObscuredFloat returnBonus = TuningDataManager._data.dailyReturningMultiplier;
        if (_gotReturnBonus)
        {
            _multiplierNameText.text = "Return Bonus";
            // "N0" formats without decimals, so a fractional multiplier is shown rounded.
            _multiplierValueText.text = returnBonus.ToString("N0") + "x";
        }
        else
        {
            _multiplierNameGreyText.gameObject.SetActive(true);
            _multiplierValueGreyText.gameObject.SetActive(true);
            _multiplierNameText.gameObject.SetActive(false);
            _multiplierValueText.gameObject.SetActive(false);
            _multiplierValueGreyText.text = returnBonus.ToString("N0") + "x";
            _multiplierNameGreyText.text = "Return Bonus";
            _vfx.gameObject.SetActive(false);
        }

        _returnMultiplierTweens = new List<Tween>();
        _multiplierTexts.gameObject.SetActive(true);
        // From() makes the tween start at y = -600 and move to the current position, so the panel
        // slides in from below.
        _returnMultiplierTweens.Add(_multiplierTexts.transform.DOMoveY(-600, .5f).From());
        _multiplierArea.gameObject.SetActive(true);
        // The multiplier effect starts only when the slide-in finishes. An earned bonus grows the
        // value text and multiplies the prizes; otherwise a red X pops in.
        _returnMultiplierTweens.Add(_multiplierArea.DOMoveY(-600, .5f).From().OnComplete(() =>
        {
            AudioPlayer.instance.PlaySoundEffect(_multiplierAppear);
            if (_gotReturnBonus)
            {
                _multiplierValueText.transform.DOScale(1.4f, _minWaitTimeForMultipliers + _increasePrizesAnimTime);
                AudioPlayer.instance.PlaySoundEffect(_prizesIncrease);
                
                _wheel.MultiplyPrizes(returnBonus, _increasePrizesDelayBetweenSlices, _increasePrizesAnimTime);
            }
            else
            {
                AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._dailyBonusWooshFail, .5f);
                _xImage.gameObject.SetActive(true);
                // From() with a 0.5 s delay makes the X shrink from scale 1.5 and fade in from 0.
                _xImage.transform.DOScale(1.5f, .3f).SetEase(Ease.InQuint).SetDelay(.5f).From();
                _xImage.DOFade(0, .3f).SetDelay(.5f).From();
            }

        }));
        // Waits for the prize increase: 1.5 + 2 = 3.5 s with the default timings.
        yield return new WaitForSeconds(_minWaitTimeForMultipliers + _increasePrizesAnimTime);
        
        if (_gotReturnBonus)
        {
            // An earned bonus leaves upward with a back ease; an unearned one drops down 100 units
            // and fades.
            _returnMultiplierTweens.Add(_multiplierTexts.transform.DOLocalMoveY(_multiplierTexts.transform.localPosition.y + 100, _multiplierFadeOutTime).SetEase(Ease.InBack));
            _returnMultiplierTweens.Add(_vfx.DOLocalMoveY(_multiplierTexts.transform.localPosition.y + 100, _multiplierFadeOutTime).SetEase(Ease.InBack));
            _returnMultiplierTweens.Add(DOTween.To(() => { return _multiplierTexts.alpha; }, x => _multiplierTexts.alpha = x, 0, _multiplierFadeOutTime).SetEase(Ease.InQuint));
            _returnMultiplierTweens.Add(_multiplierTexts.transform.DOScale(1.2f, _multiplierFadeOutTime).SetEase(Ease.InQuint));
        }
        else
        {
            _returnMultiplierTweens.Add(_multiplierTexts.transform.DOLocalMoveY(_multiplierTexts.transform.localPosition.y - 100, _multiplierFadeOutTime));
            _returnMultiplierTweens.Add(_vfx.DOLocalMoveY(_multiplierTexts.transform.localPosition.y - 100, _multiplierFadeOutTime));

            _returnMultiplierTweens.Add(DOTween.To(() => { return _multiplierTexts.alpha; }, x => _multiplierTexts.alpha = x, 0, _multiplierFadeOutTime));
        }

        yield return new WaitForSeconds(.5f);
        // After this phase the list is dropped, so SkipToSpin only kills tweens of the VIP phase
        // from here on.
        _returnMultiplierTweens = null;
        _vipMultiplierTweens = new List<Tween>();
        
        //vip multiplier
        float vipBonus = Brain.instance._vipManagerModel.GetCurrentDailyGiftMultiplier();
        _multiplierNameText.text = "VIP Bonus";
        _multiplierValueText.text = vipBonus.ToString("N0") + "x";
        // The return-bonus fade-out moved and scaled the shared texts, so position and scale are
        // reset before they are reused for the VIP value.
        _multiplierTexts.transform.position = originalPos;
        _multiplierTexts.transform.localScale = Vector3.one;
        _multiplierValueText.transform.localScale = Vector3.one;
        _multiplierNameGreyText.gameObject.SetActive(false);
        _multiplierValueGreyText.gameObject.SetActive(false);
        _multiplierNameText.gameObject.SetActive(true);
        _multiplierValueText.gameObject.SetActive(true);
        _xImage.gameObject.SetActive(false);
        _vfx.gameObject.SetActive(true);
        
        _vfx.position = _multiplierValueText.transform.position;
        _vipMultiplierTweens.Add(DOTween.To(() => { return _multiplierTexts.alpha; }, x => _multiplierTexts.alpha = x, 1, .5f));
        // From() slides the texts up 100 units into place while the alpha tween fades them in.
        _vipMultiplierTweens.Add(_multiplierTexts.transform.DOLocalMoveY(_multiplierTexts.transform.localPosition.y - 100, .5f).From().SetEase(Ease.OutBack));
        _vipMultiplierTweens.Add(_vfx.DOLocalMoveY(_multiplierTexts.transform.localPosition.y - 100, .5f).From().SetEase(Ease.OutBack));
        _vipMultiplierTweens.Add(_multiplierTexts.transform.DOPunchScale(new Vector3(.2f,.2f,.2f), .5f, 0, 0).OnComplete(() =>
        {
            AudioPlayer.instance.PlaySoundEffect(_multiplierAppear);
            // A VIP multiplier of 1 or less leaves the prizes unchanged and skips the increase
            // sound.
            if (vipBonus > 1)
            {
                _multiplierValueText.transform.DOScale(1.5f, 3.5f);
                AudioPlayer.instance.PlaySoundEffect(_prizesIncrease);
                
                _wheel.MultiplyPrizes(vipBonus, _increasePrizesDelayBetweenSlices, _increasePrizesAnimTime);
            }
        }));
        // With defaults this waits 3.5 s when prizes grow, matching the 3.5 s scale-up above, or
        // 1.5 s otherwise.
        yield return new WaitForSeconds(vipBonus > 1 ? _minWaitTimeForMultipliers + _increasePrizesAnimTime : _minWaitTimeForMultipliers);
        
        _vfx.gameObject.SetActive(false);
        if (vipBonus > 1)
        {
            _vipMultiplierTweens.Add(_multiplierTexts.transform.DOLocalMoveY(_multiplierTexts.transform.localPosition.y + 100, _multiplierFadeOutTime).SetEase(Ease.InBack));
            _vipMultiplierTweens.Add(_vfx.DOLocalMoveY(_multiplierTexts.transform.localPosition.y + 100, _multiplierFadeOutTime).SetEase(Ease.InBack));
            _vipMultiplierTweens.Add(DOTween.To(() => { return _multiplierTexts.alpha; }, x => _multiplierTexts.alpha = x, 0, _multiplierFadeOutTime).SetEase(Ease.InQuint));
            _vipMultiplierTweens.Add(_multiplierTexts.transform.DOScale(1.2f, _multiplierFadeOutTime).SetEase(Ease.InQuint).OnComplete(() =>
            {
                _wheel.ShowSpinButton();
            }));
        }
        else
        {
            _vipMultiplierTweens.Add(DOTween.To(() => { return _multiplierTexts.alpha; }, x => _multiplierTexts.alpha = x, 0, _multiplierFadeOutTime));
            _vipMultiplierTweens.Add(_multiplierTexts.transform.DOLocalMoveY(_multiplierTexts.transform.localPosition.y - 100, _multiplierFadeOutTime).OnComplete(() =>
            {
                _wheel.ShowSpinButton();
            }));
            _vipMultiplierTweens.Add(_vfx.transform.DOLocalMoveY(_multiplierTexts.transform.localPosition.y - 100, _multiplierFadeOutTime));

        }
                
        // Waits out the fade and the wheel's spin button reveal before hiding the multiplier
        // objects.
        yield return new WaitForSeconds(_multiplierFadeOutTime + _wheel._spinButtonShowTime);
        _vipMultiplierTweens = null;
        _multiplierArea.gameObject.SetActive(false);
        _multiplierTexts.gameObject.SetActive(false);
        _multiplierCor = null;

    }
    
    public virtual void SetBlackStatus(bool status)
    {
    }
    
    /// <summary>
    /// The interface members below report fixed answers; closing goes through the prize flow, not a
    /// black click.
    /// </summary>
    public bool StillShowTopBar()
    {
        return false;
    }

    public void HideImmediately()
    {
    }

    public bool CanCloseFromBlackClick()
    {
        return false;
    }

    public bool Shown()
    {
        return _shown;
    }

    /// <summary>
    /// Callbacks added through AddOnCloseCallback, remembered so HideCor can unsubscribe exactly
    /// these from the static event.
    /// </summary>
    List<Action> _closeCallbacks = new List<Action>();

    /// <summary>
    /// The event is static, so callbacks added here are shared by every instance; they are removed
    /// when this window closes.
    /// </summary>
    public void AddOnCloseCallback(Action cb)
    {
        OnWheelClose += cb;
        _closeCallbacks.Add(cb);
    }

    public bool IsBlackEnabled()
    {
        return false;
    }

    public void LostFocus()
    {
    }

    public void GainedFocus()
    {
    }

    public virtual bool HasCustomPendingSkuMessage()
    {
        return false;
    }

    /// <summary>
    /// A black click during the coin spew cancels the pending delayed hide, stops the coin loop and
    /// closes at once; at any other time it is ignored.
    /// </summary>
    public void GUIBlackOnClick()
    {
        if (_spewing && _delayedHideCor != null)
        {
            StopCoroutine(_delayedHideCor);
            _spewing = false;
            SpewManager.instance.StopCoinsLoop();
            _prizeAwarded = true;
            Hide();
        }
    }
}
