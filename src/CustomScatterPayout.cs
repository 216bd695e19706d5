/*
 * Adds a scatter payout for a chosen symbol, or for a named scatter group, during payline
 * evaluation. The multiplier comes either from one flat value or from a per-count table covering
 * two to ten symbols. When _prioritiseByPayout is set, ordinary line wins on the same symbol
 * compete with the scatter: any line paying more cancels it, and otherwise those lines are
 * removed. The scatter result is created if the resolver produced none. Its payout is set from the
 * multiplier, optionally normalised, and _payout holds that multiplier times the last bet.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public sealed class CustomScatterPayout : CustomMechanics
{
  public bool _useGroupPayline = false;
  public string _groupName;
  public bool _payoutDependsOnSymbolNumber;
  /// <summary>
  /// Multiplier for two symbols; left at zero, two symbols pay nothing.
  /// </summary>
  public float _payoutMultiplierX2 = 0f;
  public bool _normalizePayout;
  // Removes any and all lines that pay less than this multipler
  public bool _prioritiseByPayout;

  /// <summary>
  /// Credits paid by the last evaluation; zero when no scatter paid.
  /// </summary>
  public double _payout { get; private set; }

  public SymbolValue _symbol = SymbolValue.Hi_Scatter;
  public float _payoutMultiplier = 2f;
  public float _payoutMultiplierX3 = 2f;
  public float _payoutMultiplierX4 = 2f;
  public float _payoutMultiplierX5 = 2f;
  public float _payoutMultiplierX6 = 2f;
  public float _payoutMultiplierX7 = 2f;
  public float _payoutMultiplierX8 = 2f;
  public float _payoutMultiplierX9 = 2f;
  public float _payoutMultiplierX10 = 2f;

  protected override void Init()
  {
    _triggered = false;
    _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
  }

  public override void Unload()
  {
    _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
  }

  public void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
  {
    // State is reset first, so a non-paying spin leaves _triggered false and _payout zero.
    _triggered = false;
    _payout = 0;

    // The board count is used unless a matching group result supplies its own count.
    var symPositions = SlotMachineSpinResolverModel.GetSymbolPositions(_symbol, board);
    int count = symPositions.Count;

    PaylineResult scatterResult = null;
    for (int i = 0; i < rawSpinResults._scatter.Count; i++)
    {
      var result = rawSpinResults._scatter[i];
      if (_useGroupPayline)
      {
        if (result._groupName == _groupName && result._match == PaylineResultMatchType.Scatter)
        {
          scatterResult = result;
          count = result._count;
          break;
        }
      }
      else
      {
        if (result._symbol == _symbol && result._match == PaylineResultMatchType.Scatter)
        {
          scatterResult = result;
          break;
        }
      }
    }

    // Fewer than two symbols never pay.
    if (count < 2) return;
    double payoutMultiplier = 0;
    if (_payoutDependsOnSymbolNumber)
    {
      // Counts above ten match no case and keep a zero multiplier, so the method returns. Example:
      // three symbols pick _payoutMultiplierX3.
      switch (count)
      {
        case 2:
          payoutMultiplier = _payoutMultiplierX2;
          break;
        case 3:
          payoutMultiplier = _payoutMultiplierX3;
          break;
        case 4:
          payoutMultiplier = _payoutMultiplierX4;
          break;
        case 5:
          payoutMultiplier = _payoutMultiplierX5;
          break;
        case 6:
          payoutMultiplier = _payoutMultiplierX6;
          break;
        case 7:
          payoutMultiplier = _payoutMultiplierX7;
          break;
        case 8:
          payoutMultiplier = _payoutMultiplierX8;
          break;
        case 9:
          payoutMultiplier = _payoutMultiplierX9;
          break;
        case 10:
          payoutMultiplier = _payoutMultiplierX10;
          break;
      }
    }
    else
    {
      payoutMultiplier = _payoutMultiplier;
    }

    if (payoutMultiplier <= 0) return;

    if (_prioritiseByPayout)
    {
      // Scrap the whole idea if we find a line
      // that is also paying out enough to count.
      bool foundHigherPriorityPayout = false;

      List<LineToDestroyEntry> linesToDestroy = new List<LineToDestroyEntry>();
      for (int pIndex = 0, nResults = rawSpinResults._paylines.Count; pIndex < nResults; pIndex++)
      {
        var container = rawSpinResults._paylines[pIndex];
        if (container == null)
          continue;
        for (int rIndex = 0, nPaylines = container.Count; rIndex < nPaylines; rIndex++)
        {
          PaylineResult line = container[rIndex];
          // Only line wins on the same symbol compete; scatter matches are skipped.
          if (line._symbol == _symbol && line._match != PaylineResultMatchType.Scatter)
          {
            double calcPayoutMultiplier = payoutMultiplier;
            if (_normalizePayout)
            {
              // Normalising uses a result built from the board when no scatter result existed yet.
              PaylineResult normalizeResult = scatterResult;
              if (normalizeResult == null)
              {
                normalizeResult = new PaylineResult(_model, PaylineResultMatchType.Scatter, _symbol, symPositions.Count, false, string.Empty, 0, 1);
                normalizeResult.SetPositionsFromList(symPositions);
              }
              calcPayoutMultiplier = normalizeResult.NormalizePayout(payoutMultiplier);
            }
            // Example: with a multiplier of 2, a line paying 5 cancels the scatter, while a line
            // paying 1.5 is queued for removal.
            if (line._payOut > calcPayoutMultiplier)
            {
              foundHigherPriorityPayout = true;
              // Ends only this container's loop; other containers still queue lines, but those
              // queued lines are kept when the scatter is cancelled.
              break;
            }
            else if (line._payOut <= calcPayoutMultiplier)
            {
              linesToDestroy.Add(new LineToDestroyEntry() { _container = container, _line = line });
            }
          }
        }
      }
      // Queued lines are removed only when no line outpaid the scatter.
      foreach (var entry in linesToDestroy)
      {
        if (!foundHigherPriorityPayout) entry._container.Remove(entry._line);
      }
      if (foundHigherPriorityPayout)
      {
        // The scatter is dropped, so neither a scatter payout nor _triggered is set for this spin.
        if (scatterResult != null)
        {
          rawSpinResults._scatter.Remove(scatterResult);
        }
        return;
      }
    }

    // A result built from the board is flagged to award its payout only.
    if (scatterResult == null)
    {
      scatterResult = new PaylineResult(_model, PaylineResultMatchType.Scatter, _symbol, symPositions.Count, false, string.Empty, 0, 1);
      scatterResult.SetPositionsFromList(symPositions);
      scatterResult._awardPayoutOnly = true;
      rawSpinResults._scatter.Add(scatterResult);
    }
    _triggered = true;
    if (_normalizePayout)
    {
      payoutMultiplier = scatterResult.NormalizePayout(payoutMultiplier);
    }
    // Example: a multiplier of 2 with a last bet of 50 gives a _payout of 100.
    scatterResult._payOutUnsafe = payoutMultiplier;
    _payout = payoutMultiplier * _model._lastBetAmount;
  }

  /// <summary>
  /// Pairs a line with the list holding it, so it can be removed after the scan finishes.
  /// </summary>
  class LineToDestroyEntry
  {
    public List<PaylineResult> _container;
    public PaylineResult _line;
  }
}
