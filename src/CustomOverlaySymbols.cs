/*
 * After each spin, places bonus overlay symbols (XP stars or tournament symbols) on random visible
 * cells and pays out for them. When the model posts spin results, a weighted bag draws how many
 * symbols to place. PlaceOverlaySymbols marks special and payline cells, picks cells, and hands
 * each reel its overlay array. HandleOverlaySymbols then grants XP or records tournament points
 * for that count. Per-reel ReelConfig entries track a passing overlay object, which is hidden when
 * its parent symbol cycles and destroyed at spin start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomOverlaySymbols : CustomMechanics {
  /// <summary>
  /// Per-reel state for an overlay that rides on a reel symbol; its list index equals the reelId
  /// passed to OnCycleSymbol.
  /// </summary>
  private class ReelConfig {
    public int _passingOverlaySymbolPos;

    public ReelSymbol _passingOverlaySymbol;

    public ReelSymbol _passingOverlaySymbolParent;

    public SymbolValue _passingOverlaySymbolValue;
  }

  /// <summary>
  /// Consulted for each candidate cell as (reel, row); a false result forces a fresh random draw.
  /// </summary>
  public event Func<int, int, bool> ShouldPlaceOverlaySymbols;

  private const int _MAX_SYMBOLS = 5;

  private URandom.ShuffleBagCollection<int> _prizeBag;

  private SlotMachine _slotMachine;

  private List<ReelConfig> _reelConfigs;

  /// <summary>
  /// Relative weights for drawing 0 to 4 symbols: 400, 310, 215, 50 and 15 out of 990, so placing
  /// none has the largest share.
  /// </summary>
  private int[] weights = new int[6] { 400, 310, 215, 50, 15, 10 };

  protected override void Init() {
    _model.OnPostProcessSpinResults += OnPostProcessSpinResults;
    _slotMachine = _model._view;
    _slotMachine.OnSpinStart += OnSpinStart;
    _reelConfigs = new List<ReelConfig>();
    ReelManagerView.instance.AddOnCycleSymbolCallback( OnCycleSymbol );
    for ( int i = 0; i < _model._reelsConfig._NumReels; i++ ) {
      ReelConfig reelConfig = new ReelConfig();
      if ( TournamentDataManager.instance.ShouldGiveTournamentGemsOnReels() ) {
        reelConfig._passingOverlaySymbolValue = SymbolValue.Tournament_Symbol;
      } else {
        reelConfig._passingOverlaySymbolValue = SymbolValue.Xp_Star;
      }
      _reelConfigs.Add( reelConfig );
    }
  }

  public override void Unload() {
    _slotMachine.OnSpinStart -= OnSpinStart;
    _model.OnPostProcessSpinResults -= OnPostProcessSpinResults;
    ReelManagerView.instance.RemoveOnCycleSymbolCallback( OnCycleSymbol );
  }

  /// <summary>
  /// Rebuilt on every spin from the secure RNG, adding count i with weight weights[i] for each i
  /// below _MAX_SYMBOLS.
  /// </summary>
  private void InitPrizeBag() {
    _prizeBag = new URandom.ShuffleBagCollection<int>( _model._brain._secureRnd._rand );
    for ( int i = 0; i < _MAX_SYMBOLS; i++ ) {
      _prizeBag.Add( i, weights[i] );
    }
  }

  private void OnPostProcessSpinResults( List<PaylineResult> results, SpinResultSummary summary, SymbolSpriteData[][] board ) {
    ModelOnSpinReels( board );
  }

  /// <summary>
  /// When neither the XP-star setting nor tournament symbols apply, the zero override still runs
  /// placement, so every reel receives an empty overlay array. A count of 0 is passed on, which
  /// resets the stored star totals.
  /// </summary>
  private void ModelOnSpinReels( SymbolSpriteData[][] board ) {
    InitPrizeBag();
    if ( GameSettings.instance._useCustomOverlayExpStars || TournamentDataManager.instance.ShouldGiveTournamentGemsOnReels() ) {
      int count = PlaceOverlaySymbols( board );
      HandleOverlaySymbols( count );
    } else {
      PlaceOverlaySymbols( board, 0 );
      HandleOverlaySymbols( 0 );
    }
  }

  private int PlaceOverlaySymbols( SymbolSpriteData[][] board, int numSymbolsOverride = -1 ) {
    int numSymbols = _prizeBag.Next();
    if ( numSymbolsOverride >= 0 ) {
      numSymbols = numSymbolsOverride;
    }
    int numReels = _model._reelsConfig._NumReels;
    SymbolValue[][] overlaySymbols = new SymbolValue[numReels][];
    OverlayReplacementType[][] replacementTypes = new OverlayReplacementType[numReels][];
    int numOccupied = 0;
    int numVisible = 0;
    for ( int i = 0; i < numReels; i++ ) {
      ReelsConfig.Reel reel = _model._reelsConfig._Reels[i];
      int numVisibleOnReel = reel._NumSymbolsVisible;
      numVisible += numVisibleOnReel;
      overlaySymbols[i] = new SymbolValue[numVisibleOnReel];
      replacementTypes[i] = new OverlayReplacementType[numVisibleOnReel];
      for ( int j = 0; j < numVisibleOnReel; j++ ) {
        // Special symbols, empty cells and cells that are part of tall symbols are blocked from
        // any placement.
        if ( Symbol.IsSpecialSymbol( board[i][j]._symbolValue ) || board[i][j]._symbolValue == SymbolValue.None || board[i][j]._tallSymbolPosition != -1 ) {
          replacementTypes[i][j] = OverlayReplacementType.Special;
          numOccupied++;
        }
      }
    }
    // Cells on winning paylines are marked Payline unless already Special, so each cell adds to
    // numOccupied at most once.
    List<PaylineResult> spinResults = _model.GetSpinResults( board );
    for ( int k = 0; k < spinResults.Count; k++ ) {
      PaylineResult paylineResult = spinResults[k];
      int numPositions = paylineResult._reelPositions.Length;
      for ( int l = 0; l < numPositions; l++ ) {
        int reelPos = paylineResult._reelPositions[l];
        int symbolPos = paylineResult._symbolPositions[l];
        if ( replacementTypes[reelPos][symbolPos] == OverlayReplacementType.None ) {
          replacementTypes[reelPos][symbolPos] = OverlayReplacementType.Payline;
          numOccupied++;
        }
      }
    }
    // Example: 5 reels of 3 rows give 15 cells. With 13 occupied and 3 symbols drawn this is
    // false, so stars may then land on payline cells, though never on special ones.
    bool hasEnoughFreeSlots = numSymbols <= numVisible - numOccupied;
    SymbolValue symbolValue = SymbolValue.None;
    if ( TournamentDataManager.instance.ShouldGiveTournamentGemsOnReels() ) {
      symbolValue = SymbolValue.Tournament_Symbol;
    } else {
      symbolValue = SymbolValue.Xp_Star;
    }
    for ( int m = 0; m < numSymbols; m++ ) {
      int reelIndex;
      int symbolIndex;
      int attempts = 0;
      bool retry;
      // Redraws until the cell passes the occupancy rule and every ShouldPlaceOverlaySymbols
      // check, and holds no symbol yet. After 1000 attempts the loop exits and the symbol is
      // written at the last drawn cell.
      do {
        reelIndex = (int)_model._brain._secureRnd.Range( 0, numReels - 1 );
        ReelsConfig.Reel reel2 = _model._reelsConfig._Reels[reelIndex];
        symbolIndex = (int)_model._brain._secureRnd.Range( 0, reel2._NumSymbolsVisible - 1 );
        attempts++;
        if ( attempts >= 1000 ) {
          if ( !_model.SimulatorRunning() ) {
            FC.Debug.Log( "Error when determining random placement of exp stars. Breaking to avoid infinite loop." );
          }
          break;
        }
        if ( hasEnoughFreeSlots ) {
          retry = replacementTypes[reelIndex][symbolIndex] != OverlayReplacementType.None;
        } else {
          retry = replacementTypes[reelIndex][symbolIndex] == OverlayReplacementType.Special;
        }
        if ( ShouldPlaceOverlaySymbols != null ) {
          bool shouldPlace = ShouldPlaceOverlaySymbols( reelIndex, symbolIndex );
          if ( !shouldPlace ) {
            retry = true;
          }
        }
      } while ( retry || overlaySymbols[reelIndex][symbolIndex] != 0 );
      overlaySymbols[reelIndex][symbolIndex] = symbolValue;
    }
    for ( int n = 0; n < numReels; n++ ) {
      ReelManagerView.instance.SetOverlaySymbols( n, overlaySymbols[n] );
    }
    return numSymbols;
  }

  /// <summary>
  /// In tournament mode the count multiplies the per-symbol point amount and no XP is added.
  /// Otherwise XP is bet × 0.2 × count × VIP multiplier, e.g. a bet of 100 with 2 stars and
  /// multiplier 1 adds 40. In both cases the amount and the count are stored on the model.
  /// </summary>
  private void HandleOverlaySymbols( int overlaySymbolCount ) {
    if ( overlaySymbolCount > 0 ) {
      double amount = 0.0;
      if ( TournamentDataManager.instance.ShouldGiveTournamentGemsOnReels() ) {
        amount = TournamentDataManager.instance.GetReelTournamentPointAmount() * overlaySymbolCount;
      } else {
        amount = (double)_model._lastBetAmount * 0.2 * overlaySymbolCount * _brain._vipManagerModel.GetCurrentXpMultiplier();
        _model._xp.AddExperienceRaw( amount );
      }
      _model._amountStarsXp = overlaySymbolCount;
      _model._lastBetAmountStarsXp = amount;
    } else {
      _model._lastBetAmountStarsXp = 0.0;
      _model._amountStarsXp = 0;
    }
  }

  /// <summary>
  /// Hides the passing overlay once the reel symbol carrying it cycles, then clears the parent link
  /// so later cycles skip it.
  /// </summary>
  private void OnCycleSymbol( int reelId, ReelSymbol symbol, SymbolSpriteData newSprite ) {
    ReelConfig reelConfig = _reelConfigs[reelId];
    if ( symbol == reelConfig._passingOverlaySymbolParent ) {
      reelConfig._passingOverlaySymbol.gameObject.SetActive( false );
      reelConfig._passingOverlaySymbolParent = null;
    }
  }

  /// <summary>
  /// Removes any passing overlay object left from the previous spin and clears its parent link.
  /// </summary>
  private void OnSpinStart() {
    for ( int i = 0; i < _reelConfigs.Count; i++ ) {
      ReelConfig reelConfig = _reelConfigs[i];
      if ( reelConfig._passingOverlaySymbol != null ) {
        UnityEngine.Object.Destroy( reelConfig._passingOverlaySymbol.gameObject );
        reelConfig._passingOverlaySymbolParent = null;
      }
    }
  }

  private void AddOverlaySymbol( SymbolValue overlaySymbolValue, ReelSymbol parentSymbol, bool isFinalSymbol, int reelId ) {
  }
}
