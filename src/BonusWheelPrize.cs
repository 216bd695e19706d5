/*
 * Holds one wheel prize as a type and a value; plain coin prizes scale with the bet.
 */
using DG.Tweening;
using UnityEngine;

public class BonusWheelPrize
{
    public BonusWheelPrizeType _type;
    public double _value;

    public BonusWheelPrize(double coin)
    {
        _value = coin;
        _type = BonusWheelPrizeType.CoinValue;
    }

    public BonusWheelPrize(BonusWheelPrizeType type, double value)
    {
        _type = type;
        _value = value;
    }

    public double GetCoinTotal(double betAmount)
    {
        if (_type != BonusWheelPrizeType.CoinValue)
            ZENLANIX.Debug.LogError("BonusWheelPrize.GetCoinTotal: type is " + _type + ", not sure this is what you want to do.");

        // For example, a value of 5 with a bet of 100 returns 500.
        return _value * betAmount;
    }
}
