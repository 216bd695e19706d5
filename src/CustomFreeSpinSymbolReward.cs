using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZENLANIX;
using UnityEngine;
using Debug = ZENLANIX.Debug;

// On WTP games that use the theme config object "Free Spin Symbol", this script
// handles the Bonus Area payout contribution when that feature is used.
public sealed class CustomFreeSpinSymbolReward : CustomMechanics
{
    /// <summary>
    /// Adds the collected symbol reward to the summary total. It is also added to the
    /// big-win-ignored amount, so it is tracked apart from the line wins.
    /// </summary>
    public const string WHEEL_SPINS = "CFSSR_SPINS";

    public SymbolValue _rewardSymbol;
    [HideInInspector] public double _coinRewardForSymbol;

    [HideInInspector] public int[] _rewardsSymbolCountPerReel;
    [HideInInspector] public int _symbolsThisSpin;

    private List<SymbolPosition> _rewardSymbolPositionsThisSpin;

    protected override void Init()
    {
        base.Init();

        _rewardsSymbolCountPerReel = new int[_model._reelsConfig._NumReels];

        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    }

    // Called when the wheel wins, add on the payout later (after the wheel)
    public event Action _onBonusSpinsDone;
    public void InvokeBonusSpinsDone()
    {
        if (_onBonusSpinsDone != null)
        {
            _onBonusSpinsDone();
        }
    }

    // If we have any symbols during a free spin it gives us a contribution to add
    private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        if (_symbolsThisSpin > 0)
        {
            // For example, 3 symbols at 50 coins each gives 150.
            double reward = _symbolsThisSpin * _coinRewardForSymbol;

            summary._totalPayout += reward;
            summary._bigWinIgnoredPayout += reward;
        }
    }

    // We have to remove our symbols before the payline calculation so we don't count them twice for wins
    public void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        // Outside free spins nothing is counted, and the per-reel counts keep their previous
        // values.
        if (!_model._isFreeSpinningOrWonFreeSpins)
        {
            _symbolsThisSpin = 0;
            return;
        }

        _rewardSymbolPositionsThisSpin = SlotMachineSpinResolverModel.GetSymbolPositions(_rewardSymbol, board);

        _symbolsThisSpin = _rewardSymbolPositionsThisSpin.Count;

        // Per-reel counts are reset first because the array is reused on every spin.
        int l = _rewardsSymbolCountPerReel.Length;
        for (int i = 0; i < l; ++i)
        {
            _rewardsSymbolCountPerReel[i] = 0;
        }

        int m = _symbolsThisSpin;
        for (int i = 0; i < m; ++i)
        {
            var pos = _rewardSymbolPositionsThisSpin[i];
            // The reel index from each position must lie below the reel count taken at Init.
            _rewardsSymbolCountPerReel[pos._reel]++;
        }
    }
}
