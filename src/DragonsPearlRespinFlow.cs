/*
 * Runs the dragon's pearl respins after the reels stop whenever the view reports that a respin is
 * due. It never runs in the gameplay simulator.
 */
using System.Collections;

public class DragonsPearlRespinFlow : FlowMechanics {
    private DragonsPearlMechanicView _mechanicView;

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _mechanicView = SlotMachine.instance.GetMechanicsView<DragonsPearlMechanicView>();
    }

    public override bool ShouldRun() {
        // Simulated play skips the respins entirely, before the view is asked.
        if (SlotMachine.instance._gameplaySimulator) {
            return false;
        }

        return _mechanicView.ShouldDoRespin(); 
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return _mechanicView.DoRespins();
    }
} 
