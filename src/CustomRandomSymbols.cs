/*
 * Turns some board cells into _randomSymbol after a board is generated. With server spins it
 * replaces the positions listed in the current server spin. Otherwise it triggers when reel index
 * 2 is covered with _randomSymbol and then replaces random cells on the reels to either side of
 * it. Each replacement is recorded in _changedSymbols as an old/new pair in a per-reel grid
 * rebuilt every spin. The protected virtual steps let subclasses change the trigger, placement and
 * animation handling.
 */
using UnityEngine;

public class CustomRandomSymbols : CustomMechanics {
    public static string SUMMARY_KEY = "CRSchangedSymbols";
    public class ChangedSymbol {
        public SymbolValue _oldValue;
        public SymbolValue _newValue;

        public ChangedSymbol(SymbolValue oldVal, SymbolValue newVal) {
            _oldValue = oldVal;
            _newValue = newVal;
        }
    }

    public bool _checkForTriggeredSymbols;
    public SymbolValue _randomSymbol = SymbolValue.Hi_Wild;

    public ChangedSymbol[][] _changedSymbols { get; private set; }

    protected override void Init() {
        _triggered = false;
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
        _model.OnEndOfSpin += OnEndOfSpin;
    }

    private void OnEndOfSpin() {
    }

    public override void Unload() {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        _model.OnEndOfSpin -= OnEndOfSpin;
    }

    private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase) {
        // Runs first so _changedSymbols is fresh and _triggered is false before either branch.
        InitResults();

        if (ServerSpinsManager.UseServerSpins) {
            if (_checkForTriggeredSymbols) {
                FindTriggeringSymbols(board);
            }
            ServerSpin serverDataState = ServerSpinsManager.GetCurrentSpin();
            SymbolPosition[] positions = serverDataState._changedSymbols;
            // A null list counts as no changes.
            int len = positions != null ? positions.Length : 0;
            if (len > 0) {
                _triggered = true;

                for (int i = 0; i < len; i++) {
                    SymbolPosition pos = positions[i];
                    ReplaceSymbolAtPosition(board, pos._reel, pos._position);
                }

                DisableAnimations(board);
            }
        } else {
            _triggered = CheckIfTriggered(board);
            if (_triggered) {
                PlaceRandomSymbols(board);
                DisableAnimations(board);
            }
        }
    }

    protected virtual void InitResults() {
        _triggered = false;
        _changedSymbols = new ChangedSymbol[_model._reelsConfig._NumReels][];
        for (int i = 0; i < _model._reelsConfig._NumReels; i++) {            
            // Sized by each reel's visible count so [reel][pos] matches the board indexes.
            _changedSymbols[i] = new ChangedSymbol[_model._reelsConfig._Reels[i]._NumSymbolsVisible];
        }
    }

    protected virtual bool CheckIfTriggered(SymbolSpriteData[][] board) {
        // Reel index 2 is the reel tested.
        return SymbolCollectionManagerModel.BoardReelIsCoveredWithSymbol(board, 2, _randomSymbol);
    }

    protected virtual void FindTriggeringSymbols(SymbolSpriteData[][] board) { }

    protected virtual void DisableAnimations(SymbolSpriteData[][] board) {
        for (int i = 0; i < _model._reelsConfig._NumReels; i++) {
            for (int j = 0; j < _model._reelsConfig._Reels[i]._NumSymbolsVisible; j++) {
                // Hi_Wild cells on every reel except index 2 lose their animation, static and
                // tall-symbol prefabs; the test uses Hi_Wild rather than _randomSymbol.
                if (i != 2 && (board[i][j]._symbolValue == SymbolValue.Hi_Wild)) {
                    board[i][j]._symbolAnimationPrefab = null;
                    board[i][j]._symbolStaticPrefab = null;
                    board[i][j]._dynamicHeightTallSymbols = null;
                }
            }
        }
    }

    protected virtual void PlaceRandomSymbols(SymbolSpriteData[][] board) {
        // The same count applies to both sides, e.g. 2 gives four replacements in total.
        int randomCount = GetNumToReplaceOnSide();
        for (int i = 0; i < 2; i++) {
            // left hand side / right hand side
            int sideStart = i == 0 ? 0 : 3;
            // sideEnd is passed to NextRandomInRange, which hands end - 1 to the generator.
            int sideEnd = i == 0 ? 2 : 5;

            for (int j = 0; j < randomCount; j++) {
                // getting random reel
                bool found = false;
                int errorBreakCheck = 0;
                while (!found) {
                    int reel = NextRandomInRange(sideStart, sideEnd);
                    int numSymbols = _model._reelsConfig._Reels[reel]._NumSymbolsVisible;
                    int pos = NextRandomInRange(0, numSymbols);
                    SymbolValue symbol = board[reel][pos]._symbolValue;
                    // Scatters and cells already changed this spin are skipped. After 100 misses
                    // this replacement is dropped, and the error is logged unless the simulator is
                    // running.
                    if (symbol != SymbolValue.Hi_Scatter && _changedSymbols[reel][pos] == null) {
                        ReplaceSymbolAtPosition(board, reel, pos);
                        found = true;
                    } else {
                        errorBreakCheck++;
                        if (errorBreakCheck >= 100) {
                            if (!SlotMachine.instance._simulatorRunning) {
                                ZENLANIX.Debug.LogError("Couldn't find good position to place random symbol.");
                            }
                            break;
                        }
                        continue;
                    }
                }
            }
        }
    }

    protected void ReplaceSymbolAtPosition(SymbolSpriteData[][] board, int reel, int pos) {
        SymbolValue oldValue = board[reel][pos]._symbolValue;
        // The old value is read before the overwrite; only the value and the custom-animation flag
        // change, and the rest of the cell data stays.
        _changedSymbols[reel][pos] = new ChangedSymbol(oldValue, _randomSymbol);
        board[reel][pos]._symbolValue = _randomSymbol;
        board[reel][pos]._useCustomAnimationForSprite = false;
    }

    private int GetNumToReplaceOnSide() {
        int randomCount = 0;
        // Free spins (a nonzero _numFreeSpins) give 3 with probability 0.3, else 2. The base game
        // gives 2 with probability 0.3, else 1.
        bool inFreeSpins = _model._numFreeSpins != 0;
        float random = Random.value;
        if (inFreeSpins) {
            if (random <= 0.3f) {
                randomCount = 3;
            } else {
                randomCount = 2;
            }
        } else {
            if (random <= 0.3f) {
                randomCount = 2;
            } else {
                randomCount = 1;
            }
        }

        return randomCount;
    }

    protected int NextRandomInRange(int start, int end) {
        return (int)_brain._secureRnd.Range(start, end - 1);
    }
}
