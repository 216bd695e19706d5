/*
 * Runs a big bonus mode that multiplies wins helped by a wild. StartBigBonus switches to a named
 * reel set and turns the mode on. Before each final board, one reel is held locked while free
 * spins remain; once none are left, the reels and the lock are released and the mode ends. Before
 * paylines are resolved, a multiplier is drawn from weights chosen by the win range and the bonus
 * type, and it is recorded in the spin summary at the end of the spin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomWildMultiplierBigBonus : CustomMechanics
{
    public const string SPIN_TAG = "special-bigbonus";
    public const string WILD_MULT = "WILD_MULTIPLIER";
    
    /// <summary>
    /// Payout thresholds, scanned in array order against a spin's total raw payout; their count
    /// sets the number of win ranges.
    /// </summary>
    public float[] _winRanges;
    /// <summary>
    /// One tab-separated table per win range: row j holds the weights for multiplier index j, and
    /// column k is big bonus type k. Cells are parsed with the invariant culture, so decimals use a
    /// dot.
    /// </summary>
    [TextArea]
    public string[] _weightsPerWinRangeRaw;
    /// <summary>
    /// Comma-separated integers; entry j is the multiplier used when row j of a weight table is
    /// drawn.
    /// </summary>
    [TextArea]
    public string _multiplierValuesRaw;
    public SlotMachineSpinResolverModel.NamedReelsType _namedReel;
    public int _lockedReel;
    public int _freeSpinsAmount;

    public bool _active { get; private set; }

    public int _currentMultiplier { get; private set; }
    
    /// <summary>
    /// Indexed as [winRange][bigBonusType]; each list draws a multiplier index.
    /// </summary>
    private List<WeightedItems<int>>[] _weightsPerWinRange;
    private int[] _multiplierValues;
    
    private int _bigBonusType;

    protected override void Init()
    {
        base.Init();
        
        ParseConfigs();
        
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
        _model.OnEndOfSpin += OnEndOfSpin;
    }

    public override void Unload()
    {
        base.Unload();
        
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
        _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
        _model.OnEndOfSpin -= OnEndOfSpin;
    }

    private void ParseConfigs()
    {
        // Sized by _winRanges, so a range with no raw table stays null.
        _weightsPerWinRange = new List<WeightedItems<int>>[_winRanges.Length];
        for (var i = 0; i < _weightsPerWinRangeRaw.Length; i++)
        {
            var weightsForWinRange = new List<WeightedItems<int>>();
            var rows = _weightsPerWinRangeRaw[i].Split(HelperMethods.SPLIT_NEWLINES,
                StringSplitOptions.RemoveEmptyEntries);
            for (var j = 0; j < rows.Length; j++)
            {
                var colWeights = rows[j].Split(HelperMethods.SPLIT_TAB,
                    StringSplitOptions.RemoveEmptyEntries);

                for (var k = 0; k < colWeights.Length; k++)
                {
                    // Columns are created when they first appear: rows "1\t3" and "2\t0" give
                    // column 0 the weights 1 and 2 for indices 0 and 1, and column 1 the weights 3
                    // and 0.
                    if (weightsForWinRange.Count < k + 1)
                    {
                        weightsForWinRange.Add(new WeightedItems<int>());
                    }

                    weightsForWinRange[k].Add(j, double.Parse(colWeights[k], System.Globalization.CultureInfo.InvariantCulture));
                }
            }

            _weightsPerWinRange[i] = weightsForWinRange;
        }

        var multipliers = _multiplierValuesRaw.Split(HelperMethods.SPLIT_COMMA,
            StringSplitOptions.RemoveEmptyEntries);
        _multiplierValues = new int[multipliers.Length];
        for (int i = 0, c = _multiplierValues.Length; i < c; i++)
        {
            _multiplierValues[i] = int.Parse(multipliers[i]);
        }
    }

    private void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board,
        SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        if (!_active)
        {
            return;
        }
        
        // Pre-multiplier payouts of every reel result on every payline, summed to pick the win
        // range.
        var totalRawPayout = 0d;
        for (int i = 0, c = rawSpinResults._paylines.Count; i < c; i++)
        {
            var reelResultsForPayline = rawSpinResults._paylines[i];
            for (int j = 0, d = reelResultsForPayline.Count; j < d; j++)
            {
                totalRawPayout += reelResultsForPayline[j]._payOut;
            }
        }

        // The first threshold above the payout picks the range; payouts above all thresholds use
        // the last range.
        var whichWinRangeIndex = _winRanges.Length - 1;
        // Example: with thresholds 10, 50 and 200, a payout of 30 picks range 1 and a payout of
        // 500 falls back to range 2.
        for (int i = 0, c = _winRanges.Length; i < c; i++)
        {
            if (totalRawPayout < _winRanges[i])
            {
                whichWinRangeIndex = i;
                break;
            }
        }
        var weightsForWinRange = _weightsPerWinRange[whichWinRangeIndex];
        
        // _bigBonusType picks the column, so it must be below that range's column count.
        var whichMultipliersIndex = weightsForWinRange[_bigBonusType].GetRandomItem();
        _currentMultiplier = _multiplierValues[whichMultipliersIndex];
            
        for (int i = 0, c = rawSpinResults._paylines.Count; i < c; i++)
        {
            var reelResultsForPayline = rawSpinResults._paylines[i];
            for (int j = 0, d = reelResultsForPayline.Count; j < d; j++)
            {
                var reelResult = reelResultsForPayline[j];
                // Only results that pay and used a wild substitution are scaled; at x3 a payout of
                // 40 becomes 120.
                if (reelResult._payOut > 0 && reelResult.NumActiveSubstitutions(SymbolValue.Hi_Wild) > 0)
                {
                    reelResult._multiplier = _currentMultiplier;
                    reelResult._payOutUnsafe *= _currentMultiplier;
                }
            }
        }
    }

    private void OnEndOfSpin()
    {
        if (_active)
        {
            // Written only while active, as a float under the WILD_MULT key.
            _model._currentSpinResultSummary.SetMechanicData<float>(WILD_MULT, _currentMultiplier);
        }
    }

    public void StartBigBonus(int bigBonusType)
    {
        _bigBonusType = bigBonusType;
        _model._symbolCollectionManagerModel.UseSpecialReels(true, _namedReel);
        _active = true;
        FC.Debug.Log("CustomWildMultiplierBigBonus.OnEndOfStartBigBonusSpin: Start Big Bonus");
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.feature, TrackingEventType.feature_win)
        {
            sub3 = _bigBonusType.ToString(),
            refer = "TeamDarkBigBonus"
        }, true);
    }

    private void OnBeforeFinalBoardGeneration()
    {
        if (_active)
        {
            // With no free spins left and none running or just won, the bonus ends: special reels
            // off, locked reel released, view refreshed.
            if (_model._numFreeSpins == 0 && !_model._isFreeSpinningOrWonFreeSpins)
            {
                _model._symbolCollectionManagerModel.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
                _active = false;
                if (_model._symbolCollectionManagerModel.IsReelLocked(_lockedReel))
                {
                    _model._symbolCollectionManagerModel._lockedReels[_lockedReel] = false;
                    ReelManagerView.instance.UpdateReelLocks();
                }
            }
            else
            {
                // While the bonus goes on, the reel is locked once and its final board position is
                // set to its current spinning position.
                if (!_model._symbolCollectionManagerModel.IsReelLocked(_lockedReel))
                {
                    _model._symbolCollectionManagerModel._lockedReels[_lockedReel] = true;
                    ReelManagerView.instance.UpdateReelLocks();
                    _model._symbolCollectionManagerModel._lastFinalBoardPositions[_lockedReel] =
                        _model._symbolCollectionManagerModel.GetReelsConfig()._spinningPositions[_lockedReel];
                }
            }
        }
    }
}
