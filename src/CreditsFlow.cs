/*
 * Settles a finished spin's winnings. After the reels stop, it reports the payout to spin tracking
 * and to the winner bonus and mastery star models. It then counts the win up in the last-win
 * display and pays it into either the free-spin balance or the total balance. For five-of-a-kind
 * wins, the last-win count-up can be held back by a delayed tween tagged with the last-win
 * balance's instance id. OnSpinStart kills that tag, so a new spin cancels a pending count-up.
 * Init subscribes to the spin-start event, and Unload must remove that subscription.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class CreditsFlow : FlowMechanics, IRequireSlotMachine {
  [System.Serializable]
  public class Settings {
    public bool _delayLastWinCountUpFor5OAK = false;
    public float _lastWinCountUpFor5OAKDelay = 1.0f;
    public float _delayBigWinFreeSpins = 0.0f;
  }

  public Settings _settings = new Settings();
  
  /// <summary>
  /// Returns true so this payout step still runs during bankroll, where the base class returns
  /// false.
  /// </summary>
  public override bool _runDuringBankroll {
    get { return true; }
  }

  public GameSettings _gameSettings { get; set; }
  public SlotMachine _slotMachine { get; set; }
  public SlotMachineModel _model { get; set; }
  
  private CreditBalance _lastWin, _freeSpin, _total;
  
  public override void Init(SlotMachineFlow flow) {
    base.Init(flow);
    
    _gameSettings = Core.Get<GameSettings>();
    _slotMachine = _flow._slotMachine;
    _slotMachine.OnSpinStart += OnSpinStart;
    _model = _slotMachine._model;
    
    _total = CreditBalance.instanceTotalCredits;
    _lastWin = CreditBalance.instanceLastWin;
    _freeSpin = CreditBalance.instanceFreeSpin;
  }

  public override void Unload() {
    _slotMachine.OnSpinStart -= OnSpinStart;
  }

  private void OnSpinStart() {
    // Cancels the delayed five-of-a-kind count-up scheduled in ReelsHaveStopped, which carries
    // this same id.
    DOTween.Kill(_lastWin.GetInstanceID());
  }

  public override IEnumerator ReelsHaveStopped() {
    _slotMachine.EmitOnBeforeCreditsAssign();
    _slotMachine.EmitOnPayout();
    
    SlotMachine.instance._spinTracking.AddSpinResult((float)(double)_model._lastBetAmount, _model._currentSpinResultSummary);

    double winAmount = _model._currentSpinResultSummary._totalPayout;
    // Only in the simulator, and only on the spin that triggers free spins (none before, some
    // now), is the free-spin payout folded into this spin's win.
    if (_slotMachine._gameplaySimulator && _slotMachine._prevNumFreeSpins == 0 && _model._currentSpinResultSummary._freeSpins > 0) {
      // add free spin payout due to spin being counted as a normal spin
      winAmount += _model._freeSpinPayout;
    }
    
    double payout = TournamentDataManager.instance.CheckPointsToCoinsGuam(winAmount);
    WinnerBonusModel.UpdateWinnerBonus(payout);
    MasteryStarsModel.CheckForMasteryStars(payout, _slotMachine._themeId);
    // A filled bar brings one reward window: free spins go on behind it, so it is not asked for
    // again while one is up.
    if (FindObjectOfType<WinnerBonusRewardScreen>() == null) {
      WinnerBonusModel.PotentiallyShowRewardScreen();
    }
    
    // The tier comes from the win-to-bet ratio. For example, a payout of 500 on a bet of 50 gives
    // 10.
    BigWinText.BigWinType winType = BigWinText.GetBigWinType((float)(payout / _model._lastBetAmount));
    // A positive free-spin carry-over replaces the spin's own figure; otherwise bonus game
    // winnings are added, so a payout of 200 plus a bonus of 50 shows 250. At zero or less,
    // nothing is displayed or paid.
    double totalLastWin = (_model._currentSpinResultSummary._freeSpinCarryOver > 0) ? _model._currentSpinResultSummary._freeSpinCarryOver : payout + _slotMachine._bonusGameWinnings;
    if (totalLastWin <= 0) {
      yield break;
    }

    if (_slotMachine._gameplaySimulator) {
      // The simulator gets the payout credited straight to the total, with none of the animation
      // or spew below.
      _total.AddCredits(payout, true);
      yield break;
    }
    DOTween.Kill("dr");
    _lastWin.Reset();

    float animationTime = CreditBalance.AnimationTimeForWinAmountSpew(payout, 0, _model._gotBigWin ? "big_win" : "small_win", winType);
    // This branch is reached when the payout is zero but bonus winnings or a carry-over still make
    // the last win positive. Under auto-spin the count-up time is halved, so 2 s becomes 1 s.
    if (payout == 0) {
      InformationMessages.instance.ForceLastWinCountUp(false);
      if (_slotMachine._isAutoSpinning)
        animationTime /= 2;
    }
    
    if (_settings._delayLastWinCountUpFor5OAK && _model._got5OAK) {
      // For a five-of-a-kind win, the win area animation is stopped and the last-win count-up
      // starts only after the configured delay. The tween ignores time scale and is id-tagged so
      // that OnSpinStart can kill it.
      WinAreaAnimator anim = _slotMachine._uiManagerSlotMachine.GetComponentInChildren<WinAreaAnimator>();
      if (anim != null) {
        // stop counting animation for a while
        anim.StopInstant();
      }

      // schedule delayed counting
      DOVirtual.DelayedCall(_settings._lastWinCountUpFor5OAKDelay, () => {
        _lastWin.AddCredits(totalLastWin, false, false, CreditBalanceModel.Giver.SlotMachineWin, String.Empty, 0, animationTime);
      }, true).SetId(_lastWin.GetInstanceID()).SetUpdate(true);
    } else {
      _lastWin.AddCredits(totalLastWin, false, false, CreditBalanceModel.Giver.SlotMachineWin, String.Empty, 0, animationTime);
    }

    // Free spinning, or the spin that wins free spins, pays into the free-spin balance; every
    // other spin pays into the total. The extra delay applies only to big wins in the free-spin
    // case.
    CreditBalance credits = (_model._isFreeSpinningOrWonFreeSpins) ? _freeSpin : _total;
    float delay = (_model._isFreeSpinningOrWonFreeSpins && _model._gotBigWin) ? _settings._delayBigWinFreeSpins : 0;
    
    bool addedCoins = false;
    if (_model._themeConfig._disableCoinSpewOnWin == false) {
      // Coin spew is skipped when the theme disables it, or when the game has a free-spin summary
      // banner and free spinning is done.
      if (_gameSettings._animationSettings._hasFreeSpinSummaryBanner == false || _slotMachine._doneFreeSpinning == false) {
        SpewManager.instance.SpewCoinsLoop(animationTime, _slotMachine._spewCoinsTransform, Vector3.zero, credits, Vector3.zero, payout, false, true, String.Empty, true);
        addedCoins = true;
      }
    }
    
    // The spew is handed the balance and the payout, so the direct credit below runs only when no
    // spew was started, and the payout is passed on once.
    if (addedCoins == false) {
      if (delay > 0) {
        HelperMethods.CallAfterDelay(() => {
          credits.AddCredits(payout, _slotMachine._gameplaySimulator, false, CreditBalanceModel.Giver.SlotMachineWin, String.Empty, 0, animationTime);
        }, delay, false);
      } else {
        credits.AddCredits(payout, _slotMachine._gameplaySimulator, false, CreditBalanceModel.Giver.SlotMachineWin, String.Empty, 0, animationTime);
      }
    }
  }
}
