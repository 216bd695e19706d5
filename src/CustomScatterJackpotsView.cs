/*
 * Shows each jackpot prize as its multiplier times the current bet, and refreshes the prizes
 * whenever the slot machine reports a new bet.
 */
using UnityEngine;

public class CustomScatterJackpotsView : MonoBehaviour
{

    private CustomScatterJackpots _mechanic;
    public TextBoxProxy[] _prizeTexts;

    void Start()
    {
        _mechanic = SlotMachine.instance._model.GetCustomMechanics<CustomScatterJackpots>();
        SlotMachine.instance.OnBetAmountChange += OnBetAmountChange;
        // Runs once at start so the prizes show the current bet before any change event fires.
        OnBetAmountChange(SlotMachine.instance._model._currentBetAmount);
    }
    private void OnBetAmountChange(double betAmount)
    {
        for (int i = 0; i < _prizeTexts.Length; i++)
        {
            // Text i uses multiplier i, so a multiplier of 50 at a bet of 2 shows "100".
            double x = _mechanic._jackpotMultipliers[i];
            _prizeTexts[i].text = (x * betAmount).ToString("N0");
        }

    }
}
