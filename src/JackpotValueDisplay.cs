#region

using System;
using UnityEngine;
using Random = UnityEngine.Random;

#endregion

/// <summary>
/// Shows one jackpot prize for the current bet, refreshed on every bet change; the listener added
/// in Awake is removed in OnDestroy so the singleton never calls a destroyed display.
/// </summary>
public class JackpotValueDisplay : MonoBehaviour
{
    //  Fields  ==========================

    #region Public

    public TextBoxProxy _textBox;
    public DragonsPearlMechanic.JpSymbolPrizeType _jackpotType;

    #endregion

    //   Unity  ==========================

    #region Unity

//---------------------------------------------------------------------------------------------------------------

    private void Awake()
    {
        // Add a listener for the BetAmount.
        SlotMachine.instance.OnBetAmountChange += UpdateJackpotAmount;

        // Show the correct JP Amounts on awake
        UpdateJackpotAmount(SlotMachine.instance._model._currentBetAmount);
    }

//---------------------------------------------------------------------------------------------------------------

    private void OnDestroy()
    {
        // Remove the listener for the BetAmount.
        SlotMachine.instance.OnBetAmountChange -= UpdateJackpotAmount;
    }

    #endregion

    //   Methods  ==========================

    #region Private

//---------------------------------------------------------------------------------------------------------------

    private void UpdateJackpotAmount(double betAmount)
    {
        // "N0" formats with thousands separators and no decimals, so a fractional prize is rounded
        // for display, e.g. 12345.6 shows as "12,346".
        _textBox.text = DragonsPearlMechanic.JackpotSymbolData.GetPrizeValueForType(
            betAmount, _jackpotType).ToString("N0");
    }

    #endregion
}
