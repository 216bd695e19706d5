/*
 * Defers both the run decision and the blocking reels-stopped sequence to the locked-reel symbol
 * swap view found on the slot machine.
 */
using System.Collections;
using UnityEngine;

public class CustomLockedReelSymbolSwapViewFlow: FlowMechanics, IRequireSlotMachine
{
    private CustomLockedReelSymbolSwapView _mechanics;
    
    public SlotMachine _slotMachine {get; set;}

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomLockedReelSymbolSwapView>();

        if (_mechanics == null) {
            FC.Debug.LogError("CustomLockedReelSymbolSwapView: mechanics view not found.");
        }
    }

    public override bool ShouldRun() {
        // The view alone decides whether this step runs for the current spin.
        return _mechanics.ShouldRunView();
    }

    public override IEnumerator ReelsHaveStopped()
    {
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
