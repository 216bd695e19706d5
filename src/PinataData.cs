/*
 * A serializable progress record for one pinata, holding its rank, upgrade level and points toward
 * the next level. Coin values, tap amount, upgrade threshold and effect lists are all looked up
 * from PinataUpgradeManager by rank, so the tuning must be parsed before these properties are
 * read.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class PinataData
{
    public int _upgradeLevel;
    public int _pointsInCurrentLevel;
    public int _rank;

    public PinataData()
    {
    }

    public PinataData(int upradeLevel, int pointsInCurrentLevel, int rank)
    {
        _upgradeLevel = upradeLevel;
        _pointsInCurrentLevel = pointsInCurrentLevel;
        _rank = rank;
    }

    public override string ToString()
    {
        return String.Format("{0} {1} {2}", _upgradeLevel, _pointsInCurrentLevel, _rank);
    }

    public double NormalCoinValue
    {
        get { return PinataUpgradeManager.GetNormalCoinTotalForRank(_rank); }
    }

    public double EpicCoinValue
    {
        get { return PinataUpgradeManager.GetEpicCoinTotalForRank(_rank); }
    }

    public double CoinsPerTap
    {
        get { return PinataUpgradeManager.GetCoinsPerTapRank(_rank); }
    }

    public int PointsForUpgrade
    {
        get { return PinataUpgradeManager.GetUpgradePointsNeededForRank(_rank); }
    }

    public List<KeyValuePair<int, int>> TapEffects
    {
        get { return PinataUpgradeManager.GetVfxConfigForRank(_rank)._tapEffects; }
    }

    public List<KeyValuePair<int, int>> GetBreakEffects(bool epic)
    {
        var vfxConfig = PinataUpgradeManager.GetVfxConfigForRank(_rank);

        return epic ? vfxConfig._epicBreakEffects : vfxConfig._breakEffects;
    }
    
    /// <summary>
    /// Spends one shared upgrade point through PinataUpgradeManager. Only if that succeeds does
    /// this pinata gain a point and get checked for a level up, which is reported through
    /// gotLevelUp.
    /// </summary>
    public bool AddUpgradePoint(out bool gotLevelUp)
    {
        gotLevelUp = false;
        if (PinataUpgradeManager.TrySpendUpgradePoint())
        {
            _pointsInCurrentLevel++;
            gotLevelUp = CheckForLevelUp();
            return true;
        }
       
        return false;
    }

    public bool CheckForLevelUp()
    {
        // A threshold of zero marks the top level, so no level up happens there; reaching the
        // threshold resets the count to zero, carrying no excess over.
        if (PointsForUpgrade != 0 && _pointsInCurrentLevel >= PointsForUpgrade)
        {
            _upgradeLevel++;
            _pointsInCurrentLevel = 0;
            return true;
        }

        return false;
    }
}
