/*
 * Drives the visual side of a slot bonus mechanic: a hero character picked by symbol, dancing
 * extras during big wins, bonus-credit bubbles and progress symbols that fly to a balance or a
 * progress bar, and effects for single-reel respins. Awake caches the slot machine singletons and
 * mechanic models, subscribes to their events, lays out the reels, builds the dancing extras and
 * fills three object pools; OnDestroy unsubscribes and restores the reel layout. After the reels
 * stop, OnReelsStopBlocking reads the spin's per-position mechanic data, launches projectiles, and
 * waits long enough for them to land. Hero changes go through MonkeyOnSelect and
 * ShowSelectNewHero, which either open a selection prefab now or set _willShowMonkeySelectTrigger
 * to defer it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;

public class SuperMonkeyBonusTriggerView : MonoBehaviour
{
    [System.Serializable]
    public class Monkey
    {
        public SymbolValue _symbolValue;
        public string _name;
        public HeroMonkeyController _monkeyPrefab;
        public Transform _dancingMonkey;
    }

    [HeaderAttribute("Reel Position")]
    
    public Vector3 _reelsOffset;
    public Vector3 _reelsScale;

    public Vector3 _reelsPositionTournament;
    public Vector3 _reelsScaleTournament;

    public ReelAnimator _reelsAnimator;
    /// <summary>
    /// Holds the instantiated copy of the _reelsAnimator prefab made in SetupReels, not the prefab
    /// itself; ResetReels destroys it.
    /// </summary>
    public ReelAnimator _reelAnimator {get;set;}

    [HeaderAttribute("Social Config")]
    public float _fruitContributeChance;
    public float _fruitContributeAmount;
    public CreditBalance _bonusPointsCreditBalance;

    public ProgressBarWithGameObjects _bonusProgressBar;
    public Animator             _bonusProgressBarAnimator;
    public TextBoxProxy         _bananaBoardText;
    /// <summary>
    /// Default label for the board text, with a line break between the two words.
    /// </summary>
    public const string         DEFAULT_BANANA_BOARD_TEXT = "BONUS\nPROGRESS";

    // Prefabs
    public GameObject _bubblePrefab;
    public GameObject _bubblePopPrefab;
    public TextBoxProxy _winTextPrefab;

    // Projectiles
    public Projectiles _spewBonusPoints;
    public Projectiles _spewBonusCredits;

    // Targets
    public Transform _spewBonusCreditsTarget;
    public Transform _spewBonusPointsTarget;

    // Sounds
    public FCSoundClip _bubbleSound;
    public FCSoundClip _bananaSymbolSound;
    public GameObject _bananasToolTip;
    public Transform _bonusReadyToolTip;
    public Transform _bonusSkipToolTip;
    public Transform _bonusReadyToolTipRoot;
    public FCSoundClip _countUpSound;
    public FCSoundClip _projectileLandSound;
    public FCSoundClip _respinStartVO;
    public FCSoundClip _respinAnticipation;

    [HeaderAttribute("Monkeys")]
    public Transform _monkeyRoot;
    public CanvasGroup _changeText;
    public Monkey[] _monkeys;
    public Transform[] _dancingMonkeys;
    public Transform _dancingMonkeysRoot;
    public Transform _dancingMonkeyPool;
    public CanvasGroup _rootCanvasGroup;

    public RespinSymbolSelection _selectionPrefab;

    [HeaderAttribute("End Of Respin Config")]
    public float _delayBetweenBubblePops;
    public float _bubbleAnimTime;
    public float _beforePaylinesDelay;

    [HeaderAttribute("Single Reel Respin Config")]
    public float _respinAnimDelay;
    public float _middleReelExtraDelay;
    public float _farReelsExtraDelay;
    public GameObject _respinLeavesFallingVfx;
    public GameObject _respinBallHitVfx;
    public GameObject _respinReelOutlineVfx;
    public float _respinOutlineFadeTime;
    /// <summary>
    /// Outline effect for the reel currently respinning; created in PlayRespinAnimation and faded
    /// out and destroyed in OnReelsStopped.
    /// </summary>
    private GameObject _activeRespinOutline;
    private MeshRenderer _activeRespinOutineMR;

    /// <summary>
    /// Wait in seconds before progress-symbol projectiles are emitted; also part of the wait in
    /// OnReelsStopBlocking.
    /// </summary>
    public float       _bannanaDelay = 2f;

    public System.Action OnBonusTrigger;
    public System.Action OnFruitTrigger;

    public static SuperMonkeyBonusTriggerView instance;

    /// <summary>
    /// True from the moment ShowDancingMonkeys runs until the hide tween finishes, so a show call
    /// made during the slide-down returns early.
    /// </summary>
    private bool _monkeysShown = false;
    private Vector3 _dmStartPos;
    private Vector3 _originalScale;
    private List<Transform> _instantiatedDancingMonkeys = new List<Transform>();
    /// <summary>
    /// Index into both _monkeys and _instantiatedDancingMonkeys; both lists share order because
    /// SetUpDancingMonkeys builds one clone per _monkeys entry in sequence.
    /// </summary>
    private int _playerMonkeyId = 0;
    public SuperMonkeyBonusTrigger _model { get; private set; }
    public bool _showingHeroSelect { get; private set; }
    public bool _willShowMonkeySelectTrigger { get; set; }

    private SlotMachine _sm;
    private BigWinText _bigWin;
    private ReelSpinManager _rsm;
    private CustomAllSymbolTypeReplace _symbolReplace;
    private CustomRespins _respins;
    private CustomBonusPoints   _bonusPoints;

    private FakeSocialSlotsParty _party;
    private HeroMonkeyController _monkey;
    private Coroutine _changeTextCor;
    /// <summary>
    /// Lets a hero change go ahead even when a bonus game is pending; ShowChangeTextCor sets it and
    /// each spin start clears it.
    /// </summary>
    private bool _forceAllowHeroChange = false;

    private ObjectPool<Transform>   _bubblePool;
    private ObjectPool<Transform>   _bubblePopPool;
    private ObjectPool<TextBoxProxy> _winTextPool;

    private SlotMachineToolTip      _createdBonusReadyToolTip;
    private SlotMachineToolTip      _createdBonusSkipToolTip;

    private AudioSource             _countUpSource;

    private void Awake()
    {
        // The static instance is set before anything else so other code can reach this view during
        // the rest of startup.
        instance = this;
        _sm = SlotMachine.instance;
        _bigWin = Core.Get<BigWinText>();
        _rsm = ReelSpinManager.instance;

        _model = _sm._model.GetCustomMechanics<SuperMonkeyBonusTrigger>();
        _symbolReplace = _sm._model.GetCustomMechanics<CustomAllSymbolTypeReplace>();
        _respins = _sm._model.GetCustomMechanics<CustomRespins>();
        _party = GetComponent<FakeSocialSlotsParty>();

        _bonusPoints                = _sm._model.GetCustomMechanics<CustomBonusPoints>();
        // Seeds the displayed bonus balance with the credits already held by the mechanic model.
        _bonusPointsCreditBalance.AddStartCredits(_model._cbp._credits);

        _sm.OnBeforeShowPaylineResults += OnBeforePaylines;
        _sm.OnSpinStart += OnSpinStart;
        _sm.OnEndMinigame += OnBonusEnd;
        // OnDisable is also hooked to the slot machine's pre-disable event, so the banners are
        // restored before the machine goes inactive.
        _sm.OnBeforeDisable += OnDisable;
        _rsm.PlaySingleReelRespinAnimation += PlayRespinAnimation;

        _bigWin.OnStart += OnBigWinStart;
        _bigWin.OnHide += OnBigWinHide;

        SetupReels();
        // _dmStartPos must be captured before SetUpDancingMonkeys, because that method calls
        // HideDancingMonkeys, which tweens relative to this position.
        _dmStartPos = _dancingMonkeysRoot.position;
        _rootCanvasGroup.alpha = 0;

        _model._onGiveIdleSocialPoints += GiveSocialPoints;
        _party.OnStartBonusGameWhileIdle += _model.OnTriggeredBonusGame;

        SetUpDancingMonkeys();

        // setup object pools
        GameObject goPool       = new GameObject("pool");
        Transform 	tmPool      = goPool.transform;
        tmPool.SetParent(transform);

        _bubblePool             = new ObjectPool<Transform>(tmPool, null);
        _winTextPool            = new ObjectPool<TextBoxProxy>(tmPool, null);
        _bubblePopPool          = new ObjectPool<Transform>(tmPool, null);

        // Each pool is pre-filled with ten instances; more are requested through GetFromPool when
        // a spin shows more symbols.
        _bubblePool             .CreatePool(_bubblePrefab.transform, 10);
        _bubblePopPool          .CreatePool(_bubblePopPrefab.transform, 10);
        _winTextPool            .CreatePool(_winTextPrefab, 10);

        _changeText.alpha = 0;
    }

    private void Start()
    {
        // Syncs the progress bar to the model's static point count with no sound and a reset, so
        // the bar matches saved progress before any spin.
        _bonusProgressBar.UpdateViewInstant(SuperMonkeyBonusTrigger._currentPoints, false, true);
    }

    private void OnDestroy()
    {
        _sm.OnBeforeDisable -= OnDisable;
        _sm.OnBeforeShowPaylineResults -= OnBeforePaylines;
        _sm.OnSpinStart -= OnSpinStart;
        _sm.OnEndMinigame -= OnBonusEnd;
        _rsm.PlaySingleReelRespinAnimation -= PlayRespinAnimation;

        _bigWin.OnStart -= OnBigWinStart;
        _bigWin.OnHide -= OnBigWinHide;

        _model._onGiveIdleSocialPoints -= GiveSocialPoints;

        // Restores the reel holder scale and position that SetupReels changed.
        ResetReels();
    }

    void OnBonusEnd(MiniGameBase bonus, TreasurePrize prize, bool showCongrats)
    {
        // After a bonus game the displayed balance is cleared and the bar re-synced to the model's
        // current points without animation.
        _bonusPointsCreditBalance.Reset();
        _bonusProgressBar.UpdateViewInstant(SuperMonkeyBonusTrigger._currentPoints, false, true);
    }

    private void OnDisable()
    {
        _party.HideLeftRightBanners(false);
    }

    private void OnEnable()
    {
        _party.HideLeftRightBanners(true);
    }

    void SetupReels()
    {
        // The reel animator prefab is optional; when present a copy is parented next to the reels
        // holder and initialised.
        if(_reelsAnimator != null)
        {
            Transform t             = FCUtils.InstantiateAsChild(_reelsAnimator.transform, _sm._reelsHolder.parent);
            _reelAnimator           = t.GetComponent<ReelAnimator>();
            _reelAnimator.SetUpAnimator();
        }

        // The original scale is stored first so ResetReels can restore it whatever layout is
        // applied below.
        _originalScale          = _sm._reelsHolder.localScale;
        // Tournament layout is used when a tournament is running or when the timed quest manager
        // exists and has active quests.
        bool isTourney          = TournamentDataManager.instance.TournamentActive() || (TimedEventQuestsManager.instance != null && TimedEventQuestsManager.instance.HasActiveQuests());

        if(isTourney)
        {
            _sm._reelsHolder.localScale     = _reelsScaleTournament;
            _sm._reelsHolder.localPosition  = _reelsPositionTournament;
        }
        else
        {
            _sm._reelsHolder.localScale     = _reelsScale;
            // Moves the reels by the configured offset with zero duration, so the shift is
            // immediate.
            _sm.MoveReels(_reelsOffset, 0, Ease.Linear);

            // Only the normal layout listens for a tournament starting, so the view can switch to
            // the tournament scale and position mid-session.
            TournamentDataManager.instance.TournamentStarted += OnTournamentStarted;
        }
    }

    private void OnTournamentStarted(Tournament tourney)
    {
        _sm._reelsHolder.localScale     = _reelsScaleTournament;
        _sm._reelsHolder.localPosition  = _reelsPositionTournament;
    }

    void ResetReels()
    {
        // Unsubscribed unconditionally; removing a handler that was never added has no effect on a
        // C# event.
        TournamentDataManager.instance.TournamentStarted -= OnTournamentStarted;
        if(_sm != null && _reelAnimator != null)
        {
            Destroy(_reelAnimator.gameObject);
        }

        _sm._reelsHolder.localScale = _originalScale;
        // Moves the reels back to a zero offset instantly.
        _sm.MoveReels(Vector3.zero, 0, Ease.Linear, false);
    }

    public void SetSelection(SymbolValue sv)
    {
        // Picks the first entry whose symbol value matches; if none matches, no hero is created
        // and the previous player id stays.
        for (int i = 0; i < _monkeys.Length; i++)
        {
            Monkey monkey = _monkeys[i];
            if (monkey._symbolValue == sv)
            {
                _playerMonkeyId = i;
                CreateHero(monkey);
                break;
            }
        }
    }

    public HeroMonkeyController GetMonkeyController()
    {
        return _monkey;
    }

    public int GetPlayerId()
    {
        return _playerMonkeyId;
    }

    void OnSpinStart()
    {
        // A new spin cancels any hero-change permission granted by the change text.
        _forceAllowHeroChange = false;
    }

    private void GiveSocialPoints(int playerId, int points, bool triggeredBonus, bool skipBonus)
    {
        _party.OnBonusTrigger(this, playerId, triggeredBonus, points, _bananaBoardText, skipBonus);            
    }

    public void OnReelsStopped()
    {
        PlayMonkeyMechanicsRelatedAnimations();

        if (_activeRespinOutline != null)
        {
            // Fades the respin outline from full to zero opacity over _respinOutlineFadeTime, then
            // destroys it and clears both references so the next respin starts fresh. The value is
            // written to sharedMaterial, so it applies to every renderer using that material.
            DOTween.To(() => 1f,
                            x =>
                            {
                                _activeRespinOutineMR.sharedMaterial.SetFloat("_GlobalOpacity", x);
                            }
                            , 0f, _respinOutlineFadeTime).OnComplete(() =>
                            {
                                Destroy(_activeRespinOutline);
                                _activeRespinOutline = null;
                                _activeRespinOutineMR = null;
                            });
        }
    }

    public IEnumerator OnReelsStopBlocking ()
    {
        // Keys are per-spin indexes and values hold the board position and type of each bonus
        // progress symbol.
        Dictionary<int, CustomBonusProgressSymbol>  bonusProgressSymbols = null;

        _sm._model._currentSpinResultSummary.TryGetMechanicData("SMB_BONUS_POINTS_S", out bonusProgressSymbols);

        // With no bonus progress symbols this spin, the coroutine ends at once and adds no delay.
        if (bonusProgressSymbols == null || bonusProgressSymbols.Count == 0)
        {
            yield break;
        }

        bool containsBonusCreditSymbols     = LaunchBonusProjectiles(bonusProgressSymbols);

        // A bubble sound plays when any bonus-credit symbol landed, otherwise the progress-symbol
        // sound.
        AudioPlayer.instance.PlaySoundEffect(containsBonusCreditSymbols ? _bubbleSound : _bananaSymbolSound,
                                             0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        if(containsBonusCreditSymbols)
        {
            // Waits until the last bubble has popped and its projectile has had time to fly; e.g.
            // delay 0.5, anim 0.5, four symbols at 0.2 each gives 0.5 + 0.5 + 0.8 = 1.8 seconds.
            yield return new WaitForSeconds(_beforePaylinesDelay + _bubbleAnimTime + bonusProgressSymbols.Count * _delayBetweenBubblePops);
        }
        else
        {
            // Progress symbols all launch after _bannanaDelay, so the wait is that delay plus one
            // projectile lifetime.
            yield return new WaitForSeconds(_bannanaDelay + _spewBonusPoints._projectileParams._lifetime);
        }
        
        yield return null;
    }

    void OnBigWinStart(BigWinText.CustomBigWin.Message message)
    {
        // A big win plays the hero's celebration and slides in the other characters; OnBigWinHide
        // slides them back out.
        _monkey.PlayCelebration();
        ShowDancingMonkeys();
    }

    void OnBigWinHide()
    {
        HideDancingMonkeys();
    }

    /// <summary>
    /// Spawns one projectile per bonus symbol and returns whether any bonus-credit symbol was among
    /// them, which OnReelsStopBlocking uses to choose its wait time.
    /// </summary>
    bool LaunchBonusProjectiles (Dictionary<int, CustomBonusProgressSymbol> symbolPositions)
    {
        if (symbolPositions == null || symbolPositions.Count == 0)
        {
            return false;
        }

        bool containsBonusCreditSymbols = false;

        // Keys are copied into an array and sorted so symbols are processed in ascending key
        // order, which sets each bubble's stagger and each progress symbol's bar slot.
        int[] idx       = new int[symbolPositions.Count];
        int j = -1;
        foreach (KeyValuePair<int, CustomBonusProgressSymbol> kw in symbolPositions)
        {
            j++;
            idx[j] = kw.Key;
        }

        System.Array.Sort(idx);

        // Shared across both symbol types: once any symbol is processed it is true, which limits
        // the credit award and the progress sounds to one.
        bool firstBonusAward = false;
        for(int i = 0, iEnd = idx.Length; i < iEnd; i++)
        {

            CustomBonusProgressSymbol   pos         = symbolPositions[idx[i]];
            ReelSymbol                  sym         = ReelManagerView.instance.GetVisibleSymbol(pos._position);
            bool                        isBonusCreditsSymbol = pos._type == CustomBonusProgressSymbolType.BonusCredits;
            // Progress-symbol projectiles start 70 units above the symbol centre; bubbles start at
            // the centre.
            Vector3                     offset      = isBonusCreditsSymbol ? Vector3.zero : new Vector3(0, 70, 0);
            Vector3                     spawnPos    = sym.GetPosition() + offset;
            // Bubbles pop one after another, e.g. anim 0.5 and stagger 0.2 gives delays 0.5, 0.7,
            // 0.9 for i = 0, 1, 2; progress symbols all use _bannanaDelay.
            float                       delay       = isBonusCreditsSymbol ? _bubbleAnimTime + i * _delayBetweenBubblePops : _bannanaDelay;

            if (isBonusCreditsSymbol)
            {
                // The bubble stays over the symbol until its delay ends, which is also when its
                // projectile starts.
                Transform   bubble = _bubblePool.GetFromPool();
                bubble.transform.position = spawnPos;

                HelperMethods.CallAfterDelay(
                    ()=>
                    {
                        _bubblePool.ReturnToPool(bubble);
                    },
                    delay);

                containsBonusCreditSymbols = true;

                TextBoxProxy    textObj = _winTextPool.GetFromPool();

                // Displayed amount is the last bet times the per-reel points value, e.g. a bet of
                // 100 on a reel worth 5 shows 500.
                double          bonusPoints = _sm._model._lastBetAmount * _bonusPoints._pointsPerSymbol[pos._position._reel];

                // The win text appears 30 units below the symbol root and 20 units nearer the
                // camera, drifts up 30 units, and lives 1.5 seconds past the bubble delay.
                _sm._regularWinMessages.ShowWinAmount(text:            textObj,
                                                      amount:           bonusPoints,
                                                      spawnPosition:    sym._SymbolRoot.position + new Vector3(0f, -30f, -20f),
                                                      delta:            new Vector3(0f, 30f, 0f),
                                                      particleDestroyTime: 1.5f + delay);

                HelperMethods.CallAfterDelay(
                    ()=>
                    {
                        _winTextPool.ReturnToPool(textObj);
                    },
                    delay);
            }
            else
            {
                ReelSymbol  symbol = sym;
                // Progress symbols play their pre-stop payline animation, then are switched to a
                // static pose after the same payline animation time.
                symbol.PlaySymbolAnim(null, new PaylineController.PaylineAnimationState() { _phase = PaylineController.Phase.PreReelsStop }, SlotMachine._paylineAnimTime);

                DOVirtual.DelayedCall(SlotMachine._paylineAnimTime, () =>
                {
                    ReelSymbol2D s = symbol as ReelSymbol2D;
                    s._symbolAnimation.MakeStaticSpecial();
                });
            }

            CurvedProjectileAnimator    curvedEffect    = new CurvedProjectileAnimator();

            float                       curveRandom     = _spewBonusPoints._projectileParams.GetRandomCurveVariation();

            // ugly hack! using _position as the 'reel' variable if it's a banana symbol.
            int                         reel            = isBonusCreditsSymbol ? pos._position._reel : pos._position._position;

            // Symbols on reels above 1 get a negated curve, so projectiles from the right side arc
            // the mirror way of those from the left.
            curveRandom                 = reel > 1 ? -1f * curveRandom : curveRandom;

            curvedEffect.SetCurvePower(curveRandom);

            System.Action   OnHit = null;

            if (isBonusCreditsSymbol)
            {
                // Only one OnHit for bonus credits is built, while firstBonusAward is still false;
                // that one hit adds the spin's whole credit award.
                if(!firstBonusAward)
                {
                    double      playerCredits;
                    // The count-up runs for the stagger time of all symbols, e.g. four symbols at
                    // 0.2 gives 0.8 seconds.
                    float       totalTime   = symbolPositions.Count * _delayBetweenBubblePops;

                    _sm._model._currentSpinResultSummary.TryGetMechanicData("SMB_BONUS_CREDITS", out playerCredits);

                    OnHit                   = () =>
                                              {
                                                  AudioPlayer.instance.PlaySoundEffect(_projectileLandSound, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);
                                                  // The count-up sound source is captured when
                                                  // playback starts so it can be stopped when the
                                                  // count-up time ends.
                                                  AudioPlayer.instance.PlaySoundEffect(_countUpSound, 0f, 1f, source => { _countUpSource = source; },
                                                                                       null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

                                                  HelperMethods.CallAfterDelay(() => 
                                                    {
                                                        if(_countUpSource != null)
                                                        {
                                                            _countUpSource.Stop();
                                                            _countUpSource  = null;
                                                        }
                                                    },
                                                    totalTime);

                                                  _bonusPointsCreditBalance.AddCredits(playerCredits,
                                                                                       timeOverride: totalTime);
                                              };
                }

                firstBonusAward     = true;
            }
            else if(!isBonusCreditsSymbol)
            {
                // Progress-bar sounds play only for the first symbol processed this call; later
                // hits update silently.
                bool playSounds = !firstBonusAward;
                firstBonusAward = true;

                OnHit = () =>
                {
                    FC.Debug.Log("BonusTriggerView: points=" + SuperMonkeyBonusTrigger._currentPoints);

                    // Each hit passes 1 to the bar with sounds as decided above and no reset.
                    _bonusProgressBar.UpdateViewInstant(      1,
                                                            playSounds,
                                                            reset: false);

                    // A pending bonus game this spin shows the bonus-ready tooltip at each
                    // progress hit.
                    if (_sm._model._currentSpinResultSummary._minigamePlays >= 1)
                    {
                        ShowBonusReadyToolTip();
                    }

                    if (_bonusProgressBarAnimator != null)
                    {
                        _bonusProgressBarAnimator.SetTrigger("hit");
                    }

                    // When the model is set to skip the bonus and the bar is full, the skip
                    // tooltip appears and the bar is emptied 0.2 seconds later.
                    if (SuperMonkeyBonusTrigger._skipBonus && _bonusProgressBar.IsFull())
                    {
                        HelperMethods.CallAfterDelay(() =>
                        {
                            ShowBonusSkipToolTip();
                            _bonusProgressBar.UpdateViewInstant(0,
                                                                false,
                                                                reset: true);

                        },0.2f);
                    }
                };
            }

            // Bubbles fly to one fixed credits target; progress symbols fly to the bar object for
            // their sorted index i.
            Vector3     projectileTarget    = isBonusCreditsSymbol ? _spewBonusCreditsTarget.position : _bonusProgressBar.GetNextObjectToFill(i).transform.position;
            Projectiles projectiles         = isBonusCreditsSymbol ? _spewBonusCredits : _spewBonusPoints;

            projectiles.Emit(
                spawnPos,
                projectileTarget,
                new Projectiles.EmitParams()
                .SetDelay(delay)
                .OnHit(OnHit)
                .OnStart(()=>
                    {
                        // When a bubble's projectile starts, a pop effect plays at the spawn point
                        // and returns to its pool after one second.
                        if(isBonusCreditsSymbol)
                        {
                            Transform   bubblePop = _bubblePopPool.GetFromPool();
                            bubblePop.transform.position = spawnPos;

                            HelperMethods.CallAfterDelay(
                            ()=>
                            {
                                _bubblePopPool.ReturnToPool(bubblePop);
                            },
                            1.0f);
                        }
                    }
                )
                ,animOvr: curvedEffect);
        }

        return containsBonusCreditSymbols;
    }

    public void CheckForModelViewDesync()
    {
        _model.CheckForPointDesync();
    }

    void SetUpDancingMonkeys()
    {

        // One dancing clone per _monkeys entry is made under the pool transform, so list order
        // matches _monkeys order.
        for (int i = 0, iEnd = _monkeys.Length; i < iEnd; i++)
        {
            Transform dm = FCUtils.InstantiateAsChild(_monkeys[i]._dancingMonkey, _dancingMonkeyPool);
            _instantiatedDancingMonkeys.Add(dm);
        }

        // Starts the clones hidden; the root is deactivated when the hide tween completes.
        HideDancingMonkeys();
    }

    void ShowDancingMonkeys()
    {
        if (_monkeysShown)
        {
            return;
        }

        // Collects every clone except the player's own hero, so the hero never appears among the
        // dancers.
        List<Transform> monkeysPool = new List<Transform>();
        for (int i = 0; i < _instantiatedDancingMonkeys.Count; i++ )
        {
            if (i != _playerMonkeyId)
            {
                monkeysPool.Add(_instantiatedDancingMonkeys[i]);
            }
        }

        if (monkeysPool.Count == 0)
        {
            FC.Debug.LogError("Non hero monkeys list is empty.");
        }
        else
        {
            //mix and match the indexes to parent so the dancing monkeys are showed randomly
            List<int> ids = new List<int> { 0, 1, 2 };
            while (ids.Count > 0)
            {
                // Picks a random remaining slot; e.g. if slots come out 2, 0, 1, the first
                // non-hero clone goes to slot 2, the second to slot 0 and the third to slot 1.
                int id = Random.Range(0, ids.Count);
                int dmId = ids[id];
                ids.RemoveAt(id);
                Transform pm = _dancingMonkeys[dmId];
                Transform cm = monkeysPool[0];
                monkeysPool.RemoveAt(0);
                cm.SetParent(pm);
                cm.localPosition = Vector3.zero;
            }
        }

        // The root starts 300 units below its rest position and slides up to it over half a
        // second.
        _dancingMonkeysRoot.position = _dmStartPos - new Vector3(0f, 300f, 0f);
        _dancingMonkeysRoot.DOMove(_dmStartPos, 0.5f);
        _dancingMonkeysRoot.gameObject.SetActive(true);

        _monkeysShown = true;
    }

    void HideDancingMonkeys()
    {
        // Slides the root 300 units down over half a second; only when that finishes are the
        // clones returned to the pool and the shown flag cleared.
        _dancingMonkeysRoot.DOMoveY(_dmStartPos.y - 300f, 0.5f).OnComplete(()=>
        {
            for (int i = 0; i < _instantiatedDancingMonkeys.Count; i++)
            {
                _instantiatedDancingMonkeys[i].SetParent(_dancingMonkeyPool);
            }

            _monkeysShown = false;
            _dancingMonkeysRoot.gameObject.SetActive(false);
        });
    }

    void DestroyDancingMonkeys()
    {
        // An empty list needs no work; otherwise each clone is destroyed and the list cleared.
        if (_instantiatedDancingMonkeys.Count == 0)
        {
            return;
        }

        for (int i = 0; i < _instantiatedDancingMonkeys.Count; i++)
        {
            Destroy(_instantiatedDancingMonkeys[i].gameObject);
        }

        _instantiatedDancingMonkeys.Clear();
    }

    void CreateHero(Monkey monkey)
    {
        // Adds a new hero under _monkeyRoot without removing an existing one; DestroyHero does
        // that and is called first in ShowSelectNewHero.
        Transform t = FCUtils.InstantiateAsChild(monkey._monkeyPrefab.transform, _monkeyRoot);
        _monkey = t.GetComponent<HeroMonkeyController>();
    }

    void DestroyHero()
    {
        if (_monkey != null)
        {
            Destroy(_monkey.gameObject);
            _monkey = null;
        }
    }

    public void ShowSelectNewHero(bool fromFlow = false)
    {
        // Calls not made from the idle flow only raise the deferred flag and return.
        if (!fromFlow)
        {
            _willShowMonkeySelectTrigger = true;
            return;
        }

        // A blocking window also defers the selection through the flag.
        if (WindowManager.instance.IsBlocked())
        {
            _willShowMonkeySelectTrigger = true;
            return;
        }

        // With a bonus game pending this spin, the change is refused unless the change text has
        // granted permission; here the flag is left as it was.
        if (_sm._model._currentSpinResultSummary != null && _sm._model._currentSpinResultSummary._minigamePlays >= 1 && !_forceAllowHeroChange)
        {
            return;
        }

        _willShowMonkeySelectTrigger = false;

        DestroyHero();

        // Points are stored immediately before the mechanics reload, then the board symbols,
        // paylines and any running count-up are reset for the new hero.
        _model.StorePointBeforeReload();
        _sm._model.ReloadMechanics();
        _sm.ResetSymbolsAndPaylineForSpin();
        _sm.StopCountUp();

        // The selection prefab opens without its background under the slot machine and is marked
        // as opened from a click.
        RespinSymbolSelection   newHeroSelect = Instantiate(_selectionPrefab);
        newHeroSelect.HideBackground();
        newHeroSelect.transform.SetParent(SlotMachine.instance.transform);
        newHeroSelect.SetSourceFromClick(true);
        StartCoroutine(UpdateIsShowingHeroSelect(newHeroSelect.gameObject));
    }

    IEnumerator UpdateIsShowingHeroSelect(GameObject obj)
    {
        _showingHeroSelect  = true;

        System.Action closeHeroSelect = ()=>
        {
            // Escape selects the current player id, closing the selection with the hero unchanged.
            obj.GetComponent<RespinSymbolSelection>().OnSelect(GetPlayerId());
        };

        UiManager.instance._escapeKeyOverrideCb += closeHeroSelect;

        // Unity reports a destroyed object as null, so the loop ends on the frame after the
        // selection destroys itself.
        while (obj != null)
        {
            yield return null;
        }

        _showingHeroSelect  = false;        

        UiManager.instance._escapeKeyOverrideCb -= closeHeroSelect;
    }

    void PlayMonkeyMechanicsRelatedAnimations() //plays only the highest priortiy animation
    {
        bool mechanicPlayer = false;
        // Active respins with locked positions take priority and play the cheer-and-dance loop;
        // symbol replacement cheers only when no respin animation ran.
        if (_respins != null && _respins._active && _respins._lockedPositions != null && _respins._lockedPositions.Count > 0)
        {
            if (_monkey != null)
            {
                _monkey.PlayCheersAndDanceLoop();
            }
            mechanicPlayer = true;
        }

        if (!mechanicPlayer && _symbolReplace != null && _symbolReplace._triggeredPositions != null && _symbolReplace._triggeredPositions.Count > 0)
        {
            if (_monkey != null)
            {
                _monkey.PlayCheers();
            }
            mechanicPlayer = true;
        }
    }

    public void ShowChangeText(float delay)
    {
        // Stores the coroutine so TurnOffChangeText can stop it early.
        _changeTextCor = StartCoroutine(ShowChangeTextCor(delay));
    }

    public void TurnOffChangeText()
    {
        if (_changeTextCor != null)
        {
            // Stopping early hides the text at once; _forceAllowHeroChange keeps its value until
            // the next spin start.
            StopCoroutine(_changeTextCor);
            _changeTextCor = null;
        }
        _changeText.alpha = 0f;
    }

    IEnumerator ShowChangeTextCor(float delay)
    {
        // Showing the change text grants permission to change hero until the next spin starts.
        _forceAllowHeroChange = true;
        _changeText.DOFade(1f, 0.2f).SetDelay(delay).OnComplete(()=>
        {
            _changeText.transform.DOPunchScale(new Vector3(0.3f, 0.3f, 0.3f), 0.5f, 0, 0f);
        });
        // The text stays up 7.2 seconds beyond its start delay, e.g. a 1 second delay hides it at
        // 8.2 seconds.
        yield return new WaitForSeconds(7.2f + delay);
        _changeText.DOFade(0, 0.2f);
        _changeTextCor = null;
    }

    void OnBeforePaylines()
    {
        // The hero returns to idle before paylines only once the respins have finished.
        if (_respins._endedRespins)
        {
            _monkey.PlayIdle();
        }
    }

    void PlayRespinAnimation(int reelId, float timeRemaining)
    {
        Vector3 impactPos = Vector3.zero;
        float extraDelay = 0f;

        // Reels 3 and 4 share one swing and hit at reel 3 with the far-reel delay.
        if (reelId == 4 || reelId == 3)
        {
            _monkey.PlaySwing3();
            impactPos = ReelManagerView.instance.GetReelPosition(3);
            extraDelay = _farReelsExtraDelay;
        }
        else if (reelId == 2)
        {
            _monkey.PlaySwing2();
            Vector3 prevReelPos = ReelManagerView.instance.GetReelPosition(1);
            Vector3 reelPos = ReelManagerView.instance.GetReelPosition(2);
            // Impact x is halfway between reels 1 and 2, e.g. x of -200 and 0 gives -100, at reel
            // 2's height and depth.
            impactPos = new Vector3((prevReelPos.x + reelPos.x) / 2, reelPos.y, reelPos.z);
            extraDelay = _middleReelExtraDelay;
        }
        else if (reelId == 0 || reelId == 1)
        {
            _monkey.PlaySwing1();
            Vector3 prevReelPos = ReelManagerView.instance.GetReelPosition(0);
            Vector3 reelPos = ReelManagerView.instance.GetReelPosition(1);
            // Reels 0 and 1 hit halfway between those two reels at reel 0's height, with no extra
            // delay.
            impactPos = new Vector3((prevReelPos.x + reelPos.x) / 2, prevReelPos.y, prevReelPos.z);
        }

        AudioPlayer.instance.PlaySoundEffect(_respinStartVO, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

        // The effects wait for the swing to land: base respin delay plus the per-reel extra.
        HelperMethods.CallAfterDelay(()=>
            { 
                AudioPlayer.instance.PlaySoundEffect(_respinAnticipation, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important);

                _sm._reelHolderAnimator.SetTrigger("Respin");
                Instantiate(_respinLeavesFallingVfx);
                Instantiate(_respinBallHitVfx, impactPos, _respinBallHitVfx.transform.localRotation);
                _activeRespinOutline = Instantiate(_respinReelOutlineVfx, ReelManagerView.instance.GetReelPosition(reelId), _respinReelOutlineVfx.transform.localRotation);
                // Parenting to the reels holder keeps the outline aligned as the reels move or
                // scale.
                _activeRespinOutline.transform.SetParent(_sm._reelsHolder);
                _activeRespinOutineMR = _activeRespinOutline.GetComponentInChildren<MeshRenderer>();

                // With From(), the opacity tween runs from 0 up to 1, fading the outline in;
                // OnReelsStopped fades it back out.
                DOTween.To(() => 1f,
                                x =>
                                {
                                    _activeRespinOutineMR.sharedMaterial.SetFloat("_GlobalOpacity", x);
                                }
                                , 0f, _respinOutlineFadeTime).From();
            },
            _respinAnimDelay + extraDelay);
    }

    public void PlayJumpUp()
    {
        _monkey.PlayJumpUp();
    }

    public void MonkeyOnSelect()
    {
        // Hero changes are ignored during free spins and while respins are active or starting.
        if (_sm._isFreeSpinningOrWonFreeSpins)
        {
            return;
        }
        if (_respins._active || _respins._startedRespins)
        {
            return;
        }

        TurnOffChangeText();

        // From idle the selection opens now; in any other state it is only deferred through the
        // flag.
        if (_sm._state == SlotMachine.State.Idle)
        {
            ShowSelectNewHero(true);
        }
        else
        {
            ShowSelectNewHero(false);
        }
    }

    public void ShowBananaProgressBarToolTip()
    {
        // The tooltip is ignored while reels spin or end-of-spin handling runs; otherwise it is
        // queued if the window manager is busy.
        if (SlotMachine.instance._isSpinning || SlotMachine.instance._isHandlingEndOfSpin)
        {
            return;
        }

        WindowManager.instance.TryShowWindow(new WindowRequest(_bananasToolTip, "smb-banana-tooltip"), BusyBehaviour.Queue);
    }

    public  void ShowBonusReadyToolTip()
    {
        // Created once on first use and reused; both tooltips share the ready tooltip's root.
        if (_createdBonusReadyToolTip == null)
        {
            Transform t = FCUtils.InstantiateAsChild(_bonusReadyToolTip, _bonusReadyToolTipRoot, false);
            _createdBonusReadyToolTip       = t.GetComponent<SlotMachineToolTip>();
        }

        _createdBonusReadyToolTip.Show(string.Empty);
    }

    public  void HideBonusReadyToolTip()
    {
        if (_createdBonusReadyToolTip != null)
        {
            _createdBonusReadyToolTip.Hide();
        }
    }

    public  void ShowBonusSkipToolTip()
    {
        if (_createdBonusSkipToolTip == null)
        {
            Transform t = FCUtils.InstantiateAsChild(_bonusSkipToolTip, _bonusReadyToolTipRoot, false);
            _createdBonusSkipToolTip        = t.GetComponent<SlotMachineToolTip>();
        }

        _createdBonusSkipToolTip.Show(string.Empty);
    }

    public  void HideBonusSkipToolTip()
    {
        // Hiding before the tooltip was ever created is a no-op.
        if (_createdBonusSkipToolTip != null)
        {
            _createdBonusSkipToolTip.Hide();
        }
    }
}
