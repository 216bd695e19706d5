/*
 * Shows the bonus wheel for a spin that awarded minigame plays. RunView seeds the mechanic, rolls
 * the first result, spawns the wheel and waits until it is gone. The wheel's SpinStart and
 * SpinComplete events then alternate. The mechanic has already applied each result when it was
 * rolled, so the handlers only refresh counters and survivors, then roll the next target or hide
 * the wheel when spins run out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class SurvivorsBonusWheelMechanicView : CustomMechanicsView
{
    SurvivorsBonusWheelMechanic _mechanic;
    SlotMachine _sm;

    public SurvivorsBonusWheel _wheelPrefab;
    private SurvivorsBonusWheel _wheel;

    protected override void Init()
    {
        _mechanic = SlotMachine.instance._model.GetCustomMechanics<SurvivorsBonusWheelMechanic>();
        _sm = SlotMachine.instance;
        base.Init();
    }

    protected override void Unload()
    {
        base.Unload();
    }

    public override bool ShouldRun()
    {
        var result = SlotMachine.instance._model._currentSpinResultSummary._minigamePlays > 0;
        return result;
    }

    public override IEnumerator RunView()
    {
        _mechanic._playerSurvivorId = SurvivorsBonusTriggerView.instance._playerSurvivorId;
        _mechanic._winnings = 0;
        _mechanic._spins = SurvivorsBonusWheelMechanic.STARTING_SPINS;
        _mechanic._credits = SurvivorsBonusTrigger.instance._cbp._credits;

        // The player's slot must be active before the first roll, because GetWinningPrizes returns
        // prizes only for active slots.
        _mechanic._survivorsActivated[_mechanic._survivorsVisualMap[_mechanic._playerSurvivorId]] = true;
        _mechanic.RandomizePrizes();

        _wheel = GameObject.Instantiate(_wheelPrefab);
        _wheel.SpinStart += OnSpinStart;
        _wheel.SpinComplete += OnSpinComplete;

        _wheel.SetSlicePrizes(_mechanic._slicePrizes, 1);
        _wheel.SetTargetSlice(_mechanic._currentDestination);

        _wheel.SetAllSurvivorsEnabled(false);
        _wheel.SetSurvivorEnabled(_mechanic._survivorsVisualMap[_mechanic._playerSurvivorId], true);

        _wheel.SetWinningsCount(0);
        // This is read after the first roll, so any extra spins that roll won are already counted.
        _wheel.SetSpinsCount(_mechanic._spins);
        _wheel.SetBonusCount(_mechanic._credits);

        // Unity reports a destroyed object as null, so the coroutine ends once the wheel
        // GameObject is destroyed.
        while (_wheel != null)
        {
            yield return null;
        }
    }

    private void OnSpinStart()
    {
        // The counter drops when the wheel starts turning; extra spins were already added at roll
        // time.
        _mechanic._spins--;
        UpdateSpinsView();
    }

    private void OnSpinComplete()
    {
        foreach (var prize in _mechanic._winningPrizes)
        {
            switch (prize._type)
            {
                case BonusWheelPrizeType.CoinValue:
                    UpdateWinningsView();
                    break;
                case BonusWheelPrizeType.Jackpot:
                    UpdateWinningsView();
                    break;
                case BonusWheelPrizeType.Teamup:
                    UpdateSurvivorsView();
                    // The mechanic already changed the slice types during the roll; this only
                    // redraws them.
                    if (_mechanic.AreAllSurvivorsActivated())
                    {
                        ReplaceTeamupSlices();
                    }
                    break;
                case BonusWheelPrizeType.ExtraWheelSpins:
                    UpdateSpinsView();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // The next result is rolled only now, after the finished spin's counters are shown.
        if (_mechanic._spins > 0)
        {
            _mechanic.RandomizePrizes();
            _wheel.SetTargetSlice(_mechanic._currentDestination);
        }
        else
        {
            _wheel.Hide();
        }
    }

    private void UpdateWinningsView()
    {
        _wheel.SetWinningsCount(_mechanic._winnings);
    }

    private void UpdateSpinsView()
    {
        _wheel.SetSpinsCount(_mechanic._spins);
    }

    private void OverrideSpinsView(int spins)
    {
        _wheel.SetSpinsCount(spins);
    }

    private void UpdateSurvivorsView()
    {
        for (int i = 0; i < _mechanic._survivorsActivated.Length; i++)
        {
            if (_mechanic._survivorsActivated[i])
            {
                _wheel.SetSurvivorEnabled(i, true);
            }
        }
    }

    private void ReplaceTeamupSlices()
    {
        _wheel.ReplaceTeamupSlices();
    }
}
