using FC;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class GameSettings : MonoBehaviour
{

    // You shouldn't need to add your asset to this prefab.
    // If you don't have a GameSettingsAsset, you should try and make one: Assets --> Game Settings
    public GameSettingsAsset _asset;

    // if we download new theme data, we put those properties here
    private GameSettingsAsset _overrideAsset;

    // if this is true, we will use the overridden props (instead of the serialized props from the asset)
    private bool _useOverrides;

    public static GameSettings instance;

    private void Awake()
    {
        // The most recent Awake wins. DontDestroyOnLoad keeps this object across scene loads.
        instance = this;
        Core.Register(this, true);
        DontDestroyOnLoad(this);
    }

    #region variables

    /// <summary>
    /// Every property reads _asset, so it must be assigned before any property is used.
    /// </summary>
    public GameGeneration _generation { get { return _asset._generation; } }
    /// <summary>
    /// Lights counts as Classic, so _isClassic and _isLights can both be true.
    /// </summary>
    public bool _isClassic { get { return _generation == GameGeneration.Classic || _generation == GameGeneration.Lights; } }
    public bool _isSlotsVacation { get { return _generation == GameGeneration.SlotsVacation; } }
    public bool _isLights { get { return _generation == GameGeneration.Lights; } }
    public bool _isBbc { get { return _generation == GameGeneration.BBC; } }
    public bool _isSegaOrAtlanta { get { return _generation == GameGeneration.Sega || _generation == GameGeneration.Atlanta; } }
    public bool _isSega { get { return _generation == GameGeneration.Sega; } }
    public bool _isAtlanta { get { return _generation == GameGeneration.Atlanta; } }

    public PrefabFootprintConfig _footprint { get { return _asset._footprint._value; } }
    public double _defaultBetAmountForCoinCountup { get { return _asset._defaultBetAmountForCoinCountup._value; } }

    public bool _dailyBonusAnimate { get { return _asset._dailyBonusAnimate._value; } }
    public bool _unlockThemesByLevel { get { return _asset._unlockThemesByLevel._value; } }
    public bool _allThemesUnlocked { get { return _asset._allThemesUnlocked._value; } }

    /// <summary>
    /// Settings for themes (unlock conditions)
    /// </summary>
    public ThemeSpecificSettings[] _themeSpecificSettings => _useOverrides ? _overrideAsset._themeSpecificSettings._value : _asset._themeSpecificSettings._value;

    /// <summary>
    /// Settings for lobby cards
    /// </summary>
    public LobbyCardSettings[] _lobbyCardSettings { get { return _asset._lobbyCardSettings._value; } }

    // if we have a ?f=Theme parameter, bump that theme upward in the theme list
    public string _firstLoadThemeFocus { get { return _asset._firstLoadThemeFocus._value; } }

    // set this to true to get a daily gift on your first session
    public bool _giveDailyGiftOnFirstSession { get { return _asset._giveDailyGiftOnFirstSession._value; } }

    // you can customize the bet amounts per theme (server must also send custom bet amounts)
    public BetRangeOverride[] _betRangeOverrides => _useOverrides ? _overrideAsset._betRangeOverrides._value : _asset._betRangeOverrides._value;

    //used to override the futura-301-std font size on every theme's in-game bet
    public float _betTextFontSizeOverride { get { return _asset._betTextFontSizeOverride._value; } }

    // set this to true if you don't give a prize when the player levels up
    public bool _noPrizesOnLevelUp { get { return _asset._noPrizesOnLevelUp._value; } }

    // used for showing certain messages in the lobby
    public bool _useInformationMessages { get { return _asset._useInformationMessages._value; } }

    // sShows the player a popup when they go to max bet, to confirm they want to bet that much
    public bool _confirmMaxBet { get { return _asset._confirmMaxBet._value; } }

    // Set to 0.15 to make the vip bar always show at least 15%
    public float _minVipProgressBarFill { get { return _asset._minVipProgressBarFill._value; } }

    // sets whether to use the daily wheel bonus
    public bool _useDailyWheel { get { return _asset._useDailyWheel._value; } }

    // whether this game uses the tournaments feature
    public bool _hasTournaments { get { return _asset._hasTournaments._value; } }

    public bool _usePiggyBank { get { return _asset._usePiggyBank._value; } }

    // if we should use the winner bonus feature (if someone in your pen gets a jackpot)
    public bool _useWinnerBonus { get { return _asset._useWinnerBonus._value; } }

    // determines if we can enter tournaments from the lobby
    public bool _canEnterTournamentFromLobby { get { return _asset._canEnterTournamentFromLobby._value; } }

    public Spinner.Style _spinnerStyle { get { return _asset._spinnerStyle._value; } }

    /// <summary>
    /// use our debug math for bonus values
    /// </summary>
    public bool _useDebugMath { get { return _asset._useDebugMath._value; } }

    /// <summary>
    /// Use data from the server for calculating and determining bingo spins
    /// </summary>
    public bool _useServerSpins { get { return _asset._useServerSpins; } }

    /// <summary>
    /// Levelup Prizes Data
    /// </summary>
    public TextAsset _levelUpPrizes { get { return _asset._levelUpPrizes._value; } }

    /// <summary>
    /// XP Levels data
    /// </summary>
    public TextAsset _xpLevels { get { return _asset._xpLevels._value; } }

    /// <summary>
    /// Bet Amounts data
    /// </summary>
    public TextAsset _betAmounts { get { return _asset._betAmounts._value; } }

    /// <summary>
    /// XP Earned per Bet data
    /// </summary>
    public TextAsset _xpPerBet { get { return _asset._xpPerBet._value; } }

    /// <summary>
    /// XP Earned per Bet data with the correct units
    /// </summary>
    public TextAsset _xpPerBetByXpReq { get { return _asset._xpPerBetByXpReq._value; } }

    /// <summary>
    /// base amount of coins
    /// </summary>
    public int _dailyBonusAmount { get { return _asset._dailyBonusAmount._value; } }

    /// <summary>
    /// Return bonus multiplier
    /// </summary>
    public float _dailyReturnBonusMultiplier { get { return _asset._dailyReturnBonusMultiplier._value; } }

    /// <summary>
    /// base amount of coins
    /// </summary>
    public int _hourlyBonusAmount { get { return _asset._hourlyBonusAmount._value; } }

    /// <summary>
    /// Hourly Return bonus multiplier
    /// </summary>
    public float _hourlyReturnBonusMultiplier { get { return _asset._hourlyReturnBonusMultiplier._value; } }

    /// <summary>
    /// Force results?
    /// </summary>
    public TextAsset _forceResults { get { return _asset._forceResults._value; } }

    /// <summary>
    /// Daily Wheel Weights data
    /// </summary>
    public TextAsset _dailyWheelWeights { get { return _asset._dailyWheelWeights._value; } }

    /// <summary>
    /// Piggy Bank Data
    /// </summary>
    public TextAsset _piggyBankData { get { return _asset._piggyBankData._value; } }

    /// <summary>
    /// Mystery Gift Data settings override
    /// </summary>
    public TextAsset _mysteryGift { get { return _asset._mysteryGift._value; } }

    /// <summary>
    /// Winner Bonus Data (Player in your pen has a bingo.)
    /// </summary>
    public TextAsset _winnerBonusData { get { return _asset._winnerBonusData._value; } }

    /// <summary>
    /// Master Stars Event data
    /// </summary>
    public TextAsset _masterStarsData { get { return _asset._masterStarsData._value; } }

    /// <summary>
    /// name or function of the order for how the lobby cards are shown
    /// </summary>
    public TextAsset _themeOrderData { get { return _asset._themeOrderData._value; } }

    /// <summary>
    /// sets of properties about each theme & their attributes
    /// </summary>
    public SlotMachineLobbyConfig[] _themes => _useOverrides ? _overrideAsset._themes._value : _asset._themes._value;

    /// <summary>
    /// get the lobby theme configs, this means:
    /// 1) remove all configs with _dontShowInLobby
    /// 2) if we have saved start themes, sort those to the top of the list
    /// </summary>
    public SlotMachineLobbyConfig[] LobbyThemes
    {
         get
        {
            // Filtering builds a new array, so the sort below never reorders _themes itself.
            var lc = _themes.Where(theme => !theme._dontShowInLobby).ToArray();

            // A null or empty start-theme list leaves the filtered list in asset order.
            // DataPersister.instance._data must already be loaded when this is read.
            List<string> startThemes = DataPersister.instance._data.startThemes;
            var numStartThemes = startThemes?.Count ?? 0;
            if (numStartThemes == 0)
                return lc;

            // they're already in the right order
            bool inOrder = true;
            // Only the first min(start themes, lobby themes) positions are compared, and the sort
            // is skipped if they already match. An empty lobby list always counts as in order.
            for (int i = 0, ni = Math.Min(numStartThemes, lc.Length); i < ni; i++)
            {
                if (startThemes[i] != lc[i]._id)
                {
                    inOrder = false;
                    break;
                }
            }
            if (inOrder)
                return lc;

            // since we have start themes, go through the list
            // and set these to the front, in order
            // anything not in there, get's the same sort order as the last startTheme
            // this uses two pass because themes id could be compared against themselves

            var nLc = lc.Length;
            // Unmatched themes get orders from numStartThemes upward, in their current order, so
            // they land after every start theme and keep their relative order. Example: start
            // themes [B, D] and lobby [A, B, C, D] give B=0, D=1, A=2, C=3, which sorts to B, D,
            // A, C.
            var so = numStartThemes;

            for (int i = 0; i < nLc; i++)
            {
                var ilc = lc[i];
                bool used = false;

                for (int j = 0; j < numStartThemes; j++)
                {
                    if (ilc._id == startThemes[j])
                    {
                        // Only the first matching start-theme index is used. A start theme missing
                        // from the lobby leaves a gap in the orders, which does no harm since only
                        // relative order counts.
                        ilc._sortOrder = j;
                        used = true;
                        break;
                    }
                }

                if (!used)
                {
                    ilc._sortOrder = so++;
                }
            }

            // Array.Sort is not stable, so two entries with the same order (the same id twice in
            // the lobby) may come out either way round. _sortOrder is rewritten on each config on
            // every read of this property.
            Array.Sort(lc, (a, b) => a._sortOrder.CompareTo(b._sortOrder));
            return lc;
        }
    }

    public float startCoins { get { return _asset.startCoins._value; } }
    public float startGems { get { return _asset.startGems._value; } }

    /// <summary>
    /// on/off for whether to play the loading animation first instead of downloading the theme first
    /// </summary>
    public bool _playLoadingAnimationBeforeThemeDownload { get { return _asset._playLoadingAnimationBeforeThemeDownload._value; } }

    /// <summary>
    /// the config for the lobby (cards, scroller, header, etc)
    /// </summary>
    public LobbyConfig _lobby { get { return _asset._lobbyConfig._value; } }
    /// <summary>
    /// use the infinite ver of the lobby
    /// </summary>
    public bool _useInfiniteLobby { get { return _asset._useInfiniteLobby; } }

    /// <summary>
    /// Overridden tags for themes. If configuration is off on these, it's probably related to this.
    /// </summary>
    public ThemeTagOverride[] _tagOverrides => _useOverrides ? _overrideAsset._tagOverrides._value : _asset._tagOverrides._value;

    // --- Reels
    /// <summary>
    /// Singleton or Shared List
    /// </summary>
    public ReelSpinManager.ReelSpinManagerMode _reelSpinManagerMode { get { return _asset._reelSpinManagerMode; } }

    /// <summary>
    /// Default list of possible outcomes
    /// </summary>
    public ReelSpinList _defaultReelSpinList { get { return _asset._defaultReelSpinList; } }

    /// <summary>
    /// the time multiplier from coinbank spawns to collections.. presumably
    /// </summary>
    public float _coinAnimationTimeMulitiplier { get { return _asset._coinAnimationTimeMulitiplier._value; } }
    public bool _useCustomOverlayExpStars { get { return _asset._useCustomOverlayExpStars._value; } }
    public bool _giveXpInFreeSpins { get { return _asset._giveXpInFreeSpins._value; } }

    // the mystery gift y position for the slider handle
    public float _mysteryGiftSliderYPos { get { return _asset._mysteryGiftSliderYPos._value; } }

    /// <summary>
    /// Core theme animation data (GameObjects)
    /// </summary>
    public AnimationSettings _animationSettings { get { return _asset._animationSettings._value; } }

    /// <summary>
    /// core theme sound data
    /// </summary>
    public SoundSettings _soundSettings { get { return _asset._soundSettings._value; } }

    /// <summary>
    /// Custom gameobjects (can also use this to move theme assets out of Resources)
    /// </summary>
    public GameObject[] _customGameObjects { get { return _asset._customGameObjects._value; } }
    public UnityEngine.Object[] _moveOutOfResources { get { return _asset._moveOutOfResources._value; } }

    // if you want to delay the start of the first free spin, use this
    public float _freeSpinsStartDelay { get { return _asset._freeSpinsStartDelay._value; } }

    // test to see if we have our tournament screen
    public bool _useTournamentIsntOver => _footprint != null && !string.IsNullOrEmpty(_footprint.tournamentIsntOverScreen);

    #endregion

    /// <summary>
    /// get the global audio reference
    /// </summary>
    [PublicAPI]
    public AudioPlayerGlobalAudio GetGlobalAudio()
    {
		// Loads the prefab asset itself, not an instance, on every call. The component returned
		// belongs to that asset.
		return (Resources.Load("global-audio") as GameObject).GetComponent<AudioPlayerGlobalAudio>();
    }

    // gets tuning data for things like theme order
    public void AddOnTuningDataLoadedCallback()
    {
        // Server theme data is only applied when it arrives through this callback.
        TuningDataManager.instance.AddOnGotTuningDataCallback(OnTuningDataDownloaded);
    }

    private void OnTuningDataDownloaded(TuningData data)
    {
        if (data._gameSettingsThemeData != null)
        {
            FC.Debug.Log("GameSettings: We got some lobby data! Parsing now.");

            // Make a version of the asset that we'll change
            if (_overrideAsset == null)
                _overrideAsset = gameObject.AddComponent<GameSettingsAsset>();

            // set this to false temporarily
            _useOverrides = false;

            UpdateThemeData(data._gameSettingsThemeData, GetLobbyCard, _overrideAsset);

            // From here on, only _themes, _tagOverrides, _betRangeOverrides and
            // _themeSpecificSettings come from the override asset, and every other property still
            // reads _asset. If UpdateThemeData throws, this line is not reached and the serialized
            // values stay in use.
            _useOverrides = true;

            // reload the lobby buttons
            if (UILobby.instance != null)
                UILobby.instance.UpdateLobbyData();

            // update theme unlocks
            if (Brain.instance._keyManager != null)
                Brain.instance._keyManager.UnlockThemesOnLevelUp();

            // probably OK to call this after getTuningData
            if (BetAmountManager._betOverridesLoaded)
                BetAmountManager.SetUpBetOverrides();
        }
        else
        {
            FC.Debug.Log("GameSettings: No lobby data, not using overrides.");
            // The override component is kept but ignored until the next download that has theme
            // data.
            _useOverrides = false;
        }
    }

    /// <summary>
    /// Given the theme data result from tuning, update the game settings override asset.
    /// GetLobbyConfig is a function that gets a lobby config, given its tag.
    /// 
    /// Parse theme data format, with optional cap on machine ID parsing:
    /// (-------THEME MACHINE ID-------) (---THEME TAG OPTIONAL---)
    /// themename [tag]
    /// betOverrides: 50,100,200,500 (4 amounts, lowest to highest. Define all 4 to use it.)
    /// defaultbet: 1 (indexed from 0)
    /// unlock: 30 (unlock condition, for now just level).
    /// </summary>
    /// <param name="themeData">the webservice result string</param>
    /// <param name="LobbyConfigGetFunction"> a function that matches a theme id to a lobby config</param>
    /// <param name="asset">the asset to update</param>
    public static void UpdateThemeData(string themeData, Func<string, SlotMachineLobbyConfig> LobbyConfigGetFunction, GameSettingsAsset asset)
    {
        // A null string leaves the asset untouched.
        if (themeData != null)
        {
            List<SlotMachineLobbyConfig> newThemes = new List<SlotMachineLobbyConfig>();
            List<ThemeTagOverride> tagOverrides = new List<ThemeTagOverride>();
            List<BetRangeOverride> betoverides = new List<BetRangeOverride>();
            List<ThemeSpecificSettings> tss = new List<ThemeSpecificSettings>();

            // Each block is the theme id with an optional [tag] on the same line, then
            // "betOverrides:", "defaultbet:" and "unlock:" lines in that order. The three labels
            // are required and case-sensitive, and only their values may be blank. Example: "reel1
            // [hot]\nbetOverrides: 50,100,200,500\ndefaultbet: 1\nunlock: 30\n". Text that doesn't
            // fit a block is skipped.
            string pattern = @"(?<themeid>\w+)(\s*\[(?<tag>(.*?))\])??\r?\nbetOverrides:\s*(?<betOverrides>(\d+,?)+)??\r?\ndefaultbet:\s*(?<defaultBet>\d+)??\r?\nunlock:\s*(?<unlockLevel>\d+)?\r?\n?";

            Regex r = new Regex(pattern);
            foreach (Match m in r.Matches(themeData))
            {
                var themeId = m.Groups["themeid"].Value;
                var tag = string.Empty;
                if (m.Groups["tag"] != null)
                {
                    tag = m.Groups["tag"].Value;
                }

                if (themeId == string.Empty)
                {
                    FC.Debug.LogError("missing theme id??");
                    continue;
                }

                // If no config is found, the theme is left out of the list and its tag and unlock
                // are dropped, but a bet override below is still recorded under the raw id.
                var lc = LobbyConfigGetFunction(themeId);
                if (lc != null)
                {
                    if (tag.IsNotEmpty())
                    {
                        // The tag is taken only from a theme's first block. A repeated id is still
                        // added to the theme list again.
                        if (!newThemes.Contains(lc))
                        {
                            var tod = GetTag(themeId, tag);
                            if (tod != null)
                            {
                                tagOverrides.Add(tod);
                            }
                        }
                    }
                    newThemes.Add(lc);
                    if (m.Groups["unlockLevel"].Value.IsNotEmpty())
                    {
                        var tss_ = new ThemeSpecificSettings();
                        tss_._theme = lc;
                        tss_._unlockCondition = UnlockCondition.Level;
                        // The pattern guarantees digits, but a value too large for int throws
                        // OverflowException, which aborts the whole update.
                        tss_._unlockLevel = int.Parse(m.Groups["unlockLevel"].Value);
                        tss.Add(tss_);
                    }
                }

                if (m.Groups["betOverrides"].Value.IsNotEmpty() || m.Groups["defaultBet"].Value.IsNotEmpty())
                {
                    var bao = new BetRangeOverride();
                    bao._theme = themeId;
                    if (m.Groups["betOverrides"].Value.IsNotEmpty())
                    {
                        // Kept as the raw comma string, for example "50,100,200,500". A trailing
                        // comma also matches.
                        bao._betRange = m.Groups["betOverrides"].Value;
                    }
                    if (m.Groups["defaultBet"].Value.IsNotEmpty())
                    {
                        // Zero-based index into the bet range.
                        bao.defaultBetIndex = int.Parse(m.Groups["defaultBet"].Value);
                    }
                    betoverides.Add(bao);
                }
            }

            // we're using server made themes and themes data
            var gsAsset = asset;
            // The four arrays are assigned only after every block has parsed, so a thrown
            // exception leaves the asset unchanged. With no matching blocks, all four become empty
            // arrays.
            gsAsset._themes._value = newThemes.ToArray();
            gsAsset._tagOverrides._value = tagOverrides.ToArray();
            gsAsset._betRangeOverrides._value = betoverides.ToArray();
            gsAsset._themeSpecificSettings._value = tss.ToArray();
        }
    }

    [PublicAPI]
    private SlotMachineLobbyConfig GetLobbyCard(string themeId)
    {
        themeId = themeId.ToLowerInvariant();
        // When UiManager has any theme configs, only that dictionary is searched, keyed by the
        // lower-cased id. _themes is used only when the dictionary is missing or empty.
        if (UiManager.instance != null && UiManager.instance._themeConfigs != null && UiManager.instance._themeConfigs.Count > 0)
        {
            if (UiManager.instance._themeConfigs.TryGetValue(themeId, out var slotMachineLobbyConfig))
                return slotMachineLobbyConfig;
        }
        else
        {
            int length = _themes.Length;
            for (int j = 0; j < length; j++)
            {
                // Case-insensitive match on the theme id.
                if (_themes[j]._id.ToLowerInvariant() == themeId)
                {
                    return _themes[j];
                }
            }
        }

        FC.Debug.LogError("GameSettings.GetLobbyCard: Can't find theme config for: " + themeId);
        return null;
    }

    /// <summary>
    /// Parse tags for themes.
    /// </summary>
    /// <param name="themeId"></param>
    /// <param name="tag"></param>
    /// <returns>an override object for a given tag, if there is one</returns>
    [PublicAPI]
    public static ThemeTagOverride GetTag(string themeId, string tag)
    {
        var specialTag = ThemeSelectorTags.TagType.None;
        var promoTag = ThemeSelectorTags.TagType.None;
        if (tag != string.Empty)
        {
            tag = tag.ToLower();
            // Checks run in this order and only the first match applies. So "hot new" gives Hot,
            // and a tag naming both a special and a promo sets only the special one.
            if (tag == "cs")
            {
                specialTag = ThemeSelectorTags.TagType.ComingSoon;
            }
            else if (tag.Contains("coming") && tag.Contains("soon"))
            {
                specialTag = ThemeSelectorTags.TagType.ComingSoon;
            }
            else if (tag.StartsWith("vip"))
            {
                // The whole lower-cased tag must name a TagType member, compared ignoring case.
                // Otherwise Enum.Parse throws ArgumentException, which propagates out of
                // UpdateThemeData.
                specialTag = (ThemeSelectorTags.TagType)Enum.Parse(typeof(ThemeSelectorTags.TagType), tag, true);
            }
            else if (tag.Contains("hot"))
            {
                promoTag = ThemeSelectorTags.TagType.Hot;
            }
            else if (tag.Contains("new"))
            {
                promoTag = ThemeSelectorTags.TagType.New;
            }

            if (specialTag == ThemeSelectorTags.TagType.None && promoTag == ThemeSelectorTags.TagType.None)
            {
                FC.Debug.LogError("Tag not recognized: " + themeId);
            }
            else
            {
                return new ThemeTagOverride(themeId, specialTag, promoTag);
            }
        }

        // Null for an empty or unrecognized tag.
        return null;
    }

    public ThemeSpecificSettings GetThemeSettings(int idx)
    {
        // Indexes into whichever settings array is active, so once overrides are on the index
        // refers to the override list. An index at or past the end gives null.
        return idx < _themeSpecificSettings.Length ? _themeSpecificSettings[idx] : null;
    }

    [PublicAPI]
    public ThemeSpecificSettings GetThemeSettings(string themeId)
    {
        // Logs an error on every call, then searches linearly by exact id.
        FC.Debug.LogError("you probably dont want this called in mobius. talk to jordan");

        foreach (var tss in _themeSpecificSettings)
        {
            if (tss._theme._id == themeId)
            {
                return tss;
            }
        }

        return null;
    }

    [PublicAPI]
    public LobbyCardSettings GetLobbyCardSettings(string themeId)
    {
        if (_lobbyCardSettings != null)
        {
            foreach (var lcs in _lobbyCardSettings)
            {
                if (lcs._themeId == themeId)
                {
                    return lcs;
                }
            }
        }

        return null;
    }

    [PublicAPI]
    public SlotMachineLobbyConfig GetThemeLobbyConfig(string themeId)
    {
        foreach (var config in _themes)
        {
            if (config._id == themeId)
            {
                return config;
            }
        }

        return null;
    }

    [ContextMenu("Print ids")]
    public void PrintGameIds()
    {
        var result = System.String.Empty;
        foreach (var c in _themes)
        {
            result += c._id + "\n";
        }

        FC.Debug.Log(result);
    }
}
