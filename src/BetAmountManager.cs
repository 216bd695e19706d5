/*
 * Holds level-based bet ladders parsed from tuning data, plus per-theme overrides choosing which
 * rungs of a ladder a theme uses. Awake registers LoadTuningData and builds overrides from
 * GameSettings. LoadTuningData sets flags, reparses the ladders and merges tuning-data overrides
 * over the settings ones. GetBetAmountsForLevelAndTheme picks the ladder for a level, caches it in
 * _currentBetsForLevel for GetUnfilteredBetAmountIndexForBet, and then filters it by the theme's
 * override indices. All state is static and shared by every instance.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Linq;
using UnityEngine;
using System;

/// <summary>
/// Bet setting for a particular theme.
/// </summary>
public class BetSetting
{
    /// <summary>
    /// Index before the small-bets shift applied in GetDefaultBetAmountIndex.
    /// </summary>
    public int _defaultBetIndex;

    /// <summary>
    /// If specified, only the bet amounts with these indices will be used.
    /// May still be affected by small bets options.
    /// </summary>
    public List<int> _usedIndices;

    public BetSetting() {}

    public BetSetting(List<int> usedIndices, int defaultBetIndex)
    {
        _usedIndices = usedIndices;
        _defaultBetIndex = defaultBetIndex;
    }
}

public class BetAmountManager : MonoBehaviour
{
    // String that can be included in 'bet_amounts' property fetched from tuning data for flag to use
    // the smallest possible bet amounts.
    public const string SMALL_BETS_FLAG = "SMALL_BETS";

    /// <summary>
    /// When present in tuning data, sets _noBetUpsell.
    /// </summary>
    public const string NO_BET_UPSELL_FLAG = "NO_BET_UPSELL";

    public static readonly double[] _smallBets = new double[] { 1200, 4800 };
    public static double _smallMinBet { get { return _smallBets[0]; } }

    private static List<BetAmount> _betAmounts;

    /// <summary>
    /// Unfiltered ladder chosen by the latest GetBetAmountsForLevelAndTheme call; null before the
    /// first call.
    /// </summary>
    private static double[] _currentBetsForLevel;

    /// <summary>
    /// Keyed by theme id. Settings entries are added first; tuning-data entries later replace them.
    /// </summary>
    private static Dictionary<string, BetSetting> _betSettingOverrides;
    public static bool _betOverridesLoaded;

    public static bool _smallBetsEnabled;

    public static bool _noBetUpsell;

    /// <summary>
    /// LoadTuningData merges into _betSettingOverrides, which SetUpBetOverrides creates here.
    /// </summary>
    public void Awake()
    {
        TuningDataManager.instance.AddOnGotTuningDataCallback(LoadTuningData);
        SetUpBetOverrides();
        _betOverridesLoaded = true;
    }

    /// <summary>
    /// Replaces the whole dictionary, so tuning overrides merged earlier are discarded. For a
    /// theme, the first settings entry with a nonempty range wins.
    /// </summary>
    public static void SetUpBetOverrides()
    {
        // If specified from build settings, load overrides from static settings first. Can be overriden by TuningData
        _betSettingOverrides = new Dictionary<string, BetSetting>();
        if (GameSettings.instance._betRangeOverrides.Length != 0)
        {
            foreach (var betRangeOverride in GameSettings.instance._betRangeOverrides)
            {
                if (!_betSettingOverrides.ContainsKey(betRangeOverride._theme) &&
                    StringExtensions.IsNotEmpty(betRangeOverride._betRange))
                    _betSettingOverrides.Add(betRangeOverride._theme,
                        new BetSetting(ParseBetRangeOverride(betRangeOverride._betRange), betRangeOverride.defaultBetIndex));
            }
        }
    }

    /// <summary>
    /// Searches the unfiltered ladder by exact equality, so the result indexes the full ladder, not
    /// a theme-filtered list. Needs a prior GetBetAmountsForLevelAndTheme call and returns -1 when
    /// the bet is absent.
    /// </summary>
    public static int GetUnfilteredBetAmountIndexForBet(double bet)
    {
        for (int i = 0, c = _currentBetsForLevel.Length; i < c; i++)
        {
            if (_currentBetsForLevel[i] == bet)
                return i;
        }

        FC.Debug.LogError("GetUnfilteredBetAmountIndexForBet: could not find bet! " + bet);
        return -1;
    }

    /// <summary>
    /// Uses the last parsed range's upper level and, as a side effect, replaces
    /// _currentBetsForLevel.
    /// </summary>
    public static double[] GetHighestLevelBetAmounts(string themeId)
    {
        BetAmount mostRecentBetAmount = _betAmounts[_betAmounts.Count - 1];
        return GetBetAmountsForLevelAndTheme(mostRecentBetAmount._maxLevel, themeId);
    }

    public static double[] GetBetAmountsForLevelAndTheme(int level, string themeId, bool forLevelUp = false)
    {
        if (_betAmounts == null)
            return null;

        int count = _betAmounts.Count;
        if (count == 0)
            return null;

        _currentBetsForLevel = null;

        // No break, so with overlapping ranges the last match wins. A level matching no range
        // falls back to the last one; for example, with ranges 1-10 and 11-20, level 25 gets the
        // 11-20 ladder.
        for (int i = 0; i < count; i++)
        {
            BetAmount betAmountOption = _betAmounts[i];
            if (level >= betAmountOption._minLevel && level <= betAmountOption._maxLevel)
            {
                _currentBetsForLevel = betAmountOption._betAmounts;
            }
        }

        if (_currentBetsForLevel == null)
            _currentBetsForLevel = _betAmounts[count - 1]._betAmounts;

        BetSetting betSetting;

        // Overrides are skipped for level-up queries, for an empty theme, and for themes without
        // indices.
        if (!forLevelUp &&
            StringExtensions.IsNotEmpty(themeId) &&
            _betSettingOverrides != null &&
            _betSettingOverrides.Count != 0 &&
            _betSettingOverrides.TryGetValue(themeId, out betSetting) &&
            betSetting._usedIndices != null &&
            betSetting._usedIndices.Count != 0)
        {
            List<double> bets = new List<double>();
            int allBetsCount = _currentBetsForLevel.Length;
            for (int i = 0, c = betSetting._usedIndices.Count; i < c; i++)
            {
                // Out-of-range indices are skipped; if none remain, the first bet is used. For
                // example, a 6-bet ladder with indices 4,5,6,7 yields the bets at 4 and 5.
                if (betSetting._usedIndices[i] >= 0 && betSetting._usedIndices[i] < allBetsCount)
                {
                    bets.Add(_currentBetsForLevel[betSetting._usedIndices[i]]);
                }
            }

            if (bets.Count == 0)
            {
                bets.Add(_currentBetsForLevel[0]);
            }

            return bets.ToArray();
        }

        // Returns the ladder array held by _betAmounts itself, not a copy.
        return _currentBetsForLevel;
    }

    /// <summary>
    /// The lower level of the last parsed range; for a last range "20-99:" this is 20.
    /// </summary>
    public static int GetMaxLevelToUnlockAllBets()
    {
        return _betAmounts[_betAmounts.Count - 1]._minLevel;
    }



    public static void LoadTuningData(TuningData data)
    {
        _smallBetsEnabled = data.HasFlag(SMALL_BETS_FLAG);
        _noBetUpsell = data.HasFlag(NO_BET_UPSELL_FLAG);

        string betAmountsString = data.betAmounts;

        ParseConfigs(betAmountsString);

        Dictionary<string, BetSetting> betRangeOverrides = data._betRangeOverrides;

        if (betRangeOverrides != null && betRangeOverrides.Count != 0)
        {
            foreach (var betRangeOverride in betRangeOverrides)
            {
                if (_betSettingOverrides.ContainsKey(betRangeOverride.Key))
                    _betSettingOverrides[betRangeOverride.Key] = betRangeOverride.Value;
                else
                    _betSettingOverrides.Add(betRangeOverride.Key, betRangeOverride.Value);
            }
        }
    }

    /// <summary>
    /// On null input the previous ladders stay. Otherwise each match is a number or "min-max"
    /// followed by a separator run; only an exact ":" or "," is treated specially. For example,
    /// "1-10:100,200\n11:500" gives range 1-10 [100,200] and range 11-11 [500]: "200\n" and the
    /// final "500" with an empty separator each close a range.
    /// </summary>
    private static void ParseConfigs(string betData)
    {
        if (betData == null)
        {
            FC.Debug.LogError("Bets data is null");
            return;
        }

        // Level bounds are not reset between ranges, so a group without a "min-max:" prefix reuses
        // the previous bounds.
        int minLevel = 0, maxLevel = 0;
        List<double> curAmounts = new List<double>(10);

        int numBetAmounts = 0, numRanges = 0;

        _betAmounts = new List<BetAmount>();

        foreach (Match amtMatch in Regex.Matches(betData, @"([\d]+)-?(\d*)([,:\n\r]*)"))
        {
            string first = amtMatch.Groups[1].Value;
            string second = amtMatch.Groups[2].Value;
            string sep = amtMatch.Groups[3].Value;

            if (sep == ":")
            {
                minLevel = int.Parse(first);
                if (StringExtensions.IsNotEmpty(second))
                {
                    maxLevel = int.Parse(second);
                }
                else
                {
                    maxLevel = minLevel;
                }
            }
            else if (sep == ",")
            {
                curAmounts.Add(double.Parse(first));
                numBetAmounts++;
            }
            else
            {
                curAmounts.Add(double.Parse(first));
                numBetAmounts++;
                numRanges++;

                _betAmounts.Add(new BetAmount(minLevel, maxLevel, curAmounts.ToArray()));

                curAmounts.Clear();
            }
        }

        FC.Debug.LogFormat("BetAmountManager: processed {0} bet ranges with {1} total bets.", numRanges, numBetAmounts);
    }

    /// <summary>
    /// Spaces are removed, comma items are split, and inclusive dash ranges are expanded. For
    /// example, "0-2, 5" gives [0,1,2,5], while "5-3" adds nothing; int.Parse throws on non-numeric
    /// parts.
    /// </summary>
    private static List<int> ParseBetRangeOverride(string betRangeString)
    {
        betRangeString = betRangeString.Replace(" ", string.Empty); // remove spaces if any
        string[] betRanges = betRangeString.Split(',');
        List<int> allBetIndices = new List<int>();

        for (int i = 0, c = betRanges.Length; i < c; i++)
        {
            if (betRanges[i].Contains("-"))
            {
                var splitStrings = betRanges[i].Split('-');

                // si selects the two halves of the dash pair; minI then counts up to maxI
                // inclusive.
                for (int si = 0, minI = int.Parse(splitStrings[si++]), maxI = int.Parse(splitStrings[si]); minI <= maxI; minI++)
                {
                    allBetIndices.Add(minI);
                }
            }
            else
            {
                allBetIndices.Add(int.Parse(betRanges[i]));
            }
        }

        return allBetIndices;
    }

    /// <summary>
    /// For example, an override default of 3 with small bets enabled gives 5. Without an override
    /// for the theme, the base index is 0.
    /// </summary>
    public static int GetDefaultBetAmountIndex(string themeId)
    {
        int defaultBetAmountIndex = 0; // get it from _betRangeOverrides data

        BetSetting betSetting;
        if (_betSettingOverrides != null && _betSettingOverrides.Count != 0 && _betSettingOverrides.TryGetValue(themeId, out betSetting))
        {
            defaultBetAmountIndex = betSetting._defaultBetIndex;
        }

        if (_smallBetsEnabled)
        {
            defaultBetAmountIndex += _smallBets.Length; // 2 is the number of small bets.
        }

        return defaultBetAmountIndex;
    }

    /// <summary>
    /// Compares against the first and last of the model's current bets. Any other amount, or a
    /// failed check, yields null.
    /// </summary>
    public static string GetBetDescription(double betAmt)
    {
        if (SlotMachine.instance == null || SlotMachine.instance._model == null || SlotMachine.instance._model._betAmounts == null)
        {
            FC.Debug.LogError("BetAmounts.GetBetDescription: something is null!");
            return null;
        }

        double[] betAmts = SlotMachine.instance._model._betAmounts;
        int betAmtsLen = betAmts.Length;

        if (betAmtsLen == 0)
        {
            FC.Debug.LogError("BetAmounts.GetBetDescription: 0 bet amounts. This should not happen!");
            return null;
        }

        if (betAmt == betAmts[0])
            return "min";

        if (betAmt == betAmts[betAmtsLen - 1])
            return "max";

        return null;
    }
}

/// <summary>
/// One inclusive level range and the bet ladder used within it.
/// </summary>
public class BetAmount
{
    public int _minLevel, _maxLevel;
    public double[] _betAmounts;

    public bool _dependsOnPaylinesCount;

    public BetAmount() { }

    public BetAmount(int minLevel, int maxLevel, double[] betAmounts)
    {
        _minLevel = minLevel;
        _maxLevel = maxLevel;
        _betAmounts = betAmounts;
        _dependsOnPaylinesCount = false;
    }
}
