/*
 * Drives a hold-and-respin jackpot feature on top of the reel respin base. Init hooks model
 * events, and board generation then fills cells with jackpot symbols and respin counts. Before
 * payline evaluation it prices jackpot scatters and rolls wild multipliers, and after evaluation
 * it tags the summary. Per-cell prizes live in _finalBoardData, sized reels by max symbols per
 * reel; board generation writes it, while payout, post-processing and GetJpSymbolData read it. On
 * server spins the board, prizes and multipliers come from the current server spin instead of the
 * weighted tables that ParseConfigs builds from the inspector text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;

public class DragonsPearlMechanic : SingleSymbolReelRespinsBase
{
	public enum JpSymbolPrizeType
	{
		None,
		CoinValue,
		Mini,
		Major,
		Mega,
		Grand
	}

	/// <summary>
	/// Prize carried by one jackpot cell: a tier, a multiplier, a base value in hundredths of the
	/// bet, and the table indexes it was drawn from, where a multiplier index of 255 means no
	/// multiplier was drawn.
	/// </summary>
	public class JackpotSymbolData
	{
		public JpSymbolPrizeType _prizeType { get; private set; }

		public int _multiplier { get; private set; }

		private int _baseValue;

		public byte _prizeIndex { get; private set; }

		public byte _multiplierIndex { get; private set; }
		
		public JackpotSymbolData() {}

		public JackpotSymbolData(byte prizeIndex, byte multiplierIndex)
		{
			_prizeIndex = prizeIndex;
			_multiplierIndex = multiplierIndex;
		}
		
		/// <summary>
		/// Fixed tiers override the passed base value: Mini, Major, Mega and Grand take 500, 1000,
		/// 10000 and 100000 from GetValueForPrize, while CoinValue maps to 0 there and keeps the
		/// parsed value.
		/// </summary>
		public JackpotSymbolData(JpSymbolPrizeType prizeType, int multiplier, int baseValue, byte prizeIndex, byte multiplierIndex) :
			this(prizeIndex, multiplierIndex)
		{
			_prizeType = prizeType;
			_multiplier = multiplier;
			_baseValue = baseValue;
			var actualValue = GetValueForPrize(prizeType);
			if (actualValue > 0)
			{
				_baseValue = actualValue;
			}
		}

		/// <summary>
		/// Example: a Mini (500) with multiplier 3 at bet 2 gives 500 * 2 / 100 = 10, times 3 = 30.
		/// </summary>
		public double GetPrizeValue(double betAmount)
		{
			return GetBaseValue(betAmount) * _multiplier;
		}

		public double GetBaseValue(double betAmount)
		{
			return _baseValue * betAmount / 100.0;
		}
		
		public static int GetValueForPrize(JpSymbolPrizeType type)
		{
			if (type == JpSymbolPrizeType.Grand)
			{
				return 100000;
			}

			if (type == JpSymbolPrizeType.Mega)
			{
				return 10000;
			}

			if (type == JpSymbolPrizeType.Major)
			{
				return 1000;
			}

			if (type == JpSymbolPrizeType.Mini)
			{
				return 500;
			}

			return 0;
		}

		/// <summary>
		/// Same scaling as GetBaseValue but for a tier alone, so CoinValue and None yield 0.
		/// </summary>
		public static double GetPrizeValueForType(double betAmount, JpSymbolPrizeType type)
		{
			var baseValue = GetValueForPrize(type);
			return baseValue * betAmount / 100.0;
		}

		public override string ToString()
		{
			return string.Format("_prizeType({0}), _baseValue({1}), _multiplier({2})", _prizeType, _baseValue, _multiplier);
		}

		public string GetTestData()
		{
			return string.Format("{0}\n{1}\n{2}x\n", _prizeType, _baseValue, _multiplier);
		}
	}
	public const string RESPIN_BONUS_KEY = "RESPIN_BONUS";
	public const string WILD_MULTIPLIER_KEY = "WILD_MULTIPLIER";

	public TextAsset _jpSymbolData;

	[TextArea]
	public string _wildData;

	[TextArea]
	public string _prizeData;

	[TextArea]
	public string _multiplierData;

	[TextArea]
	public string _respinData;

	[TextArea]
	public string _respinDataBonus;
	
	[TextArea]
	public string _wildMultiplierData;

	/// <summary>
	/// Probabilities in 0..1 that a drawn prize gets a jackpot multiplier; the Show one is used for
	/// display-only draws, the Actual one for board prizes.
	/// </summary>
	public float _progMultiplierChanceActual;
	public float _progMultiplierChanceShow;
	
	private JpSymbolPrizeType[] _prizeTypes;
	private int[] _prizeValues;
	private WeightedItems<int> _prizeBaseNoMult;
	private WeightedItems<int> _prizeBaseMult;
	private WeightedItems<int> _prizeBonusNoMult;
	private WeightedItems<int> _prizeBonusMult;
	private WeightedItems<int> _prizeShow;
	private int[] _jpMultipliers;
	private WeightedItems<int> _jpMultiplierActual;
	private WeightedItems<int> _jpMultiplierShow;

	/// <summary>
	/// Respin growth tables: _respinWeights row i applies at i + 6 jackpot symbols,
	/// _respinWeightsBonus row i at i symbols; RespinRoll turns each draw into a new symbol total.
	/// </summary>
	private WeightedItems<int>[] _respinWeights;
	private WeightedItems<int>[] _respinWeightsBonus;
	
	private int[] _wildMultipliers;
	/// <summary>
	/// Keyed by payout thresholds (1, 3, 10, 20, 100000): the weight table and the chance of
	/// applying a wild multiplier when a spin pays less than that key.
	/// </summary>
	private Dictionary<int, WeightedItems<int>> _wildMultiplierWeights;
	private Dictionary<int, float> _wildMultiplierChance;
	private float _currentMultiplier;

	/// <summary>
	/// Growth per respin step, with 0 when a step added nothing; a non-empty list marks a spin with
	/// a respin sequence, which OnSpinReels reports as a bonus game.
	/// </summary>
	public List<int> _respinResults;
	/// <summary>
	/// Cells turned into jackpot symbols by respins, in the order they were added.
	/// </summary>
	public List<SymbolPosition> _respinPositions;
	/// <summary>
	/// For each non-jackpot cell during a respin feature, the index into the respin or special reel
	/// symbol list shown there.
	/// </summary>
	public Dictionary<SymbolPosition, int> _respinReelStripPositions;

	private bool _forceJackpot;
	private int _grandJackpotAmount;
	private bool _forceFullBoardJackpot;
	private int[] _forcedJackpotSelection;

	public JackpotSymbolData[][] _finalBoardData { get; private set; }

	/// <summary>
	/// _finalBoardData and _grandJackpotAmount are built before the handlers are attached, and
	/// ParseConfigs must fill the tables before the first board generation uses them.
	/// </summary>
	protected override void Init()
	{
		_triggered = false;
		var rc = SlotMachine.instance._themeConfig._reelsConfig;
		_finalBoardData = new JackpotSymbolData[rc._NumReels][];
		for (var i = 0; i < _finalBoardData.Length; i++)
		{
			_finalBoardData[i] = new JackpotSymbolData[rc._MaxSymbolsPerReel];
		}

		// Full-board count, e.g. 5 reels by 3 symbols gives 15.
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

	public override void Unload()
	{
		_model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
		_model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
		_model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
		_model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
		_model.OnEndOfSpin -= ModelOnEndOfSpin;
		_model.OnSpinReels -= OnSpinReels;
		OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
	}

	private void OnSpinReels()
	{
		if (_respinResults != null && _respinResults.Count > 0)
		{
			_model.OnBonusGamePlayed(true);
		}
	}

	private void OnBeforeFinalBoardGeneration()
	{
		// Switches the special reel set only when the requested mode changes, then records the
		// mode this spin's board actually uses.
		if (_usedBonusReels != _useBonusRespinReels)
		{
			_model._symbolCollectionManagerModel.UseSpecialReels(_useBonusRespinReels, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
		}
		_usedBonusReels = _useBonusRespinReels;
	}

	private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
	{
		// Server path: clears all per-spin state, then rebuilds it from the server spin and writes
		// symbols straight into the model's final board; the local board argument is left as
		// generated.
		if (ServerSpinsManager.UseServerSpins)
		{
			var spin = ServerSpinsManager.GetCurrentSpin();
			_respinResults = null;
			_respinPositions = null;
			_respinReelStripPositions = null;
			foreach (var row in _finalBoardData)
			{
				Array.Clear(row, 0, row.Length);
			}
			// Without expand reels the cleared state stands, so the spin has no respin feature and
			// every cell reads as empty.
			if (spin._expandReels != null && spin._expandReels.Length > 0)
			{
				_respinResults = spin._expandReels.Map(b => (int)b).ToList();
				_respinPositions = spin._changedSymbols != null ? spin._changedSymbols.Map(sp => new SymbolPosition(sp._reel, sp._position)).ToList() : new List<SymbolPosition>();
				_respinReelStripPositions = new Dictionary<SymbolPosition, int>();
				// Cells are read reel by reel, so cell (r, s) uses entry r * symbols-per-reel + s
				// of the server arrays.
				var index = 0;
				for (var r = 0; r < _finalBoardData.Length; r++)
				{
					for (var s = 0; s < _finalBoardData[r].Length; s++)
					{
						var prizeIndex = spin._prizeIndexes[index];
						var multiplierIndex = spin._bonusWheelSelections[index];
						index++;
						// A prize index of 255 marks a non-jackpot cell, and the second array then
						// holds a strip index into the respin or special reel symbols rather than
						// a multiplier index.
						if (prizeIndex == 255)
						{
							_finalBoardData[r][s] = null;
							_respinReelStripPositions.Add(new SymbolPosition(r, s), multiplierIndex);
							var reels = _model._symbolCollectionManagerModel.GetNamedReels(_usedBonusReels ? SlotMachineSpinResolverModel.NamedReelsType.special_reel : SlotMachineSpinResolverModel.NamedReelsType.respin_reel);
							var respinReelSymbols = reels._symbols[0];
							_model._symbolCollectionManagerModel._finalBoard[r][s]._symbolValue = respinReelSymbols[multiplierIndex];
						}
						else
						{
							var multiplier = 1;
							// An out-of-range index, including 255 for no multiplier, leaves the
							// multiplier at 1.
							if (multiplierIndex >= 0 && multiplierIndex < _jpMultipliers.Length)
							{
								multiplier = _jpMultipliers[multiplierIndex];
							}
							
							_finalBoardData[r][s] = new JackpotSymbolData(_prizeTypes[prizeIndex], multiplier, _prizeValues[prizeIndex], prizeIndex, multiplierIndex);
							_model._symbolCollectionManagerModel._finalBoard[r][s]._symbolValue = SymbolValue.Jackpot_Symbol;
						}
					}
				}
			}
			return;
		}
		// Local path: gather the jackpot symbols that landed on the generated board.
		var jpPositions = new HashSet<SymbolPosition>();
		for (var reelId = 0; reelId < board.Length; reelId++)
		{
			for (var position = 0; position < board[reelId].Length; position++)
			{
				if (board[reelId][position]._symbolValue == SymbolValue.Jackpot_Symbol)
				{
					jpPositions.Add(new SymbolPosition(reelId, position));
				}
			}
		}

		_respinResults = new List<int>();
		var numJpSymbols = jpPositions.Count;
		// The respin feature runs when bonus reels are used or at least six jackpot symbols land.
		if (_usedBonusReels || numJpSymbols >= 6)
		{
			// Three-strike counter: each roll that grows the count resets it to 3, so the sequence
			// ends after three rolls in a row add nothing. Example: with 6 symbols, a roll
			// returning 8 appends 2 and resets; three rolls returning 8 then append 0, 0, 0 and
			// stop.
			var roll = 3;
			while (roll > 0)
			{
				roll--;
				var numToAdd = RespinRoll(numJpSymbols, _usedBonusReels);
				// With the full-board force active, the final strike is redrawn until the count
				// changes, keeping the sequence going.
				if (numToAdd < _grandJackpotAmount && _forceFullBoardJackpot && roll == 0)
				{
					var r = 0;
					while (numToAdd == numJpSymbols)
					{
						r++;
						if (r > 100)
						{
							numToAdd += 1;
						}
						numToAdd = RespinRoll(numJpSymbols, _usedBonusReels);
					}
				}
				_respinResults.Add(numToAdd - numJpSymbols);
				if (numToAdd < numJpSymbols)
				{
					FC.Debug.LogError("this shouldn't be possible");
				}
				else if (numToAdd > numJpSymbols)
				{
					roll = 3;
					numJpSymbols = numToAdd;
				}
			}
		}

		// Places new jackpot symbols on random free cells in a 5 by 3 range until the board holds
		// the rolled total, so that total must not exceed the cells in that range.
		_respinPositions = new List<SymbolPosition>();
		while (numJpSymbols > jpPositions.Count)
		{
			var reelId = UnityEngine.Random.Range(0, 5);
			var pos = UnityEngine.Random.Range(0, 3);
			var sp = new SymbolPosition(reelId, pos);
			if (!jpPositions.Contains(sp))
			{
				jpPositions.Add(sp);
				_respinPositions.Add(sp);
			}
		}
		
		// Final pass: each jackpot cell gets a drawn prize; other cells get no prize and, during a
		// respin feature, a random non-jackpot symbol from the respin or special strip, with its
		// strip index recorded.
		_respinReelStripPositions = new Dictionary<SymbolPosition, int>();
		for (var reelId = 0; reelId < board.Length; reelId++)
		{
			for (var position = 0; position < board[reelId].Length; position++)
			{
				if (jpPositions.Contains(new SymbolPosition(reelId, position)))
				{
					_model._symbolCollectionManagerModel._finalBoard[reelId][position]._symbolValue = SymbolValue.Jackpot_Symbol;
					board[reelId][position]._symbolValue = SymbolValue.Jackpot_Symbol;
					_finalBoardData[reelId][position] = GetRandomJpSymbolPrize(false);
				}
				else
				{
					_finalBoardData[reelId][position] = null;
					if (_usedBonusReels || numJpSymbols >= 6)
					{
						var reels = _model._symbolCollectionManagerModel.GetNamedReels(_usedBonusReels ? SlotMachineSpinResolverModel.NamedReelsType.special_reel : SlotMachineSpinResolverModel.NamedReelsType.respin_reel);
						var respinReelSymbols = reels._symbols[0];
						var idx = -1;
						// Redraws until the symbol is not a jackpot, so the strip must hold at
						// least one other symbol.
						do
						{
							idx = UnityEngine.Random.Range(0, respinReelSymbols.Count);
						} while (respinReelSymbols[idx] == SymbolValue.Jackpot_Symbol);
						
						_model._symbolCollectionManagerModel._finalBoard[reelId][position]._symbolValue = respinReelSymbols[idx];
						board[reelId][position]._symbolValue = respinReelSymbols[idx];
						_respinReelStripPositions.Add(new SymbolPosition(reelId, position), idx);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A jackpot scatter pays the sum of its cells' prizes at bet 1, e.g. a Mini x1 (5) plus a 250
	/// coin x2 (5) gives 10, and no wild multiplier is rolled; otherwise a wild multiplier may be
	/// applied to qualifying lines.
	/// </summary>
	public void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board,
		SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
	{
		var hasJackpotScatter = false;
		_currentMultiplier = 1;
		foreach (var paylineResult in rawSpinResults._scatter)
		{
			if (paylineResult._symbol == SymbolValue.Jackpot_Symbol)
			{
				hasJackpotScatter = true;
				double prize = 0;
				for (var x = 0; x < paylineResult._reelPositions.Length; x++)
				{
					var reelId = paylineResult._reelPositions[x];
					var position = paylineResult._symbolPositions[x];
					var data = _finalBoardData[reelId][position];
					if (data == null)
					{
						FC.Debug.LogError($"final board/payline mismatch, null data at ({reelId}, {position})");
					}
					else
					{
						prize += data.GetPrizeValue(1);
					}
				}
				paylineResult._payOutUnsafe = prize;
				// Only the first jackpot scatter result is priced.
				break;
			}
		}

		if (!hasJackpotScatter)
		{
			// The summed payout of the best lines picks the threshold band for the multiplier
			// roll.
			var paylines = _model._spinResolver.SelectBestPaylines(rawSpinResults._paylines);
			double totalPayout = 0;
			foreach (var payline in paylines)
			{
				totalPayout += payline._payOut;
			}

			if (ServerSpinsManager.UseServerSpins)
			{
				// Server spins carry the wild multiplier in the _newlyLockedReel field.
				_currentMultiplier = ServerSpinsManager.GetCurrentSpin()._newlyLockedReel;
			}
			else
			{
				WeightedItems<int> multiplierWeights = null;
				// Stops at the first key, in enumeration order, that exceeds the payout. Free
				// spins always take that band's weights, and other spins only when the band's
				// chance beats a random value. With insertion order, a payout of 5 lands on key 10
				// and applies 35% of the time on paid spins; a zero payout lands on key 1, whose 0
				// chance never passes.
				foreach (var kvp in _wildMultiplierChance)
				{
					if (totalPayout < kvp.Key)
					{
						if (_model._spinType == SlotMachineModel.SpinType.FreeSpin || kvp.Value > UnityEngine.Random.value)
						{
							multiplierWeights = _wildMultiplierWeights[kvp.Key];
						}

						break;
					}
				}

				_currentMultiplier = 1;
				if (multiplierWeights != null)
				{
					_currentMultiplier = _wildMultipliers[multiplierWeights.GetRandomItem()];
				}
			}

			// The multiplier scales only lines that pay and use a Hi_Wild substitution; if none
			// qualify it falls back to 1 so nothing is reported.
			if (_currentMultiplier > 1)
			{
				var applied = false;
				foreach (var payline in rawSpinResults._paylines)
				{
					foreach (var paylineResult in payline)
					{
						if (paylineResult._payOut > 0 && paylineResult.NumActiveSubstitutions(SymbolValue.Hi_Wild) > 0)
						{
							paylineResult._multiplier = (int) _currentMultiplier;
							paylineResult._payOutUnsafe *= _currentMultiplier;
							applied = true;
						}
					}
				}

				if (!applied)
				{
					_currentMultiplier = 1;
				}
			}
		}
	}
	private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
	{
		// Three or more free-spin scatters award _freeSpinsAmount in simulators and during free
		// spins, otherwise a single spin.
		if (summary._freeSpinsPaylines.Count > 0 && summary._freeSpinsPaylines[0]._count >= 3)
		{
			if (SlotMachine.instance._simulatorAnyRunning || 
			    SlotMachine.instance._gameplaySimulator || _model._spinType == SlotMachineModel.SpinType.FreeSpin)
			{
				summary._freeSpins = _freeSpinsAmount;
			}
			else
			{
				summary._freeSpins = 1;
			}
		}

		if (_currentMultiplier > 1)
		{
			summary.SetMechanicData(WILD_MULTIPLIER_KEY, _currentMultiplier);
		}

		// Counts prized cells per reel, stopping each reel at its first empty cell, so 15 is
		// reached only when all cells of a 5 by 3 board hold prizes.
		var total = 0;
		for (var i = 0; i < _finalBoardData.Length; i++)
		{
			for (var j = 0; j < _finalBoardData[i].Length; j++)
			{
				if (_finalBoardData[i][j] != null)
				{
					total++;
				}
				else
				{
					break;
				}
			}
		}

		// DP_JACKPOT is set for a full board, or for 6 or more counted cells when Force Grand is
		// active.
		if ((_forceJackpot && total >= 6) || total == 15)
		{
			summary.SetMechanicData("DP_JACKPOT", true);
		}

		if (_usedBonusReels)
		{
			// Boards from bonus reels are flagged to skip board verification.
			summary.SetMechanicData("SKIP_BOARD_VERIFY", true);
		}
	}

	/// <summary>
	/// Clears the bonus reel request every spin, but keeps the force flags until a spin actually
	/// flags DP_JACKPOT.
	/// </summary>
	private void ModelOnEndOfSpin()
	{
		_useBonusRespinReels = false;
		_forcedJackpotSelection = null;
		if (_model._currentSpinResultSummary.GetMechanicData<bool>("DP_JACKPOT"))
		{
			_forceJackpot = false;
			_forceFullBoardJackpot = false;
		}
	}

	/// <summary>
	/// Returns the stored prize for the cell; for an out-of-range position or an empty cell it
	/// draws a fresh display prize, so repeated calls differ. reelId must be a valid reel index.
	/// </summary>
	public JackpotSymbolData GetJpSymbolData(int reelId, int symbolPos)
	{
		if (symbolPos >= 0 && symbolPos < _finalBoardData[reelId].Length)
		{
			var data = _finalBoardData[reelId][symbolPos];
			if (data != null)
			{
				return data;
			}
		}

		return GetRandomJpSymbolPrize(true);
	}

	/// <summary>
	/// Draws a multiplier first, then picks the prize table: show draws use _prizeShow, non-paid
	/// spins the bonus tables and paid spins the base tables, with the No Mult variant when the
	/// multiplier is 1.
	/// </summary>
	private JackpotSymbolData GetRandomJpSymbolPrize(bool show)
	{
		var chance = show ? _progMultiplierChanceShow : _progMultiplierChanceActual;
		var jpMultiplier = 1;
		// 255 is the no-multiplier marker, matching the server encoding read in
		// OnAfterBoardGeneration.
		byte jpMultiplierIndex = 255;
		if (chance >= UnityEngine.Random.value)
		{
			var weightedItem = show ? _jpMultiplierShow : _jpMultiplierActual;
			jpMultiplierIndex = (byte)weightedItem.GetRandomItem();
			jpMultiplier = _jpMultipliers[jpMultiplierIndex];
		}
		
		var base1 = _model._spinType != SlotMachineModel.SpinType.Paid;
		WeightedItems<int> weights = null;
		if (show)
		{
			weights = _prizeShow;
		}
		else if (base1)
		{
			weights = jpMultiplier == 1 ? _prizeBonusNoMult : _prizeBonusMult;
		}
		else
		{
			weights = jpMultiplier == 1 ? _prizeBaseNoMult : _prizeBaseMult;
		}

		var randomItem = weights.GetRandomItem();
		return new JackpotSymbolData(_prizeTypes[randomItem], jpMultiplier, _prizeValues[randomItem], (byte)randomItem, jpMultiplierIndex);
	}

	/// <summary>
	/// Returns the new jackpot total, so the current count must have a table row. Bonus rows are
	/// indexed by the count and return the total directly; base rows start at 6 symbols and add 6
	/// to the drawn index, e.g. 7 symbols uses row 1 and a drawn 3 means 9.
	/// </summary>
	private int RespinRoll(int prevNumJpSymbols, bool bonus)
	{
		if (bonus)
		{
			var id = prevNumJpSymbols;
			var weights = _respinWeightsBonus[id];
			return weights.GetRandomItem();
		}
		else
		{
			var id = prevNumJpSymbols - 6;
			var weights = _respinWeights[id];
			return weights.GetRandomItem() + 6;
		}
	}

	/// <summary>
	/// Force Grand flags DP_JACKPOT at 6 or more symbols. Jackpot 6+ (on server spins) and Key Win
	/// ask the handler for a spin with a respin sequence, and Key Win also forces the full-board
	/// path locally by disabling server spins until the spin sequence ends.
	/// </summary>
	public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
	{
		buttons.Add(debug.AddButton("Force Grand", () =>
		{
			_forceJackpot = true;
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
		buttons.Add(debug.AddButton("Jackpot 6+", () =>
		{
			if (ServerSpinsManager.UseServerSpins)
			{
				h.ForceCustom(() => _respinResults != null && _respinResults.Count > 0, false);
			}
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
		buttons.Add(debug.AddButton("Key Win", () =>
		{
			_forceFullBoardJackpot = true;
			if (ServerSpinsManager.UseServerSpins)
			{
				ServerSpinsManager._useServerSpinsOverride = false;
				SlotMachine.instance.OnEndOfSpinSequenceDone += OnEndOfSpinSequenceDone;
			}
			
			h.ForceCustom(() => _respinResults != null && _respinResults.Count > 0, false);
		}, true, OptionsScreenDebugButtons.Visiblity.Both));
	}

	/// <summary>
	/// Restores server spins and detaches itself, so it runs once per Key Win press.
	/// </summary>
	private void OnEndOfSpinSequenceDone()
	{
		ServerSpinsManager._useServerSpinsOverride = true;
		SlotMachine.instance.OnEndOfSpinSequenceDone -= OnEndOfSpinSequenceDone;
	}
	
	/// <summary>
	/// Builds every weighted table from tab-separated inspector text, one row per line with blank
	/// lines dropped; a malformed number throws from int.Parse.
	/// </summary>
	private void ParseConfigs()
	{
        _prizeBaseNoMult = new WeightedItems<int>("BG No Mult");
        _prizeBaseMult = new WeightedItems<int>("BG Mult");
        _prizeBonusNoMult = new WeightedItems<int>("Bonus No Mult");
        _prizeBonusMult = new WeightedItems<int>("Bonus Mult");
        _prizeShow = new WeightedItems<int>("Show");
        _jpMultiplierActual = new WeightedItems<int>("Actual");
        _jpMultiplierShow = new WeightedItems<int>("Show");
        
		// Prize rows: a coin value or a JpSymbolPrizeType name, then weights for base no-mult,
		// base mult, bonus no-mult, bonus mult and show; the row index is the prize index.
		var split = _prizeData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		_prizeTypes = new JpSymbolPrizeType[split.Length];
		_prizeValues = new int[split.Length];
		for (int i = 0; i < split.Length; i++)
		{
			var args = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
			// x first indexes args, then receives the TryParse result: "250" stores 250 as a
			// CoinValue, while a name such as "Grand" leaves x at 0 and the constructor later
			// substitutes the tier value.
			int x = 0;
            var arg = args[x++];
            if (int.TryParse(arg, out x))
            {
            	_prizeTypes[i] = JpSymbolPrizeType.CoinValue;
            }
            else
            {
            	_prizeTypes[i] = (JpSymbolPrizeType) Enum.Parse(typeof(JpSymbolPrizeType), arg);
            }

            _prizeValues[i] = x;
            _prizeBaseNoMult.Add(i, int.Parse(args[1]));
            _prizeBaseMult.Add(i, int.Parse(args[2]));
            _prizeBonusNoMult.Add(i, int.Parse(args[3]));
            _prizeBonusMult.Add(i, int.Parse(args[4]));
            _prizeShow.Add(i, int.Parse(args[5]));
		}
		
		// Multiplier rows: the multiplier value, its actual weight and its show weight.
		split = _multiplierData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		_jpMultipliers = new int[split.Length];
		for (int i = 0; i < split.Length; i++)
		{
			var args = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
			_jpMultipliers[i] = int.Parse(args[0]);
			_jpMultiplierActual.Add(i, int.Parse(args[1]));
			_jpMultiplierShow.Add(i, int.Parse(args[2]));
		}
		
		// Base respin rows: row i applies at i + 6 symbols, and column j weights a new total of j
		// + 6.
		split = _respinData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		_respinWeights = new WeightedItems<int>[split.Length];
		for (int i = 0; i < split.Length; i++)
		{
			var args = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
			_respinWeights[i] = new WeightedItems<int>("Respin " + (i + 6));
			for (var j = 0; j < args.Length; j++)
			{
				_respinWeights[i].Add(j, int.Parse(args[j]));
			}
		}
		
		// Bonus respin rows: row i applies at i symbols, and column j weights a new total of j.
		split = _respinDataBonus.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		_respinWeightsBonus = new WeightedItems<int>[split.Length];
		for (int i = 0; i < split.Length; i++)
		{
			var args = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
			_respinWeightsBonus[i] = new WeightedItems<int>("Respin " + i);
			for (var j = 0; j < args.Length; j++)
			{
				_respinWeightsBonus[i].Add(j, int.Parse(args[j]));
			}
		}
		
		// Threshold bands for the wild multiplier, each with its chance of applying on a paid
		// spin.
		_wildMultiplierChance = new Dictionary<int, float>();
		int[] keys = {1, 3, 10, 20, 100000};
		_wildMultiplierChance.Add(keys[0], 0f);
		_wildMultiplierChance.Add(keys[1], .35f);
		_wildMultiplierChance.Add(keys[2], .35f);
		_wildMultiplierChance.Add(keys[3], .1f);
		_wildMultiplierChance.Add(keys[4], .05f);
		split = _wildMultiplierData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
		_wildMultipliers = new int[split.Length];
		_wildMultiplierWeights = new Dictionary<int, WeightedItems<int>>();
		foreach (var i in keys)
		{
			_wildMultiplierWeights.Add(i, new WeightedItems<int>(i + "x"));
		}
		// Wild multiplier rows: the multiplier value, then one weight per threshold key in the
		// order of keys above.
		for (int i = 0; i < split.Length; i++)
		{
			var args = split[i].Split(HelperMethods.SPLIT_TAB, StringSplitOptions.None);
			var j = 0;
			_wildMultipliers[i] = int.Parse(args[j++]);
			foreach (var key in keys)
			{
				_wildMultiplierWeights[key].Add(i, int.Parse(args[j++]));
			}
		}
	}
}
