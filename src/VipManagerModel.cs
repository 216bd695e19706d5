/*
 * Tracks a player's VIP standing: it parses level tiers from tuning text, works out the level from
 * the saved point total, and turns level-ups into a timed all-themes unlock and key grants.
 * Startup waits for both the persisted-data and the tuning-data callbacks. Only when both have
 * fired is the saved unlock window checked again; if it is still open, a coroutine on the Brain
 * watches it. Every add or removal of points goes through the level lookup, a tracking event, the
 * points-changed event and the level-up check. The class also handles monthly point decay, the
 * sync and decay pop-ups, and a 30-day promo with a daily claim.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections;
using Random = UnityEngine.Random;
using Zenject;


public class VipManagerModel
{
    /// <summary>
    /// Reward entry built by GetPromoRewards from the promo combo: a prize type and its amount.
    /// </summary>
    public class PromoReward
    {
        public TreasurePrizeType    _type;
        public double               _amount;
    }

    /// <summary>
    /// Outcome of an add: the level before and after the change, and the point amount added after
    /// any multiplier, before truncation.
    /// </summary>
    public class AddPointsResult
    {
        public int                  _previousLevel;
        public int                  _currentLevel;
        public float                _points;
    }

    /// <summary>
    /// Length of the promo window, counted from the purchase date; see _promoActive.
    /// </summary>
    const int                       VIP_PROMO_DURATION_DAYS = 30;

    bool                            _dataLoaded;
    bool                            _tuningDataLoaded;
    /// <summary>
    /// Server time captured when tuning arrived; the startup unlock check measures elapsed hours
    /// against this moment.
    /// </summary>
    DateTime                        _tuningDataLoadedTime;
    public bool                     _allThemesUnlocked;

    Brain                           _brain;

    public VipLevelInfo[]           _vipLevels { get; private set; }

    public event Action             _onVipPointsAmountChanged;
    public event Action<int>        _onVipLevelUp;

    /// <summary>
    /// Cache for GetCurrentLevel: the point total at the last lookup and the level found for it.
    /// Both start at 0, so a zero total returns level 0 without scanning the tiers.
    /// </summary>
    int                             _pointsLastTimeLevelChecked;
    int                             _cachedVipLevel;

    /// <summary>
    /// Registers itself on the Brain and subscribes to both data-loaded callbacks. Key granting is
    /// hooked to level-up here, so each level gain adds keys through GrantKeysOnLevelUp.
    /// </summary>
    [Inject]
    public VipManagerModel(Brain brain)
    {
        _brain = brain;
        _brain._vipManagerModel = this;
        _dataLoaded = false;
        _tuningDataLoaded = false;

        DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
        TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);

        // Restores the unlock flag from the log if the log already exists; it is derived again
        // once both data pieces load.
        if (DataPersister.instance._log != null)
        {
            _allThemesUnlocked = DataPersister.instance._log.allThemesUnlocked;
        }

        _onVipLevelUp += GrantKeysOnLevelUp;
    }

    /// <summary>
    /// True only after both the persisted-data and the tuning-data callbacks have run.
    /// </summary>
    public bool                     _allDataLoaded    {  get { return _dataLoaded && _tuningDataLoaded;   }}

    public bool IsVipSupported() => true;

    void OnDataLoaded(PersistedData data)
    {
        _dataLoaded = true;

        if (VipManagerView.instance != null)
        {
            VipManagerView.instance.UpdateVipStatusBadge();
        }
        OnDataPieceLoaded();
    }

    void GotTuningData(TuningData data)
    {
        if (!IsVipSupported())
        {
            return;
        }

        // Tiers are replaced only when the tuning carries VIP text; otherwise the previous array,
        // possibly null, stays.
        ReplaceVipLevelData(data);
        _tuningDataLoaded = true;
        _tuningDataLoadedTime = _now;
        OnDataPieceLoaded();
    }

    void ReplaceVipLevelData(TuningData data)
    {
        if (data._vipRawData.IsNotEmpty())
        {
            ParseMobiusTuningData(data._vipRawData);
            return;
        }
    }

    void ParseMobiusTuningData(string data)
    {
        var	       	levels      	= new List<VipLevelInfo>();
	    int			pointsBase  	= 0;

	    // Each match is one tier: a word name, an integer point increment, three decimals that
	    // must contain a dot (coin, point and daily-gift multipliers), then an optional word for a
	    // premium service. Text that does not match is skipped.
	    foreach ( System.Text.RegularExpressions.Match dataLine in System.Text.RegularExpressions.Regex.Matches(data, @"(\w*)\,(\d*)\,(\d*\.\d+)\,(\d*\.\d+)\,(\d*\.\d+)\,(\w*)?") )
	    {
            int     idx                         = 1;
            string  name                        = dataLine.Groups[idx++].Value;
            int     pointsIncrement             = int.Parse(dataLine.Groups[idx++].Value);
            float   coinMultiplier				= float.Parse(dataLine.Groups[idx++].Value, System.Globalization.CultureInfo.InvariantCulture);
            float   pointsMultiplier			= float.Parse(dataLine.Groups[idx++].Value, System.Globalization.CultureInfo.InvariantCulture);
            float   dailyGiftMultiplier			= float.Parse(dataLine.Groups[idx++].Value, System.Globalization.CultureInfo.InvariantCulture);
            // The condition holds for every match, since Groups.Count counts all groups in the
            // pattern; a missing trailing word yields an empty string.
            string  premiumService              = idx < dataLine.Groups.Count ? dataLine.Groups[idx++].Value : null;

            // pointsBase is the running sum of earlier increments. Example: increments 100, 200,
            // 300 give bases 0, 100, 300, and each tier's level index is its list position.
            levels.Add(new VipLevelInfo(name, levels.Count, pointsBase, pointsIncrement, coinMultiplier, pointsMultiplier, premiumService, 1f, false, 0, dailyGiftMultiplier));

		    pointsBase += pointsIncrement;
	    }
	    _vipLevels = levels.ToArray();
    }

    void OnDataPieceLoaded()
    {
        // Whichever callback fires second triggers the startup unlock check.
        if (_dataLoaded && _tuningDataLoaded)
        {
            CheckUnlockAllThemesStatusStartUp(_tuningDataLoadedTime);
        }
    }

    public DateTime _now
    {
        get { return ServerTimeManager.instance.GetServerTimeLocal(); }
    }

    void CheckUnlockAllThemesStatusStartUp(DateTime now)
    {
        // A window exists when a start is stored and the hours are positive. Example: start at
        // 10:00 with 48 hours; at 09:00 two days later, 47 hours have passed, so the window stays
        // open and the coroutine watches for its end. At 58 hours it is shut down at once.
        if (_brain._pd.vipAllThemesUnlockStart.IsSet() && _brain._pd.vipAllThemesUnlockHours > 0)
        {
            TimeSpan timePassed = (now - _brain._pd.vipAllThemesUnlockStart.ToLocalTime());
            if (timePassed.TotalHours >= _brain._pd.vipAllThemesUnlockHours)
            {
                ShutDownAllThemesUnlocked();
                DataPersister.instance._log.allThemesUnlocked = false;
            }
            else
            {
                _allThemesUnlocked = true;
                DataPersister.instance._log.allThemesUnlocked = true;
                if (UILobby.instance != null)
                {
                    UILobby.instance.ResetTags(false);
                }

                _brain.StartCoroutine(CheckAllUnlockThemesCor());
            }
        }
    }

    /// <summary>
    /// Reads server time again once per frame until the stored hours have passed, then clears the
    /// window and the log flag and refreshes the lobby tags.
    /// </summary>
    IEnumerator CheckAllUnlockThemesCor()
    {
        TimeSpan timePassed = (_now - _brain._pd.vipAllThemesUnlockStart.ToLocalTime());

        while (timePassed.TotalHours < _brain._pd.vipAllThemesUnlockHours)
        {
            yield return 1;
            timePassed = (_now - _brain._pd.vipAllThemesUnlockStart.ToLocalTime());
        }

        ShutDownAllThemesUnlocked();
        DataPersister.instance._log.allThemesUnlocked = false;

        if (UILobby.instance != null)
        {
            UILobby.instance.ResetTags(false);
        }
    }

    /// <summary>
    /// Clears the stored window so the start no longer counts as set on later startups; the log
    /// flag is left for callers to set.
    /// </summary>
    public void ShutDownAllThemesUnlocked()
    {
        _brain._pd.vipAllThemesUnlockStart = DateTime.MinValue;
        _brain._pd.vipAllThemesUnlockHours = 0;

        _allThemesUnlocked = false;
    }

    public bool AllThemesUnlocked
    {
        set { _allThemesUnlocked = value; }
        get { return _allThemesUnlocked; }
    }

    /// <summary>
    /// Scales the points by the multiplier of the level held before they are added. Example: a
    /// multiplier of 1.5 turns 100 points into 150.
    /// </summary>
    public VipManagerModel.AddPointsResult	AddPointsAndApplyMult(float points, TrackingEventSub2 source, DateTime actionTime, bool setPurchaseDate)
    {
        points *= GetCurrentVipPointMultiplier();
        return AddPointsNoMult(points, source, actionTime, setPurchaseDate);
    }

    public VipManagerModel.AddPointsResult	AddPointsNoMult(float points, TrackingEventSub2 source, DateTime actionTime, bool setPurchaseDate)
    {
        var result = new VipManagerModel.AddPointsResult();
        result._previousLevel = GetCurrentLevel();
        // The float is truncated toward zero before adding, so 99.9 adds 99, while the result
        // still reports 99.9.
        _totalVipPoints += (int)points;
        result._currentLevel = GetCurrentLevel();

        result._points = points;

        VipPointTracking((int)points, source);

        OnPointsAmountChanged(); 
        
        // Level-up handling runs after listeners have been told about the new total.
        CheckForLevelUp(result._previousLevel, result._currentLevel, actionTime);
        return result;
    }

    /// <summary>
    /// Used by decay: subtracts the truncated points, clamps the stored total at zero and tracks
    /// the removal. With a positive amount the level cannot rise, so the level-up branch is not
    /// taken.
    /// </summary>
    void RemovePoints(float points, DateTime actionTime)
    {
        int     previousLevel = GetCurrentLevel();
        _totalVipPoints -= (int)points;
        int     newLevel = GetCurrentLevel();
        if (_totalVipPoints < 0)
            _totalVipPoints = 0;
        VipPointTracking((int)points, TrackingEventSub2.decay);
        CheckForLevelUp(previousLevel, newLevel, actionTime);

        OnPointsAmountChanged();
    }

    void OnPointsAmountChanged()
    {
        if (_onVipPointsAmountChanged != null)
            _onVipPointsAmountChanged.Invoke();
    }

    /// <summary>
    /// Only rises count. Unless the game-settings flag is set, each level gained extends the
    /// all-themes window by 24 hours, and the start is stamped with the action time only when none
    /// is stored. Example: going from level 2 to 4 adds 48 hours. Listeners then receive the number
    /// of levels gained.
    /// </summary>
    void CheckForLevelUp(int previousLevel, int currentLevel, DateTime actionTime)
    {
        if (currentLevel > previousLevel)
        {
            var levelDiff = currentLevel - previousLevel;

            if (!GameSettings.instance._isSegaOrAtlanta)
            {
                _allThemesUnlocked = true;
                if (!_brain._pd.vipAllThemesUnlockStart.IsSet())
                {
                    _brain._pd.vipAllThemesUnlockStart  = actionTime;
                }
                _brain._pd.vipAllThemesUnlockHours      += (24 * levelDiff);
            }

            PromoManager.ResetSaveTimer();

            if (_onVipLevelUp != null)
                _onVipLevelUp.Invoke(levelDiff);
        }
    }

    /// <summary>
    /// The tracking event is sent for any difference, but keys are added only when at least one
    /// level was gained.
    /// </summary>
    void GrantKeysOnLevelUp(int diff)
    {
        var key_source = GetTotalKeysForLevelUp(diff);

        if (diff > 0)
            _brain._keyManager.AddKeys(key_source);

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.vip, TrackingEventType.vip_level_up)
        {
            key_source = (ulong)key_source,
            keys = (ulong)_brain._keyManager._keys,
            cnt = diff,
        });
    }

    /// <summary>
    /// Counts down from the level already reached, because it runs after the points update.
    /// Example: at level 5 after a gain of 2, it sums the bonus keys for levels 5 and 4. A negative
    /// difference gives 0.
    /// </summary>
    public int        GetTotalKeysForLevelUp(int levelDiff)
    {
        if (levelDiff < 0)
            return 0;

        var currLevel = GetCurrentLevel();
        var totalKeys = 0;
        for (var i = currLevel; i > currLevel - levelDiff; i--) 
        {
            totalKeys += GetBonusKeysForVipLevel(i);
        }
        return totalKeys;
    }

    /// <summary>
    /// Walks the cumulative thresholds and returns the first tier whose running sum exceeds the
    /// total. Example: thresholds 100, 200, 300 with 250 points pass 100 but not 300, giving level
    /// 1; 600 or more gives the max level 2. Missing or empty tiers log a warning and return 0
    /// without caching.
    /// </summary>
    public int                      GetCurrentLevel()
    {
        if (_pointsLastTimeLevelChecked == _totalVipPoints)
            return _cachedVipLevel;

        if (_vipLevels == null || _vipLevels.Length == 0)
        {
            FC.Debug.LogWarning("VipManagerModel: _vipLevels is null or empty!");
            return 0;
        }

        int     aggPoints   = 0;
        for (int i = 0, iEnd = _vipLevels.Length; i < iEnd; ++i)
        {
            aggPoints += _vipLevels[i]._pointsToNextLevel;
            if (_totalVipPoints < aggPoints)
            {
                _cachedVipLevel                 = i;
                _pointsLastTimeLevelChecked    = _totalVipPoints;
                return _cachedVipLevel;
            }
        }

        _cachedVipLevel                 = GetMaxLevel();
        _pointsLastTimeLevelChecked     = _totalVipPoints;
        return _cachedVipLevel;
    }

    /// <summary>
    /// Same walk as GetCurrentLevel for any total, without caching; it needs the tier array to be
    /// loaded.
    /// </summary>
    public int                      GetLevelForPoints(int points)
    {
        int     aggPoints   = 0;
        int     ret         = 0;
        for (int i = 0, iEnd = _vipLevels.Length; i < iEnd; ++i)
        {
            aggPoints += _vipLevels[i]._pointsToNextLevel;
            if (points < aggPoints)
            {
                ret = i;
                return ret;
            }
        }

        ret = GetMaxLevel();
        return ret;
    }

    public int                      GetTotalPoints()
    {
        return _totalVipPoints;
    }

    /// <summary>
    /// Points earned inside the current level: the total minus the thresholds of all lower tiers.
    /// Example: thresholds 100, 200 with 250 points give level 1 with 150 points into it.
    /// </summary>
    public int                      GetCurrentPointsForLevel()
    {
        int     currentLevel    = GetCurrentLevel();
        int     points          = _totalVipPoints;
        for (int i = 0; i < currentLevel; ++i)
            points -= _vipLevels[i]._pointsToNextLevel;
        return points;
    }

    /// <summary>
    /// Backed by the persisted float, rounded to the nearest integer on read; every write stores a
    /// whole number.
    /// </summary>
    int                             _totalVipPoints
    {
        get { return UnityEngine.Mathf.RoundToInt(_brain._pd.vipPoints);   }
        set { _brain._pd.vipPoints = value;           }
    }                           

    
    public int                      GetMaxLevel()
    {
        return _vipLevels.Length - 1;
    }

    /// <summary>
    /// Out-of-range levels log an error and fall back to tier 0; the other per-level getters below
    /// follow the same rule.
    /// </summary>
    public string                   GetNameForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._name;
        }

        return _vipLevels[level]._name;
    }

    public string                   GetCurrentVipLevelName()
    {
        return GetNameForVipLevel(GetCurrentLevel());
    }

    /// <summary>
    /// Returns the threshold of the current tier, which is the size of the band the player is in,
    /// not the points still needed.
    /// </summary>
    public int                      GetPointsForNextLevel()
    {        
        return _vipLevels[GetCurrentLevel()]._pointsToNextLevel;
    }

    /// <summary>
    /// Clamps the level into the tier range instead of logging.
    /// </summary>
    public int                      GetPointsForNextLevel(int level)
    {
        if (level < 0)
            level = 0;

        if (level >= _vipLevels.Length)
            level = _vipLevels.Length - 1;

        return _vipLevels[level]._pointsToNextLevel;
    }

    /// <summary>
    /// Sum of the thresholds below the given level, which is the total needed to enter it. Example:
    /// thresholds 100, 200 and level 2 give 300.
    /// </summary>
    public int                      GetTotalPointsFromAllPreviousLevels(int currentLevel)
    {
        int result = 0;
        
        for (int level = 0; level < currentLevel; level++)
            result += _vipLevels[level]._pointsToNextLevel;        

        return result;
    }

    public float                    GetCoinPackageMultiplierForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._coinPackageMultiplier;
        }

        return _vipLevels[level]._coinPackageMultiplier;
    }

    public float                    GetCurrentCoinPackageMultiplier()
    {
        return GetCoinPackageMultiplierForVipLevel(GetCurrentLevel());
    }

    public float                    GetVipPointMultiplierForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._vipPointMultiplier;
        }

        return _vipLevels[level]._vipPointMultiplier;
    }

    public float                    GetCurrentVipPointMultiplier()
    {
        return GetVipPointMultiplierForVipLevel(GetCurrentLevel());
    }

    public float                    GetXpMultiplierForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._xpMultiplier;
        }

        return _vipLevels[level]._xpMultiplier;
    }

    public float                    GetCurrentXpMultiplier()
    {
        return GetXpMultiplierForVipLevel(GetCurrentLevel());
    }

    public bool                     GetVipServiceForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._vipService;
        }

        return _vipLevels[level]._vipService;
    }

    public bool                     GetCurrentVipService()
    {
        return GetVipServiceForVipLevel(GetCurrentLevel());
    }

    public int                      GetBonusKeysForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._bonusKeys;
        }

        return _vipLevels[level]._bonusKeys;
    }

    public int                      GetCurrentBonusKeys()
    {
        return GetBonusKeysForVipLevel(GetCurrentLevel());
    }

    public float                    GetDailyGiftMultiplierForVipLevel(int level)
    {
        if (level < 0 || level >= _vipLevels.Length)
        {
            FC.Debug.LogError(level + " is not a valid VIP level!");
            return _vipLevels[0]._dailyGiftMultiplier;
        }

        return _vipLevels[level]._dailyGiftMultiplier;
    }

    public float                    GetCurrentDailyGiftMultiplier()
    {
        return GetDailyGiftMultiplierForVipLevel(GetCurrentLevel());
    }

    /// <summary>
    /// Zeroes the stored points; the level cache is keyed on the total and recomputes on the next
    /// lookup.
    /// </summary>
    public void                     ResetData()
    {
        _totalVipPoints = 0;
        VipManagerView.instance.UpdateVipStatusBadge();
    }

    /// <summary>
    /// Checks the status and attempts to show the VIP-PB sync pop-up.
    /// </summary>
    /// <returns><c>true</c>, if vip sync pop-up was shown, <c>false</c> otherwise.</returns>
    public bool                     ConditionallyShowVipSyncPopUp()
    {
        // Skipped when there are no points, the player is already logged in to Facebook, or the
        // saved data marks the player as under age.
        if(_totalVipPoints == 0 ||
           SocialNetworkFacebook._loggedIn ||
           DataPersister.instance._data.IsUnderAge())
        {
            return false;
        }

        var log = DataPersister.instance._log;

        // Shown at most once per local calendar day and at most three times in all; an unset date
        // counts as never shown. The date and count are updated even when no view exists.
        if ( log.lastVipSyncShown.ToLocalTime().Date.AddDays(1)   <= DateTime.Now.Date ||
            !log.lastVipSyncShown.IsSet())
        {
            if(log.numVipSyncShown < 3)
            {
                if (VipManagerView.instance != null)
                {
                    VipManagerView.instance.ShowFacebookSyncPopUp();
                }

                log.lastVipSyncShown = DateTime.Now;
                log.numVipSyncShown++;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Attempts to show the VIP-PB sync pop-up.
    /// </summary>
    /// <returns><c>true</c>, if vip sync pop-up was shown, <c>false</c> otherwise.</returns>
    public bool						TryShowVipSyncPopUp()
    {
        // Same gates as above, but with no daily or total limit. It still increments the shared
        // count, which uses up ConditionallyShowVipSyncPopUp's three showings.
        if(_totalVipPoints == 0 ||
            SocialNetworkFacebook._loggedIn ||
            DataPersister.instance._data.IsUnderAge())
        {
            return false;
        }

        var log = DataPersister.instance._log;
        VipManagerView.instance.ShowFacebookSyncPopUp();
        log.lastVipSyncShown = DateTime.Now;
        log.numVipSyncShown++;
        return true;
    }
    
    public bool						ConditionallyShowDecayWarning()
    {
        var now = _now;
        var lastPurchaseDate = _brain._pd.lastPurchaseDate.ToLocalTime();

        // No warning at level 0 or when a purchase was made in the current calendar month.
        if (GetCurrentLevel() == 0 || (lastPurchaseDate.Month == now.Month && lastPurchaseDate.Year == now.Year))
            return false;

        var log = DataPersister.instance._log;

        // Days counts whole days only. Example: March 25 at 12:00 leaves 6.5 days until April 1,
        // so Days is 6 and the warning can show, once per local day.
        if ( GetTimeLeftInCurrentMonth().Days <= 7 )
        {
            if ( log.lastVipDecayShown.ToLocalTime().Date.AddDays(1) <= DateTime.Now.Date || !log.lastVipDecayShown.IsSet() )
            {
                VipManagerView.instance.ShowDecayWarningPopup();
                log.lastVipDecayShown = DateTime.Now;

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Time from server now until midnight at the start of next month; December rolls into January
    /// of the next year.
    /// </summary>
    public TimeSpan GetTimeLeftInCurrentMonth()
    {
        var now = _now;
        var nextMonth = now.Month + 1 > 12 ? 1 : now.Month + 1;
        var startOfNextMonth = new DateTime(nextMonth == 1 ? now.Year + 1 : now.Year, nextMonth, 1);
        var diff = startOfNextMonth - now;
        return diff;
    }

    /// <summary>
    /// Applies at most once per calendar month, and only above level 0. The purchase check compares
    /// month numbers only.
    /// </summary>
    public bool                     CheckForAndApplyDecay(DateTime now)
    {
        if (GetCurrentLevel() == 0)
            return false;

        var lastDecayAppliedDate = _brain._pd.lastVipDecayAppliedDate.ToLocalTime();
        if (_brain._pd.lastVipDecayAppliedDate.IsSet() && lastDecayAppliedDate.Month == now.Month && lastDecayAppliedDate.Year == now.Year)
            return false;

        if ( _brain._pd.lastPurchaseDate.ToLocalTime().Month != now.Date.AddMonths(-1).Month &&
            _brain._pd.lastPurchaseDate.ToLocalTime().Month != now.Date.Month ) // Only apply if the last purchase was neither last month nor this month
        {
            // Removes a tenth of the current tier's threshold. Example: a 500-point band loses 50
            // points, and the tracked sink is cast to a whole number.
            float points = GetPointsForNextLevel() * 0.1f;

            RemovePoints(points, now);
            _brain._pd.lastVipDecayAppliedDate = now;
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.vip, TrackingEventType.vip_decay)
            {
                vip_exp_sink = (ulong)points,
            });
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reports the amount moved together with the new total; decay passes the removed amount as a
    /// positive value with the decay source.
    /// </summary>
    void                            VipPointTracking(int points, TrackingEventSub2 source)
    {
        // VIP point uploading
        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.vip)
        {
            sub1 = TrackingEventSub1.vip_points,
            sub2 = source,
            val = points,
            val2 = _totalVipPoints,
        });
    }

#region PROMO
    public DateTime             _promoPurchaseDate    {get{ return _brain._pd._vipPromoPurchaseDate; } }

    public TimeSpan             _promoDuration
    {
        get { return TimeSpan.FromDays(VIP_PROMO_DURATION_DAYS); }
    }

    /// <summary>
    /// Active while fewer than 30 days have passed between the purchase date and the server's local
    /// date.
    /// </summary>
    public bool                 _promoActive
    {
        get
        {
            TimeSpan dt = ServerTimeManager.instance.GetServerTimeLocal().Date.Subtract(_promoPurchaseDate);
            return dt.TotalSeconds < _promoDuration.TotalSeconds;
        }
    }

    /// <summary>
    /// Example: a purchase made today gives 30 - 0 - 1 = 29; on day 29 it gives 0, and from day 30
    /// on the promo is inactive.
    /// </summary>
    public double               _promoDaysLeft
    {
        get
        {
            if(_promoActive)
            {
                return (_promoDuration.TotalDays - ServerTimeManager.instance.GetServerTimeLocal().Date.Subtract(_promoPurchaseDate).TotalDays) - 1;
            }

            return 0;
        }
    }

    public DateTime             _promoClaimRewardDate { get { return _brain._pd._vipPromoClaimRewardDate; } }
    
    /// <summary>
    /// Uses only the first combo of the VIP promo data and skips zero amounts; missing promo data
    /// gives an empty list.
    /// </summary>
    public List<PromoReward>    GetPromoRewards()
    {
        PromoInfo           vipData = PromoManager.GetVipDataPromo();
        
        if(vipData == null)
        {
            return new List<PromoReward>();
        }

        PromoInfo.ComboInfo combo   = vipData._comboInfo[0];
        var                 rewards = new List<PromoReward>();

        if(combo._coinAmount > 0)
        {
            rewards.Add( new	PromoReward { _type = TreasurePrizeType.CoinVariableAmount, _amount = combo._coinAmount});
        }
        
        if(combo._vipPoints > 0)
        {
            rewards.Add( new	PromoReward { _type = TreasurePrizeType.VIPPoints, _amount = combo._vipPoints});
        }
        
        return rewards;
    }
    
    /// <summary>
    /// The claim date is stored as a date, so one claim is possible per server day; PromoPurchase
    /// resets it so the first claim is available at once.
    /// </summary>
    public bool                 PromoCanClaimReward()
    {
        var now = ServerTimeManager.instance.GetServerTimeLocal().Date;
        return now > _promoClaimRewardDate;
    }

    public bool                 PromoClaimReward()
    {
        if(PromoCanClaimReward())
        {
            Brain.instance._pd._vipPromoClaimRewardDate = ServerTimeManager.instance.GetServerTimeLocal().Date;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Refused while a window is still running; a new purchase restarts the 30 days from today's
    /// server date.
    /// </summary>
    public bool                 PromoPurchase()
    {
        if (_promoActive)
        {
            FC.Debug.LogError("Cannot purchase promo it's still active.");
            return false;
        }

        FC.Debug.Log("Purchasing VIP promo");
        _brain._pd._vipPromoPurchaseDate      = ServerTimeManager.instance.GetServerTimeLocal().Date;
        _brain._pd._vipPromoClaimRewardDate   = DateTime.MinValue;
        return true;
    }

    /// <summary>
    /// True only when the Brain and its data exist and the window has not been marked as shown.
    /// </summary>
    public bool _canBeShownFirstTime => !(_brain == null || _brain._pd == null) && _brain._pd.vipWindowShown == false;
#endregion
}
