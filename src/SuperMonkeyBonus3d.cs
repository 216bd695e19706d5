/*
 * Runs a 3D race bonus in which monkey balls run a generated level through numbered rounds,
 * collecting bananas and falling at predetermined rounds, while the UI tracks the local hero
 * multiplier and a shared team multiplier. Outcomes are fixed up front: CalculateResults picks
 * each ball's death round, the banana counts per round and the lane of every banana, either from a
 * server spin chain or from random rolls against the tuning file, and totals the win before the
 * level is built. The level then spawns bananas from that lane list as blocks are created. Ball
 * events for new rounds, points, deaths and path completion drive the survivor bonuses, floating
 * text and the end sequence. Start also overrides global physics gravity, the fixed timestep and
 * screen sleep, which OnDestroy restores.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ZENLANIX;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using Debug = ZENLANIX.Debug;

/// <summary>
/// Start publishes this object as the static instance and OnDestroy clears it again.
/// </summary>
public class SuperMonkeyBonus3d : MiniGameBase {
    [Header("Setup")]
    public SuperMonkeyBonus3dCamera _camera;
    public Camera _uiCamera;
    public SuperMonkeyBonus3dLevel _level;
    public SuperMonkeyBonus3dBall[] _balls;
    public GameObject _ballRoot;
    public string _pointsText;
    public string _pointsTextTeam;
    public GameObject _backgroundPrefab;
    public float _startDelay;
    public GameObject _debugButton;

    [Header("UI")]
    [SerializeField] 
    private Image _heroImage;
    [SerializeField]
    private RectTransform _mainUiRoot;
    [SerializeField]
    private TextBoxProxy _multiplierText;
    [SerializeField]
    private TextBoxProxy _teamMultiplierText;
    [SerializeField]
    private TextBoxProxy _bonusCreditsText;
    [SerializeField]
    private Image _heroMultiplier;
    [SerializeField]
    private Transform _heroMultTransform;
    [SerializeField]
    private Transform _creditsTransform;
    [SerializeField]
    private Transform _teamMultTransform;
    [SerializeField]
    private GameObject _bonusToolTip;
    [SerializeField]
    private GameObject _mergeFvx;
    [SerializeField]
    private GameObject[] _vinesDecoration;
    [SerializeField]
    private TextBoxProxy _multiplierTextPrefab;
    [SerializeField]
    private Transform _multiplierTextRoot;
    [SerializeField]
    private Transform _cheerVfxRoot;
    [SerializeField]
    private TextBoxProxy _introCheerText;
    [SerializeField]
    private Transform _teamCheer;
    [SerializeField]
    private Transform _multiplierVfxPrefab;
    [SerializeField]
    private EndScreen _endScreenPanel;
    [SerializeField]
    private EndRoundPanel _endRoundPanel;
    /// <summary>
    /// Start replaces %NAME% with the hero ball's monkey name.
    /// </summary>
    const string _cheerIntroText = "Tap on the screen to cheer on %NAME%!";
    public Transform _uiBananaTarget;
    public Transform _uiTeamBananaTarget;
    public SuperMonkeyBonusEndScreen _endScreen;
    public float _endScreenDelay;
    public Vector3 _uiTabletScale;

    [Header("Intro")]
    public Transform _introTextBanner;
    public Transform _introGoBanner;
    public float _introAnimScaleTime;
    public float _introTextHoldTime;
    public float _introGoHoldTime; 

    [Header("Objects")]
    public GameObject _bumpPrefab;
    public SuperMonkeyBonus3dCollectable _banana;
    public SuperMonkeyBonus3dCollectable _bigBanana;
    
    [Header("Floating Text")]
    public GameObject _teamBanner;
    public GameObject _heroBanner;
    public GameObject _rainbow;
    public SpriteFont _spriteFont;
    public CanvasGroup _floatingTextRoot;
    public TextBoxProxy _floatingText;
    public CanvasGroup _endGoalFloatingText;
    public float _fadeDelay;
    public TextBoxProxy _roundBonusText;
    public Transform _fbPicRoot;
    public FCQuadSpriteDownload[] _floatingTextPictures;

    [Header("Cheer Config")]
    public float _fullCheerTextActiveTime;
    public float _cheerCooldown;
    public FloatRange _firstCheerRange;
    public FloatRange _normalCheerRange;
    public float _noMonkeyCheerMultiplier;
    public FloatRange _cheerPosRangeX;
    public FloatRange _cheerPosRangeY;

    [Header("Tuning")]
    public float _gravity;
    public TextAsset _tuningFile;
    /// <summary>
    /// Holds one entry per non-empty line of the tuning file; the index is the round number used by
    /// level blocks, death rounds and survivor bonuses.
    /// </summary>
    private RoundInfo[] _roundInfo;
    /// <summary>
    /// Keeps Time.fixedDeltaTime from before Start changed it, so OnDestroy can restore it.
    /// </summary>
    private float _fixedTimestep;

    [Header("Sounds")]
    public FCSoundClip _readyGo;
    public FCMusicClip _endBgmLoop;
    public FCMusicClip _endBgmIntro;
    public FCSoundClip _endBannerWhoosh;
    public FCSoundClip _endCheerLoop;
    public FCSoundClip _enterGoal;
    public FCSoundClip _voGoal;
    public FCSoundClip _floatingTextSound;

    /// <summary>
    /// Per-player credit base. It starts at 1000 and may be replaced by server credits in
    /// GetBonusPoints; total winnings are (hero multiplier + team multiplier) times this value.
    /// </summary>
    double _baseCredits;
    /// <summary>
    /// Sum of all team-flagged points reported by balls through OnBallAddPoints; it is shown as the
    /// team multiplier and passed to the end screen.
    /// </summary>
    double _teamPoints;
    /// <summary>
    /// True while a ShowFloatingText coroutine is waiting, so new point events only refresh the
    /// text instead of starting another coroutine.
    /// </summary>
    bool _floatingActive;
    /// <summary>
    /// Time of the last point event; the floating text stays up until _fadeDelay seconds pass
    /// without a newer one.
    /// </summary>
    float _lastTextUpdateTime;
    Tween _floatingFade;
    AudioSource _cheerLoopSource;
    FCMusicClip _savedMusic;
    Animator _discoBallAnimator;
    /// <summary>
    /// Round index in which each ball falls, indexed like _balls; in the random path 999 means the
    /// ball survives every round.
    /// </summary>
    public int[] _deathRound { get; private set; }
    /// <summary>
    /// Index into _balls of the local hero; SetPlayerId swaps 0 and 3 from the trigger view's id.
    /// </summary>
    public int _playerId { get; private set; }
    public SuperMonkeyBonus3dBall _playerBall { get { return _balls[_playerId]; } }
    
    /// <summary>
    /// Highest round id any ball has started; Start sets it to -1 before the race.
    /// </summary>
    int _currentRound;
    /// <summary>
    /// Round in which the hero survivor text was last shown. It is compared with _currentRound so
    /// that only the first individual award of a round animates.
    /// </summary>
    int _survivorRound;
    int _ballDeathCount;
    BonusPlayer[] _players;
    SuperMonkeyBonus3dTransitions _anims;
    /// <summary>
    /// Lane of every banana in spawn order: round by round, small bananas before big ones. The same
    /// list produced the team multiplier sum, so spawned pickups match the precomputed win only
    /// when blocks consume it in that order.
    /// </summary>
    List<int> _bananaSpawnLane;
    /// <summary>
    /// Read position in _bananaSpawnLane; GetNextSpawnLane advances it once per spawned banana.
    /// </summary>
    int _currentBananaSpawnIndex;
    public static SuperMonkeyBonus3d instance;
    Vector3 _startGravity;
    float _lastCheerTime;
    bool _acceptTapInput;
    /// <summary>
    /// Debug switches. _forceWin keeps the hero alive in the random path and _forceWinAll keeps
    /// every ball alive; either one also bypasses server spins, and Start clears both after results
    /// are computed.
    /// </summary>
    public static bool _forceWin;
    public static bool _forceWinAll;

    /// <summary>
    /// Maps the trigger view's player id to a ball index by swapping 0 and 3: id 0 becomes 3, id 3
    /// becomes 0, and 1 and 2 stay as they are. When there is no trigger view, _playerId is left
    /// untouched.
    /// </summary>
    void SetPlayerId() {
        SuperMonkeyBonusTriggerView slotView = SuperMonkeyBonusTriggerView.instance;
        if (slotView != null) {
            int id = slotView.GetPlayerId();
            if (id == 0) id = 3;
            else if (id == 3) id = 0;
            _playerId = id;
        }
    }
    
    /// <summary>
    /// Order matters here. Bonus credits must be known before the BonusPlayer entries and
    /// CalculateResults are built. Results must exist before LoadLevel, because OnBlockCreated
    /// reads banana counts and lanes. _deathRound must be set before StartAfterDelay and the
    /// tracking values read it.
    /// </summary>
    protected override void Start() {
        base.Start();

        instance = this;
        _baseCredits = 1000; // fallback default value
        _savedMusic = MusicController.instance._savedMusic;
        _debugButton.SetActive(DataPersister.IsAdmin);
        
        _anims = GetComponent<SuperMonkeyBonus3dTransitions>();
        SuperMonkeyBonusTriggerView slotView = SuperMonkeyBonusTriggerView.instance;
        if (slotView != null) {
            SetPlayerId();
            HeroMonkeyController monkeyController = slotView.GetMonkeyController();
            _anims.StartIntro(monkeyController, this);
        }

        // Replaces the 1000 fallback with server credits when they are present.
        GetBonusPoints();
        FakeSocialSlotsPartyModel socialModel = FakeSocialSlotsParty._instance._model;
        if (socialModel != null) {
            // Slot 0 is the local player, bound to the hero ball with the exact base credits.
            // Every other active social player gets a random ball and random credits, and the j
            // counter packs them without gaps. Each player's profile picture download goes into
            // the matching floating-text picture slot.
            _players = new BonusPlayer[socialModel._countActivePlayers];
            _players[0] = new BonusPlayer(_balls[_playerId], socialModel._players[0], _baseCredits);
            _floatingTextPictures[0].DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(_players[0]._player._player.fbId, true), null, null);
            int j = 1;
            for (int i = 1; i < socialModel._players.Count; i++) {
                FakeSocialSlotsPartyModel.Player player = socialModel._players[i];
                if (player._active) {
                    BonusPlayer monkeyPlayer = new BonusPlayer(_balls, player, _baseCredits);
                    _floatingTextPictures[j].DownloadAndReplaceExternalTextureCacheToMemory(SocialNetworkFacebook.GetFacebookPicFilename(monkeyPlayer._player._player.fbId, true), null, null);
                    _players[j++] = monkeyPlayer;
                }
            }
        }
        // Schedules the first cheer times for non-local players, which needs _players to be
        // filled.
        SetUpFakeSocialCheers();

        UiManager._needsPhysics = true;
        UiManager.instance.SetPhysicsSettings();
        // Gravity, fixed step and sleep timeout are global engine settings; the previous gravity
        // and timestep are kept so that OnDestroy can put them back.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        _fixedTimestep = Time.fixedDeltaTime;
        // A step of 0.0333 seconds is about 30 physics updates per second.
        Time.fixedDeltaTime = 0.0333f;
        _startGravity = Physics.gravity;
        Physics.gravity = Vector3.up * _gravity;

        SuperMonkeyBonus3dBall playerBall = _balls[_playerId];
        _bonusCreditsText.text = "<sprite=0>" + HelperMethods.ConvertToShortNumberNotation(_baseCredits, true);
        _heroImage.sprite = playerBall._uiSprite;
        UpdateMultiplierText();

        // Starting at -1 makes round 0 count as a new round in OnBallNewRound without awarding any
        // survivor bonus.
        _currentRound = -1;
        _survivorRound = -1; // set to current round when a new monkey calls AddPoints

        // Tuning is loaded here and again inside the server branch of CalculateResults, which
        // rebuilds fresh entries before overriding their banana counts.
        LoadTuning();
        var bg = Instantiate<GameObject>(_backgroundPrefab).transform;
        bg.SetParent(this.transform);
        
        // Fixes every outcome first; the prize is set to the precomputed total before the level
        // exists.
        CalculateResults();
        _genericCoinPrize.SetQuantity(_totalWinnings, true);
        HandlePrizes(SyncType.Model);
        // Subscribing before LoadLevel lets blocks created while loading reach OnBlockCreated and
        // spawn their bananas.
        _level.OnBlockCreated += OnBlockCreated;
        // The count passed is the number of rounds times the pattern length; for example, 5 rounds
        // with a 4-entry pattern gives 20.
        _level.LoadLevel(_roundInfo.Length * _level._pattern.Length);
        // The disco ball on the end block is opened by OnPathComplete.
        _discoBallAnimator = _level.GetEndBlock().transform.FindChild("DiscoBall(Clone)").GetComponent<Animator>();

        _endScreen.gameObject.SetActive(false);

        // Floating text starts hidden; ShowFloatingText raises its alpha.
        _floatingTextRoot.alpha = 0f;

        // On non-widescreen displays the end screen and picture root use _uiTabletScale.
        if (!Brain._widescreen) {
            _endScreen.transform.localScale = _uiTabletScale;
            if (_fbPicRoot != null) {
                _fbPicRoot.transform.localScale = _uiTabletScale;
            }
        }
        
        // Every ball is told which ball is the hero and reports deaths, round starts and points
        // back to this object.
        for (int i = 0; i < _balls.Length; i++) {
            SuperMonkeyBonus3dBall ball = _balls[i];
            ball.SetPlayer(playerBall);
            ball._onDeath += OnBallDeath;
            ball._onStartRound += OnBallNewRound;
            ball._onAddPoints += OnBallAddPoints;
        }
        
        _ballRoot.SetActive(true);
        // StartAfterDelay runs at once up to its first wait, so death blocks are resolved and
        // Begin is called in this frame.
        StartCoroutine(StartAfterDelay(_startDelay));
        _forceWin = false;
        _forceWinAll = false;

        if (_introCheerText != null) {
            _introCheerText.text = _cheerIntroText.Replace("%NAME%", _players[0]._ball._monkeyName);
            _players[0]._ball._nameIntro.SetActive(true);
        }
        
        _trackingVal1 = _baseCredits;
        _trackingVal2 = _deathRound[_playerId];
    }

    void Update() {
        // Reapplied every frame, so the tuned _gravity overrides any other writer and changes to
        // it take effect live.
        Physics.gravity = Vector3.up * _gravity;
        if (Input.GetMouseButtonDown(0)) {
            OnTap(Input.mousePosition);
        }
    }
    
    /// <summary>
    /// Each non-empty line becomes a RoundInfo. Constructing one also rolls random banana counts,
    /// which CalculateResults may overwrite.
    /// </summary>
    void LoadTuning() {
        _roundInfo = _tuningFile.text.Split(HelperMethods.SPLIT_NEWLINES, StringSplitOptions.RemoveEmptyEntries)
            .Select(s => new RoundInfo(s))
            .ToArray();
    }

    IEnumerator StartAfterDelay(float delay) {
        // For each ball, walks the block chain from the start, looking for a death block (id 3) in
        // that ball's death round whose freshly rolled death distance is positive. If no block
        // qualifies, the walk stops on the last block, and that block's id is passed to Begin
        // instead.
        SuperMonkeyBonus3dLevelBlock startBlock = _level.GetStartBlock();
        for (int i = 0; i < _balls.Length; i++) {
            SuperMonkeyBonus3dLevelBlock deathBlock = startBlock;
            while (deathBlock._nextBlock != null) {
                if (deathBlock._round == _deathRound[i] && deathBlock._id == 3) { // death block ID
                    float deathDistance = deathBlock._deathRange.GetRandomValue();
                    if (deathDistance > 0.0f) {
                        Debug.Log(_balls[i]._monkeyName + " deathRound: " + _deathRound[i]);
                        break;
                    }
                }
                deathBlock = deathBlock._nextBlock;
            }

            SuperMonkeyBonus3dBall ball = _balls[i];
            ball._onPathComplete += OnPathComplete;
            ball.Begin(startBlock, _deathRound[i], deathBlock._id);
        }

        UpdateMultiplierText();
        // Banners start squashed to 0.001 height and grow to full height; each one later shrinks
        // to 0 and is deactivated when that tween completes.
        _introTextBanner.localScale = new Vector3(1, 0.001f, 1);
        _introTextBanner.gameObject.SetActive(true);
        _introTextBanner.DOScaleY(1, _introAnimScaleTime);

        yield return new WaitForSeconds(delay);
        // Taps are accepted from this point, before the ready and go banners finish; balls only
        // start running after both holds.
        _acceptTapInput = true;
        yield return new WaitForSeconds(_anims._tmpExtraDelay);

        if (AudioPlayer.CanPlay(_readyGo)) {
            AudioPlayer.instance.PlaySoundEffect(_readyGo);
        }
         
        yield return new WaitForSeconds(_introTextHoldTime);

        _introTextBanner.DOScaleY(0, _introAnimScaleTime)
            .OnComplete(() => { _introTextBanner.gameObject.SetActive(false); });

        _introGoBanner.localScale = new Vector3(1, 0.001f, 1);
        _introGoBanner.gameObject.SetActive(true);
        _introGoBanner.DOScaleY(1, _introAnimScaleTime);
        
        yield return new WaitForSeconds(_introTextHoldTime);
        
        _introGoBanner.DOScaleY(0, _introAnimScaleTime)
            .OnComplete(() => { _introGoBanner.gameObject.SetActive(false); });
        
        for (int i = 0; i < _balls.Length; i++) {
            _balls[i].StartRunning();
        }
        // The camera starts following and fake cheers begin only once the race is running.
        _camera.SetCurrentBlock(startBlock);
        StartCoroutine(CheckForFakeSocialCheersCor());

        // When a slot machine exists, bonus progress is reset and the progress bar redrawn as the
        // race starts.
        if (SlotMachine.instance != null) {
            SuperMonkeyBonusTriggerView.instance._model.ResetCurrentPoints();
            SuperMonkeyBonusTriggerView.instance._bonusProgressBar.UpdateViewInstant(SuperMonkeyBonusTrigger._currentPoints, false, true);

            // Hide cranequeen so it doesn't show up against certain backgrounds.
            SlotMachine.instance.SetChildRendering(false);
        }
    }

    /// <summary>
    /// Undoes what Start changed globally. Gravity and physics settings are restored only while
    /// UiManager still exists; the timestep and sleep timeout are always restored.
    /// </summary>
    protected override void OnDestroy() {
        base.OnDestroy();
        
        if (UiManager.instance != null) {
            UiManager._needsPhysics = false;
            UiManager.instance.SetPhysicsSettings();
            Physics.gravity = _startGravity;
        }
        
        Time.fixedDeltaTime = _fixedTimestep;
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        instance = null;
    }

    /// <summary>
    /// Produces every outcome before the race: _deathRound, per-round banana counts,
    /// _bananaSpawnLane and _totalWinnings. The total is (hero survivor multiplier + team
    /// multiplier) times _baseCredits; for example, 500 + 300 with 1000 base credits gives 800,000.
    /// </summary>
    void CalculateResults() {
        bool localGameplaySimulator = false;
        // In the gameplay simulator, a bonus-100 run picks a random hero; otherwise the hero comes
        // from the trigger view.
        if (SlotMachine.instance._gameplaySimulator) {
            if (DebugGameplayTracker.instance != null && DebugGameplayTracker.instance._bonus100) {
                _playerId = Random.Range(0, _balls.Length); // pick a winner
            }
            else {
                SetPlayerId();
            }
        }

        double multiplier = 0;
        double teamMultiplier = 0;
        _bananaSpawnLane = new List<int>();
        // The server path is used only when no debug force-win flag is set.
        if (!_forceWin && !_forceWinAll && ServerSpinsManager.UseServerSpins && !localGameplaySimulator) {
            List<ServerSpin> localSpins = MiniGameBase.LoadGames(4); // load 4 random spins
            int localCount = localSpins.Count;
            
            int tries = 0;
            while (true) {
                teamMultiplier = 0;
                _bananaSpawnLane.Clear();
                tries++;

                // a little cludgey because of some awkwardness in how our data structures are set up
                // we also want lanes indexed by Id in the deserialization process because of monkeys always starting on the same lane
                int spinIndex = Random.Range(0, localCount);
                ServerSpin localSpin = localSpins[spinIndex];
                LoadTuning();
                // Each reel index of the chosen spin is read as the death round of the ball with
                // the same index.
                int[] localDeathRound = localSpin._reelIndexes.Select(b => (int) b).ToArray();
                _deathRound = localDeathRound;
                
                // monkeyPicker round is equal to first win, otherwise it's defaulted to a too big of a number
                int roundPicked = _deathRound[_playerId];
                // The hero multiplier is the survivor bonus of the round before its death round,
                // clamped to the last tuning row. Death round 3 reads _roundInfo[2], death round 0
                // leaves it at 0, and a very large value reads the final row.
                if(roundPicked > 0) multiplier = _roundInfo[Mathf.Min(roundPicked - 1, _roundInfo.Length - 1)]._survivorBonus;
                                
                int bananaIterator = 0;
                // Follows the spin chain; each spin sets the banana counts for the round named by
                // _newlyLockedReel. The lane list comes only from the round-0 spin, and
                // bananaIterator walks through it across all spins in chain order.
                for (ServerSpin spin = localSpin; spin != null; spin = spin._nextSpin) {
                    int addRound = spin._newlyLockedReel;
                    int numBananas = (int) spin._freeSpinsReelStripPickSymbol;
                    int numBigBananas = (int) spin._allSymbolTypeReplace;
                    _roundInfo[addRound].SetupRound(numBananas, numBigBananas);

                    if (addRound == 0) {
                        int[] localbananaSpawnList = spin._symbolReplacements.Select(sr => (int) sr).ToArray();
                        _bananaSpawnLane.AddRange(localbananaSpawnList.Select(b => b));
                    }

                    // do teamMultiplier calcs
                    for (int i = 0; i < numBananas; i++) {
                        // A banana counts for the team only if its lane's ball is still running in
                        // that round. A ball dying in round 1 earns the bananas of rounds 0 and 1,
                        // but not round 2.
                        if (addRound <= _deathRound[_bananaSpawnLane[bananaIterator++]]) {
                            teamMultiplier += _banana._points;
                        }
                    }

                    for (int i = 0; i < numBigBananas; i++) {
                        if (addRound <= _deathRound[_bananaSpawnLane[bananaIterator++]]) {
                            teamMultiplier += _bigBanana._points;
                        }
                    }
                }

                // winRatio only feeds the log line.
                _totalWinnings = (multiplier + teamMultiplier) * _baseCredits;
                double winRatio = _totalWinnings / Brain.instance._slotMachineModel._lastBetAmount;
                Debug.Log ($"SMB Bonus: spinIndex:{spinIndex} playerId:{_playerId}, multiplier:{multiplier}, teamMultiplier:{teamMultiplier}, totalWinnings:{_totalWinnings}, winRatio:{winRatio}, tries:{tries}");
                break;
            }
        }
        else {

            // use normally genereated random flow
            for (int i = 0; i < _roundInfo.Length; i++) {
                // Rerolls the banana counts of every round from the tuning ranges.
                _roundInfo[i].GenerateResults();
            }

            // pick deaths and winners
            _deathRound = new int[_balls.Length];
            for (int i = 0; i < _deathRound.Length; i++) {
                _deathRound[i] = 999; // 999 = never dies
            }
            // Each ball gets one roll against the running sum of death chances and dies in the
            // first round where the roll falls below the sum. With chances 0.1 and 0.2 and a roll
            // of 0.25, round 0 reaches 0.1 with no death and round 1 reaches 0.3, so the ball dies
            // in round 1. Each round passed sets the hero multiplier to that round's survivor
            // bonus, so such a hero earns round 0's bonus.
            for (int i = 0; i < _balls.Length; i++) {
                float chanceSum = 0f;
                float roll = Random.value;
                for (int j = 0; j < _roundInfo.Length; j++) {
                    RoundInfo round = _roundInfo[j];
                    bool stop = false;
                    chanceSum += round._deathChance;
                    if (_forceWinAll || (_forceWin && i == _playerId)) chanceSum = 0f; // never roll less than 0, machine is rigged to win
                    if (roll < chanceSum) {
                        _deathRound[i] = j;
                        stop = true;
                    }
                    if (stop) {
                        break;
                    }
                    if (i == _playerId) {
                        multiplier = round._survivorBonus;
                    }
                }
            }

            var laneMultiples = new double[_deathRound.Length]; // For debugging

            // Each banana's lane is drawn uniformly and appended in round order, small bananas
            // before big ones; the team counts use the same survival rule as the server path.
            for (int i = 0; i < _roundInfo.Length; i++) {
                RoundInfo round = _roundInfo[i];
                for (int j = 0; j < round._numBananas; j++) {
                    int lane = Random.Range(0, _balls.Length);
                    _bananaSpawnLane.Add(lane);
                    if (i <= _deathRound[lane]) {
                        teamMultiplier += _banana._points;
                        laneMultiples[lane] += _banana._points; // Debug Counter
                    }
                }
                for (int j = 0; j < round._numBigBananas; j++) {
                    int lane = Random.Range(0, _balls.Length);
                    _bananaSpawnLane.Add(lane);
                    if (i <= _deathRound[lane]) {
                        teamMultiplier += _bigBanana._points;
                        laneMultiples[lane] += _banana._points; // Debug Counter
                    }
                }
            }
            
            _totalWinnings = (multiplier + teamMultiplier) * _baseCredits;
            if (!SlotMachine.instance._simulatorSkipLogs) {
                // Final Debugging Line
                Debug.Log($"SMB Bonus: playerId: {_playerId}, multiplier: {multiplier}, teamMultiplier: {teamMultiplier}, totalWinnings: {_totalWinnings}");
            }
        }
    }
    
    /// <summary>
    /// Uses server-provided credits when they are positive. The bonus credits are then reset,
    /// except during simulator bonus-100 runs, where only index 99 resets them.
    /// </summary>
    void GetBonusPoints() {
        CustomBonusPoints customBonusPoints = SlotMachine.instance._model.GetCustomMechanics<CustomBonusPoints>();
        if (customBonusPoints != null && customBonusPoints._credits > 0) {
            // use data we got from server
            _baseCredits = customBonusPoints._credits;
        }

        if (!SlotMachine.instance._gameplaySimulator ||
            DebugGameplayTracker.instance == null ||
            !DebugGameplayTracker.instance._bonus100 ||
            DebugGameplayTracker.instance._bonusIndex == 99) {
            
            customBonusPoints?.ResetBonusCredits();
        }
    }
    
    /// <summary>
    /// Lets the simulator get a win without running the scene: it resets credits, loads tuning if
    /// needed and runs the same calculation.
    /// </summary>
    public double GetSimulatorWinnings() {
        _baseCredits = 1000; // fallback default value
        GetBonusPoints();
        if (_roundInfo == null) LoadTuning();
        CalculateResults(); // fake results
        return _totalWinnings;
    }

    /// <summary>
    /// Each finishing ball gets 100 points. Only a finish before the game has ended plays the goal
    /// effects, starts every ball's cheer and begins the end sequence.
    /// </summary>
    void OnPathComplete(SuperMonkeyBonus3dBall ball) {
        Debug.Log(ball._monkeyName + " path complete");
        ball.AddPoints(100, false, false);
        UpdateMultiplierText();

        if (!_ended) {
            // The goal text fades in over 0.3 s and starts fading out at 1.7 s, so it is fully
            // visible for about 1.4 s.
            _endGoalFloatingText.DOFade(1, 0.3f);
            _endGoalFloatingText.DOFade(0, 0.3f).SetDelay(1.7f);

            for (int i = 0; i < _balls.Length; i++) {
                _balls[i].StartCheer();
            }

            _discoBallAnimator.SetTrigger("Open");
            AudioPlayer.instance.PlaySoundEffect(_enterGoal);
            AudioPlayer.instance.PlaySoundEffect(_voGoal);

            _camera.StartRotateLoop();

            FinishGame(_endScreenDelay);
        }
    }

    int _debugButtonCount;
    float _lastDebugButtonTime;
    /// <summary>
    /// Five presses, each within 0.5 s of the one before, end the game at once; a slower press
    /// restarts the count at 1.
    /// </summary>
    public void DebugEndGame() {
        if (!_ended) {
            if (_lastDebugButtonTime + 0.5f < Time.time) _debugButtonCount = 0; // reset
            _debugButtonCount++;
            _lastDebugButtonTime = Time.time;
            if (_debugButtonCount == 5) {
                FinishGame(0f);
            }
        }
    }

    bool _ended;
    /// <summary>
    /// From here _ended blocks taps, goal effects and further debug ends, and it stops
    /// CheckForFakeSocialCheersCor.
    /// </summary>
    public void FinishGame(float delay) {
        _ended = true;
        WindowManager.instance.TryHideCurrentWindow();
        StartCoroutine(ShowEndScreen(delay));
    }

    IEnumerator ShowEndScreen(float delay) {
        // The cheer loop's AudioSource is captured so EndScreenClicked can stop it; the loop music
        // is scheduled to start after the intro clip's length.
        AudioPlayer.instance.PlaySoundEffect(_endCheerLoop, 0f, 1f, (AudioSource s) => { _cheerLoopSource = s; });
        MusicController.instance.Play(_endBgmIntro, true, 0f, 100, 1f, false);
        HelperMethods.CallAfterDelay(() => { MusicController.instance.Play(_endBgmLoop, true, 0f, 100, 1f, true); }, _endBgmIntro._audioClip.length);
        
        yield return new WaitForSeconds(delay);

        // The panels first slide sideways to the team slot's x while keeping their own y. They
        // then spread to their end-panel slots at 1.45 scale and hold for 2 s. Finally they
        // collapse with the x and plus markers to the centre, before the merge effect and the end
        // screen appear.
        Vector3 center = _endScreenPanel._teamPos.position;

        _heroMultTransform.DOMove( center.SetY(_heroMultTransform.position.y), 0.3f);
        _creditsTransform.DOMove( center.SetY(_creditsTransform.position.y), 0.3f);
        _teamMultTransform.DOMove(center.SetY(  _teamMultTransform.position.y), 0.3f);

        for (int i = 0; i < _vinesDecoration.Length; i++) {
            _vinesDecoration[i].SetActive(false);
        }

        yield return new WaitForSeconds(0.3f);

        _endScreenPanel._root.SetActive(true);
        _heroMultTransform.DOMove( _endScreenPanel._heroPos.position, 0.3f);
        _heroMultTransform.DOScale( 1.45f , 0.3f);
        _creditsTransform.DOMove( _endScreenPanel._creditsPos.position, 0.3f);
        _creditsTransform.DOScale( 1.45f , 0.3f);
        _teamMultTransform.DOMove(_endScreenPanel._teamPos.position, 0.3f);
        _teamMultTransform.DOScale( 1.45f , 0.3f);

        yield return new WaitForSeconds(2);

        _heroMultTransform.DOMove( center, 0.3f);
        _creditsTransform.DOMove( center, 0.3f);
        _teamMultTransform.DOMove( center, 0.3f);
        _endScreenPanel._x.DOMove( center, 0.3f);
        _endScreenPanel._plus.DOMove( center, 0.3f);
        
        yield return new WaitForSeconds(0.3f);

        _mergeFvx.SetActive(true);
        _endScreenPanel._root.SetActive(false);

        var playerBall = _balls[_playerId];
        _mainUiRoot.gameObject.SetActive(false);
        AudioPlayer.instance.PlaySoundEffect(_endBannerWhoosh);
        _endScreen.Show();
        // The end screen gets team points, base credits and the hero ball; the ribbons use all
        // bonus players.
        _endScreen.Fill(new SuperMonkeyBonusEndScreen.Params(_teamPoints, _baseCredits, playerBall));
        _endScreen.SetupRibbons(_players, _teamPoints);
    }

    /// <summary>
    /// The outro animates from the hero's end-screen position. When it finishes, the mini-game
    /// ends, the music saved in Start returns and the cheer loop stops.
    /// </summary>
    public void EndScreenClicked() {
        _anims.StartOutro(_endScreen.GetPlayerBall().position, () => {
            StartCoroutine(EndGame(0f, true, null));
            MusicController.instance.Play(_savedMusic, false, 0f, 100, 1f, false);
            if (_cheerLoopSource != null) {
                _cheerLoopSource.Stop();
            }
        });
    }

    /// <summary>
    /// Gives every ball still alive the survivor bonus of _currentRound as individual points;
    /// fallen balls get nothing.
    /// </summary>
    void AddSurvivorBonus() {
        for (int i = 0; i < _balls.Length; i++) {
            var ball = _balls[i];
            if (ball._alive) {
                ball.AddPoints(_roundInfo[_currentRound]._survivorBonus, false, true);
            }

            AudioPlayer.instance.PlaySoundEffect(_enterGoal);
        }
    }
    
    /// <summary>
    /// Only the first ball to reach a new round advances _currentRound; later balls entering the
    /// same round or an older one change nothing.
    /// </summary>
    void OnBallNewRound(int newRoundId) {
        if(newRoundId > _currentRound) {
            Debug.Log("starting round id: " + newRoundId);
            // if survivor bonus was delayed, any ties will be given out as the last ball leaves a round
            if(_currentRound >= 0) AddSurvivorBonus();
            _currentRound = newRoundId;
        }
    }
    
    /// <summary>
    /// When the death count reaches the number of balls, the camera slows and the game ends. A hero
    /// death also pops and greys the hero panel.
    /// </summary>
    void OnBallDeath(SuperMonkeyBonus3dBall ball) {
        Debug.Log(ball._monkeyName + " fell");
        _ballDeathCount++;
        if (_ballDeathCount >= _balls.Length) {
            // all balls dead, end
            Debug.Log("all monkeys done, game over");
            _camera.SlowToStop(0.65f);
            FinishGame(0f);
        }

        if (ball._isPlayer) {
            _heroMultTransform.DOScale(Vector3.one * 1.12f, 0.65f).SetEase(Ease.OutBack);
            _heroMultiplier.DOColor(Color.grey, 0.5f);
        }
    }

    /// <summary>
    /// Team points accumulate and refresh the team panel after 1 s. Individual points show the
    /// round bonus text, a flying label toward the hero panel and the end-round panel for 2 s, but
    /// only for the first award in a round. Later awards in the same round just refresh the text.
    /// </summary>
    void OnBallAddPoints(double points, bool teamPoints) {
        if (teamPoints) {
            _teamPoints += points;
        }
        else {
            // if any players bonus was detected as the survivor bonus, it needs to always be updated in case a tie occurs
            // at the time the first ball dies, they may only add 400x while the second adds 1000x, leading to the wrong RoundBonusText
            if(_survivorRound >= _currentRound) {
                UpdateMultiplierText();
                return;
            }
            
            _survivorRound = _currentRound;
            // Pops the floating text from 1.25 scale back to 1.
            _floatingTextRoot.transform.localScale = Vector3.one * 1.25f;
            _floatingTextRoot.transform.DOScale(Vector3.one, 0.5f);
            _roundBonusText.text = "ROUND " + (_survivorRound+1) + " BONUS";
        }

        // The team label shows the running team total and the hero label the points of this award;
        // N0 groups digits, so 1500 becomes "1,500x" in an English culture.
        string multiplierLabel = string.Format("{0:N0}x", teamPoints ? _teamPoints : points);
        if (teamPoints) {
            _heroBanner.SetActive(false);
            _rainbow.SetActive(false);
            AnimateTeamPanelWithDelay(1, multiplierLabel);
        }
        else {
            _teamBanner.SetActive(false);
            _heroBanner.SetActive(true);
            _rainbow.SetActive(true);
            _floatingText.text = string.Empty;
            Vector3 start = _floatingText.transform.position + new Vector3(0, -30, 0);
            Vector3 end = (teamPoints ? _teamMultTransform.position : _heroMultTransform.position) + new Vector3(30, 0, 0);
            AnimateScorePanelWithDelay(1.2f, teamPoints);
            AnimateMultiplierText(_multiplierTextPrefab, start, end, multiplierLabel);
            _endRoundPanel._root.SetActive(true);
            _endRoundPanel._round.text = (_currentRound+1).ToString();
            DOVirtual.DelayedCall(2f, () => {
                _endRoundPanel._root.SetActive(false);
            });
        }
        // Each event delays the fade of a running ShowFloatingText, or starts one if none is
        // active.
        _lastTextUpdateTime = Time.time;
        if (!_floatingActive) {
            StartCoroutine(ShowFloatingText(teamPoints, !teamPoints));
        }
    }

    /// <summary>
    /// The team total is captured now, so the panel shows the value at this event and not a later
    /// one reached during the delay. The text pulse runs 7 yoyo loops of 0.1 s.
    /// </summary>
    void AnimateTeamPanelWithDelay(float delay, string text) {
        double shownTeamPoints = _teamPoints;
        DOVirtual.DelayedCall(delay, () => {
            _teamBanner.SetActive(true);
            UpdateTeamMultiplierTo(shownTeamPoints);
            AnimateSidePanel(true);
            _floatingText.text = text;
            _floatingText.DOKill();
            _floatingText.transform.localScale = Vector3.one * 1.3f;
            _floatingText.transform.DOScale(Vector3.one, 0.1f).SetLoops(7, LoopType.Yoyo).SetId(this);

            // A copy of the effect prefab is spawned with the same parent and local position; the
            // prefab itself stays as the template.
            Transform multiplierFvx = Instantiate(_multiplierVfxPrefab);
            multiplierFvx.gameObject.SetActive(true);
            multiplierFvx.SetParent(_multiplierVfxPrefab.parent);
            multiplierFvx.localPosition = _multiplierVfxPrefab.localPosition;
        });
    }

    void AnimateScorePanelWithDelay(float delay, bool teamPoints) {
        DOVirtual.DelayedCall(delay, () => {
            AnimateSidePanel(teamPoints);
        });
    }

    /// <summary>
    /// Pulses the panel to 1.3 scale and its number to 1.5 after 0.4 s; DOKill and the scale reset
    /// keep overlapping pulses from compounding. The hero panel pulses only while the hero ball is
    /// alive.
    /// </summary>
    void AnimateSidePanel(bool teamPoints) {
        if (teamPoints) {
            _teamMultTransform.DOKill();
            _teamMultTransform.transform.localScale = Vector3.one;
            _teamMultTransform.transform.DOScale(1.3f, 0.2f).SetLoops(2, LoopType.Yoyo);
            _teamMultiplierText.transform.DOKill();
            _teamMultiplierText.transform.localScale = Vector3.one;
            _teamMultiplierText.transform.DOScale(1.5f, 0.2f).SetLoops(2, LoopType.Yoyo).SetDelay(0.4f);
        }
        else if(_playerBall._alive) {
            _heroMultTransform.DOKill();
            _heroMultTransform.transform.localScale = Vector3.one;
            _heroMultTransform.transform.DOScale(1.3f, 0.2f).SetLoops(2, LoopType.Yoyo);
            _multiplierText.transform.DOKill();
            _multiplierText.transform.localScale = Vector3.one;
            _multiplierText.transform.DOScale(1.5f, 0.2f).SetLoops(2, LoopType.Yoyo).SetDelay(0.4f);
        }
    }

    /// <summary>
    /// Picture slots are shown for every player on team text and only for players whose ball is
    /// alive on hero text; slots beyond the player count are hidden. Any pending fade is cancelled,
    /// then the coroutine waits until _fadeDelay seconds pass with no new update and fades out over
    /// 0.5 s.
    /// </summary>
    IEnumerator ShowFloatingText(bool team, bool playSound) {
        for (int i = 0; i < _floatingTextPictures.Length; i++) {
            GameObject pic = _floatingTextPictures[i].transform.parent.parent.gameObject;
            if (i < _players.Length) {
                BonusPlayer player = _players[i];
                pic.SetActive(team || player._ball._alive);
            }
            else {
                pic.SetActive(false);
            }
        }

        if (_floatingFade != null) {
            _floatingFade.Kill();
            _floatingFade = null;
        }
        _floatingActive = true;
        _floatingTextRoot.alpha = 1;

        while (_lastTextUpdateTime + _fadeDelay > Time.time) {
            yield return 1;
        }

        if (playSound) {
            AudioPlayer.instance.PlaySoundEffect(_floatingTextSound);
        }

        // Text and banners are cleared only when the fade finishes. _floatingActive drops
        // immediately, so a new event during the fade starts a fresh coroutine, which kills this
        // fade.
        _floatingFade = _floatingTextRoot.DOFade(0, 0.5f).OnComplete(() => {
            _floatingFade = null;
            _floatingText.text = string.Empty;
            _teamBanner.SetActive(false);
            _heroBanner.SetActive(false);
        });
        
        _floatingActive = false;
    }

    /// <summary>
    /// The hero panel reads the hero ball's own points; the team panel reads _teamPoints.
    /// </summary>
    void UpdateMultiplierText() {
        UpdateMultiplierTo(_balls[_playerId]._points);
        UpdateTeamMultiplierTo(_teamPoints);
    }

    void UpdateMultiplierTo(double points) {
        _multiplierText.text = points.ToString("N0") + "x";
    }
    
    void UpdateTeamMultiplierTo(double teamPoints) {
        _teamMultiplierText.text = teamPoints.ToString("N0") + "x";
    }

    public int NumAliveBalls() {
        return _balls.Count(b => b.IsAlive());
    }
    
    /// <summary>
    /// Returns lanes in stored order; each call consumes one entry.
    /// </summary>
    public int GetNextSpawnLane() {
        return _bananaSpawnLane[_currentBananaSpawnIndex++];
    }

    /// <summary>
    /// Block id 1 spawns that round's small bananas and id 2 its big ones, each on the next lane
    /// from _bananaSpawnLane with i as its slot on the path. Big bananas carry their collectable on
    /// a child object, hence GetComponentInChildren.
    /// </summary>
    void OnBlockCreated(SuperMonkeyBonus3dLevelBlock block) {
        if (block._id == 1) { // single bananas
            RoundInfo roundInfo = _roundInfo[block._round];
            for (int i = 0; i < roundInfo._numBananas; i++) {
                GameObject banana = block.SpawnObjectOnPath(_banana.gameObject, GetNextSpawnLane(), i);
                banana.GetComponent<SuperMonkeyBonus3dCollectable>().OnCollect += OnBananaCollect;
            }
        }
        if (block._id == 2) { // big bananas
            RoundInfo roundInfo = _roundInfo[block._round];
            for (int i = 0; i < roundInfo._numBigBananas; i++) {
                GameObject bigBanana = block.SpawnObjectOnPath(_bigBanana.gameObject, GetNextSpawnLane(), i);
                bigBanana.GetComponentInChildren<SuperMonkeyBonus3dCollectable>().OnCollect += OnBananaCollect;
            }
        }
    }

    /// <summary>
    /// Moves a collected banana from the 3D scene into the UI. The race camera projects its world
    /// position to the screen, the UI camera maps that back into its own space, z is flattened to
    /// 0, and the banana is reparented under the UI root on the 3DSceneOrthographic layer. It then
    /// flies to the team or hero target from 0.3 s to 0.9 s, shrinks from 0.6 s to 1.1 s and is
    /// destroyed.
    /// </summary>
    void OnBananaCollect(SuperMonkeyBonus3dCollectable banana) {
        Transform t = banana.transform;
        Vector3 startPos = t.position;
        Vector3 screenPos =  _camera._camera.WorldToScreenPoint(startPos);
        Vector3 endPos = _uiCamera.ScreenToWorldPoint(screenPos);
        endPos.z = 0;

        banana.StartFly();

        t.SetParent(_mainUiRoot);
        HelperMethods.ChangeLayersRecursively(t, "3DSceneOrthographic");    
        
        t.localScale = t.localScale * 100;
        t.position = endPos;
        t.DOMove(banana._giveToAll ? _uiTeamBananaTarget.position : _uiBananaTarget.position, 0.6f).SetDelay(0.3f);
        t.DOScale(Vector3.zero, 0.5f).SetDelay(0.6f).OnComplete(() => {
            Destroy(banana.gameObject);
        });
    }

    /// <summary>
    /// While the hero is alive, a copy of the label grows for 0.7 s, then shrinks and moves to the
    /// target in 0.4 s; the panel number updates only on arrival. The fx child is detached first,
    /// so it survives when the label is destroyed. If the hero has fallen, the label goes straight
    /// into the floating text.
    /// </summary>
    void AnimateMultiplierText(TextBoxProxy prefab, Vector3 start, Vector3 end, string text) {
        if (_playerBall._alive) {
            TextBoxProxy ntext = Instantiate<TextBoxProxy>(prefab);
            ntext.text = text;
            ntext.gameObject.SetActive(true);
            Transform txtT = ntext.transform;
            txtT.SetParent(_multiplierTextRoot,false);
            txtT.position = start;
            txtT.DOScale(Vector3.one * 1.3f, 0.7f).SetLoops(1, LoopType.Yoyo);
            txtT.DOScale(0.15f, 0.4f).SetDelay(0.7f);
            txtT.DOMove(end, 0.4f).SetDelay(0.7f).OnComplete(() => {
                UpdateMultiplierText();
                Transform fx = txtT.FindChild("fx");
                if(fx != null) {
                    fx.parent = null; 
                }

                Destroy(txtT.gameObject);
            });
        }
        else {
            _floatingText.text = text;
            _floatingText.DOKill();
        }
    }

    /// <summary>
    /// Taps are ignored after the end, before the intro allows input, until the transition has left
    /// the slot machine, and during the cooldown.
    /// </summary>
    void OnTap(Vector3 mousePos) {
        if (_ended) {
            return;
        }

        if (!_acceptTapInput) {
            return;
        }

        if (!_anims._outOfSlotMachine) {
            return;
        }

        // A tap must come more than the full cheer time plus the cooldown after the last one,
        // measured on unscaled time; with 2 s and 1 s, taps are ignored for 3 s.
        if (Time.unscaledTime - _lastCheerTime <= _fullCheerTextActiveTime + _cheerCooldown) {
            return; //Wait for the team to cheer
        }
        _lastCheerTime = Time.unscaledTime;

        Vector3 wPos = _uiCamera.ScreenToWorldPoint(mousePos);
        MakeCheerVfx(_playerId, wPos);
    }

    /// <summary>
    /// A living ball uses its own cheer effect and a fallen one uses the team cheer; z is flattened
    /// to 0.
    /// </summary>
    void MakeCheerVfx(int playerId, Vector3 position) {
        Transform monkeyCheer = _balls[playerId]._alive ? _balls[playerId]._cheerVfx : _teamCheer;
        Transform cheer = Instantiate(monkeyCheer);
        cheer.gameObject.SetActive(true);
        cheer.SetParent(_cheerVfxRoot, false);
        cheer.position = new Vector3(position.x, position.y, 0);
    }

    /// <summary>
    /// Skips the local player; the others get a first cheer time from _firstCheerRange, scaled by
    /// _noMonkeyCheerMultiplier when their ball has fallen.
    /// </summary>
    void SetUpFakeSocialCheers() {
        for (int i = 0, count = _players.Length; i < count; i++) {
            if (_players[i]._IsPlayer) continue;
            _players[i].SetNextCheerTime(_firstCheerRange, _noMonkeyCheerMultiplier);
        }
    }
    
    /// <summary>
    /// A due cheer is pushed back 5 s while floating text shows; otherwise it appears at a random
    /// spot within the configured ranges and the next one is scheduled.
    /// </summary>
    void CheckForFakeSocialCheers() {
        for (int i = 0, count = _players.Length; i < count; i++) {
            if (_players[i]._IsPlayer) continue;
            if (_players[i]._NextCheerTime <= Time.time) {
                // wait until main cheer is over
                if (_floatingActive) {
                    _players[i].IncreaseNextCheerTime(5f);
                }
                else {
                    MakeCheerVfx(_players[i]._ball._id, new Vector3(_cheerPosRangeX.GetRandomValue(), _cheerPosRangeY.GetRandomValue()));
                    _players[i].SetNextCheerTime(_normalCheerRange, _noMonkeyCheerMultiplier);
                }
            }
        }
    }
    
    /// <summary>
    /// Checks once per frame until the game ends.
    /// </summary>
    IEnumerator CheckForFakeSocialCheersCor() {
        while (!_ended) {
            yield return 1;
            CheckForFakeSocialCheers();
        }
    }

    public void ShowBonusToolTip() {
        WindowManager.instance.TryShowWindow(new WindowRequest(_bonusToolTip, "smb-bonus-tooltip", 0, window => { window._root.SetAsLastSibling(); }), BusyBehaviour.ForceShow);
    }
    
    /// <summary>
    /// Slot positions and markers used by the merge animation in ShowEndScreen.
    /// </summary>
    [Serializable]
    public class EndScreen {
        public GameObject _root;
        public Transform _teamPos;
        public Transform _heroPos;
        public Transform _creditsPos;
        public Transform _x;
        public Transform _plus;
    }
    
    /// <summary>
    /// Shown for 2 s with the round number after the first individual award of a round.
    /// </summary>
    [Serializable]
    public class EndRoundPanel {
        public GameObject _root;
        public TextBoxProxy _round;
    }

    /// <summary>
    /// One tuning row. Death chances are summed across rounds in the random path, the survivor
    /// bonus is both the hero multiplier and the per-round reward for living balls, and the banana
    /// ranges are rolled by GenerateResults.
    /// </summary>
    public class RoundInfo {
        public float _deathChance { get; private set; }
        public int _survivorBonus { get; private set; }
        public int _numBananas { get; private set; }
        public int _numBigBananas { get; private set; }

        IntRange _smallBananaRange;
        IntRange _bigBananaRange;

        /// <summary>
        /// Reads tab-separated columns: 1 is the death chance (parsed with the invariant culture),
        /// 3 the survivor bonus, 4–5 the small banana range and 6–7 the big banana range; columns 0
        /// and 2 are not read. A parse error is logged, and fields after the failing one keep their
        /// defaults; counts are rolled at the end either way.
        /// </summary>
        public RoundInfo(string input) {
            try {
                string[] split = input.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries);
                _deathChance = float.Parse(split[1], System.Globalization.CultureInfo.InvariantCulture);
                _survivorBonus = int.Parse(split[3]);
                _smallBananaRange = new IntRange(int.Parse(split[4]), int.Parse(split[5]));
                _bigBananaRange = new IntRange(int.Parse(split[6]), int.Parse(split[7]));
            }
            catch (Exception e) {
                Debug.LogError("Error parsing SMB Bonus round info: " + e.Message);
            }

            GenerateResults();
        }

        /// <summary>
        /// The server path uses this to replace the rolled counts with a spin's counts.
        /// </summary>
        public void SetupRound(int numBananas, int numBigBananas) {
            _numBananas = numBananas;
            _numBigBananas = numBigBananas;
        }

        public void GenerateResults() {
            _numBananas = _smallBananaRange.GetRandomValue(true);
            _numBigBananas = _bigBananaRange.GetRandomValue(true);
        }
    }

    /// <summary>
    /// Links a party member to a ball and a credit stake; winnings are credits × (team points +
    /// that ball's points).
    /// </summary>
    public class BonusPlayer {
        public FakeSocialSlotsPartyModel.Player _player;
        public SuperMonkeyBonus3dBall _ball;
        public double _bonusCredits;
        public bool _IsPlayer { get; private set; }
        public float _NextCheerTime { get; private set; }
        double _winnings;

        public BonusPlayer(SuperMonkeyBonus3dBall[] balls, FakeSocialSlotsPartyModel.Player player, double playerCredits) {
            _IsPlayer = false;
            _player = player;
            _ball = balls[Random.Range(0, balls.Length)];
            SetRandomCredits(playerCredits);
        }

        public BonusPlayer(SuperMonkeyBonus3dBall ball, FakeSocialSlotsPartyModel.Player player, double bonusCredits) {
            _IsPlayer = true;
            _player = player;
            _ball = ball;
            _bonusCredits = bonusCredits;
        }

        /// <summary>
        /// In 70% of cases credits fall between a twentieth of the player amount and the full
        /// amount, otherwise between one and ten times it; with 1000 that is 50–1000 or 1000–10000.
        /// </summary>
        public void SetRandomCredits(double playerCredits) {
            bool small = Random.value < 0.7;
            _bonusCredits = small ? 
                HelperMethods.RandomDouble(playerCredits / 20, playerCredits) :
                HelperMethods.RandomDouble(playerCredits, playerCredits * 10);
        }

        public double GetWinnings() {
            return _winnings;
        }
        
        /// <summary>
        /// For example, 2000 credits with 300 team points and 500 ball points gives 1,600,000,
        /// which GetWinnings returns afterwards.
        /// </summary>
        public double GetAndSaveWinnings(double teamPoints) {
            _winnings = _bonusCredits * (teamPoints + _ball._points);
            return _winnings;
        }

        /// <summary>
        /// The next cheer time is a random range value times 1 (or times the multiplier when the
        /// ball has fallen), added to the current time.
        /// </summary>
        public void SetNextCheerTime(FloatRange cheerRange, float noMonkeyMultiplier) {
            float limboMulti = _ball._alive ? 1 : noMonkeyMultiplier;
            _NextCheerTime = cheerRange.GetRandomValue() * limboMulti + Time.time;
        }
        
        public void IncreaseNextCheerTime(float additionalTime) {
            _NextCheerTime += additionalTime;
        }
    }
}
