/*
 * Closes out a free-spin sequence. ShouldRun first uses its checks to send tracking when respins
 * start or end and when free spins are won, returning false in those cases. It returns true only
 * once in or having won free spins with no free or special spins left. ReelsHaveStopped then
 * credits the sequence payout to the total and checks it against the free-spin display. With
 * server spins, it also checks the payout against the trigger spin's win ratio. It optionally
 * shows the summary banner, then restores normal-spin UI, tracking and flags before asking for a
 * save.
 */
using System.Collections;
using UnityEngine;

public class FreeSpinsEndFlow : FlowMechanics, IRequireBigWin, IRequireSlotMachine {
    [System.Serializable]
    public class Settings {
        public float _delay = 0.0f;
        /// <summary>
        /// Optional respins flow; its ended and started flags are checked in ShouldRun before the
        /// free-spin checks.
        /// </summary>
        public CustomRespinsViewFlow _respins = null;
        public bool _showCountUp = false;
        public bool _showBanner = true;
    }

    [SerializeField] private Settings _settings = new Settings();

    private CreditBalance _freeSpin, _total, _lastWin;

    public override bool _runDuringBankroll {
        get { return true; }
    }

    /// <summary>
    /// Lets the banner be suppressed for one sequence; ReelsHaveStopped clears it after the banner
    /// decision.
    /// </summary>
    public bool _disableBannerThisSequence { get; set; }

    // IRequireSlotMachine, IRequireBigWin
    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }
    public SlotMachineModel _model { get; set; }
    public BigWinText _bigWin { get; set; }

    public override void Init(SlotMachineFlow flow) {
        base.Init(flow);

        _gameSettings = Core.Get<GameSettings>();
        _slotMachine = _flow._slotMachine;
        _bigWin = Core.Get<BigWinText>();
        _model = _slotMachine._model;
        _freeSpin = CreditBalance.instanceFreeSpin;
        _total = CreditBalance.instanceTotalCredits;
        _lastWin = CreditBalance.instanceLastWin;
    }

    /// <summary>
    /// The checks run in order and the first match returns, so at most one tracking event is sent
    /// per call.
    /// </summary>
    public override bool ShouldRun() {
        // Don't run during gameplay simulator
        if (_slotMachine._gameplaySimulator) {
            // In the simulator, CheckFreeSpinningDone handles the end of free spins instead, and
            // this flow never runs.
            _slotMachine.CheckFreeSpinningDone();
            return false; 
        }

        // Respins ended? Track
        if (_settings._respins != null && _settings._respins.EndedRespins()) {
            _slotMachine._spinTracking.SendAndReset(null, TrackingEventType.special_spins);
            return false;
        }

        if (_settings._respins != null && _settings._respins.StartedRespins()) {
            _slotMachine._spinTracking.SendAndReset("respins start", TrackingEventType.spin);
            return false;
        }

        // Free Spins won? Track
        if (_slotMachine.WonFreeSpins()) {
            BrainForPausing.instance.EndFpsTracking();
            // FPS tracking switches to the free-spin feature when free spins are won;
            // ReelsHaveStopped switches it back to normal spins.
            BrainForPausing.instance.StartFpsTracking(_slotMachine._themeId, BrainForPausing.MachineFeature.FreeSpin);
            _slotMachine._spinTracking.SendAndReset("free spins start", TrackingEventType.spin);
            return false;
        }

        return DoneFreeSpins();
    }

    public override IEnumerator ReelsHaveStopped()
    {
        // End of free spins
        
        SlotMachine.instance._spinTracking.SendAndReset(null, TrackingEventType.free_spins);

        _slotMachine.TrackFreeSpinResults();

        double fsPayout = _model._freeSpinPayout;
        _slotMachine.EmitOnBeforeFreeSpinsSummary(fsPayout);

        if (fsPayout > 0) {
            float delay = _settings._delay;
            // A configured delay of 1.5 s becomes 0 when the last spin paid nothing, since no
            // count-up played. It also becomes 0 after a big win.
            if (_model._currentSpinResultSummary._totalPayout == 0) {
                // no delay if we didn't play any animation (not even a win count-up!)
                delay = 0;
            }

            if (_model._gotBigWin) {
                delay = 0;
            }
            
            yield return new WaitForSeconds(delay);
            
            _slotMachine.ChangeState(SlotMachine.State.FreeSpinsSummary);
            
            BigWinText.BigWinType winType = BigWinText.GetBigWinType((float)fsPayout / _model._lastBetAmount);
            float animTime = CreditBalance.AnimationTimeForWinAmountCountUp(winType, fsPayout);

            // The whole sequence payout is credited to the total here. The free-spin balance is
            // reset and counted up again only when _showCountUp is set.
            _total.AddCredits(fsPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, animTime);
            _slotMachine.EmitOnBeforeFreeSpinsCountUp();
            if (_settings._showCountUp)
            {
                _freeSpin.Reset();
                _freeSpin.AddCredits(fsPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, animTime);
            }

            // The free-spin display must match the model's payout, adjusted by the ignore amount,
            // within one coin either way. View 1000, model 1000 and ignore 0 give 0 and pass; view
            // 998 gives -2, which logs the mismatch and sends a log dump.
            double diff = _freeSpin.GetCredits() - fsPayout + _model._freeSpinPayoutIgnoreVerify;
            if (diff < -1 || diff > 1)
            {
                FC.Debug.LogErrorFormat("FreeSpinEndFlow: free spin payout model view mismatch! view={0} model={1} diff={2} lastWin={3} ignore={4}",
                    _freeSpin.GetCredits().ToString("N0"), fsPayout.ToString("N0"), diff.ToString("N0"), _slotMachine._lastSpinResultSummary._totalPayout.ToString("N0"), _model._freeSpinPayoutIgnoreVerify);
            
                if (ServerSpinsManager.UseServerSpins) {
                    FC.Debug.Log("SpinJson= " + ServerSpinsManager.GetSpinAtIndex(ServerSpinsManager.GetCurrentSpinIdx()).GetJsonDump());
                }
                
                ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
            }

            // Additionally verify server spin payout ratio versus trigger spin ratio
            if (ServerSpinsManager.UseServerSpins) {
                ServerSpin triggerSpin = FreeSpinsStartFlow._freeSpinTriggerSpin;

                // The expected payout is the trigger spin's rounded win ratio times the bet, and
                // the actual payout must fall within 1% of it. For example, a ratio of 20 on a bet
                // of 100 expects 2000, and 1990 paid gives a diff of 10 and a diffP of 0.005,
                // which passes.
                double expected = triggerSpin.GetRoundedWinRatioForSequence() * _model._lastBetAmount;
                diff = expected - fsPayout + _model._freeSpinPayoutIgnoreVerify;
                double diffP = diff / expected;
                if (diffP < -0.01 || diffP > 0.01) {
                    FC.Debug.LogErrorFormat("FreeSpinEndFlow: free spin payout win ratio mismatch! expected={0} actual={1} diff={2} lastWin={3} ignore={4}",
                        expected.ToString("N0"), fsPayout.ToString("N0"), diff.ToString("N0"), _slotMachine._lastSpinResultSummary._totalPayout.ToString("N0"), _model._freeSpinPayoutIgnoreVerify);
                    FC.Debug.Log("SpinJson= " + ServerSpinsManager.GetSpinAtIndex(ServerSpinsManager.GetCurrentSpinIdx()).GetJsonDump());
                    ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
                } else {
                    FC.Debug.Log("FreeSpinEndFlow: expected win = " + expected.ToString("N0"));
                }
            }

            _slotMachine.EmitOnEndFreeSpins(fsPayout);

            if (_settings._showBanner && !_disableBannerThisSequence) {
                // The flow waits for the banner to finish before moving on.
                yield return StartCoroutine(ShowBanner(fsPayout));
            }

            // Cleared so that the suppression covers this sequence only.
            _disableBannerThisSequence = false;
        }
        else {
            // With no positive payout, the end event still goes out, but no delay, state change,
            // credit or banner happens.
            _slotMachine.EmitOnEndFreeSpins(fsPayout); // still emit
        }

        // End FPS track and start normal spin track
        BrainForPausing.instance.EndFpsTracking();
        BrainForPausing.instance.StartFpsTracking(_slotMachine._themeId, BrainForPausing.MachineFeature.Spin);

        // These flags take the machine out of free-spin mode. CreditsFlow reads _doneFreeSpinning
        // when deciding whether to spew coins.
        _slotMachine._doneFreeSpinning = true;
        _slotMachine._inFreeSpinModeOrWonFreeSpins = false;
        _slotMachine._inFreeSpinModeVfx = false;
        _slotMachine.TryDestroyFreeSpinsEffect();
        
        // Classic and _isSegaOrAtlanta games switch the free-spin UI off with the immediate flag
        // set.
        bool immediate = _gameSettings._isClassic || _gameSettings._isSegaOrAtlanta;
        _slotMachine._uiManagerSlotMachine.SetFreeSpinUiEnabled(false, immediate);
        
        _slotMachine.SetBetButtonsNormal();

        _slotMachine.EmitOnAfterFreeSpinsSummary(fsPayout);

        // Store coins after free spins verify, not if in the middle of simulation
        if (!_slotMachine._simulatorRunning) {
            // A save is requested only when no simulation is running.
            Brain.instance.SaveSoon();
        }
    }

    private IEnumerator ShowBanner(double fsPayout) {
        // The summary shows only with a custom big-win skin and the summary-banner setting;
        // otherwise the coroutine ends at once. While shown, it yields frame by frame as long as
        // the big win blocks the flow, stopping the coin spew loop whenever it reports an
        // interruption.
        if (_bigWin._customBigWinSkin != null && _gameSettings._animationSettings._hasFreeSpinSummaryBanner) {
            // Special FREE SPINS summary BigWin
            SpinResultSummary summary = new SpinResultSummary(fsPayout);
            _bigWin.ShowFreeSpinsSummary(summary);
            while (_bigWin._isBlockingFlow) {
                if (_bigWin._interrupted) {
                    SpewManager.instance.StopCoinsLoop();
                }
                yield return 1;
            }
        }
    }

    private bool DoneFreeSpins() {
		// True when in, or having won, free spins with free plus special spins at zero or less.
		// For example, 0 and 0 gives true, while 0 free and 1 special gives false. This is the
		// same test as CustomFreeSpinsTransitionAnimationFlow.ShouldRun.
		if (_model._isFreeSpinningOrWonFreeSpins && _model._numFreeSpins + _model._numSpecialSpins <= 0) {
			return true;
		} else {
			return false;
		}
	}
}
