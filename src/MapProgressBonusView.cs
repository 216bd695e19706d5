/*
 * Plays the map-progress bonus after a spin that advanced the map. It stops payline animations,
 * shows the map with a reveal, then hides it. A wheel runs if the step's prize is a wheel. After
 * that, either a reel feature starts in free spin mode (banner, respins or big bonus), or a wheel
 * coin prize is paid directly. Wheel steps are then logged to tracking. Init caches the model
 * mechanics, and OnFirstSpin caches the flow objects and views once. State is shared with the
 * MapProgressBonus mechanic through its flags. ResetSpins restores server spins and bet counts
 * after a reel feature ends.
 */
using System.Collections;
using UnityEngine;
using System;

public class MapProgressBonusView : CustomMechanicsView
{
    // Config vars
    public ReelSpinSequence _respinSequence;
    public MapProgressBonusWheel _wheel;
    public MapProgressBonusMap _map;
    public MapProgressBonusBanner _banner;
    public float _mapShowTime;

    // Public
    public Action OnMapBonusStepCompleteView;

    //Properties
    public bool _showingBigWins { get; private set; }

    // Private
    private MapProgressBonus _mechanic;
    private CustomWildMultiplierBigBonus _bigBonus;
    private CustomWildMultiplierBigBonusView _bigBonusView;
    private SingleSymbolReelRespinsBase _respins;
    private SlotMachine _sm;
    private FreeSpinsStartFlow _fsStart;
    private FreeSpinsEndFlow _fsEnd;
    private GenericBigWinSounds _bigWinSounds;

    // Use this for initialization
    protected override void Init()
    {
        base.Init();

        _sm = SlotMachine.instance;

        _mechanic = _sm._model.GetCustomMechanics<MapProgressBonus>();
        _bigBonus = _sm._model.GetCustomMechanics<CustomWildMultiplierBigBonus>();
        _respins = _sm._model.GetCustomMechanics<SingleSymbolReelRespinsBase>();

        // The flow objects and views are looked up on the first spin rather than here.
        _sm.OnSpinStart += OnFirstSpin;
    }

    private void OnFirstSpin()
    {
        SlotMachineFlow flow = Core.Get<SlotMachineFlow>();

        _fsStart = flow.GetMechanics<FreeSpinsStartFlow>();
        _fsEnd = flow.GetMechanics<FreeSpinsEndFlow>();
        _bigWinSounds = SlotMachine.instance.GetMechanicsView<GenericBigWinSounds>();
        _bigBonusView = SlotMachine.instance.GetMechanicsView<CustomWildMultiplierBigBonusView>();

        // Unsubscribing makes the lookup run once. RunView relies on _fsStart and _bigBonusView,
        // so a spin must have started before it runs.
        _sm.OnSpinStart -= OnFirstSpin;
    }

    public MapProgressBonusMap ShowMapScreen(bool doReveal = false)
    {
        Transform map = FCUtils.InstantiateAsChild(_map.transform, _sm._reelsHolder);
        MapProgressBonusMap mapComp = map.GetComponent<MapProgressBonusMap>();

        // If doing reveal then set map to show a step lower and do the reveal
        mapComp.Init(doReveal ? _mechanic.MapStep - 1 : _mechanic.MapStep, doReveal);

        return mapComp;
    }

    // Public
    public override bool ShouldRun()
    {
        // This runs only when the mechanic flagged a step increase on this spin.
        return _mechanic._gotStepIncrease;
    }

    public override IEnumerator RunView()
    {
        PaylineController.instance.StopAfterNextAnimFinishes();
        // Waits for the final payline animation to finish before covering the reels with the map.
        yield return new WaitForSeconds(SlotMachine._paylineAnimTime);

        // Setup cameras for reveal and next bonus
        OffScreenCameras.instance.ResetForSpin();

        // Show map view
        MapProgressBonusMap map = ShowMapScreen(true); 

        // Wait while map is being shown
        yield return new WaitForSeconds(_mapShowTime);

        // Hide map view
        map.Hide();

        // These defaults reach tracking unchanged when no wheel runs or no coins are paid.
        int sliceNum = 0;
        string prizeType = string.Empty;

        double totalCoins = 0;

        if (_mechanic._currentMapStepPrize == MapProgressBonus.MapProgressBonusType.Wheel)
        {
            // Show wheel
            BonusWheelBaseV2 wheel = Instantiate(_wheel).GetComponent<BonusWheelBaseV2>();
            // Slice prizes are scaled by the wheel bet over the payout base value. The same ratio
            // prices the coin payout further down.
            wheel.SetSlicePrizes(_mechanic._wheelSlices, _mechanic.GetBetAmountForWheel() / PaylineResult.GetPayoutBaseValue());

            // The mechanic has already chosen the landing slice, and the wheel only animates to
            // it.
            wheel.SetTargetSlice(_mechanic._currentBonusWheelPrize.Key);
            sliceNum = _mechanic._currentBonusWheelPrize.Key;
            prizeType = _mechanic._currentBonusWheelPrize.Value._type.ToString();

            // Wait till wheel is done
            while (wheel != null)
                yield return null;
        }

        // This is true for the payout part of the sequence and cleared at its end.
        _showingBigWins = true;

        if (_mechanic.GotReelFeaturePrize())
        {
            _mechanic._reelFeatureActive = true;

            if (ServerSpinsManager.UseServerSpins)
            {
                _mechanic._wasUsingServerSpins = true;
                // Server spins are switched off for the feature. The earlier state is remembered
                // and restored in ResetSpins.
                ServerSpinsManager._useServerSpinsOverride = false;
            }

            // Reset server spin
            SlotMachine.instance.OnEndOfSpinSequenceDone += ResetSpins;

            // Enable free spin mode for reel feature
            _sm._model._numFreeSpins = _mechanic._currentMapStepPrize == MapProgressBonus.MapProgressBonusType.Wheel ? (int)_mechanic._currentBonusWheelPrize.Value._value : _bigBonus._freeSpinsAmount;
            _sm._model.EnableFreeSpinMode(true);
            _sm.ActivateFreeSpinMode();

            // Enable banner
            MapProgressBonusBanner banner = null;
            bool useFsButton = false;
            
            // A FreeSpins wheel prize uses the standard free spin banner and button. Every other
            // prize gets the map banner, with END_ENUM when the step is not a wheel.
            if (_mechanic._currentMapStepPrize == MapProgressBonus.MapProgressBonusType.Wheel
                && _mechanic._currentBonusWheelPrize.Value._type == BonusWheelPrizeType.FreeSpins)
            {
                CustomFreeSpinsBanner fsbanner = _sm.GetMechanicsView<CustomFreeSpinsBanner>();
                fsbanner.ShowBanner(_sm._model._numFreeSpins, false);
                useFsButton = true;
            }
            else
            {
                banner = Instantiate(_banner).GetComponent<MapProgressBonusBanner>();
                banner.Init(_mechanic._currentMapStepPrize,
                    _mechanic._currentMapStepPrize == MapProgressBonus.MapProgressBonusType.Wheel ? _mechanic._currentBonusWheelPrize.Value._type : BonusWheelPrizeType.END_ENUM);
            }
           

            // The start flow's button setting is overridden only for this call and restored right
            // after.
            bool fsButtonCache = _fsStart._settings._useFreeSpinButton;
            _fsStart._settings._useFreeSpinButton = useFsButton;

            // Wait till banner is ended
            yield return StartCoroutine(_fsStart.ReelsHaveStopped());

            _fsStart._settings._useFreeSpinButton = fsButtonCache;

            // banner is null on the free spin banner path, so this wait passes at once.
            while (banner != null)
                yield return null;

            while (Core.Get<BigWinText>()._isBlockingFlow)
                yield return null;

            // A Respin prize forces the respin reel sequence. It also suppresses the free-spin end
            // banner and the free-spin sound for this sequence.
            if (_mechanic._currentBonusWheelPrize.Value != null
                && _mechanic._currentBonusWheelPrize.Value._type == BonusWheelPrizeType.Respin)
            {
                _respins._useBonusRespinReels = true;
                CustomSlotMachineButtonSound._skipStartSoundOnce = true;

                ReelSpinManager.instance._forcedReelSpinSequence = _respinSequence;

                if (_fsEnd != null)
                    _fsEnd._disableBannerThisSequence = true;

                if (_bigWinSounds != null)
                    _bigWinSounds._disableFreeSpinSoundThisSequence = true;
            }

            int bigBonus = _mechanic.GetBigBonusIndex();

            // -1 means no big bonus. Then only the last bet is set to the wheel bet.
            if (bigBonus != -1)
            {
                _sm._uiManagerSlotMachine._useFreeSpinAreas = true;
                _sm._uiManagerSlotMachine.SetFreeSpinUiEnabled(true, false);

                _bigBonus.StartBigBonus(bigBonus);

                // Setting the last bet makes the bonus spins play at the bonus bet.
                _sm._model._lastBetAmount = _mechanic.GetBetAmountForBigBonus();

                // Wait till bonus is over
                yield return StartCoroutine(_bigBonusView.StartBigBonusCor());
            }
            else
            {
                _sm._model._lastBetAmount = _mechanic.GetBetAmountForWheel();
            }

            if (_mechanic._currentBonusWheelPrize.Value != null
                && _mechanic._currentBonusWheelPrize.Value._type == BonusWheelPrizeType.FreeSpins)
            {
                // Marks the free spins as coming from the wheel, for the mechanic to read.
                _mechanic._wheelFreeSpinActive = true;
            }
        }
        else
        {
            // Add wheel coin win
            if (_mechanic._currentBonusWheelPrize.Value != null
                 && _mechanic._currentBonusWheelPrize.Value._type == BonusWheelPrizeType.CoinValue)
            {
                double total = _mechanic._currentBonusWheelPrize.Value.GetCoinTotal(_mechanic.GetBetAmountForWheel() / PaylineResult.GetPayoutBaseValue());

                // The win goes to both the credit view and the last-win balance, with the summary
                // text and a big-win sound.
                Brain.instance._credits._view.AddCredits(total, false, false);
                Core.Get<BigWinText>().ShowFreeSpinsSummary(new SpinResultSummary(total), true);

                GenericBigWinSounds bigWinSounds = _sm.GetMechanicsView<GenericBigWinSounds>();
                bigWinSounds.PlayBigWinSound(total);

                totalCoins = total;
                CreditBalance.instanceLastWin.AddCredits(total, false, false);

                while (Core.Get<BigWinText>()._isBlockingFlow)
                    yield return null;

                // On the reel-feature path, ResetSpins fires this callback and resets bets
                // instead.
                if (OnMapBonusStepCompleteView != null)
                    OnMapBonusStepCompleteView();

                // Reset bets now that the bonus is completed
                _mechanic.ResetBetCounts();
            }
        }

        if (_mechanic._currentMapStepPrize == MapProgressBonus.MapProgressBonusType.Wheel)
        {
            // coin_source is 0 under tournament points. totalCoins is 0 unless a coin prize was
            // paid, and the ulong casts truncate.
            _sm._spinTracking.AddFeatureWin(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.feature_win)
            {
                feature = "MapProgressBonusWheel - " + _sm._themeId,
                val = sliceNum,
                sub3 = prizeType,
                coin_source = TournamentDataManager.instance.GuamStyleTournamentPoints() ? 0 : (ulong)totalCoins,
                tournament_gems_source = (ulong)TournamentDataManager.instance.GetTournamentPointsForPayout(totalCoins)
            });
        }

        yield return null;

        _showingBigWins = false;
    }

    private void ResetSpins()
    {
        // This acts only once the feature is active and free spin visuals are off. Otherwise it
        // stays subscribed for the next sequence end.
        if (_mechanic._reelFeatureActive && !SlotMachine.instance._inFreeSpinModeVfx)
        {
            ServerSpinsManager._useServerSpinsOverride = _mechanic._wasUsingServerSpins;
            _mechanic._wasUsingServerSpins = false;

            SlotMachine.instance.OnEndOfSpinSequenceDone -= ResetSpins;

            if (OnMapBonusStepCompleteView != null)
                OnMapBonusStepCompleteView();

            _mechanic._reelFeatureActive = false;

            // Reset bets now that the bonus is completed
            _mechanic.ResetBetCounts();
        }
    }
}
