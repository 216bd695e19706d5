/*
 * Hands the end-of-spin step to the ReelHolderSonicMachine singleton, found in Init, which decides
 * whether to run and supplies the coroutine to wait on.
 */
using UnityEngine;
using System.Collections;

public class ReelHolderSonicMachineFlow : FlowMechanics, IRequireSlotMachine
{
  #region Dependencies

  public SlotMachine _slotMachine { get; set; }

  private ReelHolderSonicMachine _mechanics;

  #endregion

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _slotMachine = _flow._slotMachine;
    _mechanics = ReelHolderSonicMachine.instance;

    // Logs an error when the singleton is absent, and leaves _mechanics null.
    if (_mechanics == null)
    {
      FC.Debug.LogError("ReelHolderSonicMachine: mechanics view not found.");
    }
  }

  /// <summary>
  /// The decision to run rests entirely with the view.
  /// </summary>
  public override bool ShouldRun()
  {
    return _mechanics.ShouldRunView();
  }

  public override IEnumerator ReelsHaveStopped()
  {
    yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
  }
}
