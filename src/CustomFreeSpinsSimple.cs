/*
 * Turns the scatter count on the first free spins payline into a number of free spins by looking
 * it up in a config table. It writes the result to the spin summary and to _triggered. Before that
 * lookup, every reel showing a scatter is flagged as an important landing reel, even on spins
 * without a free spins payline. It also adds one debug button for each base game config entry.
 */
using System;
using System.Collections.Generic;


public class CustomFreeSpinsSimple : CustomMechanics
{

    /// <summary>
    /// Tables of scatter count to free spin count; _freeGame is used only while free spinning or
    /// won free spins, and only when _useFreeGameConfig is set.
    /// </summary>
    public FreeSpinConfig[] _baseGame;
    public FreeSpinConfig[] _freeGame;
    public bool _useFreeGameConfig;


    #region initialize and base functions

    protected override void Init()
    {
        _triggered = false;
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }
    
    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    #endregion

    #region logic

    /// <summary>
    /// For example, with the table {3 → 10, 4 → 15}, a 4-scatter payline gives 15 spins and sets
    /// _triggered. A count of 5 is not in the table, so it gives 0 spins and _triggered stays
    /// false. With no free spins payline the method returns early and leaves summary._freeSpins
    /// untouched.
    /// </summary>
    public void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        _triggered = false;

        SetImportantLandingScatters(board);
        int freeSpins = 0;

        if (summary._freeSpinsPaylines.Count == 0)
        {
            return;
        }

        int scatterCount = summary._freeSpinsPaylines[0]._count;

        FreeSpinConfig[] config = _model._isFreeSpinningOrWonFreeSpins && _useFreeGameConfig ? _freeGame : _baseGame;

        // The first entry with a matching scatter count wins, so later duplicates are ignored.
        foreach (FreeSpinConfig cfg in config)
        {
            if (cfg._scatterCount == scatterCount)
            {
                freeSpins = cfg._freeSpins;
                break;
            }
        }

        summary._freeSpins = freeSpins;
        _triggered = freeSpins > 0;
    }

    /// <summary>
    /// Each reel is flagged at most once, however many scatters it shows.
    /// </summary>
    private void SetImportantLandingScatters(SymbolSpriteData[][] board)
    {
        for (int i = 0; i < ReelManagerView.instance._NumReels; i++)
        {
            bool hasScatters = false;
            for (int c = 0; c < board[i].Length; c++)
            {
                SymbolValue symbol = board[i][c]._symbolValue;
                if (symbol == SymbolValue.Hi_Scatter)
                {
                    hasScatters = true;
                }
            }

            if (hasScatters)
            {
                _model.AddImportantLandingSymbol(i, SymbolValue.Hi_Scatter);
            }
        }
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        for (int i = 0; i < _baseGame.Length; i++)
        {
            // Copying into a local per iteration gives each button's callback its own value
            // instead of the loop variable.
            int count = _baseGame[i]._freeSpins;
            buttons.Add(debug.AddButton(count + " Free Spins", () => 
            {
                h.ForceScatters(count);
            }));
        }
    }
    #endregion

    [Serializable]
    public class FreeSpinConfig
    {
        public int _scatterCount;
        public int _freeSpins;
    }
}
