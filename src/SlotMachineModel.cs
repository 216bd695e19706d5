/*
 * Holds the state and rules of one slot machine: bet tiers, paid, free, special and bonus spins,
 * and the spin pipeline that builds a board, scores it and pays out. A spin runs roughly as
 * PayCreditsToSpin charges or consumes a spin, IncrementSpinCounter counts it,
 * GenerateAndApplyFinalBoard builds the board and applies payout, XP, tournament points and
 * free-spin awards, and RunOnEndOfSpin closes it. Custom mechanics loaded from the theme hook into
 * each stage through the public events. Free-spin counts live in the persisted data under a key
 * per theme. SetupForTheme and UpdateBetAmounts must run before spins, because the per-reel symbol
 * lists and bet tables they create are read on every spin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using ObscuredDouble = CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble;
using System.Diagnostics;
using FC;

public class SlotMachineModel
{
	/// <summary>
	/// Base number of free spins granted for a scatter trigger; each scatter beyond the trigger
	/// threshold adds one more (see GenerateSpinResultsSummary).
	/// </summary>
	public const int FREE_SPINS = 5;
	public const int MINIGAME_PLAYS = 1;
	public const int MAX_REELS = 5;
	private const bool _betAmountDependsOnLevel = true;
	/// <summary>
	/// Prefix of the persisted key for each theme's free-spin count; the theme id is appended, and
	/// ResetFreeSpins matches on it.
	/// </summary>
	private static string NUM_FREE_SPINS_KEY_PREFIX = "num_free_spins_";
	private bool _IsFreeSpinningOrWonFreeSpins = false;
	public int __tournamentBetIndex = -1;

	/// <summary>
	/// The symbol is passed by ref so a handler can replace the symbol that lands at a reel
	/// position.
	/// </summary>
	public event ReelSpecialSymbol OnReelSpecialSymbol;
	public event Action OnBeforeSpinStart;
	public event Action OnSpinReels;
	public event Action OnBeforeFinalBoardGeneration;
	public event Action OnBeforeSpinResultsCalculation;
	public event Action OnAfterFinalBoardGeneration;
	public event Action<List<PaylineResult>, SymbolSpriteData[][]> OnPreProcessSpinResults;
	public event Action<List<PaylineResult>, SpinResultSummary, SymbolSpriteData[][]> OnPostProcessSpinResults;
	public event Action<SymbolSpriteData[][], SlotMachineSpinResolverModel.RawSpinResults> OnBeforeDetermineBestResultOnPayline;
	/// <summary>
	/// Returns an extra charge added on top of the bet in PayCreditsToSpin. With several
	/// subscribers, a multicast Func yields only the last handler's return value.
	/// </summary>
	public event Func<double, double> CheckMechanicAnte;
	public event ProcessPayoutDelegate OnProcessPayout;
	public event Action OnEndOfSpin;
	public event Action<SlotMachineThemeConfig> BeforeLoadingCustomMechanics;
	public event Action<int> _onBonusGamePlayed;
	public event Action<int> _onBonusCounter;
	public event Action<SpinType, int> _onSlotMachineSpin;
	public event Action<int> _onSlotMachineWinRegular;
	public event Action<int> _onSlotMachineWinBig;
	public event Action<int> _onSlotMachineWinScatter;
	/// <summary>
	/// The setter also keeps the screen awake while free spinning or while the view is
	/// auto-spinning, and restores the system sleep setting otherwise.
	/// </summary>
	public bool _isFreeSpinningOrWonFreeSpins {
		get { return _IsFreeSpinningOrWonFreeSpins; }
		private set {
			_IsFreeSpinningOrWonFreeSpins = value;
			Screen.sleepTimeout = _IsFreeSpinningOrWonFreeSpins || _view._isAutoSpinning ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
		}
	}
	/// <summary>
	/// Proxies the paid-spin count stored in the brain's persisted data, so writes here change the
	/// saved value directly.
	/// </summary>
	public int _numSpins {
		get { return _brain._pd.numSpins; }
		set { _brain._pd.numSpins = value; }
	}
	public Brain _brain;
	public ExpManagerModel _xp;
	public CreditBalanceModel _creditBalance;
	public SlotMachineSpinResolverModel _spinResolver;
	public SymbolCollectionManagerModel _symbolCollectionManagerModel;
	public SlotMachineThemeConfig _themeConfig;
	public PersistedData _data;
	public ReelsConfig _reelsConfig;
	/// <summary>
	/// One list per reel, created in SetupForTheme and cleared in PrepareSpin; mechanics use it to
	/// mark symbols worth reacting to when they land on that reel.
	/// </summary>
	List<SymbolValue>[] _importantLandingSymbols;
	/// <summary>
	/// Bet of the last paid spin including the tournament ante; it is kept unchanged during free
	/// spins, so their payouts and XP scale from the bet that triggered them.
	/// </summary>
	public ObscuredDouble _lastBetAmount;
	public double _lastBetAmountXp;
	public double _lastBetAmountStarsXp;
	public int _amountStarsXp;
	public int __currentBetAmountIndex, _currentUnfilteredBetAmountIndex;
	public double _currentBetAmount;
	/// <summary>
	/// The search helpers below assume this array is sorted ascending. When small bets are enabled
	/// they are prepended, which shifts every level bet index.
	/// </summary>
	public double[] _betAmounts { get; private set; }
	public double[] _betAmountsForLevel { get; private set; }
	public int _maxNormalBetIndex;
	public double _freeSpinPayout;
	public double _freeSpinPayoutIgnoreVerify;
	public double _freeSpinXp;
	public int _freeSpinCnt;
	public int _freeSpinReTriggers;
	public int _numSpecialSpins = 0;
	public int _specialSpinCount;
	public double _specialSpinPayout;
	public double _specialSpinTournamentPoints;
	public double _specialSpinXp;
	public bool _useBonusSpins;
	public bool _readyForLevelUp;
	public bool _retriggerOnFinalFreeSpin;
	public bool _gotFreeSpinRetrigger;
	public bool _inReelEditMode;
	public bool _gotBigWin { get; private set; }
	public bool _got5OAK { get; private set; }
	public SpinResultSummary _currentSpinResultSummary;
	public List<PaylineResult> _currentPaylineResults;
	public FullSpinData _currentSpinData;
	public List<CustomMechanics> _customMechanics { get; private set; }
	TournamentDataManager _tdm;
	public SlotMachine _view;
	public GameObject _mechanicsContainer;
	public ForcedWinOverride _nextSpinForcedWinOverride;
	public SpinType _spinType;


	public SlotMachineModel(Brain brain, SlotMachine machine) {
		this._brain = brain;
		this._view = machine;
		this.Init();
	}

	/// <summary>
	/// Like the other stat helpers below, bumps a persisted counter unless told not to, then
	/// reports the new total to subscribers.
	/// </summary>
	public void OnBonusGamePlayed(bool increment = true) {
		if (increment) {
			_brain._pd.bonusGamesPlayed++;
		}
		if (this._onBonusGamePlayed != null) {
			this._onBonusGamePlayed(this._brain._pd.bonusGamesPlayed);
		}
		Brain.instance.SaveSoon();
	}

	public void OnBonusCounter(bool increment = true) {
		if (increment) {
			_brain._pd.bonusCounters++;
		}
		if (this._onBonusCounter != null) {
			this._onBonusCounter(this._brain._pd.bonusCounters);
		}
		Brain.instance.SaveSoon();
	}

	public void OnSlotMachineSpin(SpinType spinType, int totalPaidSpins) {
		if (this._onSlotMachineSpin != null) {
			this._onSlotMachineSpin(spinType, totalPaidSpins);
		}
	}

	public void OnSlotMachineWinRegular(bool increment = true) {
		if (increment) {
			_brain._pd.wins++;
		}
		if (this._onSlotMachineWinRegular != null) {
			this._onSlotMachineWinRegular(this._brain._pd.wins);
		}
	}

	public void OnSlotMachineWinBig(bool increment = true) {
		if (increment) {
			_brain._pd.bigWins++;
		}
		if (this._onSlotMachineWinBig != null) {
			this._onSlotMachineWinBig(this._brain._pd.bigWins);
		}
		Brain.instance.SaveSoon();
	}

	public void OnSlotMachineWinScatter(bool increment = true) {
		if (increment) {
			_brain._pd.scatterMatches++;
		}
		if (this._onSlotMachineWinScatter != null) {
			this._onSlotMachineWinScatter(this._brain._pd.scatterMatches);
		}
	}



	public void InvokeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults) {
		if (this.OnBeforeDetermineBestResultOnPayline != null) {
			this.OnBeforeDetermineBestResultOnPayline(board, rawSpinResults);
		}
	}

	public void InvokeOnProcessPayout(PayoutTable.Entry entry, SlotMachineSpinResolverModel.ProcessPaylineData data) {
		if (this.OnProcessPayout != null) {
			this.OnProcessPayout(entry, data);
		}
	}

	public void InvokeOnBeforeSpinStart() {
		if (this.OnBeforeSpinStart != null) {
			this.OnBeforeSpinStart();
		}
	}

	/// <summary>
	/// Expects a summary for the current spin. Server-side win-ratio checking is skipped when a
	/// mechanic sets SKIP_RATIO_VERIFY, and ALT_WIN_RATIO selects the alternate ratio check.
	/// </summary>
	public void RunOnEndOfSpin() {
		if (this.OnEndOfSpin != null) {
			this.OnEndOfSpin();
		}
		if(ServerSpinsManager.UseServerSpins && !_currentSpinResultSummary.GetMechanicData<bool>("SKIP_RATIO_VERIFY")) {
			ServerSpinsManager.VerifySpinWinRatio(_currentSpinResultSummary.GetWinRatio(), _currentSpinResultSummary.GetMechanicData<bool>("ALT_WIN_RATIO"));
		}
	}

	/// <summary>
	/// The reel index must be below the reel count used in SetupForTheme, since the lists are
	/// indexed by reel.
	/// </summary>
	public void AddImportantLandingSymbol(int reel, SymbolValue symbolValue) {
		this._importantLandingSymbols[reel].Add(symbolValue);
	}

	public bool HasImportantLandingSymbol(int reel, SymbolValue symbolValue) {
		return this._importantLandingSymbols[reel].Contains(symbolValue);
	}

	
	/// <summary>
	/// Number of scatters needed to win free spins. It uses the free-spin threshold while free
	/// spinning or after winning free spins, and the regular threshold otherwise.
	/// </summary>
	public int _scatterWinCount {
		get {
			return this._isFreeSpinningOrWonFreeSpins ? this._themeConfig._scatterWinCountFreeSpins : this._themeConfig._scatterWinCount;
		}
	}

	/// <summary>
	/// Registers this model on the brain, creates the resolver and symbol collection manager, and
	/// subscribes to data loading and level-up so later state stays in sync.
	/// </summary>
	void Init() {
		this._brain._slotMachineModel = this;
		
		this._spinResolver = new SlotMachineSpinResolverModel(this._brain);
		this._brain._slotMachineSpinResolverModel = this._spinResolver;
		this._creditBalance = this._brain._credits;
		this._xp = this._brain._xp;
		this._symbolCollectionManagerModel = new SymbolCollectionManagerModel(this._brain, this._view, this);
		this._tdm = this._brain._tdm;
		DataPersister.instance.AddOnDataLoadedCallback(DataPersisterOnDataLoaded);
		this._brain.CreatedSlotMachineModel(this);
		this._xp._onLevelIncreased += _xp__onLevelIncreased;
	}
	
	/// <summary>
	/// Copies the loaded spin count back into the brain's persisted data through the _numSpins
	/// setter.
	/// </summary>
	void DataPersisterOnDataLoaded(PersistedData data) {
		this._data = data;
		this._numSpins = data.numSpins;
	}

	/// <summary>
	/// Updates both the persisted count and the current summary, so a summary must already exist
	/// for this spin.
	/// </summary>
	public void SetFreeSpins(int freeSpins) {
		this._numFreeSpins = freeSpins;
		this._currentSpinResultSummary._freeSpins = freeSpins;
	}
	
	/// <summary>
	/// True if the next spin needs no coins (free, special or free-max-bet quest) or the player can
	/// cover the current bet plus tournament ante.
	/// </summary>
	public bool CanPayForSpin() {
		return _numFreeSpins > 0 || _numSpecialSpins > 0 || QuestManager.instance.IsFreeMaxBetQuest() || !CheckForOutOfCoins(false);
	}
	
	/// <summary>
	/// Compares coins against the selected bet, or the lowest tier when minBet is set, plus the
	/// tournament ante. The mechanic ante from CheckMechanicAnte is not included here.
	/// </summary>
	public bool CheckForOutOfCoins(bool minBet = false) {
		if (QuestManager.instance.IsFreeMaxBetQuest()) {
			return false;
		}
		double bet = minBet ? this.GetBetAmountForIndex(0) : this.GetBetAmount();
		bet += TournamentDataManager.instance.GetBetAnteAmount(bet, true);
		bool outOfCoins = _data.numCoins < bet;
		return outOfCoins;
	}

	/// <summary>
	/// Leaves free-spin mode only once free and special spins are both used up.
	/// </summary>
	public void DisableFreeSpinMode() {
		if (_isFreeSpinningOrWonFreeSpins && _numFreeSpins + _numSpecialSpins <= 0) {
			_isFreeSpinningOrWonFreeSpins = false;
		}
	}

	/// <summary>
	/// Returns false when there are no free spins to play or the mode is already on. The triggering
	/// spin's payout is moved from _totalPayout into _freeSpinCarryOver, so the free-spin total
	/// starts from it. In the Guam tournament style that carry-over is first scaled by the points
	/// ratio.
	/// </summary>
	public bool EnableFreeSpinMode(bool ignoreSummary = false) {
		if (_numFreeSpins <= 0 || _isFreeSpinningOrWonFreeSpins) {
			return false;
		}
		_isFreeSpinningOrWonFreeSpins = true;
		// Free spins scale from _lastBetAmount, so a bet is captured if none has been recorded
		// yet.
		if ((double)this._lastBetAmount == 0) {
			_lastBetAmount = GetBetAmount();
		}
		_freeSpinCnt = 0;
		_freeSpinReTriggers = 0;
		_freeSpinPayout = ignoreSummary ? 0 : _currentSpinResultSummary._totalPayout;
		_freeSpinPayoutIgnoreVerify = 0;
		if(TournamentDataManager.instance.GuamStyleTournamentPoints()) {
			_freeSpinPayout *= TournamentDataManager.instance.GetTournamentPointsRatioGuam();
		}
		if (!ignoreSummary) {
			_currentSpinResultSummary._freeSpinCarryOver = _freeSpinPayout;
			_currentSpinResultSummary._totalPayout = 0;
		}
		return true;
	}

	/// <summary>
	/// Decides the spin type in priority order: bonus spins charge nothing; special spins consume
	/// one special spin; otherwise a paid or free spin follows. A paid spin charges bet plus
	/// tournament ante plus mechanic ante; a free spin consumes one free spin.
	/// </summary>
	public SpinType PayCreditsToSpin() {
		if (_useBonusSpins) {
			this._spinType = SpinType.Bonus;
			return this._spinType;
		}
		if (_numSpecialSpins > 0) {
			_numSpecialSpins--;
			_specialSpinCount++;
			this._spinType = SpinType.Special;
			return this._spinType;
		}
		// The first non-special spin after a run of special spins clears that run's tallies.
		if (_specialSpinCount > 0) {
			_specialSpinCount = 0;
			_specialSpinPayout = 0;
			_specialSpinTournamentPoints = 0;
			_specialSpinXp = 0;
		}
		_view._prevNumFreeSpins = _numFreeSpins;
		if (!_isFreeSpinningOrWonFreeSpins) {
			// The raw bet is logged before the tournament ante is added. _lastBetAmount keeps the
			// ante, but the mechanic ante goes only into the amount charged. Example: bet 100,
			// tournament ante 10 and mechanic ante 20 gives _lastBetAmount 110 and a charge of
			// 130.
			_lastBetAmount = GetBetAmount();
			DataPersister.instance._log.lastBetAmount = _lastBetAmount;
			_lastBetAmount += TournamentDataManager.instance.GetBetAnteAmount(_lastBetAmount, true);
			ObscuredDouble spinAmount = _lastBetAmount;
			if (CheckMechanicAnte != null) {
				spinAmount += CheckMechanicAnte(_lastBetAmount);
			}
			// A free max-bet quest spin returns before charging, so it also skips the piggy bank
			// contribution and the winner-bonus increment.
			if(QuestManager.instance.IsFreeMaxBetQuest()) {
				this._spinType = SpinType.Paid;
				return this._spinType;
			}
			_creditBalance.AddCredits(-spinAmount, true, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);
			if (Brain.instance._piggyBankModel != null) {
				Brain.instance._piggyBankModel.GivePiggyBankCoinsForBet(spinAmount);
			}

			WinnerBonusModel.IncreaseWinnerBonusSpins();
			this._spinType = SpinType.Paid;
		} else {
			_numFreeSpins--;
			_freeSpinCnt++;
			this._spinType = SpinType.FreeSpin;
		}
		return this._spinType;
	}

	public enum SpinType {
		None,
		Paid,		
		FreeSpin,
		Special,
		Bonus,
	}

	public delegate void ProcessPayoutDelegate(PayoutTable.Entry entry, SlotMachineSpinResolverModel.ProcessPaylineData data);

	public delegate void ReelSpecialSymbol(ref SymbolValue value, int reelId, int reelStripPos);

	/// <summary>
	/// Only paid spins raise the lifetime and per-level counters, but subscribers are notified for
	/// every spin type with the paid total.
	/// </summary>
	public int IncrementSpinCounter(SpinType spinType) {
		if (spinType == SpinType.Paid) {
			this._numSpins++; 
			this._brain._pd._spinsThisLevel++;
		}
		
		this.OnSlotMachineSpin(spinType, this._numSpins);
		return this._numSpins;
	}

	/// <summary>
	/// XP comes from _lastBetAmount, which includes the tournament ante. The result is kept in
	/// _lastBetAmountXp, which scales bonus XP stars and bigWinBonusXpAmount.
	/// </summary>
	public double AddExperience() {
		this._lastBetAmountXp = this._xp.AddExperienceFromBetAmount(this._lastBetAmount, 1);
		this._xp._view.AddExperienceToView(this._lastBetAmountXp);
		return this._lastBetAmountXp;
	}

	/// <summary>
	/// Position of the current bet within the tiers as a 0 to 1 fraction; for example, index 2 of 5
	/// tiers gives 2 / 4 = 0.5.
	/// </summary>
	public float GetExpStarAmount() {
		float result = this._currentBetAmountIndex / (this._betAmounts.Length - 1.0f);
		return result;
	}

	/// <summary>
	/// Returns the first tier at or above the amount, or the last tier if none is. With bets [100,
	/// 200, 500], 150 gives 1 and 600 gives 2. An empty array gives -1.
	/// </summary>
	public int GetBetIndexForAmount(double betAmount) {
		for (int i = 0, iMax = this._betAmounts.Length; i < iMax; i++) {
			double bet = this._betAmounts[i];
			if (betAmount <= bet || i == iMax - 1) {
				return i;
			}
		}

		return -1;
	}
	
	/// <summary>
	/// Snaps an amount to the nearer of the two tiers around it, rounding halves up. With bets
	/// [100, 200, 500], 150 lies at 50% of 100 to 200 and gives 200, while 140 gives 100. Amounts
	/// at or below the first tier give 0.
	/// </summary>
	public double GetClosestBetForAmount(double amount) {
		int foundIndex = this.GetBetIndexForAmount(amount);
		if (foundIndex == 0) {
			return 0.0;
		}
		double upperBet = this._betAmounts[foundIndex];
		double lowerBet = this._betAmounts[foundIndex - 1];
		double range = upperBet - lowerBet;

		double percent = (amount - lowerBet) / range;
		double roundedPercent = Math.Round(percent, MidpointRounding.AwayFromZero);
		double result = roundedPercent * range + lowerBet;

		return result;
	}

	/// <summary>
	/// Stores the index first (updating _currentBetAmount), then clamps it into the allowed range.
	/// An active tournament for this theme replaces that range with indices for its min and max
	/// bets; a max bet of 0 means no upper limit beyond the level's tiers.
	/// </summary>
	public void SetBetIndex(int index, bool dropToLowestIfOutOfRange = false) {
		this._currentBetAmountIndex = index;

		if(TournamentDataManager.instance.TournamentActive(true)) {
			Tournament calendarTournament = TournamentDataManager.instance.GetTournamentForTheme(this._themeConfig._id);
			if (calendarTournament != null) {
				this._minBetIndex = GetBetIndexForAmount(calendarTournament.minBetAmount);

				int max = this._betAmountsForLevel.Length - 1;

				int maxIndex = max;
				if (calendarTournament.maxBetAmount > 0) {
					maxIndex = GetBetIndexForAmount(calendarTournament.maxBetAmount);
				}
				this._maxBetIndex = maxIndex;

			}
		}

		if (this._currentBetAmountIndex < this._minBetIndex) {
			this._currentBetAmountIndex = this._minBetIndex;
		} else if (this._currentBetAmountIndex > this._maxBetIndex) {
			// Above the range, the index either wraps to the first tier or is pinned to the top,
			// as the caller chooses.
			if (dropToLowestIfOutOfRange) {
				this._currentBetAmountIndex = 0;
			} else {
				this._currentBetAmountIndex = this._maxBetIndex;
			}
		}
	}

	/// <summary>
	/// Falls back to a fixed 1000 when no bet table is loaded yet.
	/// </summary>
	public double GetBetAmount(bool dropToLowestIfOutOfRange = false) {
		if (this._betAmounts == null || this._betAmounts.Length == 0) {
			return 1000;
		}
		return GetBetAmountForIndex(this._currentBetAmountIndex);
	}

	/// <summary>
	/// Negative indices read the first tier and indices at or past _maxBetIndex read the tier at
	/// _maxBetIndex.
	/// </summary>
	public double GetBetAmountForIndex(int betIndex) {
		if(this._betAmounts == null || this._betAmounts.Length == 0) {
			return 1000;
		}
		double betAmount = 0;
		if (betIndex < 0) {
			betIndex = 0;
			betAmount = this._betAmounts[betIndex];
		} else if (betIndex >= this._maxBetIndex) {
			betIndex = this._maxBetIndex;
			betAmount = this._betAmounts[betIndex];
		} else {
			betAmount = this._betAmounts[betIndex];
		}
		return betAmount;
	}
	
	/// <summary>
	/// The setter always stores the raw index but only refreshes _currentBetAmount for an in-range
	/// index, so _betAmounts must be assigned before this is set.
	/// </summary>
	public int _currentBetAmountIndex {
		get { return this.__currentBetAmountIndex; }
		set {
			__currentBetAmountIndex = value;
			if(value >= 0 && value < _betAmounts.Length) {
				_currentBetAmount = _betAmounts[value];
			}
		}
	}
	
	public double _minBetAmount {
		get { return this._betAmounts.Length > 0 ? this._betAmounts[0] : 100; }
	}

	public double _maxBetAmount {
		get { return this._betAmounts.Length > 0 ? this._betAmounts[this._betAmounts.Length - 1] : 100; }
	}

	public int _minBetIndex {
		get;
		private set;
	}

	public int _maxBetIndex {
		get;
		private set;
	}

	public bool IsMinBetIndex() {
		return this._currentBetAmountIndex == this._minBetIndex;
	}

	public bool IsMaxBetIndex() {
		return this._currentBetAmountIndex == this._maxBetIndex;
	}

	public bool _hasMiniGame {
		get {
			SlotMachineThemeConfig theme = this._themeConfig;
			return theme.HasBonusGame();
		}
	}

	public bool _hasScatters {
		get {
			SlotMachineThemeConfig theme = this._themeConfig;
			Symbol[] symbols = theme.GetSymbols(false);
			for (int i = 0, iMax = symbols.Length; i < iMax; i++) {
				if (symbols[i]._value == SymbolValue.Hi_Scatter) {
					return true;
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Backed by the persisted key for the current theme, so each theme keeps its own count across
	/// sessions; _themeConfig must be set first.
	/// </summary>
	public int _numFreeSpins {
		get { return GetNumFreeSpins(this._brain._pd, this._themeConfig._id); }
		set { SetNumFreeSpins(this._brain._pd, this._themeConfig._id, value); }
	}
	/// <summary>
	/// Removes every theme's free-spin count. Keys are gathered first and removed afterwards so the
	/// collection is not changed while it is being enumerated.
	/// </summary>
	public static void ResetFreeSpins(PersistedData pd)
	{
		if (pd.genericKeyValueCollection == null)
		{
			return;
		}

		List<string> keysToRemove = new List<string>();
		foreach (var kvt in pd.genericKeyValueCollection)
		{
			string key = kvt.Key;
			if (key.StartsWith(NUM_FREE_SPINS_KEY_PREFIX))
			{
				keysToRemove.Add(key);
			}
		}

		keysToRemove.Map((key) => pd.genericKeyValueCollection.Remove(key));
	}
	
	static string NumFreeSpinsKey(string type) {
		return NUM_FREE_SPINS_KEY_PREFIX + type;
	}

	/// <summary>
	/// Creates the collection on first use. A count of zero deletes the key, so only non-zero
	/// counts are stored.
	/// </summary>
	static void SetNumFreeSpins(PersistedData pd, string type, int count) {
		if (pd.genericKeyValueCollection == null) {
			pd.genericKeyValueCollection = new GenericKeyValueCollection();
		}

		string key = NumFreeSpinsKey(type);
		pd.genericKeyValueCollection.Set(key, count);

		// Clear
		if (count == 0) {
			pd.genericKeyValueCollection.Remove(key);
		}
	}

	/// <summary>
	/// Returns 0 when no collection exists.
	/// </summary>
	static int GetNumFreeSpins(PersistedData pd, string type) {
		int result = 0;
		if (pd.genericKeyValueCollection == null) {
			return result;
		}

		pd.genericKeyValueCollection.TryGetInt(NumFreeSpinsKey(type), out result);
		return result;
	}


	/// <summary>
	/// Must run before spins: it loads the resolver data for the theme, turns off the special reel
	/// set, and allocates one landing-symbol list per reel before initialising the reels.
	/// </summary>
	internal void SetupForTheme(SlotMachineThemeConfig themeConfig) {
		this._themeConfig = themeConfig;
		this._reelsConfig = this._themeConfig._reelsConfig;
		ServerSpinsManager.BeforeSlotMachineLoad(themeConfig);
		this._spinResolver.LoadDataNew(this._themeConfig);
		this._symbolCollectionManagerModel.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
		this._importantLandingSymbols = new List<SymbolValue>[this._reelsConfig._NumReels];
		for (int i = 0; i < this._reelsConfig._NumReels; i++) {
			this._importantLandingSymbols[i] = new List<SymbolValue>();
		}
		this._symbolCollectionManagerModel.InitReels();
	}

	/// <summary>
	/// Treats every bet tier as a normal bet once the level changes; it does nothing while no bet
	/// table is loaded.
	/// </summary>
	public void _xp__onLevelIncreased(int xpLevel) {
		if (_betAmounts != null && _betAmounts.Length > 0) {
			_maxNormalBetIndex = _betAmounts.Length - 1;
		}
	}

	/// <summary>
	/// Order matters: subscribers to BeforeLoadingCustomMechanics see the theme before mechanics
	/// are created, and the view loads after mechanics exist.
	/// </summary>
	public void LoadSlotMachine() {
		if (this.BeforeLoadingCustomMechanics != null) {
			this.BeforeLoadingCustomMechanics(_themeConfig);
		}

		this.CustomMechanicsLoad();
		this._view.LoadSlotMachine();
		this._xp__onLevelIncreased((int)this._data.xpLevel);
	}

	public void UnloadSlotMachine() {
		this.CustomMechanicsUnload();
		this._view.UnloadSlotMachine();
	}

	/// <summary>
	/// Rebuilds the bet table for the player's level (or the next level) and resets the allowed
	/// index range. It returns true when the new table is longer than before, which is how a
	/// level-up that unlocks tiers is detected.
	/// </summary>
	public bool UpdateBetAmounts(bool nextLevel = false, bool maxLevelBets = false) {
		ObscuredInt level = this._brain._pd.xpLevel;
		if (nextLevel) {
			level++;
		}
		int prevBetLen = 0;
		if(this._betAmounts != null) {
			prevBetLen = this._betAmounts.Length;
		}
		this._betAmountsForLevel = BetAmountManager.GetBetAmountsForLevelAndTheme(level, this._themeConfig._id, false);
		// _betAmountsForLevel always holds the level's tiers, while _betAmounts may use the
		// highest-level tiers instead; a null result keeps the previous table.
		double[] bets = maxLevelBets ? BetAmountManager.GetHighestLevelBetAmounts(this._themeConfig._id) : this._betAmountsForLevel;
		if (bets != null) {
			this._betAmounts = bets;
		}
		if(BetAmountManager._smallBetsEnabled) {
			List<double> mergedBets = new List<double>();
			mergedBets.AddRange(BetAmountManager._smallBets);
			mergedBets.AddRange(this._betAmounts);
			this._betAmounts = mergedBets.ToArray();
		}

		int newBetLen = 0;
		if(this._betAmounts == null) {
			FC.Debug.LogError("Bet amounts is null");
		} else {
			newBetLen = this._betAmounts.Length;
		}
		if(_currentBetAmountIndex >= newBetLen) {
			_currentBetAmountIndex = newBetLen -1;
		}

		// The lower bound follows the quest minimum bet unless the quest allows betting under it.
		this._minBetIndex = QuestManager.instance.CanBetUnderQuestMin() ? 0 : this.GetBetIndexForAmount(QuestManager.instance.GetMinBet());
		this._maxBetIndex = this._betAmounts.Length - 1;

		// While timed event quests are active and the minimum tier differs from the quest minimum,
		// the highest-level table is used and the bet is pinned to the quest minimum's tier. Min,
		// max and current all point there, so the bet cannot be changed.
		if (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests() && this._betAmounts[_minBetIndex] != QuestManager.instance.GetMinBet()) {
			this._betAmounts = BetAmountManager.GetHighestLevelBetAmounts(this._themeConfig._id);
			int index = this.GetBetIndexForAmount(QuestManager.instance.GetMinBet());

			this._currentBetAmountIndex = index;
			this._maxBetIndex = index;
			this._minBetIndex = index;
		}

		if(newBetLen > prevBetLen) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns the last tier at or below the bet, or 0 if the bet is below every tier; with [100,
	/// 200, 500], 300 gives 1.
	/// </summary>
	public int GetBetAmountIndexForBet(double bet) {
		int betAmountIndex = 0;
		for (int i = 0, iMax = this._betAmounts.Length; i < iMax; i++) {
			if (this._betAmounts[i] <= bet) {
				betAmountIndex = i;
			} else {
				break;
			}
		}

		return betAmountIndex;
	}

	public void InitSpin() {
		this._symbolCollectionManagerModel._forcedWin = false;
		this._readyForLevelUp = false;
	}

	/// <summary>
	/// Resets per-spin state: new symbol collection, empty landing lists and no summary or spin
	/// data, so GetSpinResultSummary builds a fresh summary.
	/// </summary>
	public void PrepareSpin() {
		this._symbolCollectionManagerModel.NewSpin();
		for (int i = 0; i < this._importantLandingSymbols.Length; i++) {
			this._importantLandingSymbols[i].Clear();			
		}
		this._currentSpinResultSummary = null;
		this._currentSpinData = null;
	}

	/// <summary>
	/// Each mechanic is unloaded and re-initialised one at a time, unlike CustomMechanicsLoad,
	/// which runs every Init before any LateInit.
	/// </summary>
	public void ReloadMechanics() {
		for (int i = 0; i < this._customMechanics.Count; i++) {
			CustomMechanics cm = this._customMechanics[i];
			cm.Unload();
			cm.Init(Brain.instance);
			cm.LateInit();
		}
	}

	/// <summary>
	/// Returns the first mechanic of type T, including subclasses, or null after logging a message.
	/// </summary>
	public T GetCustomMechanics<T>() where T : CustomMechanics {
		T tMechanics = (T)this._customMechanics.Find((m) => m is T);
		if(tMechanics == null && !SimulatorSkipLogs()) {
			FC.Debug.Log("Mechanics not found " + typeof(T).ToString());
		}
		return tMechanics;
	}

	/// <summary>
	/// Matches the runtime type's short name exactly, without namespace.
	/// </summary>
	public CustomMechanics GetCustomMechanics(string name) {
		CustomMechanics cMechanics = this._customMechanics.Find((m) => m.GetType().Name == name);
		if(cMechanics == null) {
			FC.Debug.Log("Mechanics not found " + name);
		}
		return cMechanics;
	}

	public bool CustomMechanicsExists<T>() where T : CustomMechanics {
		return this._customMechanics.IsAny((m) => m is T);
	}

	/// <summary>
	/// Instantiates the theme's mechanics prefab under the view, collects every CustomMechanics
	/// component in it, and sorts them by executionOrder ascending. List.Sort is not stable, so
	/// mechanics with equal order have no guaranteed relative order.
	/// </summary>
	public void CustomMechanicsLoad() {
		this._customMechanics = new List<CustomMechanics>();

		if (this._themeConfig._customMechanicsContainer != null) {
			this._mechanicsContainer = GameObject.Instantiate(this._themeConfig._customMechanicsContainer);
			this._mechanicsContainer.transform.parent = this._view.transform;
			CustomMechanics[] cms = this._mechanicsContainer.GetComponentsInChildren<CustomMechanics>();
			for(int i = 0, iMax = cms.Length; i < iMax; i++) {
				CustomMechanics cm = cms[i];
				this._customMechanics.Add(cm);
			}
		}

		this._customMechanics.Sort(delegate(CustomMechanics s1, CustomMechanics s2) {
			if (s1.executionOrder > s2.executionOrder) {
				return 1;
			} else if (s1.executionOrder < s2.executionOrder) {
				return -1;
			} else {
				return 0;
			}
		});

		// The brain's lock flag stays raised across both passes. All Init calls finish before any
		// LateInit, so LateInit can rely on every mechanic being initialised.
		this._brain._lockSecureRndUsage = true;
		for (int i = 0, iMax = this._customMechanics.Count; i < iMax; i++) {
			var cMechanics = this._customMechanics[i];
			cMechanics.Init(this._brain);
			FC.Debug.LogFormat("Found custom mechanics: {0} order={1}", cMechanics.GetType().ToString(), cMechanics.executionOrder);
		}
		for (int i = 0, iMax = this._customMechanics.Count; i < iMax; i++) {
			var cMechanics = this._customMechanics[i];
			cMechanics.LateInit();
		}
		this._brain._lockSecureRndUsage = false;
	}

	/// <summary>
	/// Unloads the mechanics and destroys their container; the list itself is left as it is until
	/// the next load replaces it.
	/// </summary>
	internal void CustomMechanicsUnload() {
		for (int i = 0, iMax = this._customMechanics.Count; i < iMax; i++) {
			CustomMechanics customMechanics = this._customMechanics[i];
			if (customMechanics != null) {
				customMechanics.Unload();
			}
		}

		if (this._mechanicsContainer != null) {
			GameObject.Destroy(this._mechanicsContainer);
		}
	}

	string FinalBoardToString() {
		return BoardToString(this._symbolCollectionManagerModel._finalBoard);
	}

	/// <summary>
	/// Lays out the board one outer array per text line, with each symbol name padded to 12
	/// characters plus a space. For example, a 10-character name gets two padding spaces and one
	/// separator; longer names are not cut.
	/// </summary>
	public static string BoardToString(SymbolSpriteData[][] board) {
		if (board == null) {
			return "null";
		}

		var sb = new System.Text.StringBuilder();
		int columnWidth = 12;

		sb.AppendLine("--------------------------------");
		for (var r = 0; r < board.Length; r++) {
			for (int c = 0; c < board[r].Length; c++) {
				string symbolString = board[r][c]._symbolValue.ToString();
				int len = symbolString.Length;
				int remainder = columnWidth - len;

				sb.Append(symbolString);
				for (; remainder > 0; remainder--) {
					sb.Append(" ");
				}

				sb.Append(" ");
			}

			sb.Append("\n");
		}
		sb.Append("--------------------------------");
		return sb.ToString();
	}

	/// <summary>
	/// Scoring mode comes from the theme: ways-to-pay first, then island pays, then ordinary
	/// paylines. The pre-process hook may then alter the list before it is summarised.
	/// </summary>
	internal List<PaylineResult> GetSpinResults(SymbolSpriteData[][] board) {
		List<PaylineResult> result;

		if (_themeConfig._use1024Paylines) {
			result = this._spinResolver.ProcessSpinResultWaysToPay(board);
		}
		else if (_themeConfig._useIslandPays) {
			result = this._spinResolver.ProcessSpinResultIslandPays(board);
		}
		else {
			result = this._spinResolver.ProcessSpinResult(board);
		}

		if(OnPreProcessSpinResults != null) {
			OnPreProcessSpinResults(result, board);
		}
		return result;
	}

	public void HandleSpecialSymbol(ref SymbolValue value, int reelId, int reelStripPos) {
		if (OnReelSpecialSymbol != null) {
			this.OnReelSpecialSymbol(ref value, reelId, reelStripPos);
		}
	}

	/// <summary>
	/// Event order per board: before generation, symbols generated, before results calculation,
	/// cached results and summary cleared, after generation.
	/// </summary>
	public void GenerateFinalBoard() {
		this.PrepareSpin();

		if (OnBeforeFinalBoardGeneration != null) {
			this.OnBeforeFinalBoardGeneration();
		}

		this._symbolCollectionManagerModel.GenerateFinalBoardSymbols();

		if (this.OnBeforeSpinResultsCalculation != null) {
			this.OnBeforeSpinResultsCalculation();
		}

		this._currentPaylineResults = null;
		this._currentSpinResultSummary = null;
		
		if (this.OnAfterFinalBoardGeneration != null) {
			this.OnAfterFinalBoardGeneration();
		}
	}

	/// <summary>
	/// Returns the cached summary unless forceUpdate is set. PrepareSpin and GenerateFinalBoard
	/// clear the cache so each spin gets a new one.
	/// </summary>
	public SpinResultSummary GetSpinResultSummary(SpinType spinType, List<PaylineResult> results, SymbolSpriteData[][] board, bool forceUpdate = false) {
		if (this._currentSpinResultSummary != null && !forceUpdate) {
			return this._currentSpinResultSummary;
		}
		this._currentSpinResultSummary = this.GenerateSpinResultsSummary(spinType, results, board);
		return this._currentSpinResultSummary;
	}

	/// <summary>
	/// Turns payline results into a summary: coin payout, highest of-a-kind count, free spins from
	/// scatters, minigame plays from bonus symbols and an XP star result. Lines marked
	/// award-payout-only pay coins but trigger no feature.
	/// </summary>
	public SpinResultSummary GenerateSpinResultsSummary(SpinType spinType, List<PaylineResult> results, SymbolSpriteData[][] board) {
		SpinResultSummary result = new SpinResultSummary();
		result._spinType = spinType;
		for (int i = 0, iMax = results.Count; i < iMax; i++) {
			PaylineResult data = results[i];
			if (data._payOut > 0) {
				// Line payouts are multipliers of the last bet. A result within float tolerance of
				// a whole number is snapped, so for instance 2.5 × 100 computed as 250.0000001
				// becomes exactly 250.
				double payOut = data._payOut * this._lastBetAmount;
				int roundedPayOut = Mathf.RoundToInt((float)payOut);
				if (Mathf.Approximately((float)payOut, roundedPayOut)) {
					payOut = roundedPayOut;
				}
				result._totalPayout += payOut;
				result._highestOak = Mathf.Max(result._highestOak, data._count);
			}

			if (data._symbol == SymbolValue.Hi_Scatter) {
				if (!data._awardPayoutOnly) {
					result._freeSpinsPaylines.Add(data);
					// Extra scatters beyond the threshold each add a spin: with a threshold of 3
					// and 5 scatter positions, the award is 5 + 2 = 7.
					int numExtraScatters = Mathf.Max(data._symbolPositions.Length - _scatterWinCount, 0);
					result._freeSpins += SlotMachineModel.FREE_SPINS + numExtraScatters;
				}
			} else if (data._symbol == SymbolValue.Hi_Bonus) {
				if (!data._awardPayoutOnly) {
					result._minigamePaylines.Add(data);
					result._minigamePlays++;
				}
			} else if (data._symbol == SymbolValue.Xp_Star && !data._awardPayoutOnly) {
				result._bonusXp = data;
			}
		}

		if(OnPostProcessSpinResults != null) {
			OnPostProcessSpinResults(results, result, board);
		}

		// Copies the locked-reel flags so later changes in the symbol collection manager do not
		// alter this spin's summary.
		bool[] lockedReels = this._symbolCollectionManagerModel._lockedReels;
		result._lockedReels = new bool[lockedReels.Length];
		for (int i = 0, iMax = lockedReels.Length; i < iMax; i++) {
			result._lockedReels[i] = lockedReels[i];
		}

		// The tournament key is recorded here and checked in GenerateAndApplyFinalBoard before
		// tournament points are awarded.
		if (TournamentDataManager.instance.IsBettingInTournament(false)) {
			result._tournamentKey = TournamentDataManager._data.key;
		}

		return result;
	}
	
	/// <summary>
	/// Runs one full spin after payment. It gives XP for the bet, fetches the next server spin,
	/// builds and scores the board, then applies bonus XP, big-win flags, credits, win stats,
	/// free-spin or special-spin tallies, tournament points and new free or special spins.
	/// SimulatorRunning always returns false, so the XP branch runs whenever its settings allow.
	/// </summary>
	public void GenerateAndApplyFinalBoard() {
		double xp = 0d;
		if(!SimulatorRunning()) {
			if (GameSettings.instance._giveXpInFreeSpins || !this._IsFreeSpinningOrWonFreeSpins) {
				if (!GameSettings.instance._isSegaOrAtlanta) {
					//Give experience for the last spin, more of a function on completion of a spin
					//as opposed to one ignited by the start of a new spin.
					xp = this.AddExperience();
				}
			}
		}

		ServerSpinsManager.GetNextSpin();
		this.GenerateFinalBoard();
		if (this.OnSpinReels != null) {
			this.OnSpinReels();
		}
		if (!SimulatorRunning()) {
		}
		
		SymbolSpriteData[][] board = this._symbolCollectionManagerModel._finalBoard;
		this._currentPaylineResults = this.GetSpinResults(board);
		// The cache was cleared in GenerateFinalBoard, so this builds a fresh summary and stores
		// it in _currentSpinResultSummary.
		this.GetSpinResultSummary(this._spinType, this._currentPaylineResults, board);
		this._currentSpinData = new FullSpinData(this._currentSpinResultSummary, this._currentPaylineResults, board);
		this._currentSpinResultSummary._totalXp += xp;
		this._currentSpinResultSummary._forcedResult = this._symbolCollectionManagerModel._forcedResult;
		// The forced result is handed to the summary and cleared so it applies to one spin only.
		this._symbolCollectionManagerModel._forcedResult = null;
		if (this._currentSpinResultSummary._bonusXp != null) {
			// Bonus XP is the star count times this spin's bet XP; for example, 3 stars with 50
			// bet XP gives 150.
			double bonusXpAmount = this._currentSpinResultSummary._bonusXp._count * this._lastBetAmountXp;
			this._xp.AddExperienceRaw(bonusXpAmount, false);
			this._currentSpinResultSummary._totalXp += bonusXpAmount;
		}

		this.HandleBigWin();
		
		// In the Guam tournament style, coins are not credited while free spinning or on a spin
		// that wins free spins.
		bool guamStyleTournamentNoCredit = TournamentDataManager.instance.GuamStyleTournamentPoints() && (_isFreeSpinningOrWonFreeSpins || _currentSpinResultSummary._freeSpins > 0);

		if (this._currentSpinResultSummary._totalPayout > 0) {
			if (!guamStyleTournamentNoCredit) {
				this._creditBalance.AddCredits(this._currentSpinResultSummary._totalPayout, false, CreditBalanceModel.Giver.SlotMachineWin, 0d, false);
			}
			if (this._gotBigWin) {
				this.OnSlotMachineWinBig();
			} else {
				this.OnSlotMachineWinRegular();
			}
			
			if (this._isFreeSpinningOrWonFreeSpins) {
				this._view._lastFreeSpinPayout = this._freeSpinPayout;
				this._freeSpinPayout += this._currentSpinResultSummary._totalPayout;
				this._freeSpinXp += this._currentSpinResultSummary._totalXp;
			} else if (this._specialSpinCount > 0) {
				this._specialSpinPayout += this._currentSpinResultSummary._totalPayout;
				this._specialSpinXp += this._currentSpinResultSummary._totalXp;
			}
		}
		
		if (TournamentDataManager.instance.IsTournamentKeyStillValid(this._currentSpinResultSummary._tournamentKey) || TournamentDataManager.instance.ProgressiveTournamentActive()) {
			if (this._currentSpinResultSummary._totalPayout > 0) {
				double tournamentPoints = TournamentDataManager.instance.GetTournamentPointsForPayout(this._currentSpinResultSummary._totalPayout);
				this._currentSpinResultSummary._tournamentPoints = tournamentPoints;

				TournamentDataManager.instance.AddPointsToModel(tournamentPoints, false);
			}
			if (!TournamentDataManager._data.IsProgressiveTournament() || this._lastBetAmount >= TournamentDataManager._data.minBetAmount) {
				TournamentDataManager.instance.AddBetScore(this._lastBetAmount);
			}
		}

		this._retriggerOnFinalFreeSpin = false;
		if (this._currentSpinResultSummary._freeSpins > 0) {
			this.OnSlotMachineWinScatter(true);
			if (this._isFreeSpinningOrWonFreeSpins) {
				this._gotFreeSpinRetrigger = true;
				// PayCreditsToSpin has already consumed this spin, so a count of zero here means
				// the retrigger landed on the last free spin.
				if (this._numFreeSpins == 0) {
					this._retriggerOnFinalFreeSpin = true;
				}
			}
			this._numFreeSpins += this._currentSpinResultSummary._freeSpins;
			// Counts the initial trigger as well as retriggers, since EnableFreeSpinMode resets
			// this to zero afterwards.
			this._freeSpinReTriggers++;
		}
		if (this._currentSpinResultSummary._specialSpins > 0) {
			this._numSpecialSpins += this._currentSpinResultSummary._specialSpins;
		}
	}

	/// <summary>
	/// A big win is a payout, minus any part marked to be ignored and converted by the Guam points
	/// rule, that reaches bet × the reel spin list's multiplier; for example, bet 100 × 10 needs
	/// 1000. The of-a-kind flag is set by any in-a-row line spanning every reel.
	/// </summary>
	public void HandleBigWin() {
		this._got5OAK = false;
		this._gotBigWin = false;
		double bigWinActual = TournamentDataManager.instance.CheckPointsToCoinsGuam(_currentSpinResultSummary._totalPayout - _currentSpinResultSummary._bigWinIgnoredPayout);
		if (bigWinActual >= this.bigWinAmount) {
			this._gotBigWin = true;
		}

		foreach (var result in this._currentPaylineResults) {
			if (result._match == PaylineResultMatchType.InARow && result._count == this._reelsConfig._NumReels) {
				this._got5OAK = true;
				break;
			}
		}
	}

	public double bigWinBonusXpAmount {
		get { return this._lastBetAmountXp; }
	}

	public double bigWinAmount {
		get {
			return this._lastBetAmount * ReelSpinManager.instance._reelSpinList._bigWinAmount;
		}
	}
	
	/// <summary>
	/// Consumes the pending override: it is cleared whether or not one was set.
	/// </summary>
	public bool ActivateOverridedForcedWin() {
		bool result = this.ActivateOverridedForcedWin(this._nextSpinForcedWinOverride);
		this._nextSpinForcedWinOverride = null;
		return result;
	}

	public bool ActivateOverridedForcedWin(ForcedWinOverride forcedWinOverride) {
		if (forcedWinOverride == null) {
			return false;
		}

		this._symbolCollectionManagerModel.ForceWin(forcedWinOverride, false, false, true);
		return true;
	}

	/// <summary>
	/// Resolves a forced win for this theme. A theme override with the same source wins first.
	/// Next, a type handled by a mechanic passes unchanged. Bonus, scatter or named special-spin
	/// wins that the machine cannot show become None, and anything else passes unchanged.
	/// </summary>
	public ForcedWinOverride GetForcedWinForTheme(ForcedWinOverride forcedWin) {
		if (this._themeConfig._forcedWinOverrides != null) {
			for (int i = 0, iMax = this._themeConfig._forcedWinOverrides.Length; i < iMax; i++) {
				ForcedWinOverride winOverride = this._themeConfig._forcedWinOverrides[i];
				if (winOverride._fromWin == forcedWin._fromWin) {
					return winOverride;
				}
			}
		}

		if (this._symbolCollectionManagerModel._forcedWinMechanic.ContainsKey(forcedWin._fromWin)) {
			return forcedWin;
		}

		if (forcedWin._fromWin == ForcedWinType.Bonus && !this._hasMiniGame) {
			ForcedWinOverride newForcedWin = new ForcedWinOverride();
			newForcedWin._fromWin = ForcedWinType.Bonus;
			newForcedWin._toWin = ForcedWinType.None;
			return newForcedWin;
		} else if (forcedWin._fromWin == ForcedWinType.Scatter && !this._hasScatters) {
			ForcedWinOverride newForcedWin = new ForcedWinOverride();
			newForcedWin._fromWin = ForcedWinType.Scatter;
			newForcedWin._toWin = ForcedWinType.None;
			return newForcedWin;
		} else if(forcedWin._fromWin == ForcedWinType.SpecialSpin && ReelSpinManager.instance.isActiveAndEnabled && !ReelSpinManager.instance.HasSpinWithName(forcedWin._argString)) {
			FC.Debug.LogError("Could not find spin with name " + forcedWin._argString);
			ForcedWinOverride newForcedWin = new ForcedWinOverride();
			newForcedWin._fromWin = ForcedWinType.SpecialSpin;
			newForcedWin._toWin = ForcedWinType.None;
			return newForcedWin;
		}

		return forcedWin;
	}

	/// <summary>
	/// Always returns false, so simulator-only paths are never taken and missing-mechanic messages
	/// are always logged.
	/// </summary>
	public bool SimulatorRunning() {
		return false;
	}
	
	public bool SimulatorAnyRunning() {
		return false;
	}

	public bool SimulatorSkipLogs() {
		return false;
	}

	System.Text.StringBuilder _spinLogger;
	
	/// <summary>
	/// Calls to these Conditional methods are removed at compile time unless SPIN_LOGGER is
	/// defined.
	/// </summary>
	[System.Diagnostics.Conditional("SPIN_LOGGER")]
	public void LogAction(string msg) {
		this._spinLogger.AppendLine(msg);
	}

	[System.Diagnostics.Conditional("SPIN_LOGGER")]
	public void LogActionFormat(string fmt, params string[] args) {
		this._spinLogger.AppendLine(string.Format(fmt, args));
	}

	[System.Diagnostics.Conditional("SPIN_LOGGER")]
	public void LogSecureRandomTest(string descr) {
		string s = string.Format("{0}: {1}", descr, _brain._secureRnd.Range(0, 100).ToString());
	}

	[System.Diagnostics.Conditional("SPIN_LOGGER")]
	public void SpinLoggerReset() {
		this._spinLogger.Length = 0;
	}

	public string SpinLoggerRead() {
		return this._spinLogger.ToString();
	}

	public void SpinLoggerPrint() {
	}
}
