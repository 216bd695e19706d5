/*
 * Keeps a running jackpot amount and shows it through a credit balance display, scaled by the slot
 * machine's current bet. Both new amounts and bet changes go through SetAmount, which either snaps
 * the display down or animates the difference up.
 */
using UnityEngine;

public class JackpotCounter : MonoBehaviour
{

    public TextBoxProxy _description;
    public CreditBalance _creditBalance;

    private double _currentAmount;

    private void Start()
    {
        _creditBalance.Reset();
        // Rescales the shown value on every bet change without changing the stored amount.
        SlotMachine.instance.OnBetAmountChange += OnBetAmountChange;
    }

    private void OnBetAmountChange(double d)
    {
        SetAmount(_currentAmount);
    }

    public void AddToCounter(double amount, float animTime = 0.0f)
    {
        _currentAmount += amount;
        SetAmount(_currentAmount, animTime);
    }

    public void SetAmount(double amount, float animTime = 0.0f)
    {
        _currentAmount = amount;
        double value = _currentAmount / ProgressiveLite.PRIZEPOOL_MOD * (double)SlotMachine.instance._model._currentBetAmount;

        // A lower value cannot be animated as an addition, so the display is reset and filled at
        // once; a higher value adds only the difference, animated unless animTime is zero.
        if (value < (double)_creditBalance._actualCredits)
        {
            _creditBalance.Reset();
            _creditBalance._uiUpdateForceStop = true;
            _creditBalance.AddCredits(value, true);
        }
        else
        {
            bool forceStop = animTime == 0f;
            _creditBalance._uiUpdateForceStop = forceStop;
            _creditBalance.AddCredits(value - (double)_creditBalance._actualCredits, forceStop, false,
                CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0d, animTime);
        }
    }

    public void SetText(string text)
    {
        if (_description != null)
        {
            _description.text = text;
        }
    }
}
