using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Custom Game mechanic that allows the player to progress
/// through a map featuring progress bar, special feature rounds
/// per progress bar step, and "big bonus" winning condition
/// in which player wins from the first progress bar step
/// until he actually goes through entire map.
/// </summary>
public class MapProgressBonus : CustomMechanics
{
    public enum MapProgressBonusType
    {
        /// <summary>
        /// Special feature implemented in the game's wheel,
        /// whether it be free spins, respins, or directly win coins.
        /// </summary>
        Wheel,
        /// <summary>
        /// Feature which is same as wheel, but with wild multipliers
        /// in the BigBonuses mechanic applied to all wins.
        /// </summary>
        BigBonus0,
        BigBonus1,
        BigBonus2,
        BigBonus3,
        /// <summary>
        /// No feature, just proceed in the map.
        /// </summary>
        None
    }

    public const string SPIN_TAG_WHEEL          = "special-mapbonuswheel";
    public const string SPIN_TAG_FS             = "special-wheelfreespins";

    /// <summary>
    /// The symbol which will count the map map progress towards
    /// getting the special feature.
    /// </summary>
    public SymbolValue _progressBarSymbol;

    /// <summary>
    /// To avoid complicating the server spin mapping, map progress bar
    /// will have the same number of symbols needed during each step of the
    /// map until the player has completed the map once. After that, a different
    /// number of symbols are needed per step, to at last allow dynamic bet
    /// average calculations for dynamic big bonus multipliers.
    /// </summary>
    [Header("Tuning to Parse")]
    [TextArea]
    public string _progressBarSymbolsForMapStepRaw;
    [TextArea]
    public string _featurePerMapStepRaw;
    [TextArea]
    public string _wheelWeightsRaw;
    public double[] _averageAModFirstPass;
    public double[] _averageBModFirstPass;
    public double[] _averageAMod;
    public double[] _averageBMod;

    public string _progressBarPointsKey;
    public string _mapStepKey;
    public string _allMapBetsKey;
    public string _allMapBetsCountKey;
    public string _prevStepBetsKey;
    public string _prevStepBetsCountKey;

    /// <summary>
    /// Progress bar per step, first pass only.
    /// </summary>
    int[] _progressBarSymbolsForMapStepFirstTime;

    /// <summary>
    /// Progress bar per step, second pass onward.
    /// Only used in dynamic big bonus multipliers.
    /// </summary>
    int[] _progressBarSymbolsForMapStep;

    /// <summary>
    /// Which feature to play per step.
    /// This is always one size and should remain at the same
    /// size as the other two arrays above, considering
    /// they are both in the same mechanic.
    /// </summary>
    MapProgressBonusType[] _featurePerMapStep;

    /// <summary>
    /// What the wheel is capable of awarding.
    /// The integer refers to all other tuning saved in the
    /// BonusWheel chest class, including sprites and textures.
    /// </summary>
    WeightedItems<System.Collections.Generic.KeyValuePair<int, BonusWheelPrize>> _wheelWeights;
    /// <summary>
    /// The actual integer representation of the given wheel slices.
    /// Exposed in this way to decouple the chest from the display that relies
    /// on pulling actual numbers from the chest files.
    /// </summary>
    public BonusWheelPrize[] _wheelSlices { get; private set; }

    /// <summary>
    /// The percent of the progress bar that shows
    /// on screen, when the view becomes visible, or
    /// when we step through the map.
    /// </summary>
    public float _visualPercent { get; private set; }
    CustomWildMultiplierBigBonus _bigBonus;
    SingleSymbolReelRespinsBase _respins;

    /// <summary>
    /// The total steps per map until the player
    /// can cycle through again.
    /// </summary>
    int _totalStepsPerMap;

    /// <summary>
    /// Check whether the last spin gave a map increase
    /// for reporting to the view, and overall tracking.
    /// </summary>
    public bool _gotStepIncrease { get; private set; }

    /// <summary>
    /// Current prize type from the BigBonus mechanic
    /// or the wheel.
    /// </summary>
    public MapProgressBonusType _currentMapStepPrize { get; private set; }


    /// <summary>
    /// Only used for BonusWheelPrizeType.Respin or BonusWheelPrizeType.FreeSpins,
    /// only check when _mapStepPrize reports Wheel.
    /// </summary>
    public KeyValuePair<int, BonusWheelPrize> _currentBonusWheelPrize { get; private set; }

    /// <summary>
    /// Whether we have an active special wheel-free-spin scene going on.
    /// </summary>
    [HideInInspector]
    public bool _wheelFreeSpinActive = false;
    /// <summary>
    /// Whether we have an active special wheel or map steps free-spin scene going on.
    /// Use for both reporting to view, and BannerMoneyIncrement class.
    /// </summary>
    public bool _reelFeatureActive = false;
    /// <summary>
    /// For debugging purposes only. Shortcut before DONE milestone.
    /// </summary>
    MapProgressBonusType _forceType;
    KeyValuePair<int, BonusWheelPrize> _forceWheelPrize;
    bool _useForceType;

    /// <summary>
    /// All progress counters are persisted under the configured keys and default to 0 when a key is
    /// missing.
    /// </summary>
    public int _currentPoints
    {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetIntOrDefault(_progressBarPointsKey, 0); }
        private set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_progressBarPointsKey, value); }
    }
    int _mapStep
    {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetIntOrDefault(_mapStepKey, 0); }
        set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_mapStepKey, value); }
    }
    double _allMapBets
    {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetDoubleOrDefault(_allMapBetsKey, 0); }
        set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_allMapBetsKey, value); }
    }
    int _allMapBetCount
    {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetIntOrDefault(_allMapBetsCountKey, 0); }
        set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_allMapBetsCountKey, value); }
    }
    double _prevStepBets
    {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetDoubleOrDefault(_prevStepBetsKey, 0); }
        set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_prevStepBetsKey, value); }
    }
    int _prevStepBetCount
    {
        get { return DataPersister.instance._data.genericKeyValueCollection.GetIntOrDefault(_prevStepBetsCountKey, 0); }
        set { DataPersister.instance._data.genericKeyValueCollection.SafeSet(_prevStepBetsCountKey, value); }
    }

    /// <summary>
    /// Use MODS to derive the appropriate map step 
    /// from the running total of steps.
    /// </summary>
    public int MapStep { get { return _mapStep % _totalStepsPerMap; } }

    /// <summary>
    /// Whether we are looking at the first or second pass to know
    /// which symbols per map step to pull from.
    /// </summary>
    bool IsFirstTime { get { return _mapStep < _totalStepsPerMap; } }
    /// <summary>
    /// Each step's symbol count comes from the first or second column of the tuning, depending on
    /// the pass.
    /// </summary>
    int SymbolsNeeded { get { return IsFirstTime ? _progressBarSymbolsForMapStepFirstTime[MapStep] : _progressBarSymbolsForMapStep[MapStep]; } }

    /// <summary>
    /// Whether to show debug log data on the spin average.
    /// </summary>
    bool _showAverageInLog = false;

    /// <summary>
    /// Since you need the full map cycle, always play the first time through.
    /// </summary>
    protected override void Init () {
        base.Init ();

		// Tuning must be parsed before SymbolsNeeded is read, because _totalStepsPerMap and the
		// arrays are set there.
		ParseTuning ();
		// For example, 6 points toward 20 needed gives a visual percent of 0.3.
		_visualPercent = (float)_currentPoints / (float)SymbolsNeeded;
		FC.Debug.LogWarning("MapProgressBonus.Init: Current Progress is " + _currentPoints + ", mapStep: " + _mapStep);

		_model.OnEndOfSpin += OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        _model.OnBeforeSpinStart += OnBeforeSpin;
    }

    public override void LateInit()
    {
        base.LateInit();
        _bigBonus = _model.GetCustomMechanics<CustomWildMultiplierBigBonus>();
        _respins = _model.GetCustomMechanics<SingleSymbolReelRespinsBase>();
    }

    public override void Unload () {
		base.Unload ();
		_model.OnEndOfSpin -= OnEndOfSpin;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        _model.OnBeforeSpinStart -= OnBeforeSpin;
    }

	void OnEndOfSpin () {
        // If we're in reel feature, disable DGT logging
        if (_reelFeatureActive)
        {
            if (DebugGameplayTracker.instance != null) {
                _model._currentSpinResultSummary._spinType = SlotMachineModel.SpinType.Bonus;
            }
        }
        else
        {
            // Keep track of regular spin bets to calculate average for bigbonus and wheel
            _prevStepBets += _model._lastBetAmount;
            _prevStepBetCount++;
        }

        if (_showAverageInLog)
        {
            FC.Debug.LogWarning("Bet average for wheel and wheel fs/respins:" + GetBetAmountForWheel());

            if (_allMapBetCount > 0)
            {
                FC.Debug.LogWarning("Bet average for big bonus 0:" + GetBetAmountForBigBonus(0));
                FC.Debug.LogWarning("Bet average for big bonus 1:" + GetBetAmountForBigBonus(1));
                FC.Debug.LogWarning("Bet average for big bonus 2:" + GetBetAmountForBigBonus(2));
                FC.Debug.LogWarning("Bet average for big bonus 3:" + GetBetAmountForBigBonus(3));
            }
            else
            {
                FC.Debug.LogWarning("No average for big bonus wild multiplier fs, complete first map step");
            }
        }

        // Per-spin results are cleared before this spin's symbols are evaluated.
        _gotStepIncrease = false;
        _currentMapStepPrize = MapProgressBonusType.None;
        _currentBonusWheelPrize = default(KeyValuePair<int, BonusWheelPrize>);

        var symbolPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_progressBarSymbol, _model._symbolCollectionManagerModel._finalBoard);
        _currentPoints += symbolPositions.Count;

        // Overflow carries over to the next step. For example, 23 points with 20 needed leaves 3
        // points.
        int diff = _currentPoints - SymbolsNeeded;

        // A step cannot complete while free spins are pending or active, so points keep
        // accumulating until the free spins end.
        if(diff >= 0 && _model._numFreeSpins == 0 && !_model._isFreeSpinningOrWonFreeSpins)
        {
            _currentPoints = diff;

            // The prize is taken for the step being completed, before _mapStep is incremented.
            _currentMapStepPrize = _useForceType ? _forceType : _featurePerMapStep[MapStep];

            // Wheel lands in mech because that really is what it delivers. Apply result.
            if(_currentMapStepPrize == MapProgressBonusType.Wheel) {
                _currentBonusWheelPrize = _useForceType ? _forceWheelPrize : _wheelWeights.GetRandomItem();

                double freeAmount = 0;
                if (_currentBonusWheelPrize.Value._type == BonusWheelPrizeType.CoinValue)
                    freeAmount = _currentBonusWheelPrize.Value.GetCoinTotal(GetBetAmountForWheel() / PaylineResult.GetPayoutBaseValue());
                else
                    freeAmount = _currentBonusWheelPrize.Value._value;

                // Immediately pay out money, if the wheel gave us that.
                if(_currentBonusWheelPrize.Value._type == BonusWheelPrizeType.CoinValue) {

                    Brain.instance._credits.AddCredits(
                        freeAmount,
                        false,
                        CreditBalanceModel.Giver.SlotMachineWin);
                    if (DebugGameplayTracker.instance != null) {
                        DebugGameplayTracker.instance._bankrollStats.SetCurrentBonusGame(0);
                        DebugGameplayTracker.instance.AddBonusGameWin(freeAmount);
                        // Bet averages are only folded here when a DebugGameplayTracker exists;
                        // the feature path folds them in ResetSpins.
                        this.ResetBetCounts();
                    }
                    _model.OnBonusGamePlayed(true);
                }
            }

            // Always need to reset _useForceType, don't want to get caught anywhere
            _useForceType = false;

            _mapStep++;
            _gotStepIncrease = true;

            // Report progression of the map to tracking engine
            if(MapStep == 0) {
                FC.Debug.Log("MapProgressBonus.OnEndOfSpin: Map Complete");

                // For the calculation of map count per session
                TrackingEngine.UploadEvent(new TrackingEvent(
                    TrackingEventCategory.feature,
                    TrackingEventType.feature_win) { 
                        sub3 = ((_mapStep + 1) / _totalStepsPerMap).ToString(),
                        refer = "TeamDarkMapComplete"
                }, true);
            }
        }

        _visualPercent = (float)_currentPoints / (float)SymbolsNeeded;

        // Check to see if the non-special wheel free-spin is complete, and set this mech to false if so.
        if(_wheelFreeSpinActive && _model._numFreeSpins == 0 && !_model._isFreeSpinningOrWonFreeSpins) {
            _wheelFreeSpinActive = false;
        }
    }

    /// <summary>
    /// We reset the case on map step zero 
    /// for the next go-through of the map.
    /// </summary>
    public void ResetBetCounts() {
        if(MapStep == 0)
        {
            _allMapBets = 0;
            _allMapBetCount = 0;
        }
        else
        {
            _allMapBets += _prevStepBets;
            _allMapBetCount += _prevStepBetCount;
        }

        _prevStepBets = 0;
        _prevStepBetCount = 0;
    }

    /// <summary>
    /// Used to determine whether the BigBonus multiplier should kick in.
    /// </summary>
    public bool GotReelFeaturePrize()
    {
        // Relies on enum order: every value strictly between Wheel and None is a BigBonus entry.
        if(_currentMapStepPrize > MapProgressBonusType.Wheel && _currentMapStepPrize < MapProgressBonusType.None) {
            return true;
        }

        if(_currentMapStepPrize == MapProgressBonusType.Wheel) {
            // Coin wheel prizes pay out immediately, so only respins and free spins need a reel
            // feature.
            if(_currentBonusWheelPrize.Value._type == BonusWheelPrizeType.Respin ||
                _currentBonusWheelPrize.Value._type == BonusWheelPrizeType.FreeSpins) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// What index of the BigBonus mechanic to use.
    /// </summary>
    public int GetBigBonusIndex() {
        if(_currentMapStepPrize > MapProgressBonusType.Wheel && _currentMapStepPrize < MapProgressBonusType.None) {
            // BigBonus0 to BigBonus3 map to indices 0 to 3.
            return (int)_currentMapStepPrize - 1;
        }
        return -1;
    }

    /// <summary>
    /// Since we are in Wheel we use the average
    /// of the bets from the current map step.
    /// </summary>
    public double GetBetAmountForWheel()
    {
        // Divides by the current step's count; when that count is 0 the double division gives NaN
        // or infinity.
        return _prevStepBets / _prevStepBetCount; // average bet
    }

    /// <summary>
    /// Modified based on GHA-3509: If not in first pass of map, use a combination of this map step's
    /// average bet and the entire map's average bet. If, however, the player hasn't completed the
    /// first pass yet, just use whatever there is to give them an average response.
    /// </summary>
    public double GetBetAmountForBigBonus(int overrideIndex = -1)
    {
        // First pass only
        if (_allMapBetCount == 0 && _prevStepBetCount != 0)
        {
            return _prevStepBets / _prevStepBetCount;
        }
        else if (_allMapBetCount != 0 && _prevStepBetCount == 0)
        {
            return _allMapBets / _allMapBetCount;
        }
        else if (_allMapBetCount == 0 && _prevStepBetCount == 0)
        {
            // With no bet history at all, the last bet is used as is.
            return _model._lastBetAmount;
        }

        // Weights are taken from the first-pass arrays while IsFirstTime is true.
        double[] averageAMod = IsFirstTime ? _averageAModFirstPass : _averageAMod;
        double[] averageBMod = IsFirstTime ? _averageBModFirstPass : _averageBMod;

        double allMapAvgBet = _allMapBets / _allMapBetCount;
        double prevStepAvgBet = _prevStepBets / _prevStepBetCount;
        // A -1 index is only valid while the current prize is a big bonus.
        int index = overrideIndex != -1 ? overrideIndex : GetBigBonusIndex();

        // Example calculation:
        // (0.9 * 5 avg bet) + (0.1 * 3 recent avg bet))
        return (averageAMod[index] * allMapAvgBet) + (averageBMod[index] * prevStepAvgBet);
    }

    /// <summary>
    /// Expected format: one integer enum value per line for features; "firstPass&lt;TAB&gt;later"
    /// per line for symbols; "type&lt;TAB&gt;value&lt;TAB&gt;weight" per line for the wheel.
    /// </summary>
    void ParseTuning() {
        // Feature per map step
        string[] split = _featurePerMapStepRaw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        _featurePerMapStep = new MapProgressBonusType[split.Length];
        for (int i = 0, iend = split.Length; i < iend; i++) {
            _featurePerMapStep[i] = (MapProgressBonusType)int.Parse(split[i]);
        }
        // The number of map steps is defined by the feature list, so the symbol list must have at
        // least as many lines.
        _totalStepsPerMap = _featurePerMapStep.Length;

        // Symbols needed for progress per step
        split = _progressBarSymbolsForMapStepRaw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        _progressBarSymbolsForMapStep = new int[split.Length];
        _progressBarSymbolsForMapStepFirstTime = new int[split.Length];
        for (int i = 0, iend = split.Length; i < iend; i++) {
            string[] split2 = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
            _progressBarSymbolsForMapStepFirstTime[i] = int.Parse(split2[0]);
            _progressBarSymbolsForMapStep[i] = int.Parse(split2[1]);
        }

        // Wheel weights
        split = _wheelWeightsRaw.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        _wheelWeights = new WeightedItems<KeyValuePair<int, BonusWheelPrize>>();
        _wheelSlices = new BonusWheelPrize[split.Length];
        for(int i = 0, iend = split.Length; i < iend; i++)
        {
            string[] split2 = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
            BonusWheelPrize slice = new BonusWheelPrize((BonusWheelPrizeType)int.Parse(split2[0]), double.Parse(split2[1], System.Globalization.CultureInfo.InvariantCulture));
            // The key is the slice index, which matches the position in _wheelSlices.
            _wheelWeights.Add(new KeyValuePair<int, BonusWheelPrize>(i, slice), float.Parse(split2[2], System.Globalization.CultureInfo.InvariantCulture));
            _wheelSlices[i] = slice;
        }
    }

    /// <summary>
    /// Handle setup of mechanic, including wheel free spins, reels, and big bonus.
    /// </summary>
    void OnBeforeSpin() {
        // This setup runs only when _gameplaySimulator is set.
        if(SlotMachine.instance._gameplaySimulator) {
            if (_gotStepIncrease && GotReelFeaturePrize())
            {
                if (ServerSpinsManager.UseServerSpins)
                {
                    // Server spins are turned off for the feature and restored by ResetSpins.
                    ServerSpinsManager._useServerSpinsOverride = false;
                    _wasUsingServerSpins = true;
                }

                SlotMachine.instance.OnEndOfSpinSequenceDone += ResetSpins;
                _reelFeatureActive = true;

                // A wheel prize's value is its spin count; a big bonus uses the big bonus
                // mechanic's free spin amount.
                int my_numFreeSpins = _currentMapStepPrize == MapProgressBonusType.Wheel ? (int) _currentBonusWheelPrize.Value._value : _bigBonus._freeSpinsAmount;
                _model._numFreeSpins = my_numFreeSpins;
                _model.EnableFreeSpinMode(true);

                // Respin reels are switched on only for a respin wheel prize.
                if (null != _currentBonusWheelPrize.Value) {
                    if (_currentBonusWheelPrize.Value._type == BonusWheelPrizeType.Respin) {
                        _respins._useBonusRespinReels = true;
                    }
                }

                int bigBonusIndex = GetBigBonusIndex();
                if(-1 != bigBonusIndex) {
                    _bigBonus.StartBigBonus(bigBonusIndex);

                    // Update DGT to log specific Map Steps
                    if (DebugGameplayTracker.instance != null)
                    {
                        DebugGameplayTracker.instance._bankrollStats.SetCurrentBonusGame((int)_currentMapStepPrize);
                    }

                    // Overrides the last bet so feature wins are paid against the averaged bet,
                    // not the current bet.
                    _model._lastBetAmount = GetBetAmountForBigBonus();
                }
                else {
                    _model._lastBetAmount = GetBetAmountForWheel();

                    if (DebugGameplayTracker.instance != null) {
                        DebugGameplayTracker.instance._bankrollStats.SetCurrentBonusGame(0);
                    }
                }
            }
        }
    }

    public bool _wasUsingServerSpins;
    void ResetSpins()
    {
        // Runs after each spin sequence and only acts once the feature's free spins are used up.
        if (_reelFeatureActive && _model._numFreeSpins == 0)
        {
            ServerSpinsManager._useServerSpinsOverride = _wasUsingServerSpins;
            _wasUsingServerSpins = false;
            SlotMachine.instance.OnEndOfSpinSequenceDone -= ResetSpins;
            _reelFeatureActive = false;
            // Folds this step's bets into the map totals once the feature is over.
            ResetBetCounts();
        }
    }

    void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, System.Collections.Generic.List<DebugButton> buttons)
    {
        // Setting points to SymbolsNeeded makes the next spin end complete the step.
        buttons.Add(debug.AddButton("Complete Current Map Step", () => { _currentPoints = SymbolsNeeded; }, true, OptionsScreenDebugButtons.Visiblity.Both));
        buttons.Add(debug.AddButton("Map Step++", () => {
            _mapStep++;
            ResetBetCounts();
            FC.Debug.LogWarning("MapProgressBonus.MapStep++: New step: " + MapStep + ", prize is: " + _featurePerMapStep[MapStep]);
        }, false, OptionsScreenDebugButtons.Visiblity.Both));
        buttons.Add(debug.AddButton("Force Wheel Free Spins", () => {
            _forceType = MapProgressBonusType.Wheel;
            _forceWheelPrize = GetRandomPrizeOfType(BonusWheelPrizeType.FreeSpins);
            _currentPoints = SymbolsNeeded;
            _useForceType = true;
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
        buttons.Add(debug.AddButton("Force Wheel Respins", () => {
            _forceType = MapProgressBonusType.Wheel;
            _forceWheelPrize = GetRandomPrizeOfType(BonusWheelPrizeType.Respin);
            _currentPoints = SymbolsNeeded;
            _useForceType = true;
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
        buttons.Add(debug.AddButton("Force Wheel Coins", () => {
            _forceType = MapProgressBonusType.Wheel;
            _forceWheelPrize = GetRandomPrizeOfType(BonusWheelPrizeType.CoinValue);
            _currentPoints = SymbolsNeeded;
            _useForceType = true;
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
        // The label is built when the buttons are created, so it shows the state at that moment.
        buttons.Add(debug.AddButton("Toggle Bet Average Logs: " + (_showAverageInLog ? "On" : "Off"), () => {
            _showAverageInLog = !_showAverageInLog;
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }

    KeyValuePair<int, BonusWheelPrize> GetRandomPrizeOfType(BonusWheelPrizeType type)
    {
        // The END_ENUM placeholder forces at least one draw; if the tuning has no slice of the
        // requested type, this loop never exits.
        KeyValuePair<int, BonusWheelPrize> prize = new KeyValuePair<int, BonusWheelPrize>(0, new BonusWheelPrize(BonusWheelPrizeType.END_ENUM, 0));
        while(prize.Value._type != type)
        {
            prize = _wheelWeights.GetRandomItem();
        }

        return prize;
    }
}
