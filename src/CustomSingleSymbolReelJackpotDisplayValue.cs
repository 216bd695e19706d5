/*
 * Shows a jackpot prize amount in a text box. It recomputes the amount from the current bet at
 * startup and again on every bet change, formatted with group separators.
 */
using UnityEngine;

public class CustomSingleSymbolReelJackpotDisplayValue : MonoBehaviour
{
    public TextBoxProxy _textBox = null;
    public CustomSingleSymbolReelJackpotRespins.JpSymbolPrizeType _jackpotType;

    /// <summary>
    /// Subscribing in Awake and unsubscribing in OnDestroy keeps the handler tied to this object's
    /// lifetime.
    /// </summary>
    private void Awake()
    {
        SlotMachine.instance.OnBetAmountChange += UpdateJackpotAmount;

        UpdateJackpotAmount(SlotMachine.instance._model._currentBetAmount);
    }

    private void OnDestroy()
    {
        SlotMachine.instance.OnBetAmountChange -= UpdateJackpotAmount;
    }

    private void UpdateJackpotAmount(double betAmount)
    {
        _textBox.text = CustomSingleSymbolReelJackpotRespins.JackpotSymbolData.GetPrizeValueForType(betAmount, _jackpotType).ToString("N0");
    }
}
