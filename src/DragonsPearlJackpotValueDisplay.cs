/*
 * Shows the prize for one jackpot type at the current bet, with thousands separators, and
 * refreshes it on every bet change. Awake subscribes and fills the text once; OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class DragonsPearlJackpotValueDisplay : MonoBehaviour
{
    public TextBoxProxy _textBox;
    public DragonsPearlMechanic.JpSymbolPrizeType _jackpotType;

    void Awake()
    {
        SlotMachine.instance.OnBetAmountChange += UpdateJackpotAmount;
        UpdateJackpotAmount(SlotMachine.instance._model._currentBetAmount);
    }

    void OnDestroy()
    {
        SlotMachine.instance.OnBetAmountChange -= UpdateJackpotAmount;
    }

    void UpdateJackpotAmount(double betAmount)
    {
        _textBox.text = DragonsPearlMechanic.JackpotSymbolData.GetPrizeValueForType(betAmount, _jackpotType).ToString("N0");
    }
}
