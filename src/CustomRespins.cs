/*
 * Runs a hold-and-respin feature. A spin whose first reel shows only the respin symbol locks every
 * copy of that symbol on the board and awards a respin. Each later respin that lands the symbol
 * outside the locked set awards another. Within a spin, model events drive it: board generation
 * pins locked cells, payline evaluation detects a start or new symbols and clears line wins,
 * post-processing grants the extra spin, and end-of-spin merges new cells or ends the sequence.
 * _activeLastSpin carries each spin's outcome into the next.
 */
using System.Collections.Generic;

public sealed class CustomRespins : CustomMechanics
{
  /// <summary>
  /// True while the current spin starts or continues a respin sequence; copied into _activeLastSpin
  /// at end of spin.
  /// </summary>
  public bool _active { get; private set; }
  /// <summary>
  /// Set only on the spin that triggers respins; reset at the start of every evaluation.
  /// </summary>
  public bool _startedRespins { get; private set; }
  /// <summary>
  /// Set at the end of a respin that lands no new symbol; cleared again at the next evaluation.
  /// </summary>
  public bool _endedRespins { get; private set; }
  /// <summary>
  /// Cells holding the respin symbol that stay fixed for the rest of the sequence; grows by
  /// _newPositions after each successful respin.
  /// </summary>
  public List<SymbolPosition> _lockedPositions { get; private set; }
  public Symbol _replacementSymbol { get; private set; }
  public int _startReel => FULL_REEL_INDEX;
  /// <summary>
  /// Outcome of the previous spin; true means the upcoming spin is a respin.
  /// </summary>
  public bool _activeLastSpin { get; private set; }

  public const string SYMBOL_LOCK_KEY = "NEW_SYMBOL_LOCK";

  private const int FULL_REEL_INDEX = 0; // The index of the reel that has to be full before the respins start
  private const int REQUIRED_REEL_INDEX_FOR_PAYOUT = 1;

  public SymbolValue _symbol;
  public bool _useSpecialReelStrips = true;

  /// <summary>
  /// Respin-symbol cells from the current respin that are not yet locked; only rebuilt while
  /// respins are running.
  /// </summary>
  private List<SymbolPosition> _newPositions;
  private SymbolCollectionManagerModel _scmm;
  private CustomBonusPoints _bonusPoints;
  private bool _respinWithWilds;

  protected override void Init()
  {
    _scmm = _model._symbolCollectionManagerModel;
    _bonusPoints = _model.GetCustomMechanics<CustomBonusPoints>();

    _model.OnBeforeDetermineBestResultOnPayline += OnBeforeDetermineBestResultOnPayline;
    _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
    _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
    _scmm.OnAfterBoardGeneration += OnAfterBoardGeneration;
    _model.OnEndOfSpin += ModelOnEndOfSpin;
    _model._symbolCollectionManagerModel._forcedWinMechanic.Add(ForcedWinType.Scatter, null);
    _model.OnSpinReels += OnSpinReels;

    _lockedPositions = new List<SymbolPosition>();
    _newPositions = new List<SymbolPosition>();
    // Resolved from the inspector value; SetSymbol keeps the compared value and the replacement
    // symbol in step afterwards.
    _replacementSymbol = _scmm.GetSymbolForSymbolId(_symbol);

    OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
  }

  public override void Unload()
  {
    _model.OnBeforeDetermineBestResultOnPayline -= OnBeforeDetermineBestResultOnPayline;
    _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
    _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
    _scmm.OnAfterBoardGeneration -= OnAfterBoardGeneration;
    _model.OnEndOfSpin -= ModelOnEndOfSpin;
    _model._symbolCollectionManagerModel._forcedWinMechanic.Remove(ForcedWinType.Scatter);
    _model.OnSpinReels -= OnSpinReels;
    // Switches back to normal reel strips in case the mechanic is unloaded during respins.
    _scmm.UseSpecialReels(false);

    OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
  }

  void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
  {
    buttons.Add(debug.AddButton("Respin", h.ForceScatters));
  }

  /// <summary>
  /// Linear scan using SymbolPosition.Equals, so cost grows with the number of locked cells.
  /// </summary>
  public bool ContainsLockedPosition(SymbolPosition pos)
  {
    for (int i = 0; i < _lockedPositions.Count; i++)
    {
      var p = _lockedPositions[i];
      if (p.Equals(pos)) return true;
    }
    return false;
  }

  /// <summary>
  /// True if any locked cell sits on the given reel, whatever its row.
  /// </summary>
  public bool ContainsLockedPositionOnReel(int reelId)
  {
    for (int i = 0; i < _lockedPositions.Count; i++)
    {
      var p = _lockedPositions[i];
      if (p._reel == reelId) return true;
    }
    return false;
  }

  public void SetSymbol(SymbolValue sym)
  {
    _symbol = sym;
    _replacementSymbol = _scmm.GetSymbolForSymbolId(_symbol);
  }

  /// <summary>
  /// Respin spins use the special strips, and the spin after a sequence ends returns to normal
  /// ones. Both cases cannot hold at once, since _endedRespins is only set when _active, and so
  /// _activeLastSpin, becomes false.
  /// </summary>
  private void OnBeforeFinalBoardGeneration()
  {
    if (_activeLastSpin && _useSpecialReelStrips)
    {
      _scmm.UseSpecialReels(true);
    }
    if (_endedRespins)
    {
      _scmm.UseSpecialReels(false);
    }
  }

  void OnSpinReels()
  {
    if (_startedRespins)
    {
      _model.OnSlotMachineWinScatter(true);
    }
  }

  /// <summary>
  /// Writes the replacement symbol into the final board at every locked cell, so only unlocked
  /// cells can change between respins.
  /// </summary>
  void OnAfterBoardGeneration(SlotMachineModel.SpinType spinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
  {
    if (!_activeLastSpin) return;

    for (int i = 0; i < _lockedPositions.Count; i++)
    {
      var pos = _lockedPositions[i];
      _scmm.ReplaceExistingSymbolValueInFinalBoard(pos._reel, pos._position, new SymbolSpriteData(_replacementSymbol, false));
    }
  }

  void OnBeforeDetermineBestResultOnPayline(SymbolSpriteData[][] board, SlotMachineSpinResolverModel.RawSpinResults rawSpinResults)
  {
    // Per-spin flags are reset first, so a spin that neither starts nor continues respins reports
    // inactive.
    _endedRespins = false;
    _startedRespins = false;
    _active = false;
    _respinWithWilds = false;
    if (!_activeLastSpin)
    {
      _lockedPositions.Clear();
      // Respins start only when every row of reel 0 holds the respin symbol; a single other symbol
      // there cancels the trigger.
      bool allScattersOnFullReel = true;
      for (int i = 0, n = board[_startReel].Length; i < n; i++)
      {
        if (board[_startReel][i]._symbolValue != _symbol)
        {
          allScattersOnFullReel = false;
          break;
        }
      }
      if (allScattersOnFullReel)
      {
        _active = true;
        _startedRespins = true;
        // Example: reel 0 with three rows of the respin symbol plus one on reel 2, row 1, locks
        // four cells.
        for (int reelId = 0, nReels = board.Length; reelId < nReels; reelId++)
        {
          for (int pos = 0, nSyms = board[reelId].Length; pos < nSyms; pos++)
          {
            if (board[reelId][pos]._symbolValue == _symbol)
            {
              _lockedPositions.Add(new SymbolPosition(reelId, pos));
            }
          }
        }
      }
    }
    else
    {
      _newPositions = new List<SymbolPosition>();
      // Only cells not already locked count as new; a respin that shows only locked cells leaves
      // _active false, so the sequence ends at end of spin.
      for (int reelId = 0, nReels = board.Length; reelId < nReels; reelId++)
      {
        for (int pos = 0, nSyms = board[reelId].Length; pos < nSyms; pos++)
        {
          if (board[reelId][pos]._symbolValue == _symbol)
          {
            var p = new SymbolPosition(reelId, pos);
            if (!ContainsLockedPosition(p))
            {
              _active = true;
              _newPositions.Add(p);
            }
          }
        }
      }
    }

    // On a trigger or a successful respin, all line wins are dropped. Before that, any payline
    // result touching a Hi_Wild cell sets _respinWithWilds; the break stops only the scan of that
    // one result.
    if (_newPositions.Count > 0 || _startedRespins)
    {
      _active = true;
      var payLines = rawSpinResults._paylines;
      foreach (var payline in payLines)
      {
        foreach (var pr in payline)
        {
          for (int p = 0; p < pr._symbolPositions.Length; p++)
          {
            int reel = pr._reelPositions[p];
            int pos = pr._symbolPositions[p];

            if (board[reel][pos]._symbolValue == SymbolValue.Hi_Wild)
            {
              _respinWithWilds = true;
              break;
            }
          }
        }
      }

      rawSpinResults._paylines.Clear();
    }
  }

  void OnPostProcessSpinResults(List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board)
  {
    // One special spin is granted per qualifying spin, and the wild flag is published as mechanic
    // data.
    if (_newPositions.Count > 0 || _startedRespins)
    {
      summary._specialSpins = 1;
      summary.SetMechanicData("respinWithWilds", _respinWithWilds);
    }
  }

  /// <summary>
  /// Must run after evaluation. On a respin, new cells are locked and the sequence continues;
  /// otherwise it ends. Example: if respin two lands the symbol at (3,1), that cell joins the
  /// locked set and respin three follows.
  /// </summary>
  void ModelOnEndOfSpin()
  {
    if (_activeLastSpin)
    {
      if (_newPositions.Count > 0)
      {
        _lockedPositions.AddRange(_newPositions);
        _active = true;
      }
      else
      {
        _endedRespins = true;
        _active = false;
      }
    }
    // Carries this spin's outcome so the next spin's handlers know whether they are on a respin.
    _activeLastSpin = _active;
  }
}
