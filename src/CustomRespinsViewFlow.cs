/*
 * Drives the respins view after the reels stop. It also exposes the view model's started and ended
 * respin flags, which FreeSpinsEndFlow reads to send respin tracking.
 */
using System.Collections;

public class CustomRespinsViewFlow : FlowMechanics, IRequireSlotMachine {
    private CustomRespinsView _mechanics;

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine {get; set;}
    
    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomRespinsView>();

        if (_mechanics == null) {
            FC.Debug.LogError("CustomRespinsView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped() {
        // The view's synchronous stop handling runs first, then the flow waits on its coroutine.
        _mechanics.OnReelsStopped();
        yield return StartCoroutine(_mechanics.OnReelsHaveStopped());
    }

    public bool EndedRespins() {
        return _mechanics._model._endedRespins;
    }

    public bool StartedRespins() {
        return _mechanics._model._startedRespins;
    }
}
