using CodeStage.AntiCheat.ObscuredTypes;
using ZENLANIX;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Debug = ZENLANIX.Debug;

// This script hijacks the PayoutTable and pushes in new entries for our combinations that look
// like normal PayoutTable.Entry types, allowing us to easily modify payouts and pay tables
// from the inspector on each theme like we would for any other pay table item
public sealed class CustomCombinationPayouts : CustomMechanics {
  // Standard 5 of a kind combinations - regular slots and WTP games start here
  public List<Combination> _combinations = new List<Combination>();

  // For "AND" games, i.e game like HF like requires 2 Bells AND 3 Wisemen, these go here
  public List<AndCombination> _andCombinations = new List<AndCombination>();

  // Used internally just to collect all of the combinations for easy iteration later
  private List<CombinationBase> _allCombinations = new List<CombinationBase>();

  /// <summary>
  /// Each combination is appended to the payout table as a left-anchored entry whose source carries
  /// the combination name, so OnProcessPayout can look it up by that name later. Calling Init twice
  /// would add every combination again.
  /// </summary>
  protected override void Init() {
    _combinations.ForEach(a => _allCombinations.Add(a));
    _andCombinations.ForEach(a => _allCombinations.Add(a));
    var payTable = _model._spinResolver._payoutTable;
    foreach (var c in _allCombinations) {
      var entry = new PayoutTable.Entry();
      payTable._payOuts.Add(entry);
      // The entry shares the combination's payouts array by reference, so the payout is read from
      // the inspector values.
      entry._payouts = c._payouts;
      entry._source = PayoutTable.Source.CreateCombination(c._name, c.GetWinSymbol());
      entry._detectionMode = PayoutTable.DetectionMode.OnLeft;
    }

    _model.OnProcessPayout += OnProcessPayout;
  }

  public override void Unload() {
    _model.OnProcessPayout -= OnProcessPayout;
  }

  public class MatchResult {
    public bool _triggered;
    public bool _didSubstitution;
    public SymbolValue[] _replacedSymbols;
  }

  [Serializable]
  public class CombinationBase {
    public string _name;
    public ObscuredDouble[] _payouts;
    public virtual MatchResult Match(SlotMachineSpinResolverModel.ProcessPaylineData data, SlotMachineModel model, PayoutTable.Entry entry) { return new MatchResult(); }
    public virtual SymbolValue GetWinSymbol() { return SymbolValue.None; }
    public virtual int GetWinCount() { return 0; }

    public bool _isSpecial;
  }

  // 5 of a kind supporting wild substitutions style combination that allows multiple
  // symbols per row i.e [Lit, Lit or Moon, Lit or Moon, Lit or Moon, Lit or Moon]
  // which would match a normal Moon or Lit substitution, BUT
  // more importantly it detects the JACKINDEX case where you match [M, S, S, S, S] or [S, S, S, S, M]
  // with substitutions happening that would lead to the wrong payout if we just matched one at a time per payline
  [Serializable]
  public class Combination : CombinationBase {
    [Serializable]
    public class SymbolGroup {
      public List<SymbolValue> _s;
    }
    public List<SymbolGroup> _symbols;

    public bool _allowFullWilds;
    /// <summary>
    /// A payline matches only when every position equals one of the allowed symbols for that slot
    /// or can be substituted for one. A payline longer than the number of symbol groups never
    /// matches.
    /// </summary>
    public override MatchResult Match(SlotMachineSpinResolverModel.ProcessPaylineData data, SlotMachineModel model, PayoutTable.Entry entry) {
      var result = new MatchResult() { _replacedSymbols = (SymbolValue[])data._symbols.Clone() };

      int numWild = 0;

      for (int i = 0; i < data._symbols.Length; i++) {
        SymbolValue s = data._symbols[i];
        if (i >= _symbols.Count) {
          result._triggered = false;
          return result;
        }

        var substituations = _symbols[i]._s;
        bool success = false;

        if (substituations.Contains(s)) {
          success = true;
        }

        if (!success) {
          // A wild position adds one to numWild, however many allowed symbols it can substitute.
          foreach (SymbolValue o in substituations) {
            // Make sure to use the machian substitution rules
            if (model._spinResolver.CanSubstitute(data._symbols[i], o, i)) {
              if (!success) {
                numWild += 1;
              }
              success = true;
              result._didSubstitution = true;
              // The replaced symbols hold the substituted target, so the new payline data sees the
              // symbol that was matched rather than the wild.
              result._replacedSymbols[i] = o;
            }
          }
        }

        if (!success) {
          result._triggered = false;
          return result;
        }
      }

      if (_allowFullWilds) {
        result._triggered = true;
        return result;
      } else {
        // Without full wilds, an all-wild line is rejected. For example, with 5 positions and
        // numWild 5 nothing is awarded.
        if (numWild == data._symbols.Length) {
          // If combination is all wild, we don't want to match (i.e { j=5 zw=2 } match for 5 jokers not valid)
          result._triggered = false;
          return result;
        }
      }

      result._triggered = true;
      return result;
    }

    /// <summary>
    /// Uses the first allowed symbol of the first group, or None when the groups are empty.
    /// </summary>
    public override SymbolValue GetWinSymbol() {
      if (_symbols.Count > 0 && _symbols[0]._s.Count > 0) {
        return _symbols[0]._s[0];
      }
      return SymbolValue.None;
    }

    public override int GetWinCount() {
      return _symbols.Count;
    }
  }

  // Describes a counting "AND" combination
  // i.e HF: 2 bells AND 3 wisemen
  [Serializable]
  public class AndCombination : CombinationBase {
    [Serializable]
    public class ConditionPart {
      public int _count;
      public List<SymbolValue> _symbols;
    }

    public ConditionPart _leftPart;
    public ConditionPart _rightPart;

    /// <summary>
    /// The counts must equal each part's _count exactly and are not minimums. A symbol listed in
    /// both parts counts toward both.
    /// </summary>
    public override MatchResult Match(SlotMachineSpinResolverModel.ProcessPaylineData data, SlotMachineModel model, PayoutTable.Entry entry) {
      int leftCount = 0;
      int rightCount = 0;
      var result = new MatchResult() { _replacedSymbols = (SymbolValue[])data._symbols.Clone() };
      for (int i = 0; i < data._symbols.Length; i++) {
        SymbolValue s = data._symbols[i];
        if (_leftPart._symbols.Contains(s)) {
          leftCount++;
        }
        if (_rightPart._symbols.Contains(s)) {
          rightCount++;
        }
      }
      if (leftCount == _leftPart._count && rightCount == _rightPart._count) {
        result._triggered = true;
        return result;
      } else {
        result._triggered = false;
        return result;
      }
    }

    /// <summary>
    /// Throws when the left part has no symbols.
    /// </summary>
    public override SymbolValue GetWinSymbol() {
      return _leftPart._symbols[0];
    }

    public override int GetWinCount() {
      return _leftPart._count + _rightPart._count;
    }
  }

  /// <summary>
  /// Entries are matched back to combinations by name, so names must be unique. Entries with no
  /// custom combination fall through unchanged.
  /// </summary>
  private void OnProcessPayout(PayoutTable.Entry entry, SlotMachineSpinResolverModel.ProcessPaylineData data) {
    if (_model._themeConfig._use1024Paylines) {
      Debug.LogError("OnProcessPayout not called yet for WTP machines");
    }

    var combination = _allCombinations.Find(c => c._name == entry._source._name);
    if (combination == null) {
      return;
    }

    var result = combination.Match(data, _model, entry);

    if (result._triggered) {
      if (!_brain._slotMachine._simulatorRunning) {
        Debug.Log("Combo match " + combination._name);
      }

      // The payout comes from the entry's payouts at the combination's win count. For example, an
      // AND combination of 2 plus 3 reads the payout for 5.
      var newData = new SlotMachineSpinResolverModel.ProcessPaylineData(data, result) {
      };
      var pr = new PaylineResult(_model, PaylineResultMatchType.InARow, combination.GetWinSymbol(),
        combination.GetWinCount(), true, combination._name) {
        _symbolPositions = newData._positions,
        _processPaylineData = newData,
        _tag = "combo:" + combination._name,
        _isSpecialCombination = combination._isSpecial
      };
      pr._match = PaylineResultMatchType.InARow;
      pr._payOut = pr.NormalizePayout(entry.GetPayout(combination.GetWinCount()));
      pr._showPayline = true;
      data._results.Add(pr);
    }
  }
}
