/*
 * At the end of each board generation, except the mid-outcome phase, this may pick one symbol of a
 * configured symbol type and rewrite every cell of that type on the board to that one symbol. Each
 * rewritten cell is recorded in _triggeredPositions. Without server spins, a replacement needs a
 * random roll or the debug force, no respins this spin or last spin, a board with no win, and a
 * passing pre-check condition block. With server spins, the replacement comes from the current
 * server spin. Init builds the candidate symbols from the theme config and hooks the board event,
 * and Unload unhooks it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomAllSymbolTypeReplace : CustomMechanics {

    public SymbolType _typeToReplace;

    /// <summary>
    /// Every theme symbol whose type equals _typeToReplace, filled once in Init; one of these is
    /// drawn uniformly when a local trigger passes.
    /// </summary>
    private List<Symbol> _symbolsValuesOfReplacementType;

    /// <summary>
    /// Compared against UnityEngine.Random.value, so 0 disables the random roll and 0.25 passes
    /// about one eligible spin in four.
    /// </summary>
    public float _triggerChance;

    public ReelSpinConditionBlock _preCheckReelSpinConditionBlock;

    /// <summary>
    /// Cells rewritten on the latest board, as (reel, row) pairs; cleared at the start of each
    /// handled generation.
    /// </summary>
    [HideInInspector] public List<SymbolPosition> _triggeredPositions;

    /// <summary>
    /// Null when this spin has no replacement; the server-mode debug button forces spins until this
    /// is non-null.
    /// </summary>
    [HideInInspector] public Symbol _currentReplacement;

    private CustomRespins _respins;
    /// <summary>
    /// Armed by the debug button and cleared only when a replacement is actually chosen, so it
    /// stays armed through spins that are skipped for a win, a respin or a failed pre-check.
    /// </summary>
    private bool _forceTrigger;

    protected override void Init() {
        base.Init();
        _symbolsValuesOfReplacementType = new List<Symbol>();
        var symbolValues = SlotMachine.instance._themeConfig.GetSymbols();
        for (int j = 0, c = symbolValues.Length; j < c; ++j) {
            var symbolType = Symbol.GetSymbolType(symbolValues[j]._value);

            if (_typeToReplace == symbolType) {
                _symbolsValuesOfReplacementType.Add(symbolValues[j]);
            }
        }
        _triggeredPositions = new List<SymbolPosition>();
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        _respins = _model.GetCustomMechanics<CustomRespins>();
    }

    public override void Unload() {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {
        buttons.Add(debug.AddButton("Fruit Fall", () => {
            if (!ServerSpinsManager.UseServerSpins) {
                _forceTrigger = true;
            } else {
                h.ForceCustom(() => _currentReplacement != null);
            }
        }));
    }

    private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase) {
        // The mid-outcome phase is ignored, so the positions and replacement from the earlier
        // phase are kept.
        if (phase == BoardGenerationPhase.MidOutcome) {
            return;
        }
        _triggeredPositions.Clear();
        _currentReplacement = null;

        if (!ServerSpinsManager.UseServerSpins) {
            var spinResults = _model.GetSpinResults(board);
            var summary = _model.GenerateSpinResultsSummary(spinType, spinResults, board);

            // No replacement happens during respins or on the spin right after they end.
            if (_respins._active || _respins._activeLastSpin) {
                return;
            }
            if (_forceTrigger || UnityEngine.Random.value < _triggerChance) {

                // Winning boards are excluded even when forced; the force then carries over to a
                // later spin.
                if (summary._containsAnyWin) {
                    return;
                }

                var spinResultsFull = _model.GetSpinResults(board);
                var fullSpinData = new FullSpinData(summary, spinResultsFull, board);

                // The pre-check block is evaluated on the unmodified board; only a pass picks a
                // symbol and disarms the force.
                if (ReelSpinManager.instance.CheckSingleConditionBlock(_preCheckReelSpinConditionBlock, fullSpinData)) {
                    _currentReplacement = _symbolsValuesOfReplacementType[UnityEngine.Random.Range(0, _symbolsValuesOfReplacementType.Count)];
                    _forceTrigger = false;
                }
            }
        } else {
            var v = ServerSpinsManager.GetCurrentSpin()._allSymbolTypeReplace;
            // None from the server means no replacement this spin.
            if (v != SymbolValue.None) {
                _currentReplacement = _model._symbolCollectionManagerModel.GetSymbol(v);
            }
        }

        if (_currentReplacement != null) {
            for (int i = 0, c = board.Length; i < c; ++i) {
                for (int j = 0, cj = board[i].Length; j < cj; ++j) {
                    var sd = board[i][j];
                    var symbolType = Symbol.GetSymbolType(sd._symbolValue);

                    // The board is changed in place, so later consumers see the replacement. Cells
                    // that already show the chosen symbol are not rewritten or recorded: with
                    // chosen symbol X and matching-type cells X, Y, only Y is replaced and only
                    // one position is added.
                    if (_typeToReplace == symbolType) {
                        if (board[i][j]._symbolValue != _currentReplacement._value) {
                            board[i][j] = new SymbolSpriteData(_currentReplacement, false);
                            _triggeredPositions.Add(new SymbolPosition(i, j));
                        }
                    }
                }
            }
        }
    }
}
