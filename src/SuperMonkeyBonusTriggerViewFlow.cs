/*
 * Passes the end-of-spin step to the SuperMonkeyBonusTriggerView singleton. It calls the view's
 * immediate reels-stopped handler, then awaits its blocking coroutine. No ShouldRun override
 * exists here, so the base class decides whether it runs.
 */
using System.Collections;
using UnityEngine;

public class SuperMonkeyBonusTriggerViewFlow : FlowMechanics, IRequireSlotMachine
{
  #region Dependencies

  public GameSettings _gameSettings { get; set; }
  public SlotMachine _slotMachine { get; set; }

  private SuperMonkeyBonusTriggerView _mechanics;

  #endregion

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _gameSettings = Core.Get<GameSettings>();
    _slotMachine = _flow._slotMachine;
    _mechanics = SuperMonkeyBonusTriggerView.instance;

    if(_mechanics == null)
    {
      FC.Debug.LogError("SuperMonkeyBonusTriggerView: mechanics view not found.");
    }
  }

  public override IEnumerator ReelsHaveStopped()
  {
    // The immediate handler runs first, before the blocking coroutine starts.
    _mechanics.OnReelsStopped();
    yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
  }
}
