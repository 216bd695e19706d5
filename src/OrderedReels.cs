/*
 * Keeps one symbol strip per reel for a five-reel slot machine, along with optional stop weights,
 * precomputed tall-symbol run data and an overlay strip of multi-reel big symbols, and tracks each
 * reel's current stop. The full constructor runs Init and then Setup. Init sizes the per-reel
 * containers. Setup stores the strips, fills weighted shuffle bags, builds tall data per reel and
 * finally the big-symbol overlay, which resets tall data to -1 when big symbols exist. While reels
 * move, Advance steps one stop and returns a tile from the overlay or the normal strip, and
 * GetSymbolsAtPosition builds sprite data for a window of stops. GetRandomPosition and
 * GetRandomBigSymbolPosition pick stops from shuffle bags or uniform ranges.
 */
using ZENLANIX;
using System.Collections.Generic;
using System.Linq;
using System;
using URandom;
using UnityEngine;
using Debug = ZENLANIX.Debug;

//This class holds the data for each noraml reel in the game. 

public  class OrderedReels
{
    /// <summary>
    /// Supplies the theme config read by Init, Setup and the tall-symbol builders, and the secure
    /// random source handed to the shuffle bags built here.
    /// </summary>
    private SlotMachineModel _slotMachine;

    public OrderedReels(SlotMachineModel slotMachine, SlotMachineSpinResolverModel.NamedReelsType reelName)
    {
        // Set before Init runs, because Init reads _slotMachine._themeConfig; this constructor
        // leaves every strip null until Setup is called.
        _slotMachine = slotMachine;
        _reelName = reelName;
        Init();
    }

    public OrderedReels(SlotMachineModel slotMachine, SlotMachineSpinResolverModel.NamedReels reels, int tallSymbolHeight, List<SymbolValue> ignoredTallSymbols)
    {
        _slotMachine = slotMachine;
        // Init must run first, because Setup writes into the five-slot arrays, _useWeights and the
        // shuffle-bag array that Init creates.
        Init();
        Setup(reels, tallSymbolHeight, ignoredTallSymbols);
    }

    public SlotMachineSpinResolverModel.NamedReelsType _reelName { get; set; }

    public bool _useBigSymbols { get; private set; }

    /// <summary>
    /// One strip per reel, indexed by strip position; slots for reels that reels._reelsOrder does
    /// not supply stay null, and SetRandomPositions skips them.
    /// </summary>
    public List<SymbolValue>[] _symbols { get; private set; }

    /// <summary>
    /// Decides per reel whether GetRandomPosition draws from a shuffle bag or uniformly; Setup sets
    /// it from the weights and ReplaceReelShuffleBag forces it on.
    /// </summary>
    public List<bool> _useWeights { get; private set; }
    public List<int>[] _weights { get; private set; }

    /// <summary>
    /// Per strip index, the tile's place in a vertical run counted from the run's bottom (0 is the
    /// lowest tile), or -1 when the tile is not in a run.
    /// </summary>
    public List<int>[] _tallPositions { get; private set; }

    /// <summary>
    /// Height written per strip index: SetupInitialTallPositions fills 0, UpdateTallPositions puts
    /// the run height on each run's lowest tile and -1 elsewhere, and SetupInitialBigSymbols sets
    /// all to -1.
    /// </summary>
    public List<int>[] _tallHeights { get; private set; }
    /// <summary>
    /// Current stop of each reel; Init seeds reel r with r, and SetPosition, AdvanceNumeric and
    /// Advance wrap it by the strip length.
    /// </summary>
    public List<int> _spinningPositions { get; private set; }
    /// <summary>
    /// Shift added by Advance to the strip position before indexing the overlay; Init seeds 2 *
    /// reel and SetPosition replaces it from the last final board.
    /// </summary>
    public List<int> _bigSymbolPositionOffset { get; private set; }
    /// <summary>
    /// Overlay strips, one per reel and all the same length once built, whose entries hold a
    /// big-symbol tile or SymbolValue.None where the normal strip shows through.
    /// </summary>
    public List<List<SymbolData>> _bigSymbols { get; private set; }
    public bool _useWeightsBigSymbols { get; private set; }
    public List<int> _weightsBigSymbols { get; private set; }
    /// <summary>
    /// Per reel count of big-symbol tiles that Advance still has to emit; a value of 0 or 1 lets a
    /// new big symbol start on that reel.
    /// </summary>
    public int[] _bigSymbolRemainingPositions { get; private set; }
    /// <summary>
    /// Id of the big symbol each reel is emitting, so a continuation tile only matches that same
    /// symbol.
    /// </summary>
    public int[] _lastBigSymbolId { get; private set; }

    /// <summary>
    /// Per reel bags of weighted strip indices, allocated only when Init's weight condition holds;
    /// a slot stays null for unweighted reels.
    /// </summary>
    public ShuffleBagCollection<int>[] _weightsShuffleBags { get; private set; }

    /// <summary>
    /// One bag of big-symbol positions shared by all reels.
    /// </summary>
    public ShuffleBagCollection<int> _weightsShuffleBagsBigSymbols { get; private set; }

    //Stores the data for each symbol on the reel.
    public class SymbolData
    {
        /// <summary>
        /// Strip or overlay index this tile came from; Advance rewrites it on the shared overlay
        /// entry each time that entry is returned.
        /// </summary>
        public int _reelStripPosition;

        public SymbolValue _value = SymbolValue.None;
        /// <summary>
        /// Column inside a big symbol, 0 on the reel where it begins; -1 on normal strip tiles.
        /// </summary>
        public int _tallPositionX = -1;
        /// <summary>
        /// Row inside the run counted from the bottom, so a big symbol of height 3 holds 2 on its
        /// top row and 0 on its bottom row.
        /// </summary>
        public int _tallPosition = -1;
        public int _tallHeight = -1;
        //this is an extra for big/giant symbols, which are saved in one reel with no gaps, but are tall symbols
        public int _bigSymbolId = -1;
    }

    private void Init()
    {
        _symbols = new List<SymbolValue>[5];
        _tallPositions = new List<int>[5];
        _tallHeights = new List<int>[5];
        // Weights are kept only when spins are resolved locally or the theme forces it; otherwise
        // _weights and _weightsShuffleBags stay null, and Setup skips them under the same test.
        if (!ServerSpinsManager.UseServerSpins || _slotMachine._themeConfig._alwaysInitReelWeights)
        {
            _weights = new List<int>[5];
            _weightsShuffleBags = new ShuffleBagCollection<int>[5];
        }
        _bigSymbols = new List<List<SymbolData>>();
        _spinningPositions = new List<int>();
        _bigSymbolPositionOffset = new List<int>();
        _useWeights = new List<bool>();


        // The five reels are fixed here; _useWeights starts false for each, so Setup and
        // GetRandomPosition can index it before any weights are read.
        for (int reel = 0; reel < 5; ++reel)
        {
            _spinningPositions.Add(reel);
            _bigSymbolPositionOffset.Add(2 * reel);
            _useWeights.Add(false);
            // Placeholder lists that SetupInitialTallPositions replaces with lists sized to the
            // strip.
            _tallPositions[reel] = new List<int>();
        }
    }

    /// <summary>
    /// Order matters: strips are stored first because the weight and tall steps read them. Tall
    /// data is built before the overlay because SetupInitialBigSymbols overwrites every tall entry
    /// with -1 when big symbols exist.
    /// </summary>
    public void Setup(SlotMachineSpinResolverModel.NamedReels reels, int tallSymbolHeight, List<SymbolValue> ignoredTallSymbols)
    {
        _reelName = reels._name;
        //Copy symbol values


        for (int reel = 0; reel < reels._reelsOrder.Count; ++reel)
        {
            // The list reference is stored, not copied, so later edits to reels._reelsOrder show
            // up in this reel.
            _symbols[reel] = reels._reelsOrder[reel];
        }
        //this is not used with server spins, because the reelspin data contains all the information needed
        if (!ServerSpinsManager.UseServerSpins || _slotMachine._themeConfig._alwaysInitReelWeights)
        {
            //Copy symbol randomness weights
            for (int reel = 0; reel < reels._reelsWeights.Count; ++reel)
            {
                var weigths = reels._reelsWeights[reel];
                // A missing list, or one holding only 1000s, leaves the reel uniform; for example
                // [1000, 1000, 1000] stays unweighted while [1000, 500, 1000] makes the reel
                // weighted.
                if (weigths != null && weigths.IsAny(a => a != 1000))
                {
                    _useWeights[reel] = true;

                }
                else
                {
                    _useWeights[reel] = false;
                }
            }

            for (int reel = 0; reel < reels._reelsWeights.Count; ++reel)
            {
                var weigths = reels._reelsWeights[reel];
                // _weights keeps the list for unweighted reels too, and Log prints it.
                _weights[reel] = weigths;
                if (_useWeights[reel])
                {
                    // The bag draws with the machine's secure random source, not the UnityRandom
                    // passed to GetRandomPosition.
                    _weightsShuffleBags[reel] = new ShuffleBagCollection<int>(_slotMachine._brain._secureRnd._rand);

                    for (int symbol = 0; symbol < reels._reelsOrder[reel].Count; ++symbol)
                    {
                        // Bag items are strip indices. A weight of 0 or less leaves that stop out
                        // of the bag, so it is never drawn, and the weights list must be at least
                        // as long as the strip.
                        if (weigths[symbol] > 0)
                            _weightsShuffleBags[reel].Add(symbol, weigths[symbol]);
                    }

                }
            }
        }



        //Create arrays filled with -1 to indicate "not a tall symbol"
        for (int reel = 0; reel < reels._reelsOrder.Count; ++reel)
        {
            // Rebuilds the tall lists with one entry per strip position, replacing Init's empty
            // placeholders.
            SetupInitialTallPositions(reel, tallSymbolHeight, ignoredTallSymbols);
        }

        _useBigSymbols = false;
        // Turns _useBigSymbols back on only when the reels describe big symbols.
        SetupInitialBigSymbols(reels);
    }

    public int SymbolsCount(int reelId)
    {
        return _symbols[reelId].Count;
    }

    //Set the initial position of the reel after it stops. It uses stop index, since some reels may not have visible numbers
    //if there are bonus symbols, besides the big symbols are set also as big tall symbols
    public void SetPosition(int reelId, int newPos, int bigSymbolPosition)
    {
        int _numSymbols = _symbols[reelId].Count;
        _spinningPositions[reelId] = (newPos + _numSymbols) % _numSymbols;
        //this is set to the relative position between big symbols and spinning positions, used to calculate the current big symbol position during the player's spin
        _bigSymbolPositionOffset[reelId] = SlotMachine.instance._model._symbolCollectionManagerModel._lastFinalBoardBigSymbolsPosition - SlotMachine.instance._model._symbolCollectionManagerModel._lastFinalBoardPositions[reelId];

    }

    //Set random positions on the reel
    public void SetRandomPositions(UnityRandom rnd)
    {
        int bigSymbolStripPos = -1;
        if (_useBigSymbols)
            bigSymbolStripPos = (int)rnd.Range(0, _bigSymbols[0].Count - 1);
        for (int reel = 0; reel < _symbols.Length; ++reel)
        {
            if (_symbols[reel] == null)
                continue;

            int newPos = (int)rnd.Range(0, _symbols[reel].Count - 1);
            SetPosition(reel, newPos, bigSymbolStripPos);

        }
    }

    //check if setting the new position on the reel will put blank symbols together
    public bool WouldPutBlankSymbolsTogether(int reelId, int newPos)
    {
        int _numSymbols = _symbols[reelId].Count;
        int _oldPos = _spinningPositions[reelId];

        if (_numSymbols % 2 == 0)
        {
            //check if the new position won't put blank symbols(with even indexes) next to each other
            if (_oldPos % 2 != newPos % 2)
            {
                return true;
            }
        }
        else if (_numSymbols % 2 == 1)
        {
            //check if the new position won't put a blank before its own type symbol
            if (_oldPos % 2 == newPos % 2)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Recomputes tall data for one reel by scanning from the bottom of the strip up, comparing
    /// each symbol with the one above it (index 0 compares with the last). A run closes when the
    /// symbols differ, when it reaches maxHeight, or at finalIndex or finalIndex +
    /// numVisibleSymbols, so no run crosses those stops. Both lists must already hold one entry per
    /// strip position, as SetupInitialTallPositions builds them.
    /// </summary>
    public void UpdateTallPositions(int reelId, int maxHeight, int finalIndex, int numVisibleSymbols, List<SymbolValue> ignoredSymbols)
    {
        if (!_slotMachine._themeConfig._useTallSymbols)
            return;
        int repeated = -1;
        int n = _symbols[reelId].Count;
        SymbolValue firstSymbol = SymbolValue.None;
        int firstSymbolIndex = -1;
        for (int i = n - 1; i >= 0; i--)
        {
            SymbolValue curSymbol = _symbols[reelId][i];

            SymbolValue prevSymbol = _symbols[reelId][(i == 0 ? n - 1 : i - 1)];
            bool wasDifferent = false;
            // Ignored symbols never form runs and break any run in progress.
            if (ignoredSymbols != null && ignoredSymbols.Contains(curSymbol))
            {
                repeated = -1;
            }
            else if (curSymbol == prevSymbol)
            {
                if (repeated == -1)
                {
                    firstSymbol = curSymbol;
                    firstSymbolIndex = i;
                }
                repeated++;
            }
            else
            {
                wasDifferent = true;
                // A differing neighbour above still extends the run when this tile matches the
                // run's symbol: this tile is the run's top and takes the final count.
                if (curSymbol == firstSymbol)
                {
                    repeated++;
                }
                else
                {
                    if (repeated == 0)
                    {
                        _tallPositions[reelId][0] = -1;
                    }
                    repeated = -1;
                }
            }

            _tallPositions[reelId][i] = repeated; //Data for the symbol that is ABOVE the current symbol position is saved HERE
            _tallHeights[reelId][i] = -1;

            // At the window edges the run is cut: tile i keeps its count and the tile above starts
            // fresh.
            if (i == finalIndex || i == finalIndex + numVisibleSymbols)
            {
                if (firstSymbolIndex >= 0)
                {
                    _tallHeights[reelId][firstSymbolIndex] = repeated + 1;
                    firstSymbolIndex = -1;
                }

                repeated = -1;

                firstSymbol = SymbolValue.None;
            }

            // Closing a run writes its height onto its lowest tile. With [A, B, B, B, C],
            // maxHeight 3 and no window edge hit, positions come out -1, 2, 1, 0, -1,
            // _tallHeights[3] becomes 3 and the others are -1.
            if (wasDifferent || repeated + 1 == maxHeight)
            {
                if (firstSymbolIndex >= 0)
                {
                    _tallHeights[reelId][firstSymbolIndex] = repeated + 1;
                    firstSymbolIndex = -1;
                }

                repeated = -1;
                firstSymbol = SymbolValue.None;
            }
        }
    }

    public class SymbolLists
    {
        public List<SymbolSpriteData> _visibleAndTop = new List<SymbolSpriteData>();
        public SymbolSpriteData _extraBottom;
    }

    //get the data for the symbols on the reel. 
    public SymbolLists GetSymbolsAtPosition(int index, int reelId, int numToReturn, int bigSymbolPosition)
    {
        //three additional symbols are build otherwise we would see blank spaces on the cabinet(4 would be the number to use the exact number of symbols to see)
        SymbolLists ret = new SymbolLists();
        int numSymbols = _symbols[reelId].Count;
        for (int i = 0; i < numToReturn; ++i)
        {
            SymbolSpriteData symbol = null;
            if (bigSymbolPosition != -1)
            {
                symbol = GetBigSymbolAtPosition(bigSymbolPosition + i, reelId);
            }

            if (symbol == null)
            {
                symbol = GetSymbolAtPosition(index + i, reelId);
            }

            // Inserting at the front reverses the order: with index 10 and numToReturn 4 the list
            // holds stops 13, 12, 11, 10, and _extraBottom is stop 14.
            ret._visibleAndTop.Insert(0, symbol);
        }

        SymbolSpriteData extraSymbol = null;
        if (bigSymbolPosition != -1)
        {
            extraSymbol = GetBigSymbolAtPosition(bigSymbolPosition + numToReturn, reelId);
        }

        if (extraSymbol == null)
        {
            extraSymbol = GetSymbolAtPosition(index + numToReturn, reelId);
        }

        ret._extraBottom = extraSymbol;
        return ret;
    }

    /// <summary>
    /// Wraps index with %, so index must not be negative; tall height and position come from the
    /// precomputed lists at the same strip index.
    /// </summary>
    private SymbolSpriteData GetSymbolAtPosition(int index, int reelId)
    {
        int numSymbols = _symbols[reelId].Count;
        int reelStripIndex = index % numSymbols;
        SymbolSpriteData symbol = new SymbolSpriteData(_symbols[reelId][reelStripIndex]);

        if (_tallPositions != null && _tallPositions.Length > 0)
        {
            symbol.SetTallSymbolData(_tallHeights[reelId][reelStripIndex], _tallPositions[reelId][reelStripIndex], 0);
            //Remember the strip position, so if this symbol will stop, we will urdain the static array of the sprite positions, so _stripPosition must be preserved
            symbol.SetStripPosition(reelStripIndex);
        }
        return symbol;
    }

    /// <summary>
    /// Returns null when big symbols are off or the cell is empty, which makes GetSymbolsAtPosition
    /// fall back to the normal strip; wrapping uses the overlay length, not the strip length.
    /// </summary>
    private SymbolSpriteData GetBigSymbolAtPosition(int index, int reelId)
    {
        if (!_useBigSymbols)
        {
            return null;
        }

        int numSymbols = _bigSymbols[reelId].Count;
        int reelStripIndex = index % numSymbols;
        var symbolData = _bigSymbols[reelId][reelStripIndex];
        if (symbolData._value == SymbolValue.None)
        {
            return null;
        }

        SymbolSpriteData symbol = new SymbolSpriteData(symbolData._value);
        symbol.SetTallSymbolData(symbolData);

        //Remember the strip position, so if this symbol will stop, we will urdain the static array of the sprite positions, so _stripPosition must be preserved
        symbol.SetStripPosition(reelStripIndex);

        return symbol;
    }

    // Move the current position if it's not going to put blanks together (called only from when going forward). From server spins we don't need it.
    public void AdvanceNumeric(int reelId, int diff)
    {
        _spinningPositions[reelId] += diff;

        int n = _symbols[reelId].Count;
        while (_spinningPositions[reelId] >= n)
        {
            _spinningPositions[reelId] -= n;
        }

        while (_spinningPositions[reelId] < 0)
        {
            _spinningPositions[reelId] += n;
        }
    }

    // Move one position forward/backward and return the symbol from the new position.
    public SymbolData Advance(int reelId, SlotMachineModel slotMachineModel, bool backwards = false)
    {
        _spinningPositions[reelId] += (backwards ? +1 : -1);
        int n = _symbols[reelId].Count;
        if (_spinningPositions[reelId] >= n)
        {
            _spinningPositions[reelId] = 0;
        }
        else if (_spinningPositions[reelId] < 0)
        {
            _spinningPositions[reelId] = n - 1;
        }
        int reelStripPosition = _spinningPositions[reelId];
        if (backwards)
        {
            // For example, 30 stops, position 28 and 5 total symbols give 32, wrapped to 2; one
            // subtraction is enough while _NumTotalSymbols is at most n.
            reelStripPosition += slotMachineModel._reelsConfig._Reels[reelId]._NumTotalSymbols - 1;
            if (reelStripPosition >= n)
            {
                reelStripPosition -= n;
            }
        }

        // The overlay is checked first; a tile comes from it only when it starts a new big symbol
        // or continues the one this reel is already emitting.
        if (_useBigSymbols)
        {
            //this offset indicates the relative position between big symbols and spinning positions(which is the first visible row on the reel)
            var bigIndex = (reelStripPosition + _bigSymbolPositionOffset[reelId]).Mod(n);
            var symbol = _bigSymbols[reelId][bigIndex];
            if (symbol._value != SymbolValue.None)
            {
                // The returned SymbolData is the overlay's own object, so this write, and any
                // change a caller makes, persists in _bigSymbols.
                symbol._reelStripPosition = bigIndex;

                // A start sets the countdown to the symbol's height. With height 3, the next tiles
                // match at tall positions 1 and 2 as the countdown drops from 3 to 2 to 1, after
                // which another big symbol may start.
                if (_bigSymbolRemainingPositions[reelId] == 0 || _bigSymbolRemainingPositions[reelId] == 1)
                {
                    //we always approach from the leftmost column
                    var otherColumnsBusy = false;

                    if (symbol._tallPositionX == 0)
                    {
                        //leftmost column: a previous reel must not still be showing a big symbol
                        for (int i = 0; i < reelId; ++i)
                        {
                            if (_bigSymbolRemainingPositions[i] > 0)
                            {
                                otherColumnsBusy = true;
                                break;
                            }
                        }
                    }

                    //reelId - tx is the first reel index
                    int lastReelTall = reelId + symbol._tallHeight - 1 - symbol._tallPositionX;
                    // The start needs no earlier reel still busy when this tile is in column 0,
                    // plus a reel at index lastReelTall that exists and is idle, on its last tile,
                    // or already showing the same big symbol.
                    if (!otherColumnsBusy && lastReelTall < _bigSymbolRemainingPositions.Length && (_bigSymbolRemainingPositions[lastReelTall] == 0 || _bigSymbolRemainingPositions[lastReelTall] == 1 || _lastBigSymbolId[lastReelTall] == symbol._bigSymbolId))
                    {
                        _lastBigSymbolId[reelId] = symbol._bigSymbolId;
                        _bigSymbolRemainingPositions[reelId] = symbol._tallHeight;
                        return symbol;
                    }
                }
                else if (symbol._bigSymbolId == _lastBigSymbolId[reelId] && symbol._tallHeight - symbol._tallPosition + 1 == _bigSymbolRemainingPositions[reelId])
                {
                    _bigSymbolRemainingPositions[reelId]--;
                    return symbol;
                }
            }

            // A step that returns no overlay tile still counts the reel down, then falls through
            // to the normal strip.
            if (_bigSymbolRemainingPositions[reelId] > 0)
            {
                _bigSymbolRemainingPositions[reelId]--;
            }
        }

        // Normal tiles are new objects, so changes to them never reach the strip data.
        SymbolData stripSymbol = new SymbolData();

        stripSymbol._value = _symbols[reelId][reelStripPosition];
        stripSymbol._tallPosition = _tallPositions[reelId][reelStripPosition];
        stripSymbol._tallHeight = _tallHeights[reelId][reelStripPosition];
        stripSymbol._reelStripPosition = reelStripPosition;

        return stripSymbol;
    }

    //Create internal data structures and fill them with start data.
    private void SetupInitialTallPositions(int reelId, int tallSymbolHeight, List<SymbolValue> ignoredSymbols)
    {
        int tallSymbolIndex = tallSymbolHeight - 1;
        int repeated = -1;
        int n = _symbols[reelId].Count;
        SymbolValue firstSymbol = SymbolValue.None;

        // Build to reel information from the end
        _tallPositions[reelId] = new List<int>(n);
        _tallHeights[reelId] = new List<int>(n);
        List<int> reelTallPos = _tallPositions[reelId];
        List<int> reelTallHeights = _tallHeights[reelId];

        if (!_slotMachine._themeConfig._useTallSymbols)
        {
            for (int i = 0; i < n; i++)
            {
                reelTallPos.Add(-1);
                reelTallHeights.Add(0);
            }
            return;
        }

        for (int i = n - 1; i >= 0; i--)
        {
            SymbolValue curSymbol = _symbols[reelId][i];

            if (ignoredSymbols != null && ignoredSymbols.Contains(curSymbol))
            {
                repeated = -1;
            }
            else
            {
                // Index 0 compares with the last tile, but a run cannot carry over the wrap
                // because the scan starts fresh at the last index.
                SymbolValue prevSymbol = _symbols[reelId][(i == 0 ? n - 1 : i - 1)];
                if (curSymbol == prevSymbol)
                {
                    if (repeated == -1)
                        firstSymbol = curSymbol;
                    repeated++;
                }
                else if (curSymbol == firstSymbol && repeated + 1 == tallSymbolIndex)
                {
                    repeated++;
                }
                else
                {
                    // reelTallPos[0] is the entry inserted on the previous step, the tile just
                    // below. A two-tile run short of full height, such as B, B with height 3, is
                    // therefore cleared to -1.
                    if (repeated == 0)
                    {
                        reelTallPos[0] = -1;
                    }
                    //handle the case when a tall symbol consists of only the single vertical tile
                    if (tallSymbolHeight > repeated && repeated == 1 && reelTallPos.Count > 1)
                    {
                        //because of peek windows
                        reelTallPos[0] = -1;
                        // Entries 0 and 1 are the two tiles below, so a three-tile run that ends
                        // short, such as three Bs with height 4, is cleared along with the current
                        // tile.
                        reelTallPos[1] = -1;
                    }
                    repeated = -1;
                }
            }

            reelTallPos.Insert(0, repeated);
            reelTallHeights.Add(0);

            // A run that reaches full height closes here, so longer runs split: four Bs with
            // height 2 give 1, 0, 1, 0.
            if (repeated == tallSymbolIndex)
            {
                repeated = -1;
                firstSymbol = SymbolValue.None;
            }
        }
    }

    /// <summary>
    /// Builds one overlay strip per reel, sized to the longest strip or longer when a big symbol
    /// runs past it. It then stamps each big symbol into its width-by-height cells, with ids 0, 1,
    /// 2 in list order. Once the overlay exists, the normal strips' tall entries are set to -1, so
    /// only big symbols carry tall data.
    /// </summary>
    private void SetupInitialBigSymbols(SlotMachineSpinResolverModel.NamedReels reels)
    {
        if (reels._bigSymbols.Count == 0)
        {
            _useBigSymbols = false;
            return;
        }
        _useBigSymbols = true;
        // Sized to the reels in reels._reelsOrder.
        _bigSymbolRemainingPositions = new int[reels._reelsOrder.Count];
        _lastBigSymbolId = new int[reels._reelsOrder.Count];

        if (reels._bigSymbolsWeights != null && reels._bigSymbolsWeights.IsAny(a => a != 1000))
        {
            _useWeightsBigSymbols = true;
            _weightsBigSymbols = reels._bigSymbolsWeights;
        }
        else
        {
            _useWeightsBigSymbols = false;
        }

        int maxStripLength = 0;
        int firstReelStripLength = 0;
        for (int reel = 0; reel < reels._reelsOrder.Count; ++reel)
        {
            List<SymbolValue> symbols = reels._reelsOrder[reel];
            if (reel == 0)
            {
                firstReelStripLength = symbols.Count;
                maxStripLength = firstReelStripLength;
            }
            else
            {
                if (firstReelStripLength != symbols.Count)
                {
                    Debug.LogError("Tuning problem: length of the reels strips is not equal: " + reel);
                }

                maxStripLength = System.Math.Max(maxStripLength, symbols.Count);
            }
        }

        //Check if the big symbols aren't too long, and if not, set the correct stip length
        foreach (var bigSymbol in reels._bigSymbols)
        {
            // end is one past the symbol's last row; start 18 and height 3 give 21, which extends
            // a 20-stop overlay to 21.
            int end = bigSymbol._position._position + bigSymbol._height;
            if (end > maxStripLength)
            {
                Debug.LogError("Tuning problem: big symbols stip is longer then normal strip");
            }
            maxStripLength = Mathf.Max(maxStripLength, end);
        }

        _bigSymbols = new List<List<SymbolData>>();
        for (int reel = 0; reel < reels._reelsOrder.Count; ++reel)
        {
            List<SymbolData> big = new List<SymbolData>();
            _bigSymbols.Add(big);
            for (int i = 0; i < maxStripLength; ++i)
            {
                big.Add(new SymbolData());
            }
        }

        int bigSymbolId = 0;
        foreach(BigSymbolData bigSymbolData in reels._bigSymbols)
        {
            for (int reelIndex = bigSymbolData._position._reel; reelIndex < bigSymbolData._position._reel + bigSymbolData._width; ++reelIndex)
            {
                for (int position = bigSymbolData._position._position; position < bigSymbolData._position._position + bigSymbolData._height; ++position)
                {
                    if (reelIndex >= _bigSymbols.Count)
                    {
                        Debug.LogError("Reel is out of index. Possibly check big symbol sizes. Big symbol:" + bigSymbolData.ToFancyString());
                    }

                    if (position >= _bigSymbols[reelIndex].Count)
                    {
                        Debug.LogError("Position on reel is out of index. Possibly check big symbol Y position. Big symbol:" + bigSymbolData.ToFancyString());
                    }
                    SymbolData symbolData = _bigSymbols[reelIndex][position];
                    if (symbolData._value != SymbolValue.None)
                    {
                        Debug.LogError("Tuning problem: big symbols overlapping " + bigSymbolData.ToFancyString());
                    }

                    symbolData._value = bigSymbolData._value;
                    symbolData._tallHeight = bigSymbolData._height;
                    // Rows are numbered from the bottom: a symbol starting at 5 with height 3 puts
                    // 2, 1, 0 on rows 5, 6, 7.
                    symbolData._tallPosition = bigSymbolData._height - (position - bigSymbolData._position._position) - 1; //revert the position
                    symbolData._tallPositionX = reelIndex - bigSymbolData._position._reel;
                    symbolData._bigSymbolId = bigSymbolId;
                }
            }
            bigSymbolId++;
        }


        if (_useWeightsBigSymbols)
        {
            //we only generate one set for all the reels, so the big symbols can appear only on stop indexes on one of the reels

            _weightsShuffleBagsBigSymbols = new ShuffleBagCollection<int>(_slotMachine._brain._secureRnd._rand);

            for (int i = 0; i < reels._bigSymbolsWeights.Count; i++)
            {
                if (reels._bigSymbolsWeights[i] > 0)
                {
                    // Bag items are indices into the big-symbol weight list; weights of 0 or less
                    // are left out.
                    _weightsShuffleBagsBigSymbols.Add(i, reels._bigSymbolsWeights[i]);
                }
            }
        }

        // With big symbols on, normal tiles read -1 tall data in GetSymbolAtPosition and Advance.
        foreach (List<int> reel in this._tallPositions)
        {
            for (int i = 0; i < reel.Count; i++)
            {
                reel[i] = -1;
            }
        }
        foreach (List<int> reel in this._tallHeights)
        {
            // Heights exist only for reels that Setup built, so other slots are skipped;
            // _tallPositions needs no such check because Init gave every slot a list.
            if (reel == null)
            {
                continue;
            }
            for (int i = 0; i < reel.Count; i++)
            {
                reel[i] = -1;
            }
        }
    }

    /// <summary>
    /// Weighted reels draw a strip index from their shuffle bag, and other reels take rnd.Range(0,
    /// count - 1); a weighted reel whose bag slot is null returns stop 1.
    /// </summary>
    public int GetRandomPosition(int reelId, UnityRandom rnd)
    {
        if (this._useWeights[reelId])
        {
            if (this._weightsShuffleBags == null || reelId >= this._weightsShuffleBags.Length)
            {
                Debug.LogError("What!");
            }

            var shuffleBag = this._weightsShuffleBags[reelId];
            if (shuffleBag == null)
            {
                return 1;
            }

            return shuffleBag.Next();
        }
        else
        {
            int symbolIndex = (int)rnd.Range(0, this.SymbolsCount(reelId) - 1);
            return symbolIndex;
        }
    }

    /// <summary>
    /// Returns -1 without big symbols, the value GetSymbolsAtPosition treats as no overlay.
    /// Weighted draws use the shared bag; otherwise, including when that bag is missing, the draw
    /// covers the overlay length of reel 0.
    /// </summary>
    public int GetRandomBigSymbolPosition(UnityRandom rnd)
    {
        if (!this._useBigSymbols)
        {
            return -1;
        }
        else if (this._useWeightsBigSymbols)
        {
            if (this._weightsShuffleBagsBigSymbols != null)
            {
                var pos = _weightsShuffleBagsBigSymbols.Next();
                return pos;
            }
            else
            {
                Debug.LogError("what");
            }
        }

        int randPos = (int)rnd.Range(0, _bigSymbols[0].Count - 1);
        return randPos;
    }

    /// <summary>
    /// Installing a bag also forces weighted draws for that reel; the bag array must exist, which
    /// Init creates only under its weight condition.
    /// </summary>
    public void ReplaceReelShuffleBag(int reel, ShuffleBagCollection<int> bag)
    {
        this._weightsShuffleBags[reel] = bag;
        this._useWeights[reel] = true;
    }

    /// <summary>
    /// Dumps all reel data through the error log, ending with a text grid of the overlay.
    /// </summary>
    public void Log()
    {
        Debug.LogError("OrderedReels " + _reelName);
        Debug.LogError("symbols:");
        Debug.LogError(this._symbols.ToFancyString());
        Debug.LogError("_weights:");
        Debug.LogError(this._weights.ToFancyString());
        Debug.LogError("_tallPositions:");
        Debug.LogError(this._tallPositions.ToFancyString());
        Debug.LogError("_tallHeights:");
        Debug.LogError(this._tallHeights.ToFancyString());
        Debug.LogError("_spinningPositions:");
        Debug.LogError(this._spinningPositions.ToFancyString());
        Debug.LogError("_bigSymbols:");
        foreach (var bigReel in this._bigSymbols)
        {
            Debug.LogError(bigReel.ToFancyString());

        }
        Debug.LogError("_weightsBigSymbols:");
        Debug.LogError(this._weightsBigSymbols.ToFancyString());

        this.LogAccBS();
    }

    /// <summary>
    /// Writes one line per reel, with each overlay cell as a five-character field, blank for empty
    /// cells, followed by |.
    /// </summary>
    private void LogAccBS()
    {
        var line1 = string.Empty;
        foreach (var bigReel in this._bigSymbols)
        {
            foreach (var s in bigReel)
            {
                if (s._value == SymbolValue.None)
                {
                    line1 += "     ".PadLeft(5);
                }
                else
                {
                    line1 += s._value.ToString().PadLeft(5);

                }

                line1 += "|";

            }
            line1 += "\n";

        }
        Debug.LogError(line1);
    }
}
