/*
 * Drives a respin and jackpot feature on top of the slot model. After each board is generated, it
 * counts the configured symbol on one designated reel and, once a bet-dependent threshold is met,
 * fills more of the board with that symbol. Results come from the current server spin when server
 * spins are used, or are simulated locally from weighted tables parsed out of the inspector text
 * fields in Init. The simulation records one entry per respin round in _respinResults and
 * _jackpotResults, and it rewrites both the generated board and the model's final board. Later
 * model events read that shared state: spin-reels reports a bonus game, and post-processing adds
 * jackpot payouts to the spin total.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FC;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// implementation of Insta Pay reel feature.. mostly based on respins, but also jackpot feature.
/// </summary>
public class CustomInstaPayRespins : CustomMechanics
{
    /// <summary>
    /// Smallest feature-symbol count that the weight tables are keyed from: row 0 of _respinData
    /// covers a count of 3, row 1 a count of 4, and so on. Below the assist threshold, one more
    /// symbol is needed to start.
    /// </summary>
    private const int MIN_SYMBOLS_TO_START_RESPIN = 3;
    public SymbolValue _symbol;
    /// <summary>
    /// One line per starting symbol count, each holding tab-separated weights. The column index is
    /// the drawn item, which CheckForNewRespinSymbols adds to 3 to get the new total.
    /// </summary>
    [TextArea] public string _respinData;
    /// <summary>
    /// Comma-separated payout multipliers in enum order (Mega, Major, Mini), multiplied by the bet
    /// when paid.
    /// </summary>
    [TextArea] public string _jackpotBase;
    /// <summary>
    /// One line per enum value, in enum order. The first tab column weights the payout draw and the
    /// second weights GetShowJackpotSymbol.
    /// </summary>
    [TextArea] public string _jackpotData;
    /// <summary>
    /// Per respin round, how many feature symbols were added in that round.
    /// </summary>
    public List<int> _respinResults { get; private set; }
    public List<SymbolPosition> _respinPositions { get; private set; }
    /// <summary>
    /// Per round, the jackpots won in it. The local simulation adds one list per round, keeping it
    /// in step with _respinResults.
    /// </summary>
    public List<List<InstaPayJackpotTypes>> _jackpotResults { get; private set; }
    public List<SymbolPosition> _jackpotPositions { get; private set; }
    public double[] _jackpotBaseAmounts { get; private set; }

    /// <summary>
    /// Non-feature cell on the full reel that is counted as filled, so that reel is completed when
    /// the feature starts.
    /// </summary>
    public SymbolPosition _nonRespinSymbol { get; private set; }

    public enum InstaPayJackpotTypes
    {
        Mega,
        Major,
        Mini,
        None
    };

    /// <summary>
    /// Indexed by starting count minus MIN_SYMBOLS_TO_START_RESPIN.
    /// </summary>
    private WeightedItems<int>[] _respinWeights;
    private WeightedItems<int> _jackpotWeights;
    private WeightedItems<int> _jackpotShowWeights;
    /// <summary>
    /// Bets at or above this lower the start threshold by one and tag server requests with the
    /// Assist sub-id.
    /// </summary>
    public double _respinAssistBetThreshold;
    /// <summary>
    /// Reel whose cells are counted to decide whether the feature starts.
    /// </summary>
    public int FULL_REEL_INDEX;

    protected override void Init()
    {
        base.Init();
        // Parsing happens before any handler is attached, because the board handler reads the
        // weight tables.
        ParseConfig();
        _respinResults = new List<int>();
        _respinPositions = new List<SymbolPosition>();
        _jackpotResults = new List<List<InstaPayJackpotTypes>>();
        _jackpotPositions = new List<SymbolPosition>();

        // Each handler attached here is detached in Unload, so the two lists must be kept as
        // matching pairs.
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;
        _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
        _model.OnSpinReels += OnSpinReels;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
        ServerSpinsManager.OnBeforeGetNextSpin += OnBeforeGetNextSpin;
    }

    public override void Unload()
    {
        base.Unload();
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;
        _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
        _model.OnSpinReels -= OnSpinReels;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        ServerSpinsManager.OnBeforeGetNextSpin -= OnBeforeGetNextSpin;
    }

    private void ParseConfig()
    {
        // Empty lines are skipped, but every tab field must parse as an integer.
        string[] perMultiplierList = _respinData.Split(HelperMethods.SPLIT_NEWLINES,
            StringSplitOptions.RemoveEmptyEntries);
        _respinWeights = new WeightedItems<int>[perMultiplierList.Length];
        for (int reelSize = 0; reelSize < perMultiplierList.Length; reelSize++)
        {
            string[] reelList = perMultiplierList[reelSize].Split(
                HelperMethods.SPLIT_TAB, StringSplitOptions.None);
            _respinWeights[reelSize] = new WeightedItems<int>("Respin " + (reelSize + MIN_SYMBOLS_TO_START_RESPIN));
            for (int numReels = 0; numReels < reelList.Length; numReels++)
            {
                // Example: row 1 (start count 4) reading "0\t5\t1" gives column 1 (total 4, no
                // growth) weight 5 and column 2 (total 5) weight 1. Any column below the row index
                // would yield a total smaller than the starting count.
                _respinWeights[reelSize].Add(numReels, int.Parse(reelList[numReels]));
            }
        }

        perMultiplierList = _jackpotBase.Split(HelperMethods.SPLIT_COMMA, StringSplitOptions.RemoveEmptyEntries);
        _jackpotBaseAmounts = new double[perMultiplierList.Length];
        for (int i = 0; i < perMultiplierList.Length; ++i)
        {
            // Invariant culture makes '.' the decimal separator whatever the device locale is.
            _jackpotBaseAmounts[i] = double.Parse(perMultiplierList[i], System.Globalization.CultureInfo.InvariantCulture);
        }

        perMultiplierList = _jackpotData.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries);
        _jackpotWeights = new WeightedItems<int>();
        _jackpotShowWeights = new WeightedItems<int>();
        for (int i = 0; i < perMultiplierList.Length; ++i)
        {
            string[] reelList = perMultiplierList[i].Split(
                HelperMethods.SPLIT_TAB, StringSplitOptions.None);
            // The item is the line index, which is later cast to InstaPayJackpotTypes, so line
            // order must match the enum.
            _jackpotWeights.Add(i, int.Parse( reelList[0] ));
            _jackpotShowWeights.Add(i, int.Parse(reelList[1]));
        }
    }

    private void OnBeforeGetNextSpin()
    {
        // Applies the same threshold test as OnAfterBoardGeneration; below it, the sub-id is
        // empty.
        ServerSpinsManager.SetThemeSubId(_model._currentBetAmount >= _respinAssistBetThreshold ? "Assist" : string.Empty);
    }

    private void OnSpinReels()
    {
        // Non-empty only when the latest board generation started the feature.
        if (_respinResults != null &&
            _respinResults.Count > 0)
        {
            _model.OnBonusGamePlayed(true);
        }
    }

    private void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board,
        BoardGenerationPhase phase)
    {
        // Clears the previous spin's state first, so readers only see this board's results.
        _respinResults.Clear();
        _respinPositions.Clear();
        _jackpotResults.Clear();
        _jackpotPositions.Clear();
        _nonRespinSymbol = null;

        int numSymbols = 0;
        // Counts feature symbols on the full reel. When several cells differ, the last one in
        // order becomes _nonRespinSymbol.
        for (int symbol = 0; symbol < board[FULL_REEL_INDEX].Length; ++symbol)
        {
            if (board[FULL_REEL_INDEX][symbol]._symbolValue == _symbol)
            {
                numSymbols += 1;
            }
            else
            {
                _nonRespinSymbol = new SymbolPosition(FULL_REEL_INDEX, symbol);
            }
        }

        bool assistBetAmount = _model._currentBetAmount >= _respinAssistBetThreshold;
        // Example: with an assist-level bet, 3 feature symbols on the full reel start the feature;
        // without it, 4 are needed.
        int symbolsToRespin = assistBetAmount ? MIN_SYMBOLS_TO_START_RESPIN : MIN_SYMBOLS_TO_START_RESPIN + 1;


        // The server path takes all results from the current server spin and returns without
        // running the local simulation, even when the feature does not start.
        if (ServerSpinsManager.UseServerSpins)
        {
            ServerSpin serverData = ServerSpinsManager.GetCurrentSpin();
            if (serverData._expandReels != null &&
                serverData._expandReels.Length > 0 &&
                numSymbols >= symbolsToRespin)
            {
                // Each server value is one round's added-symbol count, with the same meaning as in
                // the local simulation.
                _respinResults =
                    serverData._expandReels.Map(b => (int) b).ToList();
                if (serverData._changedSymbols != null)
                {
                    _respinPositions = serverData._changedSymbols.Map(sp => new SymbolPosition(sp._reel, sp._position))
                        .ToList();
                }

                for (int symbol = 0; symbol < board[FULL_REEL_INDEX].Length; ++symbol)
                {
                    if (board[FULL_REEL_INDEX][symbol]._symbolValue != _symbol)
                    {
                        _nonRespinSymbol = new SymbolPosition(FULL_REEL_INDEX, symbol);
                    }
                }

                if (_nonRespinSymbol != null)
                {
                    // The filler cell on the full reel becomes the feature symbol on the final
                    // board only; the generated board is not changed here.
                    _model._symbolCollectionManagerModel._finalBoard[_nonRespinSymbol._reel][_nonRespinSymbol._position]
                        ._symbolValue = _symbol;
                }

                if (serverData._prizeIndexes != null &&
                    serverData._prizeIndexes.Length > 0)
                {
                    int prizeIndex = 0;
                    // Each selection entry is how many prizes that round won, and prizeIndexes is
                    // consumed in order across rounds. For example, selections [0,2,1] give round
                    // one an empty list, round two prizes 0 and 1, and round three prize 2.
                    for (int i = 0; i < serverData._bonusWheelSelections.Length; ++i)
                    {
                        int types = serverData._bonusWheelSelections[i];
                        var jackpotTypes = new List<InstaPayJackpotTypes>();
                        if (types > 0)
                        {
                            for (int j = 0; j < types; ++j)
                            {
                                jackpotTypes.Add((InstaPayJackpotTypes) serverData._prizeIndexes[prizeIndex]);
                                prizeIndex++;
                            }
                        }
                        _jackpotResults.Add(jackpotTypes);
                    }

                    if (serverData._clusters != null && serverData._clusters.Count > 0 && serverData._clusters[0] != null)
                    {
                        //check for jackpot results
                        _jackpotPositions = serverData._clusters[0].Map(sp=>new SymbolPosition(sp._reel, sp._position)).ToList();
                    }
                }

                // The final board keeps only feature symbols: server-changed cells become the
                // feature symbol, and every other non-feature cell becomes None.
                for (int reel = 0; reel < board.Length; reel++)
                {
                    for (int position = 0; position < board[reel].Length; position++)
                    {
                        if (_respinPositions.Contains(new SymbolPosition(reel, position)))
                        {
                            _model._symbolCollectionManagerModel._finalBoard[reel][position]._symbolValue = _symbol;
                        }
                        else if (_model._symbolCollectionManagerModel._finalBoard[reel][position]._symbolValue !=
                                 _symbol)
                        {
                            _model._symbolCollectionManagerModel._finalBoard[reel][position]._symbolValue =
                                SymbolValue.None;
                        }
                    }
                }
            }
            return;
        }

        if (numSymbols < symbolsToRespin) return;
        // Feature symbols anywhere on the board count toward the starting total, not only those on
        // the full reel.
        HashSet<SymbolPosition> locationsFilled = new HashSet<SymbolPosition>();
        for (int reel = 0; reel < board.Length; reel++)
        {
            for (int position = 0; position < board[reel].Length; position++)
            {
                if (board[reel][position]._symbolValue == _symbol)
                {
                    locationsFilled.Add(new SymbolPosition(reel, position));
                }
            }
        }

        if (_nonRespinSymbol != null)
        {
            locationsFilled.Add(_nonRespinSymbol);
        }

        int numSymbolsBeforeExpanding = locationsFilled.Count;
        int numReSpins = 1;
        // Assumes all reels have reel 0's length. Example: 5 reels of 3 with 4 cells filled leaves
        // 11 spaces.
        int availableSpaces = board.Length * board[0].Length - numSymbolsBeforeExpanding;
        // Each pass is one respin round. Another round follows whenever symbols were added or
        // jackpots landed, and the loop ends after a round with neither.
        while (numReSpins > 0)
        {
            numReSpins--;
            // Example: starting at 4, this reads row 1. A drawn column 2 gives 5, which records 1
            // added symbol and cuts available spaces by 1.
            int newTotal = CheckForNewRespinSymbols(numSymbolsBeforeExpanding);
            _respinResults.Add(newTotal - numSymbolsBeforeExpanding);
            if (newTotal < numSymbolsBeforeExpanding)
            {
                FC.Debug.LogError("this shouldn't be possible");
            }
            else if (newTotal > numSymbolsBeforeExpanding)
            {
                availableSpaces -= (newTotal - numSymbolsBeforeExpanding);
                numReSpins = 1;

                numSymbolsBeforeExpanding = newTotal;

                // Random cells are redrawn until enough unfilled ones are found. Each new cell
                // goes into both the filled set and _respinPositions.
                while (numSymbolsBeforeExpanding > locationsFilled.Count)
                {
                    var newPos = GetRandomPositionOnBoard(board);
                    if (!locationsFilled.Contains(newPos))
                    {
                        locationsFilled.Add(newPos);
                        _respinPositions.Add(newPos);
                    }
                }
            }

            // One weighted draw is made per empty space, so fewer free cells mean fewer chances.
            // Jackpot cells are not added to locationsFilled or subtracted from availableSpaces.
            List<InstaPayJackpotTypes> jackpots = CheckForNewJackpotSymbols(availableSpaces);
            if (jackpots.Count > 0)
            {
                int currentNumJackpots = _jackpotPositions.Count;
                HashSet<SymbolPosition> uniquePositions = new HashSet<SymbolPosition>();
                // Picks distinct unfilled cells for this round's jackpots; uniquePositions only
                // covers the current round.
                while (_jackpotPositions.Count < currentNumJackpots + jackpots.Count)
                {
                    var newPos = GetRandomPositionOnBoard(board);
                    if (!locationsFilled.Contains(newPos) && !uniquePositions.Contains(newPos))
                    {
                        _jackpotPositions.Add(newPos);
                        uniquePositions.Add(newPos);
                    }
                }

                numReSpins = 1;
            }

            // Adds an empty list even when no jackpot landed, keeping one jackpot entry per respin
            // round.
            _jackpotResults.Add(jackpots);
        }

        // Writes the outcome to both boards: filled cells get the feature symbol and all others
        // get None, so jackpot cells end up as None.
        for (int reel = 0; reel < board.Length; reel++)
        {
            for (int position = 0; position < board[reel].Length; position++)
            {
                if (locationsFilled.Contains(new SymbolPosition(reel, position)))
                {
                    _model._symbolCollectionManagerModel._finalBoard[reel][position]._symbolValue = _symbol;
                    board[reel][position]._symbolValue = _symbol;
                }
                else
                {
                    _model._symbolCollectionManagerModel._finalBoard[reel][position]._symbolValue =
                        SymbolValue.None;
                    board[reel][position]._symbolValue = SymbolValue.None;
                }
            }
        }
    }

    private void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary,
        SymbolSpriteData[][] board)
    {
        if (_jackpotResults != null &&
            _jackpotResults.Count > 0)
        {
            // Each entry is one round, and every jackpot in it pays its base multiplier times the
            // last bet. For example, a Mini base of 10 at a bet of 2 adds 20.
            for (int reel = 0; reel < _jackpotResults.Count; reel++)
            {
                if (_jackpotResults[reel] != null &&
                    _jackpotResults[reel].Count > 0)
                {
                    for (int i = 0; i < _jackpotResults[reel].Count; i++)
                    {
                        summary._totalPayout += _jackpotBaseAmounts[(int) _jackpotResults[reel][i]] *
                                                _model._lastBetAmount;
                    }
                }
            }
        }
    }

    /// <summary>
    /// gets weighted value for number of symbols that should appear on screen
    /// </summary>
    private int CheckForNewRespinSymbols(int prevNumRespinSymbol)
    {
        // A count of 3 reads row 0, a count of 4 reads row 1.
        int weightListIndex = prevNumRespinSymbol - MIN_SYMBOLS_TO_START_RESPIN;
        WeightedItems<int> weighted = _respinWeights[weightListIndex];
        return weighted.GetRandomItem() + MIN_SYMBOLS_TO_START_RESPIN;
    }

    /// <summary>
    /// takes up the a percentage of the space still left to fill. Determines whether any of each
    /// jackpot symbol is won.  percent based on weights of jackpots.
    /// </summary>
    private List<InstaPayJackpotTypes> CheckForNewJackpotSymbols(int availableSpaces)
    {
        var results = new List<InstaPayJackpotTypes>();
        // Each draw is independent and a draw of None adds nothing, so the returned count ranges
        // from 0 to availableSpaces.
        for (int i = 0; i < availableSpaces; ++i)
        {
            InstaPayJackpotTypes type = (InstaPayJackpotTypes) _jackpotWeights.GetRandomItem();
            if(type != InstaPayJackpotTypes.None)
                results.Add(type);
        }
        return results;
    }

    /// <summary>
    /// returns value of the backend insta-pay jackpot (mega, major, mini, )
    /// </summary>
    public double GetJackpotSymbolValue(InstaPayJackpotTypes type)
    {
        int index = (int) type;
        // None and any value outside the enum return 0 instead of indexing the array.
        if (index >= 0 && index < (int) InstaPayJackpotTypes.None)
        {
            return _jackpotBaseAmounts[index];
        }
        return 0;
    }

    public InstaPayJackpotTypes GetShowJackpotSymbol()
    {
        // Draws by the second column of _jackpotData, separately from the payout draw.
        return (InstaPayJackpotTypes)_jackpotShowWeights.GetRandomItem();
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h,
        List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton("Respins", () =>
        {
            // The condition handed to ForceCustom checks whether the last board produced respin
            // rounds.
            h.ForceCustom(() => _respinResults != null && _respinResults.Count > 0, false);
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
        buttons.Add(debug.AddButton("Respins with Jackpots", () =>
        {
            // The condition checks whether jackpot positions were produced, which happens in a
            // spin that also ran respins.
            h.ForceCustom(() => _jackpotPositions != null && _jackpotPositions.Count > 0, false);
        }, true, OptionsScreenDebugButtons.Visiblity.Both));
    }
    private SymbolPosition GetRandomPositionOnBoard(SymbolSpriteData[][] board)
    {
        // Unity's integer Range excludes its maximum, so both indices stay in bounds. The position
        // range comes from reel 0, which assumes all reels have equal length.
        int newReel = UnityEngine.Random.Range(0, board.Length);
        int newPosition = UnityEngine.Random.Range(0, board[0].Length);
        return new SymbolPosition(newReel, newPosition);
    }
}
