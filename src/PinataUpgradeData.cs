/*
 * Holds one rank's upgrade threshold and coin amounts, as parsed from tuning by
 * PinataUpgradeManager.
 */
using System;

[Serializable]
public class PinataUpgradeData
{
    public int _pointsToNextLevel;
    public double _coinAmountPerTap;
    public double _coinAmountTotal;
    public double _epicCoinAmountTotal;

    public PinataUpgradeData()
    {

    }
}
