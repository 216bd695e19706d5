/*
 * Passes the end-of-spin step to the SuperMonkeyBallFruitFall mechanics view found in Init: the
 * view decides whether to run, and its blocking reels-stop coroutine is awaited.
 */
using System.Collections;
using UnityEngine;

public class SuperMonkeyBallFruitFallFlow : FlowMechanics, IRequireSlotMachine
{
  #region Dependencies

  public GameSettings _gameSettings { get; set; }
  public SlotMachine _slotMachine { get; set; }

  private SuperMonkeyBallFruitFall _mechanics;

  #endregion

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);

    _gameSettings = Core.Get<GameSettings>();
    _slotMachine = _flow._slotMachine;
    _mechanics = _slotMachine.GetMechanicsView<SuperMonkeyBallFruitFall>();

    if(_mechanics == null)
    {
      FC.Debug.LogError("SuperMonkeyBallFruitFall: mechanics view not found.");
    }
  }

  public override bool ShouldRun()
  {
    // The decision to run rests with the view's ShoudlRunView.
    return _mechanics.ShoudlRunView();
  }

  public override IEnumerator ReelsHaveStopped()
  {
    yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
  }
}
