/*
 * Shared lifecycle for bonus mini-game windows. Awake claims the static instance and blocks other
 * windows; Start, deferred while the UI is still in the lobby, resets winnings, starts music and
 * tweens the window in, and the game later runs the EndGame coroutine. EndGame settles the
 * winnings into a cloned coin prize, optionally shows the congratulations summary, pays out
 * through HandlePrizes, hides the window and records tracking. Payout is split into model and view
 * parts recorded in _prizesSynced, so parts already handled are not passed again. HideWindow
 * tweens the window out, runs _closeCb once and destroys the object.
 */
using ZENLANIX;
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;

public class MiniGameBase : MonoBehaviour, iWindow
{
    public string _name;
    
    [Header("Music")]
    public FCMusicClip _music;
    public bool _playMusicImmediately = true;
    public bool _forcePlayThemeMusic;
    
    [Header("Show Settings")]
    public bool _autoSetPosition = true;
    public bool _scaleTweenIn = true;
    public bool _scaleTweenOut = true;
    public bool _fadeBackground = true;


    [Header("Winnings")]
    public CreditBalance _totalCoinsCreditBalance;
    public TreasurePrize _genericCoinPrize;    
    /// <summary>
    /// Anti-cheat obscured double; EndGame uses it as the payout when it is above zero and
    /// otherwise falls back to the credit balance.
    /// </summary>
    public ObscuredDouble _totalWinnings { get; set; }
    public bool _forceBigWin;
    public bool _addTotalToLastWin;

    [Header("Congratulations Banner Behaviour")]
    public bool _showCongratsDialog = true;
    public bool _spewAfterCongrats = true;
    public bool _congratsHandlesPrizes = true;
    public bool _spewCoinsForCongrats = true;
    public bool _autoResumeThemeMusic = true;

    /// <summary>
    /// Set in Awake and again in Start, and cleared by AfterShow when the show tween ends.
    /// </summary>
    public bool _showing { get; set; }
    
    /// <summary>
    /// Set in Start and cleared in HideWindow; Hide and HideWindow do nothing while it is false.
    /// </summary>
    public bool _shown { get; set; }
    
    /// <summary>
    /// Set by EndGame before its first wait, so a second EndGame call exits at once.
    /// </summary>
    public bool _endingGame { get; set; }

    /// <summary>
    /// Guards OnScaledDownComplete so _closeCb runs and the object is destroyed only on the first
    /// call.
    /// </summary>
    public bool _done { get; set; }
    
    public Transform _t { get; private set; }
    
    protected BigWinText _bigWin { get; private set; }
    
    protected TrackingEventType _miniGameType;
    protected string _trackingName;
    protected double _trackingVal1;
    protected double _trackingVal2;
    protected bool _delayedStart;

    public event Action _closeCb;

    /// <summary>
    /// Points to the most recently awakened mini-game.
    /// </summary>
    public static MiniGameBase _instanceBase { get; private set; }

    public static bool _blockMinigame; // The plugin uses this to block the minigame from completing

    public static event Action<int> _onBonusGamesPlayedIncremented;
    public static event Action _OnMinigameDestroyed;

    /// <summary>
    /// Bit set of prize parts already paid out; HandlePrizes adds to it and EndGame passes only the
    /// bits still missing.
    /// </summary>
    SyncType _prizesSynced;

    /// <summary>
    /// Subscribes the callback, or unsubscribes it when removeCallback is true.
    /// </summary>
    public static void AddOnBonusGamesPlayedCb(Action<int> cb, bool removeCallback = false)
    {
        if (removeCallback)
        {
            _onBonusGamesPlayedIncremented -= cb;
        }
        else
        {
            _onBonusGamesPlayedIncremented += cb;
        }
    }

    /// <summary>
    /// Returns a winnings estimator chosen by the first of these components found on the prefab, in
    /// the order checked; a Pachinko game, or a prefab with none of them, yields null.
    /// </summary>
    public static Func<int, double> GetCalculator(GameObject bonusGamePrefab)
    {
        Func<int, double> calculator = null;

        ProgressivePickGame progressivePick = bonusGamePrefab.GetComponent<ProgressivePickGame>();
        ClueBonusGame clueBonusGame = bonusGamePrefab.GetComponent<ClueBonusGame>();
        PachinkoGame pachinko = bonusGamePrefab.GetComponent<PachinkoGame>();
        BonusWheelGame bonusWheel = bonusGamePrefab.GetComponent<BonusWheelGame>();
        SonicBonusGame sonicBonusGame = bonusGamePrefab.GetComponent<SonicBonusGame>();
        SuperMonkeyBonus3d smbBonus = bonusGamePrefab.GetComponent<SuperMonkeyBonus3d>();

        if (progressivePick != null)
        {
            // Builds a fresh model on every call and ignores the play count; of these estimators
            // only the wheel passes the count on.
            calculator = (minigamePlays) =>
            {
                ProgressivePickGameModel results = new ProgressivePickGameModel(Brain.instance, progressivePick._configWeights.text, progressivePick._chestPositions.Length, progressivePick._livesInitial, progressivePick._forceFirstGoodPick);
                return results._totalWinnings;
            };
        }
        else if (clueBonusGame != null)
        {
            calculator = (minigamePlays) =>
            {
                ClueBonusGameModel estimatedWinningsModel = new ClueBonusGameModel(clueBonusGame._configWeights.text, clueBonusGame._useCustomBonusFromSymbolsPrizeBase);
                return estimatedWinningsModel._totalWinnings;
            };
        }
        else if (pachinko != null)
        {
            return null;
        }
        else if (bonusWheel != null)
        {
            calculator = (minigamePlays) =>
            {
                return bonusWheel.GetWinnings(minigamePlays);
            };
        }
        else if (sonicBonusGame != null)
        {
            calculator = (minigamePlays) =>
            {
                return sonicBonusGame.GetSimulatorWinnings();
            };
        }
        else if (smbBonus != null)
        {
            calculator = (minigamePlays) =>
            {
                return smbBonus.GetSimulatorWinnings();
            };
        }

        return calculator;
    }

    protected virtual void Awake()
    {
        ZENLANIX.Debug.Log("MiniGameBase: Awake");
        // The most recent mini-game replaces any earlier one as the static instance.
        _instanceBase = this;

        _bigWin = Core.Get<BigWinText>();
        _t = transform;

        _showing = true;
        _shown = false;
        _done = false;

        _delayedStart = false;
        // Works on a clone parented to this object, so quantity and type changes don't touch the
        // assigned prize and the clone is destroyed with the game.
        TreasurePrize p = Instantiate(_genericCoinPrize);
        p.transform.SetParent(transform);
        _genericCoinPrize = p;

        _prizesSynced = SyncType.None;

        // Holds other windows back until HideWindow removes its block.
        WindowManager.instance.AddWindowBlock("Starting Bonus Game");
    }

    public bool Shown()
    {
        return _shown;
    }

    protected virtual void OnDestroy()
    {
        if(_OnMinigameDestroyed != null)
        {
            _OnMinigameDestroyed();
        }
    }

    protected virtual void Start()
    {
        // While a deferred start is pending the lobby check is skipped; DelayedStart clears the
        // flag before calling Start again, so the check runs once more then and proceeds only if
        // the UI has left the lobby.
        if (!_delayedStart)
        {
            if (UiManager.instance._state == UiState.Lobby || !UiManager.instance._loaded)
            {
                _delayedStart = true;
                StartCoroutine(DelayedStart());
                return;
            } 
        }

        ZENLANIX.Debug.Log("MiniGameBase: Start");

        _shown = true;
        _showing = true;

        ResetWinnings();

        StartMusic();
        PlayShowSound();

        if (_autoSetPosition)
        {
            // Centres the window at x 512 and half the camera height, keeping its depth.
            _t.position = new Vector3(512, FlexibleUICamera.height * 0.5f, _t.position.z);
        }

        if (_scaleTweenIn)
        {
            // Collapses to zero width and grows to full size in half a second; AfterShow clears
            // _showing when the tween ends.
            _t.localScale = new Vector3(0, 1, 1);
            _t.DOScale(new Vector3(1, 1, 1), 0.5f).OnComplete(AfterShow);
        }
        else
        {
            AfterShow();
        }

        // Switches frame-rate tracking to the bonus feature for the rest of the game.
        BrainForPausing.instance.EndFpsTracking();
        BrainForPausing.instance.StartFpsTracking(SlotMachine.instance._themeId, BrainForPausing.MachineFeature.Bonus);
    }

    /// <summary>
    /// Polls each frame until the UI has loaded, loads the first configured theme into the slot
    /// machine, waits half a second and retries Start.
    /// </summary>
    IEnumerator DelayedStart()
    {
        while (!UiManager.instance._loaded)
        {
            yield return 1;
        }

        UiManager.instance.HideLobbyAndLoadSlotMachine(GameSettings.instance._themes[0], true);
        yield return new WaitForSeconds(0.5f);

        _delayedStart = false;
        Start();
    }

    protected virtual void AfterShow()
    {
        _showing = false;
    }

    /// <summary>
    /// Dismisses a big-win display that is blocking flow; virtual, and always returns true here.
    /// </summary>
    protected virtual bool Advance()
    {
        if (_bigWin != null && _bigWin._isBlockingFlow)
        {
            _bigWin.CustomBigWinOnClick();
        }
        
        return true;
    }

    public void Hide()
    {
        if (!_shown)
        {
            return;
        }

        // Hiding only advances the flow here; the window itself closes in HideWindow.
        Advance();
    }

    public void HideImmediately()
    {
        Hide();
    }

    // called externally to close win dialog as well
    public void HideWindow()
    {
        // Restart framerate tracking as the game is closing
        BrainForPausing.instance.EndFpsTracking();
        BrainForPausing.instance.StartFpsTracking(SlotMachine.instance._themeId, (SlotMachine.instance.IsSpecialSpinningOrWonSpecialSpins() || SlotMachine.instance._inFreeSpinModeOrWonFreeSpins) ? BrainForPausing.MachineFeature.FreeSpin : BrainForPausing.MachineFeature.Spin);

        // Frame-rate tracking switches back to free-spin or spin even when the window is already
        // hidden, since that happens before this check.
        if (!_shown)
        {
            return;
        }

        _shown = false;

        // Destroying every child collider stops clicks from reaching the game while it scales out.
        Collider[] colliders = GetComponentsInChildren<Collider> ();
        foreach (Collider c in colliders)
        {
            Destroy(c);
        }

        WindowManager.instance.RemoveWindowBlock ("Bonus Game Hiding");

        PlayHideSound();

        if (_scaleTweenOut)
        {
            // Squeezes the width to 0.01 over a quarter second, then destroys the object.
            _t.DOScale(new Vector3(0.01f, 1, 1), 0.25f).OnComplete(OnScaledDownComplete);
        }
        else
        {
            OnScaledDownComplete();
        }
    }

    void OnScaledDownComplete()
    {        
        ZENLANIX.Debug.Log("MiniGameBase: done hiding. Destroying it now. _done=" + _done);
        // The flag limits the close callback and destruction to the first run.
        if (_done)
        {
            return;
        }

        if (_closeCb != null)
        {
            ZENLANIX.Debug.Log("MiniGameBase: running _closeCb");
            _closeCb();
        }

        _done = true;
        Destroy(gameObject);
    }

    public virtual void SetBlackStatus(bool status)
    {
    }

    public bool StillShowTopBar()
    {
        return false;
    }

    public bool CanCloseFromBlackClick()
    {
        return false;
    }

    /// <summary>
    /// Restores fixed global physics values and reapplies UiManager's own settings when it exists.
    /// </summary>
    void ResetPhysics()
    {
        Physics.bounceThreshold = 2;
        Physics.sleepThreshold = 0.15f;
        Physics.solverIterationCount = 6;
        Physics.gravity = new Vector3(0, -9.81f, 0);
        UiManager._needsPhysics = false;

        if (UiManager.instance != null)
        {
            UiManager.instance.SetPhysicsSettings();
        }
    }

    /// <summary>
    /// Closes the game: exits at once without a slot machine or when already ending, settles
    /// winnings into the cloned prize, waits delay seconds, runs afterDelayCb, shows the
    /// congratulations summary or hides directly, then records tracking and quest progress.
    /// addCoinsToBank goes to the prize's SetQuantity.
    /// </summary>
    protected IEnumerator EndGame(float delay, bool addCoinsToBank=true, Action afterDelayCb=null)
    {
        if (SlotMachine.instance == null)
        {
            yield break;
        }

        if (_endingGame)
        {
            yield break;
        }

        ResetPhysics();
        _endingGame = true;

        // mini-games should store total winnings in _totalCoinsCreditBalance
        double winnings = (double)_totalWinnings > 0 ? (double)_totalWinnings : (_totalCoinsCreditBalance != null ? _totalCoinsCreditBalance.GetCredits() : 0);
        // For example, with _totalWinnings at 0 and a balance holding 2500 credits the prize
        // quantity becomes 2500; with no balance it becomes 0.
        _genericCoinPrize.SetQuantity(winnings, addCoinsToBank);

        // Adds _totalWinnings, not the fallback amount, to the last-win display; during auto spin
        // the coin spew plays at half time scale.
        if ( _addTotalToLastWin )
        {
            CreditBalance cb = CreditBalance.instanceLastWin;
            float coinSpewTimeScale = SlotMachine.instance._isAutoSpinning ? 0.5f : 1;
            cb.AddCredits(_totalWinnings, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, coinSpewTimeScale);
            InformationMessages.instance.ForceLastWinCountUp(false);
        }

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        if (afterDelayCb != null)
        {
            afterDelayCb();
        }

        // Inverts the handled bits, so with nothing handled yet every bit is set and the first
        // HandlePrizes call covers all parts.
        SyncType syncType =  (SyncType)~_prizesSynced;
        
        // Outside Guam-style tournaments the prize spews coins from the spin button and its
        // quantity is stored as the bonus winnings; Guam style pays points instead, inside
        // HandlePrizes.
        if (!TournamentDataManager.instance.GuamStyleTournamentPoints())
        {
            _genericCoinPrize._type = TreasurePrizeType.CoinVariableAmount; // set to spew out visuals
            if ( UiManager.instance != null && UiManager.instance._slotMachineUi != null && UiManager.instance._slotMachineUi._spinButtonCanvas != null )
            {
                _genericCoinPrize.transform.position = UiManager.instance._slotMachineUi._spinButtonCanvas.transform.position; // move spew to the spin button as it gets moved around by tournament
            }

            SlotMachine.instance._bonusGameWinnings = _genericCoinPrize._quantity;
        }

        SlotMachine.instance.RunOnEndMinigame(this, _genericCoinPrize, _showCongratsDialog);

        if (_showCongratsDialog)
        {
            SpinResultSummary srs = new SpinResultSummary();
            // The summary shows the prize quantity rounded to a whole number.
            srs._totalPayout = System.Math.Round(_genericCoinPrize._quantity);
            _bigWin.ShowFreeSpinsSummary(srs, true);

            // When the congratulations flow doesn't hand out prizes, the payout goes straight into
            // total credits here, with the spew time derived from the amount and the big-win tag.
            if (!_congratsHandlesPrizes)
            {
                // We need to assign the big win tag and type when using the UI
                string bigWinTag = string.Empty;
                BigWinText.BigWinType bigWinType = BigWinText.BigWinType.None;

                // We only need to assign the tag of the computed win amount if the bonus game was forced to give a big win, as otherwise, the win amount given at the end of the
                // entire spin/free game will be handled in the SetAppropriateDisplayedWinningsExtended method.
                if (_forceBigWin)
                {
                    bigWinTag = "big_win";
                    // The big-win type comes from payout over last bet, so a 5000 payout on a 100
                    // bet gives a ratio of 50.
                    bigWinType = BigWinText.GetBigWinType(srs._totalPayout / (double)SlotMachine.instance._model._lastBetAmount);
                }

                CreditBalance.instanceTotalCredits.AddCredits(srs._totalPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, CreditBalance.AnimationTimeForWinAmountSpew(srs._totalPayout, 0, bigWinTag, bigWinType));
            }

            if (_spewAfterCongrats)
            {
                // Waits frame by frame while the big-win display blocks flow, stopping the coin
                // loop on each frame once it has been interrupted.
                while (_bigWin._isBlockingFlow)
                {
                    if (_bigWin._interrupted)
                    {
                        SpewManager.instance.StopCoinsLoop();
                    }
                    yield return 1;
                }
            }

            if (_congratsHandlesPrizes)
            {
                HandlePrizes(syncType);
            }

            HideWindow();
        }
        else
        {
            HideWindow();
        }

        // Any model or view part still unhandled is paid here, masked to those two parts, so parts
        // already given are not passed again.
        if ((_prizesSynced & SyncType.ModelView) != SyncType.ModelView)
        {
            HandlePrizes((SyncType)(~(int)_prizesSynced & (int)SyncType.ModelView));
        }

        if (_autoResumeThemeMusic)
        {
            // Forcing theme music makes ResumeMusic play the theme rather than the saved music.
            _forcePlayThemeMusic = true;
            ResumeMusic();
        }

        Brain.instance._slotMachineModel.OnBonusGamePlayed(true);

        if (string.IsNullOrEmpty(_trackingName))
        {
            _trackingName = gameObject.name;
        }

        // Feature wins are tracked only outside free spins; under Guam-style tournaments the coin
        // source is zero and the payout is reported as tournament points.
        if(!Brain.instance._slotMachineModel._isFreeSpinningOrWonFreeSpins)
        {
            SlotMachine.instance._spinTracking.AddFeatureWin(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.feature_win)
                {
                    feature = _trackingName, 
                    val = _trackingVal1, 
                    val2 = _trackingVal2, 
                    coin_source = (ulong)(TournamentDataManager.instance.GuamStyleTournamentPoints() ? 0 : (long)_genericCoinPrize._quantity),
                    tournament_gems_source = (ulong)TournamentDataManager.instance.GetTournamentPointsForPayout(_genericCoinPrize._quantity)
                });
        }

        ZENLANIX.Debug.Log("_genericCoinPrize._quantity = " + _genericCoinPrize._quantity);

        // wait until the animation finishes otherwise a duplicate animation will be spewed
        yield return new WaitForSeconds(1.6f);

        QuestManager.instance.UpdateProgress();
    }

    /// <summary>
    /// Records the given parts in _prizesSynced, then pays the prize as coins, or as tournament
    /// points in Guam-style tournaments.
    /// </summary>
    protected void HandlePrizes(SyncType syncType)
    {
        _prizesSynced |= syncType;
        ZENLANIX.Debug.Log("MiniGameBase.HandlePrizes: handling prize type " + syncType + " for prize " + _genericCoinPrize._quantity );

        // tournament is on
        // coins are given with tournament rules for free games
        // tournament coins are given outside the free game

        if (!TournamentDataManager.instance.GuamStyleTournamentPoints()) {
            _genericCoinPrize.GivePrize(null, syncType, CreditBalanceModel.Giver.SlotMachineWin, false, _spewCoinsForCongrats);

            // add tourney coins as well
            if ((syncType & SyncType.Model) != 0) {
                // Only the model part adds tournament points, equal to the coin quantity, to both
                // the tournament model and this spin's summary, and only while the spin's
                // tournament key is valid or a progressive tournament is active.
                SpinResultSummary sum = SlotMachine.instance._model._currentSpinResultSummary;
                if (TournamentDataManager.instance.IsTournamentKeyStillValid(sum._tournamentKey) ||
                    TournamentDataManager.instance.ProgressiveTournamentActive()) {
                    double tourneyBonus = _genericCoinPrize._quantity;
                    TournamentDataManager.instance.AddPointsToModel(tourneyBonus);
                    sum._tournamentPoints += tourneyBonus;
                }
            }
        } else {
            // tournament-guam style
            // bonus game awards tournament points instead of coins
            if (SlotMachine.instance._model._isFreeSpinningOrWonFreeSpins) {
                SpewManager.instance.SpewTournamentPoints(_genericCoinPrize._quantity, 0.6f,
                    _genericCoinPrize.transform,
                    CreditBalance.instanceFreeSpin._coinTarget,
                    null, CreditBalance.instanceFreeSpin, 0f, false, "<sprite=0>");
            } else {
                SpewManager.instance.SpewTournamentPoints(_genericCoinPrize._quantity, 0.6f,
                    _genericCoinPrize.transform, null, null, null, 0f, false, string.Empty);
                if ((syncType & SyncType.Model) != 0) {
                    TournamentDataManager.instance.AddPointsToModel(_genericCoinPrize._quantity);
                }
            }
        }
    }

    // unused
    public void AddOnCloseCallback(System.Action cb)
    {
        // Only logs an error; closing is reported through the _closeCb event instead.
        ZENLANIX.Debug.LogError("AddOnCloseCallback: not supported");
    }

    public bool IsBlackEnabled()
    {
        return true;
    }

    public void LostFocus()
    {
        
    }

    public void GainedFocus()
    {
        
    }

    public virtual bool HasCustomPendingSkuMessage()
    {
        return false;
    }

    /// <summary>
    /// Sets the balance's UI update time to 0.1 before clearing it, and zeroes the tracked total.
    /// </summary>
    void ResetWinnings()
    {
        if (_totalCoinsCreditBalance != null)
        {
            _totalCoinsCreditBalance._uiUpdateTime = 0.1f;
            _totalCoinsCreditBalance.Reset();
        }
        
        _totalWinnings = 0;
    }

    /// <summary>
    /// Bonus music starts here only when _playMusicImmediately is set.
    /// </summary>
    void StartMusic()
    {
        if (_playMusicImmediately)
        {
            MusicController.instance.PlayBonusMusic(_music);
        }
    }

    /// <summary>
    /// Plays the theme music when forced, otherwise whatever music was saved.
    /// </summary>
    void ResumeMusic()
    {
        if (_forcePlayThemeMusic)
        {
            MusicController.instance.PlayMusic();
        }
        else
        {
            MusicController.instance.PlaySavedMusic();
        }
    }
    
    /// <summary>
    /// Plays nothing if the global clip entry or its audio is missing.
    /// </summary>
    void PlayShowSound()
    {
        var audioClip = AudioPlayer.instance._globalAudio._menuSlideOpenIn;
        if (audioClip != null && audioClip._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(audioClip, volume: 1, soundGroup:AudioPlayer.SoundGroup.Important);
        }
    }

    void PlayHideSound()
    {
        var audioClip = AudioPlayer.instance._globalAudio._menuSlideClosedOut;
        if (audioClip != null && audioClip._audioClip != null)
        {
            AudioPlayer.instance.PlaySoundEffect(audioClip, volume: 1, soundGroup:AudioPlayer.SoundGroup.Important);
        }
    }

    /// <summary>
    /// Loads server spins stored under the theme id with a _Bonus suffix.
    /// </summary>
    public static List<ServerSpin> LoadGames(int numReels)
    {
        return ServerSpinsManager.LoadSpinsForBonusGame(SlotMachine.instance._themeConfig, SlotMachine.instance._themeId + "_Bonus", numReels);
    }

    /// <summary>
    /// Picks one uniformly; the list must not be empty, since Range(0, 0) returns 0 and indexing an
    /// empty list throws.
    /// </summary>
    public static ServerSpin GetRandomGame(int numReels)
    {
        List<ServerSpin> games = LoadGames(numReels);
        int gameCount = games.Count;
        int random = UnityEngine.Random.Range(0, gameCount);
        ServerSpin ss = games[random];
        return ss;
    }

    /// <summary>
    /// Passes when no positive expectation is given or the ratios differ by at most 0.1; expected
    /// 2.0 against 2.15 differs by 0.15 and fails.
    /// </summary>
    public static bool VerifyWinRatio(double winRatio, double expectedWinRatio)
    {
        if (expectedWinRatio > 0 && System.Math.Abs(expectedWinRatio - winRatio) > 0.1)
        {
            ZENLANIX.Debug.LogError($"ProgressPickGameModel.CalculateResults: win ratio mismatch expected {expectedWinRatio} got {winRatio}");
            return false;
        }

        return true;
    }

    /// <summary>
    /// True only while playing with server spins enabled; forceUseRandomInSim is fixed at false
    /// here.
    /// </summary>
    public static bool UseServerSpins()
    {
        bool forceUseRandomInSim = false;
        bool use = Application.isPlaying && ServerSpinsManager.UseServerSpins && !forceUseRandomInSim;
        return use;
    }
}
