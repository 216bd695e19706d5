/*
 * Scales payouts of matching payline and scatter results before the best result on each payline is
 * chosen. Init subscribes to the model event and Unload removes the handler. Each entry is
 * filtered by spin mode and match type, then ApplyMultiplier multiplies each matching result's
 * payout and sets _triggered. _triggered is reset on every evaluation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomMulitpliers : CustomMechanics
{
    [System.Serializable]
    public class SymbolEntry
    {
        public bool _allSymbols = false;
        public SymbolValue _symbol = SymbolValue.Hi_Scatter;
        public PaylineResultMatchType _match = PaylineResultMatchType.InARow;
        public float _payoutMultiplier = 0;
        /// <summary>
        /// When set, the factor comes from _payoutMultiplierX1..X5 by symbol count; counts outside
        /// 1 to 5 get no multiplier.
        /// </summary>
        public bool _payoutDependsOnSymbolNumber = false;//limit this for 5 symbols
        public float _payoutMultiplierX1 = 0;
        public float _payoutMultiplierX2 = 0;
        public float _payoutMultiplierX3 = 0;
        public float _payoutMultiplierX4 = 0;
        public float _payoutMultiplierX5 = 0;
        /// <summary>
        /// Normal entries are skipped while free spinning or after free spins are won, FreeSpins
        /// entries are skipped otherwise, and Both always applies.
        /// </summary>
        public CustomMulitpliers.SpinMode _spinMode = CustomMulitpliers.SpinMode.Both;
    }


    public enum SpinMode
    {        
        Normal,
        FreeSpins,
        Both
    };

    public List<SymbolEntry> _symbols = new List<SymbolEntry>();

    protected override void Init()
    {
        _triggered = false;
        _model.OnBeforeDetermineBestResultOnPayline += this.OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= this.OnBeforeDetermineBestResultOnPayline;
    }

    void OnBeforeDetermineBestResultOnPayline(
        SymbolSpriteData[][] board,
        SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        // Reset on each evaluation so it reflects only this board.
        _triggered = false;
        foreach (var sym in _symbols)
        {
            if (_model._isFreeSpinningOrWonFreeSpins 
                && sym._spinMode == SpinMode.Normal)
            {
                continue;
            }
            if (!_model._isFreeSpinningOrWonFreeSpins
                && sym._spinMode == SpinMode.FreeSpins)
            {
                continue;
            }

            // The zero value of the match type is rejected with an error and the entry skipped.
            if (sym._match == 0)
            {
                FC.Debug.LogError("Match type cannot be None");
                continue;
            }
            if (sym._match == PaylineResultMatchType.InARow)
            {
                // InARow entries look at every non-null per-payline result list; Scatter entries
                // only at the scatter list.
                for (int i = 0, n = rawSpinResults._paylines.Count; i < n; i++)
                {
                    List<PaylineResult> payline = rawSpinResults._paylines[i];
                    if (payline == null)
                    {
                        continue;
                    }
                    ApplyMultiplier(sym, payline);
                }
            }
            else if (sym._match == PaylineResultMatchType.Scatter)
            {
                ApplyMultiplier(sym, rawSpinResults._scatter);
            }
        }
    }

    void ApplyMultiplier(SymbolEntry sym,
        List<PaylineResult> results)
    {
        for (int p = 0; p < results.Count; p++)
        {
            PaylineResult payline = results[p];
            // With _allSymbols every symbol qualifies; otherwise only results for the entry's
            // symbol.
            if (payline._symbol != sym._symbol && !sym._allSymbols)
            {
                continue;
            }
            if (payline._match != sym._match)
            {
                // A mismatch is logged only outside the simulator and only for single-symbol
                // entries; it is skipped either way.
                if (!_model.SimulatorRunning() && !sym._allSymbols)
                {
                    FC.Debug.LogError("Why different match type here!");
                }
                continue;
            }
            float multiplier = 0;
            if (sym._payoutDependsOnSymbolNumber)
            {                
                switch (payline._count)
                {
                    case 1:
                        multiplier = sym._payoutMultiplierX1;
                        break;
                    case 2:
                        multiplier = sym._payoutMultiplierX2;
                        break;
                    case 3:
                        multiplier = sym._payoutMultiplierX3;
                        break;
                    case 4:
                        multiplier = sym._payoutMultiplierX4;
                        break;
                    case 5:
                        multiplier = sym._payoutMultiplierX5;
                        break;
                }               
            }
            else
            {
                multiplier = sym._payoutMultiplier;
            }
            // Zero or negative factors leave the result alone. For example a payout of 10 with
            // factor 3 becomes 30 with _multiplier 3, while a factor of 1.5 scales the payout by
            // 1.5 but stores _multiplier 1 after the int cast.
            if (multiplier > 0)
            {
                payline._payOut = payline._payOut * multiplier;
                payline._multiplier = (int)multiplier;
                _triggered = true;
            }
        }
    }
}
