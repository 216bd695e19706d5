/*
 * Runs a pick-a-chest bonus game. A model built from a weights table decides each round's prizes
 * and the order they come out, and each chest tap takes the next prize from that order, whichever
 * chest was tapped. A pick can pay coins, cost a life, multiply the balance, reveal the round or
 * advance it, while step, life and multiplier views animate the result. After a pick the round may
 * close through StartNextRoundCor, which builds a fresh set of chests. CheckCompletion ends the
 * game when lives run out or the last round is passed, after which _endingGame and
 * _playingEndGameCountUp refuse further taps and rounds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using Holoville.HOTween;
using Sirenix.OdinInspector;
using UnityEngine;
using Debug = FC.Debug;
using TMPro;

// ReSharper disable once CheckNamespace
public class ProgressivePickGame : MiniGameBase
{
    /// <summary>
    /// Set in Awake in play mode, so it refers to the most recently awakened game.
    /// </summary>
    public static ProgressivePickGame instance;

    //
    // External
    //

    #region Game parameters

    [Header("Game config")]
    public TextAsset _configWeights;

    /// <summary>
    /// Passed to the model's constructor together with the lives count and the chest count.
    /// </summary>
    public bool _forceFirstGoodPick = true;

    /// <summary>
    /// Copied into the model, and _lives starts from the model's value. This raw field is still
    /// used directly to index bad-pick sounds and life views.
    /// </summary>
    public int _livesInitial;

    #endregion

    #region Gameplay objects

    [Header("Gameplay objects")]
    public ProgressivePickChest _chestPrefab;
    public ProgressivePickPrize _prizePrefab;
    /// <summary>
    /// One chest is created per position, and every round sets the model's chest count to this
    /// length. This keeps chest i, position i and prize slot i lined up.
    /// </summary>
    public Transform[] _chestPositions;
    /// <summary>
    /// When true, each chest is instantiated under its position transform. Otherwise it goes under
    /// _uiRoot and only copies the position's world position.
    /// </summary>
    public bool _chestPositionIsChestParent = false;
    public GameObject _chestsRoot;

    /// <summary>
    /// Indexed by the count of good picks made before the current one, so the first coin pick
    /// reveals step 0.
    /// </summary>
    public GameObject[] _steps;
    /// <summary>
    /// Replaced in Awake by an instantiated copy under _stepVfxRoot. The jackpot sequence then
    /// switches on the entry that matches the good-pick count.
    /// </summary>
    public ProgressivePickStepVfx _stepVfx;
    public Transform _stepVfxRoot;
    /// <summary>
    /// When false, coin picks still read a step's position for the prize animation, but the step
    /// itself stays hidden.
    /// </summary>
    public bool _useProgressivePickStep = true;
    /// <summary>
    /// Used in order as skulls come up, so the first life lost uses entry 0.
    /// </summary>
    public Transform[] _livesViews;
    /// <summary>
    /// When true, a life view is switched on and grown from zero scale after a 1.5 second delay.
    /// </summary>
    public bool _scaleLivesViews = true;
    /// <summary>
    /// Handed out in order by GetNextMultiplierView, one per multiplier prize.
    /// </summary>
    public Transform[] _multiplierViews;

    public ParticleSystem _completeFx;
    public GameObject _completeFxGO;

    /// <summary>
    /// After the default step tween ends, this is moved to the step's real position and emits 70
    /// particles.
    /// </summary>
    public ParticleSystem _onStepRevalFx;


    #endregion

    #region Sounds

    [Header("Sounds")]
    public FCSoundClip _goodPick;

    /// <summary>
    /// Fallback, played only when the global bad-pick sound list is empty.
    /// </summary>
    public FCSoundClip _badPick;
    public FCSoundClip _jackpotSound;

    #endregion

    #region UI Config

    [Header("UI config")]
    public RectTransform _uiRoot;

    /// <summary>
    /// When set, Awake instantiates it and takes the credit balance and hint label from it. The
    /// coin-loop path of SpewPoints also reads its coin pretext.
    /// </summary>
    public MiniGameTopBar _topBarPrefab;

    public Transform _jackpotLabel;
    public TextBoxProxy _jackpotLabelTextProxy;
    public TextBoxProxy _hintLabel;

    public Transform _levelText;
    public TextBoxProxy _levelTextProxy;
    /// <summary>
    /// Format for the round label; each # is replaced by the one-based round number.
    /// </summary>
    public string _levelTextString;

    [Multiline] public string _jackpotTextString;

    /// <summary>
    /// Spot the jackpot coins fly from. When left empty, the jackpot sequence creates one at the
    /// last-round reveal-all chest or at a fixed default point.
    /// </summary>
    public Transform _jackpotCoinsStart;

    /// <summary>
    /// Wait in seconds between the step VFX and the jackpot effects, sound and banner.
    /// </summary>
    public float _jackpotDelay;

    public GameObject _debugButton;
    /// <summary>
    /// When set, any pick in a round whose good-pick target is not -1 advances the round and starts
    /// the jackpot sequence.
    /// </summary>
    public bool _debugWinGame = false;

    /// <summary>
    /// Switched off by HideUI at the end of the game, together with the hint label.
    /// </summary>
    public GameObject[] _uiToHide;

    #endregion

    #region Banners

    [Header("Banners")]
    public BonusGameSpineBanner _jackpotSpineBanner;

    public BonusGameSpineBanner _normalWinSpineBanner;
    /// <summary>
    /// Extra wait before the jackpot banner shows, counted after _jackpotDelay.
    /// </summary>
    public float _jackpotBannerDelay;

    /// <summary>
    /// When true, the end of the game waits on a banner's close. After running out of lives that is
    /// the normal-win banner; after a jackpot it is the jackpot banner, when one is set.
    /// </summary>
    public bool _countUpBannerEndsGame = false;

    /// <summary>
    /// Both arrays are taken from the global audio in Awake. Single-round games with exactly five
    /// good-pick clips choose them by pick number; multi-round games cycle through them.
    /// </summary>
    private FCSoundClip[] _goodPickSounds;
    private FCSoundClip[] _badPickSounds;

    #endregion

    #region Intro/Outro objects

    [Header("Intro/Outro objects")]
    public bool _useIntroOutroCor = false;

    public GameObject _root;
    public GameObject _introBg;
    public GameObject _outroBg;

    public float _introAnimTime;
    public float _outroAnimTime;

    public float _reelsAnimTime;
    public float _uiFadeTime;
    /// <summary>
    /// Wait before OutroCor starts once the jackpot banner is closed.
    /// </summary>
    public float _jackpotOutroDelay;

    /// <summary>
    /// Wait after the root is shown before IntroCor switches on the chests root.
    /// </summary>
    public float _chestsDelay;

    #endregion

    #region Spine Jackpot

    [Header("Spine Jackpot")]
    public SkeletonAnimation[] _jackpotSpineAnims;

    /// <summary>
    /// Parallel to _jackpotSpineAnims: entry i names the looped idle animation queued on Spine
    /// animation i when the jackpot plays. Empty entries are skipped.
    /// </summary>
    public string[] _jackpotSpineIdleAnims;
    /// <summary>
    /// Parallel to _jackpotSpineAnims: each entry is played once on its Spine animation when the
    /// jackpot banner closes.
    /// </summary>
    public string[] _jackpotSpineHideAnims;

    #endregion

    #region Instructions screen

    [Header("Instructions screen")]

    public ProgressivePickInstructions _instructionsPrefab;
    /// <summary>
    /// Must have as many entries as the instructions prefab has prize views. Otherwise the
    /// instructions are dropped and the first round starts at once.
    /// </summary>
    public ProgressivePick.InstructionsPrize[] _instructionsPrizes;
    public string _instructionsTitle;
    [Multiline] public string _instructionsDescription;

    #endregion

    /// <summary>
    /// Exposes the integer round index as a float; ChestOnClick casts it back to index the round
    /// settings.
    /// </summary>
    public float currentRound
    {
        get { return _currentRound; }
    }

    /// <summary>
    /// Every chest value is multiplied by this before it is spewed or added; it starts at 1.
    /// </summary>
    [HideInInspector] public float _currentTotalMultiplier = 1f;

    /// <summary>
    /// Raised after each accepted pick with the chest, its prize and the prize's raw amount, before
    /// the round counter moves on.
    /// </summary>
    public event Action<ProgressivePickGame, ProgressivePickChest, ProgressivePick.PickChestPrize, double> OnChestPick;

    /// <summary>
    /// Raised at the end of StartNewRound, once the round's chests exist.
    /// </summary>
    public event Action<ProgressivePickGame> OnRoundStart;

    public Action OnJackpotStart;

    /// <summary>
    /// Counted down by frame time in Update while positive, so it ends at zero or just below.
    /// </summary>
    [HideInInspector] public float _pickChestDelay = 0f;

    //
    // Control
    //

    bool _isGameIntitialized = false;
    bool _isGameStarted = false;
    bool _isLoadingNextRound = false;
    /// <summary>
    /// Lives left, stored in the anti-cheat obscured int. It drops by one per skull and
    /// CheckCompletion ends the game at zero.
    /// </summary>
    ObscuredInt _lives = 0;
    /// <summary>
    /// Incremented in ChestOnClick when a round advances. Reaching the model's round count means
    /// the game is won.
    /// </summary>
    int _currentRound = 0; // Rounds start at 0
    /// <summary>
    /// Picks in the current round; StartNewRound resets it, and it is compared with the round's
    /// pick limit.
    /// </summary>
    int _chestsNumberPicked = 0;
    int _chestsNumberPickedTotal = 0;
    /// <summary>
    /// Good (non-skull) picks over the whole game. It indexes steps, step VFX and good-pick sounds,
    /// and is compared with each round's good-pick target.
    /// </summary>
    int _numberOfGoodChestsPicked = 0;
    /// <summary>
    /// Index of the next multiplier view to hand out; it only increases.
    /// </summary>
    int _multiplierCounter = 0;
    /// <summary>
    /// Set by CheckCompletion once the game is decided. From then on taps are refused and no new
    /// round or chests start.
    /// </summary>
    bool _playingEndGameCountUp = false;
    /// <summary>
    /// Position of the last-round reveal-all chest, used as the jackpot coin start when no start
    /// transform was set.
    /// </summary>
    Transform _jackpotPrizeTransform = null;

    //
    // Open chests
    //

    List<ProgressivePickChest> _chests = new List<ProgressivePickChest>();

    //
    // Prizes
    //

    List<ProgressivePick.PickChestPrize> _currentRoundPrizes = new List<ProgressivePick.PickChestPrize>();
    /// <summary>
    /// Every prize view shown, open or greyed, until HideAllPrizes destroys them.
    /// </summary>
    List<ProgressivePickPrize> _prizeViews = new List<ProgressivePickPrize>();

    MiniGameTopBar _topBar;

    ProgressivePickInstructions _instructions = null;

    /// <summary>
    /// Set when a good-pick target is met. CheckCompletion uses it to choose a longer end delay and
    /// to leave the ending to the jackpot banner.
    /// </summary>
    bool _playingJackpotAnimation;

    /// <summary>
    /// The two scale tweens of the middle label are kept so that showing new text can complete them
    /// first.
    /// </summary>
    Tween _middleLabelTweener1;

    Tween _middleLabelTweener2;
    /// <summary>
    /// Captured from the jackpot sound's callback so the banner's close can fade the sound if it is
    /// still playing.
    /// </summary>
    AudioSource _jackpotSoundAudioSource = null;

    /// <summary>
    /// Set only by IntroCor; OutroCor treats null as no intro to undo.
    /// </summary>
    CustomSpineBackground _mainGameBg;

    public List<ProgressivePickChest> Chests
    {
        get { return _chests; }
    }

    public List<ProgressivePickPrize> PrizeViews
    {
        get { return _prizeViews; }
    }

    /// <summary>
    /// Built in Awake from the weights text. It holds each round's prizes and settings and the
    /// queue of prize indexes handed to picks.
    /// </summary>
    ProgressivePickGameModel _model;

    #region Prems

    /// <summary>
    /// Overrides the first round's pick limit, or adds a round setting with that limit when the
    /// model has none.
    /// </summary>
    public void SetPicksNumber(int amount)
    {
        if (_model._roundSettings.Count > 0)
        {
            _model._roundSettings[0]._picks = amount;
        }
        else
        {
            ProgressivePick.RoundSettings rs = new ProgressivePick.RoundSettings();
            rs._picks = amount;

            _model._roundSettings.Add(rs);
        }
    }
    #endregion

    /// <summary>
    /// Does nothing when there is no hint label.
    /// </summary>
    public void SetHintText(string text)
    {
        if (_hintLabel == null)
        {
            return;
        }

        _hintLabel.text = text;
    }

    //
    // Game flow
    //
    protected override void Awake()
    {
        // Outside play mode nothing is built.
        if (!Application.isPlaying)
        {
            return;
        }

        instance = this;

        Brain brain = Brain.instance;

        // The chest count passed here is also written to the model's _chestsNumber at the start of
        // every round.
        _model = new ProgressivePickGameModel(brain, _configWeights.text, _chestPositions.Length, _livesInitial,
            _forceFirstGoodPick);

        // A single-round game is tracked as one type and a multi-round game as another.
        // CheckCompletion fills the tracking values differently for each.
        _miniGameType = _model._numberOfRounds == 1 ? TrackingEventType.boring_game : TrackingEventType.excalibur_game;

        _trackingName = _model._trackingName;

        // OnWeightsOut logs an error and ends the game after 1.5 seconds.
        _model.OnWeightsOut += new System.Action(OnWeightsOut);

        _goodPickSounds = AudioPlayer.instance._globalAudio._goodPickSounds;
        _badPickSounds = AudioPlayer.instance._globalAudio._badPickSounds;

        if (_topBarPrefab != null)
        {
            _topBar = Instantiate(_topBarPrefab);
            _topBar.transform.SetParent(_uiRoot, false);

            if (!string.IsNullOrEmpty(SlotMachine.instance._lastSpinResultSummary._tournamentKey))
            {
            }

            // The top bar's credit balance and hint text replace any set on this component.
            _totalCoinsCreditBalance = _topBar._creditBalance;
            _hintLabel = _topBar._hintText;
        }

        // Runs after the top bar is set up and before lives and views are reset.
        base.Awake();

        if (_debugButton != null)
        {
            _debugButton.SetActive(false);
        }

        _lives = _model._livesInitial;

        HideAllSteps();

        // The inspector reference serves as a template and is replaced by the instance.
        _stepVfx =
            FCUtils.InstantiateAsChild(_stepVfx._t, _stepVfxRoot).GetComponent<ProgressivePickStepVfx>();

        // Both labels start hidden. Their text proxies are looked up in children when not
        // assigned.
        if (_levelText != null)
        {
            _levelText.gameObject.SetActive(false);
            if (_levelTextProxy == null) _levelTextProxy = _levelText.GetComponentInChildren<TextBoxProxy>();
        }
        if (_jackpotLabel != null)
        {
            _jackpotLabel.gameObject.SetActive(false);
            if (_jackpotLabelTextProxy == null) _jackpotLabelTextProxy = _jackpotLabel.GetComponentInChildren<TextBoxProxy>();
        }

        // With an instructions screen, the first round starts when it closes, and the intro never
        // runs.
        if (_instructionsPrefab != null)
        {
            ShowInstructions();
        }
        else
        {
            if (_useIntroOutroCor)
            {
                // The intro runs as a coroutine while the first round's chests are created
                // straight away. The chests therefore exist before _chestsRoot is shown.
                StartCoroutine(IntroCor());
            }

            StartNewRound();
        }
    }

    protected override void Start()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        base.Start();

        // Winnings start from the model's value and are shown on the coin prize at once.
        _totalWinnings = _model._totalWinnings;

        _genericCoinPrize.SetQuantity((double)_totalWinnings, true);

        HandlePrizes(SyncType.Model);

    }

    /// <summary>
    /// Fades the lobby and slot UI and slides the reels up and out of view. It then switches the
    /// background to its bonus transition, shows the game root, and after _chestsDelay shows the
    /// chests. OutroCor reverses these steps.
    /// </summary>
    IEnumerator IntroCor()
    {
        _root.SetActive(false);
        LobbyTopBar.instance.SetUIAlpha(0, _uiFadeTime);
        SlotMachine.instance._uiManagerSlotMachine.SetUIAlpha(0, _uiFadeTime);

        // The reels holder is disabled only when the slide completes, and the coroutine waits for
        // it.
        yield return SlotMachine.instance._reelsHolder.DOLocalMoveY(710f, _reelsAnimTime).SetEase(Ease.InBack).OnComplete(() =>
        {
            SlotMachine.instance._reelsHolder.gameObject.SetActive(false);
        }).WaitForCompletion();

        _introBg.SetActive(true);

        _mainGameBg = SlotMachine.instance.GetMechanicsView<CustomSpineBackgroundWrapper>()._bg;
        // Records the background so OutroCor can undo this layer change with RestoreSortingLayer.
        _mainGameBg.ChangeAnimationLayers("Minigame", 300, Layers.ui);
        _mainGameBg.PlayBonusInTransition(0);

        yield return new WaitForSeconds(_introAnimTime);

        _root.SetActive(true);

        yield return new WaitForSeconds(_chestsDelay);

        _chestsRoot.SetActive(true);
    }

    /// <summary>
    /// After the delay, undoes IntroCor's background, reels and UI fade, then starts EndGame with
    /// no further delay. Without an intro it starts EndGame straight away.
    /// </summary>
    IEnumerator OutroCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        // Without the intro (its option off, or the instructions screen shown instead) there is
        // nothing to restore.
        if (_mainGameBg == null)
        {
            StartCoroutine(EndGame(0f, true));
            yield break;
        }

        _outroBg.gameObject.SetActive(true);
        _root.SetActive(false);
        _introBg.SetActive(false);
        _mainGameBg.PlayBonusOutTransition(0);

        yield return new WaitForSeconds(_outroAnimTime);

        _mainGameBg.RestoreSortingLayer();
        _outroBg.gameObject.SetActive(false);
        SlotMachine.instance._reelsHolder.gameObject.SetActive(true);
        LobbyTopBar.instance.SetUIAlpha(1f, _uiFadeTime);
        SlotMachine.instance._uiManagerSlotMachine.SetUIAlpha(1f, _uiFadeTime);
        // The reels slide back without being awaited, so EndGame starts while they move.
        SlotMachine.instance._reelsHolder.DOLocalMoveY(0f, _reelsAnimTime).SetEase(Ease.OutBack);

        StartCoroutine(EndGame(0f, true));
    }

    #region Game cycle

    /// <summary>
    /// Counts down the pick delay; the first frame also sets the initialized flag.
    /// </summary>
    void Update()
    {
        if (!_isGameIntitialized)
        {
            _isGameIntitialized = true;
        }

        if (_pickChestDelay > 0)
        {
            _pickChestDelay -= UnityEngine.Time.deltaTime;
        }
    }

    /// <summary>
    /// Decides after a pick whether the game is over. Lives are checked first, so a pick that
    /// passes the last round while no lives remain ends as out of lives. Nothing happens before the
    /// first round starts or once the game is already decided.
    /// </summary>
    void CheckCompletion()
    {
        if (!_isGameStarted || _endingGame || _playingEndGameCountUp)
        {
            return;
        }

        ProgressivePick.EndGameReason reason = ProgressivePick.EndGameReason.Unknown;
        // The pick chests game has three possible statuses: ongoing, game over/ no lives and won
        // First determine the status

        bool showGameScreen = true;

        // Multi-round games report good picks and the model's winnings multiplier; single-round
        // games report the round reached.
        if (_miniGameType == TrackingEventType.excalibur_game)
        {
            _trackingVal1 = _numberOfGoodChestsPicked;
            _trackingVal2 = _model._winningsMultiplier;
        }
        else
        {
            _trackingVal1 = _currentRound;
        }

        // Out of lives: unpicked prizes are greyed out after 0.7 s, and chests and prizes are
        // removed at 3.6 s. The game ends at 3.5 s, or with the count-up option when the
        // normal-win banner closes.
        if (_lives <= 0)
        {
            reason = ProgressivePick.EndGameReason.OutOfLives;
            // Animate all chests / wins and then end the game
            StartCoroutine(ShowAllPrizesCor(0.7f));

            if (_countUpBannerEndsGame)
            {
                StartCoroutine(PlayNormalEndCountUpCor());
            }
            else
            {
                StartCoroutine(EndGame(3.5f, showGameScreen));
            }

            HideAllChestsAndPrizes(3.6f);
            HideUI();
            _playingEndGameCountUp = true;
        }
        else if (_currentRound >= _model._numberOfRounds)
        {
            reason = ProgressivePick.EndGameReason.JackpotWin;
            // won the game
            StartCoroutine(ShowAllPrizesCor(0.7f));
            HideAllChestsAndPrizes(2.5f);

            // With the count-up option the jackpot banner's close ends the game, when it shows.
            if (!_countUpBannerEndsGame || !_playingJackpotAnimation || _jackpotSpineBanner == null)
            {
                StartCoroutine(EndGame(_playingJackpotAnimation ? 5.5f : 2.5f, showGameScreen));
            }

            HideUI();
            _playingEndGameCountUp = true;
        }

        // Chests stop accepting picks at once, well before the delayed removal destroys them.
        if (_endingGame || _playingEndGameCountUp)
        {
            UnsetChestsForPicking();
        }
    }

    void HideAllChestsAndPrizes(float delay)
    {
        StartCoroutine(HideAllChestsAndPrizesCor(delay));
    }

    void HideUI()
    {
        if (_hintLabel != null)
        {
            _hintLabel.gameObject.SetActive(false);
        }

        foreach (GameObject uiObj in _uiToHide)
        {
            if (uiObj != null)
            {
                uiObj.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Chests are destroyed but stay in the list; CreateChests is the one that clears it.
    /// </summary>
    IEnumerator HideAllChestsAndPrizesCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        foreach (ProgressivePickChest chest in _chests)
        {
            Destroy(chest.gameObject);
        }

        // With _hidePrizes false, the revealed prizes stay on screen at the end.
        if (_hidePrizes)
        {
            HideAllPrizes();
        }
    }

    void UnsetChestsForPicking()
    {
        foreach (ProgressivePickChest chest in _chests)
        {
            chest.UnsetForPicking();
        }
    }

    public bool _hidePrizes = true;

    /// <summary>
    /// Sets up the round indexed by _currentRound. It resets the round's pick count, takes the
    /// round's prizes from the model, builds a fresh set of chests and reopens picking.
    /// </summary>
    void StartNewRound()
    {
        _model._chestsNumber = _chestPositions.Length;
        _chestsNumberPicked = 0;
        // The round's prize list is used by reference. The marks made here and in ChestOnClick are
        // what ShowAllPrizesCor reads.
        _currentRoundPrizes = _model._allRoundsPrizes[_currentRound];
        // The model's draw marked every prize it gives; the round marks them as they come out.
        foreach (ProgressivePick.PickChestPrize prize in _currentRoundPrizes)
        {
            prize._isGiven = false;
        }

        CreateChests();

        _isGameStarted = true;
        _isLoadingNextRound = false;

        if (OnRoundStart != null)
        {
            OnRoundStart(this);
        }
    }

    /// <summary>
    /// Closes picking and greys out the prizes nobody picked after 0.7 s.
    /// </summary>
    void EndRound()
    {
        foreach (ProgressivePickChest chest in _chests)
        {
            chest.UnsetForPicking();
        }

        StartCoroutine(ShowAllPrizesCor(0.7f));
    }

    /// <summary>
    /// The loading flag blocks taps from now until StartNewRound clears it.
    /// </summary>
    void StartNextRound()
    {
        _isLoadingNextRound = true;
        StartCoroutine(StartNextRoundCor());
    }

    IEnumerator StartNextRoundCor()
    {
        EndRound();
        // The three-second wait keeps the greyed prizes (shown at 0.7 s) on screen before they are
        // removed.
        yield return new WaitForSeconds(3);
        HideAllPrizes();

        // The game may have ended during the wait; in that case no new round starts.
        if (!_endingGame && !_playingEndGameCountUp)
        {
            StartNewRound();
        }
    }

    /// <summary>
    /// Replaces the chest set with one chest per position, each wired to ChestOnClick and given its
    /// index. Nothing is built once the game is ending.
    /// </summary>
    void CreateChests()
    {
        if (_endingGame || _playingEndGameCountUp)
        {
            return;
        }

        foreach (ProgressivePickChest chest in _chests)
        {
            Destroy(chest.gameObject);
        }

        _chests.Clear();

        for (int i = 0; i < _model._chestsNumber; ++i)
        {
            // A missing prefab logs an error for each position and adds no chest.
            if (_chestPrefab == null)
            {
                FC.Debug.LogError("Chest prefab not set.");
            }
            else
            {
                ProgressivePickChest chest;
                if (_chestPositionIsChestParent)
                {
                    Transform chestTransform =
                        FCUtils.InstantiateAsChild(_chestPrefab.transform, _chestPositions[i]);
                    chest = chestTransform.gameObject.GetComponent<ProgressivePickChest>();
                }
                else
                {
                    chest = Instantiate(_chestPrefab);
                    chest._t.SetParent(_uiRoot, false);
                    chest._t.position = _chestPositions[i].position;
                }
                chest._game = this;
                chest.name = "chest_" + i;
                chest.OnClick += ChestOnClick;
                // The index ties the chest to its position and prize slot, and later to where its
                // prize view appears.
                chest._index = i;
                chest.SetForPicking();
                chest.Show();

                _chests.Add(chest);
            }
        }
    }

    private void OnWeightsOut()
    {
        FC.Debug.LogError("No round data in weights table");
        StartCoroutine(EndGame(1.5f, true));
    }

    protected override void AfterShow()
    {
    }

    /// <summary>
    /// Plays the coin award for a pick and credits the balance, by one of three paths: tournament
    /// points, the lights pile with an immediate credit, or a coin loop capped at half a second. If
    /// given, onCoinSpewDone is called one second later.
    /// </summary>
    void SpewPoints(double coinsToAddToBank, float amount, Transform startTransform, Vector3 startPosMod, CreditBalance creditBalance,
        float speedMod = 1f, bool allCoinsAtOnce = false, Action onCoinSpewDone = null, CoinSpewType spewType = default(CoinSpewType),
        Action<double> onCoinHit = null, bool playSounds = true)
    {
        if (TournamentDataManager.instance.GuamStyleTournamentPoints())
        {
            // Tournament mode spews points using the given amount; no coins are spewed.
            SpewManager.instance.SpewTournamentPoints(coinsToAddToBank, amount, startTransform, creditBalance._coinTarget, onCoinHit, creditBalance, 0f, false, "<sprite=0>");
        }
        else
        {
            // The spew time grows with the amount but never exceeds 0.5 s.
            float animationTimeToGive = Mathf.Min(CreditBalance.AnimationTimeForWinAmountSpew(coinsToAddToBank, 0,
                string.Empty, BigWinText.BigWinType.None), 0.5f);

            if (GameSettings.instance._isLights)
            {
                SpewManager.instance._pile.SetTarget(creditBalance._coinTarget.position);
                // In lights mode the credit is added at once, and the pile explosion is the only
                // visual.
                SpewManager.instance._pile.Explode(1f, startTransform.position);

                creditBalance.AddCredits(
                    coinsToAddToBank,
                    false,
                    false,
                    CreditBalanceModel.Giver.SlotMachineWin,
                    "<sprite=0>",
                    0d,
                    1f);
            }
            else
            {
                string coinPretext = _topBar._coinPretext;
                SpewManager.instance.SpewCoinsLoop(
                    animationTimeToGive,
                    startTransform,
                    startPosMod,
                    creditBalance,
                    coinsToAddToView: coinsToAddToBank,
                    playSounds: false,
                    preText: coinPretext);
            }
        }

        if (onCoinSpewDone != null)
        {
            // A second after the spew starts every path has added its coins to the balance (the
            // coin loop's own delayed add is made first).
            HelperMethods.CallAfterDelay(onCoinSpewDone, 1f);
        }
    }

    /// <summary>
    /// Handles a chest tap and returns false when picking is closed, that is while the game is
    /// ending or the next round is loading. Otherwise it takes the next prize from the model's
    /// queue, applies it and shows it on the tapped chest. It then decides whether the round
    /// advances and checks for the end of the game.
    /// </summary>
    bool ChestOnClick(ProgressivePickChest chest)
    {
        if (_endingGame || _playingEndGameCountUp)
        {
            return false;
        }

        if (_isLoadingNextRound)
        {
            return false;
        }

        ++_chestsNumberPickedTotal;
        ++_chestsNumberPicked;

        // The prize comes from the model's queue, not from the chest's index: whichever chest is
        // tapped gets the next queued prize slot.
        int prizeIndex = _model._chestIndexesPicked.Dequeue();

        ProgressivePick.PickChestPrize prize = _currentRoundPrizes[prizeIndex];

        // Marked as given so the reveal-all loop and ShowAllPrizesCor skip it.
        prize._isGiven = true;

        double value = prize._amount;
        bool advancedToNextRound = false;
        // Lives before this pick's skull is counted.
        int livesRemaining = Mathf.RoundToInt((int)_lives);
        Vector3 revealStepPosition = Vector3.zero;

        switch (prize._type)
        {
            case ProgressivePick.PrizeType.Skull:
            {
                if (_badPickSounds.Length > 0)
                {
                    // With one clip per life, the clip follows the lives lost so far: with 3 lives
                    // the first skull plays clip 0 and the second plays clip 1. Otherwise a random
                    // clip plays.
                    if (_badPickSounds.Length == _livesInitial)
                    {
                        FCSoundClip clip = _badPickSounds[_livesInitial - livesRemaining];
                        if (FCSoundClip.IsValid(clip))
                        {
                            AudioPlayer.instance.PlaySoundEffect(clip, 0, 1, soundGroup: AudioPlayer.SoundGroup.Important);
                        }
                    }
                    else
                    {
                        AudioPlayer.instance.PlayRandomSoundEffect(_badPickSounds, 0, 1);
                    }
                }
                else if (FCSoundClip.IsValid(_badPick))
                {
                    AudioPlayer.instance.PlaySoundEffect(_badPick, 0, 1, soundGroup: AudioPlayer.SoundGroup.Important);
                }

                // RemoveOneLife, reached through ShowHiddenPrize below, relies on lives having
                // already been reduced here.
                --_lives;

                // A skull with a positive value still pays it.
                if (value > 0)
                {
                    SpewPoints((double)((double)value * (double)_currentTotalMultiplier),
                        0.2f,
                        chest._t,
                        new Vector3(0, 0f, -50f),
                        _totalCoinsCreditBalance,
                        0.5f,
                        false
                    );
                }

                break;
            }
            case ProgressivePick.PrizeType.Coins:
                SpewPoints((double)((double)value * (double)_currentTotalMultiplier),
                    0.2f,
                    chest._t,
                    new Vector3(0, 0f, -50f),
                    _totalCoinsCreditBalance,
                    0.5f,
                    false
                );
                // Good picks so far, before this one is counted, so the first coin pick uses step
                // 0.
                int stepIndex = Mathf.RoundToInt(_numberOfGoodChestsPicked);

                if (_useProgressivePickStep)
                {
                    RevealStep(stepIndex);
                }
                // The step's position is read even when steps are not revealed, because the prize
                // view flies there.
                revealStepPosition = _steps[stepIndex].transform.position;
                break;

            case ProgressivePick.PrizeType.Multiplier:
                // The balance is multiplied only when the prize also carries a positive coin
                // value, because the multiplication runs in the spew's done callback.
                if (value > 0)
                {
                    SpewPoints((double)((double)value * (double)_currentTotalMultiplier),
                        0.2f,
                        chest._t,
                        new Vector3(0, 0f, -50f),
                        _totalCoinsCreditBalance,
                        0.5f,
                        false,
                        () =>
                        {
                            // Adds balance × (multiplier − 1) one second after the spew, leaving
                            // the balance at balance × multiplier. For example, 1,000 with ×3 adds
                            // 2,000, giving 3,000.
                            _totalCoinsCreditBalance.AddCredits(
                                (double)_totalCoinsCreditBalance._actualCredits * prize._multiplier - (double)_totalCoinsCreditBalance._actualCredits,
                                false,
                                false,
                                CreditBalanceModel.Giver.SlotMachineWin,
                                string.Empty,
                                0d,
                                2f);
                        }
                    );
                }

                break;

            case ProgressivePick.PrizeType.Grail:
            {
                SpewPoints((double)((double)value * (double)_currentTotalMultiplier),
                    0.5f,
                    chest._t,
                    new Vector3(0, 0f, -50f),
                    _totalCoinsCreditBalance,
                    0.25f,
                    false
                );
                // A grail ends the round at once.
                advancedToNextRound = true;
                break;
            }
            case ProgressivePick.PrizeType.FreeSpins:
                break;

            case ProgressivePick.PrizeType.RevealAll:
            {
                // AddCoins also multiplies by the last bet, which the spews above do not.
                AddCoins((double)((double)value * (double)_currentTotalMultiplier));
                _trackingVal2++;
                // Show all chests
                if (_currentRound + 1 >= _model._numberOfRounds)
                {
                    _jackpotPrizeTransform = _chestPositions[chest._index];
                }

                // Only coin and diamond prizes not yet won are opened here; the others stay for
                // ShowAllPrizesCor at round end.
                for (int i = 0; i < _chests.Count; ++i)
                {
                    ProgressivePick.PickChestPrize chestPrize = _currentRoundPrizes[i];
                    ProgressivePickChest c = _chests[i];

                    // Slot i normally shows on chest i, but the tapped chest already shows slot
                    // prizeIndex, so slot chest._index moves to chest prizeIndex. Tapping chest 2
                    // and drawing slot 5, for example, puts slot 2's prize on chest 5.
                    if (!chestPrize._isGiven && (chestPrize._type == ProgressivePick.PrizeType.Coins || chestPrize._type == ProgressivePick.PrizeType.Diamonds))
                    {
                        chestPrize._isGiven = true;
                        // Coin chests
                        if (i == chest._index)
                        {
                            // Chest was clicked
                            c = _chests[prizeIndex];
                        }

                        c._clickedByUser = true;
                        c.Hide();

                        // Coin prizes here are spewed at their raw amount, without the round
                        // multiplier; diamond prizes spew tournament points instead.
                        if (chestPrize._type == ProgressivePick.PrizeType.Coins)
                            SpewPoints(
                                chestPrize._amount,
                                0.2f,
                                c._t,
                                Vector3.zero,
                                _totalCoinsCreditBalance,
                                0.25f);
                        else
                        {
                            SpewManager.instance.SpewTournamentPoints(chestPrize._amount, 0.7f, c._t, null, null, null, 0f, false, string.Empty);
                        }

                        ShowHiddenPrize(chestPrize, c._index, false);
                    }
                }
                advancedToNextRound = true;
                break;
            }
        }

        // Every prize that is not a skull counts as a good pick, including free spins.
        if (prize._type != ProgressivePick.PrizeType.Skull)
        {
            // Multi-round games cycle the clips: with 4 clips, the fifth good pick plays clip 0
            // again.
            if (_model._numberOfRounds != 1)
            {
                if (_goodPickSounds.Length != 0)
                {
                    AudioPlayer.instance.PlaySoundEffect(_goodPickSounds[Mathf.RoundToInt(_numberOfGoodChestsPicked) % _goodPickSounds.Length], 0, 1, soundGroup: AudioPlayer.SoundGroup.Important);
                }
            }
            else if (_goodPickSounds.Length != 0 && _goodPickSounds.Length == 5)
            {
                // Single-round games with exactly five clips map the pick number to a clip: picks
                // 1–3 play clip 0, 4–5 clip 1, 6–7 clip 2, 8 clip 3 and 9 clip 4. Later picks fall
                // back to clip 0.
                int pickNumor = Mathf.RoundToInt(_numberOfGoodChestsPicked) + 1;
                int audioIndex = 0;
                switch (pickNumor)
                {
                    case 1: audioIndex = 0; break;
                    case 2: audioIndex = 0; break;
                    case 3: audioIndex = 0; break;
                    case 4: audioIndex = 1; break;
                    case 5: audioIndex = 1; break;
                    case 6: audioIndex = 2; break;
                    case 7: audioIndex = 2; break;
                    case 8: audioIndex = 3; break;
                    case 9: audioIndex = 4; break;
                }
                FCSoundClip clip = _goodPickSounds[audioIndex];
                if (FCSoundClip.IsValid(clip))
                {
                    AudioPlayer.instance.PlaySoundEffect(clip, 0, 1, soundGroup: AudioPlayer.SoundGroup.Important);
                }
            }
            else if (FCSoundClip.IsValid(_goodPick))
            {
                AudioPlayer.instance.PlaySoundEffect(_goodPick, 0, 1, soundGroup: AudioPlayer.SoundGroup.Important);
            }
            // Counted after the switch, so the switch code and the sounds see the count from
            // before this pick.
            ++_numberOfGoodChestsPicked;
        }

        chest._clickedByUser = true;
        chest.Hide();

        // Shown at the tapped chest's position, even though the prize came from another slot.
        ShowHiddenPrize(prize, chest._index, false, stepPosition: revealStepPosition);

        // If we picked enough chests, go to the next screen

        int idx = (int)currentRound;
        // A pick limit of -1 means no limit. Otherwise reaching the limit ends the round, read for
        // the round before it advances.
        if (_model._roundSettings[idx]._picks != -1 && _chestsNumberPicked >= _model._roundSettings[idx]._picks)
        {
            advancedToNextRound = true;
        }

        // A good-pick target of -1 disables the check. Good picks count over the whole game, and
        // meeting the target exactly ends the round and starts the jackpot sequence.
        if (_model._roundSettings[idx]._goodpicks != -1)
        {
            if ((_numberOfGoodChestsPicked == _model._roundSettings[idx]._goodpicks) || _debugWinGame)
            {
                advancedToNextRound = true;

                PlayJackpotAnimation(_jackpotTextString);
            }
        }

        if (OnChestPick != null)
        {
            OnChestPick(this, chest, prize, value);
        }

        // Incremented before CheckCompletion, so passing the last round counts as a win.
        if (advancedToNextRound)
        {
            _currentRound++;
        }

        CheckCompletion();

        // When the game has just ended, no next round starts.
        if (_endingGame || _playingEndGameCountUp)
        {
            advancedToNextRound = false;
        }

        if (advancedToNextRound)
        {
            // Start next round
            StartNextRound();
        }

        return true;
    }

#region Progressive Pick Step 

    /// <summary>
    /// Runs in Awake so that steps appear only as coin picks reveal them.
    /// </summary>
    void HideAllSteps()
    {
        foreach (GameObject step in _steps)
        {
            step.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the step at index and ignores out-of-range indexes. A step with a custom show effect
    /// plays it; any other step flies in from (0, -700, 0) in world space over one second and then
    /// bursts particles at its real position.
    /// </summary>
    void RevealStep(int index)
    {
        if ((index < 0) || (index >= _steps.Length))
        {
            return;
        }

        _steps[index].SetActive(true);

        bool hasCustomShowFx = false;

        ProgressivePickStep step = _steps[index].GetComponent<ProgressivePickStep>();

        if ((step != null)
            && (step._customShowFx != null))
        {
            step.PlayShow();
            hasCustomShowFx = true;
        }

        if (!hasCustomShowFx)
        {
            _steps[index].transform
                .DOMove(new Vector3(0, -700, 0), 1)
                .From()
                .SetEase(Ease.OutCirc)
                .OnComplete(() =>
                {
                    if (index < _steps.Length)
                    {
                        ProgressivePickStep s = _steps[index].GetComponent<ProgressivePickStep>();
                        if (s != null)
                        {
                            _onStepRevalFx.transform.position = s._realPosition.position;
                            _onStepRevalFx.Emit(70);
                        }
                    }
                });
        }
    }

#endregion

    #region Multiplier View

    /// <summary>
    /// Returns the next multiplier view, or null once the views run out. The counter advances in
    /// both cases.
    /// </summary>
    Transform GetNextMultiplierView()
    {
        int idx = _multiplierCounter++;
        if (idx >= 0 && idx < _multiplierViews.Length)
        {
            return _multiplierViews[idx];
        }
        return null;
    }

    /// <summary>
    /// Sets the sprite on the view that the next GetNextMultiplierView call will return.
    /// </summary>
    public void SetCurrentMultiplierView(Sprite sprite)
    {
        if (_multiplierCounter >= 0 && _multiplierCounter < _multiplierViews.Length)
        {
            _multiplierViews[_multiplierCounter].GetComponent<UnityEngine.SpriteRenderer>().sprite = sprite;
        }
    }

    #endregion

    #region Lives

    /// <summary>
    /// Picks the view for the life just lost, so it must run after _lives is decremented. With 3
    /// initial lives and 2 left, the index is 3 − 2 − 1 = 0.
    /// </summary>
    Transform RemoveOneLife()
    {
        int idx = _livesInitial - Mathf.RoundToInt(_lives) - 1;
        if (idx >= 0 && idx < _livesViews.Length)
        {
            Transform lifeView = _livesViews[idx];

            if (_scaleLivesViews)
            {
                lifeView.gameObject.SetActive(true);
                HOTween.From(lifeView, 0.5f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Delay(1.5f));
            }
            return lifeView;
        }
        return null;
    }

    /// <summary>
    /// After the delay, shows every prize not yet given, greyed out, on the unopened chests in
    /// order. The n-th ungiven slot goes to the n-th unclicked chest, so a prize and its chest need
    /// not share an index.
    /// </summary>
    IEnumerator ShowAllPrizesCor(float delay)
    {
        yield return new WaitForSeconds(delay);

        Queue<int> unopenedChests = new Queue<int>();

        for (int i = 0; i < _chests.Count; ++i)
        {
            if (!_chests[i]._clickedByUser)
            {
                unopenedChests.Enqueue(i);
            }
        }

        for (int i = 0; i < _chests.Count; ++i)
        {
            ProgressivePick.PickChestPrize prize = _currentRoundPrizes[i];
            if (!prize._isGiven)
            {
                int unopenedChestIndex = unopenedChests.Dequeue();
                ProgressivePickChest chest = _chests[unopenedChestIndex];

                ShowHiddenPrize(prize, unopenedChestIndex, true);
                chest.Hide();
            }
        }
    }

    /// <summary>
    /// Creates a prize view at the position for index, either greyed (the round-end reveal) or
    /// live. Live views also drive the step, life and multiplier animations and the multiplier
    /// voice line.
    /// </summary>
    void ShowHiddenPrize(ProgressivePick.PickChestPrize prize, int index, bool gray, Vector3 stepPosition = new Vector3())
    {
        ProgressivePickPrize prizeInstance = Instantiate(_prizePrefab);

        {
            // In tournament mode, coin sprites become diamond sprites at 0.65 scale.
            if (TournamentDataManager.instance.GuamStyleTournamentPoints())
            {
                foreach (ProgressivePickPrize.PrizeEntry prizew in prizeInstance._prizes)
                {
                    if (prizew._type == ProgressivePick.PrizeType.Coins)
                    {
                        prizew._prizeSprite.sprite = TournamentDataManager.instance.GetDiamondSprite(true);

                        prizew._prizeSprite.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
                    }

                    if (prizew._extraTournamentSwap != null)
                    {
                        prizew._extraTournamentSwap.sprite = TournamentDataManager.instance.GetDiamondSprite(true);

                        prizew._extraTournamentSwap.transform.localScale = new Vector3(0.65f, 0.65f, 1f);
                    }
                }
            }
        }

        // Parented to the position's parent, so destroying a chest placed under that position
        // leaves the prize view in place.
        prizeInstance.transform.SetParent(_chestPositions[index].parent);
        prizeInstance.transform.position = _chestPositions[index].position;
        prizeInstance.Show(prize, gray);

        if (gray)
        {
            // Greyed prizes have their multiplier animations switched off, including those on
            // inactive children.
            foreach (ProgressivePickMultiplierAnimation multiplierAnimation
                in prizeInstance.GetComponentsInChildren<ProgressivePickMultiplierAnimation>(true))
            {
                multiplierAnimation.enabled = false;
            }
        }

        _prizeViews.Add(prizeInstance);

        if (!gray)
        {
            if (prize._type == ProgressivePick.PrizeType.Coins)
            {
                // Good picks were already counted for this pick, so subtracting one gives the step
                // that RevealStep just used.
                int stepIndex = Mathf.RoundToInt(_numberOfGoodChestsPicked) - 1;

                prizeInstance.AnimateStep(stepPosition, this, stepIndex);
            }

            if (prize._type == ProgressivePick.PrizeType.Skull)
            {
                Transform lifeView = RemoveOneLife();
                if (lifeView != null)
                {
                    prizeInstance.AnimateSkull(lifeView.position);
                }
            }
            if (prize._type == ProgressivePick.PrizeType.Multiplier)
            {
                Transform multiplierView = GetNextMultiplierView();
                if (multiplierView != null)
                {
                    // The fly-to animation used for skulls also carries the multiplier to its
                    // view.
                    prizeInstance.AnimateSkull(multiplierView.position);
                    multiplierView.gameObject.SetActive(true);
                    HOTween.From(
                        multiplierView, 0.5f,
                        new TweenParms()
                            .Prop("localScale", new Vector3(0, 0, 0))
                            .Delay(1.5f));
                    TextBoxProxy mText = multiplierView.GetComponentInChildren<TextBoxProxy>();
                    if (mText != null)
                    {
                        mText.text = "x" + prize._multiplier;
                    }
                }

                AudioVoPack _audioGlobalVo = AudioPlayer.instance._globalVo;
                if (_audioGlobalVo != null)
                {
                    FCSoundClip voClip = null;
                    // Voice lines exist only for ×2, ×3 and ×5; any other value logs an error and
                    // plays nothing.
                    if (prize._multiplier == 2)
                    {
                        voClip = _audioGlobalVo._twoTimes;
                    }
                    else if (prize._multiplier == 3)
                    {
                        voClip = _audioGlobalVo._threeTimes;
                    }
                    else if (prize._multiplier == 5)
                    {
                        voClip = _audioGlobalVo._fiveTimes;
                    }
                    else
                    {
                        Debug.LogError("Couldn't find VO for multiplier: " + prize._multiplier);
                    }
                    if ((voClip != null) && (voClip._audioClip != null))
                    {
                        AudioPlayer.instance.PlaySoundEffect(voClip, 0, 1, soundGroup: AudioPlayer.SoundGroup.Important);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Destroys every shown prize view and empties the list.
    /// </summary>
    void HideAllPrizes()
    {
        foreach (ProgressivePickPrize prize in _prizeViews)
        {
            Destroy(prize.gameObject);
        }

        _prizeViews.Clear();
    }

    #endregion

    #endregion

    //
    // Banners
    //

    #region Banners

    public void PlayJackpotAnimation(string text)
    {
        // The flag is set before the coroutine starts, so CheckCompletion, run later in the same
        // tap, already sees it.
        _playingJackpotAnimation = true;
        StartCoroutine(PlayJackpotAnimationCor(text));
    }

    /// <summary>
    /// Hides the steps and lights the step VFX for the good-pick count. After _jackpotDelay it
    /// plays the effects, the idle Spine animations and the jackpot sound. It finishes either with
    /// the banner, whose close leads to OutroCor, or with the label and a coin spew.
    /// </summary>
    IEnumerator PlayJackpotAnimationCor(string text)
    {
        for (int i = 0, n = _steps.Length; i < n; ++i)
        {
            ProgressivePickStep step = _steps[i].GetComponent<ProgressivePickStep>();
            if (step != null)
            {
                step.Hide(0.3f);
            }
        }

        if (_stepVfx != null)
        {
            yield return new WaitForSeconds(1f);
            // Indexed by the good-pick count, which after the winning pick is one past the last
            // step index used.
            _stepVfx._stepVfx[Mathf.RoundToInt(_numberOfGoodChestsPicked)].SetActive(true);
        }

        yield return new WaitForSeconds(_jackpotDelay);

        if (OnJackpotStart != null)
        {
            OnJackpotStart();
        }

        if (_completeFx != null)
        {
            _completeFx.gameObject.SetActive(true);
            _completeFx.Play();
        }
        if (_completeFxGO != null)
        {
            _completeFxGO.SetActive(true);
        }

        // play Spine animations
        if (_jackpotSpineAnims != null && _jackpotSpineAnims.Length > 0)
        {
            for (int i = 0, n = _jackpotSpineAnims.Length; i < n; ++i)
            {
                // The idle-name array must be at least as long as the Spine array.
                if (_jackpotSpineIdleAnims[i].IsNotEmpty())
                {
                    _jackpotSpineAnims[i].state.AddAnimation(0, _jackpotSpineIdleAnims[i], true, 0);
                }
            }
        }

        if (FCSoundClip.IsValid(_jackpotSound))
        {
            AudioPlayer.instance.PlaySoundEffect(_jackpotSound, 0, 1, (source) => { _jackpotSoundAudioSource = source; }, soundGroup: AudioPlayer.SoundGroup.Important);
        }

        if (_jackpotSpineBanner != null)
        {
            yield return new WaitForSeconds(_jackpotBannerDelay);
            _jackpotSpineBanner.Show(_totalWinnings);

            // Closing the banner plays the hide animations, fades the jackpot sound and starts the
            // outro, which then ends the game.
            _jackpotSpineBanner._onClose += () =>
            {
                for (int i = 0, n = _jackpotSpineAnims.Length; i < n; ++i)
                {
                    _jackpotSpineAnims[i].state.SetAnimation(0, _jackpotSpineHideAnims[i], false);
                }

                if (_jackpotSoundAudioSource != null && _jackpotSoundAudioSource.isPlaying)
                {
                    AudioPlayer.instance.FadeAudioSource(_jackpotSoundAudioSource, 0.2f, 0);
                }

                StartCoroutine(OutroCor(_jackpotOutroDelay));
            };
        }
        else if (_jackpotLabel != null)
        {
            _jackpotLabel.gameObject.SetActive(true);

            if (_jackpotLabelTextProxy != null)
            {
                _jackpotLabelTextProxy.text = text;
            }

            // The label is made invisible at zero scale and only grows once the coins have
            // started.
            _jackpotLabel.localScale = new Vector3(0, 0, 0);

            yield return new WaitForSeconds(2f);

            if (_jackpotCoinsStart == null)
            {
                GameObject start = new GameObject();
                _jackpotCoinsStart = start.transform;
                _jackpotCoinsStart.parent = _t;

                // Coins start at the last-round reveal-all chest if one was recorded, otherwise at
                // a fixed world point.
                if (_jackpotPrizeTransform != null)
                {
                    _jackpotCoinsStart.position = _jackpotPrizeTransform.position;
                }
                else
                {
                    _jackpotCoinsStart.position = new Vector3(512, 368, -5);
                }
            }

            if (_jackpotCoinsStart != null)
            {
                // In tournament mode no coins are spewed here.
                if (!TournamentDataManager.instance.GuamStyleTournamentPoints())
                {
                    SpewManager.instance.SpewCoinsLoop(
                    3f, _jackpotCoinsStart, Vector3.zero, _totalCoinsCreditBalance, default(Vector3), 0, false, true, string.Empty, false);
                }
            }

            DG.Tweening.Sequence seq = DOTween.Sequence();
            seq.Append(_jackpotLabel.DOScale(Vector3.one, 0.4f).SetEase(Ease.OutBack));
            seq.Play();

            yield return seq.WaitForCompletion();

            yield return new WaitForSeconds(2f);

            // Shrinks the label away after it has been on screen for two seconds.
            HOTween.To(_jackpotLabel, 0.3f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.Linear));
        }
    }

    /// <summary>
    /// Shows the normal-win banner two seconds after the game is lost. Closing the banner runs
    /// OutroCor with no delay, and OutroCor ends the game.
    /// </summary>
    IEnumerator PlayNormalEndCountUpCor()
    {
        yield return new WaitForSeconds(2f);

        _normalWinSpineBanner.Show(_totalWinnings);
        _normalWinSpineBanner._onClose += () =>
        {
            StartCoroutine(OutroCor(0f));
        };
    }

    /// <summary>
    /// Credits coins scaled by the slot machine's last bet: 5 with a bet of 100 credits 500. In
    /// tournament mode the amount carries the sprite pretext.
    /// </summary>
    private void AddCoins(double coins)
    {
        string creditsPretext = TournamentDataManager.instance.GuamStyleTournamentPoints() ? "<sprite=0>" : string.Empty;
        _totalCoinsCreditBalance.AddCredits(
            coins * (double)SlotMachine.instance._model._lastBetAmount, true, false,
            CreditBalanceModel.Giver.SlotMachineWin, creditsPretext, 0d, 0f);
    }

    #endregion

    #region UI in sides

    /// <summary>
    /// Shows text in the middle label at full scale, then squashes it to zero width after three
    /// seconds and hides it.
    /// </summary>
    public void ShowMiddleText(string text)
    {
        if (_levelText == null)
        {
            return;
        }

        if (_middleLabelTweener1 != null)
        {
            // Completing a tween runs its hide callback at once, which is why the label is
            // reactivated below.
            _middleLabelTweener1.Complete();
            _middleLabelTweener1 = null;
        }

        if (_middleLabelTweener2 != null)
        {
            _middleLabelTweener2.Complete();
            _middleLabelTweener2 = null;
        }

        _levelText.gameObject.SetActive(true);

        _levelTextProxy.text = text;

        _levelTextProxy.color = Color.white;

        _levelText.localScale = new Vector3(1f, 1f, 1f);

        _middleLabelTweener1 = _levelText
            .DOScale(new Vector3(1f, 1f, 1f), 0.35f)
            .SetDelay(1f)
            .SetEase(Ease.OutBack);

        _middleLabelTweener2 = _levelText
            .DOScale(new Vector3(0f, 1f, 1f), 0.2f)
            .SetDelay(3)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                _levelText.gameObject.SetActive(false);
            });
    }

    /// <summary>
    /// Round 0 shows as 1, so a format of "Level #" becomes "Level 1".
    /// </summary>
    void AnimateLevelUpLabel()
    {
        ShowMiddleText(_levelTextString.Replace("#", (_currentRound + 1).ToString()));
    }

    #endregion

    #region Instructions

    /// <summary>
    /// Shows the instructions screen. The first round starts directly instead when the prefab is
    /// missing, cannot be instantiated, or has a different number of prize views from the
    /// configured prizes.
    /// </summary>
    void ShowInstructions()
    {
        if (_instructionsPrefab == null)
        {
            StartNewRound();
            return;
        }

        _instructions = Instantiate(_instructionsPrefab);

        if (_instructions == null)
        {
            StartNewRound();
            return;
        }

        if (_instructions._prizeViews.Length != _instructionsPrizes.Length)
        {
            Destroy(_instructions.gameObject);
            StartNewRound();
            return;
        }

        _instructions.transform.parent = transform;

        _instructions.OnClose += InstructionsOnClose;

        _instructions._title.text = _instructionsTitle;
        _instructions._description.text = _instructionsDescription;

        for (int i = 0; i < _instructions._prizeViews.Length; ++i)
        {
            _instructions._prizeViews[i]._name.text = _instructionsPrizes[i]._name;
            _instructions._prizeViews[i]._description.text = _instructionsPrizes[i]._description;
        }
    }
#endregion Instructions

    /// <summary>
    /// The first round starts only once the instructions close.
    /// </summary>
    void InstructionsOnClose(ProgressivePickInstructions instructions)
    {
        StartNewRound();
    }

    #region Human testing

    /// <summary>
    /// Makes the next pick in a round with a good-pick target win that round.
    /// </summary>
    public void DebugButtonOnClick()
    {
        _debugWinGame = true;
    }

    #endregion

    /// <summary>
    /// Only defers to the base class.
    /// </summary>
    protected override bool Advance()
    {
        return base.Advance();
    }
}
