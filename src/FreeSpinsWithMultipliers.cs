/*
 * Ties the number of free spins to a chosen multiplier option. Picking a starting option sets the
 * free-spin count. During free spins, that same count is handed to the wilds multiplier mechanic
 * before payline evaluation, and it replaces the awarded spins on a retrigger. Both model hooks
 * are attached in Init and detached in Unload, and the wilds multiplier is looked up once in Init.
 */
using System.Collections.Generic;

public sealed class FreeSpinsWithMultipliers : CustomMechanics
{
    public Multipliers _startingOption { get; private set;}
    private WildsMultiplier _wildsMulitiplier;

    public enum Multipliers
    {
        x2x3x5,
        x3x5x8,
        x5x8x10,
        x8x10x15,
        x10x15x30,
        END
    }

    protected override void Init()
    {
        _wildsMulitiplier = _model.GetCustomMechanics<WildsMultiplier>();

        if (_wildsMulitiplier == null)
        {
            FC.Debug.LogError("No WildsMultiplier found.");
        }

        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    }

    /// <summary>
    /// Starts the feature; for example, x3x5x8 sets 20 free spins on the model and the spin button,
    /// then resets the persisted multiplier data.
    /// </summary>
    public void SetStartingOption(Multipliers m)
    {
        _startingOption = m;

        int spins = FreeSpinsFromMulitplier(m);
        _model.SetFreeSpins(spins);
        SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(spins);

        PersistedDataChangeInfoCustomFreeSpinsMultiplier.ResetMultipliers(_brain);
    }

    /// <summary>
    /// Changes only the option, leaving the spin count and persisted multipliers untouched.
    /// </summary>
    public void SetContinuousOption(Multipliers m)
    {
        _startingOption = m;
    }

    /// <summary>
    /// Higher multiplier sets give fewer spins, from 25 for x2x3x5 down to 10 for x10x15x30; END
    /// falls through to 0.
    /// </summary>
    private int FreeSpinsFromMulitplier(Multipliers m)
    {
        int freeSpins = 0;
        switch (m)
        {
            case Multipliers.x2x3x5:
                freeSpins = 25;
                break;
            case Multipliers.x3x5x8:
                freeSpins = 20;
                break;
            case Multipliers.x5x8x10:
                freeSpins = 15;
                break;
            case Multipliers.x8x10x15:
                freeSpins = 13;
                break;
            case Multipliers.x10x15x30:
                freeSpins = 10;
                break;
        }
        return freeSpins;
    }

    private void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        if(_wildsMulitiplier == null)
            return;

        if(_model._isFreeSpinningOrWonFreeSpins)
            _wildsMulitiplier.ApplyMultiplier(rawSpinResults, FreeSpinsFromMulitplier(_startingOption));
    }

    private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
    {
        // A retrigger during free spins awards the option's count instead of the resolved amount,
        // for example 15 for x5x8x10.
        if(summary._freeSpins != 0 && _model._isFreeSpinningOrWonFreeSpins)
        {
            summary._freeSpins = FreeSpinsFromMulitplier(_startingOption);

            if(!_model.SimulatorRunning())
                FC.Debug.LogFormat("FreeSpnsWithMultipliers: retrigger : {0:N0} with {1}", summary._freeSpins, _startingOption);
        }
    }
}
