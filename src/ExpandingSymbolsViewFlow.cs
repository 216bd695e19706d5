/*
 * Holds the flow after the reels stop until the expanding symbols view's blocking coroutine ends.
 * It runs on every spin, since it keeps the base ShouldRun.
 */
using System.Collections;
using UnityEngine;

public class ExpandingSymbolsViewFlow: FlowMechanics, IRequireSlotMachine
{
    private ExpandingSymbolsView _mechanics;
    
    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine {get; set;}
    public SlotMachineModel _model { get; set; }

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _model = _slotMachine._model;
        _mechanics = _slotMachine.GetMechanicsView<ExpandingSymbolsView>();
      
        if (_mechanics == null) {
            FC.Debug.LogError("ExpandingSymbolsView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
