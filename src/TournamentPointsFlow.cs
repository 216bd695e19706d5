/*
 * Sends the current spin's tournament points to the tournament view, only while betting in a
 * tournament. It also runs under the gameplay simulator, because _runDuringBankroll is true.
 */
using UnityEngine;
using System.Collections;

public class TournamentPointsFlow : FlowMechanics, IRequireSlotMachine
{
  public override bool _runDuringBankroll
  {
    get
    {
      return true;
    }
  }

  #region Dependencies

  public SlotMachine _slotMachine { get; set; }
  public SlotMachineModel _model { get; set; }

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _slotMachine = _flow._slotMachine;
    _model = _slotMachine._model;
  }

  #endregion

  public override bool ShouldRun()
  {
    return TournamentDataManager.instance.IsBettingInTournament(false);
  }

  public override IEnumerator ReelsHaveStopped()
  {
    SpinResultSummary summary = _model._currentSpinResultSummary;
    
    double points = summary._tournamentPoints;

    // Points of zero or below add nothing to the view.
    if (points > 0)
    {
      TournamentDataManager.instance.AddPointsToView(points);
    }

    // Finishes after one yielded frame.
    yield return 1;
  }
}
