/*
 * Once the reels stop, this flow step hands control to CustomWildStreakView's blocking coroutine
 * and waits for it to finish. Init must run first: it resolves that view from the slot machine and
 * logs an error if none is found.
 */
using UnityEngine;
using System.Collections;

public class CustomWildStreakBannerFlow : FlowMechanics, IRequireSlotMachine {

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }

    private CustomWildStreakView _mechanics;

    override public void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;

        _mechanics = _slotMachine.GetMechanicsView<CustomWildStreakView>();
        if (_mechanics == null) FC.Debug.LogError("CustomWildStreakView: mechanics view not found.");
    }

    override public IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_mechanics.OnBeforeSpinReelsBlocking());
    }
}
