/*
 * Runs a slot-machine respin jackpot feature. Init subscribes to model events and parses
 * tab-separated weight tables. Each spin, the board's jackpot cells and the respin outcome are
 * built in one of two ways: decoded from server spin data, or rolled locally from weighted respin
 * counts. The result goes into _finalBoardData. Per spin the hooks run in this order:
 * OnBeforeFinalBoardGeneration picks the reels, OnAfterBoardGeneration builds the board data,
 * OnBeforeDetermineBestResultOnPayline pays the jackpot scatter from that data,
 * OnPostProcessSpinResults sets summary flags, and ModelOnEndOfSpin clears the per-spin forcing
 * state.
 */
#pragma warning disable CS0105
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using Debug = FC.Debug;
using UnityEngine.UI;

public class CustomSingleSymbolReelJackpotRespins : SingleSymbolReelRespinsBase {
    public const string RESPIN_BONUS_KEY = "RESPIN_BONUS";

	/// <summary>
	/// Each non-empty line is tab-separated and its line index becomes the prize index. The first
	/// column is either an integer coin value or a JpSymbolPrizeType name. Then come three integer
	/// weights, for the base, bonus and show tables.
	/// </summary>
	[TextArea]
	public string _prizeData;
	/// <summary>
	/// Row i holds weights for a starting count of i + _respinTriggerAmount jackpot symbols.
	/// Picking column j yields a new count of j + _respinTriggerAmount.
	/// </summary>
	[TextArea]
	public string _respinData;
	/// <summary>
	/// Row i is indexed directly by the current jackpot count, and column j is the new absolute
	/// count.
	/// </summary>
	[TextArea]
	public string _respinDataBonus;
	/// <summary>
	/// One double per line, parsed with invariant culture. The line index is cast to
	/// JpSymbolPrizeType, so the lines map in order to Mega, Major, Mini, CoinValue.
	/// </summary>
	[TextArea]
	public string _jackpotBase;

	/// <summary>
	/// Minimum jackpot symbols on a non-bonus board that starts respins. It also offsets the row
	/// index into _respinWeights.
	/// </summary>
	public int _respinTriggerAmount;
	/// <summary>
	/// Number of rolls in a row without an increase that end the respins. The counter resets to
	/// this value on every increase.
	/// </summary>
	public int _respinResetAmount;

	public int _initialRespinJpCountLimit;

	/// <summary>
	/// When set, LateInit looks up the MapProgressBonus mechanic into _map.
	/// </summary>
	public bool _checkMapStepForThrowOutChance;

	public enum JpSymbolPrizeType {
		Mega,
		Major,
		Mini,
		CoinValue,
	}

	/// <summary>
	/// Prize held by one jackpot cell of the board. _reelStripPos is 255 when the prize was rolled
	/// locally rather than read from a strip.
	/// </summary>
	public class JackpotSymbolData {
		public JackpotSymbolData() {}

		private double _baseValue;

		public JpSymbolPrizeType _prizeType { get; private set; }

		public byte _prizeIndex { get; private set; }
		public byte _reelStripPos { get; private set; }

		public JackpotSymbolData(byte prizeIndex, byte reelStripPos) {
			_prizeIndex = prizeIndex;
			_reelStripPos = reelStripPos;
		}

		/// <summary>
		/// A positive configured amount for the type replaces baseValue. For example, if Mini is
		/// configured as 500, a Mini built with baseValue 0 ends up with 500. CoinValue is also
		/// overridden when its _jackpotBase line is positive.
		/// </summary>
		public JackpotSymbolData(JpSymbolPrizeType prizeType, int baseValue, byte prizeIndex, byte reelStripPos) : this(prizeIndex, reelStripPos) {
			_prizeType = prizeType;
			_baseValue = baseValue;
			var val = GetJackpotSymbolValue(prizeType);
			if (val > 0) {
				_baseValue = val;
			}
		}

		public double GetPrizeValue(double betAmount) {
			return GetBaseValue(betAmount);
		}

		/// <summary>
		/// Scales the stored value by bet and payout base. For example, base 500, bet 2 and a
		/// payout base of 100 give 10.
		/// </summary>
		public double GetBaseValue(double betAmount) {
		    return _baseValue * betAmount / PaylineResult.GetPayoutBaseValue();
		}

		/// <summary>
		/// Uses only the configured amount for the type, so it returns 0 for a type with no entry.
		/// </summary>
		public static double GetPrizeValueForType(double betAmount, JpSymbolPrizeType type) {
			var val = GetJackpotSymbolValue(type);
		    return val * betAmount / PaylineResult.GetPayoutBaseValue();
		}

		public override string ToString() {
			return string.Format("_prizeType({0}), _baseValue({1})", _prizeType, _baseValue);
		}

		public string GetTestData() {
			return string.Format("{0}\n{1}\n", _prizeType, _baseValue);
		}
	}

	/// <summary>
	/// Static, so it is shared by all instances. Filled by ParseConfigs, which must run before any
	/// JackpotSymbolData is built from a type.
	/// </summary>
	public static Dictionary<JpSymbolPrizeType, double> _jackpotBaseAmounts { get; private set; }

	/// <summary>
	/// _prizeTypes and _prizeValues are parallel arrays indexed by prize index, which is the line
	/// number in _prizeData.
	/// </summary>
	private JpSymbolPrizeType[] _prizeTypes;
	private int[] _prizeValues;
	private WeightedItems<int> _prizeBase;
	private WeightedItems<int> _prizeBonus;
	private WeightedItems<int> _prizeShow;
	private WeightedItems<int>[] _respinWeights;
	private WeightedItems<int>[] _respinWeightsBonus;

	/// <summary>
	/// Increase in jackpot count for each respin roll. A non-empty list means the respin feature
	/// happened on the latest board.
	/// </summary>
	public List<int> _respinResults { get; private set; }
	/// <summary>
	/// Cells that respins added as jackpots, beyond those on the generated board.
	/// </summary>
	public List<SymbolPosition> _respinPositions { get; private set; }
	/// <summary>
	/// For each non-jackpot cell of a triggered board, its index into the replacement strip.
	/// </summary>
	public Dictionary<SymbolPosition, int> _respinReelStripPositions { get; private set; }

	/// <summary>
	/// Indexed [reel][row]; null means the cell holds no jackpot.
	/// </summary>
	public JackpotSymbolData[][] _finalBoardData { get; private set; }

	/// <summary>
	/// Jackpot symbols on the generated board before any respin.
	/// </summary>
	private int _startingJpAmount;

	private MapProgressBonus _map;

	/// <summary>
	/// Sizes the board from the reel config. _grandJackpotAmount is the cell count, for example 5
	/// reels × 3 rows = 15. ParseConfigs must finish here before any spin uses the tables.
	/// </summary>
	protected override void Init() {
		_triggered = false;

		ReelsConfig reelsConfig = SlotMachine.instance._themeConfig._reelsConfig;
		_finalBoardData = new JackpotSymbolData[reelsConfig._NumReels][];
		for (int i = 0; i < _finalBoardData.Length; i++) {
			_finalBoardData[i] = new JackpotSymbolData[reelsConfig._MaxSymbolsPerReel];
		}

		_grandJackpotAmount = _finalBoardData.Length * _finalBoardData[0].Length;

		_model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
		_model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
		_model.OnPostProcessSpinResults += OnPostProcessSpinResults;
		_model.OnEndOfSpin += ModelOnEndOfSpin;
		_model.OnSpinReels += OnSpinReels;

		OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

		ParseConfigs();
	}

    public override void LateInit() {
        base.LateInit();

		if (_checkMapStepForThrowOutChance) {
			_map = _model.GetCustomMechanics<MapProgressBonus>();
		}
    }

    /// <summary>
    /// Removes exactly the handlers Init added.
    /// </summary>
    public override void Unload() {
		_model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
		_model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
		_model.OnEndOfSpin -= ModelOnEndOfSpin;
		_model.OnSpinReels -= OnSpinReels;
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    /// <summary>
    /// Reports a bonus game played when the latest board generation left respin results.
    /// </summary>
    private void OnSpinReels() {
		if (_respinResults != null && _respinResults.Count > 0) {
			_model.OnBonusGamePlayed(true);
		}
	}

    /// <summary>
    /// Switches reels only when the flag changed. The cached _usedBonusReels is what the rest of
    /// the spin reads.
    /// </summary>
    private void OnBeforeFinalBoardGeneration() {
		if (_usedBonusReels != _useBonusRespinReels) {
			_model._symbolCollectionManagerModel.UseSpecialReels(_useBonusRespinReels, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
		}
		_usedBonusReels = _useBonusRespinReels;
    }

	/// <summary>
	/// Rebuilds all per-spin respin state from the generated board, or from the server spin when
	/// server spins are in use.
	/// </summary>
	private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase) {
		_triggered = false;

		if (ServerSpinsManager.UseServerSpins) {
			ServerSpin currentSpin = ServerSpinsManager.GetCurrentSpin();

			// Clears the previous spin's data so a server spin without respins leaves nothing
			// behind.
			_respinResults = null;
			_respinPositions = null;
			_respinReelStripPositions = null;
			foreach (var row in _finalBoardData) {
				Array.Clear(row, 0, row.Length);
			}

			// A non-empty _expandReels marks a spin with respins. Without it, _triggered stays
			// false.
			if (currentSpin._expandReels != null && currentSpin._expandReels.Length > 0) {
				_respinResults = currentSpin._expandReels.Map(b => (int)b).ToList();
				_respinPositions = currentSpin._changedSymbols != null ? currentSpin._changedSymbols.Map(sp => new SymbolPosition(sp._reel, sp._position)).ToList() : new List<SymbolPosition>();

				_respinReelStripPositions = new Dictionary<SymbolPosition, int>();

				int prizeIndex = 0;


				// Reads _prizeIndexes and _bonusWheelSelections reel by reel, one entry per cell,
				// sharing one running index. A prize of 255 means a non-jackpot cell whose symbol
				// comes from the strip position; any other value indexes the parallel prize
				// arrays.
				for (int i = 0; i < _finalBoardData.Length; i++) {
					for (int j = 0; j < _finalBoardData[i].Length; j++) {
						byte prize = currentSpin._prizeIndexes[prizeIndex];
						byte stripPosition = currentSpin._bonusWheelSelections[prizeIndex];
						prizeIndex++;

						if (prize == 255) {
							_finalBoardData[i][j] = null;

							//reel strip replace
							_respinReelStripPositions.Add(new SymbolPosition(i, j), stripPosition);

							// Bonus reels take their replacement from the special_reel strips,
							// otherwise from jackpot_replace_grand. Only the first strip is used.
							OrderedReels jackpotReplaceGrandReels = _model._symbolCollectionManagerModel.GetNamedReels(_usedBonusReels ? SlotMachineSpinResolverModel.NamedReelsType.special_reel : SlotMachineSpinResolverModel.NamedReelsType.jackpot_replace_grand);
							List<SymbolValue> playStripJackpotReplaceGrand = jackpotReplaceGrandReels._symbols[0];
							_model._symbolCollectionManagerModel._finalBoard[i][j]._symbolValue = playStripJackpotReplaceGrand[stripPosition];
						} else {
							_finalBoardData[i][j] = new JackpotSymbolData(_prizeTypes[prize], _prizeValues[prize], prize, stripPosition);
							_model._symbolCollectionManagerModel._finalBoard[i][j]._symbolValue = SymbolValue.Jackpot_Symbol;
						}
					}
				}

				_triggered = true;
			}

			// The server path skips local generation entirely.
			return;
		}

		HashSet<SymbolPosition> jpPositions = new HashSet<SymbolPosition>();
		for (var i = 0; i < board.Length; i++) {
			for (var j = 0; j < board[i].Length; j++) {
				if (board[i][j]._symbolValue == SymbolValue.Jackpot_Symbol) {
					jpPositions.Add(new SymbolPosition(i, j));
				}
			}
		}
		_respinResults = new List<int>();
		int numJpSymbols = _startingJpAmount = jpPositions.Count;
		// Bonus reels always start respins, whatever the count.
		if (_usedBonusReels || numJpSymbols >= _respinTriggerAmount) {
			_triggered = true;
			int remainingResetCount = _respinResetAmount;
			// Example with trigger 6 and reset 3: starting at 6, a roll of 8 records 2, resets the
			// counter to 3 and sets the count to 8. After that, three rolls that stay at 8 record
			// 0 each, giving [2,0,0,0].
			while (remainingResetCount > 0) {
				remainingResetCount--;
				int jpCount = RespinRoll(numJpSymbols, _usedBonusReels);

				// On the last allowed roll with a forced full board, this rerolls while the result
				// equals the current count, so the feature keeps going.
				if (jpCount < _grandJackpotAmount && _forceFullBoardJackpot && remainingResetCount == 0) {
					int count = 0;
					while (jpCount == numJpSymbols) {
						count++;
						if (count > 100) {
							jpCount += 1;
						}
						jpCount = RespinRoll(numJpSymbols, _usedBonusReels);
					}
				}

				_respinResults.Add(jpCount - numJpSymbols);
				if (jpCount < numJpSymbols) {
					Debug.LogError("this shouldn't be possible");
				} else if (jpCount > numJpSymbols) {
					remainingResetCount = _respinResetAmount;
					numJpSymbols = jpCount;
				}

			}
		}

		_respinPositions = new List<SymbolPosition>();



		// Adds random new jackpot cells until the board holds the final count. The count cannot
		// exceed the number of cells, or this loop would not finish.
		while (numJpSymbols > jpPositions.Count) {
			int reel = UnityEngine.Random.Range(0, board.Length);
			int position = UnityEngine.Random.Range(0, board[0].Length);
			SymbolPosition p = new SymbolPosition(reel, position);
			if (!jpPositions.Contains(p)) {
				jpPositions.Add(p);
				_respinPositions.Add(p);
			}
		}

		// Jackpot cells get a random prize from the base or bonus table. On a triggered board,
		// every other cell gets a random non-jackpot symbol from the replacement strip, and its
		// strip index is stored.
		_respinReelStripPositions = new Dictionary<SymbolPosition, int>();
		for (int i = 0; i < board.Length; i++) {
			for (int j = 0; j < board[i].Length; j++) {
				if (jpPositions.Contains(new SymbolPosition(i, j))) {
					_model._symbolCollectionManagerModel._finalBoard[i][j]._symbolValue = SymbolValue.Jackpot_Symbol;
					board[i][j]._symbolValue = SymbolValue.Jackpot_Symbol;
					_finalBoardData[i][j] = GetRandomJpSymbolPrize(false);
				} else {
					_finalBoardData[i][j] = null;
					if (_usedBonusReels || numJpSymbols >= _respinTriggerAmount) {
						OrderedReels jackpotReplaceGrandReels = _model._symbolCollectionManagerModel.GetNamedReels(_usedBonusReels ? SlotMachineSpinResolverModel.NamedReelsType.special_reel : SlotMachineSpinResolverModel.NamedReelsType.jackpot_replace_grand);
						List<SymbolValue> playStripJackpotReplaceGrand = jackpotReplaceGrandReels._symbols[0];
						
						int stripPos = -1;
						// Needs at least one non-jackpot entry on the strip, or this loop would
						// not end.
						do {
							stripPos = UnityEngine.Random.Range(0, playStripJackpotReplaceGrand.Count);
						} while (playStripJackpotReplaceGrand[stripPos] == SymbolValue.Jackpot_Symbol);

						_model._symbolCollectionManagerModel._finalBoard[i][j]._symbolValue = playStripJackpotReplaceGrand[stripPos];
						board[i][j]._symbolValue = playStripJackpotReplaceGrand[stripPos];
						_respinReelStripPositions.Add(new SymbolPosition(i, j), stripPos);
					}
				}
			}
		}
	}

	/// <summary>
	/// Bonus rows are indexed by the current count and return an absolute count. Base rows are
	/// indexed by count minus trigger and shifted back. For example, with trigger 6 and a previous
	/// count of 8, row 2 is used, and picking item 4 returns 10.
	/// </summary>
	private int RespinRoll(int prevNumJpSymbols, bool bonus) {
		if (bonus) {
			int bonusRespinIndex = prevNumJpSymbols;
			var weightedItems = _respinWeightsBonus[bonusRespinIndex];
			return weightedItems.GetRandomItem();
		} else {
			int respinIndex = prevNumJpSymbols - _respinTriggerAmount;
			WeightedItems<int> weightedItems = _respinWeights[respinIndex];
			return weightedItems.GetRandomItem() + _respinTriggerAmount;
		}
	}

	/// <summary>
	/// Sets the first jackpot scatter's payout to the sum of its cells' prizes at bet 1. Every cell
	/// it covers must have data in _finalBoardData.
	/// </summary>
	public void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults) {
		foreach (var res in rawSpinResults._scatter) {
			if (res._symbol == SymbolValue.Jackpot_Symbol) {
				double amt = 0;
				for (int i = 0; i < res._reelPositions.Length; i++) {
					int reelId = res._reelPositions[i];
					int symbolPos = res._symbolPositions[i];
					JackpotSymbolData data = _finalBoardData[reelId][symbolPos];
					if (data == null) {
						Debug.LogError(string.Format("final board/payline mismatch, null data at ({0}, {1})", reelId, symbolPos));
					} else {
						amt += data.GetPrizeValue(1);
					}
				}

				res._payOutUnsafe = amt;
				break;
			}
		}
	}

	/// <summary>
	/// Forcing flags stay set until a spin actually records DP_JACKPOT.
	/// </summary>
	private void ModelOnEndOfSpin() {
		_useBonusRespinReels = false;
		_forcedJackpotSelection = null;

		if (_model._currentSpinResultSummary.GetMechanicData<bool>("DP_JACKPOT")) {
			_forceJackpot = false;
			_forceFullBoardJackpot = false;
		}
	}

	private int _grandJackpotAmount;


	private bool _forceJackpot;
	private bool _forceFullBoardJackpot;

	private int[] _forcedJackpotSelection;

	/// <summary>
	/// Rows outside the board, and cells without a jackpot, get a random prize from the show table
	/// instead.
	/// </summary>
	public JackpotSymbolData GetJpSymbolData(int reelId, int symbolPos) {
		if (symbolPos >= 0 && symbolPos < _finalBoardData[reelId].Length) {
			var finalBoardData = _finalBoardData[reelId][symbolPos];
			if (finalBoardData != null) {
				return finalBoardData;
			}
		}
		return GetRandomJpSymbolPrize(true);
	}

	/// <summary>
	/// Three or more free-spin scatters award the configured amount in simulators or during free
	/// spins, and otherwise award 1.
	/// </summary>
	private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board) {

		if (summary._freeSpinsPaylines.Count > 0 && summary._freeSpinsPaylines[0]._count >= 3) {
			if (SlotMachine.instance._simulatorAnyRunning || SlotMachine.instance._gameplaySimulator || _model._spinType == SlotMachineModel.SpinType.FreeSpin) {
				summary._freeSpins = _freeSpinsAmount;
			} else {
				summary._freeSpins = 1;
			}
		}


		// The inner break stops at each reel's first empty cell, so the count reaches
		// _grandJackpotAmount only when every cell is filled.
		if (_triggered) {
			int jpCount = 0;
			for (int i = 0; i < _finalBoardData.Length; i++) {
				for (int j = 0; j < _finalBoardData[i].Length; j++) {
					if (_finalBoardData[i][j] != null) {
						++jpCount;
					} else {
						break;
					}
				}
			}

			// Evaluates as (_forceJackpot and count ≥ trigger) or a full board.
			if (_forceJackpot && jpCount >= _respinTriggerAmount || jpCount == _grandJackpotAmount) {
				summary.SetMechanicData("DP_JACKPOT", true);
				summary.SetMechanicData("SKIP_RATIO_VERIFY", true);

				// In simulation, this adds the progressive prize pool scaled by the last bet.
				if (SlotMachine.instance._simulatorAnyRunning) {
					var prog = SlotMachine.instance._model.GetCustomMechanics<ProgressiveLite>();
					var amt = ((double)prog._prizePoolWinnings / ProgressiveLite.PRIZEPOOL_MOD) * SlotMachine.instance._model._lastBetAmount;
					summary._totalPayout += amt;
				}
			}
		}

		if (_usedBonusReels) {
			summary.SetMechanicData("SKIP_BOARD_VERIFY", true);
		}

		if (_triggered) {
			summary.SetMechanicData("LIGHTNING_LINK_RESPINS", true);
		}
	}

	public static double GetJackpotSymbolValue(JpSymbolPrizeType type) {
		double value = 0;
		if (_jackpotBaseAmounts.TryGetValue(type, out value)) {
			return value;
		}

		return 0;
	}

	/// <summary>
	/// Uses the show weights for display. Otherwise it uses the bonus weights on any non-paid spin
	/// and the base weights on paid spins.
	/// </summary>
	private JackpotSymbolData GetRandomJpSymbolPrize(bool show) {
		bool bonusSpin = _model._spinType != SlotMachineModel.SpinType.Paid;

		WeightedItems<int> respinWeights = null;
		if (show) {
			respinWeights = _prizeShow;
		} else {
			if (bonusSpin) {
				respinWeights = _prizeBonus;
			} else {
				respinWeights = _prizeBase;
			}
		}

		int index = respinWeights.GetRandomItem();
		return new JackpotSymbolData(_prizeTypes[index], _prizeValues[index], (byte)index, 255);
	}

	/// <summary>
	/// Force Grand sets _forceJackpot, and both other buttons force a spin that ends with respins.
	/// Key Win also requests a full board.
	/// </summary>
	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons) {
		buttons.Add(debug.AddButton("Force Grand", () => { _forceJackpot = true; } ));
		buttons.Add(debug.AddButton("Respins", () => {
			h.ForceCustom(() => _respinResults != null && _respinResults.Count > 0);
		}, true));

		buttons.Add(debug.AddButton("Key Win", () => {
			_forceFullBoardJackpot = true;

			// Key Win turns server spins off so local generation can force the board.
			// OnEndOfSpinSequenceDone turns them back on once and unsubscribes itself.
			if (ServerSpinsManager.UseServerSpins) {
				ServerSpinsManager._useServerSpinsOverride = false;
				SlotMachine.instance.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
			}
			h.ForceCustom(() => _respinResults != null && _respinResults.Count > 0);
		}, true));
	}

	private void OnEndOfSpinSequenceDone() {
		ServerSpinsManager._useServerSpinsOverride = true;
		SlotMachine.instance.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
	}

	/// <summary>
	/// Each table line must have every expected tab column. Unknown prize names and non-numeric
	/// weights make the parse throw.
	/// </summary>
	private void ParseConfigs() {
		_prizeBase = new WeightedItems<int>("Base Game");
		_prizeBonus = new WeightedItems<int>("Bonus");
		_prizeShow = new WeightedItems<int>("Show");
		string[] splitData = _prizeData.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
		_prizeTypes = new JpSymbolPrizeType[splitData.Length];
		_prizeValues = new int[splitData.Length];
		for (int i = 0; i < splitData.Length; i++) {
			string[] data = splitData[i].Split(HelperMethods.SPLIT_TAB);
			int value = 0;
			string valueStr = data[0];
			// An integer first column gives CoinValue with that value. A named jackpot keeps value
			// 0 and relies on _jackpotBaseAmounts.
			if (Int32.TryParse(valueStr, out value)) {
				_prizeTypes[i] = JpSymbolPrizeType.CoinValue;
			} else {
				_prizeTypes[i] = (JpSymbolPrizeType)Enum.Parse(typeof(JpSymbolPrizeType), valueStr);
			}
			_prizeValues[i] = value;
			_prizeBase.Add(i, Int32.Parse(data[1]));
			_prizeBonus.Add(i, Int32.Parse(data[2]));
			_prizeShow.Add(i, Int32.Parse(data[3]));
		}

		splitData = _jackpotBase.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
		_jackpotBaseAmounts = new Dictionary<JpSymbolPrizeType, double>();
		for (int i = 0; i < splitData.Length; i++) {
			_jackpotBaseAmounts.Add((JpSymbolPrizeType)i, Double.Parse(splitData[i], System.Globalization.CultureInfo.InvariantCulture));
		}

		splitData = _respinData.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
		_respinWeights = new WeightedItems<int>[splitData.Length];
		for (int i = 0; i < splitData.Length; i++) {
			string[] data = splitData[i].Split(HelperMethods.SPLIT_TAB);
			// The table name shows the starting jackpot count that the row serves.
			_respinWeights[i] = new WeightedItems<int>("Respin " + (i + _respinTriggerAmount));
			for (int j = 0; j < data.Length; j++) {
				_respinWeights[i].Add(j, Int32.Parse(data[j]));
			}
		}

		splitData = _respinDataBonus.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
		_respinWeightsBonus = new WeightedItems<int>[splitData.Length];
		for (int i = 0; i < splitData.Length; i++) {
			string[] data = splitData[i].Split(HelperMethods.SPLIT_TAB);
			_respinWeightsBonus[i] = new WeightedItems<int>("Respin " + i);
			for (int j = 0; j < data.Length; j++) {
				_respinWeightsBonus[i].Add(j, Int32.Parse(data[j]));
			}
		}
	}
}
