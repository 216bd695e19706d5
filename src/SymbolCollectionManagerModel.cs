/*
 * Keeps a slot machine's symbol set, its reel strips and the board each spin produces, and steers
 * results by generating boards over and over until one fits. LoadSymbols builds the per-symbol
 * lookup tables and sizes the board arrays from the reel config, and InitReels builds the ordered
 * strips for base, free-spin and named reels. Each spin, NewSpin clears the per-spin state, then
 * GenerateFinalBoardSymbols picks a strip position for each reel and SetupFinalBoardSymbols fills
 * _finalBoard, _reelSymbols and the _boardSymbols counts. ForceWin and ForceOdds call back into
 * the slot machine model to regenerate boards, keep one that fits, and raise _replayTrigger; the
 * next NewSpin turns that into _replaying, so that spin reuses _lastFinalBoardPositions.
 * Forced-win queues read from tuning data count paid spins through a dynamic tuning hook and drop
 * entries as objectives are met.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;

public class SymbolCollectionManagerModel
{
	/// <summary>
	/// One shared SymbolSpriteData per symbol value, filled in LoadSymbols. GetSpriteIdForSymbolId
	/// hands out these entries themselves, so setting tall data or a strip position on a returned
	/// entry changes it for every later lookup of that value.
	/// </summary>
	public Dictionary<SymbolValue, SymbolSpriteData> _spriteIds = new Dictionary<SymbolValue, SymbolSpriteData>();
	/// <summary>
	/// Maps each value to its Symbol asset. Its keys decide which counts NewSpin resets and which
	/// weights LoadNewSymbolCollectionFromReelsData accepts.
	/// </summary>
	private Dictionary<SymbolValue, Symbol> _symbolDict = new Dictionary<SymbolValue, Symbol>();
	public List<OrderedReels> _namedReels = new List<OrderedReels>();
	public SlotMachine _slotMachine;
	public SlotMachineModel _slotMachineModel;
	private PersistedData _data;
	public Brain _brain;
	/// <summary>
	/// Strip position per reel of the last generated board. Replays, locked reels and edit mode
	/// read it back instead of drawing a new position; LoadSymbols resizes it to the reel count.
	/// </summary>
	public int[] _lastFinalBoardPositions = new int[5];
	/// <summary>
	/// -1 means no big-symbol position was used for the last board.
	/// </summary>
	public int _lastFinalBoardBigSymbolsPosition = -1;
	private OrderedReels _ordered;
	private OrderedReels _orderedFreeSpins;
	/// <summary>
	/// How many times each symbol value is on the current final board. NewSpin sets every count to
	/// zero, SetupFinalBoardSymbols adds to it and ReplaceExistingSymbolValueInFinalBoard moves
	/// counts between values. Keys are added only in LoadSymbols, so incrementing an unregistered
	/// value throws.
	/// </summary>
	public Dictionary<SymbolValue, int> _boardSymbols = new Dictionary<SymbolValue, int>();
	public int[,] _extraTopSymbolTallPositions;
	public int[,] _extraBottomSymbolTallPositions;
	/// <summary>
	/// Raised by ForceWin and ForceOdds. NewSpin consumes it and sets _replaying for exactly that
	/// one spin.
	/// </summary>
	public bool _replayTrigger;
	public bool _forceFreeSpinReels;
	public bool _forceNormalReels;
	private bool _replaying;
	public const int NUM_XP_TO_JACKPOT_SYMBOLS = 5;
	/// <summary>
	/// Pending forced wins, one queue per type. Only the first entry of a queue is active. A type
	/// whose queue becomes empty is removed, so any key that is present has at least one entry and
	/// First.Value is safe to read.
	/// </summary>
	public Dictionary<ForcedWinType, LinkedList<ForcedWin>> _forcedWins = new Dictionary<ForcedWinType, LinkedList<ForcedWin>>();
	/// <summary>
	/// Optional per-type check. When one is registered, ForceWin uses it instead of the built-in
	/// board criteria for that type.
	/// </summary>
	public Dictionary<ForcedWinType, Func<bool>> _forcedWinMechanic = new Dictionary<ForcedWinType, Func<bool>>();
	private SymbolSpriteData[][] __finalBoard;
	public SymbolSpriteData[][] _initialBoard;
	public SymbolSpriteData[][] _extraTopSymbols;
	public SymbolSpriteData[][] _extraBottomSymbols;
	public List<List<SymbolValue>> _reelSymbols;
	/// <summary>
	/// Per reel; when not None, GetNextSymbolSpriteId returns this value instead of drawing from
	/// the shuffle bag. NewSpin and LoadSymbols reset every entry to None.
	/// </summary>
	public SymbolValue[] _reelOverrideSymbol;
	/// <summary>
	/// Set by AddForcedWins when a queue still has entries; SetupForcedWins registers GotSpin only
	/// while it is true.
	/// </summary>
	private bool _usingForcedWins;
	/// <summary>
	/// Becomes true when ForceOdds starts or when ForceWin ends with gotWin true. While it is true,
	/// ForceOdds returns at once and ForceWin does nothing unless forceOverride is passed.
	/// </summary>
	public bool _forcedWin;
	public int _spinsSinceStart;
	public string _forcedResult;
	public bool[] _lockedReels;
	/// <summary>
	/// Weighted bags for final symbols, one per reel. The list index equals the reel id only if
	/// LoadNewSymbolCollectionFromReelsData is called once per reel, in reel order, after NewSpin
	/// has cleared the list.
	/// </summary>
	private List<URandom.ShuffleBagCollection<SymbolValue>> _shuffleBags;
	/// <summary>
	/// Same layout as _shuffleBags, but used for the symbols shown while the reel spins.
	/// </summary>
	private List<URandom.ShuffleBagCollection<SymbolValue>> _shuffleBagsSpinning;
	public bool _usingBlankSymbols;
	/// <summary>
	/// Maps a "p0-p1-p2-p3-p4" position key to the expected payout, so ForceOddsSim computes the
	/// payout for each position combination only once.
	/// </summary>
	private Dictionary<string, double> _boardIndexesSimCache = new Dictionary<string, double>();

	public SymbolCollectionManagerModel(Brain brain, SlotMachine slotMachine, SlotMachineModel slotMachineModel)
	{
		_brain = brain;
		_slotMachine = slotMachine;
		_slotMachineModel = slotMachineModel;
		// Subscribes a handler with an empty body to the end-of-spin event.
		_slotMachine.OnEndOfSpinSequenceDone += OnSlotMachineReelStop;
		// Forced-win setup is chained: persisted data is stored first, and only after that is the
		// tuning callback registered, because SetupForcedWins reads _data.
		DataPersister.instance.AddOnDataLoadedCallback(PersistedDataLoaded);
	}

	public event Action<List<int>, BoardGenerationPhase> OnBeforeBoardGeneration;
	public event Action<SlotMachineModel.SpinType, SymbolSpriteData[][], BoardGenerationPhase> OnAfterBoardGeneration;

	/// <summary>
	/// Set by LoadSymbols; null until then, so GetSymbol and _numSymbols throw if called earlier.
	/// </summary>
	public Symbol[] _symbols { get; private set; }

	public bool _useSpecialReels { get; private set; }

	public SlotMachineSpinResolverModel.NamedReelsType _specialReelsName { get; private set; }

	/// <summary>
	/// True both while a replay is queued for the next spin and during the spin that replays.
	/// </summary>
	public bool _IsOrWillReplay => _replayTrigger || _replaying;

	/// <summary>
	/// Only assignments of the whole array pass through this setter; LoadSymbols is the one place
	/// here that assigns it. Writes to single cells bypass the _warnFinalBoardUsage check.
	/// </summary>
	public SymbolSpriteData[][] _finalBoard
	{
		get => __finalBoard;
		private set
		{
			if (_warnFinalBoardUsage)
			{
				FC.Debug.LogError("Final board usage");
			}
			__finalBoard = value;
		}
	}

	public bool _warnFinalBoardUsage { get; set; }

	/// <summary>
	/// _lockedReels is created in SetupForTheme, so this and the other lock queries throw a
	/// NullReferenceException if called before it.
	/// </summary>
	public int LockedReelsCount()
	{
		int count = 0;
		for (int i = 0, iMax = _lockedReels.Length; i < iMax; i++)
		{
			if (_lockedReels[i])
			{
				count++;
			}
		}
		return count;
	}

	public bool HasLockedReels()
	{
		for (int i = 0, iMax = _lockedReels.Length; i < iMax; i++)
		{
			if (_lockedReels[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Negative ids count as unlocked. Ids past the last reel throw IndexOutOfRangeException.
	/// </summary>
	public bool IsReelLocked(int reelId)
	{
		if (reelId >= 0)
		{
			return _lockedReels[reelId];
		}
		return false;
	}

	/// <summary>
	/// Replaces the lock array with one flag per reel, all unlocked.
	/// </summary>
	public void SetupForTheme(SlotMachineThemeConfig themeConfig)
	{
		_lockedReels = new bool[themeConfig._reelsConfig._NumReels];
	}

	private void OnSlotMachineReelStop()
	{
	}

	/// <summary>
	/// Counts one more than the length of _symbols.
	/// </summary>
	public int _numSymbols => _symbols.Length + 1;

	/// <summary>
	/// Linear search over _symbols; returns null when no symbol has that value.
	/// </summary>
	public Symbol GetSymbol(SymbolValue sv)
	{
		for (int i = 0; i < _symbols.Length; i++)
		{
			Symbol s = _symbols[i];
			if (s._value == sv)
			{
				return s;
			}
		}
		return null;
	}

	/// <summary>
	/// The reels name changes only when enabling. Disabling keeps the old name, which
	/// GetReelsConfig ignores while _useSpecialReels is false.
	/// </summary>
	public void UseSpecialReels(bool val, SlotMachineSpinResolverModel.NamedReelsType reelsType = SlotMachineSpinResolverModel.NamedReelsType.special_reel)
	{
		_useSpecialReels = val;
		if (val)
		{
			_specialReelsName = reelsType;
		}
	}

	#region Forced Wins

	/// <summary>
	/// Passing -1 makes GotForcedWinObjective drop the front entry whatever its objective.
	/// </summary>
	private void ThrowAwayForcedWin(ForcedWinType win)
	{
		FC.Debug.Log("ThrowAwayForcedWin: " + win);
		GotForcedWinObjective(win, -1);
	}

	private void GotBigWin(int cnt)
	{
		GotForcedWinObjective(ForcedWinType.BigWin, cnt);
	}

	private void GotRegularWin(int cnt)
	{
		GotForcedWinObjective(ForcedWinType.Win, cnt);
	}

	private void GotScatterMatch(int cnt)
	{
		GotForcedWinObjective(ForcedWinType.Scatter, cnt);
	}

	private void GotBonusGame(int cnt)
	{
		GotForcedWinObjective(ForcedWinType.Bonus, cnt);
	}

	private void GotBonusCounter(int cnt)
	{
		GotForcedWinObjective(ForcedWinType.BonusCounter, cnt);
	}

	/// <summary>
	/// With a negative count, or a count the front entry is not active for, the front entry is
	/// popped. If the queue is then empty, the type is removed and the handler for its objective
	/// event is unhooked. Otherwise the front entry's spin counter is reset to 0. Types outside the
	/// five with event hooks are removed without any unhooking.
	/// </summary>
	private void GotForcedWinObjective(ForcedWinType forcedWinType, int cnt)
	{
		FC.Debug.Log($"GotForcedWinObjective: {forcedWinType} x {cnt}");
		if (_forcedWins.ContainsKey(forcedWinType))
		{
			if (cnt < 0 || !_forcedWins[forcedWinType].First.Value.IsActiveForObjectiveCount(cnt))
			{
				_forcedWins[forcedWinType].RemoveFirst();
				int fwCnt = _forcedWins[forcedWinType].Count;
				if (fwCnt == 0)
				{
					FC.Debug.Log("GotForcedWinObjective: done with this forced win: " + forcedWinType);
					_forcedWins.Remove(forcedWinType);
					switch (forcedWinType)
					{
						case ForcedWinType.BigWin:
							_slotMachineModel._onSlotMachineWinBig -= GotBigWin;
							break;
						case ForcedWinType.Win:
							_slotMachineModel._onSlotMachineWinRegular -= GotRegularWin;
							break;
						case ForcedWinType.Bonus:
							_slotMachineModel._onBonusGamePlayed -= GotBonusGame;
							break;
						case ForcedWinType.Scatter:
							_slotMachineModel._onSlotMachineWinScatter -= GotScatterMatch;
							break;
						case ForcedWinType.BonusCounter:
							_slotMachineModel._onBonusCounter -= GotBonusCounter;
							break;
					}
				}
				else
				{
					FC.Debug.Log("GotForcedWinObjective: still need more forced wins: " + forcedWinType + " x " + fwCnt);
				}
			}
			else
			{
				FC.Debug.Log("GotForcedWinObjective: " + forcedWinType + ", got " + cnt + " cnt, need " + _forcedWins[forcedWinType].First.Value._objectiveCount + ", so resetting spins since win to 0");
				_forcedWins[forcedWinType].First.Value._spinsSinceWin = 0;
			}
		}
		else
		{
			FC.Debug.LogError($"GotForcedWinObjective: not looking for this forced win type: {forcedWinType}");
		}
	}

	/// <summary>
	/// Only the front entry of the queue loses a spin; a type with no queue is ignored.
	/// </summary>
	private void OutOfSpinsForForcedWin(ForcedWinType forceType)
	{
		if (_forcedWins.TryGetValue(forceType, out LinkedList<ForcedWin> forcedWins))
		{
			forcedWins.First.Value.RemoveSpin();
		}
	}

	/// <summary>
	/// Sets the spin budget of every active front entry to zero; ForcedWin.AddSpin decides on the
	/// next paid spin what that leads to.
	/// </summary>
	public void TriggerForcedWinNextSpin()
	{
		if (_forcedWins != null)
		{
			foreach (var entry in _forcedWins)
			{
				entry.Value.First.Value._maxSpins = 0;
			}
		}
	}

	/// <summary>
	/// Runs only for paid spins when dynamic tuning applies. Each active front entry gets AddSpin;
	/// the first Trigger calls ForceWin with forceOverride, and the first Expired throws that entry
	/// away. Both return right away because ThrowAwayForcedWin can remove a key, and going on with
	/// a foreach over a Dictionary that changed would throw. When no queues remain, the hook
	/// removes itself.
	/// </summary>
	private bool GotSpin(SlotMachineModel.SpinType spinType, int cnt)
	{
		if (spinType == SlotMachineModel.SpinType.Paid)
		{
			if (DynamicTuningManager.ShouldApplyDynamicTuning())
			{
				bool someAreActive = false;
				_spinsSinceStart++;
				foreach (var entry in _forcedWins)
				{
					someAreActive = true;
					var fwType = entry.Key;
					var fw = entry.Value.First.Value;
					var addSpinResult = fw.AddSpin(spinType);
					if (addSpinResult == ForcedWin.ForcedWinResult.Trigger)
					{
						ForceWin(fwType, false, true);
						return true;
					}
					else if (addSpinResult == ForcedWin.ForcedWinResult.Expired)
					{
						ThrowAwayForcedWin(fwType);
						return true;
					}
				}
				if (!someAreActive)
				{
					DynamicTuningManager.instance._onSlotMachineSpin[(int)DynamicTuningItems.ForceWin] = null;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Keeps the loaded data for SetupForcedWins, then waits for tuning data.
	/// </summary>
	private void PersistedDataLoaded(PersistedData data)
	{
		_data = data;
		TuningDataManager.instance.AddOnGotTuningDataCallback(SetupForcedWins);
	}

	private void SetupForcedWins(TuningData tuning)
	{
		// Hooks and queues are cleared first, so repeated tuning callbacks do not stack duplicate
		// subscriptions or entries. Tuning data can come before the lobby has made the manager.
		if (DynamicTuningManager.instance == null)
			_brain._dtm = new DynamicTuningManager(_brain);
		DynamicTuningManager.instance._onSlotMachineSpin[(int)DynamicTuningItems.ForceWin] = null;
		_slotMachineModel._onSlotMachineWinRegular -= GotRegularWin;
		_slotMachineModel._onBonusGamePlayed -= GotBonusGame;
		_slotMachineModel._onSlotMachineWinScatter -= GotScatterMatch;
		_slotMachineModel._onSlotMachineWinBig -= GotBigWin;
		_slotMachineModel._onBonusCounter -= GotBonusCounter;

		_forcedWins.Clear();
		int cnt = 0;
		if (tuning.forceResults.IsNotEmpty())
		{
			// Reads triples of integers with optional commas or whitespace between them. For
			// example, "3,10,2 1 5 0" gives two ForcedWins, (3,10,2) and (1,5,0). Because
			// separators are optional, a run of digits such as "123" can be split by backtracking
			// into 1, 2, 3. Entries of the same type are queued in input order.
			System.Text.RegularExpressions.MatchCollection matches = System.Text.RegularExpressions.Regex.Matches(tuning.forceResults, "(\\d+)[,\\s]*(\\d+)[,\\s]*(\\d+)");
			foreach (System.Text.RegularExpressions.Match match in matches)
			{
				ForcedWin forcedWin = new ForcedWin(int.Parse(match.Groups[1].Value), int.Parse(match.Groups[2].Value), int.Parse(match.Groups[3].Value), 0);
				if (!_forcedWins.ContainsKey(forcedWin._type))
				{
					_forcedWins.Add(forcedWin._type, new LinkedList<ForcedWin>());
				}
				_forcedWins[forcedWin._type].AddLast(forcedWin);
				cnt++;
			}
		}
		FC.Debug.Log($"ForcedWin: got tuning data and processed {cnt} forced wins.");

		// Each call removes entries whose objective the player's persisted count already reaches,
		// and the matching event is hooked only if the queue still has entries.
		if (AddForcedWins(_data.bonusGamesPlayed, ForcedWinType.Bonus))
		{
			_slotMachineModel._onBonusGamePlayed += GotBonusGame;
		}
		if (AddForcedWins(_data.bonusCounters, ForcedWinType.BonusCounter))
		{
			_slotMachineModel._onBonusCounter += GotBonusCounter;
		}
		if (AddForcedWins(_data.scatterMatches, ForcedWinType.Scatter))
		{
			_slotMachineModel._onSlotMachineWinScatter += GotScatterMatch;
		}
		if (AddForcedWins(_data.bigWins, ForcedWinType.BigWin))
		{
			_slotMachineModel._onSlotMachineWinBig += GotBigWin;
		}
		if (AddForcedWins(_data.wins, ForcedWinType.Win))
		{
			_slotMachineModel._onSlotMachineWinRegular += GotRegularWin;
		}
		// GotSpin is registered only when at least one queue survived.
		if (_usingForcedWins)
		{
			DynamicTuningManager.instance._onSlotMachineSpin[(int)DynamicTuningItems.ForceWin] = GotSpin;
		}
	}

	/// <summary>
	/// Drops entries from the front while their objective is at or below the current count. For
	/// example, objectives 2, 5, 8 and a current count of 5 leave only 8, and the method returns
	/// true. If every entry is dropped, the type is removed and false is returned.
	/// </summary>
	private bool AddForcedWins(int currentObjectiveCount, ForcedWinType forcedWinType)
	{
		if (!_forcedWins.TryGetValue(forcedWinType, out LinkedList<ForcedWin> wins))
		{
			return false;
		}

		while (wins.Count > 0 && wins.First.Value._objectiveCount <= currentObjectiveCount)
		{
			wins.RemoveFirst();
		}

		if (wins.Count > 0)
		{
			_usingForcedWins = true;
			FC.Debug.Log(string.Format("ForcedWin: active: {0}, num spins: {1}", forcedWinType, wins.First.Value._maxSpins));
			return true;
		}

		_forcedWins.Remove(forcedWinType);
		return false;
	}
	#endregion

	public void SetForceSymbols()
	{
	}

	/// <summary>
	/// This needs to be fast, and it needs the exact numbers as the final generated...so do not simulate using passed in boards.
	/// </summary>
	public double ForceOddsSim(int numSpins, int totalRuns, bool increaseOdds, ref double totalGenerated, ref double totalCacheUsed, ref double averageMax)
	{
		double diff = 0.0;
		SymbolCollectionManagerModel collectionManagerModel = _slotMachineModel._symbolCollectionManagerModel;
		OrderedReels config = collectionManagerModel.GetReelsConfig();
		// Position keys are built from exactly five reels.
		int[] positions = new int[5];
		string posStr = string.Empty;
		double averageMaxNum = 0;
		double expectedTotalPayout = 0;
		for (int runId = 0;runId < totalRuns;runId++)
		{
			double maxExpectedTotalPayout = -1;
			double originalPayout = 0;
			for (int spinId = 0;spinId < numSpins;spinId++)
			{
				totalGenerated += 1;
				// The drawn positions are written into _lastFinalBoardPositions, the positions a
				// replay reuses, and _replayTrigger is raised before GenerateFinalBoard runs.
				collectionManagerModel._replayTrigger = true;
				for (int j = 0;j < positions.Length;j++)
				{
					positions[j] = collectionManagerModel.GetRandomPosition(config, j);
					collectionManagerModel._lastFinalBoardPositions[j] = positions[j];
				}

				posStr = $"{positions[0]}-{positions[1]}-{positions[2]}-{positions[3]}-{positions[4]}";
				// On a cache hit, board generation is skipped and only totalCacheUsed grows.
				if (!_boardIndexesSimCache.TryGetValue(posStr, out expectedTotalPayout))
				{
					_slotMachineModel.GenerateFinalBoard();
					List<PaylineResult> results = _slotMachineModel.GetSpinResults(collectionManagerModel._finalBoard);
					SpinResultSummary spinResultSummary = _slotMachineModel.GenerateSpinResultsSummary(SlotMachineModel.SpinType.Paid, results, collectionManagerModel._finalBoard);
					double totalBet = _slotMachineModel.GetBetAmount();
					expectedTotalPayout = spinResultSummary.GetExpectedTotalPayout(_slotMachineModel, totalBet);
					_boardIndexesSimCache.Add(posStr, expectedTotalPayout);
				}
				else
				{
					totalCacheUsed = totalCacheUsed + 1;
				}

				if (spinId == 0)
				{
					originalPayout = expectedTotalPayout;
				}
				
				// && binds tighter than ||, so this reads (increaseOdds and higher) or (not
				// increaseOdds and (first sample or lower)). In increase mode the start value of
				// -1 lets any first score of 0 or more take the lead.
				if (increaseOdds && expectedTotalPayout > maxExpectedTotalPayout || !increaseOdds && (maxExpectedTotalPayout == -1 || expectedTotalPayout < maxExpectedTotalPayout))
				{
					maxExpectedTotalPayout = expectedTotalPayout;
				}
			}
			averageMaxNum += maxExpectedTotalPayout;
			diff += maxExpectedTotalPayout - originalPayout;
		}

		averageMax = averageMaxNum / totalRuns;
		double average = diff / totalRuns;
		return average;
	}
	
	/// <summary>
	/// Runs at most once while _forcedWin is set. It samples numSpins outcomes, from server spins
	/// or from local boards, keeps the best one by expected payout, and then replays it.
	/// </summary>
	public void ForceOdds(bool increaseOdds, int numSpins, string desc)
	{
		if (_forcedWin)
		{
			return;
		}
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.dynamic_tuning)
		{
			sub1 = TrackingEventSub1.force_odds,
			sub3 = increaseOdds.ToString(),
			val = numSpins,
			cnt = 1,
		}, true);
		// Set before sampling, so nested ForceOdds calls return at once.
		_forcedWin = true;
		double totalBet = _slotMachineModel.GetBetAmount();
		List<int> resultPositions = null;
		int maxSpinIdx = 0;
		double maxExpectedTotalPayout = -1;
		bool useServerSpins = false;
		if (ServerSpinsManager.UseServerSpins)
		{
			useServerSpins = true;
			// Server mode can sample no more spins than the server has left.
			numSpins = Mathf.Min(numSpins, ServerSpinsManager.AvailableSpinsAmount);
		}
		else
		{
			resultPositions = new List<int>();
		}
		if (!_slotMachine._simulatorSkipLogs)
		{
			FC.Debug.Log($"SymbolCollectionManager.ForceOdds: IncreaseOdds: {increaseOdds}, numSpins: {numSpins}");
		}
		for (int i = 0; i < numSpins; i++)
		{
			double expectedTotalPayout = 0;
			if (useServerSpins)
			{
				ServerSpinsManager.NextPaidSpinForForcedWin();
				ServerSpin spinConfig = ServerSpinsManager.GetCurrentSpin();
				if (!spinConfig._paidSpin)
				{
					// A non-paid server spin ends sampling early.
					break;
				}
				expectedTotalPayout = spinConfig.GetRoundedWinRatioForSequence();
			}
			else
			{
				_slotMachineModel.GenerateFinalBoard();
				List<PaylineResult> results = _slotMachineModel.GetSpinResults(_finalBoard);
				SpinResultSummary spinResultSummary = _slotMachineModel.GenerateSpinResultsSummary(SlotMachineModel.SpinType.Paid, results, _finalBoard);
				expectedTotalPayout = spinResultSummary.GetExpectedTotalPayout(_slotMachineModel, totalBet);
			}

			if (increaseOdds && expectedTotalPayout > maxExpectedTotalPayout || !increaseOdds && (maxExpectedTotalPayout == -1 || expectedTotalPayout < maxExpectedTotalPayout))
			{
				maxExpectedTotalPayout = expectedTotalPayout;
				// Locally, the positions of the best board so far are copied, because the next
				// GenerateFinalBoard overwrites _lastFinalBoardPositions.
				int[] lastFinalBoardPositions = _lastFinalBoardPositions;
				if (useServerSpins)
				{
					maxSpinIdx = ServerSpinsManager.GetCurrentSpinIdx();
					if (!_slotMachine._simulatorSkipLogs)
					{
						FC.Debug.Log($"SymbolCollectionManager.ForceOdds: idx={maxSpinIdx}, expectedTotalPayout={expectedTotalPayout:N0}");
					}
				}
				else
				{
					resultPositions = new List<int>();
					for (int j = 0; j < lastFinalBoardPositions.Length; j++)
					{
						resultPositions.Add(lastFinalBoardPositions[j]);
					}
				}
			}

			if (!increaseOdds && maxExpectedTotalPayout == 0)
			{
				//no loss, save cpu
				break;
			}
		}

		if (useServerSpins)
		{
			// When increase mode found no positive payout, the last spin is replayed instead of
			// the best index.
			if (increaseOdds && maxExpectedTotalPayout <= 0)
			{
				ServerSpinsManager.ReplayLastSpin();
			}
			else
			{
				ServerSpinsManager.ReplayLastSpin(maxSpinIdx);
			}
		}
		else
		{
			// The stored positions become the next spin's positions once NewSpin turns the trigger
			// into _replaying.
			_replayTrigger = true;
			_forcedResult = desc;
			for (int i = 0; i < _slotMachineModel._reelsConfig._NumReels; i++)
			{
				_lastFinalBoardPositions[i] = resultPositions[i];
			}
		}
	}

	/// <summary>
	/// Requests the same type as source and target, never in debug mode.
	/// </summary>
	public void ForceWin(ForcedWinType forcedWinType, bool denyThisWinType = false, bool forceOverride = false)
	{
		ForceWin(new ForcedWinOverride
		{
			_fromWin = forcedWinType,
			_toWin = forcedWinType
		}, denyThisWinType, forceOverride, isDebug: false);
	}

	/// <summary>
	/// Returns at once when a forced result is already set (unless forceOverride), in reel edit
	/// mode, during FTUE spins (unless isDebug), during free, special or locked-reel spins (unless
	/// the override is a debug one), and when the server forces a feature. Otherwise it regenerates
	/// outcomes until one meets the target, or, with denyThisWinType, until one does not.
	/// </summary>
	public void ForceWin(ForcedWinOverride forcedWin, bool denyThisWinType = false, bool forceOverride = false, bool isDebug = false)
	{
		if (_forcedWin && !forceOverride)
		{
			return;
		}

		if (_slotMachine._editReelMode)
		{
			return;
		}

		if (!isDebug && ServerSpinsManager.InFtueSpins)
		{
			return;
		}

		if ((_slotMachine._isFreeSpinningOrWonFreeSpins || _slotMachine.IsSpecialSpinning() || _slotMachine._model._symbolCollectionManagerModel.HasLockedReels()) && !forcedWin._isDebug)
		{
			return;
		}

		if (ServerSpinsManager._forceFeature)
		{
			return;
		}

		if (!denyThisWinType && forcedWin._toWin != ForcedWinType.None)
		{
			// The theme may map the requested type to a different override.
			forcedWin = _slotMachineModel.GetForcedWinForTheme(forcedWin);
		}

		if (!isDebug && _brain._slotMachineModel._isFreeSpinningOrWonFreeSpins)
		{
			return;
		}

		if (forcedWin._toWin == ForcedWinType.None && forcedWin._forcedWinOverrideCheck == null)
		{
			FC.Debug.Log("ForcedWin: failed! " + forcedWin);
			return;
		}

		FC.Debug.Log($"ForcedWin: {forcedWin}, deny={denyThisWinType}, debug={isDebug}");
		// The loop runs while gotWin still equals denyThisWinType. In deny mode gotWin starts true
		// and the search ends when a board without the win sets it false; in normal mode it starts
		// false and ends when a matching board sets it true.
		bool gotWin = denyThisWinType;
		int cnt = 0;
		bool workaround = false; // sometimes things aren't possible (No scatters on the board, for example).  Workaround, just exit (don't force win)
		// Up to 20 tries normally and 10000 when debugging, never more than the server spins left.
		int maxTries = isDebug ? 10000 : 20;
		if (ServerSpinsManager.UseServerSpins)
		{
			maxTries = Mathf.Min(maxTries, ServerSpinsManager.AvailableSpinsAmount);
		}
		double currentBet = _slotMachineModel._currentBetAmount;
		Func<bool> mechanicOverride = null;
		bool hasMechanicOverride = _forcedWinMechanic.TryGetValue(forcedWin._toWin, out mechanicOverride);
		while (gotWin == denyThisWinType)
		{
			cnt++;
			int freeSpins = 0;
			int playTimes = 0;
			double totalPayout = 0;
			// Built-in checks that need a symbol on the board apply only when no custom check and
			// no mechanic override exist.
			bool checkBoardSymbols = forcedWin._forcedWinOverrideCheck == null && !hasMechanicOverride;
			// With server spins and no custom check, the outcome is read from the spin config.
			// Otherwise a local board is generated, and the server spin is still advanced so both
			// stay in step.
			if (ServerSpinsManager.UseServerSpins && forcedWin._forcedWinOverrideCheck == null && (!hasMechanicOverride || mechanicOverride == null))
			{
				ServerSpinsManager.NextPaidSpinForForcedWin();
				ServerSpin spinConfig = ServerSpinsManager.GetCurrentSpin();
				freeSpins = spinConfig._freeSpins;
				// A spin with no free spins but a follow-on spin counts as one free spin, so
				// Scatter checks accept it.
				if (spinConfig._freeSpins == 0 && spinConfig._nextSpin != null)
				{
					freeSpins++;
				}
				playTimes = spinConfig._minigamePlays;
				totalPayout = spinConfig.GetRoundedWinRatio() * currentBet;
			}
			else
			{
				if (ServerSpinsManager.UseServerSpins)
				{
					ServerSpinsManager.NextPaidSpinForForcedWin();
				}
				_slotMachineModel.GenerateFinalBoard();
				List<PaylineResult> results = _slotMachineModel.GetSpinResults(_finalBoard);
				SpinResultSummary spinResultSummary = _slotMachineModel.GenerateSpinResultsSummary(_slotMachineModel._spinType, results, _finalBoard);
				totalPayout = TournamentDataManager.instance.CheckPointsToCoinsGuam(spinResultSummary._totalPayout);
				freeSpins = spinResultSummary._freeSpins;
				if (freeSpins == 0 && spinResultSummary._specialSpins > 0)
				{
					freeSpins = spinResultSummary._specialSpins;
				}
				playTimes = spinResultSummary._minigamePlays;
				totalPayout = spinResultSummary._totalPayout;
			}

			ReelSpinList reelSpinList = ReelSpinManager.instance._reelSpinList;
			// In deny mode, success means the generated outcome lacks the type: no minigame plays
			// for Bonus, no free spins for Scatter, a payout under bigWinAmount for BigWin, and
			// nothing at all for Win.
			if (denyThisWinType)
			{
				switch (forcedWin._toWin)
				{
					case ForcedWinType.Bonus:
						if (playTimes <= 0)
						{
							gotWin = false;
						}
						break;
					case ForcedWinType.Scatter:
						if (freeSpins <= 0)
						{
							gotWin = false;
						}
						break;
					case ForcedWinType.BigWin:
						if (totalPayout < _slotMachineModel.bigWinAmount)
						{
							gotWin = false;
						}
						break;
					case ForcedWinType.Win:
						if (playTimes <= 0 && freeSpins <= 0 && totalPayout <= 0)
						{
							gotWin = false;
						}
						break;
					default:
						FC.Debug.LogError("ForcedWin: Not supported");
						break;
				}
			}
			else
			{
				// A server spin that is not a paid spin never counts as a match.
				if (ServerSpinsManager.UseServerSpins && !ServerSpinsManager.GetCurrentSpin()._paidSpin)
				{
					gotWin = false;
				}
				else if (mechanicOverride != null)
				{
					if (mechanicOverride())
					{
						gotWin = true;
						FC.Debug.Log("ForcedWin: found mechanic override for: " + forcedWin._toWin);
					}
				}
				else if (forcedWin._forcedWinOverrideCheck != null)
				{
					if (forcedWin._forcedWinOverrideCheck())
					{
						gotWin = true;
						FC.Debug.Log("ForcedWin: found via custom check");
					}
				}
				else
				{
					switch (forcedWin._toWin)
					{
						case ForcedWinType.Bonus:
							// If the reel set has no bonus symbol, the search is given up at once
							// instead of spending tries.
							if (checkBoardSymbols && !_boardSymbols.ContainsKey(SymbolValue.Hi_Bonus))
							{
								FC.Debug.Log("ForcedWin: No Bonus Symbols found");
								workaround = true;
							}
							else
							{
								if (playTimes > 0)
								{
									gotWin = true;
								}
								// A nonzero argument sets the full-game flag on every try that
								// reaches here, whether or not this board matched.
								if (forcedWin._argInt != 0)
								{
									ProgressivePickGameModel._fullGameTrigger = true;
								}
							}
							break;
						case ForcedWinType.Scatter:
							if (checkBoardSymbols && !_boardSymbols.ContainsKey(SymbolValue.Hi_Scatter) && !_slotMachine._themeConfig._usesAlternateFreeSpinSymbol)
							{
								FC.Debug.Log("ForcedWin: No Scatter Symbols found");
								workaround = true;
							}
							else
							{
								// Needs at least _argInt free spins, and never fewer than 1.
								if (freeSpins >= Mathf.Max(forcedWin._argInt, 1))
								{
									gotWin = true;
								}
							}
							break;
						case ForcedWinType.BigWin:
							// The win bands exclude free spins and minigames and use the last bet.
							// For example, with a last bet of 100 and _megaWinAmount of 15, BigWin
							// needs a payout from bigWinAmount up to 1499, MegaWin from 1500 up to
							// below bet times _epicWinAmount, and EpicWin anything above that.
							if (playTimes <= 0 && freeSpins <= 0 && totalPayout >= _slotMachineModel.bigWinAmount &&
							    totalPayout < _slotMachineModel._lastBetAmount * reelSpinList._megaWinAmount)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.MegaWin:
							if (playTimes <= 0 && freeSpins <= 0 && totalPayout >= _slotMachineModel._lastBetAmount * reelSpinList._megaWinAmount &&
						        totalPayout < _slotMachineModel._lastBetAmount * reelSpinList._epicWinAmount)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.EpicWin:
							if (playTimes <= 0 && freeSpins <= 0 && totalPayout >= _slotMachineModel._lastBetAmount * reelSpinList._epicWinAmount)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.Win:
							if (playTimes <= 0 && freeSpins <= 0 && totalPayout > 0 && totalPayout < _slotMachineModel.bigWinAmount)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.BigWinOver10:
							// Bands in multiples of the last bet: [10x, 25x), [25x, 50x) and 50x
							// or more. For example, with a bet of 200, BigWinOver25 needs a payout
							// from 5000 to 9999.
							if (totalPayout >= _slotMachineModel._lastBetAmount * 10 &&
							    totalPayout < _slotMachineModel._lastBetAmount * 25)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.BigWinOver25:
							if (totalPayout >= _slotMachineModel._lastBetAmount * 25 &&
							    totalPayout < _slotMachineModel._lastBetAmount * 50)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.BigWinOver50:
							if (totalPayout >= _slotMachineModel._lastBetAmount * 50)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.WinWithSymbol:
							// Generates another board and succeeds if any payline pays with the
							// requested symbol.
							if (forcedWin._argSymbolValue != SymbolValue.None)
							{
								_slotMachineModel.GenerateFinalBoard();
								List<PaylineResult> results = _slotMachineModel.GetSpinResults(_finalBoard);
								foreach (var payLineResult in results)
								{
									if (payLineResult._symbol == forcedWin._argSymbolValue)
									{
										gotWin = true;
									}
								}
							}
							else
							{
								FC.Debug.LogError("ForcedWin: Bad argument value.");
								gotWin = true;
							}
							break;
						case ForcedWinType.SpecialSpin:
							// Succeeds when the name of the server's spin sequence, or of the
							// default sequence when the server returns none, equals the argument.
							if (forcedWin._argString.IsNotEmpty())
							{
								var spinSequence = ServerSpinsManager.GetSpinSequence(reelSpinList);
								if (spinSequence == null)
								{
									spinSequence = ReelSpinManager.instance._defaultSpin;
								}
								if (spinSequence.GetSequenceName() == forcedWin._argString)
								{
									gotWin = true;
								}
							}
							else
							{
								FC.Debug.LogError("ForcedWin: Bad argument value");
							}
							break;
						case ForcedWinType.WinOverX:
							// Needs a payout of at least max(_argInt, 1) times the bet and below
							// 10 times the bet; with an argument of 3 and a bet of 50, that is 150
							// to 499.
							int winBetMultiplier = Mathf.Max(forcedWin._argInt, 1);
							if (totalPayout >= _slotMachineModel._lastBetAmount * winBetMultiplier &&
							    totalPayout < _slotMachineModel._lastBetAmount * 10)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.AllSymbolsOnReelAre:
							// The argument is the reel index. A value of -1 checks every reel.
							int reelIndex = forcedWin._argInt;
							SymbolValue argSymbol = forcedWin._argSymbolValue;
							_slotMachineModel.GenerateFinalBoard();
							if (reelIndex != -1)
							{
								if (SymbolCollectionManagerModel.BoardReelIsCoveredWithSymbol(_finalBoard, reelIndex, argSymbol))
								{
									gotWin = true;
								}
							}
							else
							{
								for (int reel = 0; reel < _slotMachineModel._reelsConfig._NumReels; reel++)
								{
									if (SymbolCollectionManagerModel.BoardReelIsCoveredWithSymbol(_finalBoard, reel, argSymbol))
									{
										gotWin = true;
									}
								}
							}
							break;
						case ForcedWinType.ScattersCount:
							// Reads the scatter count of the last generated board and needs
							// exactly max(_argInt, 1) of them.
							if (_boardSymbols.ContainsKey(SymbolValue.Hi_Scatter))
							{
								if (_boardSymbols[SymbolValue.Hi_Scatter] == Mathf.Max(forcedWin._argInt, 1))
								{
									gotWin = true;
								}
							}
							else
							{
								FC.Debug.Log("ForcedWin: No Scatter Symbols found");
								workaround = true;
							}
							break;
						case ForcedWinType.BonusPlays:
							if (!_boardSymbols.ContainsKey(SymbolValue.Hi_Bonus))
							{
								FC.Debug.Log("ForcedWin: No Bonus Symbols found");
								workaround = true;
							}
							else
							{
								if (playTimes == forcedWin._argInt)
								{
									gotWin = true;
								}
							}
							break;
						case ForcedWinType.ScatterWinWithSymbol:
							if (forcedWin._argSymbolValue != SymbolValue.None)
							{
								_slotMachineModel.GenerateFinalBoard();
								List<PaylineResult> results = _slotMachineModel.GetSpinResults(_finalBoard);
								foreach (var payLineResult in results)
								{
									if (payLineResult._symbol == forcedWin._argSymbolValue && payLineResult._match == PaylineResultMatchType.Scatter)
									{
										gotWin = true;
									}
								}
							}
							else
							{
								FC.Debug.LogError("ForcedWin: Bad argument value.");
								gotWin = true;
							}
							break;
						case ForcedWinType.NoWin:
							if (totalPayout <= 0)
							{
								gotWin = true;
							}
							break;
						case ForcedWinType.MechanicsTrigger:
							// Looks the mechanic up by the argument type's name and succeeds once
							// that mechanic reports it was triggered.
							CustomMechanics customMechanics = _slotMachineModel.GetCustomMechanics(forcedWin._argType.Name);
							if (customMechanics != null)
							{
								if (customMechanics._triggered)
								{
									gotWin = true;
								}
							}
							else
							{
								FC.Debug.LogErrorFormat("ForcedWin: Failed to force win, mechanics not found: {0}", forcedWin._argType.Name);
								workaround = true;
							}
							break;
						default:
							FC.Debug.Log("ForcedWin: Not supported");
							workaround = true;
							break;
					}
				}
			}

			// A given-up search ends at once without setting a replay.
			if (workaround)
			{
				FC.Debug.Log($"ForcedWin: tried to force win but failed: {forcedWin._toWin}, {denyThisWinType}");
				break;
			}

			// Running out of tries costs the active queue entry of that type one spin.
			if (cnt >= maxTries)
			{
				FC.Debug.Log($"ForcedWin: tried to force win but ran out of attempts ({cnt}): {forcedWin._toWin}, {denyThisWinType}");
				OutOfSpinsForForcedWin(forcedWin._toWin);
				break;
			}
		}

		// On success, a local run replays through _replayTrigger, while a server run replays the
		// last server spin below.
		if (gotWin != denyThisWinType)
		{
			_replayTrigger = !ServerSpinsManager.UseServerSpins;
			_forcedResult = "Forced: " + forcedWin._toWin;
		}
		if (ServerSpinsManager.UseServerSpins)
		{
			ServerSpinsManager.ReplayLastSpin();
		}
		// In deny mode a successful search leaves gotWin false, so _forcedWin is cleared and later
		// calls are not blocked.
		_forcedWin = gotWin;
		FC.Debug.Log(string.Format("!!!!!!!!!!!!!!!! force win({0}) deny({1}) cnt({2}) gotWin({3})", forcedWin._toWin, denyThisWinType, cnt, gotWin));
	}

	/// <summary>
	/// Rebuilds all per-theme tables from the reel config. Every visible cell of _finalBoard starts
	/// as None, while the extra top and bottom arrays are sized but left empty. The star symbol,
	/// and the tourney symbol when present, are added with Dictionary.Add, so neither value may
	/// also appear in symbols.
	/// </summary>
	public void LoadSymbols(Symbol[] symbols)
	{
		ReelsConfig reelsConfig = _slotMachineModel._reelsConfig;
		int numReels = reelsConfig._NumReels;
		_shuffleBags = new List<URandom.ShuffleBagCollection<SymbolValue>>(numReels);
		_shuffleBagsSpinning = new List<URandom.ShuffleBagCollection<SymbolValue>>(numReels);
		_reelSymbols = new List<List<SymbolValue>>(numReels);
		_finalBoard = new SymbolSpriteData[numReels][];
		_extraTopSymbols = new SymbolSpriteData[numReels][];
		_extraBottomSymbols = new SymbolSpriteData[numReels][];
		for (int i = 0; i < numReels; i++)
		{
			ReelsConfig.Reel reel = reelsConfig._Reels[i];
			_finalBoard[i] = new SymbolSpriteData[reel._NumSymbolsVisible];
			_extraTopSymbols[i] = new SymbolSpriteData[reel._ExtraSymbolsTop];
			_extraBottomSymbols[i] = new SymbolSpriteData[reel._ExtraSymbolsBot];
			for (int j = 0; j < reel._NumSymbolsVisible; j++)
			{
				_finalBoard[i][j] = new SymbolSpriteData(SymbolValue.None);
			}
		}

		_usingBlankSymbols = false;
		_lastFinalBoardPositions = new int[numReels];
		for (int i = 0; i < numReels; i++)
		{
			_lastFinalBoardPositions.Add(new int());
		}
		_symbols = symbols;
		_spriteIds.Clear();
		_symbolDict.Clear();
		_boardSymbols.Clear();
		_subSprites.Clear();
		_reelOverrideSymbol = new SymbolValue[numReels];
		for (int i = 0; i < _symbols.Length; i++)
		{
			Symbol symbolScriptableObject = _symbols[i];
			SymbolSpriteData symbolSpriteData = new SymbolSpriteData(symbolScriptableObject, false);
			// Low symbols that the theme does not exclude form the pool GetRandomSubstituteSprite
			// draws from.
			if (Symbol.IsLowSymbol(symbolScriptableObject._value) && !_slotMachineModel._themeConfig._ignoredSubstituteSymbols.Contains(symbolScriptableObject._value))
			{
				_subSprites.Add(symbolSpriteData);
			}
			_spriteIds[symbolScriptableObject._value] = symbolSpriteData;
			_symbolDict[symbolScriptableObject._value] = symbolScriptableObject;

			// A duplicate value is logged, and the later entry wins in _spriteIds and _symbolDict.
			if (!_boardSymbols.ContainsKey(symbolScriptableObject._value))
			{
				_boardSymbols.Add(symbolScriptableObject._value, 0);
			}
			else
			{
				FC.Debug.LogErrorFormat("Already in dictionary {0}", symbolScriptableObject._value);
			}

			// A None entry in the set means the reels may show blank symbols.
			if (symbolScriptableObject._value == SymbolValue.None)
			{
				_usingBlankSymbols = true;
			}
		}

		SymbolCollectionManager collectionManager = _slotMachine._symbolCollectionManager;
		_spriteIds[collectionManager._starSymbol._value] = new SymbolSpriteData(collectionManager._starSymbol, true);
		_symbolDict[collectionManager._starSymbol._value] = collectionManager._starSymbol;
		_boardSymbols.Add(collectionManager._starSymbol._value, 0);
		if (collectionManager._tourneySymbol != null)
		{
			_spriteIds[collectionManager._tourneySymbol._value] = new SymbolSpriteData(collectionManager._tourneySymbol, true);
			_symbolDict[collectionManager._tourneySymbol._value] = collectionManager._tourneySymbol;
			_boardSymbols.Add(collectionManager._tourneySymbol._value, 0);
		}

		_reelSymbols.Clear();
		for (int i = 0; i < numReels; i++)
		{
			_reelSymbols.Add(new List<SymbolValue>());
			_reelOverrideSymbol[i] = SymbolValue.None;
		}

		_shuffleBags.Clear();
		_shuffleBagsSpinning.Clear();
	}

	/// <summary>
	/// Must run before each spin's shuffle bags are loaded and before its board is generated. It
	/// empties the bags, per-reel symbol lists and overrides, and sets every board count to zero. A
	/// queued replay is consumed here: _replaying is true for this one spin, and the next NewSpin
	/// clears it again.
	/// </summary>
	public void NewSpin()
	{
		_shuffleBags.Clear();
		_shuffleBagsSpinning.Clear();
		for (int i = 0; i < _reelSymbols.Count; i++)
		{
			_reelSymbols[i].Clear();
			_reelOverrideSymbol[i] = SymbolValue.None;
		}

		foreach (var symbol in _symbolDict.Keys)
		{
			_boardSymbols[symbol] = 0;
		}

		_replaying = false;
		if (_replayTrigger)
		{
			FC.Debug.Log("SCMM.NewSpin: replaying!");
			_replaying = true;
			_replayTrigger = false;
		}
	}

	/// <summary>
	/// Throws KeyNotFoundException for an unregistered value; GetNameForSymbolIdSafe returns
	/// defaultValue instead.
	/// </summary>
	public string GetNameForSymbolId(SymbolValue symbolId)
	{
		return _symbolDict[symbolId]._name;
	}

	public string GetNameForSymbolIdSafe(SymbolValue symbolId, string defaultValue)
	{
		if (_symbolDict.ContainsKey(symbolId))
		{
			return _symbolDict[symbolId]._name;
		}
		return defaultValue;
	}

	public Symbol GetSymbolForSymbolId(SymbolValue symbolId)
	{
		return _symbolDict[symbolId];
	}

	/// <summary>
	/// Take the data in and copy the parameters that we need from the original SymbolSpriteData
	/// </summary>
	public SymbolSpriteData PutSpriteInfoIntoSymbolData(SymbolSpriteData data)
	{
		// A None symbol is returned as the same instance, without any sprite data.
		if (data._symbolValue == SymbolValue.None)
		{
			return data;
		}
		SymbolSpriteData spriteInfo = GetSpriteIdForSymbolId(data._symbolValue);
		// A new instance is built, so the shared entry in _spriteIds is never changed. Only the
		// value, tall data, big-symbol id and strip position come from data. The rest comes from
		// the sprite registered for that value.
		SymbolSpriteData result = new SymbolSpriteData(data._symbolValue);
		result.SetTallSymbolData(data);
		result.SetStripPosition(data._reelStripPosition);
		result._bigSymbolId = data._bigSymbolId;
		result._stackableShortSymbol = spriteInfo._stackableShortSymbol;
		result._symbolAnimationPrefab = spriteInfo._symbolAnimationPrefab;
		result._symbolStaticPrefab = spriteInfo._symbolStaticPrefab;
		result._useCustomAnimationForSprite = spriteInfo._useCustomAnimationForSprite;
		result._offscreenCameraDepthOffset = spriteInfo._offscreenCameraDepthOffset;
		result._zOffset = spriteInfo._zOffset;
		if (spriteInfo._dynamicHeightTallSymbols != null && spriteInfo._dynamicHeightTallSymbols.Length > 0)
		{
			// The tall-symbol animation array is copied element by element, so the result gets its
			// own array.
			result._dynamicHeightTallSymbols = new SymbolAnimation[spriteInfo._dynamicHeightTallSymbols.Length];
			for (int i = 0; i < spriteInfo._dynamicHeightTallSymbols.Length; i++)
			{
				result._dynamicHeightTallSymbols[i] = spriteInfo._dynamicHeightTallSymbols[i];
			}
		}
		return result;
	}

	/// <summary>
	/// Substitute candidates built by LoadSymbols.
	/// </summary>
	private List<SymbolSpriteData> _subSprites = new List<SymbolSpriteData>();
	/// <summary>
	/// Picks uniformly among the substitutes and returns the shared instance; null when there are
	/// none.
	/// </summary>
	public SymbolSpriteData GetRandomSubstituteSprite()
	{
		if (_subSprites.Count > 0)
		{
			int randomIdx = UnityEngine.Random.Range(0, _subSprites.Count);
			return _subSprites[randomIdx];
		}
		return null;
	}

	/// <summary>
	/// None gives null unless a blank symbol is registered; any other unregistered value throws.
	/// </summary>
	public SymbolSpriteData GetSpriteIdForSymbolId(SymbolValue symbolId)
	{
		if (symbolId == SymbolValue.None)
		{
			return _spriteIds.ContainsKey(SymbolValue.None) ? _spriteIds[symbolId] : null;
		}
		return _spriteIds[symbolId];
	}

	public void SetupSymbolCollectionForLanding(int reelId, SymbolValue symbolIdToLandOn, int symbolsToPass)
	{
        // default don't do any custom logic for ordered collections
	}

	public SymbolValue GetCurrentSymbolId(int reelId)
	{
		return SymbolValue.Hi_Bonus;
	}

	public SymbolValue GetNextSymbolId(int reelId)
	{
		return SymbolValue.Hi_Bonus;
	}

	/// <summary>
	/// The reel's override wins; otherwise the next value is drawn from that reel's final-symbol
	/// bag.
	/// </summary>
	public SymbolSpriteData GetNextSymbolSpriteId(int reelId)
	{
		if (_reelOverrideSymbol[reelId] != SymbolValue.None)
		{
			return GetSpriteIdForSymbolId(_reelOverrideSymbol[reelId]);
		}
		return GetSpriteIdForSymbolId(_shuffleBags[reelId].Next());
	}

	public SymbolSpriteData GetNextSpinningSymbolSpriteId(int reelId)
	{
		return GetSpriteIdForSymbolId(_shuffleBagsSpinning[reelId].Next());
	}

	public void AddSymbolOverride(int reelId, SymbolValue sv)
	{
		_reelOverrideSymbol[reelId] = sv;
	}

	/// <summary>
	/// Draws from the reel's bag until the value falls in the requested band by enum order: up to
	/// Low7 for Low, above Low7 up to Mid5 for Mid, and above Mid5 for Hi. The loop ends only if
	/// the bag can produce a value in the band and the type is one of these three.
	/// </summary>
	public SymbolValue GetRandomSymbolIdOfType(int reelId, SymbolType symbolTypeOverride)
	{
		SymbolValue lookedForSymbol = SymbolValue.None;
		bool foundCorrectType = false;
		while (foundCorrectType == false)
		{
			// walk our shuffle bag until we find a valid symbol
			lookedForSymbol = _shuffleBags[reelId].Next();
			switch (symbolTypeOverride)
			{
				case SymbolType.Low:
					if (lookedForSymbol <= SymbolValue.Low7) // low symbol
					{
						foundCorrectType = true;
					}
					break;
				case SymbolType.Mid:
					if (lookedForSymbol > SymbolValue.Low7 && lookedForSymbol <= SymbolValue.Mid5) // mid symbol
					{
						foundCorrectType = true;
					}
					break;
				case SymbolType.Hi:
					if (lookedForSymbol > SymbolValue.Mid5) // hi symbol
					{
						foundCorrectType = true;
					}
					break;
			}
		}

		return lookedForSymbol;
	}

	/// <summary>
	/// Keeps _boardSymbols in step when one cell changes. For example, if the cell holds Mid2 with
	/// a count of 3 and is replaced by Hi_Bonus, Mid2 drops to 2 and Hi_Bonus goes up by 1.
	/// Replacing a value with itself leaves the counts as they are, and None is never counted. The
	/// per-reel list must already have an entry at row.
	/// </summary>
	public void ReplaceExistingSymbolValueInFinalBoard(int reelId, int row, SymbolSpriteData data)
	{
		SymbolValue oldSymbolValue = _finalBoard[reelId][row]._symbolValue;
		if (oldSymbolValue != SymbolValue.None && data._symbolValue != oldSymbolValue)
		{
			_boardSymbols[oldSymbolValue] -= 1;
			// A count below zero is clamped back to 0 and logged unless the simulator suppresses
			// logs.
			if (_boardSymbols[oldSymbolValue] < 0)
			{
				_boardSymbols[oldSymbolValue] = 0;
				if (!_slotMachine._simulatorSkipLogs)
				{
					FC.Debug.LogError("SymbolCollectionManager error!  Board symbol has been reduced below zero: " + oldSymbolValue);
				}
			}
		}
		_finalBoard[reelId][row] = data;
		_reelSymbols[reelId][row] = data._symbolValue;
		if (data._symbolValue != SymbolValue.None && data._symbolValue != oldSymbolValue)
		{
			_boardSymbols[data._symbolValue] += 1;
		}
	}

	/// <summary>
	/// Builds a weighted bag from this reel's column of weights, skipping unregistered symbols and
	/// weights of zero or less. The bag is appended, not stored by reelId, so calls must come in
	/// reel order.
	/// </summary>
	public void LoadNewSymbolCollectionFromReelsData(UnityRandom rnd, Dictionary<SymbolValue, int[]> data, int reelId, bool finalSymbols = true)
	{
		URandom.ShuffleBagCollection<SymbolValue> sc = new URandom.ShuffleBagCollection<SymbolValue>(rnd._rand);
		foreach (var kvp in data)
		{
			SymbolValue sv = kvp.Key;
			if (_symbolDict.ContainsKey(sv))
			{
				int weightValue = kvp.Value[reelId];
				if (weightValue > 0)
				{
					sc.Add(sv, weightValue);
				}
			}
		}
		if (finalSymbols)
		{
			_shuffleBags.Add(sc);
		}
		else
		{
			_shuffleBagsSpinning.Add(sc);
		}
	}

	/// <summary>
	/// Searches the base strip for symbolOnStart, beginning visible plus extraTop entries before
	/// strip index 0 and wrapping. For example, with 30 entries, 3 visible and 1 extra top, i = 0
	/// checks index 26. A match whose tall-position entry is -1 is accepted and shifted back by
	/// symbolOnStartPosition, or by a random offset when that is -1, to put it on a visible row. A
	/// match with any other entry is accepted only at the tall root height minus one. With no match
	/// the error is logged and 0 is returned.
	/// </summary>
	private int GetStartReelPosition(UnityRandom rand, int reelId, SymbolValue symbolOnStart, int symbolOnStartPosition)
	{
		List<SymbolValue> osrCollection = _ordered._symbols[reelId];
		int osrCount = osrCollection.Count;
		int startIdx = 0;
		if (symbolOnStart == SymbolValue.None)
		{
			return startIdx;
		}
		
		bool foundSymbol = false;
		ReelsConfig.Reel reelConfig = _slotMachineModel._reelsConfig._Reels[reelId];
		int idx = 0;
		for (int i = startIdx, iMax = startIdx + osrCount; i < iMax; i++)
		{
			idx = i - reelConfig._NumSymbolsVisible - reelConfig._ExtraSymbolsTop;
			idx = idx % osrCount;
			if (idx < 0)
			{
				idx += osrCount;
			}
			bool isCorrectTallHeight = true;
			bool isCorrectSymbol = osrCollection[idx] == symbolOnStart;
			bool isTall = true;
			if (isCorrectSymbol)
			{
				int rootPos = _ordered._tallPositions[reelId][idx];
				if (rootPos != -1)
				{
					isTall = false;
					isCorrectTallHeight = rootPos == _slotMachineModel._themeConfig._tallSymbolHeight - 1;
				}
			}
			if (isCorrectSymbol && isCorrectTallHeight)
			{
				foundSymbol = true;
				idx = i;
				if (isTall)
				{
					int offset = (int)rand.Range(0, reelConfig._NumSymbolsVisible - 1);
					if (symbolOnStartPosition != -1)
					{
						offset = symbolOnStartPosition;
					}
					idx -= offset; //offset so we land on a spot
					idx = idx % osrCount;
					if (idx < 0)
					{
						idx += osrCount;
					}
				}
				break;
			}
		}

		if (foundSymbol)
		{
			return idx;
		}
		FC.Debug.LogErrorFormat("GetStartReelPosition: can't find symbol {0} in reel id {1}", symbolOnStart, reelId);
		return 0;
	}

	/// <summary>
	/// free_reel gives the free-spin set, which may be null. Any other name gives the matching
	/// named set, and an unknown name falls back to the base reels.
	/// </summary>
	private OrderedReels GetConfig(SlotMachineSpinResolverModel.NamedReelsType reelType)
	{
		if (reelType == SlotMachineSpinResolverModel.NamedReelsType.free_reel)
		{
			return _orderedFreeSpins;
		}

		OrderedReels reel = _namedReels.Find(a => a._reelName == reelType);
		if (reel != null)
		{
			return reel;
		}

		return _ordered;
	}

	/// <summary>
	/// Copies the strips into jagged arrays; the result is null when the requested set does not
	/// exist.
	/// </summary>
	public SymbolValue[][] GetReelStrips(SlotMachineSpinResolverModel.NamedReelsType reelName)
	{
		OrderedReels reel = null;
		if (reelName == SlotMachineSpinResolverModel.NamedReelsType.base_reel)
		{
			reel = _ordered;
		}
		else if (reelName == SlotMachineSpinResolverModel.NamedReelsType.free_reel)
		{
			reel = _orderedFreeSpins;
		}
		else
		{
			reel = _namedReels.Find(a => a._reelName == reelName);
		}

		return reel?._symbols.Select(list => list.ToArray()).ToArray();
	}

	/// <summary>
	/// 0 when the reel set is missing.
	/// </summary>
	public int GetNumWeightings(int reelId, SlotMachineSpinResolverModel.NamedReelsType reelType)
	{
		OrderedReels config = GetConfig(reelType);
		int weightingCount = 0;
		if (config != null)
		{
			weightingCount = config._weightsShuffleBags[reelId].Size;
		}
		return weightingCount;
	}

	/// <summary>
	/// None when the reel set is missing; an out-of-range pos throws.
	/// </summary>
	public SymbolValue GetSymbolAt(int reelId, int pos, SlotMachineSpinResolverModel.NamedReelsType reelType)
	{
		OrderedReels config = GetConfig(reelType);
		return config == null ? SymbolValue.None : config._symbols[reelId][pos];
	}

	public int GetReelPosition(int reelId)
	{
		OrderedReels config = GetReelsConfig();
		return config._spinningPositions[reelId];
	}
	
	/// <summary>
	/// The base reels are always built and are not given random positions here. The free-spin and
	/// named sets go through SetupSecondaryReels, and named sets it rejects are skipped.
	/// </summary>
	public void InitReels()
	{
		_lastFinalBoardBigSymbolsPosition = -1;
		for (int i = 0; i < 5; i++)
		{
			_lastFinalBoardPositions.Add(new int());
		}
		if (Brain.instance._rnd == null)
		{
			FC.Debug.LogError("Random not initialized.");
		}
		if (_slotMachineModel._spinResolver == null)
		{
			FC.Debug.LogError("Bad data input.");
		}
		_ordered = new OrderedReels(_slotMachineModel, _slotMachineModel._spinResolver._reelsNormal, _slotMachineModel._themeConfig._tallSymbolHeight, _slotMachineModel._themeConfig._ignoredTallSymbols);
		_orderedFreeSpins = SetupSecondaryReels(_slotMachineModel._spinResolver._reelsFreeSpins, Brain.instance._rnd);

		_namedReels.Clear();
		foreach (var namedReels in _slotMachineModel._spinResolver._namedReels)
		{
			OrderedReels reels = SetupSecondaryReels(namedReels, Brain.instance._rnd);
			if (reels != null)
			{
				_namedReels.Add(reels);
			}
		}
		SetupInitialPosition();
	}

	/// <summary>
	/// Rejects a missing set, a missing random source, or any reel with an empty strip. An accepted
	/// set starts at random positions.
	/// </summary>
	private OrderedReels SetupSecondaryReels(SlotMachineSpinResolverModel.NamedReels namedReels, UnityRandom rnd)
	{
		if (namedReels == null || rnd == null)
		{
			return null;
		}

		if (namedReels._reelsOrder == null)
		{
			return null;
		}
		foreach (var reelOrder in namedReels._reelsOrder)
		{
			if (reelOrder.Count == 0)
			{
				return null;
			}
		}

		OrderedReels reel = new OrderedReels(_slotMachineModel, namedReels, _slotMachineModel._themeConfig._tallSymbolHeight, _slotMachineModel._themeConfig._ignoredTallSymbols);
		reel.SetRandomPositions(rnd);
		return reel;
	}

	private void SetupInitialPosition()
	{
	}

	/// <summary>
	/// Stores all the reel positions for the ordered/bigReel or whatever current reel we are using.
	/// This needs to happen because we sometimes spin the reels with the big symbols and sometimes without it.
	/// We need to calculate where there are before the big symbols appear.
	/// </summary>
	public void SaveReelPositions()
	{
		// Copies only as many positions as both lists hold.
		OrderedReels or = GetReelsConfig();
		List<int> reelPositions = or._spinningPositions;
		for (int i = 0, iMax = reelPositions.Count, jMax = _lastFinalBoardPositions.Length; i < iMax && i < jMax; i++)
		{
			_lastFinalBoardPositions[i] = reelPositions[i];
		}
	}

	public void AdvanceConfigSymbolDifference(int reelId, int diff)
	{
		OrderedReels or = GetReelsConfig();
		or.AdvanceNumeric(reelId, diff);
	}

	/// <summary>
	/// Writes tall data and the strip position into the shared sprite entry and returns it.
	/// </summary>
	public SymbolSpriteData GetTallSymbolSpriteData(ReelSymbol sym)
	{
		SymbolSpriteData data = GetSpriteIdForSymbolId(sym._SymbolValue);
		data.SetTallSymbolData(sym._TallSymbolHeight, sym._TallPos, sym._TallPosX);
		data.SetStripPosition(sym._reelStripPosition);
		return data;
	}

    //the thing that slot designer calls to advance
	public SymbolSpriteData GetNextSymbolSpriteIdSlotDesigner(int reelId, bool backwards = false)
	{
		OrderedReels or = GetReelsConfig();
		OrderedReels.SymbolData symbol = or.Advance(reelId, _slotMachineModel, backwards);

		// Special symbols are resolved before the sprite lookup, so the returned sprite matches
		// what will be drawn.
		symbol._value = CheckForSpecialSymbol(symbol._value, reelId, symbol._reelStripPosition);
		SymbolSpriteData spriteData = GetSpriteIdForSymbolId(symbol._value); 
		if (spriteData != null)
		{
			spriteData.SetTallSymbolData(symbol);
			spriteData.SetStripPosition(symbol._reelStripPosition);
		}
		else
		{//this should not happen for regular games, but it is useful if we (developers) massage the code for special games
			FC.Debug.LogError("Something bad for " + symbol._value);
		}
		return spriteData;
	}

	/// <summary>
	/// Compares strip positions only within the visible rows of that reel.
	/// </summary>
	public bool IsPositionOnFinalBoard(int reelId, int position)
	{
		SymbolSpriteData[] fb = _finalBoard[reelId];
		for (int i = 0; i < fb.Length; i++)
		{
			if (fb[i]._reelStripPosition == position)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A plain difference that is not wrapped; for example, current 2 and last 28 give -26.
	/// </summary>
	public int GetFinalBoardPositionOffset(int reelId)
	{
		OrderedReels or = GetReelsConfig();
		int currentPos = or._spinningPositions[reelId];
		int lastPos = _lastFinalBoardPositions[reelId];
		return currentPos - lastPos;
	}

	/// <summary>
	/// We have blank symbols usually in the special reels.  We sometimes want to detect if any reel is spinning with a blank symbol, and to keep seeking until it doesn't.
	/// </summary>
	public void RerollReel(int reelId, bool forceNew)
	{
		// With forceNew, draws repeat until the position differs from the previous one, so a strip
		// with a single position would never finish. The change goes through
		// ReplaceExistingSymbolValueInFinalBoard, so the board counts stay correct.
		int position = -1;
		int prev = _lastFinalBoardPositions[reelId];
		do
		{
			position = GetRandomPosition(GetReelsConfig(), reelId);
		} while (forceNew && prev == position);
		SetReelPositionAndGenerateFinalBoardSymbols(reelId, position);
	}

	public void SetReelPositionAndGenerateFinalBoardSymbols(int reelId, int position)
	{
		_lastFinalBoardPositions[reelId] = position;
		SetupFinalBoardSymbols(GetReelsConfig(), reelId, position, -1, true);
	}

	/// <summary>
	/// Scores a board built from the given positions without touching the live board, its counts or
	/// the stored positions.
	/// </summary>
	public SpinResultSummary GetSpinResultSummaryForIndexes(int[] indexes, out SymbolSpriteData[][] board)
	{
		SlotMachineModel.SpinType spinType = _slotMachineModel._spinType;
		board = GetBoardFromIndexes(spinType, indexes);
		List<PaylineResult> results = _slotMachineModel.GetSpinResults(board);
		SpinResultSummary spinResultSummary = _slotMachineModel.GenerateSpinResultsSummary(spinType, results, board);
		return spinResultSummary;
	}

    private SymbolSpriteData[][] GetBoardFromIndexes(SlotMachineModel.SpinType spinType, int[] indexes)
    {
	    // Listeners get a null override list and the MidOutcome phase, so they can tell a scored
	    // board from the final one.
	    if (OnBeforeBoardGeneration != null)
	    {
		    OnBeforeBoardGeneration(null, BoardGenerationPhase.MidOutcome);
	    }

        SymbolSpriteData[][] result = new SymbolSpriteData[indexes.Length][];
        OrderedReels or = GetReelsConfig();
        for (int i = 0, iMax = indexes.Length; i < iMax; i++)
        {
            result[i] = SetupFinalBoardSymbols(or, i, indexes[i], -1, false, returnBoard:true);
        }

        if (OnAfterBoardGeneration != null)
        {
	        OnAfterBoardGeneration(spinType, result, BoardGenerationPhase.MidOutcome);
        }

        return result;
    }

	/// <summary>
	/// Reads visible plus extra-top symbols at the position, resolves special symbols, and fills
	/// each entry with full sprite data. Visible list entries go into rows in reverse: with 3
	/// visible, list index 0 goes to row 2 and index 2 to row 0. With replacing, cells change
	/// through ReplaceExistingSymbolValueInFinalBoard; with returnBoard, only the returned array is
	/// filled; otherwise the live board, counts and extra rows are written.
	/// </summary>
	private SymbolSpriteData[] SetupFinalBoardSymbols(OrderedReels config, int reelId, int position, int bigSymbolPosition = -1, bool replacing = false, bool returnBoard = false, List<SymbolOverride> overrides = null)
	{
		ReelsConfig.Reel reelConfig = _slotMachineModel._reelsConfig._Reels[reelId];
		int symbolsInViewingArea = reelConfig._NumSymbolsVisible;
		int extraTop = reelConfig._ExtraSymbolsTop;
		SymbolSpriteData[] result = new SymbolSpriteData[symbolsInViewingArea];

		if (_slotMachineModel._themeConfig._variableHeightTallSymbols)
		{
			// For example, position 28 with extraTop 1 on a 29-entry strip starts the tall update
			// at index 0.
			config.UpdateTallPositions(reelId, symbolsInViewingArea, (position + extraTop) % config.SymbolsCount(reelId), symbolsInViewingArea, _slotMachineModel._themeConfig._ignoredTallSymbols);
		}
		OrderedReels.SymbolLists symbols = config.GetSymbolsAtPosition(position, reelId, symbolsInViewingArea + extraTop, bigSymbolPosition);

		for (int r = 0; r < symbols._visibleAndTop.Count; r++)
		{
			bool overrideComplete = false;
			SymbolSpriteData symbolScriptableObject = symbols._visibleAndTop[r];
			if (overrides != null)
			{
				// An override applies to the list entry whose index minus extraTop equals its
				// _position.
				SymbolOverride symbolOverride = overrides.Find(o => o._position == r - extraTop);
				if (symbolOverride != null)
				{
					symbolScriptableObject._symbolValue = CheckForSpecialSymbol(symbolOverride._symbol._symbolValue, reelId, symbolOverride._position);
					symbolScriptableObject = PutSpriteInfoIntoSymbolData(symbolOverride._symbol);
					overrideComplete = true;
				}
			}
			if (!overrideComplete)
			{
				// The sprite-filled copy is stored back into the list entry below.
				symbolScriptableObject._symbolValue = CheckForSpecialSymbol(symbolScriptableObject._symbolValue, reelId, position + r);
				symbolScriptableObject = PutSpriteInfoIntoSymbolData(symbolScriptableObject);
			}
			symbols._visibleAndTop[r] = symbolScriptableObject;
		}

		symbols._extraBottom._symbolValue = CheckForSpecialSymbol(symbols._extraBottom._symbolValue, reelId, (position + symbolsInViewingArea + extraTop));
		symbols._extraBottom = PutSpriteInfoIntoSymbolData(symbols._extraBottom);

		// Reset here; it is set again only when cells are written into the live board.
		_lastFinalBoardBigSymbolsPosition = -1;
		for (int i = 0; i < symbolsInViewingArea; i++)
		{
			int idx = symbolsInViewingArea - i - 1;
			SymbolSpriteData symbolSpriteData = symbols._visibleAndTop[i];
			if (replacing)
			{
				ReplaceExistingSymbolValueInFinalBoard(reelId, idx, symbolSpriteData);
			}
			else
			{
				result[idx] = symbolSpriteData;
				if (!returnBoard)
				{
					_finalBoard[reelId][idx] = symbolSpriteData;
					_reelSymbols[reelId].Add(symbolSpriteData._symbolValue);
					_boardSymbols[symbolSpriteData._symbolValue] += 1;
					_lastFinalBoardBigSymbolsPosition = bigSymbolPosition;
				}
			}
		}

		if (!returnBoard)
		{
			for (int i = 0; i < extraTop; i++)
			{
				// The extra-top symbols are the last extraTop entries of the list.
				_extraTopSymbols[reelId][i] = symbols._visibleAndTop[symbols._visibleAndTop.Count - extraTop + i];
			}

			// Only slot 0 of the extra-bottom row is filled, so every reel needs at least one
			// extra bottom symbol.
			_extraBottomSymbols[reelId][0] = symbols._extraBottom;
		}

		return result;
	}

	public void GenerateFinalBoardSymbols()
	{
		// Starts at -1 for every reel, meaning no forced position; OnBeforeBoardGeneration
		// listeners may set a strip position for any reel.
		List<int> overrides = new List<int>();
		for (int i = 0, iMax = _slotMachineModel._reelsConfig._NumReels; i < iMax; i++)
		{
			overrides.Add(-1);
		}
		
		int bigSymbolPosition = -1;

		if (OnBeforeBoardGeneration != null)
		{
			OnBeforeBoardGeneration(overrides, BoardGenerationPhase.Final);
		}

		OrderedReels config = GetReelsConfig(); // get current reels
		int bigReelOverride = -1;
		// Big-symbol placement comes from the server when the reels use big symbols, or from a
		// random draw otherwise.
		if (bigSymbolPosition != -1)
		{
			bigReelOverride = bigSymbolPosition;
		} else if (ServerSpinsManager.UseServerSpins)
		{
			if (config._useBigSymbols)
			{
				bigReelOverride = ServerSpinsManager.GetNextSetOfReelIndexes(_slotMachineModel._reelsConfig._NumReels);
			}
		}
		else
		{
			bigReelOverride = GetRandomBigSymbolPosition(config);
		}

		int bigSymbolReelPosition = bigReelOverride;
		// A replay reuses the big-symbol position of the board it replays.
		if (_replaying)
		{
			bigSymbolReelPosition = _lastFinalBoardBigSymbolsPosition;
		}
		
		for (int i = 0, iMax = _slotMachineModel._reelsConfig._NumReels; i < iMax; i++)
		{
			GenerateFinalBoardSymbols(i, overrides[i], bigSymbolReelPosition);
		}
		
		// _initialBoard gets new copies of every cell, so later replacements on _finalBoard do not
		// change it.
		SymbolCollectionManagerModel.CopyBoard(_finalBoard, ref _initialBoard);

		if (OnAfterBoardGeneration != null)
		{
			OnAfterBoardGeneration(_slotMachineModel._spinType, _finalBoard, BoardGenerationPhase.Final);
		}
	}


	/// <summary>
	/// A forced position wins over a server position, and a server position wins over a random
	/// draw. A replay, edit mode without a forced position, or a locked reel then restores the
	/// stored position in place of the one chosen.
	/// </summary>
	public void GenerateFinalBoardSymbols(int reelId, int forcedPosition = -1, int bigSymbolReelPosition = -1)
	{
		OrderedReels config = GetReelsConfig();
		int position;
		if (forcedPosition != -1) //used by slot machine test bench
		{
			position = forcedPosition;
		}
		else if (ServerSpinsManager.UseServerSpins)
		{
			position = ServerSpinsManager.GetNextSetOfReelIndexes(reelId);
		}
		else
		{
			position = GetRandomPosition(config, reelId);
		}
		// A replay, edit mode without a forced position, or a locked reel keeps the previous strip
		// position. In that case the freshly drawn position is thrown away, unless the stored position
		// is -1.
		if (_replaying || (_slotMachine._editReelMode && forcedPosition == -1) || forcedPosition == -1 && _lockedReels[reelId])
		{
			if (_lastFinalBoardPositions[reelId] != -1)
			{
				position = _lastFinalBoardPositions[reelId];
			}
		}
		else
		{
			_lastFinalBoardPositions[reelId] = position;
		}

		SetupFinalBoardSymbols(config, reelId, position, bigSymbolReelPosition);
	}

	/// <summary>
	/// Matches by enum name. The model may swap the value; a value that is still special, or that
	/// became None, turns into Low7.
	/// </summary>
	private SymbolValue CheckForSpecialSymbol(SymbolValue value, int reelId, int reelStripPos)
	{
		if (value.ToString().Contains("Hi_Special"))
		{
			_slotMachineModel.HandleSpecialSymbol(ref value, reelId, reelStripPos);

			if (value.ToString().Contains("Hi_Special") || value == SymbolValue.None)
			{
				return SymbolValue.Low7;
			}
		}
		return value;
	}

	/// <summary>
	/// Named special reels come first, and the result is null if no set has that name. Next come
	/// the free-spin reels, when free spinning with spins left or when forced, unless normal reels
	/// are forced or no free-spin set exists. Otherwise the base reels are used.
	/// </summary>
	public OrderedReels GetReelsConfig()
	{
		if (_useSpecialReels)
		{
			OrderedReels special = _namedReels.Find(r => r._reelName == _specialReelsName);
			return special;
		}

		if (!_forceNormalReels)
		{
			if ((_slotMachineModel._isFreeSpinningOrWonFreeSpins && _slotMachineModel._freeSpinCnt != 0) || _forceFreeSpinReels)
			{
				if (_orderedFreeSpins != null)
				{
					return _orderedFreeSpins;
				}
			}
		}
		
		return _ordered;
	}

	public OrderedReels GetNamedReels(SlotMachineSpinResolverModel.NamedReelsType reelName)
	{
		return _namedReels.Find(r => r._reelName == reelName);
	}

	/// <summary>
	/// Reads the spinning position, not the position of the last final board.
	/// </summary>
	public int GetCurrentReelIndex(int reelId)
	{
		return GetReelsConfig()._spinningPositions[reelId];
	}

	public int GetReelLength(int reelId)
	{
		return GetReelsConfig()._symbols[reelId].Count();
	}

	private int GetRandomPosition(OrderedReels config, int reelId)
	{
		return config.GetRandomPosition(reelId, _brain._secureRnd);
	}

	private int GetRandomBigSymbolPosition(OrderedReels config)
	{
		return config.GetRandomBigSymbolPosition(_brain._secureRnd);
	}

	/// <summary>
	/// Positions the current reel set, passing along the last big-symbol position.
	/// </summary>
	public void SetReelPos(int reelId, int pos, bool checkBlank = true)
	{
		//replacing unordered reels with the ordered ones, it will still honor how we're supposed to spin when we are spinning normal reels
		OrderedReels or = GetReelsConfig();
		or.SetPosition(reelId, pos, _lastFinalBoardBigSymbolsPosition);
	}

	/// <summary>
	/// Moves from the last final position, or from overridePos when it is 0 or more, by spinTime,
	/// wrapped onto the strip. For example, with 30 entries, 25 + 12 = 37 becomes 7, and 2 - 5 = -3
	/// becomes 27.
	/// </summary>
	public bool SetOrderedReelPos(int reelId, int spinTime, bool blankSymbols = false, int overridePos = -1)
	{
		//replacing unordered reels with the ordered ones, it will still honor how we're supposed to spin when we are spinning normal reels
		OrderedReels or = GetReelsConfig();
		int symbolsCount = or.SymbolsCount(reelId);

		int lastPos = overridePos >= 0 ? overridePos : _lastFinalBoardPositions[reelId];
		int nextPosition = lastPos + spinTime;
		if (symbolsCount > 0)
		{
			for (; nextPosition >= symbolsCount; nextPosition -= symbolsCount)
			{
			}
			while (nextPosition < 0)
			{
				nextPosition += symbolsCount;
			}

			or.SetPosition(reelId, nextPosition, _lastFinalBoardBigSymbolsPosition);
		}
		else
		{
			FC.Debug.LogError(string.Format("Not setting ordered reel pos because symbols count is messed up! reelid: {0} count: {1}", reelId, symbolsCount));
		}
		return false;
	}

	/// <summary>
	/// With a board passed in, cells are counted directly. Otherwise the live counts are read, and
	/// unknown values give 0.
	/// </summary>
	public int NumFinalBoardSymbols(SymbolValue symbol, SymbolSpriteData[][] boardOverride = null)
	{
		if (boardOverride != null)
		{
			int count = 0;
			for (int r = 0;r < boardOverride.Length;r++)
			{
				for (int p = 0;p < boardOverride[r].Length;p++)
				{
					if (symbol == boardOverride[r][p]._symbolValue)
					{
						count++;
					}
				}
			}
			return count;
		}
		if (!_boardSymbols.ContainsKey(symbol))
		{
			return 0;
		}
		return _boardSymbols[symbol];
	}

	/// <summary>
	/// True when every row of reelId holds the symbol. A reelId outside the board gives false,
	/// while a reel with no rows gives true.
	/// </summary>
	public static bool BoardReelIsCoveredWithSymbol(SymbolSpriteData[][] board, int reelId, SymbolValue symbol)
	{
		for (int r = 0; r < board.Length; r++)
		{
			if (r != reelId)
			{
				continue;
			}
			for (int p = 0; p < board[r].Length; p++)
			{
				var symbolValue = board[r][p]._symbolValue;
				if (symbolValue != symbol)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Counts cells on one reel that match any listed value; a value listed twice counts each cell
	/// twice.
	/// </summary>
	public static int NumSymbolOnFinalReel(int reelId, SymbolValue[] symbols, SymbolSpriteData[][] board)
	{
		int count = 0;
		for (int r = 0; r < board.Length; r++)
		{
			if (r != reelId)
			{
				continue;
			}
			for (int p = 0; p < board[r].Length; p++)
			{
				for (int i = 0, iMax = symbols.Length; i < iMax; i++)
				{
					if (symbols[i] == board[r][p]._symbolValue)
					{
						count++;
					}
				}
			}
		}
		return count;
	}

	/// <summary>
	/// Replaces the target with new arrays and new cell instances built from the source cells.
	/// </summary>
	public static void CopyBoard(SymbolSpriteData[][] from, ref SymbolSpriteData[][] to)
	{
		to = new SymbolSpriteData[from.Length][];
		for (int i = 0; i < to.Length; i++)
		{
			to[i] = new SymbolSpriteData[from[i].Length];
			for (int j = 0; j < to[i].Length; j++)
			{
				to[i][j] = new SymbolSpriteData(from[i][j]);
			}
		}
	}

	public void PrintReels()
	{
		if (_ordered != null)
		{
			_ordered.Log();
		}
		if (_orderedFreeSpins != null)
		{
			_orderedFreeSpins.Log();
		}
		foreach (var namedReel in _namedReels)
		{
			if (namedReel != null)
			{
				namedReel.Log();
			}
		}
	}

	/// <summary>
	/// A symbol to place on a row, matched in SetupFinalBoardSymbols against the entry index minus
	/// the extra-top count.
	/// </summary>
	public class SymbolOverride
	{
		public int _position;
		public SymbolSpriteData _symbol;
	}
}
