/*
 * Awaits the SymbolLandAnimation found under the slot machine in Init, then clears the slot
 * machine's _triedToSpin flag when the last spin summary contains any win.
 */
using System;
using System.Collections;
using UnityEngine;

public class SymbolLandAnimationFlow : FlowMechanics, IRequireSlotMachine
{
  [Serializable]
  public class Settings
  {

  }

  public Settings _settings = new Settings();

  #region Dependencies

  public SlotMachine _slotMachine { get; set; }
  private SymbolLandAnimation _mechanics;

  #endregion

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _slotMachine = _flow._slotMachine;
    _mechanics = _slotMachine.GetComponentInChildren<SymbolLandAnimation>();

    if(_mechanics == null)
    {
      FC.Debug.LogError("SymbolLandAnimation: mechanics view not found.");
    }
  }

  public override IEnumerator ReelsHaveStopped()
  {
    yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    
    // Reads the last summary, which SlotMachineFlow sets before any mechanic runs; spins without a
    // win leave the flag unchanged.
    if(_slotMachine._lastSpinResultSummary._containsAnyWin)
    {
      _slotMachine._triedToSpin = false;
    }
  }
}
