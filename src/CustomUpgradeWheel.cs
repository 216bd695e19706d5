/*
 * Adds a multi-round upgrade wheel bonus that is triggered by a scatter of _wheelSymbolValue. Init
 * registers a scatter rule with _triggerCount as both bounds and hooks the payline evaluation
 * event. When that scatter appears, OnBeforeDetermineBestResultOnPayline takes the picks from the
 * server spin or rolls them locally, then writes the resulting multiplier into that scatter's
 * payout. Unload removes the handlers that Init added. Debug buttons can force spins that land the
 * wheel or an all-upgrade run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomUpgradeWheel : CustomMechanics
{

    public bool _addWheelDebugButton = true;

    public SymbolValue _wheelSymbolValue;
    public int _triggerCount;
    public WheelInfo[] _wheelData;
    public double _jackpotMultiplier;

    public double _prizeMultiplier {get; private set;}
    /// <summary>
    /// Holds one entry per round reached; the last entry decides the prize.
    /// </summary>
    public List<int> _wheelPicks {get; private set;}

    private bool _hasWheel;
    /// <summary>
    /// Set when a forced jackpot check succeeds, so that the next resolve keeps the current picks
    /// instead of rolling again.
    /// </summary>
    private bool _forcedJP;

    [System.Serializable]
    public class WheelInfo
    {
        public double[] _multipliers;
    }

    protected override void Init()
	{
        _wheelPicks = new List<int>();

        SlotMachineSpinResolverModel.ScatterMatchInfo scatterInfo = new SlotMachineSpinResolverModel.ScatterMatchInfo();
		scatterInfo._symbol = _wheelSymbolValue;
		scatterInfo.SetNumRequired(_triggerCount, _triggerCount);

		_model._spinResolver._scatterMatchData.Add(scatterInfo);
        _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }

    public override void Unload()
    {
        _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

	public void OnBeforeDetermineBestResultOnPayline (SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
	{
        // The flag is used once: this call returns without touching the picks, the multiplier or
        // any payout.
        if(_forcedJP)
        {
            _forcedJP = false;
            return;
        }

        // Reset first so that spins without the scatter report no wheel and a zero multiplier.
        _prizeMultiplier = 0;
        _wheelPicks.Clear();
        _hasWheel = false;

        foreach(PaylineResult result in rawSpinResults._scatter)
        {
            if(result._symbol == _wheelSymbolValue)
            { 
                _hasWheel = true;

                if(ServerSpinsManager.UseServerSpins)
                {
                    var spin = ServerSpinsManager.GetCurrentSpin();
                    // The server selections replace the list instance rather than filling the
                    // existing one.
                    _wheelPicks = spin._bonusWheelSelections.Map(b => (int) b).ToList();
                }
                else
                {
                    GenerateWheelPicks();
                }

                if(!SlotMachine.instance._simulatorSkipLogs)
                    FC.Debug.Log($"CustomUpgradeWheel wheel picks: ({string.Join(", " , _wheelPicks.MapArr(i => i.ToString()))})");

                _prizeMultiplier = GetPayoutForWheelPicks();
                result._payOutUnsafe = _prizeMultiplier;

                // Only the first matching scatter result is paid.
                break;
            } 
        }
    }

    private void GenerateWheelPicks()
    {
        _wheelPicks.Clear();

        for (int i = 0; i < _wheelData.Length; i++)
        {
            var data = _wheelData[i];

            int prizeCount = data._multipliers.Length;
            // The upper bound is exclusive, so the roll is 0..prizeCount, and prizeCount itself is
            // the upgrade slot. With 3 multipliers, a roll of 3 moves on to the next round, while
            // a roll of 1 stops here.
            int result = Random.Range(0, prizeCount + 1);
            _wheelPicks.Add(result);

            if(result == prizeCount)
                continue;

            break;
        }
    }

    private double GetPayoutForWheelPicks()
    {
        // Only the final round's pick pays. For example, picks [4, 2] read
        // _wheelData[1]._multipliers[2], and an upgrade pick on the last round pays
        // _jackpotMultiplier.
        int roundIndex = _wheelPicks.Count - 1;
        var data = _wheelData[roundIndex];
        int prizeIndex = _wheelPicks[roundIndex];

        if(prizeIndex < data._multipliers.Length)
            return data._multipliers[prizeIndex];

        if(roundIndex == _wheelData.Length - 1)
            return _jackpotMultiplier;

        // Reached when the final pick is an upgrade slot in a round other than the last one; the
        // wheel then pays 0.
        FC.Debug.LogError($"CustomUpgradeWheel.GetPayoutForWheelPicks: invalid prize index roundIndex({roundIndex}), prizeIndex({prizeIndex})");
        return 0;
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        if(_addWheelDebugButton)
        {
            buttons.Add(debug.AddButton("Force Wheel", () =>
            {
                // The condition reads _hasWheel as the latest OnBeforeDetermineBestResultOnPayline
                // left it.
                h.ForceCustom(() => _hasWheel, false);
            }, true, OptionsScreenDebugButtons.Visiblity.Both));

            buttons.Add(debug.AddButton("Force Wheel Jackpot", () =>
            {
                h.ForceCustom(() => _hasWheel && IsJackpot(), false);
            }, true, OptionsScreenDebugButtons.Visiblity.Both));
        }
    }

    private bool IsJackpot()
    {
        // Every pick must equal _wheelData.Length; the first pick that differs logs its index and
        // fails the check.
        for (int i = 0; i < _wheelPicks.Count; i++)
        {
            if(_wheelPicks[i] != _wheelData.Length)
            {
                FC.Debug.Log("No upgrade in pick: " + i);
                return false;
            }
        }

        // On success, the flag makes the next resolve skip, so these picks and the multiplier stay
        // unchanged.
        _forcedJP = true;

        return true;
    }
}
