/*
 * Full-screen bet picker with four buttons, each mapped to an index into the slot machine's bet
 * table. Awake destroys the window when there are fewer than four text slots or bet amounts, or
 * when tournament play isn't allowed. Start fills the indexes from the highest, mid, min and a
 * non-tournament bet, applies a per-theme override from tuning data, hides duplicate buttons and
 * labels each slot. BetButtonClicked either applies the chosen bet or opens the credit store.
 */
using System;
using System.Collections.Generic;
using UnityEngine;



public class TournamentBetInterstitial : FullScreenWindow
{
    public static TournamentBetInterstitial instance;
    public TextBoxProxy _prizePool;
    public TextBoxProxy[] _betAmountsText;
    public GameObject[] _betButtons;
    List<int> _betAmountIndex;
    /// <summary>
    /// Set true only when one of the first three buttons is picked with enough credits; every click
    /// first resets it to false.
    /// </summary>
    public static bool selectedBetAmount = false;

    public override void Awake()
    {
        if ( _betAmountsText.Length < 4)
        {
            Destroy(gameObject);
            ZENLANIX.Debug.LogError("TournamentBetDialog.Start: needs 4 buttons");
            return;
        }

        if (SlotMachine.instance._model._betAmounts.Length < 4)
        {
            Destroy(gameObject);
            ZENLANIX.Debug.LogError("TournamentBetDialog.Start: shouldn't have opened, not enough bets possible");
            return;
        }
        if(!TournamentDataManager.instance.CanPlayInTournament(true))
        {
            Destroy(gameObject);
            ZENLANIX.Debug.LogError("TBI: ABORTING TOURNAMENT BET DIALOG BECAUSE YOU CANNOT PLAY IN THE DAMN TOURNEY");
        }
        base.Awake();
        instance = this;
    }

    public override void Start()
    {
        base.Start();

        _prizePool.text = "<sprite=0>" + TournamentDataManager._data.prizePool.ToString("N0");

        var betAmounts = SlotMachine.instance._model._betAmounts;
        var td = TuningDataManager._data;

        _betAmountIndex = new List<int>();
        // Slot order: 0 is the last (highest-index) bet, 1 mid, 2 min, and 3 comes from
        // GetNonValidTournamentBet.
        _betAmountIndex.Add(betAmounts.Length - 1);
        _betAmountIndex.Add(TournamentDataManager.instance.GetMidBetIndex());
        _betAmountIndex.Add(TournamentDataManager.instance.GetMinBetIndex());
        _betAmountIndex.Add(TournamentDataManager.instance.GetNonValidTournamentBet());

        if (td != null && td.tourneyBetInterstitialValues != null)
        {
            if (td.tourneyBetInterstitialValues.ContainsKey(SlotMachine.instance._themeId) && !string.IsNullOrEmpty(td.tourneyBetInterstitialValues[SlotMachine.instance._themeId]))
            {
                var valueString = td.tourneyBetInterstitialValues[SlotMachine.instance._themeId];
                // The tuning value is a dash-separated list of bet amounts, one per slot in the
                // same order. An amount with no matching bet index keeps that slot's default, and
                // fewer than three values are ignored. Example: "500-250-100" replaces slots 0 to
                // 2 and leaves slot 3.
                var valuesSplit = valueString.Split('-');
                if (valuesSplit != null && valuesSplit.Length >= 3)
                {
                    for (int i = 0; i < valuesSplit.Length; i++)
                    {
                        var betIndex = TournamentDataManager.instance.GetBetIndexForValue(double.Parse(valuesSplit[i], System.Globalization.CultureInfo.InvariantCulture));
                        if (betIndex != -1)
                        {
                            _betAmountIndex[i] = betIndex;
                        }
                    }
                }
            }
        }

        // Equal indexes mean the same bet, so the duplicate button is hidden; slot 3 is never
        // hidden.
        if (_betAmountIndex[1] == _betAmountIndex[0])
        {
            _betButtons[1].SetActive(false);
        }

        if (_betAmountIndex[2] == _betAmountIndex[1] || _betAmountIndex[2] == _betAmountIndex[0])
        {
            _betButtons[2].SetActive(false);
        }

        for (var i = 0; i < _betAmountIndex.Count; i++)
        {
            // Labels are set even for hidden buttons.
            _betAmountsText[i].text = SlotMachine.instance._model._betAmounts[_betAmountIndex[i]].ToString("N0");
        }

        DoneLoading();
    }

    public void BetButtonClicked(int index)
    {
        selectedBetAmount = false;
        var betAmount = SlotMachine.instance._model._betAmounts[_betAmountIndex[index]];
        // When credits are below the bet, the window closes at once and the credit store opens
        // instead.
        if (CreditBalance.instanceTotalCredits._actualCredits < betAmount)
        {
            HideAndShowCoinStore();
        }
        else
        {
            // The difference between the target and current index is passed, so a target of 5 from
            // a current index of 2 passes 3.
            SlotMachine.instance.ChangeBetIndex(_betAmountIndex[index] - SlotMachine.instance._model._currentBetAmountIndex, false);
            if (index < 3)
            {
                selectedBetAmount = true;
            }
            Hide();
        }
    }
    private void HideAndShowCoinStore()
    {
        HideImmediately();
        UiManager.instance.AddCreditsButton();
    }
}
