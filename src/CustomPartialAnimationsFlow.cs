/*
 * Hands the reels-stopped step to the partial symbol animation manager. The manager decides
 * through ShouldRunView whether it runs, and its blocking coroutine holds the flow until it ends.
 */
using System.Collections;
using UnityEngine;

public class CustomPartialAnimationsFlow: FlowMechanics, IRequireSlotMachine
{
    private CustomPartialSymbolAnimationManager _mechanics;
    
    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine {get; set;}

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomPartialSymbolAnimationManager>();
        if (_mechanics == null) {
            FC.Debug.LogError("CustomPartialAnimationsFlow: mechanics view not found.");
        }
    }

    public override bool ShouldRun() {
        return _mechanics.ShouldRunView();
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
    }
}
