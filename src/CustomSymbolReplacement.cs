/*
 * Chooses, for each special symbol, which real symbol it shows on the reels. In group mode one
 * weighted group supplies the replacements for SP1, SP2 and so on in order; in pair mode each
 * special symbol has its own weighted shuffle bag, filled from a text asset or from inspector
 * entries. Init gives the override map its initial values, GenerateNewMysts redraws it before each
 * board or copies server values, and GetReplacement answers lookups from the map.
 */
using System.Collections.Generic;
using UnityEngine;
using URandom;
using System;
using System.Text.RegularExpressions;
using System.Linq;
using FC;

public sealed class CustomSymbolReplacement : CustomSymbolReplacementBase
{
    public TextAsset _SymbolReplacementData;
    public SymbolReplacementWeight[] _globalWeights;

    public bool _useGroupWeights; //groups of mysteries
    public Weights[] _groupWeights;


    [Serializable]
    public class Weights
    {
        public int weight;
        public SymbolValue[] replacements;
    }


    [Serializable]
    public class SymbolReplacementWeight
    {
        public SymbolValue _specialSymbolToReplace;
        public SymbolValue _replacementSymbol;
        public int _weight;
    }


    /// <summary>
    /// Per special symbol, a bag of its weighted replacements; null under server spins, where the
    /// values come from the server instead.
    /// </summary>
    Dictionary<SymbolValue, ShuffleBagCollection<SymbolValue>> _shuffleBags;
    ShuffleBagCollection<Weights> _groupBag;



    protected override void Init()
    {
        base.Init();

        _overrideSymbols = new Dictionary<SymbolValue, SymbolValue>();

        if (_useGroupWeights) {
            // Under server spins no local bag is built, but the override keys are still registered
            // so the base can order them against the server array.
            if (!ServerSpinsManager.UseServerSpins) {
                _groupBag = new ShuffleBagCollection<Weights>(_brain._rnd._rand);
            } else {
                _groupBag = null;
            }

            InitGroups();
        } else {
            if (!ServerSpinsManager.UseServerSpins) {
                _shuffleBags = new Dictionary<SymbolValue, ShuffleBagCollection<SymbolValue>>();
            } else {
                _shuffleBags = null;
            }

            if (_SymbolReplacementData != null) {
                InitTextData(_SymbolReplacementData.text);
            } else {
                Dictionary<SymbolValue, List<SymbolValue>> tempShuffleBagForSorting = new Dictionary<SymbolValue, List<SymbolValue>>();

                for (int i = 0, c = _globalWeights.Length; i < c; ++i) {
                    SymbolValue specialSymbolToReplace = _globalWeights[i]._specialSymbolToReplace;
                    SymbolValue replacementSymbol = _globalWeights[i]._replacementSymbol;

                    AddGlobalWeightsData(specialSymbolToReplace, replacementSymbol, _globalWeights[i]._weight);

                    if (!tempShuffleBagForSorting.ContainsKey(specialSymbolToReplace)) {
                        tempShuffleBagForSorting.Add(specialSymbolToReplace, new List<SymbolValue> { replacementSymbol });
                    } else {
                        tempShuffleBagForSorting[specialSymbolToReplace].Add(replacementSymbol);
                    }
                }

                foreach (KeyValuePair<SymbolValue, List<SymbolValue>> kvp in tempShuffleBagForSorting) {
                    // The first board's value is an unweighted pick among the listed replacements;
                    // the weights only take effect from GenerateNewMysts onward.
                    _overrideSymbols[kvp.Key] = kvp.Value[UnityEngine.Random.Range(0, kvp.Value.Count)];
                }
            }
        }

        // Must run after the map is filled, because the sorted key list it builds is what indexes
        // the server replacement array.
        SetupSortedReplacements();
    }



    private void AddGlobalWeightsData(SymbolValue oldSymbol, SymbolValue newSymbol, int weight)
    {
        // The first entry for a symbol registers its key with None and creates its bag; later
        // entries for that symbol only add weight to the same bag.
        if (!_overrideSymbols.ContainsKey(oldSymbol)) {
            if (_shuffleBags != null) {
                _shuffleBags.Add(oldSymbol, new ShuffleBagCollection<SymbolValue>(Brain.instance._rnd._rand));
            }


            SymbolValue emptyItem = SymbolValue.None;

            _overrideSymbols.Add(oldSymbol, emptyItem);
        }


        if (_shuffleBags != null) {
            _shuffleBags[oldSymbol].Add(newSymbol, weight);
        }
    }



    private void InitTextData(string data)
    {
        int index = 0;

        string[] values = new string[3];

        // Each word token fills the next slot of a triple (special symbol, replacement, weight),
        // so the tokens SP1, Mid4 and 10 add Mid4 with weight 10 to SP1's bag; a trailing
        // incomplete triple is ignored.
        foreach (Match match in Regex.Matches(data, @"(\w+)(?:[\t\n\r]*)")) {
            values[index] = match.Groups[1].Value;

            index++;

            if (index == 3) {
                index = 0;

                var oldSymbol = SlotMachineSpinResolverModel.StringToSymbolValue(values[0]);
                var newSymbol = SlotMachineSpinResolverModel.StringToSymbolValue(values[1]);
                var weight = Int32.Parse(values[2]);


                AddGlobalWeightsData(oldSymbol, newSymbol, weight);
            }
        }
    }



    private void InitGroups()
    {
        // This uniform pick only sets the first board's values; later boards draw groups by weight
        // from the bag.
        int activeGroup = UnityEngine.Random.Range(0, _groupWeights.Length);


        for (int g = 0, c = _groupWeights.Length; g < c; ++g) {
            if (_groupBag != null) {
                _groupBag.Add(_groupWeights[g], _groupWeights[g].weight);
            }


            var weights = _groupWeights[g];
            var replacements = weights.replacements;

            for (int i = 0; i < replacements.Length; ++i) {
                // Replacement i of every group targets SP(i+1), so a group listing Mid4 then Mid5
                // maps SP1 to Mid4 and SP2 to Mid5; only the active group writes its values, the
                // others just register the key with None.
                var symbol = GetSpecialSymbol(i + 1);


                if (!_overrideSymbols.ContainsKey(symbol)) {
                    _overrideSymbols.Add(symbol, (g == activeGroup) ? replacements[i] : SymbolValue.None);
                } else {
                    if (g == activeGroup) {
                        _overrideSymbols[symbol] = replacements[i];
                    }
                }
            }
        }
    }



    private SymbolValue GetSpecialSymbol(int num)
    {
        string prefix = "SP";

        return SlotMachineSpinResolverModel.StringToSymbolValue(prefix + num);
    }



    public override void GenerateNewMysts()
    {
        if (ServerSpinsManager.UseServerSpins) {
            GetServerSpinMysts();
        } else if (_useGroupWeights) {
            var replacements = _groupBag.Next().replacements;

            for (int i = 0, c = replacements.Length; i < c; ++i) {
                var symbol = GetSpecialSymbol(i + 1);

                _overrideSymbols[symbol] = replacements[i];
            }
        } else {
            foreach (KeyValuePair<SymbolValue, ShuffleBagCollection<SymbolValue>> kvp in _shuffleBags) {
                SymbolValue elem = kvp.Value.Next();

                _overrideSymbols[kvp.Key] = elem;
            }


            // Resolves one hop of chaining: if SP1 drew SP2 and SP2 currently maps to Mid4, SP1
            // becomes Mid4.
            foreach (KeyValuePair<SymbolValue, ShuffleBagCollection<SymbolValue>> kvp in _shuffleBags) {
                if (_overrideSymbols.ContainsKey(_overrideSymbols[kvp.Key])) {
                    _overrideSymbols[kvp.Key] = _overrideSymbols[_overrideSymbols[kvp.Key]];
                }
            }
        }
    }



    protected override SymbolValue GetReplacement(SymbolValue old, int reel)
    {
        if (_overrideSymbols.ContainsKey(old)) {
            return _overrideSymbols[old];
        }

        // An unknown symbol is logged and shown unchanged rather than failing the board.
        FC.Debug.LogError("CustomSymbolReplacement.GetReplacement: No Replacement found for " + old);

        return old;
    }
}
