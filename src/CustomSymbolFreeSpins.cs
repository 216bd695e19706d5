/*
 * Awards free spins for reels that hold an exact count of a chosen symbol, once spin results are
 * post-processed. Each call first resets its outputs and may return early outside free spins. It
 * then scans the eligible reels, recording matched symbol positions in parallel lists that
 * ContainsSymbol reads. When triggered, it writes the award to the summary and, unless a custom
 * animation is used, adds a scatter result describing the matching reels.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomSymbolFreeSpins : CustomMechanics
{
    public SymbolValue _symbol;
    public int _numberPerReelRequired;
    public int _freeSpinsPerSymbol;
    public bool _usingCustomAnimation;
    /// <summary>
    /// When null, every reel is eligible; otherwise only the listed reel indices are.
    /// </summary>
    public int[] _reels;

    public bool _skipLockedReels;

    public bool _freeSpinsOnly;

    public int _freeSpins { get; private set; }

    /// <summary>
    /// Entry i of this list and of _symbolPositions together give one matched symbol. Both lists
    /// are null until the first post-process call.
    /// </summary>
    public List<int> _reelPositions { get; private set; }

    public List<int> _symbolPositions { get; private set; }

    protected override void Init()
    {
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
    }

    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
    }

    /// <summary>
    /// Scans the parallel lists linearly; col is compared with the symbol index within the reel.
    /// </summary>
    public bool ContainsSymbol(int reelId, int col)
    {
        for (int i = 0; i < _reelPositions.Count; i++)
        {
            if (_reelPositions[i] == reelId && _symbolPositions[i] == col)
            {
                return true;
            }

        }
        return false;
    }

    void OnPostProcessSpinResults(List<PaylineResult> results,
                                  SpinResultSummary summary,
                                  SymbolSpriteData[][] board)
    {
        // Outputs are cleared first so results from an earlier spin never carry over, including
        // when the call returns early below.
        _triggered = false;
        _freeSpins = 0;
        _symbolPositions = new List<int>();
        _reelPositions = new List<int>();

        if (_freeSpinsOnly && !_model._isFreeSpinningOrWonFreeSpins)
        {
            return;
        }

        List<int> reelMatches = new List<int>();
        List<int> symMatches = new List<int>();

        for (int i = 0; i < board.Length; i++)
        {
            bool valid = true;
            if (_reels != null)
            {
                valid = false;
                foreach (int reel in _reels)
                {
                    if (reel == i)
                    {
                        valid = true;
                        break;
                    }
                }
            }
            if (!valid)
            {
                continue;
            }

            // A reel flagged as locked in the symbol collection model is ignored when
            // _skipLockedReels is set.
            if (_skipLockedReels && _model._symbolCollectionManagerModel._lockedReels[i])
            {
                FC.Debug.LogError("Skipping locked reel");
                continue;
            }

            int count = 0;
            List<int> symboPositions = new List<int>();

            for (int j = 0; j < board[i].Length; j++)
            {
                SymbolValue value = board[i][j]._symbolValue;

                if (value == _symbol)
                {
                    count++;
                    symboPositions.Add(j);                    
                }
            }

            // The count must equal the requirement exactly, so a reel with more copies does not
            // qualify. Each qualifying reel adds _freeSpinsPerSymbol: with 2 per reel and reels 1
            // and 3 qualifying, _freeSpins is 4.
            if (count == _numberPerReelRequired)
            {
                _triggered = true;
                _freeSpins += _freeSpinsPerSymbol;
                for (int j = 0; j < symboPositions.Count; j++)
                {
                    _reelPositions.Add(i);
                    _symbolPositions.Add(symboPositions[j]);
                }

                // Only a requirement equal to the reel height puts the reel into the scatter
                // result, with symbol position 0. Partial matches still award spins but are left
                // out of that result.
                if (_numberPerReelRequired == board[i].Length)
                {
                    reelMatches.Add(i);
                    symMatches.Add(0);
                }
                else
                {
                    FC.Debug.LogError("Payline symbol positions should be fixed.");
                }                          
            }
        }

        if (_triggered)
        {
            if (!_usingCustomAnimation)
            {
                // The scatter result's count is the number of full-reel matches, which is 0 when
                // every match was partial.
                PaylineResult res = new PaylineResult(_model,
                                       PaylineResultMatchType.Scatter,
                                       _symbol,
                                       reelMatches.Count,
                                       false,
                                       string.Empty,
                                       0,
                                       1);

                summary._freeSpinsPaylines.Add(res);
                results.Add(res);

                // Positions are set only when at least one full-reel match exists.
                if (reelMatches.Count > 0 && symMatches.Count > 0)
                {
                    res._reelPositions = reelMatches.ToArray();
                    res._symbolPositions = symMatches.ToArray();
                }
            }

            // Assigns the summary's free spin count rather than adding to it.
            summary._freeSpins = _freeSpins;
        }
    }
}
