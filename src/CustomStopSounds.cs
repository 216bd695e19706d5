/*
 * Plays one configured sound effect after a spin's payline results are calculated, if a result's
 * symbol matches an entry. Awake subscribes to the slot machine's result event and trims the array
 * to OnStopAndWin entries, the handler matches those entries against the results, and OnDestroy
 * unsubscribes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CustomStopSounds : MonoBehaviour {
    [Serializable]
    public class CustomStopSound {
        public SymbolValue _symbol;
        public FCSoundClip _sound;
        public SoundEvent _event;
        public bool _wholeReel;
        public bool _freeSpinsOnly;
        public List<int> _reels;

        /// <summary>
        /// Defaults to -1; Awake sorts each symbol's entries by this value.
        /// </summary>
        public int _count = -1;
    }

    public enum SoundEvent {
        OnReelStop,
        OnBounceBack,
        OnStopAndWin
    }

    public CustomStopSound[] _stopSounds;

    private SlotMachine _slotMachine;

    void Awake() {
        // Cached so OnDestroy removes the handler from the same instance it was added to.
        this._slotMachine = SlotMachine.instance;
        this._slotMachine.OnAfterSpinResultCalculation += this.OnAfterSpinResultCalculation;

        var stops = _stopSounds.Where(s => s._event != SoundEvent.OnStopAndWin).ToArray();

        var hiBonus = stops.Where(s => s._symbol == SymbolValue.Hi_Bonus).OrderBy(s => s._count).Select(s => s._sound).ToList();
        var hiScatter = stops.Where(s => s._symbol == SymbolValue.Hi_Scatter).OrderBy(s => s._count).Select(s => s._sound).ToList();
        var hiWild = stops.Where(s => s._symbol == SymbolValue.Hi_Wild).OrderBy(s => s._count).Select(s => s._sound).ToList();

        hiBonus = hiBonus.Count == 0 ? null : hiBonus;
        hiScatter = hiScatter.Count == 0 ? null : hiScatter;
        hiWild = hiWild.Count == 0 ? null : hiWild;

        FC.Debug.LogWarning("Custom Stop Sound functionality not supported, tell Dana");

        // After this, every remaining entry passes the handler's event check.
        _stopSounds = _stopSounds.Where(s => s._event == SoundEvent.OnStopAndWin).ToArray();
    }

    void OnDestroy() {
        this._slotMachine.OnAfterSpinResultCalculation -= this.OnAfterSpinResultCalculation;
    }

    void OnAfterSpinResultCalculation(List<PaylineResult> results, SpinResultSummary summary) {
        // With no results nothing can match, so nothing plays.
        if(results.Count == 0) {
            return;
        }

        FCSoundClip clip = null;

        // Each matching entry overwrites clip, so the last match in array order plays; break only
        // ends the scan of results for the current entry.
        for(int i = 0, iLen = this._stopSounds.Length; i < iLen; i++) {
            if(_stopSounds[i]._event != SoundEvent.OnStopAndWin) {
                continue;
            }

            for(int j = 0; j < results.Count; j++) {
                if(this._stopSounds[i]._symbol == results[j]._symbol) {
                    clip = this._stopSounds[i]._sound;
                    break;
                }
            }
        }

        if(clip != null) {
            AudioPlayer.instance.PlaySoundEffect(clip);
        }
    }
}
