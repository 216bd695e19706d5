/*
 * After spin results are post-processed, this builds a grid per reel and visible row that marks
 * each cell 0 for no win, 1 for a normal win, or 2 for a special win. A special win is three of a
 * symbol in _specialWinSymbols.
 */
using System;
using System.Collections.Generic;

public sealed class CustomAnimationsBoardState: CustomMechanics
{
    /// <summary>
    /// Static, so the list is shared by every instance.
    /// </summary>
    public static List<SymbolValue> _specialWinSymbols = new List<SymbolValue> { SymbolValue.Hi_Scatter, SymbolValue.Hi_Wild };
    public int[][] _state { get; private set; }

    protected override void Init()
    {
        _model.OnPostProcessSpinResults += ModelOnPostProcessSpinResults;
    }

    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= ModelOnPostProcessSpinResults;
    }

    private void ModelOnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        var reelsConfig = _model._reelsConfig;
        // A fresh grid is made on each call, so a reference to an earlier _state keeps the old
        // marks.
        _state = new int[reelsConfig._NumReels][];

        for (int i = 0; i < reelsConfig._NumReels; i++)
        {
            var numSymbolsVisible = reelsConfig._Reels[i]._NumSymbolsVisible;
            _state[i] = new int[numSymbolsVisible];

            for (int j = 0; j < numSymbolsVisible; j++)
            {
                _state[i][j] = 0;
            }
        }

        foreach (var result in results)
        {
            // Results without real positions use the paired _reelPositions/_symbolPositions
            // arrays; results with them mark those cells directly.
            if (result._realSymbolPositions.Count == 0) {
                for (int j = 0; j < result._symbolPositions.Length; j++)
                {
                    // Check if we have a special win -- these ALWAYS mean the boards are invalidated, no matter what is on the screen
                    if (_specialWinSymbols.Contains(result._symbol) && result._count == 3)
                    {
                        _state[result._reelPositions[j]][result._symbolPositions[j]] = 2;
                        continue;
                    }

                    // A 2 is never lowered to 1, but a later special result can raise a 1 to 2.
                    // For in-a-row matches only the first _count entries count: count 3 on a
                    // five-entry payline marks j = 0, 1 and 2.
                    if (_state[result._reelPositions[j]][result._symbolPositions[j]] != 2 &&
                        result._match == PaylineResultMatchType.InARow && 
                        j < result._count
                    ) {
                        _state[result._reelPositions[j]][result._symbolPositions[j]] = 1;
                        continue;
                    }
                }
            } else {
                foreach(var pos in result._realSymbolPositions) {
                    if (_state[pos._reel][pos._position] != 2) _state[pos._reel][pos._position] = 1;
                }
            }
        }
    }
}
