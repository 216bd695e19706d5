/*
 * Lets the symbol stop animation view inspect the stopped reels, and blocks the flow on its
 * animation only when the view asks for a blocking one.
 */
using System.Collections;
using UnityEngine;

public class CustomSymbolStopAnimationFlow : FlowMechanics, IRequireSlotMachine {
    private CustomSymbolStopAnimation _mechanics;
    
    public SlotMachine _slotMachine {get; set;}

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomSymbolStopAnimation>();

        if (_mechanics == null) {
            FC.Debug.LogError("CustomSymbolStopAnimation: mechanics view not found.");
        }
    }

    public override bool ShouldRun() {
        // ShouldRun has a side effect: it calls OnReelsStopped on each check, and the flag that
        // call leaves behind decides whether ReelsHaveStopped runs.
        _mechanics.OnReelsStopped();

        return _mechanics._playBlockingAnimation;
    }

    public override IEnumerator ReelsHaveStopped()
    {
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
