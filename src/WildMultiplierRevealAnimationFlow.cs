/*
 * Runs the WildMultiplierRevealAnimation view inside the slot machine flow: Init finds the view on
 * the flow's slot machine, ShouldRun defers to it, and after the reels stop the flow waits for the
 * view's blocking coroutine.
 */
using System.Collections;
using Debug = ZENLANIX.Debug;

/// <summary>
/// Flow Mechanics used to run the WildMultiplierRevealAnimation implemenation.
/// </summary>
public class WildMultiplierRevealAnimationFlow : FlowMechanics, IRequireSlotMachine {

    private WildMultiplierRevealAnimation _mechanics;

    public SlotMachine _slotMachine { get; set; }

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<WildMultiplierRevealAnimation>();
        // Only logged, so the view must exist before ShouldRun or ReelsHaveStopped is called.
        if (_mechanics == null) {
            Debug.LogError("WildMultiplierRevealAnimationFlow: mechanics view not found.");
        }
    }

    public override bool ShouldRun() {
        return _mechanics.ShouldRunView();
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
