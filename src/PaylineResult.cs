/*
 * Describes one win from a spin: match type, symbol or group, match length, payout, and the reel
 * and row positions it covers. The full constructor looks up the payout table for in-a-row wins,
 * scales the entry through NormalizePayout for the theme's pay mode, and drops wins that pay
 * nothing. SetPositionsFromList fills the position arrays, which the payline display and symbol
 * animation then read. The _payOut setter logs an error when the spin resolver is not processing
 * results, while _payOutUnsafe writes the same field without that check.
 */
using System.Collections.Generic;
using System.Text;
using FC;

public class PaylineResult
{
    public PaylineResultMatchType _match;
    public bool _isGroupMatch;
    public SymbolValue _symbol;
    public string _groupName;
    public int _count;
    public int _matchPositionStart;
    public const int WTP_MULTIPLIER_243 = 30;
    public const int WTP_MULTIPLIER_1024 = 100;
    public const int ISLAND_PAYS_MULTIPLIER_3x5 = 30;
    public const int ISLAND_PAYS_MULTIPLIER_4x5 = 40;

    // During processing, the payout array will be normalized
    // changing this add extra assert
    double __payOut = 0;
    /// <summary>
    /// The write always happens; the check only logs, and it needs the model passed to the
    /// constructor.
    /// </summary>
    public double _payOut
    {
        set
        {
            __payOut = value;
            if (!_slotMachineModel._spinResolver._isProcessingResults)
            {
                FC.Debug.LogError("Payout is modified outside of processing result method.");
            }
        }
        get
        {
            return __payOut;
        }
    }
    public double _payOutUnsafe
    {
        set
        {
            __payOut = value;
        }
        get
        {
            return __payOut;
        }
    }
    public bool _awardPayoutOnly;
    public int _paylineId;
    public bool _showPayline;

    /// <summary>
    /// <para>Usually this is the accumulator for ways mechanic. Payline gets smaller payouts depending on the value in accumulator</para> 
    /// <para>However, it's also sometimes used to store the multiplier mechanic.</para> 
    /// <para>Usually would be '1' if no way mechanic is used (not counting accumulate used for multiplier mechanic)</para> 
    /// </summary>
    public int _accumulate;

    /// <summary>
    /// <para>Multiplier of a payline.</para>
    /// <para>Does not include megacap / jackpot multipliers </para>
    /// </summary>
    public int _multiplier = 1;

    public int[] _symbolPositions;
    public int[] _reelPositions;
    public SlotMachineSpinResolverModel.ProcessPaylineData _processPaylineData;

    public bool _isSpecialCombination = false;

    /// <summary>
    /// Leaves the match as None with no payout; the caller fills in the symbol and positions.
    /// </summary>
    public PaylineResult(SlotMachineModel slotMachineModel)
    {
        _slotMachineModel = slotMachineModel;
        _match = PaylineResultMatchType.None;
        _tag = string.Empty;
    }

    public PaylineResult(SlotMachineModel slotMachineModel, PaylineResultMatchType matchType, SymbolValue symbol, int count, bool isGroupMatch, string groupName = "", int matchPositionStart = 0, int numWays = 1)
    {
        _tag = string.Empty;
        Init(slotMachineModel, matchType, symbol, count, isGroupMatch, groupName, matchPositionStart, numWays);
    }

    private void Init(SlotMachineModel slotMachineModel, PaylineResultMatchType matchType, SymbolValue symbol, int count, bool isGroupMatch, string groupName, int matchPositionStart, int numWays)
    {
        _slotMachineModel = slotMachineModel;
        _match = matchType;
        _symbol = symbol;
        _count = count;
        _isGroupMatch = isGroupMatch;
        _groupName = groupName;
        _matchPositionStart = matchPositionStart;
        _accumulate = numWays;

        switch (_match)
        {
            case PaylineResultMatchType.InARow:
                PayoutTable payoutTable = slotMachineModel._spinResolver._payoutTable;
                PayoutTable.Entry payoutEntry;
                payoutEntry = _isGroupMatch ? payoutTable.GetPayoutForGroup(_groupName) : payoutTable.GetPayout(_symbol);
                // When no entry exists for the symbol or group, the payout keeps its initial 0, so
                // the result is downgraded below.
                if (payoutEntry != null)
                {
                    // Entry payouts are indexed by count - 1: a count of 3 with 5 entries is in
                    // range, while a count of 0 or 6 gives 0.
                    if (_count - 1 < payoutEntry._payouts.Length && (_count - 1) >= 0)
                    {
                        double payMultiplier = payoutEntry.GetPayout(count);
                        _payOut = NormalizePayout(payMultiplier);
                    }
                    else
                    {
                        _payOut = 0;
                    }
                }
                else
                {
                }
                // Only a positive payout keeps the InARow match; otherwise the result becomes None
                // and is not shown.
                if (_payOut > 0)
                {
                    _showPayline = true;
                }
                else
                {
                    // with custom payouts tables, we might have a count of 3 for winning, but payline length 4 or 5, no payouts in that case
                    _match = PaylineResultMatchType.None;
                    _showPayline = false;
                }
                // Reel positions default to 0 through NumReels - 1, one per reel in order; row
                // positions are not set here.
                _reelPositions = new int[slotMachineModel._reelsConfig._NumReels];
                for (int i = 0, length = _reelPositions.Length; i < length; i++)
                {
                    _reelPositions[i] = i;
                }
                break;
            case PaylineResultMatchType.Scatter:
                _showPayline = false;
                break;
            case PaylineResultMatchType.None:
                _showPayline = false;
                break;
        }
    }

    /// <summary>
    /// Converts a payout table value to a per-line value. 1024-ways themes multiply by the way
    /// count in _accumulate and divide by 100 for 1024 lines or 30 otherwise; 50 with 6 ways on 243
    /// gives 50 * 6 / 30 = 10. Island pays divide by 40 or 30 and ignore the way count. A
    /// paytable-bet theme divides by _paytableBet; otherwise the value is divided by the line
    /// count, so 100 over 20 lines gives 5.
    /// </summary>
    public double NormalizePayout(double payoutValue)
    {
        SlotMachineSpinResolverModel sm = _slotMachineModel._spinResolver;
        if (_slotMachineModel._themeConfig._use1024Paylines)
        {
            double divider = (sm._numPayLines == 1024) ? WTP_MULTIPLIER_1024 : WTP_MULTIPLIER_243; // for 1024, all payouts are * 100. Old slot is * 30
            return payoutValue * _accumulate / divider;
        }
        else if (_slotMachineModel._themeConfig._useIslandPays)
        {
            var divider = sm._numPayLines == 1024 ? ISLAND_PAYS_MULTIPLIER_4x5 : WTP_MULTIPLIER_243;
            return payoutValue / divider;
        }
        else if (_slotMachineModel._themeConfig._usePaytableBet)
        {
            return payoutValue / _slotMachineModel._themeConfig._paytableBet;
        }
        return payoutValue / sm._numPayLines;
    }

    /// <summary>
    /// <para>Utility method. returns base value paytable entries are multiplied by</para>
    /// <para> ie way mechanic (which is actually multiplier mechanic in new slot): paylines without way mechanic are 100x, so this method returns 100, I.e. "this.payout / returned value" to get payout in Ways Infinity slot</para>
    /// </summary>
    public static double GetPayoutBaseValue()
    {
        // Returns the divisor NormalizePayout uses, without the way count, for the current
        // SlotMachine instance. Flags are checked here in this order: paytable bet, then island
        // pays, then 1024 ways.
        SlotMachineModel sm = SlotMachine.instance._model;
        if (sm._themeConfig._usePaytableBet)
        {
            return sm._themeConfig._paytableBet;
        }
        else if (sm._themeConfig._useIslandPays)
        {
            return sm._spinResolver._numPayLines == 1024 ? ISLAND_PAYS_MULTIPLIER_4x5 : PaylineResult.WTP_MULTIPLIER_243;
        }
        else if (sm._themeConfig._use1024Paylines)
        {
            return sm._spinResolver._numPayLines == 1024 ? WTP_MULTIPLIER_1024 : WTP_MULTIPLIER_243; // for 1024, all payouts are * 100. Old slot is * 30
        }
        return sm._spinResolver._numPayLines;
    }

    /// <summary>
    /// Splits positions into the parallel _reelPositions and _symbolPositions arrays, keeping list
    /// order. It replaces any earlier arrays, including the default reel order set by the
    /// constructor; an empty list gives empty arrays.
    /// </summary>
    public void SetPositionsFromList(List<SymbolPosition> list)
    {
        int count = list.Count;
        int[] reelPositions = new int[count];
        int[] symbolPositions = new int[count];
        for (int i = 0; i < count; i++)
        {
            SymbolPosition s = list[i];
            reelPositions[i] = s._reel;
            symbolPositions[i] = s._position;
        }
        _symbolPositions = symbolPositions;
        _reelPositions = reelPositions;
    }

    /// <summary>
    /// Flattens the nested lists in order before splitting them.
    /// </summary>
    public void SetPositionsFromList(List<List<SymbolPosition>> list)
    {
        List<SymbolPosition> combined = new List<SymbolPosition>();
        for (int i = 0, count = list.Count; i < count; ++i)
        {
            combined.AddRange(list[i]);
        }
        SetPositionsFromList(combined);
    }

    public int NumActiveSubstitutions(SymbolValue symbol)
    {
        return _processPaylineData != null ? _processPaylineData.NumActiveSubstitutions(this, symbol) : 0;
    }

    /// <summary>
    /// Debug text: the group name, or the count and symbol, then the payout in the current
    /// culture's N2 format, the tag and the multiplier. After that come the resolved symbols and,
    /// for substitution results, the original symbols.
    /// </summary>
    public string ToFancyString()
    {
        StringBuilder sb = new StringBuilder();
        if (_isGroupMatch)
        {
            sb.Append("[" + _groupName + "] pays ");

        }
        else
        {
            sb.Append(_count + "x[" + _symbol + "] pays ");

        }

        sb.Append(_payOut.ToString("N2"));
        sb.Append(" tag = " + _tag);
        sb.Append(" x" + _multiplier + " ");

        if (_processPaylineData != null)
        {
            sb.Append(" " + _processPaylineData._symbols.ToFancyString() + " ");
            if (_processPaylineData._algo == SlotMachineSpinResolver.PaylineResultAlgorithm.Substitution)
            {
                sb.Append(" os=" + _processPaylineData._originalSymbols.ToFancyString());
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Linear scan of the parallel arrays; _symbolPositions must be set. With partOfWinOnly, only
    /// the first _count entries count, so a count of 3 checks indices 0 to 2.
    /// </summary>
    public bool ContainsPosition(SymbolPosition position, bool partOfWinOnly = false)
    {
        for (int i = 0; i < _symbolPositions.Length; i++)
        {
            if (partOfWinOnly && i >= _count)
            {
                return false;
            }
            int posIdx = _symbolPositions[i];
            int reelIdx = _reelPositions[i];
            if (posIdx == position._position && reelIdx == position._reel)
            {
                return true;
            }
        }
        return false;
    }

    public SymbolPosition GetSymbolPositionAt(int index)
    {
        return new SymbolPosition(_reelPositions[index], _symbolPositions[index]);
    }

    public override string ToString()
    {
        return ToFancyString();
    }

    /// <summary>
    /// True whenever any real symbol positions are recorded.
    /// </summary>
    public bool _isScatterOnPayline
    {
        get
        {
            return _realSymbolPositions.Count > 0;
        }
    }
    /// <summary>
    /// Both lists start empty, so the count checks here and in PaylineController need no null test.
    /// </summary>
    public List<List<SymbolPosition>> _positionsByReel = new List<List<SymbolPosition>>();
    public List<SymbolPosition> _realSymbolPositions = new List<SymbolPosition>();
    private SlotMachineModel _slotMachineModel;
    public string _tag { get; set; }
}
