/*
 * Multiplies in-a-row payline results by configured factors for each substitution of a given
 * symbol. It edits the raw results in place when the model raises
 * OnBeforeDetermineBestResultOnPayline. Every configured entry is checked against every result,
 * and the factors of all entries that apply are multiplied together.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomSubstitutionMultiplier : CustomMechanics
{
    [System.Serializable]
    public class Multiplier
    {
        public SymbolValue _symbol;
        public int _multiplier;
        /// <summary>
        /// When true, the factor is raised to the number of substitutions; otherwise it is applied
        /// once.
        /// </summary>
        public bool _stack = true;
    }

    public List<Multiplier> _multipliers = new List<Multiplier>();

    protected override void Init()
    {
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    }

    void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        for (int i = 0, pcount = rawSpinResults._paylines.Count; i < pcount; i++)
        {
            List<PaylineResult> results = rawSpinResults._paylines[i];
            // Paylines with no result list are skipped.
            if (results == null) continue;
            for (int j = 0, count = results.Count; j < count; j++)
            {
                PaylineResult res = results[j];
                int mult = 1;
                for (int k = 0, crount = _multipliers.Count; k < crount; k++)
                {
                    Multiplier mlt = _multipliers[k];
                    if (res._match == PaylineResultMatchType.InARow)
                    {
                        int subs = 0;
                        // Scatter-on-payline results count substitutions at their real symbol
                        // positions; all other results count from the left across the matched
                        // length.
                        if (res._isScatterOnPayline)
                        {
                            subs = res._processPaylineData.NumSubstitutionsOnAny(mlt._symbol, res._realSymbolPositions);
                        }
                        else
                        {
                            subs = res._processPaylineData.NumSubstitutionsOnLeft(mlt._symbol, res._count);
                        }
                        
                        if (subs > 0)
                        {
                            if (mlt._stack)
                            {
                                // With multiplier 2 and 3 substitutions, stacking gives 2^3 = 8;
                                // without stacking the factor is 2.
                                mult *= (int)Mathf.Pow(mlt._multiplier, subs);
                            }
                            else
                            {
                                mult *= mlt._multiplier;
                            }
                        }
                    }
                }

                // Payout and multiplier change only when the combined factor exceeds 1, so a
                // product of 0 or 1 leaves the result untouched.
                if (mult > 1)
                {

                    res._payOut *= mult;
                    res._multiplier *= mult;
                }                       
            }
        }
    }
}
