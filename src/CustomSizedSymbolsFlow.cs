/*
 * Defers to the custom sized symbols view: the view's ShouldRunView decides whether the step runs,
 * and its blocking coroutine holds the flow until it finishes.
 */
using System.Collections;
using UnityEngine;
using FC;

public class CustomSizedSymbolsFlow : FlowMechanics, IRequireSlotMachine {
    private CustomSizedSymbolsView _sizedSymbols;

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine {get; set;}
    public SlotMachineModel _model { get; set; }

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _model = _slotMachine._model;
        _sizedSymbols = _slotMachine.GetMechanicsView<CustomSizedSymbolsView>();

        if (_sizedSymbols == null) {
            FC.Debug.LogError("CustomSizedSymbolsView: mechanics view not found.");
        }
    }

    public override bool ShouldRun() {
        return _sizedSymbols.ShouldRunView();
    }

    public override IEnumerator ReelsHaveStopped() {
        yield return StartCoroutine(_sizedSymbols.OnReelsStopBlocking());
    }
} 
