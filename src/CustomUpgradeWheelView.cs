/*
 * Plays the upgrade wheel when the mechanic holds picks. One wheel is created, and for each pick
 * the slices are set from that round's multipliers plus a respin slice and the picked slice is
 * targeted. The view then waits until the static _blockRound is driven below zero elsewhere. After
 * the last round it waits until the wheel object is destroyed. ShowBetInfoMessage shows the
 * current bet, optionally times the mechanic's prize multiplier.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CustomUpgradeWheelView : CustomMechanicsView {

    /// <summary>
    /// Rounds still to come after the current one. RunView sets it and blocks until other code
    /// lowers it below zero: with 3 picks, round 0 sets 2 and round 2 sets 0.
    /// </summary>
    public static int _blockRound;

    public BonusUpgradeWheel _wheelPrefab;

    private SlotMachine _sm;
    private CustomUpgradeWheel _mechanic;
    private SlotMachineModel _model;
    private UiManagerSlotMachine _uiManagerSlotMachine;

    protected override void Init() {
        _sm = SlotMachine.instance;
        _model = _sm._model;
        _mechanic = _sm._model.GetCustomMechanics<CustomUpgradeWheel>();
        _uiManagerSlotMachine = _sm._uiManagerSlotMachine;
        base.Init();
    }

    protected override void Unload() {
        base.Unload();
    }

    public override bool ShouldRun() {
        return _mechanic._wheelPicks != null && _mechanic._wheelPicks.Count > 0;
    }

    public override IEnumerator RunView() {
        var wheel = Instantiate(_wheelPrefab);
        int roundIndex = 0;
        
        while (roundIndex < _mechanic._wheelPicks.Count) {
            var prizes = new List<BonusWheelPrize>();
            foreach(double multiplier in _mechanic._wheelData[roundIndex]._multipliers) {
                prizes.Add(new BonusWheelPrize(BonusWheelPrizeType.CoinValue, multiplier));
            }
            // The respin slice always goes last, so its index equals the number of multipliers in
            // that round.
            prizes.Add(new BonusWheelPrize(BonusWheelPrizeType.Respin, 0));
            wheel.SetSlicePrizes(prizes.ToArray(), 1);
            wheel.SetTargetSlice(_mechanic._wheelPicks[roundIndex]);
            _blockRound = (_mechanic._wheelPicks.Count - 1) - roundIndex;

            while (_blockRound >= 0) {
                yield return null;
            }

            roundIndex++;
        }

        // Unity's null comparison turns true once the wheel is destroyed, which ends the view.
        while(wheel != null) {
            yield return null;
        }
    }

    public void ShowBetInfoMessage(bool withMultiplier) {
        double prize = _model._currentBetAmount;
        if (withMultiplier) {
            prize *= _mechanic._prizeMultiplier;
        }
        _uiManagerSlotMachine.SetInformationMessagesAlpha(1f);
        InformationMessages.instance.ShowCustomMessage(prize.ToString("N0"));
    }
}
