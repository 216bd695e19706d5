/*
 * After each board generation, may shift the whole board one reel toward one edge and fill the
 * emptied edge reel with new symbols. With server spins, the removed reel and new symbols come
 * from the server and are applied without checks. Otherwise a pre-condition block and a percent
 * chance gate the shift, a weighted shuffle bag picks the removed reel, and the result is kept
 * only if a post-condition block passes on recomputed results. A debug button sets _forceTrigger,
 * which bypasses the chance and both condition checks. _triggered is cleared on every generation
 * and read by CustomReelShiftView.
 */
using FC;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CustomReelShift : CustomMechanics {
    public ReelSpinConditionBlock _preMechanicCheck;
    public ReelSpinConditionBlock _postConditionBlock;
    public float _percentChance;
    /// <summary>
    /// Weight per reel index; reels with zero or negative weight never enter the bag, and
    /// GetShiftedBoard supports only indices 0 and 4.
    /// </summary>
    public int[] _eachReelWeight;
    public CustomReelShiftReplacementType _reelReplacementType;
    public SymbolValue[] _randomReelReplacementSymbols;

    /// <summary>
    /// Seeded with the model's Mersenne Twister so reel picks follow the game's random stream.
    /// </summary>
    private URandom.ShuffleBagCollection<int> _reelToShiftShuffleBag;
    private int _triggeredReel;
    private SymbolSpriteData[] _triggeredReplacementSymbols;
    /// <summary>
    /// Cleared only when a shift is applied on the non-server path after passing, or bypassing, the
    /// post-condition.
    /// </summary>
    private bool _forceTrigger = false;

    protected override void Init () {
        base.Init();

        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        NPack.MersenneTwister r = _model._brain._rnd._rand;
        _reelToShiftShuffleBag = new URandom.ShuffleBagCollection<int>(r);
        for (int i = 0; i < _eachReelWeight.Length; ++i) {
            int weight = _eachReelWeight[i];
            if (weight > 0) {
                _reelToShiftShuffleBag.Add(i, weight);
            }
        }
    }

    public override void Unload () {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public void AddDebugButtons (OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {

        buttons.Add(debug.AddButton("Reel Shift", delegate () {
            this._forceTrigger = true;
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }


    private void OnAfterBoardGeneration (SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase) {
        // Reset first so a trigger from the previous generation does not carry over.
        _triggered = false;

        int randomReelToRemove = -1;

        if (ServerSpinsManager.UseServerSpins) {
            var serverSpin = ServerSpinsManager.GetCurrentSpin();

            // A server spin without new reel symbols means no shift, unless a debug force lets the
            // local logic below run.
            if (serverSpin._reelShiftNewReelSymbols != null && serverSpin._reelShiftNewReelSymbols.Length > 0) {
                randomReelToRemove = serverSpin._reelShiftRemovedReel;

                int newReelToOutput = -1;
                SymbolSpriteData[][] shiftedBoard = GetShiftedBoard(board, randomReelToRemove, out newReelToOutput);

                for (int i = 0, numReels = board.Length; i < numReels; i++) {
                    if (i == newReelToOutput) {
                        // The new reel's length comes from the server data, not from the reel
                        // configuration.
                        shiftedBoard[i] = new SymbolSpriteData[serverSpin._reelShiftNewReelSymbols.Length];
                        for (int j = 0; j < shiftedBoard[i].Length; j++) {
                            shiftedBoard[i][j] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(serverSpin._reelShiftNewReelSymbols[j]), false);
                        }
                    }

                    // Rows are copied into the caller's array because only changes to its elements
                    // reach the caller.
                    board[i] = shiftedBoard[i];
                }

                _triggered = true;
                return;
            } else if (!_forceTrigger) {
                return;
            }
        }

        List<PaylineResult> results = _model.GetSpinResults(board);
        SpinResultSummary resultSummary = _model.GenerateSpinResultsSummary(spinType, results, board);
        FullSpinData fullSpinData = new FullSpinData(resultSummary, results, board);

        // && binds tighter than ||, so this is (pre-check and chance) or forced; with
        // _percentChance 0.25 roughly one in four spins passing the pre-check shift.
        if (ReelSpinManager.instance.CheckSingleConditionBlock(_preMechanicCheck, fullSpinData) && UnityEngine.Random.value < _percentChance || _forceTrigger) {
            randomReelToRemove = _reelToShiftShuffleBag.Next();

            int newReelToOutput = -1;
            SymbolSpriteData[][] shiftedBoard = GetShiftedBoard(board, randomReelToRemove, out newReelToOutput);

            // -1 means the picked reel is not an edge reel GetShiftedBoard supports, so nothing
            // changes.
            if (newReelToOutput != -1) {
                SymbolSpriteData[] newReelSymbols = new SymbolSpriteData[_model._reelsConfig._Reels[newReelToOutput]._NumSymbolsVisible];
                List<SymbolValue> usedSymbols = new List<SymbolValue>();

                switch (_reelReplacementType) {
                    case CustomReelShiftReplacementType.Wilds:
                        for (int i = 0; i < newReelSymbols.Length; ++i) {
                            newReelSymbols[i] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(SymbolValue.Hi_Wild), false);
                        }

                        break;
                    case CustomReelShiftReplacementType.Random:
                        for (int i = 0; i < newReelSymbols.Length; ++i) {
                            // Each cell is picked independently, so repeats within the reel are
                            // allowed.
                            SymbolValue sv = _randomReelReplacementSymbols[UnityEngine.Random.Range(0, _randomReelReplacementSymbols.Length)];
                            newReelSymbols[i] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(sv), false);
                        }

                        break;
                    case CustomReelShiftReplacementType.SingleSymbol:
                        // The first pick comes from the full list, so END_ENUM here means
                        // _randomReelReplacementSymbols is empty.
                        SymbolValue newSV = GetNewRandomSymbol(usedSymbols);
                        if (newSV != SymbolValue.END_ENUM) {
                            for (int i = 0; i < newReelSymbols.Length; ++i) {
                                newReelSymbols[i] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(newSV), false);
                            }

                            usedSymbols.Add(newSV);
                        } else {
                            FC.Debug.LogError("CustomReelShift.OnAfterBoardGeneration: Ran out of random symbols immediately! Something is wrong!");
                            return;
                        }

                        break;
                    default:
                        FC.Debug.LogError("CustomReelShift.OnAfterBoardGeneration: You shouldn't be here! Something is fucked up with _reelReplacementType!");
                        return;
                }

                shiftedBoard[newReelToOutput] = newReelSymbols;
                // Results are recomputed on the shifted board so the post-condition sees the wins
                // the shift would produce.
                List<PaylineResult> modifiedResults = _model.GetSpinResults(shiftedBoard);
                SpinResultSummary modifiedResultSummary = _model.GenerateSpinResultsSummary(spinType, modifiedResults, shiftedBoard);
                FullSpinData modifiedFullSpinData = new FullSpinData(modifiedResultSummary, modifiedResults, shiftedBoard);

                if (ReelSpinManager.instance.CheckSingleConditionBlock(_postConditionBlock, modifiedFullSpinData) || _forceTrigger) {
                    for (int i = 0, numReels = board.Length; i < numReels; i++) {
                        board[i] = shiftedBoard[i];
                    }

                    _triggered = true;
                    // Reel and symbols are recorded only on this path, not on the server or retry
                    // paths.
                    _triggeredReel = randomReelToRemove;
                    _triggeredReplacementSymbols = newReelSymbols;
                    _forceTrigger = false;
                } else if (_reelReplacementType == CustomReelShiftReplacementType.SingleSymbol) {
                    SymbolValue invalidSymbol = GetNewRandomSymbol(usedSymbols);
                    while (invalidSymbol != SymbolValue.END_ENUM) {
                        for (int i = 0; i < newReelSymbols.Length; ++i) {
                            newReelSymbols[i] = new SymbolSpriteData(_model._symbolCollectionManagerModel.GetSymbol(invalidSymbol), false);
                        }

                        shiftedBoard[newReelToOutput] = newReelSymbols;
                        List<PaylineResult> modResults = _model.GetSpinResults(shiftedBoard);
                        SpinResultSummary modResultSummary = _model.GenerateSpinResultsSummary(spinType, modResults, shiftedBoard);
                        FullSpinData modFullSpinData = new FullSpinData(modResultSummary, modResults, shiftedBoard);

                        if (ReelSpinManager.instance.CheckSingleConditionBlock(_postConditionBlock, modFullSpinData)) {
                            for (int i = 0, numReels = board.Length; i < numReels; i++) {
                                board[i] = shiftedBoard[i];
                            }

                            _triggered = true;
                            break;
                        }

                        // Marking the symbol as tried shrinks the pool, so the loop ends when
                        // every symbol has been tried.
                        usedSymbols.Add(invalidSymbol);
                        invalidSymbol = GetNewRandomSymbol(usedSymbols);
                    }
                }
            }
        }
    }

    /// <summary>
    /// List.Remove drops only the first match, so a symbol listed twice stays available once after
    /// being used.
    /// </summary>
    private SymbolValue GetNewRandomSymbol (List<SymbolValue> usedSymbols) {
        List<SymbolValue> symbols = new List<SymbolValue>(_randomReelReplacementSymbols);
        for (int i = 0, count = usedSymbols.Count; i < count; ++i) {
            symbols.Remove(usedSymbols[i]);
        }

        if (symbols.Count > 0) {
            return symbols[UnityEngine.Random.Range(0, symbols.Count)];
        }

        return SymbolValue.END_ENUM;
    }

    /// <summary>
    /// Removing reel 0 turns [A,B,C,D,E] into [B,C,D,E,null] with new index 4; removing reel 4
    /// gives [null,A,B,C,D] with new index 0. The empty slot is left for the caller to fill, and
    /// the fixed index 4 matches a five-reel board.
    /// </summary>
    private SymbolSpriteData[][] GetShiftedBoard (SymbolSpriteData[][] oldBoard, int removedReelIndex, out int newReelIndex) {
        SymbolSpriteData[][] shiftedBoard = new SymbolSpriteData[oldBoard.Length][];
        switch (removedReelIndex) {
            case 0:
                for (int i = 0; i < oldBoard.Length - 1; ++i) {
                    shiftedBoard[i] = oldBoard[i + 1];
                }
                newReelIndex = 4;
                break;
            case 4:
                for (int i = oldBoard.Length - 1; i > 0; --i) {
                    shiftedBoard[i] = oldBoard[i - 1];
                }
                newReelIndex = 0;
                break;
            default:
                // Any other index returns an all-null board and -1.
                FC.Debug.LogError("CustomReelShift.OnAfterBoardGeneration Replacing reel " + removedReelIndex + " is currently not supported!");
                newReelIndex = -1;
                break;
        }

        return shiftedBoard;
    }
}
