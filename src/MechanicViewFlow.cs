/*
 * Binds one named mechanics view to the flow. Init looks the view up by _mechanicViewName, and
 * ShouldRun delegates to that view. ReelsHaveStopped either awaits the view's coroutine or starts
 * it and returns at once, depending on _blocking, which also sets _blocksFlow.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MechanicViewFlow : FlowMechanics
{
  public bool _blocking;
  public string _mechanicViewName;
  private CustomMechanicsView _mechanicView;

  public override void Init(SlotMachineFlow flow)
  {
    base.Init(flow);
    _mechanicView = SlotMachine.instance.GetMechanicsView(_mechanicViewName);
  }

  public override bool _blocksFlow
  {
    get
    {
      return _blocking;
    }
  }

  public override bool ShouldRun()
  {
    return _mechanicView.ShouldRun();
  }

  public override IEnumerator ReelsHaveStopped()
  {
    if (_blocking)
    {
      yield return StartCoroutine(_mechanicView.RunView());
    }
    else
    {
      StartCoroutine(_mechanicView.RunView());
    }
  }
}
