/*
 * Runs a win streak that walks from reel _startReelId down towards _endReelId, placing a wild
 * stack on the current reel and locking it while each spin keeps the streak alive. Four model
 * events are hooked in spin order: OnBeforeFinalBoardGeneration chooses special or normal strips,
 * OnBeforeSpinResultsCalculation places the stack, rerolls lower reels that landed on the same
 * stop and restores the strip choice, OnPostProcessSpinResults grants one special spin, and
 * OnEndOfSpin locks the reel and steps down or resets. _wasSpecialReels carries the strip setting
 * from the first hook to the second. Reset unlocks all reels and raises OnReset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public sealed class CustomWinStreak : CustomMechanics {

    #region events
    public event Action OnReset;
    public event Action OnMechanicComplete;
    #endregion

    #region properties
    public bool _forceWild { get; private set; }
    public int _currentReel { get; private set; }
    public bool _freebie { get; private set; }

    public bool _useSpecialReelStrips = true;
    public bool _useWildStacks = true;
    public int _wildStackReelPos = 0;
    /// <summary>
    /// With these defaults Reset puts _currentReel at 4, so the first streak spin uses normal
    /// strips and no forced stack.
    /// </summary>
    public int _startReelId = 4;
    public int _endReelId = 1;

    public bool _debugLogging = false;

    private SymbolCollectionManagerModel _scmm { get { return _model._symbolCollectionManagerModel; } } // Shortcut
    #endregion

    // =============================================================
    // INIT
    // =============================================================
    override protected void Init() {
        base.Init();
        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
        _model.OnBeforeSpinResultsCalculation += OnBeforeSpinResultsCalculation;
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        _model.OnEndOfSpin += OnEndOfSpin;

        Reset();
    }

    override public void Unload() {
        base.Unload();
        _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
        _model.OnBeforeSpinResultsCalculation -= OnBeforeSpinResultsCalculation;
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        _model.OnEndOfSpin -= OnEndOfSpin;
        // Unload switches special strips off and clears locks so the machine is not left in streak
        // state.
        _scmm.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
        Reset();
    }

    // =============================================================
    // MODEL POSLING
    // =============================================================
    bool _wasSpecialReels;
    void OnBeforeFinalBoardGeneration() {
        if (_useSpecialReelStrips) {
            // Saved here and restored in OnBeforeSpinResultsCalculation, so the strip switch lasts
            // only for board generation.
            _wasSpecialReels = _scmm._useSpecialReels;
            // Special strips are used only after the streak has moved below the start reel.
            if (_currentReel < _startReelId) {
                _scmm.UseSpecialReels(true, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
            }
            else {
                _scmm.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
            }
        }
    }

    void OnBeforeSpinResultsCalculation() {
        if (_useWildStacks) {
            if (_currentReel < _startReelId) {
                // Forces the current reel to stop at _wildStackReelPos and regenerates its final
                // board symbols.
                _scmm.SetReelPositionAndGenerateFinalBoardSymbols(_currentReel, _wildStackReelPos);
                if (_debugLogging) Debug.LogError("CustomWinStreak: force wilds reel #" + _currentReel);
            }

            // Whether the stack was forced or landed naturally, every lower-indexed reel on the
            // same stop is rerolled so only the streak reel carries it. For example, with
            // _currentReel 3 and reels 0 and 2 on that stop, both are rerolled.
            if (_scmm._lastFinalBoardPositions[_currentReel] == _wildStackReelPos) {
                for (int i = 0; i < _currentReel; i++) {         // clearing room for the streak
                    if (_scmm._lastFinalBoardPositions[i] == _wildStackReelPos) {
                        _scmm.RerollReel(i, true);
                        if (_debugLogging) Debug.LogErrorFormat("CustomWinStreak: rerolling Wild Stack _currentReel: {3} on reel: {2} from pos: {0} to {1}", _wildStackReelPos, _scmm._lastFinalBoardPositions[i], i, _currentReel);
                    }
                }
            }
        }

        if (_useSpecialReelStrips) {
            if (_wasSpecialReels) {
                _scmm.UseSpecialReels(true, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
            }
            else {
                _scmm.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
            }
        }
    }

    void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board) {
        // With wild stacks on, the current reel must show the stack; then either a paying spin
        // above the end reel, or an unused free step, earns the special spin.
        if (!_useWildStacks || _scmm._lastFinalBoardPositions[_currentReel] == _wildStackReelPos) {
            if ((summary._totalPayout > 0 && _currentReel > _endReelId) || (_useWildStacks && !_freebie)) {
                // In edit reel mode the special strips and the stack position are applied again to
                // the reel.
                if (_useSpecialReelStrips && SlotMachine.instance._editReelMode) {
                    _scmm.UseSpecialReels(true, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
                    _scmm.SetReelPos(_currentReel, _wildStackReelPos, true);
                }
                // OnEndOfSpin reads this count to keep the streak going.
                summary._specialSpins = 1;
                if (_debugLogging) Debug.LogError("CustomWinStreak: special spins");
            }
        }
    }

    void OnEndOfSpin() {
        var summary = _model._currentSpinResultSummary;
        if (summary._specialSpins > 0) {
            if (_debugLogging) Debug.LogError("CustomWinStreak: lock reel #" + _currentReel);
            _scmm._lockedReels[_currentReel] = true;
            // With wild stacks, the first special spin only sets _freebie and keeps the same reel;
            // later ones step down. From reel 4 the first leaves _currentReel at 4, the next moves
            // it to 3.
            if (_useWildStacks && !_freebie) {
                _freebie = true;
            }
            else {
                _currentReel--;
            }
        }
        else {
            // Any spin without a special spin ends the streak; it counts as complete only when it
            // pays at the end reel.
            if (_currentReel == _endReelId && summary._totalPayout > 0) {
                if (OnMechanicComplete != null)
                    OnMechanicComplete();
                Debug.LogError("CustomWinStreak: complete");
            }
            Reset();
        }
    }

    private void Reset() {
        if (_debugLogging) Debug.LogError("CustomWinStreak: reset");
        _currentReel = _startReelId;
        _forceWild = false;
        _freebie = false;

        // OnEndOfSpin never fires if not used.
        if (_scmm != null && _scmm._lockedReels != null) {
            for (int i = 0, n = _scmm._lockedReels.Length; i < n; i++) {
                _scmm._lockedReels[i] = false;
            }
        }

        if (OnReset != null) OnReset();
    }
}
