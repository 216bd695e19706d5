/*
 * Tracks one currency balance, coins or gems, held in persisted data. The constructor registers
 * for the data-loaded callback, which stores the PersistedData and snapshots the starting balance.
 * AddCredits then changes that data directly: gains also raise the lifetime total, losses raise
 * _onCreditsSubtracted, and the change can be passed on to the attached view.
 */
using UnityEngine.UI;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public class CreditBalanceModel {

  public enum CreditType {
    Coins,
    Gems,
  }

  public enum Giver {
    SlotMachineWin,
    Other
  }

  public CreditType _creditType { get; private set; }

  private PersistedData _pd;

  /// <summary>
  /// Balance captured at the moment persisted data first loads.
  /// </summary>
  public double _startCredits;

  public CreditBalance _view;

  public event Action<double, double> _onCreditsSubtracted;

  public CreditBalanceModel( CreditType creditType, bool fromSimulator = false ) {
    _creditType = creditType;
    if ( !fromSimulator ) {
      DataPersister.instance.AddOnDataLoadedCallback( OnDataLoaded );
    }
  }

  private void OnDataLoaded( PersistedData pd ) {
    _pd = pd;
    _startCredits = GetCredits();
  }

  private double GetCredits() {
    return _creditType == CreditType.Coins ? _pd.numCoins : _pd.numGems;
  }

  /// <summary>
  /// Needs _pd, which only OnDataLoaded sets. An amt of exactly 0 takes the subtraction branch, so
  /// listeners receive a subtracted amount of 0 with the current total.
  /// </summary>
  public virtual void AddCredits( double amt, bool addToView = false, Giver giver = Giver.SlotMachineWin,
      double betOverride = 0, bool playCoinSounds = false ) {
    if ( _creditType == CreditType.Coins ) {
      _pd.numCoins += amt;
    } else {
      _pd.numGems += amt;
    }

    bool subtracted = false;
    if ( amt > 0 ) {
      if ( _creditType == CreditType.Coins ) {
        _pd.numCoinsEver += amt;
      } else {
        _pd.numGemsEver += amt;
      }
    } else {
      OnCreditsSubtracted( amt * -1, GetCredits() );
      subtracted = true;
    }

    if ( addToView && _view != null ) {
      _view.AddCredits( amt, subtracted, playCoinSounds, giver, string.Empty, betOverride );
    }
  }

  public void OnCreditsSubtracted( double subtractedAmount, double newTotal ) {
    if ( _onCreditsSubtracted != null ) {
      _onCreditsSubtracted( subtractedAmount, newTotal );
    }
  }

}
