/*
 * Runs the free-spin transition animation once a free-spin sequence has run out, and holds the
 * flow until the view's blocking coroutine ends.
 */
using System.Collections;
using UnityEngine;

public class CustomFreeSpinsTransitionAnimationFlow: FlowMechanics, IRequireSlotMachine
{
    private CustomFreeSpinsTransitionAnimation _mechanics;
    
    public SlotMachine _slotMachine {get; set;}

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomFreeSpinsTransitionAnimation>();

        if (_mechanics == null) {
            FC.Debug.LogError("CustomRespinsView: mechanics view not found.");
        }
    }

    public override bool ShouldRun() {
        // True only while in, or having won, free spins with free plus special spins at zero or
        // less. For example, 0 free and 0 special gives true, while 0 free and 2 special gives
        // false.
        if (_slotMachine._model._isFreeSpinningOrWonFreeSpins && _slotMachine._model._numFreeSpins + _slotMachine._model._numSpecialSpins <= 0) {
            return true;
        } else {
            return false;
        }
    }

    public override IEnumerator ReelsHaveStopped()
    {
        yield return StartCoroutine(_mechanics.OnReelsStoppedBlocking());
    }
}
