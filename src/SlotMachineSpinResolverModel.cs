using System;
using System.Collections.Generic;

/// <summary>
/// Evaluates a spin's board against the theme's paytable: wins along the paylines, ways to pay,
/// island pays and scatters. LoadDataNew reads the theme's tuning text, whose sections are
/// [paytable], [groups], [paylines], [substitutions], [scatters] and one section a reel set named
/// after NamedReelsType (base_reel, free_reel, special_reel, ...). Results are built while
/// _isProcessingResults is set; mechanics change them through OnBeforeDetermineBestResultOnPayline
/// and OnProcessPayout before the best result of each payline is chosen.
/// </summary>
public class SlotMachineSpinResolverModel
{
	public enum NamedReelsType
	{
		reel,
		base_reel,
		free_reel,
		special_reel,
		special_reel_2,
		special_reel_3,
		special_reel_4,
		respin_reel,
		jackpot_replace_grand,
	}

	/// <summary>
	/// One reel set of the tuning: a strip of symbols per reel, with a weight per strip position
	/// (1000 is neutral).
	/// </summary>
	public class NamedReels
	{
		public NamedReelsType _name;
		public List<List<SymbolValue>> _reelsOrder = new List<List<SymbolValue>>();
		public List<List<int>> _reelsWeights = new List<List<int>>();
		public List<BigSymbolData> _bigSymbols = new List<BigSymbolData>();
		public List<int> _bigSymbolsWeights = new List<int>();
	}

	/// <summary>
	/// Every result found before the best one of each payline is chosen: one list a payline (or a
	/// way / island), and the scatter results.
	/// </summary>
	public class RawSpinResults
	{
		public List<List<PaylineResult>> _paylines = new List<List<PaylineResult>>();
		public List<PaylineResult> _scatter = new List<PaylineResult>();
	}

	/// <summary>
	/// The symbols of one payline (or of one way or island win) as they are evaluated. _symbols
	/// holds what was matched, _originalSymbols what landed; they differ where a substitute stood
	/// in for the symbol of the win.
	/// </summary>
	public class ProcessPaylineData
	{
		public int _paylineId;
		public SymbolValue[] _symbols;
		public SymbolValue[] _originalSymbols;
		public int[] _positions;
		public int[] _reels;
		public SlotMachineSpinResolver.PaylineResultAlgorithm _algo;
		public List<PaylineResult> _results;

		public ProcessPaylineData(int paylineId, SymbolValue[] symbols, int[] reels, int[] positions)
		{
			_paylineId = paylineId;
			_symbols = symbols;
			_originalSymbols = symbols;
			_reels = reels;
			_positions = positions;
			_algo = SlotMachineSpinResolver.PaylineResultAlgorithm.Direct;
			_results = new List<PaylineResult>();
		}

		public ProcessPaylineData(ProcessPaylineData data, CustomCombinationPayouts.MatchResult result)
			: this(data, result._replacedSymbols, result._didSubstitution)
		{
		}

		public ProcessPaylineData(ProcessPaylineData data, SymbolValue[] matchedSymbols, bool didSubstitution)
		{
			_paylineId = data._paylineId;
			_symbols = matchedSymbols;
			_originalSymbols = data._originalSymbols;
			_reels = data._reels;
			_positions = data._positions;
			_algo = didSubstitution ? SlotMachineSpinResolver.PaylineResultAlgorithm.Substitution : data._algo;
			_results = data._results;
		}

		bool IsSubstitution(int index, SymbolValue symbol)
		{
			return _originalSymbols[index] == symbol && _symbols[index] != symbol;
		}

		public bool HasSymbolSubstitution(SymbolValue symbol)
		{
			for (int i = 0; i < _symbols.Length; i++)
			{
				if (IsSubstitution(i, symbol))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Counts the places where symbol stood in for another on the first count reels.
		/// </summary>
		public int NumSubstitutionsOnLeft(SymbolValue symbol, int count)
		{
			int substitutions = 0;
			for (int i = 0; i < _symbols.Length; i++)
			{
				if (_reels[i] < count && IsSubstitution(i, symbol))
				{
					substitutions++;
				}
			}
			return substitutions;
		}

		public int NumSubstitutionsOnAny(SymbolValue symbol, List<SymbolPosition> positions)
		{
			int substitutions = 0;
			for (int i = 0; i < _symbols.Length; i++)
			{
				if (IsSubstitution(i, symbol) && positions.Exists(p => p._reel == _reels[i] && p._position == _positions[i]))
				{
					substitutions++;
				}
			}
			return substitutions;
		}

		public int NumActiveSubstitutions(PaylineResult result, SymbolValue symbol)
		{
			return result._isScatterOnPayline ? NumSubstitutionsOnAny(symbol, result._realSymbolPositions) : NumSubstitutionsOnLeft(symbol, result._count);
		}
	}

	/// <summary>
	/// A substitute symbol (a wild): it stands for every symbol but those in _except, on the reels
	/// in _reels (every reel when null).
	/// </summary>
	public class SubstitutionInfo
	{
		public SymbolValue _symbol;
		public HashSet<SymbolValue> _except = new HashSet<SymbolValue>();
		public List<int> _reels;
	}

	public class SubstitutionData
	{
		public List<SubstitutionInfo> _symbols = new List<SubstitutionInfo>();

		public void Add(SubstitutionInfo info)
		{
			_symbols.Add(info);
		}
	}

	/// <summary>
	/// A symbol that pays anywhere on the board: from _numRequiredForPayout of them it is a scatter
	/// result, from _numRequiredForFeature it also awards its feature (free spins, bonus game).
	/// </summary>
	public class ScatterMatchInfo
	{
		public SymbolValue _symbol;
		public int _numRequiredForPayout = 3;
		public int _numRequiredForFeature = 3;

		public void SetNumRequired(int forPayout, int forFeature)
		{
			_numRequiredForPayout = forPayout;
			_numRequiredForFeature = forFeature;
		}
	}

	public class ScatterMatchData
	{
		public List<ScatterMatchInfo> _symbols = new List<ScatterMatchInfo>();

		/// <summary>
		/// One entry a symbol: an entry for a symbol already listed replaces it.
		/// </summary>
		public void Add(ScatterMatchInfo info)
		{
			_symbols.RemoveAll(a => a._symbol == info._symbol);
			_symbols.Add(info);
		}

		public ScatterMatchInfo GetInfo(SymbolValue symbol)
		{
			return _symbols.Find(a => a._symbol == symbol);
		}
	}

	private static readonly char[] SPLIT_LINES = { '\r', '\n' };
	private static readonly char[] SPLIT_CELLS = { '\t', ' ' };
	private const int NEUTRAL_WEIGHT = 1000;

	public PayoutTable _payoutTable = new PayoutTable();
	/// <summary>
	/// The count that line payouts are divided by: the paylines, or the ways of the reel layout in
	/// ways-to-pay and island-pays themes.
	/// </summary>
	public int _numPayLines;
	/// <summary>
	/// Each payline holds the row it crosses on each reel.
	/// </summary>
	public List<int[]> _payLines = new List<int[]>();
	public NamedReels _reelsNormal;
	public NamedReels _reelsFreeSpins;
	public List<NamedReels> _namedReels = new List<NamedReels>();
	public SubstitutionData _substitutionData = new SubstitutionData();
	public ScatterMatchData _scatterMatchData = new ScatterMatchData();
	public bool _isProcessingResults { get; private set; }

	private Brain _brain;

	public SlotMachineSpinResolverModel(Brain brain)
	{
		this._brain = brain;
	}

	private SlotMachineModel _model
	{
		get { return this._brain._slotMachineModel; }
	}

	#region Tuning data

	public void LoadDataNew(SlotMachineThemeConfig themeConfig)
	{
		this._payoutTable = new PayoutTable();
		this._payLines = new List<int[]>();
		this._reelsNormal = null;
		this._reelsFreeSpins = null;
		this._namedReels = new List<NamedReels>();
		this._substitutionData = new SubstitutionData();
		this._scatterMatchData = new ScatterMatchData();

		if (themeConfig._tuningConfig == null)
		{
			FC.Debug.LogError("No tuning data for theme " + themeConfig._id);
		}
		else
		{
			this.ParseTuning(themeConfig._tuningConfig.text);
		}
		if (this._reelsNormal == null)
		{
			FC.Debug.LogError("No base_reel in the tuning data of theme " + themeConfig._id);
		}

		if (themeConfig._use1024Paylines || themeConfig._useIslandPays)
		{
			this._numPayLines = themeConfig._reelsConfig._WaysToPayLineCount;
		}
		else
		{
			this._numPayLines = this._payLines.Count;
		}
	}

	void ParseTuning(string text)
	{
		Dictionary<string, List<SymbolValue>> groups = new Dictionary<string, List<SymbolValue>>();
		string section = string.Empty;
		NamedReels reels = null;
		foreach (string rawLine in text.Split(SPLIT_LINES, StringSplitOptions.RemoveEmptyEntries))
		{
			string line = rawLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}
			if (line.StartsWith("[") && line.EndsWith("]"))
			{
				section = line.Substring(1, line.Length - 2).Trim();
				reels = null;
				continue;
			}

			string[] cells = line.Split(SPLIT_CELLS, StringSplitOptions.RemoveEmptyEntries);
			switch (section)
			{
				case "paytable":
					this.ParsePayout(cells, groups);
					break;
				case "groups":
					groups[cells[0]] = ParseSymbols(cells, 1, cells.Length);
					break;
				case "paylines":
					this._payLines.Add(Array.ConvertAll(cells, int.Parse));
					break;
				case "substitutions":
					this._substitutionData.Add(ParseSubstitution(cells));
					break;
				case "scatters":
					ScatterMatchInfo info = new ScatterMatchInfo();
					info._symbol = StringToSymbolValue(cells[0]);
					int forPayout = int.Parse(cells[1]);
					info.SetNumRequired(forPayout, cells.Length > 2 ? int.Parse(cells[2]) : forPayout);
					this._scatterMatchData.Add(info);
					break;
				default:
					if (reels == null)
					{
						reels = this.AddReels(section);
					}
					if (reels != null)
					{
						ParseReelStrip(reels, cells);
					}
					break;
			}
		}
	}

	/// <summary>
	/// "Symbol [OnLeft|OnAny] payout-for-1 payout-for-2 ...": the name is a symbol or a group of
	/// the [groups] section.
	/// </summary>
	void ParsePayout(string[] cells, Dictionary<string, List<SymbolValue>> groups)
	{
		PayoutTable.Entry entry = new PayoutTable.Entry();
		List<SymbolValue> group;
		if (groups.TryGetValue(cells[0], out group))
		{
			entry._source = PayoutTable.Source.CreateGroup(cells[0], group);
		}
		else
		{
			entry._source = PayoutTable.Source.CreateSymbol(StringToSymbolValue(cells[0]));
		}

		int first = 1;
		PayoutTable.DetectionMode mode;
		if (cells.Length > 1 && char.IsLetter(cells[1][0]) && Enum.TryParse(cells[1], true, out mode))
		{
			entry._detectionMode = mode;
			first = 2;
		}
		entry._payouts = new CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[cells.Length - first];
		for (int i = first; i < cells.Length; i++)
		{
			entry._payouts[i - first] = double.Parse(cells[i], System.Globalization.CultureInfo.InvariantCulture);
		}
		this._payoutTable._payOuts.Add(entry);
	}

	/// <summary>
	/// "Symbol [except Symbol ...] [reels 0 1 ...]".
	/// </summary>
	static SubstitutionInfo ParseSubstitution(string[] cells)
	{
		SubstitutionInfo info = new SubstitutionInfo();
		info._symbol = StringToSymbolValue(cells[0]);
		string key = string.Empty;
		for (int i = 1; i < cells.Length; i++)
		{
			if (cells[i] == "except" || cells[i] == "reels")
			{
				key = cells[i];
				if (key == "reels")
				{
					info._reels = new List<int>();
				}
			}
			else if (key == "except")
			{
				info._except.Add(StringToSymbolValue(cells[i]));
			}
			else if (key == "reels")
			{
				info._reels.Add(int.Parse(cells[i]));
			}
		}
		return info;
	}

	NamedReels AddReels(string name)
	{
		NamedReelsType type;
		if (!Enum.TryParse(name, out type))
		{
			FC.Debug.LogError("Unknown section in tuning data: " + name);
			return null;
		}

		NamedReels reels = new NamedReels();
		reels._name = type;
		if (type == NamedReelsType.base_reel)
		{
			this._reelsNormal = reels;
		}
		else if (type == NamedReelsType.free_reel)
		{
			this._reelsFreeSpins = reels;
		}
		else
		{
			this._namedReels.Add(reels);
		}
		return reels;
	}

	/// <summary>
	/// One line is the strip of one reel, top to bottom: "Symbol" or "Symbol:weight".
	/// </summary>
	static void ParseReelStrip(NamedReels reels, string[] cells)
	{
		List<SymbolValue> strip = new List<SymbolValue>();
		List<int> weights = new List<int>();
		for (int i = 0; i < cells.Length; i++)
		{
			string[] symbolAndWeight = cells[i].Split(':');
			strip.Add(StringToSymbolValue(symbolAndWeight[0]));
			weights.Add(symbolAndWeight.Length > 1 ? int.Parse(symbolAndWeight[1]) : NEUTRAL_WEIGHT);
		}
		reels._reelsOrder.Add(strip);
		reels._reelsWeights.Add(weights);
	}

	static List<SymbolValue> ParseSymbols(string[] cells, int from, int to)
	{
		List<SymbolValue> symbols = new List<SymbolValue>();
		for (int i = from; i < to; i++)
		{
			symbols.Add(StringToSymbolValue(cells[i]));
		}
		return symbols;
	}

	/// <summary>
	/// A SymbolValue name (any case), or "SP" and a number for Hi_Special1, Hi_Special2, ...
	/// Anything else gives None.
	/// </summary>
	public static SymbolValue StringToSymbolValue(string value)
	{
		string name = value.Trim();
		SymbolValue result;
		if (Enum.TryParse(name, true, out result) && !char.IsDigit(name[0]))
		{
			return result;
		}
		int special;
		if (name.StartsWith("SP", StringComparison.OrdinalIgnoreCase) && int.TryParse(name.Substring(2), out special)
			&& Enum.TryParse("Hi_Special" + special, out result))
		{
			return result;
		}
		FC.Debug.LogError("Unknown symbol: " + value);
		return SymbolValue.None;
	}

	#endregion

	#region Board helpers

	public static List<SymbolPosition> GetSymbolPositions(SymbolValue symbol, SymbolSpriteData[][] board)
	{
		List<SymbolPosition> positions = new List<SymbolPosition>();
		for (int reel = 0; reel < board.Length; reel++)
		{
			positions.AddRange(GetSymbolPositionsOnReel(symbol, board, reel));
		}
		return positions;
	}

	public static List<SymbolPosition> GetSymbolPositionsOnReel(SymbolValue symbol, SymbolSpriteData[][] board, int reelId)
	{
		List<SymbolPosition> positions = new List<SymbolPosition>();
		SymbolSpriteData[] reel = board[reelId];
		for (int pos = 0; pos < reel.Length; pos++)
		{
			if (reel[pos] != null && reel[pos]._symbolValue == symbol)
			{
				positions.Add(new SymbolPosition(reelId, pos));
			}
		}
		return positions;
	}

	public static int GetSymbolCountOnPositions(SymbolValue symbol, SymbolSpriteData[][] board, List<SymbolPosition> positions)
	{
		int count = 0;
		for (int i = 0; i < positions.Count; i++)
		{
			SymbolSpriteData data = board[positions[i]._reel][positions[i]._position];
			if (data != null && data._symbolValue == symbol)
			{
				count++;
			}
		}
		return count;
	}

	static SymbolValue SymbolAt(SymbolSpriteData[][] board, int reel, int pos)
	{
		if (reel < 0 || reel >= board.Length || pos < 0 || pos >= board[reel].Length || board[reel][pos] == null)
		{
			return SymbolValue.None;
		}
		return board[reel][pos]._symbolValue;
	}

	#endregion

	#region Matching

	/// <summary>
	/// True when symbol is a substitute that stands for target on that reel.
	/// </summary>
	public bool CanSubstitute(SymbolValue symbol, SymbolValue target, int reel)
	{
		if (symbol == target)
		{
			return false;
		}
		List<SubstitutionInfo> substitutions = this._substitutionData._symbols;
		for (int i = 0; i < substitutions.Count; i++)
		{
			SubstitutionInfo info = substitutions[i];
			if (info._symbol == symbol
				&& (info._except == null || !info._except.Contains(target))
				&& (info._reels == null || info._reels.Contains(reel)))
			{
				return true;
			}
		}
		return false;
	}

	static bool IsOwnSymbol(PayoutTable.Source source, SymbolValue symbol)
	{
		return source._type == PayoutTable.Source.Type.SymbolsGroup ? source._symbols.Contains(symbol) : source._symbol == symbol;
	}

	bool IsSubstituteFor(PayoutTable.Source source, SymbolValue symbol, int reel)
	{
		if (source._type == PayoutTable.Source.Type.SymbolsGroup)
		{
			return !source._symbols.Contains(symbol) && source._symbols.Exists(s => this.CanSubstitute(symbol, s, reel));
		}
		return this.CanSubstitute(symbol, source._symbol, reel);
	}

	/// <summary>
	/// Entries evaluated on paylines, ways and islands: symbols and groups, but not the symbols
	/// that pay as scatters, nor combinations (their mechanics match them in OnProcessPayout).
	/// </summary>
	bool IsLineEntry(PayoutTable.Entry entry)
	{
		switch (entry._source._type)
		{
			case PayoutTable.Source.Type.SymbolValue:
				return this._scatterMatchData.GetInfo(entry._source._symbol) == null;
			case PayoutTable.Source.Type.SymbolsGroup:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// A win of entry over the positions of data; matchedSymbols is data's symbols with each
	/// substitute replaced by the symbol it stood for. Null when the count pays nothing.
	/// </summary>
	PaylineResult CreateResult(PayoutTable.Entry entry, ProcessPaylineData data, SymbolValue[] matchedSymbols, bool didSubstitution, int count, int matchPositionStart, int numWays)
	{
		double payout = entry.GetPayout(count);
		if (payout <= 0)
		{
			return null;
		}
		bool isGroup = entry._source._type == PayoutTable.Source.Type.SymbolsGroup;
		PaylineResult result = new PaylineResult(this._model, PaylineResultMatchType.InARow, entry._source._symbol, count, isGroup, isGroup ? entry._source._name : string.Empty, matchPositionStart, numWays);
		// The entry's own payout, also where another entry of the symbol comes first in the table.
		result._match = PaylineResultMatchType.InARow;
		result._payOut = result.NormalizePayout(payout);
		result._showPayline = true;
		result._paylineId = data._paylineId;
		result._processPaylineData = new ProcessPaylineData(data, matchedSymbols, didSubstitution);
		return result;
	}

	/// <summary>
	/// Consecutive matches from the first reel; at least one of them is the entry's own symbol.
	/// </summary>
	PaylineResult MatchOnLeft(PayoutTable.Entry entry, ProcessPaylineData data)
	{
		SymbolValue[] matched = (SymbolValue[])data._symbols.Clone();
		bool ownSymbol = false;
		bool didSubstitution = false;
		int count = 0;
		for (int i = 0; i < data._symbols.Length; i++)
		{
			SymbolValue symbol = data._symbols[i];
			if (IsOwnSymbol(entry._source, symbol))
			{
				ownSymbol = true;
			}
			else if (this.IsSubstituteFor(entry._source, symbol, data._reels[i]))
			{
				matched[i] = entry._source._symbol;
				didSubstitution = true;
			}
			else
			{
				break;
			}
			count++;
		}
		if (!ownSymbol)
		{
			return null;
		}
		PaylineResult result = this.CreateResult(entry, data, matched, didSubstitution, count, 0, 1);
		if (result != null)
		{
			result._symbolPositions = data._positions;
		}
		return result;
	}

	/// <summary>
	/// Matches anywhere on the payline; the matching cells are the result's real positions.
	/// </summary>
	PaylineResult MatchOnAny(PayoutTable.Entry entry, ProcessPaylineData data)
	{
		SymbolValue[] matched = (SymbolValue[])data._symbols.Clone();
		List<SymbolPosition> positions = new List<SymbolPosition>();
		bool ownSymbol = false;
		bool didSubstitution = false;
		int start = -1;
		for (int i = 0; i < data._symbols.Length; i++)
		{
			SymbolValue symbol = data._symbols[i];
			if (IsOwnSymbol(entry._source, symbol))
			{
				ownSymbol = true;
			}
			else if (this.IsSubstituteFor(entry._source, symbol, data._reels[i]))
			{
				matched[i] = entry._source._symbol;
				didSubstitution = true;
			}
			else
			{
				continue;
			}
			if (start < 0)
			{
				start = i;
			}
			positions.Add(new SymbolPosition(data._reels[i], data._positions[i]));
		}
		if (!ownSymbol)
		{
			return null;
		}
		PaylineResult result = this.CreateResult(entry, data, matched, didSubstitution, positions.Count, start, 1);
		if (result != null)
		{
			result._symbolPositions = data._positions;
			result._realSymbolPositions = positions;
		}
		return result;
	}

	/// <summary>
	/// A win over a set of board cells (a way or an island), kept in reel order, as a line of its own.
	/// </summary>
	void AddBoardResult(RawSpinResults rawSpinResults, PayoutTable.Entry entry, SymbolSpriteData[][] board, List<List<SymbolPosition>> byReel, int count, int numWays)
	{
		List<SymbolPosition> cells = new List<SymbolPosition>();
		byReel.ForEach(cells.AddRange);
		SymbolValue[] symbols = new SymbolValue[cells.Count];
		SymbolValue[] matched = new SymbolValue[cells.Count];
		int[] reels = new int[cells.Count];
		int[] positions = new int[cells.Count];
		bool didSubstitution = false;
		for (int i = 0; i < cells.Count; i++)
		{
			reels[i] = cells[i]._reel;
			positions[i] = cells[i]._position;
			symbols[i] = SymbolAt(board, reels[i], positions[i]);
			matched[i] = symbols[i];
			if (!IsOwnSymbol(entry._source, symbols[i]))
			{
				matched[i] = entry._source._symbol;
				didSubstitution = true;
			}
		}

		ProcessPaylineData data = new ProcessPaylineData(rawSpinResults._paylines.Count, symbols, reels, positions);
		PaylineResult result = this.CreateResult(entry, data, matched, didSubstitution, count, 0, numWays);
		if (result != null)
		{
			result._positionsByReel = byReel;
			result.SetPositionsFromList(byReel);
			result._realSymbolPositions = cells;
			rawSpinResults._paylines.Add(new List<PaylineResult>() { result });
		}
	}

	/// <summary>
	/// One way of finding wins over the board, then the scatters; the best results are picked.
	/// </summary>
	List<PaylineResult> Resolve(SymbolSpriteData[][] board, Action<RawSpinResults> findWins)
	{
		this._isProcessingResults = true;
		try
		{
			RawSpinResults rawSpinResults = new RawSpinResults();
			findWins(rawSpinResults);
			this.ProcessScatters(board, rawSpinResults);
			return this.DetermineResults(board, rawSpinResults);
		}
		finally
		{
			this._isProcessingResults = false;
		}
	}

	void ProcessScatters(SymbolSpriteData[][] board, RawSpinResults rawSpinResults)
	{
		List<ScatterMatchInfo> infos = this._scatterMatchData._symbols;
		for (int i = 0; i < infos.Count; i++)
		{
			ScatterMatchInfo info = infos[i];
			List<SymbolPosition> positions = GetSymbolPositions(info._symbol, board);
			if (positions.Count == 0 || positions.Count < Math.Min(info._numRequiredForPayout, info._numRequiredForFeature))
			{
				continue;
			}
			PaylineResult result = new PaylineResult(this._model, PaylineResultMatchType.Scatter, info._symbol, positions.Count, false, string.Empty, 0, 1);
			result.SetPositionsFromList(positions);
			result._awardPayoutOnly = positions.Count < info._numRequiredForFeature;
			this.SetScatterPayout(result);
			rawSpinResults._scatter.Add(result);
		}
	}

	void SetScatterPayout(PaylineResult result)
	{
		PayoutTable.Entry entry = result._isGroupMatch ? this._payoutTable.GetPayoutForGroup(result._groupName) : this._payoutTable.GetPayout(result._symbol);
		result._payOut = entry != null ? result.NormalizePayout(entry.GetPayout(result._count)) : 0;
	}

	/// <summary>
	/// Lets the mechanics see and change every result, then keeps the best result of each payline
	/// and the scatters that pay or award their feature.
	/// </summary>
	List<PaylineResult> DetermineResults(SymbolSpriteData[][] board, RawSpinResults rawSpinResults)
	{
		this._model.InvokeDetermineBestResultOnPayline(board, rawSpinResults);

		List<PaylineResult> results = this.SelectBestPaylines(rawSpinResults._paylines);
		for (int i = 0; i < rawSpinResults._scatter.Count; i++)
		{
			PaylineResult scatter = rawSpinResults._scatter[i];
			// Scatters that mechanics added without a payout are paid from the paytable.
			if (scatter._payOut == 0)
			{
				this.SetScatterPayout(scatter);
			}
			if (scatter._payOut > 0 || !scatter._awardPayoutOnly)
			{
				results.Add(scatter);
			}
		}
		return results;
	}

	#endregion

	#region Spin results

	/// <summary>
	/// The highest paying result of each payline; paylines that pay nothing give none.
	/// </summary>
	public List<PaylineResult> SelectBestPaylines(List<List<PaylineResult>> paylines)
	{
		List<PaylineResult> best = new List<PaylineResult>();
		for (int i = 0; i < paylines.Count; i++)
		{
			List<PaylineResult> results = paylines[i];
			if (results == null)
			{
				continue;
			}
			PaylineResult top = null;
			for (int j = 0; j < results.Count; j++)
			{
				if (results[j]._payOut > 0 && (top == null || results[j]._payOut > top._payOut))
				{
					top = results[j];
				}
			}
			if (top != null)
			{
				best.Add(top);
			}
		}
		return best;
	}

	/// <summary>
	/// Line wins along each payline, and the scatters.
	/// </summary>
	public List<PaylineResult> ProcessSpinResult(SymbolSpriteData[][] board)
	{
		return this.Resolve(board, rawSpinResults =>
		{
			for (int id = 0; id < this._payLines.Count; id++)
			{
				int[] payline = this._payLines[id];
				int numReels = Math.Min(payline.Length, board.Length);
				SymbolValue[] symbols = new SymbolValue[numReels];
				int[] reels = new int[numReels];
				int[] positions = new int[numReels];
				for (int reel = 0; reel < numReels; reel++)
				{
					reels[reel] = reel;
					positions[reel] = payline[reel];
					symbols[reel] = SymbolAt(board, reel, payline[reel]);
				}

				ProcessPaylineData data = new ProcessPaylineData(id, symbols, reels, positions);
				List<PayoutTable.Entry> entries = this._payoutTable._payOuts;
				for (int i = 0; i < entries.Count; i++)
				{
					PayoutTable.Entry entry = entries[i];
					if (this.IsLineEntry(entry))
					{
						PaylineResult result = entry._detectionMode == PayoutTable.DetectionMode.OnAny ? this.MatchOnAny(entry, data) : this.MatchOnLeft(entry, data);
						if (result != null)
						{
							data._results.Add(result);
						}
					}
					this._model.InvokeOnProcessPayout(entry, data);
				}
				rawSpinResults._paylines.Add(data._results);
			}
		});
	}

	/// <summary>
	/// Ways to pay: a symbol wins on consecutive reels from the first one that hold it (or a
	/// substitute) anywhere; every combination of those cells is one way, and the payout is
	/// multiplied by the number of ways.
	/// </summary>
	public List<PaylineResult> ProcessSpinResultWaysToPay(SymbolSpriteData[][] board)
	{
		return this.Resolve(board, rawSpinResults =>
		{
			foreach (PayoutTable.Entry entry in this._payoutTable._payOuts.FindAll(this.IsLineEntry))
			{
				List<List<SymbolPosition>> byReel = new List<List<SymbolPosition>>();
				bool ownSymbol = false;
				int numWays = 1;
				for (int reel = 0; reel < board.Length; reel++)
				{
					List<SymbolPosition> onReel = new List<SymbolPosition>();
					for (int pos = 0; pos < board[reel].Length; pos++)
					{
						SymbolValue symbol = SymbolAt(board, reel, pos);
						if (IsOwnSymbol(entry._source, symbol))
						{
							ownSymbol = true;
							onReel.Add(new SymbolPosition(reel, pos));
						}
						else if (this.IsSubstituteFor(entry._source, symbol, reel))
						{
							onReel.Add(new SymbolPosition(reel, pos));
						}
					}
					if (onReel.Count == 0)
					{
						break;
					}
					byReel.Add(onReel);
					numWays *= onReel.Count;
				}
				if (ownSymbol)
				{
					this.AddBoardResult(rawSpinResults, entry, board, byReel, byReel.Count, numWays);
				}
			}
		});
	}

	/// <summary>
	/// Island pays: each group of side by side cells (on a reel or across neighbouring reels in
	/// the same row) holding a symbol or its substitutes wins by its size.
	/// </summary>
	public List<PaylineResult> ProcessSpinResultIslandPays(SymbolSpriteData[][] board)
	{
		return this.Resolve(board, rawSpinResults =>
		{
			foreach (PayoutTable.Entry entry in this._payoutTable._payOuts.FindAll(this.IsLineEntry))
			{
				HashSet<SymbolPosition> visited = new HashSet<SymbolPosition>();
				for (int reel = 0; reel < board.Length; reel++)
				{
					for (int pos = 0; pos < board[reel].Length; pos++)
					{
						SymbolPosition start = new SymbolPosition(reel, pos);
						if (visited.Contains(start) || !IsOwnSymbol(entry._source, SymbolAt(board, reel, pos)))
						{
							continue;
						}
						List<SymbolPosition> island = this.FindIsland(entry, board, start, visited);
						List<List<SymbolPosition>> byReel = new List<List<SymbolPosition>>();
						for (int r = 0; r < board.Length; r++)
						{
							List<SymbolPosition> onReel = island.FindAll(p => p._reel == r);
							onReel.Sort((a, b) => a._position.CompareTo(b._position));
							if (onReel.Count > 0)
							{
								byReel.Add(onReel);
							}
						}
						this.AddBoardResult(rawSpinResults, entry, board, byReel, island.Count, 1);
					}
				}
			}
		});
	}
	List<SymbolPosition> FindIsland(PayoutTable.Entry entry, SymbolSpriteData[][] board, SymbolPosition start, HashSet<SymbolPosition> visited)
	{
		List<SymbolPosition> island = new List<SymbolPosition>();
		Queue<SymbolPosition> open = new Queue<SymbolPosition>();
		open.Enqueue(start);
		visited.Add(start);
		while (open.Count > 0)
		{
			SymbolPosition cell = open.Dequeue();
			island.Add(cell);
			SymbolPosition[] neighbours = {
				new SymbolPosition(cell._reel - 1, cell._position),
				new SymbolPosition(cell._reel + 1, cell._position),
				new SymbolPosition(cell._reel, cell._position - 1),
				new SymbolPosition(cell._reel, cell._position + 1),
			};
			for (int i = 0; i < neighbours.Length; i++)
			{
				SymbolPosition next = neighbours[i];
				SymbolValue symbol = SymbolAt(board, next._reel, next._position);
				if (symbol == SymbolValue.None || visited.Contains(next))
				{
					continue;
				}
				if (IsOwnSymbol(entry._source, symbol) || this.IsSubstituteFor(entry._source, symbol, next._reel))
				{
					visited.Add(next);
					open.Enqueue(next);
				}
			}
		}
		return island;
	}

	#endregion
}
