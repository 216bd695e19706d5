/*
 * Tracks mastery progress per theme. Tuning text is parsed into levels, each an ascending list of
 * win thresholds, and the best single win per theme from persisted data decides the current level
 * and how many of its stars are earned. The static constructor registers for both persisted and
 * tuning data, so both must have arrived before the level, star or record getters run. Level and
 * star counts are cached per theme. CheckForMasteryStars raises the record, clears the caches when
 * a new threshold is crossed, reports the star and raises _onNewStar.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine;

public static class MasteryStarsModel
{
    /// <summary>
    /// Persisted save data. It stays null until the persisted-data callback fires, and every record
    /// lookup dereferences it.
    /// </summary>
    public static PersistedData _pd { get; private set; }

    /// <summary>
    /// One list per level, holding that level's star thresholds in the order they appeared in the
    /// tuning text.
    /// </summary>
    private static List<List<double>> _allStarsData;
    private static List<string> _levelNames;

    /// <summary>
    /// Lazy caches of the computed level and star count per theme. Entries are removed only when
    /// CheckForMasteryStars sees a new star, because a higher record that stays below the next goal
    /// cannot change either value.
    /// </summary>
    private static Dictionary<string, int> _cachedLevelForTheme;
    private static Dictionary<string, int> _cachedStarsInLevelForTheme;

    private static bool _loadedData;
    public static event Action _onMasterStarsDataLoaded; // subscribe to this to know when the mastery stars tuning data is loaded
    public static event Action _onNewStar;

    /// <summary>
    /// Runs on first use of the class and hooks both data sources. The caches are created here, so
    /// they exist before any getter runs.
    /// </summary>
    static MasteryStarsModel()
    {
        DataPersister.instance.AddOnDataLoadedCallback(OnPersistedDataLoaded);
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataLoaded);
        _cachedLevelForTheme = new Dictionary<string, int>();
        _cachedStarsInLevelForTheme = new Dictionary<string, int>();
    }

    /// <summary>
    /// A caller that subscribes after the tuning data was parsed is called at once instead of
    /// waiting for the next load.
    /// </summary>
    public static void AddOnMasterStarsDataLoadedCallback(Action cb)
    {
        if(cb != null)
        {
            _onMasterStarsDataLoaded += cb;
            if(_loadedData)
            {
                cb.Invoke();
            }
        }
    }

    public static void RemoveOnMasterStarsDataLoadedCallback(Action cb)
    {
        _onMasterStarsDataLoaded -= cb;
    }

    static void OnPersistedDataLoaded(PersistedData data)
    {
        _pd = data;
        // A save without this dictionary gets an empty one, so the lookups and adds in the getters
        // and in CheckForMasteryStars do not hit null.
        if(_pd.highestWinForTheme == null)
        {
            _pd.highestWinForTheme = new Dictionary<string, double>();
        }
    }

    static void OnTuningDataLoaded(TuningData data)
    {
        ParseTuningData(data._masteryStarsData);
        // Subscribers run before _loadedData is set, so CheckForMasteryStars called from inside
        // one of them still returns false.
        if(_onMasterStarsDataLoaded != null)
        {
            _onMasterStarsDataLoaded.Invoke();
        }
        _loadedData = true;
    }

    /// <summary>
    /// True only when the theme is on the last level and every threshold of that level has been
    /// reached.
    /// </summary>
    public static bool IsMaxLevelAndStars(string theme)
    {
        int level = GetLevelForTheme(theme);
        if(GetLevelForTheme(theme) == (_allStarsData.Count - 1))
        {
            int maxStars = _allStarsData[level].Count;
            if(GetStarsInLevelForTheme(theme) == maxStars)
            {
                return true;
            }
        }
        return false;
    }

    public static double GetHighestWinForTheme(string theme)
    {
        double highestWin;
        if (_pd.highestWinForTheme.TryGetValue(theme, out highestWin))
        {
            return highestWin;
        }
        return 0;
    }
    /// <summary>
    /// Scans levels from the top down for the highest level whose last threshold the record meets;
    /// the level after it is the current one, clamped to the last level. With thresholds
    /// [[10,20,30],[50,100,200]], a record of 40 gives level 1, and a record of 250 gives 2, which
    /// is clamped to 1.
    /// </summary>
    public static int GetLevelForTheme(string theme)
    {
        int level = 0;        
        if(_cachedLevelForTheme.TryGetValue(theme, out level))
        {
            return level;
        }

        double highestWinSoFar = GetHighestWinForTheme(theme);
        if (highestWinSoFar > 0)
        {
            for (int i = _allStarsData.Count - 1; i >= 0; i--)
            {
                int starsForLevel = _allStarsData[i].Count - 1;
                if (_allStarsData[i][starsForLevel] <= highestWinSoFar)
                {
                    level = i + 1;
                    break;
                }
            }
            if (level == _allStarsData.Count)
            {
                level = _allStarsData.Count - 1;
            }
        }
        else
        {
            level = 0;
        }
        _cachedLevelForTheme.Add(theme, level);
        return level;
    }

    /// <summary>
    /// Counts the current level's thresholds from the start up to the first one the record misses.
    /// With level thresholds [50,100,200], a record of 120 gives 2 and a record of 40 gives 0.
    /// </summary>
    public static int GetStarsInLevelForTheme(string theme)
    {
        int starsAmount = 0;
        if (_cachedStarsInLevelForTheme.TryGetValue(theme, out starsAmount))
        {
            return starsAmount;
        }

        int level = GetLevelForTheme(theme);
        double highestWinSoFar = GetHighestWinForTheme(theme);
        if(highestWinSoFar > 0)
        {
            for (int i = 0, iMax = _allStarsData[level].Count; i < iMax; i++)
            {
                if (_allStarsData[level][i] <= highestWinSoFar)
                {
                    starsAmount++;
                }
                else
                {
                    break;
                }
            }
        }
        else
        {
            starsAmount = 0;
        }
        _cachedStarsInLevelForTheme.Add(theme, starsAmount);
        return starsAmount;
    }

    public static string GetLevelName(int level)
    {
        return _levelNames[level];
    }

    public static double[] GetWinAmountsForLevel(int level)
    {
        return _allStarsData[level].ToArray();
    }

    /// <summary>
    /// Returns true only when totalWin beats the stored record and also reaches the threshold of
    /// the next missing star.
    /// </summary>
    public static bool CheckForMasteryStars(double totalWin, string currentTheme)
    {
        if(!_loadedData || totalWin == 0)
        {
            return false;
        }

        double highestWinSoFar = GetHighestWinForTheme(currentTheme);
        // The goal is computed before the record changes, so it is the star that was still
        // missing even when the caches are empty.
        double nextGoal = GetNextGoal(currentTheme);
        if (highestWinSoFar > 0)
        {
            if (highestWinSoFar < totalWin)
            {
                _pd.highestWinForTheme[currentTheme] = totalWin;
            }
            else
            {
                // A win that does not beat the record leaves the record, the caches and the events
                // untouched.
                return false;
            }
        }
        else
        {
            _pd.highestWinForTheme.Add(currentTheme, totalWin);
        }

        // A nextGoal of -1 means every star of the last level is already earned, so no new star
        // can be reported.
        if (totalWin >= nextGoal && nextGoal != -1)
        {
            // Clearing both cached values makes the getters below recompute from the new record,
            // so the event carries the level and star count after this win.
            _cachedLevelForTheme.Remove(currentTheme);
            _cachedStarsInLevelForTheme.Remove(currentTheme);
            TrackingEvent mastery_stars_event = new TrackingEvent(TrackingEventCategory.feature, TrackingEventType.mastery_stars);
            mastery_stars_event.sub3 = GetLevelName(GetLevelForTheme(currentTheme));
            mastery_stars_event.sub4 = GetStarsInLevelForTheme(currentTheme).ToString();
            mastery_stars_event.val = (ulong)totalWin;
            TrackingEngine.UploadEvent(mastery_stars_event, true);
            if(_onNewStar != null)
            {
                _onNewStar.Invoke();
            }
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Returns the threshold of the first missing star: the next one in the current level, the
    /// first one of the next level when the current level is full, or -1 when the last level is
    /// full. With [[10,20,30],[50,100,200]], level 1 with 1 star gives 100, and level 1 with 3
    /// stars gives -1.
    /// </summary>
    static double GetNextGoal(string theme)
    {
        int level = GetLevelForTheme(theme);
        int stars = GetStarsInLevelForTheme(theme);
        if(stars == _allStarsData[level].Count)
        {
            if(level == _allStarsData.Count - 1)
            {
                return -1;
            }
            return _allStarsData[level + 1][0];
        }

        return _allStarsData[level][stars];
    }

    /// <summary>
    /// Reads every name,number pair in order. A pair whose name differs from the previous pair's
    /// name starts a new level, so the pairs for one level must be adjacent. For "A,10 A,20 B,50"
    /// this gives names [A,B] and thresholds [[10,20],[50]]. Only unsigned whole numbers match the
    /// pattern.
    /// </summary>
    static void ParseTuningData(string data)
    {
        _allStarsData = new List<List<double>>();
        _levelNames = new List<string>();
        int levelsParsed = 0;
        string levelParsedName = null;
        MatchCollection mc = Regex.Matches(data, @"(\w+)\,(\d+)");
        foreach (Match m in mc)
        {
            string levelName = m.Groups[1].Value;
            if(levelName != levelParsedName)
            {
                _levelNames.Add(levelName);
                levelParsedName = levelName;
                levelsParsed++;
                _allStarsData.Add(new List<double>());
            }
            _allStarsData[levelsParsed - 1].Add(Double.Parse(m.Groups[2].Value));
        }
    }
}
