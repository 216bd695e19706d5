/*
 * Asks the slot machine to check quest completion after each regular spin, meaning no special
 * spins are left and the machine is not in, and has not won, free spins. Under the gameplay
 * simulator the check is a non-blocking call, unless the debug tracker asks for the quest flow;
 * otherwise the flow waits on the blocking check.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class QuestsFlow : FlowMechanics, IRequireSlotMachine
{
  public const string BIG_WINS_AFTER_RAISE_BET_KEY = "bwarb";
  private const int BIG_WIN_ON_INCREASE_BET_LEVEL_REQUIRED = 2;

  [Serializable]
  public class Settings
  {
  }
  public Settings _settings = new Settings();

  #region State

  private bool _forceBigWin;

  #endregion

  #region Dependencies

  public SlotMachine _slotMachine { get; set; }

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);
    _slotMachine = _flow._slotMachine;
  }

  #endregion

  /// <summary>
  /// Returning true makes SlotMachineFlow start this mechanic under the simulator as well.
  /// </summary>
  public override bool _runDuringBankroll
  {
    get
    {
      return true;
    }
  }

  public override IEnumerator ReelsHaveStopped()
  {
    if (_slotMachine._model._numSpecialSpins == 0 && !_slotMachine._inFreeSpinModeOrWonFreeSpins)
    {
      // The simulator takes the immediate bankroll check unless DebugGameplayTracker.ShowQuestFlow
      // asks for the full blocking flow.
      if (_slotMachine._gameplaySimulator && !DebugGameplayTracker.ShowQuestFlow())
      {
        _slotMachine.EmitCheckQuestCompleteBankroll();
      }
      else
      {
        yield return StartCoroutine(_slotMachine.EmitCheckQuestCompleteBlocking());
      }
    }
  }
}
