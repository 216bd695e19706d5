/*
 * Bundles a spin's result, winning paylines and board so animation code can pass one object, and
 * answers queries over the winning paylines. Each query needs the summary to report a win and a
 * non-empty payline list, otherwise it answers false or null.
 */
#pragma warning disable 612, 618

using System.Collections.Generic;
using UnityEngine;
using FC_Log = ZENLANIX.Debug;
using Debug = ZENLANIX.Debug;

/// <summary>
/// Class for holding spin result and passing to animation functions. Added to simplify parameter chain for main slot mechanic animation.
/// </summary>
public class FullSpinData {
    public SlotMachineModel.SpinType _spinType;
    public SpinResultSummary _summary;
    public List<PaylineResult> _paylines;
    public SymbolSpriteData[][] _board;
    public Dictionary<SymbolValue, int> _boardSymbols;
    /// <summary>
    /// Neither constructor sets this field, so it keeps its default until assigned directly.
    /// </summary>
    public ReelSpinSequence.ReelSpinSequenceType _reelSpinType;

    public FullSpinData(SlotMachineModel.SpinType spinType, SpinResultSummary summary, List<PaylineResult> paylines, SymbolSpriteData[][] board, Dictionary<SymbolValue, int> boardSymbols) {
        this._spinType = spinType;
        this._summary = summary;
        this._paylines = paylines;
        this._board = board;
        this._boardSymbols = boardSymbols;
    }

    /// <summary>
    /// This overload leaves _spinType at its default and _boardSymbols null.
    /// </summary>
    public FullSpinData(SpinResultSummary summary, List<PaylineResult> paylines, SymbolSpriteData[][] board) {
        this._summary = summary;
        this._paylines = paylines;
        this._board = board;
    }

    public bool WonWithSymbol(SymbolValue value) {
        if (this._summary._containsAnyWin && this._paylines != null && this._paylines.Count > 0) {
            for (int i = 0; i < this._paylines.Count; i++) {
                PaylineResult payline = this._paylines[i];
                if (payline._symbol == value) { return true; }
            }
        }
        return false;
    }

    /// <summary>
    /// True only when the longest counted payline equals num exactly: counts 3 and 5 with num 3
    /// give best 5 and return false. When special symbols are ignored and every payline is Hi_Bonus
    /// or Hi_Scatter, best stays -1.
    /// </summary>
    public bool WonXInARow(int num, bool ignoreSpecialSymbols = false) {
        if (!this._summary._containsAnyWin) { return false; }
        if (this._paylines != null && this._paylines.Count > 0) {
            int best = -1;
            for (int i = 0; i < this._paylines.Count; i++) {
                PaylineResult payline = this._paylines[i];
                if (ignoreSpecialSymbols && (payline._symbol == SymbolValue.Hi_Bonus || payline._symbol == SymbolValue.Hi_Scatter)) { continue; }
                if (payline._count > best) {
                    best = payline._count;
                }
            }
            if (best == num) { return true; }
        }
        return false;
    }

    /// <summary>
    /// Unlike WonXInARow this accepts longer runs, count at least num, and returns the first
    /// matching payline in list order.
    /// </summary>
    public PaylineResult WonXInARowOnPaylineWithSymbol(int num, SymbolValue symbol) {
        if (this._summary._containsAnyWin && this._paylines != null && this._paylines.Count > 0) {
            for (int i = 0; i < this._paylines.Count; i++) {
                PaylineResult payline = this._paylines[i];
                if (payline._count >= num && payline._symbol == symbol) return payline;
            }
        }
        return null;
    }
}
