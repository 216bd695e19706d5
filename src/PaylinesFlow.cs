/*
 * Shows the spin's payline results after the reels stop, wrapped by the slot machine's before and
 * after events. It records the payline start time on the flow, and Settings can suppress paylines
 * on free-spin triggers or retriggers. Because _blocksFlow is false, the flow is reported as
 * non-blocking.
 */
using UnityEngine;
using System;
using System.Collections;


public class PaylinesFlow : FlowMechanics, IRequireSlotMachine
{
  [Serializable]
  public class Settings
  {
    public bool _showOnWonFreeSpins = true;
    public bool _showOnRetriggerFreeSpins = true;
  }
  public Settings _settings = new Settings();

  #region Dependencies

  public GameSettings _gameSettings { get; set; }
  public SlotMachine _slotMachine { get; set; }
  public SlotMachineModel _model { get; set; }

  /// <summary>
  /// Reports this mechanic as non-blocking through _blocksFlow.
  /// </summary>
  public override bool _blocksFlow
  {
    get
    {
      return false;
    }
  }

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _gameSettings = Core.Get<GameSettings>();
    _slotMachine = _flow._slotMachine;
    _model = _slotMachine._model;
  }

  #endregion

  public override IEnumerator ReelsHaveStopped()
  {
    _slotMachine.EmitOnBeforeShowPaylineResults();
    yield return StartCoroutine(_slotMachine.EmitOnBeforeShowPaylineResultsBlocking());

    // ------------------------------------------------

    _flow._paylinesStartTime = Time.unscaledTime;

    // Each check can only clear the flag, so either setting being off hides the paylines for its
    // case.
    bool showPaylines = true;
    if (_slotMachine.WonFreeSpins())
    {
      if (!_settings._showOnWonFreeSpins)
      {
        showPaylines = false;
      }
    }
    if (_slotMachine.WonMoreFreeSpins())
    {
      if (!_settings._showOnRetriggerFreeSpins)
      {
        showPaylines = false;
      }
    }

    if (showPaylines)
    {
      _slotMachine.ShowCoinPile();

      bool playFirstSound = true;
      bool loopPayline = true;
      // When this flag is set, the first sound always plays and looping stops during free-spin VFX
      // or autospin. Otherwise, e.g. with _freeSpins at 5, the first sound is skipped, and looping
      // stops whenever the machine is in, or has won, free spins, or is autospinning.
      if (_gameSettings._isSegaOrAtlanta)
      {
        loopPayline = !(_slotMachine._inFreeSpinModeVfx || _slotMachine._isAutoSpinning);
      }
      else
      {
        playFirstSound = (_model._currentSpinResultSummary._freeSpins == 0);
        loopPayline = !(_slotMachine._inFreeSpinModeOrWonFreeSpins || _slotMachine._isAutoSpinning);
      }

      PaylineController.instance.ShowPaylineResults(_model._currentPaylineResults, false, loopPayline, playFirstSound);

      _slotMachine.EmitOnShowPaylineResults();
    }

    // ------------------------------------------------

    yield return StartCoroutine(_slotMachine.EmitOnAfterShowPaylineResultsBlocking());
  }
}
