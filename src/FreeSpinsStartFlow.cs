/*
 * Runs the free-spins trigger and retrigger sequence after the reels stop, once ShouldRun reports
 * that the current spin summary won free spins and the feature is not switched off. On a fresh
 * trigger it puts the machine into free-spin mode, remembers the triggering server spin, updates
 * the bet buttons, plays sounds, waits for blocking start listeners and credits the free-spin
 * payout. On a retrigger it plays an optional accent and emits the retrigger event. Both paths
 * then decide from Settings whether to show the banner and paylines, and wait for the big-win text
 * to stop blocking. Init must run first, because every later step reads the dependencies it
 * resolves.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FreeSpinsStartFlow : FlowMechanics, IRequireBigWin, IRequireSlotMachine, IRequireUiManager
{
  #region Settings

  [Serializable]
  public class Settings
  {
    public bool _hideInformationMessagesInFreeSpins;
    public bool _showOnStartFreeSpins = true;
    public bool _showOnRetriggerFreeSpins = true;

    public bool _playFreeGamesStartVO;

    public bool _useFreeSpinButton = true;

    public float _delay;
    public bool _animatePaylines;
    public bool _loopAnimatedPaylines;
    public bool _forceShowPaylines;
  }

  public Settings _settings = new Settings();

  #endregion


  #region State

  /// <summary>
  /// Static, so every instance shares it; it is assigned only when server spins are in use, and
  /// otherwise keeps whatever value it held before.
  /// </summary>
  public static ServerSpin _freeSpinTriggerSpin;

  #endregion

  #region Dependencies

  public GameSettings _gameSettings { get; set; }
  public SlotMachine _slotMachine { get; set; }
  public SlotMachineModel _model { get; set; }
  public UiManager _uiManager { get; set; }
  public BigWinText _bigWin { get; set; }
  public AudioPlayer _audio { get; set; }

  /// <summary>
  /// Resolves each dependency from the flow, the slot machine and global singletons; ShouldRun and
  /// ReelsHaveStopped read _model, _slotMachine and _audio without null checks.
  /// </summary>
  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _gameSettings = Core.Get<GameSettings>();
    _slotMachine = _flow._slotMachine;
    _uiManager = UiManager.instance;
    _model = _slotMachine._model;
    _audio = AudioPlayer.instance;
    _bigWin = Core.Get<BigWinText>();
  }

  #endregion

  #region Public

  /// <summary>
  /// Both conditions must hold: the summary reports won free spins, and the free-spins feature is
  /// not disabled.
  /// </summary>
  public override bool ShouldRun()
  {
    return
      _model._currentSpinResultSummary.WonFreeSpins() &&
      !GameGenieHelper.IsFeatureDisabled(GameGenieHelper.Feature.FreeSpins);
  }

  public override IEnumerator ReelsHaveStopped()
  {
    // Starts false and becomes true only in one of the two branches below, so when neither
    // matches, only _forceShowPaylines can still show paylines.
    bool showBanner = false;

    if (_slotMachine.WonFreeSpins())
    {
      _slotMachine._uiManagerSlotMachine._useFreeSpinAreas = _settings._useFreeSpinButton;
      if (ServerSpinsManager.UseServerSpins)
      {
        _freeSpinTriggerSpin = ServerSpinsManager.GetCurrentSpin();
      }

      showBanner = true;
      _slotMachine._inFreeSpinModeVfx = true;

      // Waits half the payline animation time before starting the sequence, e.g. a 2 s animation
      // gives a 1 s pause.
      yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 2.0f);

      // ----------------------------------------------------------------------

      _slotMachine.EmitOnStartFreeSpins(_model._numFreeSpins);

      UpdateUi();

      TryPlaySound(_audio._globalAudio._defaultToScatterSound);

      if (_settings._playFreeGamesStartVO)
      {
        PlayFreeGamesStartVO();
      }

      TryCreateFreeSpinsEffect();

      // The state is set before the blocking handlers and set again after them, so it is
      // FreeSpinsStartScreen when they return, whatever they changed in between.
      _slotMachine.ChangeState(SlotMachine.State.FreeSpinsStartScreen);

      yield return StartCoroutine(_slotMachine.EmitOnStartFreeSpinsBlocking(_model._numFreeSpins));
      _slotMachine.ChangeState(SlotMachine.State.FreeSpinsStartScreen);

      // Credits the free-spin payout to the free-spin balance only after the blocking start
      // handlers have finished.
      CreditBalance.instanceFreeSpin.AddCredits(_model._freeSpinPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin);
      // ----------------------------------------------------------------------
    }
    else if (_slotMachine.WonMoreFreeSpins())
    {
      showBanner = true;

      yield return new WaitForSeconds(SlotMachine._paylineAnimTime / 2.0f);

      // ----------------------------------------------------------------------

      bool shouldPlaySound = true;

      // This hook is optional; when it is null the accent and retrigger VO play by default.
      if (_slotMachine.ShouldPlayFreeSpinsWinAccent != null)
      {
        shouldPlaySound = _slotMachine.ShouldPlayFreeSpinsWinAccent();
      }

      if (shouldPlaySound)
      {
        TryPlaySound(_audio._globalAudio._defaultToScatterSound);
        PlayRetriggerVO();
      }

      _slotMachine.EmitOnRetriggerFreeSpins();
      // ----------------------------------------------------------------------
    }

    // show banner?

    if (_slotMachine.WonMoreFreeSpins())
    {
      // The retrigger check runs first, so a spin that counts as a retrigger is governed only by
      // _showOnRetriggerFreeSpins.
      if (!_settings._showOnRetriggerFreeSpins)
      {
        showBanner = false;
      }
    }
    else
    {
      // Every spin that is not a retrigger, including a fresh trigger, falls under
      // _showOnStartFreeSpins.
      if (!_settings._showOnStartFreeSpins)
      {
        showBanner = false;
      }
    }

    // show paylines?

    if (showBanner || _settings._forceShowPaylines)
    {
      // Example: with showBanner false and _forceShowPaylines true, the paylines animate and the
      // delay runs, but the banner block below is skipped.
      if (_settings._animatePaylines)
      {
        List<PaylineResult> fsPaylines = _slotMachine._model._currentSpinResultSummary._freeSpinsPaylines;
        PaylineController.instance.ShowPaylineResults(fsPaylines, false, _settings._loopAnimatedPaylines, false);
      }

      if (_settings._delay > 0.0f)
      {
        yield return new WaitForSeconds(_settings._delay);
      }
    }

    if (showBanner)
    {
      CustomFreeSpinsBanner banner = _slotMachine.GetMechanicsView<CustomFreeSpinsBanner>();
      // If no banner view exists, the coroutine ends here without waiting on the big-win text.
      if (banner == null)
      {
        yield break;
      }

      banner.ShowBanner(_model._currentSpinResultSummary._freeSpins, _slotMachine.WonMoreFreeSpins());

      // Polls once per frame until the big-win text releases the flow.
      while (_bigWin._isBlockingFlow)
      {
        yield return null;
      }
    }
  }

  #endregion

  #region Private

  /// <summary>
  /// Prefers the first clip in the reel spin manager's VORetrigger list, and returns as soon as
  /// that clip plays. Otherwise it falls back to the global retrigger VO, and only when the audio
  /// player has VO.
  /// </summary>
  private void PlayRetriggerVO()
  {
    if (ReelSpinManager.instance != null
      && ReelSpinManager.instance._audio != null
      && ReelSpinManager.instance._audio._sfxDict != null
      && ReelSpinManager.instance._audio._sfxDict.ContainsKey(ReelSpinSFX.VORetrigger)
      && ReelSpinManager.instance._audio._sfxDict[ReelSpinSFX.VORetrigger] != null
      && ReelSpinManager.instance._audio._sfxDict[ReelSpinSFX.VORetrigger].Count > 0)
    {
      FCSoundClip sfx = ReelSpinManager.instance._audio._sfxDict[ReelSpinSFX.VORetrigger][0];
      if (FCSoundClip.IsValid(sfx))
      {
        AudioPlayer.instance.PlaySoundEffect(sfx);
        return;
      }
    }

    if (!_audio.hasVO)
    {
      return;
    }

    TryPlaySound(_audio._globalVo._lights_VO_Retrigger);
  }

  private void PlayFreeGamesStartVO()
  {
    if (!_audio.hasVO)
    {
      return;
    }

    TryPlaySound(_audio._globalVo._freeGamesStartVO);
  }

  /// <summary>
  /// Skips clips that FCSoundClip.IsValid rejects, so an unassigned or invalid clip plays nothing.
  /// </summary>
  private void TryPlaySound(FCSoundClip clip)
  {
    if (FCSoundClip.IsValid(clip))
    {
      _audio.PlaySoundEffect(clip);
    }
  }

  /// <summary>
  /// The slot machine can supply a hook that turns off the default effect; when no hook is set, the
  /// default effect is created.
  /// </summary>
  private void TryCreateFreeSpinsEffect()
  {
    bool shouldUseDefaultFreeSpinsEffect = true;

    if (_slotMachine.ShouldUseDefaultFreeSpinsEffect != null)
    {
      shouldUseDefaultFreeSpinsEffect = _slotMachine.ShouldUseDefaultFreeSpinsEffect();
    }

    if (shouldUseDefaultFreeSpinsEffect)
    {
      _slotMachine.TryCreateFreeSpinsEffect();
    }
  }

  /// <summary>
  /// Example: with _numFreeSpins at 3, the minus, plus and max bet buttons are greyed. At 0, the
  /// slot machine restores the normal colours instead.
  /// </summary>
  private void UpdateUi()
  {
    if (_settings._hideInformationMessagesInFreeSpins)
    {
      _slotMachine._uiManagerSlotMachine.SetInformationMessagesAlpha(0.0f);
    }

    if (_model._numFreeSpins > 0)
    {
      // grey out bet buttons if in freespins, otherwise use normal colours
      _uiManager.SetBetMinusGrey(true);
      _uiManager.SetBetPlusGrey(true);
      _uiManager.SetMaxBetGrey(true);
    }
    else
    {
      _slotMachine.SetBetButtonsNormal();
    }
  }

  #endregion
}
