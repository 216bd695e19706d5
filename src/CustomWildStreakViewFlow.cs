/*
 * Waits, after the reels stop, on the custom wild streak view's coroutine. It runs on every spin,
 * since it keeps the base ShouldRun.
 */
using System.Collections;

public class CustomWildStreakViewFlow : FlowMechanics, IRequireSlotMachine {
    private CustomWildStreakView _mechanics;

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine {get; set;}
    
    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomWildStreakView>();

        if (_mechanics == null) {
            FC.Debug.LogError("CustomWildStreakView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_mechanics.OnReelsHaveStopped());
    }
}
