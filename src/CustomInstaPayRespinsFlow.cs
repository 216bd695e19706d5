/*
 * Lets the insta-pay respins view decide whether a respin is due, then runs its respins inside
 * this flow step.
 */
using System.Collections;

public class CustomInstaPayRespinsFlow : FlowMechanics {
    private CustomInstaPayRespinsView _mechanicView;

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _mechanicView = SlotMachine.instance.GetMechanicsView<CustomInstaPayRespinsView>();
    }

    public override bool ShouldRun() {
        return _mechanicView.ShouldDoRespin(); 
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return _mechanicView.DoRespins();
    }
} 
