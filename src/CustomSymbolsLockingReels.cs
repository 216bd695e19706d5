/*
 * Counts a collectible symbol across consecutive free spins. As the running total passes three
 * thresholds, it locks the reels at indices 4, 3 and 2 and fills them with a replacement symbol.
 * After each final board generation the last result becomes _prevResult; on a free spin, the reels
 * earned by the previous total are overwritten, then this board's collectibles are added. At end
 * of spin the lock flags are written to the symbol collection model, or all cleared when no free
 * spins remain or were won.
 */
using System;
using System.Collections.Generic;

using Sirenix.OdinInspector;
using UnityEngine;

public sealed class CustomSymbolsLockingReels : CustomMechanics {
    public SymbolValue _collectibleSymbol;
    public SymbolValue _symbolToSwapTo;

    [Serializable]
    public class Result {
        public Result() {
            _symbolsPositions = new List<SymbolPosition>();
        }
        public int _numSymbols { get; set; }
        public int _symbolsThisSpin { get; set; }
        public List<SymbolPosition> _symbolsPositions { get; set; }

        public bool _lockReel5 { get; set; }
        public bool _lockReel4 { get; set; }
        public bool _lockReel3 { get; set; }
    }

    public Result _result { get; private set; }
    public Result _prevResult { get; private set; }

    public Symbol _replacementSymbol { get; private set; }

    /// <summary>
    /// Running-total thresholds for locking reel indices 4, 3 and 2 respectively.
    /// </summary>
    public int _reel5LockSymbolCount = 9;
    public int _reel4LockSymbolCount = 15;
    public int _reel3LockSymbolCount = 30;

    private SymbolCollectionManagerModel _scmm;

    protected override void Init() {
        base.Init();

        _scmm = _model._symbolCollectionManagerModel;

        _result = new Result();
        _prevResult = new Result();
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
        _model.OnEndOfSpin += OnEndOfSpin;

        _replacementSymbol = _model._symbolCollectionManagerModel.GetSymbolForSymbolId(_symbolToSwapTo);
    }

    public override void Unload() {
        // Clears every lock flag so no reel stays locked after unloading.
        for (int i = 0, cnt = _scmm._lockedReels.Length; i < cnt; ++i) {
            _scmm._lockedReels[i] = false;
        }

        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        _model.OnEndOfSpin -= OnEndOfSpin;
    }

    private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase) {
        if (phase != BoardGenerationPhase.Final) {
            return;
        }

        // A fresh Result is made even on non-free spins, so the total restarts from zero outside
        // free spins.
        _prevResult = _result;
        _result = new Result();

        if (spinType != SlotMachineModel.SpinType.FreeSpin) {
            return;
        }

        // Uses the previous total, so a reel is swapped from the spin after its threshold is
        // reached. With the defaults, a total of 9 fills reel index 4 with the replacement symbol
        // on the next free spin.
        if (_prevResult._numSymbols >= _reel5LockSymbolCount) {
            _result._lockReel5 = true;
            SwapSymbolsOnReel(board, 4, _replacementSymbol);
        }
        if (_prevResult._numSymbols >= _reel4LockSymbolCount) {
            _result._lockReel4 = true;
            SwapSymbolsOnReel(board, 3, _replacementSymbol);
        }
        if (_prevResult._numSymbols >= _reel3LockSymbolCount) {
            _result._lockReel3 = true;
            SwapSymbolsOnReel(board, 2, _replacementSymbol);
        }

        // Collectibles are counted after the swap, so locked reels add to the total only if the
        // replacement is the collectible.
        _result._symbolsPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_collectibleSymbol, board);
        _result._symbolsThisSpin = _result._symbolsPositions.Count;
        _result._numSymbols = _prevResult._numSymbols + _result._symbolsThisSpin;
    }

    private void OnEndOfSpin() {
        // Unlocks all three reels once no free spins remain and this spin awarded none.
        if (_model._numFreeSpins == 0 && _model._currentSpinResultSummary._freeSpins == 0) {
            _scmm._lockedReels[4] = false;
            _scmm._lockedReels[3] = false;
            _scmm._lockedReels[2] = false;
            return;
        }

        if (_result._numSymbols >= _reel5LockSymbolCount) {
            _scmm._lockedReels[4] = true;
        }
        if (_result._numSymbols >= _reel4LockSymbolCount) {
            _scmm._lockedReels[3] = true;
        }
        if (_result._numSymbols >= _reel3LockSymbolCount) {
            _scmm._lockedReels[2] = true;
        }
    }

    private void SwapSymbolsOnReel(SymbolSpriteData[][] board, int reel, Symbol replacementSymbol) {
        for (int i = 0, cnt = board[reel].Length; i < cnt; ++i) {
            // Each cell gets its own SymbolSpriteData rather than sharing one instance.
            board[reel][i] = new SymbolSpriteData(replacementSymbol);
        }
    }

    /// <summary>
    /// Fraction of the band between the last passed threshold and the next one. With the defaults
    /// 9, 15 and 30, a total of 12 gives (12-9)/(15-9) = 0.5, 20 gives 5/15 ≈ 0.33, and 30 or more
    /// gives 1.
    /// </summary>
    public float _progressPercent {
        get {
            if (_result._numSymbols >= _reel3LockSymbolCount) {
                return 1;
            }
            if (_result._numSymbols >= _reel4LockSymbolCount) {
                return Mathf.Clamp01((float)(_result._numSymbols - _reel4LockSymbolCount) / (float)(_reel3LockSymbolCount - _reel4LockSymbolCount));
            }
            if (_result._numSymbols >= _reel5LockSymbolCount) {
                return Mathf.Clamp01((float)(_result._numSymbols - _reel5LockSymbolCount) / (float)(_reel4LockSymbolCount - _reel5LockSymbolCount));
            }
            return Mathf.Clamp01((float)_result._numSymbols / (float)(_reel5LockSymbolCount));
        }
    }

    public bool _lockedAnyReelThisSpin {
        get {
            return (_lockedReel5ThisSpin || _lockedReel4ThisSpin || _lockedReel3ThisSpin);
        }
    }

    /// <summary>
    /// True only on the spin where the total first crosses the threshold, e.g. a previous total of
    /// 7 and a current total of 10 for the default 9.
    /// </summary>
    public bool _lockedReel5ThisSpin {
        get {
            if (_result._numSymbols >= _reel5LockSymbolCount && _prevResult._numSymbols < _reel5LockSymbolCount) {
                return true;
            }
            return false;
        }
    }
    public bool _lockedReel4ThisSpin {
        get {
            if (_result._numSymbols >= _reel4LockSymbolCount && _prevResult._numSymbols < _reel4LockSymbolCount) {
                return true;
            }
            return false;
        }
    }
    public bool _lockedReel3ThisSpin {
        get {
            if (_result._numSymbols >= _reel3LockSymbolCount && _prevResult._numSymbols < _reel3LockSymbolCount) {
                return true;
            }
            return false;
        }
    }
}
