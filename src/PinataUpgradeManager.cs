/*
 * Holds pinata tuning and the player's shared upgrade progress in static state. The static
 * constructor registers for tuning data. When it arrives, the unlock levels, per-rank upgrade
 * values, upgrade-point thresholds and effect configs are parsed, the persisted data is bound, and
 * unlocks are checked. Pinata plays fill a shared meter that grants upgrade points, which
 * PinataData spends to level individual pinatas. Methods that read _data or the parsed lists
 * expect the tuning callback to have run first.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public static class PinataUpgradeManager
{
    private const int CURRENT_PINATA_TOTAL = 11;
    private const int CURRENT_VFX_TOTAL = 5;

    private static List<int> _pointsToUpgradeList;
    private static List<PinataUpgradeData> _allPinatasUpgradeData;
    private static List<PinataVfxConfig> _allPinatasVfxConfigs;
    private static List<int> _pinataUnlockLevels;

    private static PersistedData _data;
    /// <summary>
    /// Set only once tuning and persisted data are in place; the unlock checks return early until
    /// then.
    /// </summary>
    private static bool _hasData;

    private static int _forcePinataRank;

    static PinataUpgradeManager()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);
        _forcePinataRank = -1;
    }

    private static void GotTuningData(TuningData data)
    {
        ParseUnlockLevels(data._pld);
        ParseUpgradeTuning(data._pud);
        ParsePointsPerUpgrade(data._pupd);
        ParseVfxTuning(data._pvc);

        _data = DataPersister.instance._data;
        _hasData = true;

        // Only a missing or empty list is replaced, so existing unlocks are kept.
        if (_data.unlockedPinatas == null || _data.unlockedPinatas.Count == 0)
        {
            _data.unlockedPinatas = new List<PinataData>();
        }

        CheckForUnlockPinatas();
    }

    public static List<int> GetPinataUnlockList()
    {
        return _pinataUnlockLevels;
    }

    public static bool DidPinataUnlock(out int rank)
    {
        rank = -1;
        if (!_hasData)
        {
            return false;
        }

        var currentXPLevel = (int) DataPersister.instance._data.xpLevel;
        // An entry counts as new when its index lies past the end of unlockedPinatas. With unlock
        // levels [1, 5, 10], XP level 6 and one pinata owned, index 1 is added with rank 1 and
        // reported.
        for (int i = 0, count = _pinataUnlockLevels.Count; i < count; i++)
        {
            if (_pinataUnlockLevels[i] <= currentXPLevel)
            {
                if (i > _data.unlockedPinatas.Count - 1)
                {
                    _data.unlockedPinatas.Add(new PinataData() { _rank = i });
                    rank = i;
                    // Only the first new unlock is reported per call, while CheckForUnlockPinatas
                    // adds all of them.
                    return true;
                }
            }
        }

        return false;
    }

    public static void CheckForUnlockPinatas()
    {
        if (!_hasData)
        {
            return;
        }

        var currentXPLevel = (int) DataPersister.instance._data.xpLevel;
        for (int i = 0, count = _pinataUnlockLevels.Count; i < count; i++)
        {
            if (_pinataUnlockLevels[i] <= currentXPLevel)
            {
                if (i > _data.unlockedPinatas.Count - 1)
                {
                    _data.unlockedPinatas.Add(new PinataData() {_rank = i});
                }
            }
        }
    }

    public static PinataData GetRandomPinata(bool startPinata, out bool epic)
    {
        epic = UnityEngine.Random.value < 0.2f; //20% chance of epic pinata

        int index;
        // A start pinata, once chosen, is cached in the log as its index and reused until
        // ResetStartPinata sets it to -1, as long as the index is still within the unlocked list.
        var cachedIndex = DataPersister.instance._log.startPinata;
       
        if (startPinata && cachedIndex != -1 && cachedIndex < _data.unlockedPinatas.Count)
        {
            index = cachedIndex;
        }
        else
        {
            // Range with int bounds excludes the maximum, so any unlocked pinata can be picked.
            index = UnityEngine.Random.Range(0, _data.unlockedPinatas.Count);   
            if (startPinata)
            {
                DataPersister.instance._log.startPinata = index;
            }
        }

        return _data.unlockedPinatas[index];
    }

    public static void ResetStartPinata()
    {
        DataPersister.instance._log.startPinata = -1;
    }

    public static int GetPointsForCurrentUpgradeLevel()
    {
        var upgradeLevel = _data.currentUpgradeLevel;
        // Levels past the end of the threshold list reuse its last entry, so the final threshold
        // repeats for every later level.
        if (_data.currentUpgradeLevel >= _pointsToUpgradeList.Count)
        {
            upgradeLevel = _pointsToUpgradeList.Count - 1;
        }

        return _pointsToUpgradeList[upgradeLevel];
    }

    public static int GetPointsForNextUpgradeLevel()
    {
        var nextLevel = _data.currentUpgradeLevel + 1;
        if (_data.currentUpgradeLevel + 1 >= _pointsToUpgradeList.Count)
        {
            nextLevel = _pointsToUpgradeList.Count - 1;
        }

        return _pointsToUpgradeList[nextLevel];
    }

    public static int GetCurrentPointsForUpgradeLevel()
    {
        return _data.pointsInUpgradeLevel;
    }

    /// <summary>
    /// With viewOnly the meter is left unchanged; the call only tells whether one more play would
    /// earn an upgrade point.
    /// </summary>
    public static bool AddPinataPlay(bool viewOnly)
    {
       
        if (viewOnly)
        {
            return CheckForUpgradePointView(_data.pointsInUpgradeLevel + 1);
        }

        _data.pointsInUpgradeLevel++;
        return CheckForNewUpgradePoint();
    }

    public static bool TrySpendUpgradePoint()
    {
        if (_data.upgradePoints > 0)
        {
            _data.upgradePoints--;
            return true;
        }

        return false;
    }

    public static bool CheckForNewUpgradePoint()
    {
        var currentPointsNeededForNextUpgrade = GetPointsForCurrentUpgradeLevel();
        // Example: with thresholds [3, 5] at level 0, reaching 3 points moves the level to 1,
        // empties the meter and banks one upgrade point. At the last level the level stays put and
        // the final threshold repeats.
        if (currentPointsNeededForNextUpgrade <= _data.pointsInUpgradeLevel)
        {
            if (_data.currentUpgradeLevel != _pointsToUpgradeList.Count - 1)
            {
                _data.currentUpgradeLevel++;
            }
            _data.pointsInUpgradeLevel = 0;
            _data.upgradePoints++;
            
            return true;
        }

        return false;
    }

    private static bool CheckForUpgradePointView(float pointsInUpgradeLevel)
    {
        var currentPointsNeededForNextUpgrade = GetPointsForCurrentUpgradeLevel();
        return currentPointsNeededForNextUpgrade <= pointsInUpgradeLevel;
    }

    public static void AddUpgradePoints(int total)
    {
        PersistedData persistedData = _data;
        persistedData.upgradePoints += total;
    }

    public static double GetNormalCoinTotalForRank(int rank)
    {
        // Rank indexes the parsed list directly, so it must be below the number of parsed entries.
        var upgradeData = _allPinatasUpgradeData[rank];
        return upgradeData._coinAmountTotal;
    }

    public static double GetCoinsPerTapRank(int rank)
    {
        var upgradeData = _allPinatasUpgradeData[rank];
        return upgradeData._coinAmountPerTap;
    }

    public static double GetEpicCoinTotalForRank(int rank)
    {
        var upgradeData = _allPinatasUpgradeData[rank];
        return upgradeData._epicCoinAmountTotal;
    }

    public static int GetUpgradePointsNeededForRank(int rank)
    {
        var upgradeData = _allPinatasUpgradeData[rank];
        return upgradeData._pointsToNextLevel;
    }

    public static PinataVfxConfig GetVfxConfigForRank(int rank)
    {
        return _allPinatasVfxConfigs[rank];
    }

    public static void ForcePinataRank(int rank)
    {
        _forcePinataRank = rank;
    }

    #region tuning parsing

    private static void ParseUnlockLevels(string tuning)
    {
        _pinataUnlockLevels = new List<int>();

        // Empty pieces from stray commas are dropped; int.Parse throws on any remaining piece that
        // is not an integer.
        var splitTuning = tuning.Split(new char[] {','}, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0, count = splitTuning.Length; i < count; i++)
        {
            _pinataUnlockLevels.Add(int.Parse(splitTuning[i]));
        }
    }

    private static void ParsePointsPerUpgrade(string tuning)
    {
        _pointsToUpgradeList = new List<int>();

        var splitTuning = tuning.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0, count = splitTuning.Length; i < count; i++)
        {
            _pointsToUpgradeList.Add(int.Parse(splitTuning[i]));
        }
    }

    private static void ParseUpgradeTuning(string tuning)
    {
        _allPinatasUpgradeData = new List<PinataUpgradeData>();

        int currentPinata = 0;

        // Each run of four comma-separated integers becomes one rank's data, in match order:
        // threshold, coins per tap, normal total, epic total. Text between runs is ignored.
        var matches = Regex.Matches(tuning, @"(\d+,\d+,\d+,\d+)");
        foreach (Match regExMatch in matches)
        {
            var parts = regExMatch.Groups[0].Value.Split(',');

            int index = 0;
            PinataUpgradeData data = new PinataUpgradeData();
            data._pointsToNextLevel = int.Parse(parts[index++]);
            data._coinAmountPerTap = double.Parse(parts[index++]);
            data._coinAmountTotal = double.Parse(parts[index++]);
            data._epicCoinAmountTotal = double.Parse(parts[index++]);

            _allPinatasUpgradeData.Add(data);

            currentPinata++;
            if (currentPinata >= CURRENT_PINATA_TOTAL)
            {
                currentPinata = 0;
            }

        }
    }

    public static void ParseVfxTuning(string tuning)
    {
        _allPinatasVfxConfigs = new List<PinataVfxConfig>();

        int currentPinata = 0;
        int currentVfxType = 0;

        // Matches are used three at a time per rank, as tap, break and epic break effects; a new
        // config is created at the start of each group.
        var matches = Regex.Matches(tuning, @"(\d+),(\d+),(\d+),(\d+),(\d+)");
        foreach (Match regExMatch in matches)
        {
            if(currentVfxType == 0)
            {
                _allPinatasVfxConfigs.Add(new PinataVfxConfig());
            }
            
            List<KeyValuePair<int, int>> effects = new List<KeyValuePair<int, int>>();
            // Groups 1 to 5 give one value per effect slot. Only positive values are kept, paired
            // with the zero-based slot index, so 0,2,0,1,0 yields pairs (1,2) and (3,1).
            for (int i = 1; i < CURRENT_VFX_TOTAL + 1; i++)
            {
                int value = int.Parse(regExMatch.Groups[i].Value);
                if (value > 0)
                {
                    effects.Add(new KeyValuePair<int, int>(i - 1, value));
                }
            }

           switch(currentVfxType)
           {
               case 0:
                   _allPinatasVfxConfigs[currentPinata]._tapEffects = effects;
                   break;

               case 1:
                   _allPinatasVfxConfigs[currentPinata]._breakEffects = effects;
                   break;

               case 2:
                   _allPinatasVfxConfigs[currentPinata]._epicBreakEffects = effects;
                   break;
           }

            currentVfxType++;
            if (currentVfxType >= 3)
            {
                currentVfxType = 0;
                currentPinata++;
            }
        }
    }
    #endregion
}
