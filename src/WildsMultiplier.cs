/*
 * Multiplies line and scatter wins that involve wild symbols during spin resolution, and records
 * which wild cells contributed. ApplyMultiplier draws multipliers, either once per spin or once
 * per visible wild cell on the final board. The draws come from a constant or from weighted
 * shuffle bags built from a text config keyed by free-spin count. It then walks the payline and
 * scatter results and scales payouts according to MultiplierLogic. Ways-style results are rescored
 * way by way in ApplyMultiplierWTP. _triggered is reset on each reel spin and set when a result is
 * multiplied; _wilds is cleared and refilled on every call.
 */
using System.Collections.Generic;
using NPack;
using UnityEngine;
using URandom;
using ZENLANIX;
using Debug = ZENLANIX.Debug;

public sealed class WildsMultiplier : CustomMechanics
{
    public List<WildEntry> _wilds
    {
        get;
        private set;
    }

    public MultiplierLogic _multiplierLogic;
    public MulitiplierGeneration _mulitiplierGeneration;

    public TextAsset _configWeights;
    public bool _stackMultipliers;
    /// <summary>
    /// Returned by GetMultiplier in both constant modes, in place of a bag draw.
    /// </summary>
    public int _constantMulitplier = 3;

    /// <summary>
    /// Maps each config key to a table of multiplier against weight. It is parsed once in Init,
    /// while the two collections below are rebuilt from it on every ApplyMultiplier call.
    /// </summary>
    private Dictionary<int, Dictionary<int, int>> _weightsConfig = new Dictionary<int, Dictionary<int, int>>();
    private Dictionary<int, ShuffleBagCollection<int>> _weightsBags = new Dictionary<int, ShuffleBagCollection<int>>();
    private Dictionary<int, List<int>> _weights = new Dictionary<int, List<int>>();

    protected override void Init()
    {
        _wilds = new List<WildEntry>();

        ReadConfigs();
        // Lets OnSpinReels reset _triggered at the start of each spin; Unload removes the handler.
        _model.OnSpinReels += OnSpinReels;
    }

    public override void Unload()
    {
        _model.OnSpinReels -= OnSpinReels;
    }
    
    public void ApplyMultiplier(SlotMachineSpinResolverModel.RawSpinResults rawSpinResults, int fsCount)
    {
        _wilds.Clear();
        // Bags are rebuilt from the config on every call, so no bag state carries over between
        // spins.
        InitWeights();
        var board = _model._symbolCollectionManagerModel._finalBoard;

        var m = new Multipliers();
        bool shouldApply = false;
        switch (_mulitiplierGeneration)
        {
            case MulitiplierGeneration.OneForAll:
                // A single draw serves the whole spin, and nothing is applied unless it exceeds 1.
                m._multiplier = GetMultiplier(fsCount, ref m._multiplierIndex);
                if (m._multiplier > 1) shouldApply = true;
                break;
            case MulitiplierGeneration.Individual:
                // Builds a [reel][visible row] grid where every cell is 1 except Hi_Wild cells,
                // each of which gets its own draw. _multiplierIndex ends up holding the index of
                // the last draw.
                m._individual = new int[_model._reelsConfig._NumReels][];
                for (int reel = 0; reel < _model._reelsConfig._NumReels; reel++)
                {
                    m._individual[reel] = new int[_model._reelsConfig._Reels[reel]._NumSymbolsVisible];
                    for (int i = 0; i < m._individual[reel].Length; i++)
                    {
                        int mult = 1;
                        if (board[reel][i]._symbolValue == SymbolValue.Hi_Wild)
                            mult = GetMultiplier(fsCount, ref m._multiplierIndex);
                        m._individual[reel][i] = mult;

                        if (mult > 1) shouldApply = true;
                    }
                }
                break;
        }

        // When every draw is 1, no result is touched and _triggered keeps its value.
        if (shouldApply)
        {
            for (int i = 0, c = rawSpinResults._paylines.Count; i < c; i++)
            {
                var paylines = rawSpinResults._paylines[i];
                // Null payline lists are skipped, but the scatter list is passed as-is and must be
                // non-null.
                if (paylines != null)
                    ApplyMultiplier(paylines, fsCount, m);
            }

            ApplyMultiplier(rawSpinResults._scatter, fsCount, m);
        }
    }

    private void ApplyMultiplier(List<PaylineResult> results, int fsCount, Multipliers m)
    {
        var board = _model._symbolCollectionManagerModel._finalBoard;

        foreach (PaylineResult r in results)
        {
            switch (_multiplierLogic)
            {
                // Any result whose paying symbol isn't the wild itself is scaled, but only when
                // GetMultiplierForPayline yields more than 1; only those results record their wild
                // cells.
                case MultiplierLogic.ConstantMultiplier:
                    if (r._symbol != SymbolValue.Hi_Wild)
                    {
                        int mult = GetMultiplierForPayline(r, m, _stackMultipliers);

                        if (mult > 1)
                        {
                            r._payOut *= mult;
                            r._multiplier = mult;
                            _triggered = true;
                            GetWildsFromBoard(board, r, m);
                        }
                    }
                    break;
                // Every result, including scatters, is scaled by the spin-wide multiplier whether
                // or not a wild is present, and no wild cells are recorded.
                case MultiplierLogic.ConstantMulitiplierNoWilds:
                    r._payOut *= m._multiplier;
                    r._multiplier = m._multiplier;
                    _triggered = true;
                    break;
                // In the shuffle-bag and free-spin modes, only lines where Hi_Wild substituted for
                // another symbol are affected, so all-wild lines are skipped. Results without
                // process data are ignored silently if they are scatters and logged otherwise.
                default:
                    if (r._processPaylineData != null)
                    {
                        if (r._symbol != SymbolValue.Hi_Wild && r._processPaylineData.HasSymbolSubstitution(SymbolValue.Hi_Wild))
                        {
                            _triggered = true;
                            // With 1024 ways and more than one way accumulated, each way is
                            // rescored separately instead of multiplying the whole payout once.
                            if (_model._themeConfig._use1024Paylines && r._accumulate > 1)
                            {
                                ApplyMultiplierWTP(r, m, board);
                            }
                            else
                            {
                                int mult = GetMultiplierForPayline(r, m, _stackMultipliers);
                                r._payOut *= mult;
                                r._multiplier = mult;
                            }
                            GetWildsFromBoard(board, r, m);
                        }
                    }
                    else if (r._match != PaylineResultMatchType.Scatter)
                    {
                        Debug.LogError("Why null here");
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// In OneForAll mode, the result depends on the count of active wild substitutions: 0 gives 1;
    /// with stacking, the multiplier is raised to that count, so multiplier 2 with 3 wilds gives 8;
    /// without stacking it stays 2. In Individual mode, it is the product of the cell multipliers
    /// over every position in the result; non-wild cells are 1, so wilds at 2 and 3 give 6.
    /// </summary>
    private int GetMultiplierForPayline(PaylineResult r, Multipliers m, bool stack)
    {
        int mult = 1;

        switch (_mulitiplierGeneration)
        {
            case MulitiplierGeneration.OneForAll:
                int subsC = r.NumActiveSubstitutions(SymbolValue.Hi_Wild);
                if (subsC > 0)
                {
                    if (stack) mult = (int)Mathf.Pow(m._multiplier, subsC);
                    else mult = m._multiplier;
                }
                break;
            case MulitiplierGeneration.Individual:
                for (int i = 0; i < r._symbolPositions.Length; i++)
                {
                    var multSpecific = m._individual[r._reelPositions[i]][r._symbolPositions[i]];
                    mult *= multSpecific;
                }
                break;
        }

        return mult;
    }

    private void ApplyMultiplierWTP(PaylineResult r, Multipliers m, SymbolSpriteData[][] board)
    {
        // baseWin is the pay of a single way: the payout divided by the number of accumulated
        // ways.
        double baseWin = r._payOut / r._accumulate;
        int mult = 0;
        int i1 = -1;
        int i2 = -1;
        int i3 = -1;
        int i4 = -1;
        int i5 = -1;
        // Requires exactly five per-reel position lists. _count must be between 2 and 5 for any
        // way to be processed.
        var byReels = r._positionsByReel;
        int count1 = byReels[0].Count;
        int count2 = byReels[1].Count;
        int count3 = byReels[2].Count;
        int count4 = byReels[3].Count;
        int count5 = byReels[4].Count;

        // Enumerates every combination of one position per reel across the first _count reels.
        // Indices for reels beyond _count stay -1, so ProcessOneWay leaves those reels out. Each
        // way adds its own multiplier, or 1, to mult. For example, 4 ways with a base of 10, where
        // two ways hit a ×2 wild, give 2+2+1+1 = 6, so the payout becomes 60.
        i1 = 0;
        for (; i1 < count1; i1++)
        {
            i2 = 0;
            for (; i2 < count2; i2++)
            {
                if (r._count == 2)
                {
                    ProcessOneWay(i1, i2, i3, i4, i5, r, board, m, ref mult);
                    continue;
                }

                i3 = 0;
                for (; i3 < count3; i3++)
                {
                    if (r._count == 3)
                    {
                        ProcessOneWay(i1, i2, i3, i4, i5, r, board, m, ref mult);
                        continue;
                    }

                    i4 = 0;
                    for (; i4 < count4; i4++)
                    {
                        if (r._count == 4)
                        {
                            ProcessOneWay(i1, i2, i3, i4, i5, r, board, m, ref mult);
                            continue;
                        }

                        i5 = 0;
                        for (; i5 < count5; i5++)
                        {
                            if (r._count == 5)
                            {
                                ProcessOneWay(i1, i2, i3, i4, i5, r, board, m, ref mult);
                            }
                        }
                    }
                }
            }
        }

        if (mult > 1)
        {
            //no need to test for mult of 1 (substitutions present but no wilds)
            r._payOut = mult * baseWin;
            r._multiplier = mult;
        }
    }

    /// <summary>
    /// Collects the positions of one way. In OneForAll mode, it adds the shared multiplier if any
    /// wild lies on the way, raised to the power of the wild count when stacking, and adds 1
    /// otherwise. In Individual mode, it adds the product of the cell multipliers, falling back to
    /// 1 when that product is not positive.
    /// </summary>
    private void ProcessOneWay(int a, int b, int c, int d, int e, PaylineResult r, SymbolSpriteData[][] board, Multipliers m, ref int multAcc)
    {
        var byReels = r._positionsByReel;
        var wayPositions = new List<SymbolPosition>();
        if (a != -1) wayPositions.Add(byReels[0][a]);
        if (b != -1) wayPositions.Add(byReels[1][b]);
        if (c != -1) wayPositions.Add(byReels[2][c]);
        if (d != -1) wayPositions.Add(byReels[3][d]);
        if (e != -1) wayPositions.Add(byReels[4][e]);

        switch (_mulitiplierGeneration)
        {
            case MulitiplierGeneration.OneForAll:
                var mult = m._multiplier;
                var symbolCount = SlotMachineSpinResolverModel.GetSymbolCountOnPositions(SymbolValue.Hi_Wild, board, wayPositions);
                
                if (symbolCount > 0)
                {
                    if (_stackMultipliers) mult = (int)Mathf.Pow(mult, symbolCount);
                    multAcc += mult;
                }
                else
                {
                    multAcc += 1;
                }
                break;
            case MulitiplierGeneration.Individual:
                int product = 1;
                for (int i = 0; i < wayPositions.Count; i++)
                {
                    var symPos = wayPositions[i];
                    product *= m._individual[symPos._reel][symPos._position];
                }
                if (product > 0)
                {
                    multAcc += product;
                }
                else
                {
                    multAcc += 1;
                }
                break;
        }
    }

    /// <summary>
    /// Adds one WildEntry per Hi_Wild cell the result covers, skipping cells already recorded by
    /// earlier results. _row receives the reel index and _col the position on that reel.
    /// </summary>
    private void GetWildsFromBoard(SymbolSpriteData[][] board, PaylineResult r, Multipliers m)
    {
        if(r == null || r._symbolPositions == null)
        {
            return;
        }
        for (int i = 0; i < r._symbolPositions.Length; i++)
        {
            SymbolValue sv = board[r._reelPositions[i]][r._symbolPositions[i]]._symbolValue;
            if (sv == SymbolValue.Hi_Wild)
            {
                bool found = false;
                for (int j = 0; j < _wilds.Count; j++)
                {
                    var wild = _wilds[j];
                    if (r._reelPositions[i] == wild._row && r._symbolPositions[i] == wild._col)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // Records the cell's own multiplier in Individual mode and the shared one
                    // otherwise. _index is the spin-level index of the last draw.
                    int mult = (_mulitiplierGeneration == MulitiplierGeneration.Individual) ? m._individual[r._reelPositions[i]][r._symbolPositions[i]] : m._multiplier;
                    _wilds.Add(new WildEntry()
                    {
                        _row = r._reelPositions[i],
                        _col = r._symbolPositions[i],
                        _multiplier = mult,
                        _index = m._multiplierIndex
                    });
                }
            }
        }
    }

    private void OnSpinReels()
    {
        _triggered = false;
    }

    /// <summary>
    /// Both constant modes return _constantMulitplier without touching index. Otherwise the bag key
    /// is the free-spin count for DependsOnNumberOfFreeSpins and -1 for the other modes, and a
    /// missing key yields 1. index becomes the drawn value's position in that key's list; for
    /// example, list [2,3,5] with a draw of 5 gives 2. index stays 1 when the value isn't listed.
    /// </summary>
    private int GetMultiplier(int fsNum, ref int index)
    {
        if (_multiplierLogic == MultiplierLogic.ConstantMultiplier)
        {
            return _constantMulitplier;
        }
        if (_multiplierLogic == MultiplierLogic.ConstantMulitiplierNoWilds)
        {
            return _constantMulitplier;
        }

        int key = (_multiplierLogic == MultiplierLogic.DependsOnNumberOfFreeSpins) ? fsNum : -1;
        ShuffleBagCollection<int> shuffle = null;
        if (_weightsBags.ContainsKey(key))
        {
            shuffle = _weightsBags[key];
        }
        List<int> secondLayerList = null;
        if (_weights.ContainsKey(key))
        {
            secondLayerList = _weights[key];
        }
        int mult = 1;
        if (shuffle != null)
        {
            mult = shuffle.Next();
        }
        index = 1;
        if (secondLayerList != null)
        {
            for (int i = 0; i < secondLayerList.Count; i++)
            {
                if (secondLayerList[i] == mult)
                {
                    index = i;
                    break;
                }
            }
        }
        return mult;
    }

    /// <summary>
    /// Each non-empty line not starting with # takes the form key:mult-weight, with entries
    /// separated by spaces or commas; for example, "3: 2-70, 5-30" maps key 3 to {2:70, 5:30}.
    /// Lines without exactly one colon split are skipped, as are entries not of the form a-b.
    /// Non-numeric parts make int.Parse throw, and a repeated key or multiplier makes
    /// Dictionary.Add throw.
    /// </summary>
    private void ReadConfigs()
    {
        if (_configWeights == null)
            return;

        string text = _configWeights.text;

        if (text == null)
            return;

        _weightsConfig = new Dictionary<int, Dictionary<int, int>>();

        string[] lines = text.Split(new string[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);

        int lineNumber = 0;
        foreach (string line in lines)
        {
            lineNumber++;

            if (line.StartsWith("#"))
                continue;

            string[] secondLevel = line.Split(new string[] { ":" }, System.StringSplitOptions.RemoveEmptyEntries);

            if (secondLevel.Length != 2)
                continue;

            int fs = int.Parse(secondLevel[0]);

            var weightsPerFS = new Dictionary<int, int>();

            string[] separateSecondLevel = secondLevel[1].Split(new string[] { " ", "," }, System.StringSplitOptions.RemoveEmptyEntries);

            foreach (string secS in separateSecondLevel)
            {
                string[] res = secS.Split(new string[] { "-" }, System.StringSplitOptions.RemoveEmptyEntries);
                if (res.Length != 2)
                    continue;

                int mult = int.Parse(res[0]);
                int weight = int.Parse(res[1]);

                weightsPerFS.Add(mult, weight);
            }

            _weightsConfig.Add(fs, weightsPerFS);
        }
    }

    /// <summary>
    /// Each key gets a bag holding each multiplier with its configured weight, plus a list of the
    /// same multipliers in the same order for GetMultiplier's index lookup. An empty config leaves
    /// no bags, so every draw is 1.
    /// </summary>
    private void InitWeights()
    {
        if (_weightsConfig == null)
            return;

        var rand = _model._brain._secureRnd._rand;

        _weightsBags = new Dictionary<int, ShuffleBagCollection<int>>();
        _weights = new Dictionary<int, List<int>>();

        foreach (KeyValuePair<int, Dictionary<int, int>> firstLayer in _weightsConfig)
        {
            var fs = firstLayer.Key;
            var bag = new ShuffleBagCollection<int>(rand);

            var secondLayerList = new List<int>();
            var secondLayer = firstLayer.Value;
            foreach (KeyValuePair<int, int> secondLayerElement in secondLayer)
            {
                bag.Add(secondLayerElement.Key, secondLayerElement.Value);
                secondLayerList.Add(secondLayerElement.Key);
            }
            _weights.Add(fs, secondLayerList);
            _weightsBags.Add(fs, bag);
        }
    }

    public enum MulitiplierGeneration
    {
        OneForAll,
        Individual
    }

    /// <summary>
    /// Apart from DependsOnNumberOfFreeSpins, the two shuffle-bag modes both draw from key -1 and
    /// take the same path in ApplyMultiplier; whether powers are taken depends on
    /// _stackMultipliers.
    /// </summary>
    public enum MultiplierLogic
    {
        DependsOnNumberOfFreeSpins,
        SimpleShuffleBag,
        ConstantMultiplier,
        StackingShuffleBag,
        ConstantMulitiplierNoWilds
    }

    public class WildEntry
    {
        public int _row = -1;
        public int _col = -1;
        public int _multiplier = 1;
        public int _index = 1;
    }

    /// <summary>
    /// Holds one spin's draws. _individual is indexed [reel][visible row] and stays null in
    /// OneForAll mode.
    /// </summary>
    private class Multipliers
    {
        public int _multiplier = 1;
        public int[][] _individual;
        public int _multiplierIndex;
    }
}
