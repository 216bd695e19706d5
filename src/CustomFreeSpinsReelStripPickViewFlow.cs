/*
 * When the current spin wins free spins, asks the model's reel-strip pick mechanic to determine
 * the picked symbol, then holds the flow until the pick view's reels-stopped sequence finishes.
 */
using System.Collections;
using UnityEngine;
using FC;

public class CustomFreeSpinsReelStripPickViewFlow : FlowMechanics, IRequireSlotMachine {
    private CustomFreeSpinsReelStripPickView _pickView;
    public SlotMachine _slotMachine {get; set;}
    public GameSettings _gameSettings { get; set; }
    public SlotMachineModel _model { get; set; }
    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _model = _slotMachine._model;
        _pickView = _slotMachine.GetMechanicsView<CustomFreeSpinsReelStripPickView>();

        if (_pickView == null) {
            FC.Debug.LogError("CustomSizedSymbolsView: mechanics view not found.");
        }
    }

    public override bool ShouldRun()
    {
        return _model._currentSpinResultSummary.WonFreeSpins();
    }

    public override IEnumerator ReelsHaveStopped() {
        var mech = _model.GetCustomMechanics<CustomFreeSpinsReelStripPick>();
        if (mech != null) {
            // The pick is determined before the view coroutine starts. If the mechanic is missing,
            // the view still runs after the error is logged.
            mech.DeterminePickedSymbol();
        } else {
            FC.Debug.LogError("Error: CustomFreeSpinsReelStripPick mechanics not found.");
        }

        yield return StartCoroutine(_pickView.OnReelsStopBlocking());
    }
} 
