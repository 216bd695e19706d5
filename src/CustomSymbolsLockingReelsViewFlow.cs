/*
 * Runs one of two steps of the symbol-locking reels view, chosen per instance by the serialized
 * Part setting. This lets the MaracasFly step and the Banner step sit in different places in the
 * flow.
 */
using System.Collections;
using UnityEngine;
using Sirenix.OdinInspector;

public class CustomSymbolsLockingReelsViewFlow: FlowMechanics, IRequireSlotMachine {
    private CustomSymbolsLockingReelsView _mechanics;

    public SlotMachine _slotMachine {get; set;}
    
    [SerializeField] private Settings _settings = new Settings();

    public enum Part { MaracasFly, Banner };
    [System.Serializable]
    public class Settings {
        public Part _part;
    }

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);
        _slotMachine = _flow._slotMachine;
        _mechanics = _slotMachine.GetMechanicsView<CustomSymbolsLockingReelsView>();

        if (_mechanics == null) {
            FC.Debug.LogError("CustomSymbolsLockingReelsView: mechanics view not found.");
        }
    }

    public override IEnumerator ReelsHaveStopped()
    {
        // Only the step matching _part runs; any other value yields nothing.
        if (_settings._part == Part.MaracasFly) {
            yield return StartCoroutine(_mechanics.OnReelsStopBlocking());
        }
        else if (_settings._part == Part.Banner) {
            yield return StartCoroutine(_mechanics.ShowBannerBlocking());
        }
    }
}
