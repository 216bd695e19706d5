/*
 * Replaces the free-spin award that the resolver wrote into each spin summary with inspector
 * amounts keyed by scatter count, and marks landing scatters as important symbols.
 * OnPostProcessSpinResults runs after every spin and flags scatters first. Then, only if the
 * summary already holds free spins and a free-spin payline, it maps that payline's count to an
 * award and applies the retrigger rules. _lastFreeSpins keeps the last computed award for the
 * debug button, and _triggered records whether the summary was overwritten.
 */
using ZENLANIX;
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomFreeSpins : CustomMechanics
{
    public bool _doubleAmountDuringFreeSpins;

    public int _on2Amount;
    public int _on3Amount = 10;
    public int _on4Amount = 25;
    public int _on5Amount = 100;
    public int _on6Amount = 100;
    public int _on7Amount = 100;
    public int _on8Amount = 100;
    public int _on9Amount = 100;
    public int _on10Amount = 100;

    public bool _useRetriggerMod;
    public int _retriggerMod;
    public int _retriggerAmount;

    public bool _overwriteZero;
    public int _maxScatterPerReel = 1;
    public int _minScattersForTrigger = 3;
    public int _lastReelWithScatters = 4;

    public bool _addForceFreeSpinButton;

    private int _lastFreeSpins;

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

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        if (_addForceFreeSpinButton)
        {
            buttons.Add(debug.AddButton("Custom FS", () => h.ForceCustom(() => _lastFreeSpins > 0)));
        }
    }

    public void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        SetImportantLandingScatters(board);

        _triggered = false;

        if (summary._freeSpins == 0)
        {
            return;
        }

        int freeSpins = 0;

        if (summary._freeSpinsPaylines.Count == 0)
        {
            return;
        }

        int scatterMatchCount = summary._freeSpinsPaylines[0]._count;

        // Counts from 2 to 10 pick the matching field, e.g. 4 scatters give _on4Amount, which is
        // 25 by default; any other count leaves the award at 0.
        switch (scatterMatchCount)
        {
            case 2:
                freeSpins = _on2Amount;
                break;
            case 3:
                freeSpins = _on3Amount;
                break;
            case 4:
                freeSpins = _on4Amount;
                break;
            case 5:
                freeSpins = _on5Amount;
                break;
            case 6:
                freeSpins = _on6Amount;
                break;
            case 7:
                freeSpins = _on7Amount;
                break;
            case 8:
                freeSpins = _on8Amount;
                break;
            case 9:
                freeSpins = _on9Amount;
                break;
            case 10:
                freeSpins = _on10Amount;
                break;
        }

        // While free spinning with doubling on, the award becomes the number of spins already
        // left, e.g. 7 remaining gives 7.
        if (_model._isFreeSpinningOrWonFreeSpins && (_model._numFreeSpins != 0) && _doubleAmountDuringFreeSpins)
        {
            freeSpins = _model._numFreeSpins;
        }

        // Order matters: _retriggerMod is added first, then a positive _retriggerAmount replaces
        // the whole result, e.g. 10 plus a mod of 5 gives 15, but a _retriggerAmount of 8 makes it
        // 8.
        if (_model._isFreeSpinningOrWonFreeSpins)
        {
            if (_useRetriggerMod)
            {
                freeSpins += _retriggerMod;
            }

            if (_retriggerAmount > 0)
            {
                freeSpins = _retriggerAmount;
            }
        }

        _lastFreeSpins = freeSpins;
        // A zero award leaves the resolver's count in place unless _overwriteZero is set, which
        // zeroes the count and still counts as triggered.
        if (freeSpins > 0)
        {
            summary._freeSpins = freeSpins;
            _triggered = true;
        }
        else if (_overwriteZero)
        {
            summary._freeSpins = 0;
            _triggered = true;
        }
    }

    private void SetImportantLandingScatters(SymbolSpriteData[][] board)
    {
        var scatterCount = 0;

        for (var i = 0; i <= _lastReelWithScatters; i++)
        {
            var found = false;

            for (var j = 0; j < board[i].Length; j++)
            {
                var symbolValue = board[i][j]._symbolValue;

                if (symbolValue == SymbolValue.Hi_Scatter)
                {
                    scatterCount++;
                    found = true;
                }
            }

            var remainingReels = _lastReelWithScatters - i;

            // Stops once even _maxScatterPerReel on every remaining reel cannot reach
            // _minScattersForTrigger; with 3 needed, 1 per reel and last reel 4, no scatters by
            // reel 2 gives 0 + 2 < 3, so reel 2 and later reels are never marked.
            if (_minScattersForTrigger > (scatterCount + (remainingReels * _maxScatterPerReel)))
            {
                break;
            }

            if (found)
            {
                _model.AddImportantLandingSymbol(i, SymbolValue.Hi_Scatter);
            }
        }
    }
}
