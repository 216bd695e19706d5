/*
 * During free spins, passes the model's current free-spin count to the wilds multiplier mechanic
 * before each payline's best result is chosen. The multiplier mechanic is looked up once in Init,
 * and the payline hook is removed on Unload.
 */
using UnityEngine;

public sealed class FreeSpinsMultipliers : CustomMechanics
{
    private WildsMultiplier _wildsMulitiplier;

    protected override void Init()
    {
        _wildsMulitiplier = _model.GetCustomMechanics<WildsMultiplier>();

        if(_wildsMulitiplier == null)
        {
            FC.Debug.LogError("No WildsMultiplier found.");
        }
        
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    }

    private void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
    {
        // Skipped outside free spins, or when no multiplier mechanic was found.
        if(_model._isFreeSpinningOrWonFreeSpins && _wildsMulitiplier != null)
            _wildsMulitiplier.ApplyMultiplier(rawSpinResults, _model._numFreeSpins);
    }
}
