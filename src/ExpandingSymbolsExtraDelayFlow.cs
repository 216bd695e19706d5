/*
 * Adds a pause after the reels stop when a spin both is a big win and has triggered the expanding
 * symbols view.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class ExpandingSymbolsExtraDelayFlow: FlowMechanics, IRequireSlotMachine
{
    private ExpandingSymbolsView _mechanics;
    
    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine {get; set;}
    public SlotMachineModel _model { get; set; }

    [System.Serializable]
    public class Settings {
        /// <summary>
        /// Length of that pause in seconds, 2 by default.
        /// </summary>
        public float _bigWinDelayOnExpand = 2f;
    }

    [SerializeField] private Settings _settings = new Settings();

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _model = _slotMachine._model;
        _mechanics = _slotMachine.GetMechanicsView<ExpandingSymbolsView>();

        if (_mechanics == null) {
            FC.Debug.LogError("ExpandingSymbolsView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped()
    {
        // Both conditions must hold. For example, a big win without an expansion, or an expansion
        // without a big win, passes straight through.
        if (_slotMachine._model._gotBigWin && _mechanics._triggered) {
            yield return new WaitForSeconds(_settings._bigWinDelayOnExpand);
        }
    }
}
