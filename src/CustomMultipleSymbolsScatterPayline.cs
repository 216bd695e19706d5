/*
 * Counts all the listed symbols on the board together as one scatter group. It adds a scatter
 * payout and may award free spins. Before each payline evaluation the board is scanned, the group
 * may be added to the scatter results, and a free-spin payline is kept in fields.
 * OnPostProcessSpinResults then reads those fields, so it relies on the earlier handler having run
 * for the same spin.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomMultipleSymbolsScatterPayline : CustomMechanics
{
    public SymbolValue[] _symbols;
    public string _groupName;
    public bool _payoutLeftToRight;
    public bool _awardsFreeSpins;
    public bool _awardsFreeSpinsLeftToRight;
    public int _minimumSymbolsForPayout;
    public int _minimumSymbolsForFreeSpinsPayline;

    /// <summary>
    /// Per-reel flag that a group symbol is present. It is sized once in Init from the reel count
    /// and filled only when a left-to-right option is on.
    /// </summary>
    private bool[] _symbolOnReel;

    private PaylineResult _freeSpinPayline;
    private bool _freeSpinsTriggered;

    protected override void Init()
    {
        _freeSpinsTriggered = false;
        _model.OnBeforeDetermineBestResultOnPayline += this.OnBeforeDetermineBestResultOnPayline;

        _model.OnPostProcessSpinResults +=
            this.OnPostProcessSpinResults;

        _symbolOnReel = new bool[_model._reelsConfig._NumReels];
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= this.OnBeforeDetermineBestResultOnPayline;
        _model.OnPostProcessSpinResults -=
            this.OnPostProcessSpinResults;
    }

    void OnBeforeDetermineBestResultOnPayline(
        SymbolSpriteData[][] board,
        SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        _freeSpinsTriggered = false;
        _freeSpinPayline = null;
        for (int i = 0; i < _symbolOnReel.Length; i++)
        {
            _symbolOnReel[i] = false;
        }

        // Holds the positions of every group symbol; the same list feeds both paylines.
        List<SymbolPosition> symbolPositions = new List<SymbolPosition>();
        int symbolsCount = 0;

        for (int i = 0, n = _symbols.Length; i < n; i++)
        {
            var curSymbolPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_symbols[i], board);
            symbolsCount += curSymbolPositions.Count;

            for (int j = 0, m = curSymbolPositions.Count; j < m; j++)
            {
                if (_awardsFreeSpinsLeftToRight ||
                    _payoutLeftToRight)
                {
                    _symbolOnReel[curSymbolPositions[j]._reel] = true;
                }

                symbolPositions.Add(curSymbolPositions[j]);
            }
        }

        // Leaves early when the total reaches neither minimum, so no results are added and free
        // spins stay off.
        if (symbolsCount < _minimumSymbolsForPayout &&
            symbolsCount < _minimumSymbolsForFreeSpinsPayline)
        {
            return;
        }

        int symbolsPerReelCount = 0;
        if (_awardsFreeSpinsLeftToRight ||
            _payoutLeftToRight)
        {
            // Counts reels holding a group symbol from the first reel until the first reel without
            // one. With symbols on reels 0, 1 and 3 the count is 2.
            for (int i = 0; i < _symbolOnReel.Length; i++)
            {
                if (_symbolOnReel[i] == true)
                {
                    symbolsPerReelCount++;
                }
                else
                {
                    break;
                }
            }
        }

        // The result carries the first listed symbol and the group name. It starts with the plain
        // total as its count.
        PaylineResult payline = new PaylineResult(
                _model,
                PaylineResultMatchType.Scatter,
                _symbols[0],
                symbolsCount,
                true,
                _groupName, 0, 1);
        payline.SetPositionsFromList(symbolPositions);

        // The group result is flagged for payout only.
        payline._awardPayoutOnly = true;

        // The plain total qualifies only outside left-to-right mode. The left-to-right reel count
        // then replaces _count as the paid count.
        if ((_payoutLeftToRight &&
                        symbolsPerReelCount >= _minimumSymbolsForPayout) ||
                        (!_payoutLeftToRight && symbolsCount >= _minimumSymbolsForPayout))
        {
            if (_payoutLeftToRight)
            {
                payline._count = symbolsPerReelCount;
            }
            rawSpinResults._scatter.Add(payline);
        }

        if ((_awardsFreeSpinsLeftToRight &&
                        symbolsPerReelCount >= _minimumSymbolsForFreeSpinsPayline) ||
                        (!_awardsFreeSpinsLeftToRight && symbolsCount >= _minimumSymbolsForFreeSpinsPayline))
        {
            // Built as a separate result so its count can follow the free-spin left-to-right rule
            // independently of the payout.
            _freeSpinPayline = new PaylineResult(
                _model,
                PaylineResultMatchType.Scatter,
                _symbols[0],
                symbolsCount,
                true,
                _groupName, 0, 1);
            _freeSpinPayline.SetPositionsFromList(symbolPositions);

            if (_awardsFreeSpinsLeftToRight)
            {
                _freeSpinPayline._count = symbolsPerReelCount;
            }

            _freeSpinsTriggered = true;
        }
    }

    public void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        if (_freeSpinsTriggered && _awardsFreeSpins)
        {
            summary._freeSpinsPaylines.Add(_freeSpinPayline);

            // Five spins plus one per position beyond the model's scatter win count. Four
            // positions with a count of 3 give 5 + 1 = 6, and fewer positions never subtract.
            int bonusFreeSpins = Mathf.Max(_freeSpinPayline._symbolPositions.Length - _model._scatterWinCount, 0);
            summary._freeSpins += 5 + bonusFreeSpins;
        }
    }
}
