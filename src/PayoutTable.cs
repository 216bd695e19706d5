/*
 * Holds a flat list of payout entries, each keyed by a Source (a single symbol, a named symbol
 * group or a named combination) plus a detection mode. Every lookup scans the list in order and
 * returns the first match, or null when nothing matches. An entry's payouts are indexed by hit
 * count minus one, and counts outside the array pay 0.
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using CodeStage.AntiCheat.ObscuredTypes;

public class PayoutTable
{
    public List<Entry> _payOuts = new List<Entry>();

    public Entry GetPayout(SymbolValue sv)
    {
        // Detection mode is not checked, so if a symbol has entries for both modes, the one listed
        // first is returned.
        return _payOuts.Find(a => (a._source._type == Source.Type.SymbolValue) && (a._source._symbol == sv));
    }

    public Entry GetPayoutWithDetectionMode(SymbolValue sv, DetectionMode mode)
    {
        return _payOuts.Find(a => ((a._source._type == Source.Type.SymbolValue) && (a._source._symbol == sv) && (a._detectionMode == mode)));
    }

    /// <summary>
    /// Only single-symbol entries in the given mode are compared, and each is judged by its payout
    /// at this count.
    /// </summary>
    public Entry GetHighestPayoutWithDetectionMode(int count, DetectionMode mode)
    {
        // Because the running best starts at 0, an entry paying zero or less is never picked, and
        // null comes back if none pays more. The strict comparison keeps the earliest entry on
        // ties.
        double highest = 0;
        Entry best = null;
        for (int i = 0; i < _payOuts.Count; i++)
        {
            var entry = _payOuts[i];
            if (entry._detectionMode != mode)
                continue;
            if (entry._source._type != Source.Type.SymbolValue)
                continue;
            // The count must be at least 1 and fit the array; count 3 needs Length of 3 or more
            // and reads index 2.
            if ((entry._payouts.Length > count - 1) && (count > 0))
            {
                ObscuredDouble value = entry._payouts[count - 1];
                if (value > highest)
                {
                    highest = value;
                    best = entry;
                }
            }
        }
        return best;
    }

    public bool ContainsPayout(SymbolValue sv)
    {
        return GetPayout(sv) != null;
    }

    public Entry GetPayoutForGroup(string groupName)
    {
        return _payOuts.Find(a => (a._source._type == Source.Type.SymbolsGroup) && (a._source._name == groupName));
    }

    public List<Entry> GetGroupPayouts()
    {
        var result = new List<Entry>();
        foreach (var entry in _payOuts)
        {
            if (entry._source._type == Source.Type.SymbolsGroup)
                result.Add(entry);
        }
        return result;
    }

    public Entry GetPayoutForCombination(string name)
    {
        return _payOuts.Find(a => (a._source._type == Source.Type.Combination) && (a._source._name == name));
    }

    public bool ContainsPayoutForGroup(string groupName)
    {
        return GetPayoutForGroup(groupName) != null;
    }



    public class Source
    {
        public enum Type
        {
            SymbolValue,
            SymbolsGroup,
            Combination,
        }

        public Source()
        { }

        public static Source CreateSymbol(SymbolValue symbol)
        {
            // The name is taken from the symbol's ToString, so group and combination names are not
            // needed here.
            var o = new Source() { _symbol = symbol, _type = Type.SymbolValue, _name = symbol.ToString() };
            return o;
        }

        public static Source CreateGroup(string name, List<SymbolValue> sy)
        {
            var source = new Source() { _type = Type.SymbolsGroup, _name = name, _symbols = sy };
            // The group's key symbol is its first listed symbol. An empty list is logged, leaves
            // the key at its default, and the source is still returned.
            if (sy.Count > 0)
                source._symbol = sy[0];
            else
                ZENLANIX.Debug.LogError("Bad symbol list for group: " + name);
            return source;
        }



        public static Source CreateCombination(string name, SymbolValue winSymbol)
        {
            var source = new Source() { _type = Type.Combination, _name = name, _symbol = winSymbol };
            return source;
        }

        /// <summary>
        /// Win pattern name
        /// </summary>
        public string _name = string.Empty;
        public Type _type;
        /// <summary>
        /// Key symbol. Using by evaluator.
        /// </summary>
        public SymbolValue _symbol;
        /// <summary>
        /// For group. Use 'CreateGroup'!
        /// </summary>
        public List<SymbolValue> _symbols;
    }

    public class Entry
    {
        public Source _source;

        public ObscuredDouble[] _payouts;
        public DetectionMode _detectionMode;

        public Entry()
        { }

        /// <summary>
        /// With payouts {0.5, 2, 10}, count 2 gives 2, while count 0 or 4 gives 0.
        /// </summary>
        public double GetPayout(int count)
        {
            if (_payouts == null)
                return 0;
            else
                if ((count > 0) && (count - 1 < _payouts.Length))
                    return _payouts[count - 1];
                else
                    return 0; // Use this for dynamic symbol without settled 'PlusOne' payout.
        }
    }

    /// <summary>
    /// The mode is part of the lookup key alongside the source.
    /// </summary>
    public enum DetectionMode
    {
        OnLeft,
        OnAny,
    }
}
