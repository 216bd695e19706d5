/*
 * Shows the full-screen big-win banner on its own camera. Each public Show method works out a win
 * tier and a count-up time, then restarts the single ShowCustomBannerCor coroutine. That coroutine
 * picks a ranged label from the skin, fades in a backdrop, starts sounds, coins and rays, counts
 * the amount up, waits for a click or a timer, and animates the banner out. Clicks come in through
 * CustomBigWinOnClick and are consumed by CheckInterruption. The coroutine re-checks
 * _currentBigWin after each wait, so a HideBigWinMessage that nulls it ends the sequence early
 * through FinalizeCustomBannerAnimation. The nested CustomBigWin class holds the banner parts and
 * swaps label instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class BigWinText : MonoBehaviour, IRequireGameSettings, IRequireSlotMachine {
    /// <summary>
    /// Signature of OnDetermineAnimationTime: given the win amount, returns the count-up time in
    /// seconds that replaces the computed one.
    /// </summary>
    public delegate float FloatDelegate(double winAmount);

    public Camera _bigTextCamera;
    public Transform _currentBigWin;
    public Light _coinsLight;
    public GameObject _bigTextBigWinGlow;
    public BigWinCoin _coinPrefab;
    public Transform _coinsRoot;
    public float _showDelay = 1f;
    /// <summary>
    /// Number of fallback coin objects CreateCoins builds; StartCoins only animates them when no
    /// coin-fountain prefab is loaded.
    /// </summary>
    public int _coinsNumber = 25;
    public GameObject _clickCaptureCanvas;
    public CanvasGroup _collectButton;

    public CustomBigWin _customBigWin;
    public BigWinTextSkin _customBigWinSkin;

    public GameObject _coinsRainPrefab;
    public GameObject _coinsRainPrefabMega;
    public GameObject _coinsRainPrefabEpic;

    /// <summary>
    /// AudioSource of the current big-win sound, set by the play callback in DoPlaySounds.
    /// StopBigWinSound clears it, and a cleared field also stops the end-of-sound coin accent.
    /// </summary>
    AudioSource _bigWinSound;

    /// <summary>
    /// Handle to the running ShowCustomBannerCor; every Show method stops it before starting a new
    /// one, so only one banner sequence runs at a time.
    /// </summary>
    Coroutine _showBigWinCor;

    /// <summary>
    /// Target label, text prefix and tweener of the current count-up, shared by AnimateScore,
    /// CurrentTextUpdate and ScoreAnimationComplete.
    /// </summary>
    TextBoxProxy _animatedText;
    string _preText;
    Tweener _animatedTextTweener;

    /// <summary>
    /// World position the slide in HideBigWinMessageCor moves the banner to; set for each banner in
    /// ShowCustomBannerCor.
    /// </summary>
    Vector3 _bigWinEndPos;

    List<BigWinCoin> _coins = new List<BigWinCoin>();
    List<Tweener> _coinsTweeners = new List<Tweener>();

    int _numberTournamentPointSpews;
    double _tournamentPointsGiven;
    double _tournamentPointsTotal;

    BigWinAnimator _bigWinAnimator;

    /// <summary>
    /// When true, CustomBigWinOnClick ignores clicks, so the banner can only close by its timer or
    /// by being hidden.
    /// </summary>
    bool _noClickThrough;

    /// <summary>
    /// Time.time at banner start; CanAcceptClicks compares against it for the one-second click
    /// guard.
    /// </summary>
    float _timeBigWinStarted;

    /// <summary>
    /// True from banner start until FinalizeCustomBannerAnimation, for callers that must hold their
    /// flow while the banner is up.
    /// </summary>
    public bool _isBlockingFlow { get; set; }
    public bool _interrupted { get; private set; }
    public bool _isWaitingForInput { get; set; }
    /// <summary>
    /// True once any click has been accepted during the current banner; the total is only reset
    /// when a new banner starts.
    /// </summary>
    public bool _userClicked { get { return this._numClicksTotal > 0; } }

    /// <summary>
    /// _numClicks counts clicks not yet consumed and CheckInterruption may reset it to 0, while
    /// _numClicksTotal keeps counting for _userClicked.
    /// </summary>
    public int _numClicks { get; private set; }
    public int _numClicksTotal { get; private set; }

    /// <summary>
    /// Must stay a public property with this exact name: AnimateScore's HOTween tween addresses it
    /// by the string "_currentTextAmount", so renaming it silently breaks the count-up.
    /// </summary>
    public double _currentTextAmount { get; set; }

    bool _useCollectButton;
    bool _useCollectButtonPosition;
    /// <summary>
    /// Camera depth captured in Awake; each banner restores it before ApplyLabel may apply a
    /// label's positive depth override.
    /// </summary>
    float _originalCameraDepth;
    public Vector3 _collectButtonPosition;

    public Transform _coinsRain { get; private set; }

    /// <summary>
    /// Layer name from the current ranged label, reset to empty for each banner; in coin-skipping
    /// mode it is passed to StartCoins as the camera layer.
    /// </summary>
    string _coinFountainLayer;

    /// <summary>
    /// Set from the ranged label to place the banner over the reels. It is only changed when a
    /// label is found, so a banner without a label keeps the previous value.
    /// </summary>
    bool _centerOnReels;

    /// <summary>
    /// Collect button position from Awake, used when the label does not supply its own position.
    /// </summary>
    Vector2 _originalCollectButtonPosition;

    IEnumerator _delayedUserClick;

    public GameSettings _gameSettings { get; set; }
    public SlotMachine _slotMachine { get; set; }

    /// <summary>
    /// Subscribers replace the computed animation time; with several subscribers only the last
    /// one's return value is used, as with any multicast delegate.
    /// </summary>
    public event FloatDelegate OnDetermineAnimationTime;
    public event Action OnHide;
    public event Action<CustomBigWin.Message> OnStart;
    public event Action<float> OnBigWinSoundStarted;
    public event Action OnBigWinSoundFinished;
    /// <summary>
    /// Can veto the big-win sound; with several subscribers only the last return value counts, and
    /// with none the sound plays.
    /// </summary>
    public event Func<bool> ShouldPlayBigWinSound;
    public event Action OnStopScoreAnimation;
    public event Action OnStartScoreAnimation;
    /// <summary>
    /// Raised on every exit from the wait loop, whether by click, timer or hide.
    /// </summary>
    public event Action OnUserClicked;

    void Awake() {
        Core.Register(this, true);

        this._gameSettings = Core.Get<GameSettings>();

        // The big-text camera from CameraLocator replaces any value set in the inspector.
        this._bigTextCamera = CameraLocator.instance._bigText;
        // Depth and collect button position are recorded before any banner can change them, so
        // each banner can reset to them.
        this._originalCameraDepth = this._bigTextCamera.depth;
        this._originalCollectButtonPosition = (_collectButton.transform as RectTransform).anchoredPosition3D;

        // Moving self to big text camera.
        Vector3 relativePos = transform.localPosition;
        // Assigning parent keeps the world position, so the old local offset is written back to
        // become an offset from the camera: a local position of (0, 0, 500) ends up 500 units in
        // front of it.
        transform.parent = _bigTextCamera.transform;
        transform.localPosition = relativePos;

        // Fallback coins are only created when this GameSettings flag (called coin-skipping mode
        // in these comments) is off; with it on, _coins stays empty.
        if (!_gameSettings._isSegaOrAtlanta) {
            CreateCoins();
        }

        // Fountain prefabs load from Resources using the footprint's paths. The mega and epic
        // variants are optional, and StartCoins falls back to the regular prefab when they are
        // missing.
        _coinsRainPrefab = Resources.Load(_gameSettings._footprint.coinFountain) as GameObject;
        if (!string.IsNullOrEmpty(_gameSettings._footprint.coinFountainMega)) {
            _coinsRainPrefabMega = Resources.Load(_gameSettings._footprint.coinFountainMega) as GameObject;
        }
        if (!string.IsNullOrEmpty(_gameSettings._footprint.coinFountainEpic)) {
            _coinsRainPrefabEpic = Resources.Load(_gameSettings._footprint.coinFountainEpic) as GameObject;
        }

    }

    void Start() {
        // The banner root starts hidden; ShowCustomBannerCor activates it one frame after a show
        // begins.
        _customBigWin._t.gameObject.SetActive(false);

        StartCoroutine(WaitForSlotMachineCor());
    }

    void OnDestroy() {
        Core.Unregister(this);
    }

    /// <summary>
    /// Polls each frame until SlotMachine.instance exists, then caches it and subscribes to its
    /// disable notice. The Show methods, HideBigWinMessage and FinalizeCustomBannerAnimation read
    /// _slotMachine, so they rely on this having finished.
    /// </summary>
    IEnumerator WaitForSlotMachineCor() {
        while (SlotMachine.instance == null) {
            yield return 1;
        }

        this._slotMachine = SlotMachine.instance;
        this._slotMachine.OnBeforeDisable += OnBeforeSlotMachineDisable;
    }

    public void NotifyBigWinSoundStarted(float soundLength) {
        if (OnBigWinSoundStarted != null) {
            OnBigWinSoundStarted(soundLength);
        }
    }

    public void NotifyBigWinSoundFinished() {
        if (OnBigWinSoundFinished != null) {
            OnBigWinSoundFinished();
        }
    }

    /// <summary>
    /// Does nothing when no banner is up. StartCoroutine runs the hide up to its first yield, so
    /// _currentBigWin is already null when this returns.
    /// </summary>
    public void HideBigWinMessage(bool killImmediately = false) {
        if (_currentBigWin != null) {
            if (!_slotMachine._simulatorSkipLogs) FC.Debug.Log("BigWinText.HideBigWinMessage: Hiding big win!");
            StartCoroutine(HideBigWinMessageCor(killImmediately));
        }
    }

    /// <summary>
    /// Destroys the instantiated skin or label before the slot machine is disabled.
    /// </summary>
    public void OnBeforeSlotMachineDisable() {
        this._customBigWin.DestroyCurrentSkin();
    }

    /// <summary>
    /// Takes the banner out of _currentBigWin first, so the show coroutine sees null at its next
    /// check and exits. The immediate path only deactivates it. The normal path slides it to
    /// _bigWinEndPos over 0.3 s, finalizes if it is the custom banner, and deactivates it
    /// afterwards.
    /// </summary>
    IEnumerator HideBigWinMessageCor(bool killImmediately = false) {
        Transform bigWin = _currentBigWin;
        _currentBigWin = null;
        if (killImmediately) {
            bigWin.gameObject.SetActive(false);
        } else {
            HOTween.To(bigWin, 0.3f, new TweenParms().Prop("position", _bigWinEndPos).Ease(EaseType.Linear));
            if (bigWin == _customBigWin._t) {
                FinalizeCustomBannerAnimation();
            }
            HideLight();
            yield return new WaitForSeconds(0.3f);
            // Every Show method uses _customBigWin._t. A banner started within the 0.3 s makes
            // _currentBigWin equal bigWin again, so the new banner is left active.
            if (_currentBigWin != bigWin) {
                bigWin.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Uses the free-spin carry-over when positive, else the total payout. The tier comes from the
    /// amount over the last bet without full range, so any ratio below the mega threshold is Big.
    /// With illustrative thresholds mega 25 and epic 50, a ratio of 8 gives Big and 30 gives Mega.
    /// </summary>
    public void ShowBigWin(SpinResultSummary summary) {
        double amount = TournamentDataManager.instance.CheckPointsToCoinsGuam(summary._freeSpinCarryOver > 0d ? summary._freeSpinCarryOver : summary._totalPayout);
        BigWinType winType = GetBigWinType((float)(amount / (double)this._slotMachine._model._lastBetAmount));
        float animTime = CreditBalance.AnimationTimeForWinAmountCountUp(winType, amount, "big_win");
        if (OnDetermineAnimationTime != null) {
            animTime = this.OnDetermineAnimationTime(amount);
        }
        CustomBigWin.Message msg = new CustomBigWin.Message(summary);
        msg._source = CustomBigWin.Message.Source.Win;

        // Stopping the old coroutine skips its own finalize; the new one calls HideBigWinMessage
        // to clear the previous banner.
        if (_showBigWinCor != null) {
            StopCoroutine(_showBigWinCor);
        }
        _showBigWinCor = StartCoroutine(ShowCustomBannerCor(_customBigWin._t, msg, animTime, winType));
    }

    /// <summary>
    /// Five-in-a-row banner with full-range tiering, so a ratio below the big threshold yields
    /// None. None takes its time from the spew timing and gets no big-win sounds. Its message keeps
    /// the previous collect-button settings (see ApplyLabel).
    /// </summary>
    public void Show5InARow(SpinResultSummary summary) {
        double amount = TournamentDataManager.instance.CheckPointsToCoinsGuam(summary._totalPayout);

        BigWinType winType = GetBigWinType((float)(amount / (double)this._slotMachine._model._lastBetAmount), true);
        float animTime = 0f;
        if (winType == BigWinType.None) {
            animTime = CreditBalance.AnimationTimeForWinAmountSpew(amount, 0d, string.Empty, winType);
        } else {
            animTime = CreditBalance.AnimationTimeForWinAmountCountUp(winType, amount, "big_win");
        }
        if (OnDetermineAnimationTime != null) {
            animTime = this.OnDetermineAnimationTime(amount);
        }
        CustomBigWin.Message msg = new CustomBigWin.Message(summary, false, true);
        msg._source = CustomBigWin.Message.Source.Win;

        if (_showBigWinCor != null) {
            StopCoroutine(_showBigWinCor);
        }
        _showBigWinCor = StartCoroutine(ShowCustomBannerCor(_customBigWin._t, msg, animTime, winType));
    }

    /// <summary>
    /// Shows a caller-built message with tier None, so DoPlaySounds plays nothing; animationTime
    /// becomes the count-up and auto-close time.
    /// </summary>
    public void ShowFreeSpins(CustomBigWin.Message msg, float animationTime = 2.5f) {
        if (_showBigWinCor != null) {
            StopCoroutine(_showBigWinCor);
        }
        _showBigWinCor = StartCoroutine(ShowCustomBannerCor(_customBigWin._t, msg, animationTime, BigWinType.None));
    }

    /// <summary>
    /// Tiers on the raw total payout, without the points conversion ShowBigWin applies. A theme
    /// override time beats the tier time, and an OnDetermineAnimationTime subscriber beats both.
    /// Returns the time so callers can schedule around the banner.
    /// </summary>
    public float ShowFreeSpinsSummary(SpinResultSummary summary, bool fromMinigame = false, bool noClickthrough = false) {
        float animTime = 2.5f;
        BigWinType winType = GetBigWinType((float)(summary._totalPayout / (double)this._slotMachine._model._lastBetAmount));

        if (this._slotMachine._themeConfig._useFreeSpinCountUpOverride) {
            animTime = this._slotMachine._themeConfig._freeSpinCountUpOverride;
        } else {
            animTime = CreditBalance.AnimationTimeForWinAmountCountUp(winType, summary._totalPayout);
        }

        // Lets congratulate the player for winning the free spins
        if (AudioPlayer.instance.hasVO) {
            // The congratulation voice-over only plays when voice-over is on and the clip is
            // valid.
            FCSoundClip sound = AudioPlayer.instance._globalVo._lights_VO_congratulations;
            if (FCSoundClip.IsValid(sound)) {
                AudioPlayer.instance.PlaySoundEffect(sound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
            }
        }

        if (OnDetermineAnimationTime != null) {
            animTime = this.OnDetermineAnimationTime(summary._totalPayout);
        }
        CustomBigWin.Message msg = new CustomBigWin.Message(summary, true);
        // In tournament-points mode, a BonusGame source also routes the amount to the skin's gem
        // credit text.
        msg._source = (fromMinigame) ? CustomBigWin.Message.Source.BonusGame : CustomBigWin.Message.Source.FreeSpinsSummary;

        if (fromMinigame) {
            this._numberTournamentPointSpews = 1;
        }

        if (_showBigWinCor != null) {
            StopCoroutine(_showBigWinCor);
        }
        _showBigWinCor = StartCoroutine(ShowCustomBannerCor(_customBigWin._t, msg, animTime, winType, noClickthrough));

        return animTime;
    }

    /// <summary>
    /// Builds the fallback coins as children of _coinsRoot at its origin; StartCoins later
    /// activates them. A null prefab leaves _coins empty.
    /// </summary>
    void CreateCoins() {
        if (_coinPrefab == null) {
            return;
        }
        for (int i = 0; i < _coinsNumber; i++) {
            BigWinCoin coinInstance = Instantiate(_coinPrefab);
            if (coinInstance != null) {
                coinInstance._t.parent = _coinsRoot;
                coinInstance._t.localPosition = Vector3.zero;
                _coins.Add(coinInstance);
            }
        }
    }

    /// <summary>
    /// Checks thresholds from highest to lowest against the win-to-bet ratio from ReelSpinList.
    /// Without useFullRange, every ratio below the mega threshold counts as Big; with it, ratios
    /// below the big threshold give None. With illustrative thresholds big 10, mega 25 and epic 50,
    /// a ratio of 5 gives Big by default but None with full range. Without a ReelSpinManager the
    /// result is Big.
    /// </summary>
    public static BigWinType GetBigWinType(double winWager, bool useFullRange = false) {
        if (ReelSpinManager.instance == null) {
            return BigWinType.Big;
        }
        ReelSpinList spinList = ReelSpinManager.instance._reelSpinList;
        if (winWager >= spinList._epicWinAmount) return BigWinType.Epic;
        if (winWager >= spinList._megaWinAmount) return BigWinType.Mega;
        if (useFullRange) {
            if (winWager >= spinList._bigWinAmount) {
                return BigWinType.Big;
            } else {
                return BigWinType.None;
            }
        } else {
            return BigWinType.Big;
        }
    }

    /// <summary>
    /// Picks the ranged label for this message and stores its settings. Count-up messages are
    /// ranged by the converted amount over the last bet, and free-spin summaries use the skin's
    /// free-spin ranges. Literal messages use the skin's specific label. Five-in-a-row banners keep
    /// the collect-button settings of the previous label.
    /// </summary>
    void ApplyLabel(CustomBigWin bigWin, BigWinTextSkin skin, CustomBigWin.Message msg) {
        BigWinTextSkin.RangedLabel rLabel = null;
        if (msg._messageType == CustomBigWin.MessageType.WinAmountCountUp) {
            double amount = TournamentDataManager.instance.CheckPointsToCoinsGuam(msg._summary._totalPayout);
            double winWager = amount / (double)this._slotMachine._model._lastBetAmount;
            if (msg._freeSpinsSummary) {
                rLabel = this._customBigWin.ApplyRangedFreeSpinsSkin(msg, skin, winWager);
            } else {
                rLabel = this._customBigWin.ApplyRangedSkin(msg, skin, winWager);
            }
        } else if (msg._messageType == CustomBigWin.MessageType.Literal) {
            rLabel = this._customBigWin.ApplyRangedLabel(msg, skin, skin._specificLabel);
        }
        if (rLabel != null) {
            if (!msg._fiveInARow) {
                this._useCollectButton = rLabel._useCollectButton;
                this._useCollectButtonPosition = rLabel._useCollectButtonPosition;
                this._collectButtonPosition = rLabel._collectButtonPosition;
            }

            // Only positive overrides apply; ShowCustomBannerCor restores the original depth at
            // the start of every banner.
            if (rLabel.overrideCameraDepth > 0) {
                CameraLocator.instance._bigText.depth = rLabel.overrideCameraDepth;
            }

            // Both values are only updated when a label was found.
            this._coinFountainLayer = rLabel._coinFountainOverrideLayer;
            this._centerOnReels = rLabel._centerOnReels;
        }
    }

    /// <summary>
    /// Does nothing without a pending click. Otherwise it marks the banner interrupted and stops
    /// all three credit animations. If the count-up is still running it is forced to its end and
    /// _numClicks returns to 0, so that click only skips the count-up and a second click closes the
    /// banner. If the count-up had already finished, the click stays counted and the wait loop ends
    /// on it.
    /// </summary>
    void CheckInterruption()
    {
        if (this._numClicks > 0)
        {
            this._interrupted = true;
            if (_delayedUserClick != null)
            {
                StopCoroutine(_delayedUserClick);
            }
            if (!ScoreAnimationComplete())
            {
                this._numClicks = 0;
            }

            CreditBalance.instanceLastWin.StopCreditsAnimation(false);
            CreditBalance.instanceTotalCredits.StopCreditsAnimation(false);
            CreditBalance.instanceFreeSpin.StopCreditsAnimation(false);
            return;
        }
    }

    void StartCoins(CustomBigWin.Message message, BigWinType winType, Vector3 startPos, BigWinTextTitle bigWinTitle)
    {
        if (message._messageType == CustomBigWin.MessageType.WinAmountCountUp && winType != BigWinType.None) {
            if (!TournamentDataManager.instance.GuamStyleTournamentPoints() || (!this._slotMachine._model._isFreeSpinningOrWonFreeSpins && !this._slotMachine._inBonusGame)) {
                StartCoins(this._slotMachine._inBonusGame, new Vector3(startPos.x, 0f, 0f), bigWinTitle, winType);
            }
        }
    }

    /// <summary>
    /// Runs one banner: reset and label, a one-frame wait, positioning, fade and text, the In
    /// animation, the Idle animation, a wait for a click or timer, the Out animation, then
    /// finalize. After each yield it checks _currentBigWin and finalizes early if a hide has nulled
    /// it.
    /// </summary>
    IEnumerator ShowCustomBannerCor(Transform msg, CustomBigWin.Message message, float animTime, BigWinType winType, bool noClickthrough = false) {
        this._noClickThrough = noClickthrough;
        // Called before _currentBigWin is set. The hide's synchronous first step nulls the old
        // reference and starts a slide tween on this same transform, which the Kill on the next
        // line cancels.
        HideBigWinMessage();
        HOTween.Kill(msg);
        // Click counts, interruption and the animator found later all start fresh for each banner.
        this._isBlockingFlow = true;
        this._isWaitingForInput = false;
        this._numClicks = 0;
        this._numClicksTotal = 0;
        this._currentBigWin = msg;
        this._interrupted = false;
        this._bigWinAnimator = null;

        this._customBigWin._extraText.gameObject.SetActive(false);

        // A pending delayed click from the previous banner must not land on this one.
        if (this._delayedUserClick != null) {
            StopCoroutine(_delayedUserClick);
            this._delayedUserClick = null;
        }

        _timeBigWinStarted = Time.time;

        // Camera depth and fountain layer return to their defaults before ApplyLabel may override
        // them.
        this._bigTextCamera.depth = this._originalCameraDepth;
        this._coinFountainLayer = string.Empty;

        // Cancels any Idle or Out tweens from an earlier banner; those carry the id "default".
        HOTween.Kill("default");

        // The capture canvas stays on for the whole banner and is turned off in
        // FinalizeCustomBannerAnimation.
        _clickCaptureCanvas.gameObject.SetActive(true);
        ApplyLabel(_customBigWin, _customBigWinSkin, message);
        // Waits one frame before activation. Destroy is deferred to the end of the frame, so a
        // label destroyed in ApplyLabel is gone by then.
        yield return null;
        _currentBigWin.gameObject.SetActive(true);

        BigWinTextSkin skin = null;
        BigWinTextTitle bigWinTitle = null;
        BigWinAnimator bigWinAnimator = null;
        // Skin, title and animator come from the instantiated label and any of them may be null; a
        // null animator selects the Default* animations.
        if (this._customBigWin._instantiatedObject != null) {
            skin = this._customBigWin._instantiatedObject.GetComponent<BigWinTextSkin>();
            bigWinTitle = this._customBigWin._instantiatedObject.GetComponentInChildren<BigWinTextTitle>();
            bigWinAnimator = this._customBigWin._instantiatedObject.GetComponentInChildren<BigWinAnimator>();
            this._bigWinAnimator = bigWinAnimator;
        }

        if (OnStart != null) {
            OnStart(message);
        }

        // Setting positions
        Vector3 startPos, endPos;
        // Centred mode maps the reels' position through viewport space from the reels camera into
        // the big-text camera and fixes z at -2150, so start and end are the same point. Otherwise
        // the banner starts at the screen centre 1100 units in front of the big-text camera and
        // hides toward a point 100 units behind it.
        if (this._centerOnReels) {
            // Reels
            Vector3 reelsViewportCenter = CameraLocator.instance._activeReelsCamera.WorldToViewportPoint(this._slotMachine._reelsHolder.position);
            Vector3 reelsCenter = CameraLocator.instance._bigText.ViewportToWorldPoint(reelsViewportCenter);
            startPos = reelsCenter;
            startPos.z = -2150f;

            endPos = startPos;
            endPos.z = -2150f;
        } else {
            // Regular behavior
            startPos = _bigTextCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, 1100f));
            endPos = _bigTextCamera.ViewportToWorldPoint(new Vector3(0.5f, 0.5f, -100f));
        }
        Vector3 slowStartPos = Vector3.Lerp(startPos, endPos, 0.62f);

        // Global stage timing settings
        float stage1Time = 0.2f;
        // Stage 1 is the black-layer fade and the sound delay; stage 2 is the count-up and
        // auto-close time; stage 4 is the fade-out and Out time.
        float stage2Time = animTime;
        float stage3Time = 0.5f;
        float stage4Time = 0.5f;

        // In coin-skipping mode the out stage shrinks to 0.2 s, coins start now unless this is a
        // free-spins start, and the hide slide goes off to x = -3000.
        if (_gameSettings._isSegaOrAtlanta) {
            if (message._messageType == CustomBigWin.MessageType.Literal) stage3Time = 1f;
            stage4Time = 0.2f;

            if (message._source != CustomBigWin.Message.Source.FreeSpinsStart) {
                string coinFountainLayer = this._coinFountainLayer;
                StartCoins(this._slotMachine._inBonusGame, new Vector3(startPos.x, 0f, 0f), bigWinTitle, winType, string.Empty, -1, coinFountainLayer);
            }

            endPos.x = -3000f;
        }

        this._slotMachine._uiManagerSlotMachine.TurnOnBlackLayers(stage1Time);

        DoPlaySounds(message, winType, stage1Time);

        // Code run since the yield, such as OnStart subscribers, may have hidden the banner.
        if (_currentBigWin == null) {
            FinalizeCustomBannerAnimation();
            yield break;
        }

        _currentBigWin.position = startPos;
        // These scales only remain when DefaultIn skips its animation; otherwise DefaultIn scales
        // the banner from 0.1 to 1.
        if (bigWinAnimator == null) {
            if (Brain._widescreen) {
                _currentBigWin.localScale = new Vector3(1.4f, 1.4f, 1f);
            } else {
                _currentBigWin.localScale = new Vector3(1.2f, 1.2f, 1f);
            }
        } else {
            _currentBigWin.localScale = Vector3.one;
        }
        _bigWinEndPos = endPos;

        // When the title's fountain override is in use it beats the skin's setting; StartCoins
        // applies the same rule.
        bool showFountain = this._customBigWinSkin._showCoinFountain;
        if (bigWinTitle != null && bigWinTitle._showCoinFountainOvr._inUse) {
            showFountain = bigWinTitle._showCoinFountainOvr._value;
        }
        if (showFountain) {
            PlayRays();
        }

        if (_gameSettings._isLights && _bigTextBigWinGlow != null) {
            _bigTextBigWinGlow.SetActive(false);
        }

        // Shows ------------------------------------
        SpriteRenderer activeFader = DoFadeIn(startPos);
        _customBigWin._text.text = string.Empty;
        _customBigWin._messageBox.text = string.Empty;

        if (bigWinTitle != null) {
            bigWinTitle.ToggleOfAKindCaption(message._fiveInARow);
        }

        // Just Show the text, if need be.
        string preText = string.Empty;
        // Count-up target: the title's override label, else the skin's credit text, else the
        // banner's default text. In tournament-points mode the value gets a sprite prefix and,
        // during a bonus or free spins, goes to the gem credit text instead.
        if (message._messageType == CustomBigWin.MessageType.WinAmountCountUp) {
            if (!this._customBigWinSkin._noCountUp) {
                // Notifies the animator when the count-up ends; tournament mode may chain a second
                // spew onto this delegate.
                Action onCountup = delegate {
                    if (bigWinAnimator != null) {
                        bigWinAnimator.OnCountUpFinished();
                    }
                };
                TextBoxProxy textbox = this._customBigWin._text;
                // The raw carry-over or payout is counted, not the converted amount used for
                // tiering.
                double amount = message._summary._freeSpinCarryOver > 0d ? message._summary._freeSpinCarryOver : message._summary._totalPayout;
                if (skin != null) {
                    textbox.text = string.Empty;

                    // Locate textbox.
                    if (bigWinTitle != null && bigWinTitle._textLabelOverride != null) {
                        textbox = bigWinTitle._textLabelOverride;
                    } else if (skin._creditText != null) {
                        textbox = skin._creditText;
                    }

                    // Do points.
                    if (TournamentDataManager.instance.GuamStyleTournamentPoints()) {
                        preText = "<sprite=0>";
                        if (message._source == CustomBigWin.Message.Source.BonusGame || this._slotMachine._model._isFreeSpinningOrWonFreeSpins) {
                            // Put gems in a problem textbox
                            textbox = skin._gemCreditText;
                        }

                        // Spew the gems immediately and start the next spew after the credits are spewed.
                        if (message._source == CustomBigWin.Message.Source.Win) {
                            // Plain wins spew their bonus gems at once. During free spins the win
                            // amount is spewed as well, but only after the count-up, through
                            // onCountup.
                            double gems = TournamentDataManagerModel.GetBigWinPointsForBet(this._slotMachine._model._lastBetAmount);
                            skin.ShowBonusGems(string.Format("<sprite=0>{0} Bonus Diamonds", gems.ToString("N0")));

                            if (this._slotMachine._model._isFreeSpinningOrWonFreeSpins) {
                                SpewManager.instance.SpewTournamentPoints(gems, 0.3f, skin._gemPanel.transform, CreditBalance.instanceFreeSpin._coinTarget, null, CreditBalance.instanceFreeSpin, 0f, false, "<sprite=0>");

                                // Yay, okay now to spew the other points after the countup.
                                onCountup += () => {
                                    SpewManager.instance.SpewTournamentPoints(amount, 0.3f, skin._gemPanel.transform, CreditBalance.instanceFreeSpin._coinTarget, null, CreditBalance.instanceFreeSpin, 0f, false, "<sprite=0>");
                                };
                            } else {
                                SpewManager.instance.SpewTournamentPoints(gems, 0.3f, skin._gemPanel.transform);
                            }
                        }
                    }
                }
                textbox.gameObject.SetActive(true);

                // An animator can show the amount at once instead of counting it up; the instant
                // path still runs onCountup.
                bool doAnimateScore = true;
                if (bigWinAnimator != null) {
                    doAnimateScore = bigWinAnimator._animateScore;
                }
                if (doAnimateScore) {
                    AnimateScore(textbox, amount, stage2Time, 0f, onCountup, preText);
                } else {
                    AnimateScore(textbox, amount, stage2Time, 0f, onCountup, preText, true);
                }
            }
        } else {
            // Literal text goes to the skin's message box or the title's override label. With a
            // rotator text, the rotator alternates the two texts, each for its message time (3 s
            // by default). Without one, the skin's credit text is cleared.
            if (!this._customBigWinSkin._noChangingText) {
                TextBoxProxy textbox = _customBigWin._messageBox;
                if (skin != null && skin._messageBox != null) {
                    textbox.text = string.Empty;
                    if (bigWinTitle != null && bigWinTitle._textLabelOverride != null) {
                        textbox = bigWinTitle._textLabelOverride;
                    } else {
                        textbox = skin._messageBox;
                        textbox.gameObject.SetActive(true);
                    }
                }
    
                ShowMessage(textbox, message._text);
                
                if (!string.IsNullOrEmpty(message._rotatorText)) {
                    TextMessageRotator textRotator = _customBigWin._textRotator;
                    if (textRotator != null) {
                        if (skin != null) {
                            textRotator._digitsOnly = skin._creditText;
                            textRotator._letters = skin._messageBox;
                        }
                        textRotator.enabled = true;
                        textRotator.StartRotation(message._text, message._message1Time, message._rotatorText, message._message2Time);
                    }
                } else if (skin != null) {
                    if (skin._creditText != null) {
                        skin._creditText.text = string.Empty;
                    }
                }
            }
        }



        // Waiting for a click.
        if (!noClickthrough) {
            // Input opens before the In animation, so a click already counts while it plays.
            this._isWaitingForInput = true;
        }
        if (bigWinAnimator != null) {
            yield return StartCoroutine(bigWinAnimator.In(message, _currentBigWin));
        } else {
            yield return StartCoroutine(DefaultIn(_currentBigWin));
        }

        if (_currentBigWin == null) {
            FinalizeCustomBannerAnimation();
            yield break;
        }

        // A click made during In is consumed here, before Idle, so Idle is told whether the user
        // has clicked.
        if (!noClickthrough) {
            CheckInterruption();
        }

        // Idle
        if (bigWinAnimator != null) {
            yield return StartCoroutine(bigWinAnimator.Idle(message, _currentBigWin, _userClicked));
        } else {
            yield return StartCoroutine(DefaultAnimate(_currentBigWin, message));
        }

        if (_currentBigWin == null) {
            FinalizeCustomBannerAnimation();
            yield break;
        }

        if (!noClickthrough) {
            CheckInterruption();
        }

        // Hide
        float forcedEndTime = 0f;
        // Sets the auto-close deadline in unscaled time. Free-spins starts use the animator's
        // delay, else the settings delay, else no deadline. Other banners close stage2Time after
        // this point unless already interrupted, in which case only a click ends them. With
        // animTime 4, the count-up runs 4 s and the wait then lasts up to another 4 s.
        if (message._source == CustomBigWin.Message.Source.FreeSpinsStart) {
            if (_bigWinAnimator != null && _bigWinAnimator._freeSpinsStartDelay._inUse) {
                forcedEndTime = Time.unscaledTime + _bigWinAnimator._freeSpinsStartDelay._value;
            } else if (_gameSettings._freeSpinsStartDelay > 0f) {
                forcedEndTime = Time.unscaledTime + _gameSettings._freeSpinsStartDelay;
            }
        } else if (!this._interrupted) {
            forcedEndTime = Time.unscaledTime + stage2Time;
        }

        if (!noClickthrough) {
            this._isWaitingForInput = true;
        }

        // The loop ends on a consumed click, on the deadline, or when the banner is hidden. Before
        // any interruption it polls CheckInterruption each frame and reopens input. Once
        // interrupted, it needs a click that CheckInterruption let stand, one made after the
        // count-up finished.
        bool wasInterrupted = _interrupted;
        while (true) {
            if (wasInterrupted) {
                if (this._numClicks > 0) break;
            } else if (this._interrupted) {
                if (this._numClicks > 0) break;
            } else if (!noClickthrough) {
                CheckInterruption();
                this._isWaitingForInput = true;
            }

            yield return null;
            
            if (_currentBigWin == null) {
                break;
            }

            // Check for progessing due to time passed.
            if ((!GameSettings.instance._isSegaOrAtlanta || SlotMachine.instance.WonMoreFreeSpins()) && (forcedEndTime > 0f && Time.unscaledTime > forcedEndTime)) {
                // In coin-skipping mode the deadline only applies when more free spins were won;
                // otherwise the banner needs a click or a hide.
                break;
            }
        }

        if (OnUserClicked != null) {
            OnUserClicked();
        }

        if (_currentBigWin == null) {
            FinalizeCustomBannerAnimation();
            yield break;
        }

        StopRays();
        // Fades the same fader DoFadeIn chose, over the out stage.
        DoFadeOut(activeFader, stage4Time);

        // The collect button fades out with the banner; AnimateScore faded it in.
        if (_collectButton != null && this._useCollectButton) {
            HOTween.To(_collectButton, 0.2f, new TweenParms().Prop("alpha", 0));
        }

        if (bigWinAnimator != null) {
            yield return StartCoroutine(bigWinAnimator.Out(message, _currentBigWin, stage4Time));
        } else {
            yield return StartCoroutine(DefaultOut(_currentBigWin, stage4Time));
        }

        if (_currentBigWin == null) {
            FinalizeCustomBannerAnimation();
            yield break;
        }

        _currentBigWin.gameObject.SetActive(false);
        _currentBigWin = null;

        // Wrap it up
        FinalizeCustomBannerAnimation();
    }

    /// <summary>
    /// Scales the banner from 0.1 to full size over 0.8 s, linearly. In coin-skipping mode the
    /// title may turn the scale off and set the time, which then becomes a plain wait, and the
    /// tween gets a 0.1 s delay and an overshooting ease. With _isLights on, the coroutine does not
    /// wait for the tween.
    /// </summary>
    IEnumerator DefaultIn(Transform bigWinT) {
        float animTime = 0.8f;
        EaseType scaleEase = EaseType.Linear;
        float delay = 0f;
        bool doAnimation = true;
        if (this._gameSettings._isSegaOrAtlanta) {
            BigWinTextTitle ttl = bigWinT.GetComponentInChildren<BigWinTextTitle>();
            if (ttl != null) {
                doAnimation = ttl._defaultAnimateIn;
                animTime = ttl._animationInTime;
            }
            delay = 0.1f;
            scaleEase = EaseType.EaseOutBack;
        }
        if (doAnimation) {
            bigWinT.localScale = new Vector3(0.1f, 0.1f, 1f);
            Tweener scaleTween = HOTween.To(bigWinT, animTime, new TweenParms().Prop("localScale", Vector3.one).Ease(scaleEase).Delay(delay));
            if (!this._gameSettings._isLights) {
                yield return StartCoroutine(scaleTween.WaitForCompletion());
            }
        } else {
            yield return new WaitForSeconds(animTime);
        }
    }

    /// <summary>
    /// Idle stage for banners without an animator; plain wins skip it outside coin-skipping mode.
    /// Otherwise, after a 1 s delay, the banner moves by hidePos relative to where it is, over 0.5
    /// s: (0, -342, 0) by default, or the skin's hide position in coin-skipping mode. On completion
    /// its ornaments, the title (outside that mode) and the rays are hidden.
    /// </summary>
    IEnumerator DefaultAnimate(Transform bigWinT, CustomBigWin.Message message) {
        if (message._source == CustomBigWin.Message.Source.Win && !this._gameSettings._isSegaOrAtlanta) {
            yield break;
        }

        float animationTime = 0.5f;
        Vector3 hidePos = new Vector3(0f, -342f, 0f);
        Action onComplete = delegate {
            // The banner may already be destroyed when the delayed tween completes.
            if (bigWinT == null) return;
            BigWinTextOrnamentAnimator[] ornaments = bigWinT.GetComponentsInChildren<BigWinTextOrnamentAnimator>();
            for(int i = 0; i < ornaments.Length; i++) {
                ornaments[i].Hide();
            }
            if (!this._gameSettings._isSegaOrAtlanta) {
                BigWinTextTitle titles = bigWinT.GetComponentInChildren<BigWinTextTitle>();
                if (titles != null) {
                    titles.Hide();
                }
            }

            StopRays();
        };

        if (this._gameSettings._isSegaOrAtlanta) {
            animationTime = 0.5f;
            hidePos = this._customBigWinSkin._hidePos;

            BigWinTextTitle ttl = bigWinT.GetComponentInChildren<BigWinTextTitle>();
            if (ttl != null) {
                // In coin-skipping mode the title is hidden now, with 0 as its first argument when
                // the user has clicked and -1 otherwise.
                ttl.Hide(_userClicked ? 0f : -1f, false);
            }
        }

        Tweener tween = HOTween.To(bigWinT, animationTime, new TweenParms()
                .Prop("position", hidePos, true)
                .Ease(EaseType.EaseOutCirc)
                .Delay(1f)
                .OnComplete(delegate() {
                    onComplete();
                })
                .Id("default"));

        yield return tween.WaitForCompletion();
    }

    /// <summary>
    /// Shrinks the banner to 0.1 on all axes, linearly. In coin-skipping mode it instead flattens y
    /// to 0 with a back-in ease and keeps x and z. It is tagged "default" so a new banner can kill
    /// it.
    /// </summary>
    IEnumerator DefaultOut(Transform bigWinT, float animTime) {
        Vector3 targetScale = new Vector3(0.1f, 0.1f, 0.1f);
        EaseType ease = EaseType.Linear;
        if (this._gameSettings._isSegaOrAtlanta) {
            targetScale = bigWinT.localScale;
            targetScale.y = 0f;
            ease = EaseType.EaseInBack;
        }
        Tweener tween = HOTween.To(bigWinT, animTime, new TweenParms().Prop("localScale", targetScale).Ease(ease).Id("default"));
        yield return tween.WaitForCompletion();
    }

    /// <summary>
    /// HOTween.From sets the colour to transparent and tweens back to fromColor over 0.5 s. The
    /// backdrop thus fades in to alpha 0.2, or to the skin's fader power with the custom fader.
    /// Without a fader in use, the default fader is made fully transparent. The custom fader is
    /// re-skinned from the skin each time and placed at the start x and y with z -1000, unless its
    /// setup overrides z and sorting.
    /// </summary>
    SpriteRenderer DoFadeIn(Vector3 startPos) {
        SpriteRenderer usedFader = this._customBigWin._fader;
        if (this._customBigWinSkin._useFader) {
            Color fromColor = new Color(0, 0, 0, .2f);

            if (this._customBigWinSkin._useCustomFader) {
                usedFader = this._customBigWin._customFader;
                usedFader.transform.position = new Vector3(startPos.x, startPos.y, -1000f);

                // Setting up the fader here instead of needing two seperate, but identical, prefabs.
                usedFader.sprite = this._customBigWinSkin._customFaderSprite;
                fromColor.a = this._customBigWinSkin._faderPower;

                if (this._customBigWinSkin._customFaderDoSetup) {
                    // Position
                    Vector3 usedFaderPos = usedFader.transform.position;
                    usedFaderPos.z = this._customBigWinSkin._customFaderZPos;
                    usedFader.transform.position = usedFaderPos;

                    // Sorting
                    usedFader.sortingLayerName = this._customBigWinSkin._customFaderSortingLayer;
                    usedFader.sortingOrder = this._customBigWinSkin._customFaderOrderInLayer;
                }
            }

            usedFader.color = fromColor;
            HOTween.From(usedFader, 0.5f, new TweenParms().Prop("color", new Color(0, 0, 0, 0)).Ease(EaseType.Linear));
        } else {
            usedFader.color = new Color(0, 0, 0, 0);
        }

        return usedFader;
    }
    /// <summary>
    /// Activates and plays every ray particle system; StopRays only stops them and leaves the
    /// objects active.
    /// </summary>
    void PlayRays() {
        if (this._customBigWin._fxRays != null && this._customBigWin._fxRays.Length > 0) {
            for (int i = 0, iMax = this._customBigWin._fxRays.Length; i < iMax; i++) {
                this._customBigWin._fxRays[i].gameObject.SetActive(true);
                this._customBigWin._fxRays[i].Play();
            }
        }
    }
    public void StopRays() {
        if (this._customBigWin._fxRays != null && this._customBigWin._fxRays.Length > 0) {
            for (int i = 0, iMax = this._customBigWin._fxRays.Length; i < iMax; i++) {
                this._customBigWin._fxRays[i].Stop();
            }
        }
    }

    /// <summary>
    /// Fades the fader chosen by DoFadeIn to transparent; does nothing when the skin uses no fader.
    /// </summary>
    void DoFadeOut(SpriteRenderer fader, float animTime) {
        if (this._customBigWinSkin._useFader) {
            HOTween.To(fader, animTime,
                new TweenParms().Prop("color", new Color(0, 0, 0, 0)).Ease(EaseType.Linear));
        }
    }

    /// <summary>
    /// Tier None plays nothing. Otherwise the show sound plays, and then, unless
    /// ShouldPlayBigWinSound says no, the big-win sound. That sound comes from the ranged array
    /// indexed by tier (Big 0, Mega 1, Epic 2) when the array has entries, and is skipped if the
    /// index is out of range. Otherwise the single default sound plays. The delay is stage1Time, so
    /// the sound starts with the black layers.
    /// </summary>
    void DoPlaySounds(CustomBigWin.Message message, BigWinType winType, float delay) {
        if (winType == BigWinType.None) {
            return;
        }

        if (FCSoundClip.IsValid(AudioPlayer.instance._globalAudio._bigWinShowSound)) {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bigWinShowSound);
        }

        bool shouldPlayBWSound = (ShouldPlayBigWinSound != null) ? ShouldPlayBigWinSound() : true;
        
        if (!shouldPlayBWSound) {
            return;
        }
        
        if (AudioPlayer.instance._globalAudio._rangedBigWinSounds != null && AudioPlayer.instance._globalAudio._rangedBigWinSounds.Length > 0) {
            if ((int)winType >= 0 && (int)winType < AudioPlayer.instance._globalAudio._rangedBigWinSounds.Length) {
                FCSoundClip soundFile = AudioPlayer.instance._globalAudio._rangedBigWinSounds[(int)winType]._clip;
                AudioPlayer.instance.PlaySoundEffect(soundFile, delay, 1f, delegate(AudioSource aSrc) {
                    this._bigWinSound = aSrc;
                });
            }
        } else {
            AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bigWinSound, delay, 1f, delegate(AudioSource aSrc) {
                this._bigWinSound = aSrc;
            }, null, 0f, 1f, 0f, delegate(AudioSource aSrc) {
                // End-of-sound callback: the coin accent only plays if StopBigWinSound has not
                // cleared _bigWinSound.
                if (this._bigWinSound != null) {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._coinAccentEnd, 0f, 1f);
                }
            });
        }
    }

    /// <summary>
    /// Only a sound that is still playing is faded, over 0.5 s; clearing the field then keeps the
    /// end callback from playing the accent.
    /// </summary>
    void StopBigWinSound() {
        if (this._bigWinSound != null && this._bigWinSound.isPlaying) {
            AudioPlayer.instance.FadeAudioSource(this._bigWinSound, 0.5f, 0f, 0f, false, true);
            this._bigWinSound = null;
        }
    }

    /// <summary>
    /// Tears down one banner: light, rays, coins, sound, the click canvas and the flow flags. It
    /// then fades the black layers over 0.25 s and raises OnHide.
    /// </summary>
    void FinalizeCustomBannerAnimation() {
        if (!_slotMachine._simulatorSkipLogs) FC.Debug.Log("BigWinText.FinalizeCustomBannerAnimation: Finalizing animation");
        HideLight();
        StopRays();
        StopCoins();
        StopBigWinSound();

        _clickCaptureCanvas.gameObject.SetActive(false);

        // Are we finishing?
        this._isBlockingFlow = false;
        this._isWaitingForInput = false;
        
        _slotMachine._uiManagerSlotMachine.TurnOffBlackLayers(0.25f);

        if (this.OnHide != null) {
            this.OnHide();
        }
    }

    /// <summary>
    /// Counts a click only while input is open, clickthrough is allowed and the time guard passes.
    /// It then closes input, so each opening takes at most one click; ShowCustomBannerCor reopens
    /// input at its stages.
    /// </summary>
    public void CustomBigWinOnClick() {
        // Checking for a click
        if (this._isWaitingForInput && !this._noClickThrough && CanAcceptClicks()) {
            this._isWaitingForInput = false;
            this._numClicksTotal++;
            this._numClicks++;

            FC.Debug.Log("BigWinText: Click caught: ending big win");

            if (this._bigWinAnimator != null) {
                this._bigWinAnimator.OnSkip();
            }
        }
    }

    /// <summary>
    /// Outside coin-skipping mode clicks are accepted at once. In it, clicks count only after one
    /// second: a banner started at Time.time 10.0 takes clicks from just after 11.0.
    /// </summary>
    bool CanAcceptClicks() {
        return(!GameSettings.instance._isSegaOrAtlanta || Time.time > _timeBigWinStarted + 1f);
    }

    IEnumerator DelayedUserClick(float delay) {
        yield return new WaitForSeconds(delay);
        CustomBigWinOnClick();
        this._delayedUserClick = null;
    }

    // To make the big win text skin match what we want instead of what's attached in the inspector
    public void SetCustomBigWinSkin(BigWinTextSkin skin) {
        // The skin is instantiated under the banner root, and the copy's component replaces the
        // inspector reference.
        this._customBigWinSkin = this._customBigWin.CreateSkin(skin);
    }

    /// <summary>
    /// Does nothing unless the fountain is enabled, by the title override first and then the skin.
    /// With a fountain prefab, the tier picks the mega or epic variant when it was loaded, else the
    /// regular one. Only one instance exists at a time: calls while _coinsRain is set are ignored
    /// until StopCoins clears it.
    /// </summary>
    public void StartCoins(bool inBonusGame, Vector3 startPos, BigWinTextTitle bigWinTitle, BigWinType bigWinType = BigWinType.Big, string overrideSortingLayer = "", int overrideOrderInLayer = -1, string cameraLayer = "") {
        bool showFountain = this._customBigWinSkin._showCoinFountain;
        if (bigWinTitle != null && bigWinTitle._showCoinFountainOvr._inUse) {
            showFountain = bigWinTitle._showCoinFountainOvr._value;
        }

        if (showFountain) {
            GameObject coinsRainPrefab = this._coinsRainPrefab;
            if (bigWinType == BigWinType.Mega && this._coinsRainPrefabMega != null) {
                coinsRainPrefab = this._coinsRainPrefabMega;
            } else if (bigWinType == BigWinType.Epic && this._coinsRainPrefabEpic != null) {
                coinsRainPrefab = this._coinsRainPrefabEpic;
            }

            if (coinsRainPrefab != null) {
                if (this._coinsRain == null) {
                    this._coinsRain = Instantiate(coinsRainPrefab).transform;
                    this._coinsRain.position = startPos;
                    // In bonus games or classic mode the sorting layer is the override when given,
                    // else "FSW" outside coin-skipping mode.
                    if (inBonusGame || this._gameSettings._isClassic) {
                        if (overrideSortingLayer.IsNotEmpty()) {
                            UITools.SetSortingLayer(overrideSortingLayer, this._coinsRain.gameObject);
                        } else if (!this._gameSettings._isSegaOrAtlanta) { // Sega/atlanta uses the default particle system layer override
                            UITools.SetSortingLayer("FSW", this._coinsRain.gameObject);
                        }
                    }

                    // -1 means no order override; the skin's fountain settings apply next.
                    if (overrideOrderInLayer != -1) {
                        UITools.SetOrderInLayer(overrideOrderInLayer, this._coinsRain.gameObject);
                    } else if (this._customBigWinSkin._coinFountainSettings._orderInLayer._inUse) {
                        UITools.SetOrderInLayer(this._customBigWinSkin._coinFountainSettings._orderInLayer._value, this._coinsRain.gameObject);
                    }

                    if (cameraLayer.IsNotEmpty()) {
                        HelperMethods.ChangeLayer(this._coinsRain.gameObject, cameraLayer);
                    }

                }
            } else {
                // Without any fountain prefab, the fallback coins are scattered across a band
                // above the screen (viewport x -0.2 to 1.2, y 1.5, 620 units in front of the
                // camera). They fall 2000 units in a restarting loop with a random start delay of
                // up to 1 s, spinning as they go.
                ShowLight();
                Vector3 leftTopCorner = _bigTextCamera.ViewportToWorldPoint(new Vector3(-0.2f, 1.5f, 620f));
                Vector3 rightTopCorner = _bigTextCamera.ViewportToWorldPoint(new Vector3(1.2f, 1.5f, 620f));
                foreach(BigWinCoin coin in this._coins) {
                    coin.gameObject.SetActive(true);
                    coin._t.position = new Vector3(UnityEngine.Random.Range(leftTopCorner.x, rightTopCorner.x), UnityEngine.Random.Range(leftTopCorner.y, rightTopCorner.y), leftTopCorner.z);
                    Tweener tw = HOTween.To(coin._t, 1f, new TweenParms().Prop("position", new Vector3(0f, -2000f, 0f), true).Prop("localRotation", new Holoville.HOTween.Plugins.PlugQuaternion(new Vector3(1000f, UnityEngine.Random.Range(-720f, 720f), 90f), EaseType.Linear, true)).Delay(UnityEngine.Random.Range(0f, 1f)).Ease(EaseType.Linear).Loops(-1, LoopType.Restart));
                    this._coinsTweeners.Add(tw);
    
                    // Integer Random.Range excludes its upper bound, so it returns 0 to 3; only 2
                    // or 3 pass, and about half the coins play their animation.
                    if (UnityEngine.Random.Range(0, 4) > 1) {
                        coin.PlayAnimation(UnityEngine.Random.Range(0f, 4f));
                    }
                }
            }
        }
    }

    /// <summary>
    /// A fountain stops emitting and gets a 5 s DelayedDestruction, so particles already in the air
    /// can finish. Clearing the reference lets the next StartCoins create a new fountain. Without a
    /// fountain, the fallback coins are hidden and their looping tweens killed.
    /// </summary>
    public void StopCoins() {
        if (this._coinsRain != null) {
            ParticleSystem[] coins = this._coinsRain.GetComponentsInChildren<ParticleSystem>();
            foreach(ParticleSystem coin in coins) {
                coin.enableEmission = false;
            }
            DelayedDestruction ddForSimulator = this._coinsRain.GetOrAddComponent<DelayedDestruction>();
            ddForSimulator._delay = 5f;
            this._coinsRain = null;
        } else {
            foreach(BigWinCoin coin in this._coins) {
                coin.gameObject.SetActive(false);
            }
            foreach(Tweener tw in this._coinsTweeners) {
                tw.Kill();
            }
            this._coinsTweeners.Clear();

        }
    }

    void ShowLight() {
        if (this._coinsLight != null) {
            this._coinsLight.enabled = true;
        }
    }

    void HideLight() {
        if (this._coinsLight != null) {
            this._coinsLight.enabled = false;
        }
    }

    void ShowMessage(TextBoxProxy label, string val) {
        label.text = val;
    }

    /// <summary>
    /// Tweens _currentTextAmount from 0 to winAmount on an ease-in-quad curve and writes the label
    /// on each update. Any unfinished earlier count-up is killed first. On completion it clears the
    /// tweener, so ScoreAnimationComplete then returns true. It also runs onComplete, raises
    /// OnStopScoreAnimation, stops coins in coin-skipping mode, and places and fades in the collect
    /// button.
    /// </summary>
    void AnimateScore(TextBoxProxy label, double winAmount, float animationTime, float delay, Action onComplete = null, string preText = "", bool instant = false) {
        this._animatedText = label;
        if (this._animatedText != null) {
            this._animatedText.text = "0";
        }
        if (this._animatedTextTweener != null && !(this._animatedTextTweener.isComplete)) {
            this._animatedTextTweener.Kill();
        }

        if (!instant) {
            this._currentTextAmount = 0d;
            this._preText = preText;
            this._tournamentPointsGiven = 0d;

            this._animatedTextTweener = HOTween.To(this, animationTime, new TweenParms()
                .Prop("_currentTextAmount", winAmount)
                .Delay(delay)
                .Ease(EaseType.EaseInQuad)
                .OnStart(delegate {
                    if (this.OnStartScoreAnimation != null) {
                        this.OnStartScoreAnimation();
                    }
                })
                .OnUpdate(CurrentTextUpdate)
                .OnComplete(delegate() {
                    this._animatedTextTweener = null;
                    if (onComplete != null) {
                        onComplete();
                    }

                    if (this.OnStopScoreAnimation != null) {
                        this.OnStopScoreAnimation();
                    }

                    if (_gameSettings._isSegaOrAtlanta) {
                        this.StopCoins();
                    }

                    if (this._collectButton != null && this._useCollectButton) {
                        RectTransform buttonTransform = this._collectButton.transform as RectTransform;
                        if (this._useCollectButtonPosition) {
                            buttonTransform.anchoredPosition3D = this._collectButtonPosition;
                        } else {
                            buttonTransform.anchoredPosition3D = this._originalCollectButtonPosition;
                        }
                        // The button's x follows the skin's x, while y and z keep the anchored
                        // placement set just above.
                        this._collectButton.transform.position = new Vector3(_customBigWinSkin.transform.position.x, _collectButton.transform.position.y, _collectButton.transform.position.z);

                        // Start fading in after
                        HOTween.To(this._collectButton, 0.2f, new TweenParms().Prop("alpha", 1));
                    }
                }));
        } else {
            // The instant path jumps straight to the amount and runs the same completion
            // callbacks, but raises no OnStartScoreAnimation and does not show the collect button.
            this._currentTextAmount = winAmount;
            CurrentTextUpdate();

            if (onComplete != null) {
                onComplete();
            }

            if (this.OnStopScoreAnimation != null) {
                this.OnStopScoreAnimation();
            }
        }

    }

    /// <summary>
    /// Returns true when no count-up is running. A running count-up is completed at once, and the
    /// false result tells CheckInterruption the click was spent on skipping it.
    /// </summary>
    bool ScoreAnimationComplete() {
        if (this._animatedTextTweener != null) {
            this._animatedTextTweener.Complete();
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes the prefix plus the amount in N0 format, rounded with group separators: 12345.6 shows
    /// as 12,346 in an English culture.
    /// </summary>
    void CurrentTextUpdate() {
        if (this._animatedText != null) {
            this._animatedText.text = this._preText + this._currentTextAmount.ToString("N0");
        }
    }

    /// <summary>
    /// Holds the banner parts set in the inspector and the label instance currently shown. Generic
    /// skins switch between label objects that already exist; other skins get a new copy of the
    /// label prefab under _t.
    /// </summary>
    [Serializable]
    public class CustomBigWin {
        public enum MessageType {
            Literal,
            WinAmountCountUp,
        }

        public Transform _t;
        public TextBoxProxy _text;
        public TextBoxProxy _messageBox;
        public TextBoxProxy _extraText;
        public ParticleSystem[] _fxRays;
        public SpriteRenderer _fader;
        public SpriteRenderer _customFader;
        public TextMessageRotator _textRotator;

        GameObject _currentLabel;
        public Transform _instantiatedObject { get; private set; }

        /// <summary>
        /// Ranged by the win-to-bet ratio; also turns off the text rotator, so a rotation left over
        /// from an earlier literal banner stops.
        /// </summary>
        public BigWinTextSkin.RangedLabel ApplyRangedSkin(Message message, BigWinTextSkin skin, double winWager) {
            BigWinTextSkin.RangedLabel rLabel = skin.GetRangedLabel(winWager);
            ApplyRangedLabel(message, skin, rLabel);
            if (this._textRotator != null) {
                this._textRotator.enabled = false;
            }
            return rLabel;
        }

        public BigWinTextSkin.RangedLabel ApplyRangedFreeSpinsSkin(Message message, BigWinTextSkin skin, double winWager) {
            BigWinTextSkin.RangedLabel rLabel = skin.GetRangedFreeSpinsLabel(winWager);
            ApplyRangedLabel(message, skin, rLabel);
            if (this._textRotator != null) {
                this._textRotator.enabled = false;
            }
            return rLabel;
        }

        /// <summary>
        /// Hides the previous label first. For a generic skin, the label's own object is activated
        /// and remembered without instantiation. Otherwise the previous instance is destroyed if it
        /// is the current label, and a fresh copy is made under _t. A null label only hides the
        /// previous one.
        /// </summary>
        public BigWinTextSkin.RangedLabel ApplyRangedLabel(Message message, BigWinTextSkin skin, BigWinTextSkin.RangedLabel rLabel) {
            if (this._currentLabel != null) {
                this._currentLabel.SetActive(false);
            }
            if (rLabel != null) {
                if (skin._generic) {
                    rLabel._instantiatedObjectPrefab.gameObject.SetActive(true);
                    this._currentLabel = rLabel._instantiatedObjectPrefab.gameObject;
                } else {
                    if (this._currentLabel != null && this._instantiatedObject != null && this._currentLabel == this._instantiatedObject.gameObject) {
                        GameObject.Destroy(this._currentLabel);
                    }
                    this._instantiatedObject = FCUtils.InstantiateAsChild(rLabel._instantiatedObjectPrefab, this._t);
                    this._currentLabel = this._instantiatedObject.gameObject;
                }
                this._instantiatedObject.gameObject.SetActive(true);
            }

            return rLabel;
        }

        public void DestroyCurrentSkin() {
            if (this._instantiatedObject != null) {
                GameObject.Destroy(this._instantiatedObject.gameObject);
            }
        }

        /// <summary>
        /// Instantiates the skin under _t; _instantiatedObject points at this copy until a
        /// non-generic label replaces it.
        /// </summary>
        public BigWinTextSkin CreateSkin(BigWinTextSkin skin) {
            this._instantiatedObject = FCUtils.InstantiateAsChild(skin.transform, this._t);
            return this._instantiatedObject.GetComponent<BigWinTextSkin>();
        }

        /// <summary>
        /// Describes one banner: a count-up of a spin summary or a literal text, with a source that
        /// decides timing and where gems go.
        /// </summary>
        public class Message {
            public enum Source {
                Win,
                FreeSpinsStart,
                FreeSpinsSummary,
                BonusGame,
            }

            public MessageType _messageType;
            public SpinResultSummary _summary;
            public Source _source;
            public string _text;
            public bool _freeSpinsSummary;
            public string _rotatorText;
            public bool _fiveInARow;

            /// <summary>
            /// Display times for the main and rotator texts when a rotator text is set.
            /// </summary>
            public float _message1Time = 3f;
            public float _message2Time = 3f;

            /// <summary>
            /// Messages built from a summary are always count-ups.
            /// </summary>
            public Message(SpinResultSummary summary, bool freeSpinsSummary = false, bool fiveInARow = false) {
                this._messageType = MessageType.WinAmountCountUp;
                _summary = summary;
                this._freeSpinsSummary = freeSpinsSummary;
                this._fiveInARow = fiveInARow;
            }

            public Message(string text) {
                _messageType = MessageType.Literal;
                _text = text;
                _freeSpinsSummary = false;
            }
        }
    }
    /// <summary>
    /// The order fixes the numbers used to index the ranged big-win sounds: Big 0, Mega 1, Epic 2.
    /// None is 3 and is never used as an index, because DoPlaySounds returns early for it.
    /// </summary>
    public enum BigWinType {
        Big,
        Mega,
        Epic,
        None
    }
}
