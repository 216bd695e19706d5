/*
 * Unity component that drives one slot-machine theme: it loads and unloads the theme's UI, changes
 * the bet, runs each spin and starts the end-of-spin flow. Most game data lives in `_model` (a
 * SlotMachineModel), and `_state` plus a set of flags (`_isStarting`, `_isStopping`,
 * `_didQuickStop`, `_isHandlingEndOfSpin`, `_spinLockout`) control which actions are allowed at a
 * given moment. Loading runs `SetupForTheme` (which creates the extras and finds the UI manager),
 * then `LoadSlotMachine`, then `WaitForLoaded`, and finally the intro. A spin goes from
 * `SpinReels` through a chain of checks into `SpinReelsRoutine`, which pays, builds the board and
 * starts the reels; each stopped reel calls `ReelHasStopped`, and when the last one stops
 * `ReelsHaveStoppedCor` hands over to `SlotMachineFlow`. Other systems join in through plain
 * events and through HashSets of coroutine factories that are run one after another and awaited.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using System;
using System.Diagnostics;
using System.Linq;
using Debug = ZENLANIX.Debug;

//
// script added to the slot machine game object that handles spinning and stopping the card reels
//
[RequireComponent(typeof(UiManagerSlotMachine))]
public class SlotMachine : MonoBehaviour
{
	/// <summary>
	/// Phases of the machine; only `ChangeState`, the spin routine (Spinning) and
	/// `WaitForLoaded`/`Awake` (Idle) write `_state` in this class, and `_isSpinning` and
	/// `_inBonusGame` read it.
	/// </summary>
	public enum State
	{
		Idle,                   // in between spins
		HandlingResults,        // handling results of spin
		MinigGame,              // in bonus game
		FreeSpinsSummary,       // in free spins summary
		Spinning,               // reels are spinning
		FreeSpinsStartScreen    // free spins start screen shown
	}

	/// <summary>
	/// Autospin pause after a losing spin; `_defaultSpinDelay` has the same value and is what
	/// `SpinAgain` waits.
	/// </summary>
	public const float NO_WIN_AUTOSPIN_DELAY = 0.5f;
	public const float _defaultSpinDelay = NO_WIN_AUTOSPIN_DELAY;
	public const float _winAutoSpinDelay = 2.5f;
	public const float _bigWinSpinDelay = 2.5f;

	/// <summary>
	/// Invoked by simulator code outside this class; nothing here calls it.
	/// </summary>
	public System.Action OnBeforeSimulatorSpinStart;
	[HideInInspector] public bool _simulatorRunning = false;
	[HideInInspector] public bool _simulatorAllRunning = false;
	[HideInInspector] public bool _gameplaySimulator = false;

	/// <summary>
	/// True while any of the three simulator modes is on; the spin routine checks it to skip
	/// per-spin logging.
	/// </summary>
	[HideInInspector] public bool _simulatorSkipLogs { get { return _simulatorRunning || _simulatorAllRunning || _gameplaySimulator; } }
	[HideInInspector] public bool _simulatorAnyRunning { get { return _simulatorRunning || _simulatorAllRunning; } } // if both are false at the end then we revert to to actually playing the slot

	/// <summary>
	/// Parent of the reels; its position at `Start` becomes `_originalReelsPos`, which is the base
	/// that `MoveReels` offsets from.
	/// </summary>
	public Transform _reelsHolder;
	Vector3 _originalReelsPos;
	public Animator _reelHolderAnimator;

	[Header("Components")]

	public SymbolCollectionManager _symbolCollectionManagerPrefab;
	public SymbolLandAnimation _symbolLandAnimationPrefab;
	public RegularWinMessages _regularWinMessagesPrefab;
	public SlotMachineLobbyConfig _themeUnlocked;

	/// <summary>
	/// Only settable inside this class; outside code must go through `ChangeState`, which stores
	/// the new value without checking transitions.
	/// </summary>
	public State _state { get; private set; }
	public bool _inBonusGame
    {
		get
        {
			return _state == State.MinigGame;
        }
    }

	public void ChangeState(State newState)
    {
		_state = newState;
    }

	/// <summary>
	/// Copies of the theme's extra prefabs, made by `SetupForTheme` and destroyed by
	/// `UnloadSlotMachine`.
	/// </summary>
	GameObject[] _extras;

	//
	// delay after spins that yield no payout
	//
	public float _delayNoWin;

	/// <summary>
	/// Set in `Awake` to the same value as `_paylineAnimTime`, taken from the animation settings.
	/// </summary>
	public static float _additionalAutospinDelay;

	//
	// duration of a payline result animation in a normal situation
	//
	public static float _paylineAnimTime;

	public SlotMachineModel _model { get; set; }

	/// <summary>
	/// Free-spin counters; the spin routine increments `_bonusGameFreeSpinsDone` once for each spin
	/// the model reports as a free spin.
	/// </summary>
	[HideInInspector] public int _bonusGameNumFreeSpins;
	[HideInInspector] public int _bonusGameFreeSpins;
	[HideInInspector] public int _bonusGameFreeSpinsDone;
	[HideInInspector] public bool _doneFreeSpinning;
	[HideInInspector] public int _totalFreeSpins;
	[HideInInspector] public float _spinStartTime;
	[HideInInspector] public double _lastFreeSpinPayout;
	[HideInInspector] public int _prevNumFreeSpins;

	private Transform _currentFreeSpinEffect;

	public SpinResultSummary _lastSpinResultSummary;
	public SpinResultSummary _lastWinResultSummary;
	public List<PaylineResult> _lastPaylineResults;

	[HideInInspector] public double _bonusGameWinnings;

	/// <summary>
	/// Stays false in this class; nothing shown here sets it to true.
	/// </summary>
	private bool _showCongratsAfterBonus = false;

	// event
	public event System.Action<List<PaylineResult>> OnBeforeSpinResultCalculation;
	public event System.Action<List<PaylineResult>, SpinResultSummary> OnPostProcessSpinResults;
	public event System.Action<List<PaylineResult>, SpinResultSummary> OnAfterSpinResultCalculation;
	/// <summary>
	/// Multicast Func: when several handlers are attached, C# returns only the last handler's
	/// result, so `EmitShouldStartMinigame` reflects just that handler.
	/// </summary>
	public event System.Func<bool> ShouldStartMinigame;
	public event System.Action<int> OnStartFreeSpins;
	public event System.Action<int> OnRetriggerFreeSpins;
	public event System.Action OnBeforeCreditsAssign;
	public event System.Action<FullSpinData> OnStartFreeSpinsBlockingSimulator;
	public event System.Action onBigWinSequenceDone;
	/// <summary>
	/// These optional predicates are read as "play / do it" when null; for example,
	/// `HandleFreeSpins` treats an unset `ShouldPlayFreeSpinsWinAccent` as true.
	/// </summary>
	public System.Func<bool> ShouldPlayFreeSpinsWinAccent; // If not set then defaults to play
	public System.Func<bool> ShouldPlayBonusGameWinAccent; // If not set then defaults to play
	public System.Func<SymbolValue, bool> ShouldPlayDefaultSymbolStopSounds; // If not set then defaults to play
	public System.Func<bool> ShouldPlayWinLineWhooshSound; // If not set then defaults to play
	public System.Func<bool> ShouldUseDefaultFreeSpinsEffect; // If not set then defaults to play
	public event System.Action OnBetChange;
	/// <summary>
	/// Blocking hooks: each entry makes a coroutine, and the matching Emit method starts them one
	/// at a time, waiting for each to finish. Because a HashSet does not define enumeration order,
	/// the hooks must not depend on each other's order. All of these sets are created in `Awake`.
	/// </summary>
	public HashSet<Func<int, IEnumerator>> OnStartFreeSpinsBlocking;
	public System.Action<int> OnReelSuspense;
	public event System.Action<double> OnEndFreeSpins;
	public event System.Action<double> OnBeforeFreeSpinsSummary;
	public event System.Action<double> OnAfterFreeSpinsSummary;
	public event System.Action<MiniGameBase, TreasurePrize, bool> OnEndMinigame;
	public event System.Action OnResetForSpin;
	public event System.Action OnBeforeSpinReels;
	public event System.Action OnSpinStart;
	public event System.Action OnSpinStarted;
	public event System.Action OnBeforePileSpew;
	public event System.Action<int> OnReelStop;
	public event System.Action<int> OnReelStopLate;
	public event System.Action OnBeforeReelsStopped;
	public event System.Action OnReelsStopped;
	public HashSet<Func<IEnumerator>> OnReelsStopBlocking;
	public event System.Action OnPayout;
	public HashSet<Func<IEnumerator>> OnAfterShowPaylineResultsBlocking;
	public event System.Action OnBeforeDisable;
	public event System.Action OnEarlyLoad;
	public event System.Action<SlotMachineThemeConfig> OnLoad;
	public event System.Action OnNowPlayIntro;
	public event System.Action OnIntroComplete;
	public event System.Action OnWillHideLoadingScreen;

	public HashSet<Func<IEnumerator>> OnBeforeShowPaylineResultsBlocking;
	public HashSet<Func<IEnumerator>> OnBeforeSpinReelsBlocking;
	public event System.Action OnBeforeShowPaylineResults;
	public event System.Action OnShowPaylineResults;
	public event System.Action<EventFlow.Arg> OnCustomFlowEvent;
	public event System.Action<PaylineSymbolPositions, PaylineController.PaylineAnimationState, int> OnPaylineAnimate;
	public event System.Action<double> OnBetAmountChange; // only for Dorbetor/Cymerio
	public event System.Action OnBeforeEndOfSpinSequence;
	public event System.Action OnEndOfSpinSequenceDone;
	public System.Func<IEnumerator> CheckQuestCompleteBlocking;
	public System.Action CheckQuestCompleteBankroll;
	public event System.Action OnMaxBet;
	public event System.Action OnBeforeFreeSpinsCountUp;
	public event System.Action<UiManagerSlotMachine> OnLoadUi;
	public event System.Action<UiManagerSlotMachine> OnUnloadUi;
	public event System.Action<bool> _OnSetChildRendering;

	//
	// getters
	//

	public bool _gotBigWin { get; private set; }
	public bool _bigWinBannerClosed { get; private set; }
	public string _themeId { get { return _themeConfig == null ? null : _themeConfig._id; } }
	public SlotMachineThemeConfig _themeConfig { get { return _model._themeConfig; } }
	public Transform _t { get; private set; }
	public GameObject _go { get; private set; }
	public UiManagerSlotMachine _uiManagerSlotMachine { get; set; }
	public GameObject _themeSpecificUIObject { get; set; }
	public bool _creditBalanceDebug = false;
	/// <summary>
	/// `DoOutOfCoins` stops as soon as any one of these predicates returns true.
	/// </summary>
	public List<Func<bool>> _shouldBlockOocFlow = new List<Func<bool>>(); // conditions to NOT do the ooc flow
	public SlotMachineSpinResolverModel _spinResolver { get; set; }
	public SymbolCollectionManager _symbolCollectionManager { get; set; }
	public FCMusicClip _music { get; set; }
	public AudioSource _reelSpinSoundSource { get; set; }
	public bool _allowAutoSpin = true;
	public bool _allowForceStop = true;
	public float _delayBeforeAnyWin = 0.25f;
	public float _processingDelay { get; set; }
	public float _freeSpinsDelay { get; set; }
	public float _freeSpinsBannerShowDelay { get; set; }
	public bool _doThousandSpinSimulations { get; set; }
	public int _numberOfSimulations { get; set; }
	public bool _didSpin { get; set; }
	public bool _isWaitingToSpinFromLockout { get; set; }
	public bool _isSpinning { get { return _state == State.Spinning; } }
	public bool _isHandlingEndOfSpin { get; set; }
	public bool _triedToSpin { get; set; }
	public bool _isStopping { get; set; }
	public bool _isStarting { get; set; }
	public bool _shouldStopAfterStart { get; set; }
	public int _numReelsSpinning { get; set; }
	public bool _isAutoSpinning { get; set; }
	public bool _didQuickStop { get; set; }
	public bool _forcedQuickStop { get; set; }
	public bool _editReelMode { get; set; }
	public int _scatterWinCount { get { return _model._scatterWinCount; } }
	/// <summary>
	/// Used to alternate out-of-coins offers: after a promo or the coin store was shown, the next
	/// out-of-coins event may show the piggy bank instead, and showing the piggy bank clears the
	/// flag again.
	/// </summary>
	bool _showedPromoOrCoinStorePrev;
	public bool _inFreeSpinsStartScreen { get; private set; } // we don't allowing changing the bet when this is active

	// in between loading screen and intro quests flow
	public bool _introPlaying;

	[HideInInspector] public bool _stoppedAnimatingSymbols;
	/// <summary>
	/// Counter of reasons to hold a spin; `SpinReelsRoutine` waits frame by frame while it is above
	/// zero, after paying and before building the board.
	/// </summary>
	[HideInInspector] public int _spinLockout;
	[HideInInspector] public bool _loaded;
	[HideInInspector] public CallAfterDelayObj _callAfterDelay;
	[HideInInspector] public bool _themeLoaded = false;
	[HideInInspector] public Transform _spewCoinsTransform;
	[HideInInspector] public TripleJackpotSymbolEffect _tripleJackpotEffect;

	/// <summary>
	/// Collects per-spin results; it is reset on entering a machine and sent when the machine is
	/// disabled or the game pauses.
	/// </summary>
	public SpinTracking _spinTracking = new SpinTracking();

	/// <summary>
	/// Singleton reference, set again in both `Awake` and `OnEnable` so it points at the active
	/// machine.
	/// </summary>
	public static SlotMachine instance;

	/// <summary>
	/// Frame number on which `Update` forces a garbage collection; the spin routine sets it 10
	/// frames ahead on every tenth paid spin.
	/// </summary>
	int _gcFrame = 0;

	/// <summary>
	/// Handle of the running coin-pile coroutine, so that a new `ShowCoinPile` can stop the
	/// previous one. `PileCor` sets it back to null on every exit path.
	/// </summary>
	IEnumerator _pileCor;

	public bool _inFreeSpinModeVfx;         // true when free spin effect is active
	public bool _inFreeSpinModeOrWonFreeSpins;       // true until the end of free spin mode

	/// <summary>
	/// Seeded with "Lobby" so that the first machine entered always counts as a machine change in
	/// `SlotMachineIsEntered`.
	/// </summary>
	string _lastThemeId = "Lobby";
	/// <summary>
	/// Non-null while the out-of-coins coroutine runs; this prevents a second flow from starting.
	/// It is cleared at the end of that coroutine and on disable.
	/// </summary>
	Coroutine _oocCor;
	GameSettings _gameSettings;
	public BigWinText _bigWin;
	List<string> _introShownThemes;
	public RegularWinMessages _regularWinMessages { get; private set; }
	/// <summary>
	/// Objects that render outside the UI canvas and that `SetChildRendering` turns on and off
	/// together; `LoadSlotMachine` rebuilds the list.
	/// </summary>
	List<GameObject> _renderingChildren = new List<GameObject>(); // objects that are rendering outside ui canvas

	/// <summary>
	/// Subscribes a free-spins start handler without risking a duplicate, and calls it immediately
	/// when free spins are already pending.
	/// </summary>
	public void AddStartFreeSpinsCallback(System.Action<int> callback)
	{
		if (callback != null)
		{
			// Removing before adding means that registering the same delegate twice still leaves
			// only one subscription.
			OnStartFreeSpins -= callback;
			OnStartFreeSpins += callback;

			// A late subscriber is still told about free spins already awarded. For example, with
			// 8 pending spins the callback receives 8 right away.
			if (_model._numFreeSpins > 0)
				callback(_model._numFreeSpins);
		}
	}

	/// <summary>
	/// Lets outside code (for example the payline controller) raise `OnPaylineAnimate`, since a C#
	/// event can only be invoked from the class that declares it.
	/// </summary>
	public void EmitOnPaylineAnimate(PaylineSymbolPositions payline, PaylineController.PaylineAnimationState state, int index)
	{
		if (OnPaylineAnimate != null)
			OnPaylineAnimate(payline, state, index);
	}

	/// <summary>
	/// Runs once at creation and wires up the singletons, child helpers and the model; it must run
	/// before any `Emit…Blocking` call, because those sets are created here.
	/// </summary>
	void Awake()
	{
		instance = this;
		_gameSettings = GameSettings.instance;
		_bigWin = Core.Get<BigWinText>();
		_go = this.gameObject;
		_t = this.transform;

		// Creates a child object to host a CallAfterDelayObj, so that delayed calls have a
		// component of their own under this machine.
		GameObject go = new GameObject();
		go.transform.parent = _t;
		go.name = "CallAfterDelay";
		_callAfterDelay = go.AddComponent<CallAfterDelayObj>();

		// Blocking hook sets are created empty so that the Emit loops and outside registrations
		// always find a collection.
		OnReelsStopBlocking = new HashSet<Func<IEnumerator>>();
		OnAfterShowPaylineResultsBlocking = new HashSet<Func<IEnumerator>>();
		OnBeforeShowPaylineResultsBlocking = new HashSet<Func<IEnumerator>>();
		OnBeforeSpinReelsBlocking = new HashSet<Func<IEnumerator>>();
		OnStartFreeSpinsBlocking = new HashSet<Func<int, IEnumerator>>();

		_go.AddComponent<BetAmountManager>();

		if (_gameSettings._useInformationMessages)
			_go.AddComponent<InformationMessages>();

		if (_gameSettings._isSegaOrAtlanta)
			_go.AddComponent<NextRewardSliderManager>();

		// The symbol collection manager becomes a child of the machine, so it moves with it.
		_symbolCollectionManager = Instantiate(_symbolCollectionManagerPrefab);
		_symbolCollectionManager.transform.parent = _t;

		if (_symbolLandAnimationPrefab != null)
		{
			SymbolLandAnimation landAnim = Instantiate(_symbolLandAnimationPrefab);
			landAnim.transform.parent = _t;
		}

		// Reads the payline animation time from settings; the autospin extra delay copies the same
		// value.
		_paylineAnimTime = _gameSettings._animationSettings._paylineAnimationTime;
		_additionalAutospinDelay = _paylineAnimTime;
		Brain.instance._slotMachine = this;
		// The model receives both the Brain and this component; `_spinResolver` is just a shortcut
		// to the model's resolver.
		_model = new SlotMachineModel(Brain.instance, this);
		_spinResolver = _model._spinResolver;
		_loaded = false;
		_themeLoaded = false;
		_isHandlingEndOfSpin = false; // not in end of spin sequence
		_state = State.Idle;

		UiManager.instance._slotMachine = this;
		UiManager.instance._slotMachineModel = _model;

		ServerSpinsManager.Init();
	}

	/// <summary>
	/// Instantiates the current theme's extra prefabs under the machine. The UiManagerSlotMachine
	/// found on them becomes `_uiManagerSlotMachine`, and `OnLoadUi` is raised. At least one extra
	/// must carry that component, because the spin button is read from it right afterwards.
	/// </summary>
	public void SetupForTheme()
	{
		GameObject[] newExtras = _themeConfig._reelsConfig._SlotMachineExtras._objects;
		_extras = new GameObject[newExtras.Length];
		// When more than one extra has a UiManagerSlotMachine, the last one in the array wins.
		for (int i = 0; i < _extras.Length; i++)
		{
			_extras[i] = Instantiate(newExtras[i]);
			_extras[i].transform.SetParent(transform);
			// Keeps each extra's own depth (z) but centres it on the machine in x and y.
			_extras[i].transform.localPosition = new Vector3(0f, 0f, _extras[i].transform.localPosition.z);

			UiManagerSlotMachine prefabUiManager = _extras[i].GetComponent<UiManagerSlotMachine>();
			if (prefabUiManager != null)
				_uiManagerSlotMachine = prefabUiManager;
		}

		// Publishes the UI to UiManager and takes the spin button as the default source point for
		// coin and point spews.
		UiManager.instance._slotMachineUi = _uiManagerSlotMachine;
		_spewCoinsTransform = _uiManagerSlotMachine._spinButton.transform;

		if (OnLoadUi != null)
			OnLoadUi(_uiManagerSlotMachine);
	}
	/// <summary>
	/// Reverses `SetupForTheme` and `LoadSlotMachine`: it releases the asset bundle, destroys the
	/// theme UI, raises `OnUnloadUi` and destroys the extras. It expects `_extras` to have been
	/// created by `SetupForTheme`.
	/// </summary>
	internal void UnloadSlotMachine()
	{
		// unload assetbundle
		if (_themeConfig._downloadReq != null)
			_themeConfig._downloadReq.DoneWithAssetBundle(DownloadRequestSource.SlotMachine);

		// Drops the bundle reference even when there was no download request to release.
		_themeConfig._assetBundle = null;

		// destroy theme specific ui object
		if (_themeSpecificUIObject != null)
		{
			Destroy(_themeSpecificUIObject);
			_themeSpecificUIObject = null;
		}

		if(OnUnloadUi != null)
			OnUnloadUi(_uiManagerSlotMachine);

		// destroy extras
		for (int i = 0; i < _extras.Length; i++)
		{
			Destroy(_extras[i]);
		}
		_extras = null;

		_themeLoaded = false;
	}

	/// <summary>
	/// Unlike `AddStartFreeSpinsCallback`, this does not remove an earlier copy of the callback
	/// first. The callback runs at once if the UI already exists, and again on every later
	/// `SetupForTheme`.
	/// </summary>
	public void AddOnUiLoadCallback(Action<UiManagerSlotMachine> cb)
	{
		OnLoadUi += cb;

		if (_uiManagerSlotMachine != null)
			cb(_uiManagerSlotMachine);
	}

	public void SetUiActive(bool active)
	{
		_uiManagerSlotMachine.gameObject.SetActive(active);
	}

	/// <summary>
	/// The machine starts inactive and disabled; it becomes visible only when it is activated for a
	/// theme.
	/// </summary>
	void Start()
	{
		enabled = false;
		gameObject.SetActive(false);

		CreateRegularWinMessages();

		LobbyTopBar.instance.AddSlotMachineCallbacks();

		// Saves the base reel position before any `MoveReels` call, so that offsets are measured
		// from the layout.
		_originalReelsPos = _reelsHolder.position;
	}

	/// <summary>
	/// Positions the reels at a fixed offset from the saved base, so repeated calls do not add up.
	/// For example, with a base of (0,0,0), two calls with (0,-50,0) leave the reels at y = -50,
	/// not -100. With savePos, the current position becomes the new base first.
	/// </summary>
	public void MoveReels(Vector3 offset, float animTime = 0f, Ease easeType = Ease.Linear, bool savePos = false)
	{
		if (savePos)
			_originalReelsPos = _reelsHolder.position;

		// A zero duration snaps the reels into place; any other value tweens there with DOTween
		// using the given ease.
		if (animTime == 0)
		{
			_reelsHolder.position = _originalReelsPos + offset;
		}
		else
		{
			DOTween.To(() =>
			{
				return _reelsHolder.position;
			}, pos =>
			{
				_reelsHolder.position = pos;
			}, _originalReelsPos + offset, animTime).SetEase(easeType);
		}
	}

	/// <summary>
	/// Returns component T from the theme-specific UI object. It returns null, without logging,
	/// when the theme has no such object, and logs before returning null when the object exists but
	/// lacks T.
	/// </summary>
	public T GetMechanicsView<T>() where T : MonoBehaviour
	{
		if (_themeSpecificUIObject != null)
		{
			T view = _themeSpecificUIObject.GetComponent<T>();
			if (view == null)
				Debug.Log("Mechanics View not found " + typeof(T).ToString());
			return view;
		}

		return null;
	}

	/// <summary>
	/// Looks up a CustomMechanicsView by the short runtime type name (Type.Name, without namespace)
	/// and returns the first match.
	/// </summary>
	public CustomMechanicsView GetMechanicsView(string type)
	{
		CustomMechanicsView[] mechViews = _themeSpecificUIObject.GetComponents<CustomMechanicsView>();
		foreach (CustomMechanicsView mv in mechViews)
		{
			if (mv.GetType().Name == type)
				return mv;
		}

		Debug.Log("Mechanics view not found " + type);
		return null;
	}

	void CreateRegularWinMessages()
	{
		if (_regularWinMessagesPrefab != null)
			_regularWinMessages = Instantiate(_regularWinMessagesPrefab);
	}

	/// <summary>
	/// Prepares a loaded theme for play: it resets the render list, sets tournament panels, creates
	/// the theme UI and resets the spin button, hides the UI when the intro needs it, and then
	/// waits for loading to finish.
	/// </summary>
	public void LoadSlotMachine()
	{
		OffScreenCameras.instance.InitForTheme(_themeConfig);

		// The UI manager is always the first rendering child; the theme UI object is added only
		// when the theme has one.
		_renderingChildren.Clear();

		_renderingChildren.Add(_uiManagerSlotMachine.gameObject);
		_themeLoaded = false;

		UiManager.instance.SetSlotMachineButtonStatus(false);

		// check tournament panel status
		bool tourneyExists = TournamentDataManager.instance.TournamentForThemeExists(_themeConfig._id) && UiManager.instance._enterTournament;
		// A theme can have an ordinary tournament, a progressive one, or neither. The ordinary
		// check also requires the player to have entered a tournament.
		bool progTourneyExists = (TournamentDataManager.instance.TryGetProgressiveTournament(_themeConfig._id) != null);
		if (TournamentGameUiFCE.instance != null)
        {
			if (_gameSettings._hasTournaments)
            {
				GameObject pp = TournamentGameUiFCE.instance._progressivePanel;
				if (pp != null)
                {
					// The progressive panel shows only when both checks pass; when both pass, the
					// plain tournament panel below stays hidden.
					if (tourneyExists && progTourneyExists)
						pp.SetActive(true);
					else
						pp.SetActive(false);
                }

				GameObject tp = TournamentGameUiFCE.instance._tournamentParent.gameObject;
				if (tp != null)
                {
					// The ordinary tournament panel shows only for a non-progressive tournament.
					if (tourneyExists && !progTourneyExists)
						tp.SetActive(true);
					else 
						tp.SetActive(false);
                }
            }
            else
				TournamentGameUiFCE.instance._tournamentParent.gameObject.SetActive(false);
        }

		// A new theme starts with no spin lockouts and no spin yet made.
		_spinLockout = 0;
		_didSpin = false;

		if (OnEarlyLoad != null)
			OnEarlyLoad();

		if (_themeConfig._themeSpecificUIObjectPrefab != null)
		{
			_themeSpecificUIObject = Instantiate(_themeConfig._themeSpecificUIObjectPrefab);
			_themeSpecificUIObject.transform.parent = transform;
			_renderingChildren.Add(_themeSpecificUIObject); // save reference to ui object which is not a child of UiManager._canvas
		}

		var ui = UiManager.instance._slotMachineUi;

		// Turning the spin button off and on makes Unity run its OnDisable and OnEnable again.
		if (ui._spinButton != null)
		{
			ui._spinButton.gameObject.SetActive(false);
			ui._spinButton.gameObject.SetActive(true);
		}

		if (ui._spinButtonCanvas != null)
		{
			ui._spinButtonCanvas.overrideSorting = true;
			ui._spinButtonCanvas.sortingLayerName = "Default";
			ui._spinButtonCanvas.sortingOrder = ui._spinButtonSortingOrder;
		}

		// start slot machine unhidden or hide it on start
		if (!_themeConfig._uiDuringIntroAnim)
		{
			LobbyTopBar.instance.SetUIAlpha(0, 0);
			instance._uiManagerSlotMachine.SetUIAlpha(0, 0);
		}
		
		// The remaining setup runs after the current frame has finished rendering.
		StartCoroutine(WaitForLoaded());
	}

	/// <summary>
	/// Finishes loading one frame later: it marks the machine loaded, registers result and data
	/// callbacks, raises `OnLoad`, records the machine entry, waits three more frames, hides the
	/// loading screen and starts the intro.
	/// </summary>
	IEnumerator WaitForLoaded()
	{
		yield return new WaitForEndOfFrame();

		// `_loaded` gates `OnDisable` cleanup and `SaveData`, so it becomes true only once the
		// theme is set up.
		_loaded = true;
		_state = State.Idle;
		PaylineController.instance.AddDoneShowingResultsCallback(PaylineResultsDone);
		DataPersister.instance.AddOnDataLoadedCallback(DataPersisterOnDataLoaded);
		_model._symbolCollectionManagerModel.SetupForTheme(_themeConfig);

		if (OnLoad != null)
			OnLoad(_themeConfig);

		Debug.Log("SlotMachine.LoadSlotMachine: done! " + _themeId);
		_themeLoaded = true;
		SlotMachineIsEntered();
		WindowManager.instance.RemoveWindowBlock("SlotMachine Loaded");

		// Each non-null yield such as `yield return 1` resumes on the next frame, so these three
		// lines wait three frames before `OnWillHideLoadingScreen` is raised.
		yield return 1;
		yield return 1;
		yield return 1;

		if (OnWillHideLoadingScreen != null)
			OnWillHideLoadingScreen();

		// When a theme selector animation is running, it decides when the intro starts by calling
		// `StartIntro` itself.
		if (ThemeSelectorAnimation._runningInstance != null)
			ThemeSelectorAnimation._runningInstance.OnMachineAfterDoneLoading(StartIntro);
		else
			StartIntro();

		BrainForPausing.instance.StartFpsTracking(_themeId, BrainForPausing.MachineFeature.None, 5f);
		yield break;
	}

	/// <summary>
	/// Raises `OnNowPlayIntro`; a theme that handles it must later call `IntroComplete`.
	/// </summary>
	void StartIntro()
	{
		Debug.Log("SlotMachine.StartIntro");

		// With no intro listener, the intro is treated as finished straight away.
		if (OnNowPlayIntro != null)
			OnNowPlayIntro();
		else
			IntroComplete();
	}

	/// <summary>
	/// Ends the intro: it fades the UI back in when it was hidden for the intro, then either raises
	/// `OnIntroComplete` or, when nothing listens, re-enables the machine buttons itself.
	/// </summary>
	public void IntroComplete()
	{
		_introPlaying = false;

		if (!_themeConfig._uiDuringIntroAnim)
		{
			LobbyTopBar.instance.SetUIAlpha(1, 0.5f);
			_uiManagerSlotMachine.SetUIAlpha(1, 0.5f);
		}

		// When a listener exists, this method leaves the buttons alone, so re-enabling them falls
		// to that listener.
		if (OnIntroComplete != null) 
			OnIntroComplete();
		else 
			UiManager.instance.SetSlotMachineButtonStatus(true);

		UiManager.instance.TryShowEnteringHelp();
	}

	/// <summary>
	/// Has a side effect: under the scatter quest flow the first call for a theme records it, so
	/// each theme's intro is shown once while this instance lives. Outside that flow it always
	/// returns true.
	/// </summary>
	public bool ShouldShowIntro()
	{
		if (QuestManager.instance._scatterFlow)
		{
			if (_introShownThemes == null)
				_introShownThemes = new List<string>();

			if (_introShownThemes.Contains(_themeId))
				return false;
			else
				_introShownThemes.Add(_themeId);
		}

		return true;
	}

	/// <summary>
	/// Restores the bet index once saved data is loaded, using either the per-theme index
	/// dictionary or the last bet amount, depending on the game-settings variant.
	/// </summary>
	void DataPersisterOnDataLoaded(PersistedData data)
	{
		// Per-theme path: a theme with no entry gets its default index, and that index is stored
		// back into the log.
		if (!_gameSettings._isLights && !_gameSettings._isSegaOrAtlanta)
		{
			if (DataPersister.instance._log.betAmounts == null)
				DataPersister.instance._log.betAmounts = new Dictionary<string, int>();
			 
			if (!DataPersister.instance._log.betAmounts.ContainsKey(_themeId))
				DataPersister.instance._log.betAmounts.Add(_themeId, BetAmountManager.GetDefaultBetAmountIndex(_themeId));
			_model._currentBetAmountIndex = DataPersister.instance._log.betAmounts[_themeId];
		}
		else
		{
			// Last-bet path: an amount of zero or less, or one that matches no bet in the table
			// (index -1), falls back to the default index.
			if (DataPersister.instance._log.lastBetAmount <= 0)
			{
				_model._currentBetAmountIndex = BetAmountManager.GetDefaultBetAmountIndex(_themeId);
			}
			else
			{
				_model._currentBetAmountIndex = _model.GetBetAmountIndexForBet(DataPersister.instance._log.lastBetAmount);
				if (_model._currentBetAmountIndex == -1)
					_model._currentBetAmountIndex = BetAmountManager.GetDefaultBetAmountIndex(_themeId);
			}
		}

		// A change of 0 keeps the new index but refreshes the bet balance display and the bet
		// buttons; it only runs while the machine is active.
		if (gameObject.activeInHierarchy)
			ChangeBetIndex(0, false);
	}

	/// <summary>
	/// Turns off-canvas rendering on or off as a group: the lobby top bar, every tracked rendering
	/// child, listeners, and the reel holder animator object.
	/// </summary>
	public void SetChildRendering(bool status)
	{
		Debug.Log("SlotMachine.SetChildRendering status: " + status);

		LobbyTopBar.instance.gameObject.SetActive(status);

		// enable/disable all children
		for (int i = 0, j = _renderingChildren.Count; i < j; i++)
			_renderingChildren[i].SetActive(status);

		if (_OnSetChildRendering != null)
			_OnSetChildRendering(status);

		// also look for the lightshow reel holder
		if (_reelHolderAnimator != null)
			_reelHolderAnimator.gameObject.SetActive(status);
	}

	/// <summary>
	/// Each activation clears autospin and end-of-spin handling and turns off the model's free spin
	/// mode, so a machine never resumes in a mid-spin state.
	/// </summary>
	void OnEnable()
	{
		instance = this;

		_isHandlingEndOfSpin = false;
		SetAutoSpin(false);

		_model.DisableFreeSpinMode();
	}

	/// <summary>
	/// Resets spin tracking and sends a change_machine event only when the theme differs from the
	/// last one entered, then applies the entry bet.
	/// </summary>
	public void SlotMachineIsEntered()
	{
		_spinTracking.Reset();

		// track entering of new machine if needed
		if (_themeId != _lastThemeId)
		{
			TrackingEvent ev = new TrackingEvent(TrackingEventCategory.play, TrackingEventType.change_machine);
			ev.sub5 = _themeId;
			ev.sub6 = TrackingEventSub6.complete.ToString();
			ev.val = Time.time;
			ev.val2 = Time.time - UiManager.instance._slotMachineLoadStartTime;
			ev.cnt = 1;
			ev.previous_machine = _lastThemeId;
			TrackingEngine.UploadEvent(ev, true);
		}
		_lastThemeId = _themeId;

		SetSlotMachineEnterBet();
	}

	/// <summary>
	/// Cleanup runs only for a machine that finished loading: it saves the bet, unhooks the payline
	/// callback, removes the jackpot effect, destroys symbol pools, unloads the model and resets
	/// coin piles.
	/// </summary>
	void OnDisable()
	{
		if (_loaded)
		{
			if (ConsoleLog.instance != null)
				SaveData();

			if (PaylineController.instance != null)
				PaylineController.instance.RemoveDoneShowingResultsCallback(PaylineResultsDone);

			if (_tripleJackpotEffect != null)
			{
				Destroy(_tripleJackpotEffect.gameObject);
				_tripleJackpotEffect = null;
			}

			SymbolPoolManager.DestroyPools();

			_model.UnloadSlotMachine();
			_oocCor = null;

			CoinPileController.OnSlotMachineUnload();
		}
	}

	/// <summary>
	/// Writes the current bet index into the per-theme dictionary; game variants that restore from
	/// the last bet amount skip this, and a missing piece of data is only logged.
	/// </summary>
	public void SaveData()
	{
		if (_gameSettings._isLights || _gameSettings._isSegaOrAtlanta)
			return;

		// The key is added first so that the indexed assignment below always finds an existing
		// entry.
		if (_themeId.IsNotEmpty() && _loaded && DataPersister.instance != null && DataPersister.instance._log != null && DataPersister.instance._log.betAmounts != null)
		{
			if (!DataPersister.instance._log.betAmounts.ContainsKey(_themeId))
				DataPersister.instance._log.betAmounts.Add(_themeId, 0);
			DataPersister.instance._log.betAmounts[_themeId] = _model._currentBetAmountIndex;
		}
		else
		{
			Debug.Log("SlotMachine: not saving because something is null");
		}
	}

	void Update()
	{
        if (Input.GetKeyDown(KeyCode.A))
		{
            instance._simulatorRunning = true;
        }

		// Forces a full garbage collection on the single frame chosen by the spin routine.
		if (Time.frameCount == _gcFrame)
		{
			System.GC.Collect();
		}
	}

	/// <summary>
	/// Runs before the machine is disabled, and only while it is active: it clears the unlocked
	/// theme, sends tracking, stops coin effects and count-ups, cleans up off-screen cameras and
	/// raises `OnBeforeDisable`.
	/// </summary>
	public void BeforeDisable()
	{
		if (!gameObject.activeInHierarchy)
			return;

		_themeUnlocked = null;
		
		_spinTracking.SendAndReset("slot machine disabled", TrackingEventType.spin);

		// stop effects
		SpewManager.instance.StopCoinsLoop();
		_triedToSpin = false;

		if (_gameSettings._isLights && UiManagerLights.instance != null)
			UiManagerLights.instance.AnimateCredits(false);

		if (OffScreenCameras.instance != null)
			OffScreenCameras.instance.CleanAnimationsAndCameras();

		if (OnBeforeDisable != null)
			OnBeforeDisable();
	}

	/// <summary>
	/// Pausing always stops autospin and sends the tracking collected so far.
	/// </summary>
	public void OnPause()
	{
		SetAutoSpin(false);

		if (_spinTracking != null)
			_spinTracking.SendAndReset("game paused", TrackingEventType.spin);
	}

	/// <summary>
	/// Sets autospin, keeps the screen awake during autospin or free spins, updates the spin button
	/// texts, and starts a spin at once when autospin is turned on while idle.
	/// </summary>
	public void SetAutoSpin(bool status)
	{
		_isAutoSpinning = status;
		if (_isHandlingEndOfSpin && status)
			_didQuickStop = false;

		// The device may sleep again only when neither autospin nor active free spins apply.
		Screen.sleepTimeout = (_isAutoSpinning || _isFreeSpinningOrWonFreeSpins) ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;

		if (_uiManagerSlotMachine != null)
		{
			_uiManagerSlotMachine.SetSpinSubText(GetSpinButtonSubText());

			if (GameSettings.instance._isSegaOrAtlanta)
			{
				_uiManagerSlotMachine.SetSpinButtonTexts(GetSpinButtonText(), GetSpinButtonSubText());
				_uiManagerSlotMachine.SetSpinButtonAutoSpin(status);
			}
		}

		// Clearing `_didQuickStop` first matters because `ShouldSpinAgain` refuses a spin after a
		// manual quick stop.
		if (status && (!_isSpinning))
		{
			_didQuickStop = false;
			TrySpinAgain();
		}
	}

	public string GetSpinButtonSubText()
	{
		return _isAutoSpinning ? "Push to Stop" : "Hold for Auto-Spin";
	}

	public string GetSpinButtonText()
	{
		if (GameSettings.instance._isSegaOrAtlanta)
		{
			return _isAutoSpinning ? "AUTO" : "SPIN";
		}

		return string.Empty;
	}

	/// <summary>
	/// Entry point for a spin press. It checks blockers in order, stopping count-ups on the way,
	/// then either starts `SpinReelsRoutine`, or quick-stops a spin already running when
	/// alsoStopReels is true. Autospin passes false, so it never quick-stops.
	/// </summary>
	public void SpinReels(bool alsoStopReels = true)
	{
		// Set before any check, so a press that is turned away still counts as a spin attempt.
		_didSpin = true;

		bool tuningDataNotDownloaded = !TuningDataManager.instance._tuningDataDownloaded;
		if (tuningDataNotDownloaded)
		{
			Debug.Log("SpinReels: not spinning because waiting for tuning data");
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "trying to spin without tuning data");
			return;
		}

		if (LevelUpAnimationBase._block)
		{
			Debug.Log("SpinReels: not spinning because LevelUpAnimationBase._block");
			return;
		}

		SpewManager.instance.StopCoinLoopAudio();

		// if counting up or in the middle of slowing down, stop count up
		if (SpewManager.instance._coinsLoopRunning || IsCountingUp())
        {
			// A press during a credit count-up or coin loop finishes the count-up before the
			// remaining checks run.
			StopCountUp();
        }

		if (QuestRewardScreen._blocking)
		{
			Debug.Log("SpinReels: not spinning because QuestRewardScreen is blocking");
			return;
		}

		if (_isWaitingToSpinFromLockout)
		{
			Debug.Log("SpinReels: not spinning because _isWaitingToSpinFromLockout");
			return;
		}

		if (_isHandlingEndOfSpin)
		{
			Debug.Log("SpinReels: not spinning because _isHandlingEndOfSpin");
			return;
		}

		if (UiManager.instance._getNewestSave)
		{
			Debug.Log("SpinReels: not spinning because _getNewestSave");
			UiManager.instance.GoBack(true, false);
			return;
		}

		if (UiManager.instance.IsShowingBackToLobbyLoading())
		{
			Debug.Log("SpinReels: not spinning because IsShowingBackToLobbyLoading");
			return;
		}

		if (!_isSpinning)
        {
			StartCoroutine(SpinReelsRoutine());
		} 
        else if (alsoStopReels)
		{
			// A second press during a spin becomes a quick stop; the button animates only when a
			// stop animation actually played.
			Debug.Log("SpinReels: not spinning because already spinning");
			bool playedAnimation = DoQuickStop();
			if (playedAnimation)
				_uiManagerSlotMachine.AnimateSpinButton();
		}
		else
		{
			Debug.Log("SpinReels: not spinning because everything failed");
		}
	}

	/// <summary>
	/// Max bet goes to the highest index the table allows in one game-settings variant, and to the
	/// highest index the player can afford in the others.
	/// </summary>
	public void BetMax()
	{
		if (GameSettings.instance._isSegaOrAtlanta)
			ChangeBetIndexToMaxAvailable();
		else
			ChangeBetIndexToMaxAffordable();
	}

	public void BetIncrease()
	{
		ChangeBetIndex(1);
	}

	public void BetDecrease()
	{
		ChangeBetIndex(-1);
	}

	public void BetCycle()
	{
		ChangeBetIndex(1, true);
	}

	/// <summary>
	/// Toggles reel edit mode and returns the resulting state. With forceOn, an active edit mode
	/// stays on instead of toggling off.
	/// </summary>
	public bool SetReelEditMode(bool forceOn = false)
	{
		if (forceOn && _editReelMode) // do nothing, already in edit mode, but canceling it removes the forceOn
			return _editReelMode;

		_editReelMode = !_editReelMode;

		// When spins come from the server, edit mode needs a current spin to edit, so it switches
		// straight back off without one.
		if (_editReelMode && ServerSpinsManager.UseServerSpins)
		{
			if (!ServerSpinsManager.HasSpinsForTheme || ServerSpinsManager.GetCurrentSpin() == null)
			{
				Debug.LogError("cant set reel edit, need to spin first");
				_editReelMode = false;
			}
		}

		ReelManagerView.instance.SetReelEdit(_editReelMode);

		if (_uiManagerSlotMachine._spinButtonBig != null)
			_uiManagerSlotMachine._spinButtonBig.gameObject.SetActive(!_editReelMode);

		return _editReelMode;
	}

	/// <summary>
	/// Restores the bet button look after a spin or free spins: either through the dim behaviour,
	/// or by greying plus and minus at the ends of the bet range. It raises `OnBetChange` in both
	/// cases.
	/// </summary>
	public void SetBetButtonsNormal()
	{
		if (CustomButtonDimBehaviour._instance != null)
        {
            CustomButtonDimBehaviour._instance.SetAll(true);
        }
		else
        {
            UiManager.instance.SetMaxBetGrey(false);

            if (_model.IsMaxBetIndex())
                UiManager.instance.SetBetPlusGrey(true);
            else
                UiManager.instance.SetBetPlusGrey(false);

            if (_model.IsMinBetIndex())
                UiManager.instance.SetBetMinusGrey(true);
            else
                UiManager.instance.SetBetMinusGrey(false);

        }

		if (OnBetChange != null)
			OnBetChange();
	}

	/// <summary>
	/// The bet is frozen while any free spins or special spins remain.
	/// </summary>
	public bool CanChangeBet()
	{
		// no making bets during free spins or special spins or
		if (_model._numSpecialSpins > 0)
			return false;

		if (_model._numFreeSpins > 0)
			return false;

		return true;
	}

	public void SetBetIndex(int newIndex)
	{
		ChangeBetIndex(newIndex - _model._currentBetAmountIndex);
	}

	/// <summary>
	/// Moves the bet index by amt and updates the bet display by the difference in credits. For
	/// example, going from a 100 bet to a 200 bet with no tournament ante adds 100 to the bet
	/// balance. The change is saved at once, and `OnBetAmountChange` fires only when the amount
	/// really changed.
	/// </summary>
	public void ChangeBetIndex(int amt, bool dropToLowestIfOutOfRange = false)
	{
		if (!CanChangeBet())
			return;

		// The old displayed bet is read before the model changes, so that the display moves by the
		// difference.
		double prevBetCredits = CreditBalance.instanceBetAmount.GetCredits();

		// change selected bet amount
		 _model.SetBetIndex(_model._currentBetAmountIndex + amt, dropToLowestIfOutOfRange);
		SaveData();

		// change balance
		double betAmount = _model.GetBetAmount(false);
		// Any tournament ante for the new bet is included in the displayed amount.
		betAmount += TournamentDataManager.instance.GetBetAnteAmount(betAmount);
		CreditBalance.instanceBetAmount.AddCredits(betAmount - prevBetCredits, true, false, CreditBalanceModel.Giver.SlotMachineWin);

		SetBetButtonsNormal();

		// callback
		if (prevBetCredits != betAmount && OnBetAmountChange != null)
			OnBetAmountChange(betAmount);
	}

	/// <summary>
	/// Scans from the highest allowed index down to the first bet that the coin total covers. For
	/// example, with bets 100, 500 and 1000 and 700 coins, it picks index 1. When none is
	/// affordable, nothing changes and `OnMaxBet` is not raised.
	/// </summary>
	public void ChangeBetIndexToMaxAffordable()
	{
		if (!CanChangeBet())
			return;

		int biMax = -1;
		for (int i = _model._maxBetIndex; i >= 0; i--)
		{
			double amt = _model.GetBetAmountForIndex(i);
			if (_model._data.numCoins >= amt)
			{
				biMax = i;
				break;
			}
		}

		if (biMax != -1)
		{
			SetBetIndex(biMax);
			if (OnMaxBet != null)
				OnMaxBet();
		}
	}

	/// <summary>
	/// Jumps straight to the highest allowed index, whatever the balance, and raises `OnMaxBet`.
	/// </summary>
	public void ChangeBetIndexToMaxAvailable()
	{
		if (!CanChangeBet())
			return;

		int biMax = _model._maxBetIndex;

		if (biMax != -1)
		{
			SetBetIndex(biMax);
			if (OnMaxBet != null)
				OnMaxBet();
		}
	}

	/// <summary>
	/// Uses a tenth of the total credits as the spending budget; the bet is lowered only when that
	/// budget exceeds the current bet and a higher bet in the table is not below the budget.
	/// </summary>
	public void AdjustCurrentBetIndex()
	{
		// see if current bet is too high, adjust if needed
		double currentBetAmount = _model.GetBetAmount(false);
		// For example, 10,000 credits give a budget of 1,000.
		double numCredits = CreditBalance.instanceTotalCredits.GetCredits() / 10d;
		if (numCredits > currentBetAmount)
		{
			// find highest bet which is affordable
			int maxAffordableBetIndex = -1;
			// Walks up the table until the first bet that is not below the budget and takes the
			// index before it. For example, with bets 100, 500, 2000, 5000 and a budget of 1000,
			// it stops at 2000 and picks index 1.
			for (int i = 0; i < _model._maxBetIndex; i++)
			{
				if (numCredits > _model._betAmounts[i])
				{
					// this bet is affordable, but is it the max allowed bet
					if (i == _model._maxBetIndex)
						maxAffordableBetIndex = i;
				}
				else
				{
					// this one isn't affordable, save the previous one
					maxAffordableBetIndex = i - 1;
					break;
				}
			}

			// if max affordable index is found, then change it
			if (maxAffordableBetIndex != -1)
			{
				int amt = maxAffordableBetIndex - _model._currentBetAmountIndex;
				ChangeBetIndex(amt);
			}
			else // not found, keep the current index
			{
				ChangeBetIndex(0);
			}
		}
		else
		{
			// keep the current index
			ChangeBetIndex(0);
		}
	}

	/// <summary>
	/// Turns a bet amount into an index, then into a relative change for `ChangeBetIndex`.
	/// </summary>
	public void SetBetIndexByAmount(double betAmount)
	{
		int betIndex = _model.GetBetIndexForAmount(betAmount);
		int index = betIndex - _model._currentBetAmountIndex;
		ChangeBetIndex(index);
	}

	/// <summary>
	/// Chooses the bet on entering a machine: normally the last bet amount, but at XP level 1 or
	/// lower the first non-small bet when small bets are enabled, or otherwise an amount of 0.
	/// </summary>
	public void SetSlotMachineEnterBet()
	{
		double lastBetAmount = PersistedDataLog.GetLog().lastBetAmount;

		// Here for backwards compatibility: If player XP level is 1 then always start at lowest bet.
		// It's recorded as 1 by default when the effective XP level is 0.
		if ((int)DataPersister.instance._data.xpLevel <= 1)
        {
			// Small bets take up the first entries of the table, so their count is the index of
			// the first regular bet.
			if (BetAmountManager._smallBetsEnabled)
				lastBetAmount = _model._betAmounts[BetAmountManager._smallBets.Length];
			else
				lastBetAmount = 0;
        }

		SetBetIndexByAmount(lastBetAmount);
	}

	/// <summary>
	/// Stops the reels early. It returns true when the spin button should animate, either because a
	/// stop was queued during start-up or because the reels actually stopped early.
	/// </summary>
	bool DoQuickStop()
	{
		if (_isStopping)
			return false;

		// While the reels are still starting, the stop is only recorded, and the spin routine
		// carries it out right after the reels begin spinning.
		if (_isStarting)
		{
			_shouldStopAfterStart = true;
			return true;
		}

		// Themes can turn quick stop off, and ReelSpinManager can refuse it at this moment.
		if (!_themeConfig._allowQuickStop)
			return false;

		bool playedAnimation = false;

		if (!ReelSpinManager.instance.CanQuickStop())
			return false;

		// Marks the stop as in progress so that repeat presses do nothing; the next
		// `SpinReelsRoutine` clears it.
		_isStopping = true; // will get reset by spin reels

		Debug.Log("DoQuickStop: StopAllCoroutines on SlotMachine");
		// This stops every coroutine started on this component, including delayed spin-again and
		// coin-pile routines.
		StopAllCoroutines();

		// A successful quick stop also ends autospin, so that `ShouldSpinAgain` does not
		// immediately start another spin.
		_didQuickStop = ReelSpinManager.instance.QuickStop(_model._currentSpinData);
		if (_didQuickStop)
		{
			SetAutoSpin(false);
			playedAnimation = true;
		}

		if (_reelSpinSoundSource != null)
		{
			AudioPlayer.instance.FadeAudioSource(_reelSpinSoundSource, 0.5f, 0, 0, false, true, false);
			_reelSpinSoundSource = null;
		}

		return playedAnimation;
	}

	/// <summary>
	/// Called once for each reel that stops. The spin routine sets `_numReelsSpinning` to the reel
	/// count, so the end-of-spin coroutine starts when the last reel reports in. `OnReelStopLate`
	/// handlers always run after all `OnReelStop` handlers.
	/// </summary>
	public void ReelHasStopped(int reelId)
	{
		_numReelsSpinning--;

		if (OnReelStop != null)
			OnReelStop(reelId);

		if (OnReelStopLate != null)
			OnReelStopLate(reelId);

		if (_numReelsSpinning == 0)
		{
			StartCoroutine(ReelsHaveStoppedCor());
		}
	}

	/// <summary>
	/// With the Conditional attribute, calls to this method are removed at compile time unless
	/// VERBOSE_LOGS is defined.
	/// </summary>
	[Conditional("VERBOSE_LOGS")]
	public static void VerboseLog(string log)
	{
		Debug.Log(Time.realtimeSinceStartup.ToString("N4") + ": " + log);
	}

	/// <summary>
	/// Shows the floating win amount (spin payout plus bonus winnings) only when the settings
	/// enable coin text and the spin was not a big win.
	/// </summary>
	void ShowRegularWinMessages()
	{
		if (_regularWinMessages != null && _gameSettings._animationSettings._hasCoinsTextAnimations && !_gotBigWin)
		{
			// During free spins the text appears 100 units above the free-spin balance target, not
			// at the default spot.
			if (_model._isFreeSpinningOrWonFreeSpins)
			{
				_regularWinMessages.ShowWinAmount(
				  _model._currentSpinResultSummary._totalPayout + _bonusGameWinnings,
				  CreditBalance.instanceFreeSpin._coinTarget.position + new Vector3(0, 100, 0),
				  1.6f,
				  1f,
				  1f);
			}
			else
			{
				_regularWinMessages.ShowWinAmount(_model._currentSpinResultSummary._totalPayout + _bonusGameWinnings, 1.6f, 1f);
			}
		}
	}

	/// <summary>
	/// Copies the current results into the "last" fields; `_lastWinResultSummary` is replaced only
	/// by a spin with a positive payout, so it keeps the most recent win.
	/// </summary>
	public void SetLastSummaryAndLastWinSummary()
	{
		_lastPaylineResults = _model._currentPaylineResults;
		_lastSpinResultSummary = _model._currentSpinResultSummary;
		if (_lastSpinResultSummary != null && _lastSpinResultSummary._totalPayout > 0)
			_lastWinResultSummary = _lastSpinResultSummary;
	}

	public void EmitOnBeforeReelsStopped()
	{
		if (OnBeforeReelsStopped != null)
			OnBeforeReelsStopped();
	}

	public void EmitOnReelsStopped()
	{
		if (OnReelsStopped != null)
			OnReelsStopped();
	}

	public void EmitOnAfterSpinResultCalculation()
	{
		if (OnAfterSpinResultCalculation != null)
			OnAfterSpinResultCalculation(_lastPaylineResults, _lastSpinResultSummary);
	}

	/// <summary>
	/// The blocking hooks run one after another, and each coroutine finishes before the next one
	/// starts.
	/// </summary>
	public IEnumerator EmitOnReelsStoppedBlocking()
	{
		if (OnReelsStopBlocking == null)
			yield break;

		foreach (Func<IEnumerator> cor in OnReelsStopBlocking)
		{
			yield return StartCoroutine(cor());
		}
	}

	public void EmitOnBigWinSequenceDone()
	{
		if (onBigWinSequenceDone != null)
			onBigWinSequenceDone();
	}

	public void EmitOnEndOfSpinSequenceDone()
	{
		if (OnEndOfSpinSequenceDone != null)
			OnEndOfSpinSequenceDone();
	}

	public void EmitCheckQuestCompleteBankroll()
	{
		if (CheckQuestCompleteBankroll != null)
			CheckQuestCompleteBankroll();
	}

	/// <summary>
	/// Waits for the quest check coroutine when one is set; otherwise it ends at once.
	/// </summary>
	public IEnumerator EmitCheckQuestCompleteBlocking()
	{
		if (CheckQuestCompleteBlocking != null)
			yield return StartCoroutine(CheckQuestCompleteBlocking());
	}

	public void EmitOnBeforeShowPaylineResults()
	{
		if (OnBeforeShowPaylineResults != null)
			OnBeforeShowPaylineResults();
	}

	public IEnumerator EmitOnBeforeShowPaylineResultsBlocking()
	{
		if (OnBeforeShowPaylineResultsBlocking == null)
			yield break;

		foreach (Func<IEnumerator> cor in OnBeforeShowPaylineResultsBlocking)
			yield return StartCoroutine(cor());
	}

	public IEnumerator EmitOnAfterShowPaylineResultsBlocking()
	{
		if (OnAfterShowPaylineResultsBlocking == null)
			yield break;

		foreach (Func<IEnumerator> cor in OnAfterShowPaylineResultsBlocking)
			yield return StartCoroutine(cor());
	}

	public void EmitOnShowPaylineResults()
	{
		if (OnShowPaylineResults != null)
			OnShowPaylineResults();
	}

	public void EmitCustomFlowEvent(EventFlow.Arg flowEvent)
	{
		if (OnCustomFlowEvent != null)
			OnCustomFlowEvent(flowEvent);
	}

	public void EmitOnPayout()
	{
		if (OnPayout != null)
			OnPayout();
	}

	public void EmitOnBeforeCreditsAssign()
	{
		if (OnBeforeCreditsAssign != null)
			OnBeforeCreditsAssign();
	}

	public void EmitOnStartFreeSpins(int numFreeSpins)
	{
		if (OnStartFreeSpins != null)
			OnStartFreeSpins(numFreeSpins);
	}

	public IEnumerator EmitOnStartFreeSpinsBlocking(int numFreeSpins)
	{
		if (OnStartFreeSpinsBlocking != null)
		{
			foreach (Func<int, IEnumerator> cor in OnStartFreeSpinsBlocking)
				yield return StartCoroutine(cor(numFreeSpins));
		}
	}

	/// <summary>
	/// Reports the free spins won on the last summary, so `_lastSpinResultSummary` must already
	/// hold the current spin.
	/// </summary>
	public void EmitOnRetriggerFreeSpins()
	{
		if (OnRetriggerFreeSpins != null)
			OnRetriggerFreeSpins(_lastSpinResultSummary._freeSpins);
	}

	public void EmitOnBeforeFreeSpinsSummary(double fsPayout)
	{
		if (OnBeforeFreeSpinsSummary != null)
			OnBeforeFreeSpinsSummary(fsPayout);
	}

	public void EmitOnBeforeFreeSpinsCountUp()
	{
		if (OnBeforeFreeSpinsCountUp != null)
			OnBeforeFreeSpinsCountUp();
	}

	public void EmitOnEndFreeSpins(double fsPayout)
	{
		if (OnEndFreeSpins != null)
			OnEndFreeSpins(fsPayout);
	}

	public void EmitOnAfterFreeSpinsSummary(double fsPayout)
	{
		if (OnAfterFreeSpinsSummary != null)
			OnAfterFreeSpinsSummary(fsPayout);
	}

	/// <summary>
	/// With no subscriber the minigame starts; with several, only the last handler's answer counts.
	/// </summary>
	public bool EmitShouldStartMinigame()
	{
		if (ShouldStartMinigame != null)
			return ShouldStartMinigame();

		return true;
	}

	public bool EmitShouldPlayBonusGameWinAccent()
	{
		if (ShouldPlayBonusGameWinAccent != null)
			return ShouldPlayBonusGameWinAccent();

		return true;
	}

	/// <summary>
	/// After the last reel stops, this saves, clears the popup queue, runs the whole
	/// SlotMachineFlow, and then restores the queue. Themes without the new-flow setting only get
	/// an error log.
	/// </summary>
	public IEnumerator ReelsHaveStoppedCor()
	{
		if (_themeConfig._useNewFlow)
		{
			// The gameplay simulator skips saving after each spin.
			if (!_gameplaySimulator)
				DataPersister.instance.SaveData();

			yield return 1;

			// Save and clear window queue, new flow handles popups
			WindowManager.instance.SaveAndClearQueue();
			// The queue is saved and cleared before the flow so that its own popups decide the
			// order; queued windows come back through `RestoreQueue` at the end.
			WindowManager.instance.RemoveWindowBlock("Spin Complete");

			// Start new flow
			SlotMachineFlow flow = Core.Get<SlotMachineFlow>();
			yield return StartCoroutine(flow.ReelsHaveStopped());

			if (OnBeforeEndOfSpinSequence != null)
				OnBeforeEndOfSpinSequence();

			// Can shove special accents into queue if needed
			WindowManager.instance.RestoreQueue();
			yield break;

		}

		Debug.LogError("Old flow is obsolete.");

		yield break;
	}

	/// <summary>
	/// Free spin mode ends once no free spins or special spins remain. For example, 0 free and 1
	/// special keeps it running.
	/// </summary>
	public void CheckFreeSpinningDone()
	{
		if (_model._isFreeSpinningOrWonFreeSpins && _model._numFreeSpins + _model._numSpecialSpins <= 0)
			OnFreeSpinningDone();
	}

	public void TrackFreeSpinResults()
	{
	}

	public bool shouldShowBigTextAnimation
    {
		get
        {
			if (_gameSettings._animationSettings._hasBigWinBanners)
				return true;
			else
				return false;
        }
    }

	/// <summary>
	/// Uses the custom big-win skin only when it exists. A five-of-a-kind banner wins over nothing
	/// else, because it shows only when there is no big win.
	/// </summary>
	void ShowBigWin(SpinResultSummary summary, bool gotBigWin, bool gotFiveOfAKind)
	{
		if (_bigWin._customBigWinSkin != null)
		{
			if (_bigWin._customBigWinSkin._containsFiveOfAKind && gotFiveOfAKind && (!gotBigWin))
			{
				_bigWin.Show5InARow(summary);
			}
			else if (gotBigWin)
			{
				_bigWin.ShowBigWin(summary);
			}
		}
	}

    // custom, this is for 5 banner
    public bool GotFiveOfAKind(SpinResultSummary summary)
	{
		// The number of payline results of the current spin
		int numReels = _model._currentPaylineResults.Count;

		// True when any payline result covers as many symbols as the machine has reels.
		bool GotFiveOfAKind = false;
		for (int i = 0; i < numReels; i++)
		{
			PaylineResult result = _model._currentPaylineResults[i];
			if (result._count == _model._reelsConfig._NumReels)
			{
				GotFiveOfAKind = true;
				break;
			}
		}

		return GotFiveOfAKind;
	}

	/// <summary>
	/// Restarts the coin pile coroutine, stopping any earlier one, and does so only when a pile
	/// controller exists.
	/// </summary>
	public void ShowCoinPile()
	{
		if (SpewManager.instance._pile != null)
		{
			if (_pileCor != null)
				StopCoroutine(_pileCor);

			_pileCor = PileCor();
			StartCoroutine(_pileCor);
		}
	}

	/// <summary>
	/// Waits for the pile delay, then explodes coins toward the right balance and plays a coin
	/// sound. It exits early when the theme disables the pile, when the payout is zero, on a big
	/// win, or on five of a kind when that is disabled.
	/// </summary>
	IEnumerator PileCor()
	{
		if (_themeConfig._disablePileCoinsAnimation)
		{
			_pileCor = null;
			yield break;
		}

		if (_model._currentSpinResultSummary._totalPayout <= 0) // this happens for example in barn buddy/money cattle on a refund spin
		{
			_pileCor = null;
			yield break;
		}

		CoinPileController pile = SpewManager.instance._pile;

		// The delay is counted down in 0.1 s steps so that a new spin can end the wait early; the
		// pile still plays after that early exit.
		float waitTime = pile._delayTime;
		while (waitTime > 0)
		{
			yield return new WaitForSeconds(0.1f);
			if (_isSpinning)
				break;
			waitTime -= 0.1f;
		}

		if (OnBeforePileSpew != null)
			OnBeforePileSpew();

		// Big wins have their own presentation, so no pile appears; `OnBeforePileSpew` is still
		// raised before this check.
		if (_model._gotBigWin)
		{
			_pileCor = null;
			yield break;
		}

		if (_themeConfig._disablePileCoinsOn5OAK && _model._got5OAK)
		{
			_pileCor = null;
			yield break;
		}

		// Coins fly toward the free-spin balance during free spins and toward the total credits
		// otherwise.
		CreditBalance credits = _model._isFreeSpinningOrWonFreeSpins ? CreditBalance.instanceFreeSpin : CreditBalance.instanceTotalCredits;

		if (pile != null)
		{
			if (!pile._useCustomPosition)
			{
				Vector3 pos = credits._coinTarget != null ? credits._coinTarget.position : credits.transform.position;
				pile.SetTarget(pos);
			}

			// play sound
			bool playFromTop = false; // this will execute "EmitTop" particle method below

			if (playFromTop)
				pile.EmitTop(1, 0.2f);
			else
				pile.Explode(1);

			FCSoundClip coinSound = null;
			// Payout as a multiple of the last bet picks the sound. For example, 250 on a 100 bet
			// is 2.5, which plays the first burst, while 500 on 100 is 5, which plays the second
			// burst. Exactly 3 still counts as the first.
			double times = _model._currentSpinResultSummary._totalPayout / _model._lastBetAmount;

			if (times > 0 && times <= 3)
				coinSound = playFromTop ? AudioPlayer.instance._globalAudio._coinRainSound : AudioPlayer.instance._globalAudio._coinBurstSound;
			else if (times > 3 && !_model._gotBigWin)
				coinSound = playFromTop ? AudioPlayer.instance._globalAudio._coinRainSound2 : AudioPlayer.instance._globalAudio._coinBurstSound2;

			PlaySound(coinSound);
		}

		_pileCor = null;
	}

	/// <summary>
	/// Spews bonus XP stars from each reel symbol listed in the summary's bonus XP positions; the
	/// reel and symbol arrays are read in pairs by index.
	/// </summary>
	void AddBonusExperience(SpinResultSummary summary, SpinTracking spinTracking)
	{
		if (summary._bonusXp != null)
		{
			for (int i = 0, j = summary._bonusXp._symbolPositions.Length; i < j; i++)
			{
				ReelSymbol symbol = ReelManagerView.instance.GetSymbols(summary._bonusXp._reelPositions[i])[summary._bonusXp._symbolPositions[i]];

				Transform t = symbol._SymbolRoot;
				_model._xp._view.AddFakeExperienceWithSpewingStars(_model._lastBetAmountXp, t, _model.GetExpStarAmount());
			}
		}
	}

	/// <summary>
	/// Returns the first theme that unlocks at the player's next level, skipping themes tagged as
	/// coming soon.
	/// </summary>
	SlotMachineLobbyConfig GetThemeUnlocked()
	{
		foreach (ThemeSpecificSettings setting in _gameSettings._themeSpecificSettings)
		{
			if (setting != null && setting.RequiresLevel() && ((_model._xp._expLevel + 1) == setting._unlockLevel) && setting._theme._TagType != ThemeSelectorTags.TagType.ComingSoon)
			{
				return setting._theme;
			}
		}

		return null;
	}

	internal void RunOnEndMinigame(MiniGameBase miniGameBase, TreasurePrize genericCoinPrize, bool showCongrats)
	{
		if (OnEndMinigame != null)
			OnEndMinigame(miniGameBase, genericCoinPrize, showCongrats);
	}

	//
	// helper methods
	//
	public bool WonXInARow(int num, bool ignoreSpecialSymbols = false)
	{
		return _model._currentSpinData.WonXInARow(num, ignoreSpecialSymbols);
	}

	public PaylineResult WonXInARowOnPaylineWithSymbol(int num, SymbolValue symbol)
	{
		return _model._currentSpinData.WonXInARowOnPaylineWithSymbol(num, symbol);
	}

	/// <summary>
	/// Finds the result with the highest symbol count (the first one when counts tie) and returns
	/// it only when that count equals num. For example, counts 3, 5, 4 with num 5 return the second
	/// result; with num 4 they return null.
	/// </summary>
	public PaylineResult WonXInARowOnPayline(int num, List<PaylineResult> results, bool ignoreSpecialSymbols = false)
	{
		PaylineResult ret = null;
		if (results != null && results.Count > 0)
		{
			int highestSymbolCount = -1;
			for (int i = 0; i < results.Count; i++)
			{
				PaylineResult result = results[i];
				// When asked, bonus and scatter results are left out of the comparison.
				if (ignoreSpecialSymbols && (result._symbol == SymbolValue.Hi_Bonus || result._symbol == SymbolValue.Hi_Scatter))
					continue;

				if (result._count > highestSymbolCount)
				{
					ret = result;
					highestSymbolCount = result._count;
				}
			}

			if (highestSymbolCount == num)
				return ret;
		}

		return null;
	}

	/// <summary>
	/// True on the spin that first awards free spins. The feature flag can turn this off entirely.
	/// </summary>
	public bool WonFreeSpins(SpinResultSummary resultOverride = null)
	{
		if (GameGenieHelper.IsFeatureDisabled(GameGenieHelper.Feature.FreeSpins))
			return false;

		// With a summary given, it checks that summary's free spins and that free spin mode is not
		// already on.
		if (resultOverride != null)
			return resultOverride._freeSpins > 0 && !_inFreeSpinModeOrWonFreeSpins;

		// Otherwise it needs no free spins before this spin, some now, and no retrigger on the
		// final free spin.
		return !_model._retriggerOnFinalFreeSpin && _prevNumFreeSpins == 0 && _model._numFreeSpins > 0;
	}

	/// <summary>
	/// A retrigger: free spins were already pending before this spin and the summary (by default
	/// the last one) awards more.
	/// </summary>
	public bool WonMoreFreeSpins(SpinResultSummary resultOverride = null)
	{
		SpinResultSummary result = resultOverride ?? _lastSpinResultSummary;
		return _prevNumFreeSpins > 0 && result != null && result._freeSpins > 0;
	}

	// true if an effect should be played
	public bool _isFreeSpinningOrWonFreeSpins
	{
		// `_doneFreeSpinning` turns this off as soon as free spinning ends, even if the model
		// still reports the mode.
		get
		{
			return (_model._isFreeSpinningOrWonFreeSpins && (!_doneFreeSpinning));
		}
	}

	public bool IsSpecialSpinning()
	{
		return _model._specialSpinCount > 0;
	}

	/// <summary>
	/// Also counts special spins won but not yet started.
	/// </summary>
	public bool IsSpecialSpinningOrWonSpecialSpins()
	{
		return _model._numSpecialSpins > 0 || _model._specialSpinCount > 0;
	}

	public double GetWinRatio()
	{
		return _model._currentSpinResultSummary.GetWinRatio();
	}

	/// <summary>
	/// Handles a first award or a retrigger of free spins: it raises events, plays accent sounds,
	/// creates the effect, credits the free-spin balance, runs the blocking start hooks, and greys
	/// the bet buttons.
	/// </summary>
	IEnumerator HandleFreeSpins(SpinResultSummary summary)
	{
		// Takes the count before the blocking hooks run, so every hook receives the same number.
		int numFreeSpins = _model._numFreeSpins;

		if (WonFreeSpins())
		{
			_inFreeSpinModeVfx = true;

			if (OnStartFreeSpins != null)
				OnStartFreeSpins(numFreeSpins);

			// Optional predicates that are unset count as true, so the default sounds and effect
			// play.
			bool shouldPlaySound = ShouldPlayFreeSpinsWinAccent == null ? true : ShouldPlayFreeSpinsWinAccent();
			if (shouldPlaySound)
			{
				FCSoundClip snd = AudioPlayer.instance._globalAudio._defaultToScatterSound;
				if (FCSoundClip.IsValid(snd))
					AudioPlayer.instance.PlaySoundEffect(snd, 0, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important);
			}

			if (GameSettings.instance._isBbc)
			{
				if (AudioPlayer.instance._globalVo != null && FCSoundClip.IsValid(AudioPlayer.instance._globalVo._freeGamesStartVO))
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo._freeGamesStartVO, 1, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important);
			}

			bool shouldMakeFreeSpinsEffect = ShouldUseDefaultFreeSpinsEffect == null ? true : ShouldUseDefaultFreeSpinsEffect();
			if (shouldMakeFreeSpinsEffect)
				TryCreateFreeSpinsEffect();

			// add free spins to model and credit balance

			if (TournamentDataManager.instance.GuamStyleTournamentPoints())
				CreditBalance.instanceFreeSpin.AddCredits(_model._freeSpinPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin, "<sprite=0>");
			else
				CreditBalance.instanceFreeSpin.AddCredits(_model._freeSpinPayout, false, false, CreditBalanceModel.Giver.SlotMachineWin);

			// While the start-screen hooks run, this flag stays true and bet changes are refused
			// elsewhere.
			_inFreeSpinsStartScreen = true;

			if (OnStartFreeSpinsBlocking != null)
			{
				foreach (Func<int, IEnumerator> cor in OnStartFreeSpinsBlocking)
					yield return StartCoroutine(cor(numFreeSpins));
			}
			_inFreeSpinsStartScreen = false;

			// Bet buttons stay greyed while free spins remain.
			if (numFreeSpins > 0)
			{
				UiManager.instance.SetBetMinusGrey(true);
				UiManager.instance.SetBetPlusGrey(true);
				UiManager.instance.SetMaxBetGrey(true);
			}
			else
			{
				SetBetButtonsNormal();
			}
		}
		else
		{
			// Retrigger path: the accent and voice-over play, then listeners receive the extra
			// spins from the last summary.
			if (WonMoreFreeSpins())
			{
				bool shouldPlaySound = ShouldPlayFreeSpinsWinAccent == null ? true : ShouldPlayFreeSpinsWinAccent();
				if (shouldPlaySound)
				{
					AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._defaultToScatterSound, 0, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important);
					PlayRetriggerVoiceOver();
				}

				if (GameSettings.instance._isBbc)
				{
					PlayRetriggerVoiceOver();
				}

				if (OnRetriggerFreeSpins != null)
					OnRetriggerFreeSpins(_lastSpinResultSummary._freeSpins);
			}
		}
	}

	/// <summary>
	/// Plays the retrigger voice-over when that clip is present and valid.
	/// </summary>
	void PlayRetriggerVoiceOver()
	{
		if (AudioPlayer.instance._globalVo != null && FCSoundClip.IsValid(AudioPlayer.instance._globalVo._lights_VO_Retrigger))
			AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalVo._lights_VO_Retrigger, 0, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important);
	}

	/// <summary>
	/// Keeps at most one free-spin effect, placed on the reels; it returns false when there is no
	/// prefab or one already exists.
	/// </summary>
	public bool TryCreateFreeSpinsEffect()
	{
		Transform freeSpinEffectPrefab = _uiManagerSlotMachine._freeSpinEffectPrefab;

		if (freeSpinEffectPrefab != null && _currentFreeSpinEffect == null)
		{
			_currentFreeSpinEffect = Instantiate(freeSpinEffectPrefab);
			_currentFreeSpinEffect.parent = transform;
			_currentFreeSpinEffect.position = _reelsHolder.position;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns whether an effect was removed.
	/// </summary>
	public bool TryDestroyFreeSpinsEffect()
	{
		if (_currentFreeSpinEffect != null)
		{
			Destroy(_currentFreeSpinEffect.gameObject);
			_currentFreeSpinEffect = null;
			return true;
		}

		return false;
	}

	void CoinHitCallback(double amount)
	{
	}

	/// <summary>
	/// Saves after an optional delay; zero or negative values save on the same frame.
	/// </summary>
	public IEnumerator SaveAfterDelay(float delay)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);

        DataPersister.instance.SaveData();
	}

	/// <summary>
	/// Starts the out-of-coins flow: only one runs at a time, any block predicate can stop it, and
	/// otherwise it ends autospin and shows the message before starting the offer coroutine.
	/// </summary>
	public void DoOutOfCoins(float windowDelay = 0)
	{
		if (_oocCor != null)
		{
			Debug.Log("DoOutOfCoins: already in ooc flow, doing nothing");
			return;
		}

		// check if any block callbacks have been added
		foreach (var cb in _shouldBlockOocFlow)
		{
			// The first predicate that returns true ends the flow without starting anything.
			if (cb())
			{
				Debug.Log("DoOutOfCoins: blocked by ooc callback");
				return;
			}
		}

		Debug.LogWarning("DoOutOfCoins: OUT OF COINS!!!");
		SetAutoSpin(false);

		if (InformationMessages.instance != null)
		{
			InformationMessages.instance.ShowOutOfCoins();
			if (_gameSettings._isSegaOrAtlanta)
			{
				CreditBalance.instanceLastWin.Reset();
			}
		}

		// based on settings and this ooc session we show an offer/ads first and pause the flow
		_oocCor = StartCoroutine(OutOfCoinsCor(windowDelay));
	}

	//When the player runs out of coins we may show a special offer before actually resetting, this is picked up and added here
	IEnumerator OutOfCoinsCor(float windowDelay)
	{
		// save and track the out of coins event at most once a minute
		if (System.DateTime.UtcNow >= _oocEventLimiter)
		{
			// Tracks and force-uploads the save at most once a minute; `_oocEventLimiter` starts
			// at DateTime.MinValue, so the first event always passes.
			_oocEventLimiter = System.DateTime.UtcNow.AddMinutes(1);
			DataPersister.instance.SaveData(forceUploadSave: true);
            TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play, TrackingEventType.out_of_coin) { bet = (ulong)_model.GetBetAmount(false) }, true);
		}


		// The gameplay simulator skips the window delay.
		float delay = windowDelay;
		if (_gameplaySimulator)
			delay = 0;


		yield return new WaitForSeconds(delay);

		// The piggy bank is offered only when the previous out-of-coins event showed a promo or
		// the store, the bank should be highlighted, and its content is downloaded.
		bool showPiggyBank = _showedPromoOrCoinStorePrev && PiggyBankWindow.ShouldHighlightPiggyBank(true);
		if (showPiggyBank && !DownloadManager.instance.IsThemeDownloaded("piggy-bank")) // also NEED to download piggy bank
		{
			showPiggyBank = false;
		}

		if (!showPiggyBank)
		{
			// Promo order: first an active sale, then an out-of-coins promo matching tournament
			// availability, then the no-tournament variant; when all fail, the coin store opens.
			bool foundPromo = PromoManager.TriggerPromo(PromoInfo.TriggerType.Active, PromoInfo.PromoType.Sale, true);

			if (!foundPromo)
			{
				var trigger = TournamentDataManager.instance.CanPlayInTournament() ? PromoInfo.TriggerType.OocTourney : PromoInfo.TriggerType.OocNoTourney;
				foundPromo = PromoManager.TriggerPromo(trigger, PromoInfo.PromoType.None, true);

				if (!foundPromo && trigger == PromoInfo.TriggerType.OocTourney)
				{
					foundPromo = PromoManager.TriggerPromo(PromoInfo.TriggerType.OocNoTourney, PromoInfo.PromoType.None, true);
				}
			}

			if (foundPromo)
			{
				yield return new WaitForSeconds(1);
			}
			else
				UiManager.instance.ShowIAPScreen(true);

			_showedPromoOrCoinStorePrev = true;
		}
		else
		{
			UiManager.instance.ShowPiggyBankWindow();
			_showedPromoOrCoinStorePrev = false;

			yield return new WaitForSeconds(1);
		}

		//show the ooc tab in IAP screen
		DataPersister.instance._data.oocDate = ServerTimeManager.instance.GetServerTimeUtcNow(false);

		// The flow counts as running until all blocking windows close, so a new out-of-coins event
		// cannot overlap the offers.
		while (WindowManager.instance.IsBlocked())
			yield return null;

		Debug.Log("OutOfCoinsCor: ooc flow complete");
		_oocCor = null;
	}

	/// <summary>
	/// Next time an out-of-coins event may be tracked and force-saved; see `OutOfCoinsCor`.
	/// </summary>
	System.DateTime _oocEventLimiter = System.DateTime.MinValue;

	/// <summary>
	/// Leaves free spin mode. The visuals, bet buttons and save are skipped while a simulator runs.
	/// </summary>
	public void OnFreeSpinningDone()
	{
		_doneFreeSpinning = true;
		_inFreeSpinModeOrWonFreeSpins = false;
		_inFreeSpinModeVfx = false;

		if (!_gameplaySimulator && !_simulatorRunning)
		{
			if (SliderFreeSpins.instance != null)
				SliderFreeSpins.instance.Hide();

			TryDestroyFreeSpinsEffect();
			SetBetButtonsNormal();
			Brain.instance.SaveSoon();
		}
	}

	public string GetFreeSpinsText(int cnt)
	{
		return string.Format("{0} free spins", cnt);
	}

	public string GetFreeSpinResultsText(int numFreeSpins, double payout)
	{
		return string.Format("{0:N0}] with [{1}] free spins[", payout, numFreeSpins);
	}

	/// <summary>
	/// Uses the singular wording for exactly one play.
	/// </summary>
	public string GetMinigamePlaysText(int cnt)
	{
		if (cnt == 1)
			return "a free mini-game play";

		return string.Format("{0} free mini-game plays", cnt);
	}

	/// <summary>
	/// Called when payline results finish showing, and continues an autospin or free spin sequence
	/// when allowed.
	/// </summary>
	void PaylineResultsDone()
	{
		if (ShouldSpinAgain())
			StartCoroutine(SpinAgainWithDelayCor(0.1f)); // added a very small delay to allow score to refresh after last win
	}

	/// <summary>
	/// Spins again after the default no-win delay (0.5 s), and only while the machine is active.
	/// </summary>
	public void SpinAgain()
	{
		if (!gameObject.activeInHierarchy)
			return;

		StartCoroutine(SpinAgainWithDelayCor(SlotMachine._defaultSpinDelay));
	}

	IEnumerator SpinAgainWithDelayCor(float delay)
	{
		if (delay > 0)
			yield return new WaitForSeconds(delay);
			
		TrySpinAgain();
	}

	/// <summary>
	/// Checks again just before spinning; delayed calls depend on this, because conditions can
	/// change during the wait.
	/// </summary>
	public void TrySpinAgain()
	{
		if (ShouldSpinAgain())
			SpinReels(false);
	}

	/// <summary>
	/// Decides whether another spin should start on its own. Blocking conditions come first, then
	/// special spins, free spins (unless the non-auto option is set), a pending spin attempt, a
	/// manual quick stop (which refuses), and finally autospin.
	/// </summary>
	bool ShouldSpinAgain()
	{
		// valid spin again cases:
		// - free spin mode
		// - autospin is on
		// - can still pay for spins
		// - debug mode forced spin again

		// if not enabled or inactive, don't spin again
		if (!enabled || !gameObject.activeInHierarchy)
			return false;

		// UI transitions and other UI states block an automatic spin.
		if (UiManager.instance._inStateTransition)
			return false;

		if (UiManager.instance._state != UiState.SlotMachine)
			return false;

		// if doing something special, don't spin again (credit count up, victory screen, level up)
		if (_isHandlingEndOfSpin)
			return false;

		if (IsCountingUp())
			return false;

		if (SpewManager.instance._coinsLoopRunning)
			return false;

		if (_editReelMode)
			return false;

		// spin again if in free spins
		if (_model._numSpecialSpins > 0)
			return true;

		// With the non-auto free spin option on, each free spin waits for a press.
		if (_model._isFreeSpinningOrWonFreeSpins && _model._numFreeSpins > 0)
		{
			if (OptionsScreen._nonAutoFreeSpin)
				return false;
			else
				return true;
		}

		// A press that was turned away earlier is retried ahead of the quick-stop check.
		if (_triedToSpin)
			return true;

		// A manual quick stop ends autospinning; a forced one does not.
		if (_didQuickStop && !_forcedQuickStop)
			return false;

		// spin again if autospinning
		if (_isAutoSpinning)
			return true;

		return false;
	}

	/// <summary>
	/// Clears the previous spin's visuals: it resets paylines, stops coroutines and animations on
	/// every visible 2D symbol, raises `OnResetForSpin`, stops count-ups and resets the off-screen
	/// cameras.
	/// </summary>
	public void ResetSymbolsAndPaylineForSpin()
	{
		PaylineController.instance.ResetForSpin();

		ReelManagerView.instance.ForEachReel(reel =>
		{
			foreach (var rs in reel._symbolsVisible)
			{
				if (rs is ReelSymbol2D rs2d)
				{
					rs2d.StopAllCoroutines();
					rs2d.StopPlayingAnimation();
				}
			}
		});

		if (OnResetForSpin != null)
			OnResetForSpin();

		// A new spin jumps the balances straight to their final values.
		StopCountUp();

		// reset cameras
		OffScreenCameras.instance.ResetForSpin();
	}

	/// <summary>
	/// Stops every running balance count-up and the coin loop. While the quest reward screen
	/// blocks, the free-spin balance keeps animating.
	/// </summary>
	public void StopCountUp()
	{
		// stop count ups
		if (CreditBalance.instanceLastWin != null)
			CreditBalance.instanceLastWin.StopCreditsAnimation(false);

		if (CreditBalance.instanceTotalCredits != null)
			CreditBalance.instanceTotalCredits.StopCreditsAnimation(false);

		if (CreditBalance.instanceFreeSpin != null && !QuestRewardScreen._blocking)
			CreditBalance.instanceFreeSpin.StopCreditsAnimation(false);

		if (CreditBalance.instanceGems != null)
			CreditBalance.instanceGems.StopCreditsAnimation(false);

		SpewManager.instance.StopCoinsLoop();

		if (_gameSettings._isLights && UiManagerLights.instance != null)
			UiManagerLights.instance.AnimateCredits(false);
	}

	/// <summary>
	/// True while any balance display is still counting.
	/// </summary>
	public bool IsCountingUp()
	{
		if (CreditBalance.instanceLastWin != null && CreditBalance.instanceLastWin._uiIsUpdating) return true;
		if (CreditBalance.instanceTotalCredits != null && CreditBalance.instanceTotalCredits._uiIsUpdating) return true;
		if (CreditBalance.instanceFreeSpin != null && CreditBalance.instanceFreeSpin._uiIsUpdating) return true;
		if (CreditBalance.instanceGems != null && CreditBalance.instanceGems._uiIsUpdating) return true;

		return false;
	}

	/// <summary>
	/// The spin itself: it checks the button, level-up and balance, then pays, resets visuals,
	/// waits out lockouts, builds the board, runs blocking hooks, starts the reels, and carries out
	/// any stop pressed during start-up. Each early exit leaves `_state` unchanged.
	/// </summary>
	IEnumerator SpinReelsRoutine()
	{
		if (!_uiManagerSlotMachine._spinButton.enabled)
		{
			Debug.Log("not spinning: spin button is not enabled");
			yield break;
		}

		if (ExpManager.instance.IsLevelingUp())
		{
			Debug.Log("not spinning: we are leveling up");
			yield break;
		}

		if (_tripleJackpotEffect != null)
			_tripleJackpotEffect.StopAnimation();

		_stoppedAnimatingSymbols = false;

		// Debug check: a gap of 900 or more either way between the stored coins and the displayed
		// balance cancels the spin.
		if (_creditBalanceDebug && !_inFreeSpinModeVfx)
		{
			double view = CreditBalance.instanceTotalCredits._displayedCredits;
			ObscuredDouble model = DataPersister.instance._data.numCoins;
			Debug.Log("CreditBalanceDebug: model=" + ((double)model).ToString("N0") + " view=" + (view).ToString("N0"));
			double viewDiff = model - view;
			if (viewDiff >= 900 || viewDiff <= -900)
			{

				Debug.LogError("credit balance mismatch!");
				_triedToSpin = false;
				yield break;
			}
		}

		// the user can hit the spin button way before EveryBodyJazz is called
		_model.InvokeOnBeforeSpinStart();

		// check pre-conditions for spin: can still pay for it, result has been generated, no lockout, spin sound has been loaded
		if (!_model.CanPayForSpin())
		{
			// Out of coins starts the out-of-coins flow and clears `_triedToSpin`, so that
			// `ShouldSpinAgain` does not retry.
			DoOutOfCoins();
			Debug.Log("not spinning: out of coins");
			_triedToSpin = false;
			yield break;
		}

		// Without server spins left, an error dialog opens instead of a spin.
		if (!ServerSpinsManager.HasMoreSpins())
		{
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "ServerSpinsManager.OutOfSpins");
			yield break;
		}

		// From here on the machine counts as spinning, so further presses become quick stops
		// rather than new spins.
		_state = State.Spinning;

		_model.InitSpin();

		// animate spin button
		_uiManagerSlotMachine.AnimateSpinButton();

		// Bet buttons are greyed for free spins, special spins and the free max-bet quest.
		if (_model._numFreeSpins > 0 || _model._numSpecialSpins > 0 || QuestManager.instance.IsFreeMaxBetQuest())
		{
			UiManager.instance.SetBetMinusGrey(true);
			UiManager.instance.SetBetPlusGrey(true);
			UiManager.instance.SetMaxBetGrey(true);
		}
		else
		{
			SetBetButtonsNormal();
		}

		// Cleared before `_totalFreeSpins` is counted, so the free spin test reflects the model
		// again.
		_doneFreeSpinning = false;

		// reset for next spin
		ResetSymbolsAndPaylineForSpin();

		// disable and hide free spins banner if needed
		_model.DisableFreeSpinMode();

		UiManager.instance.SetSlotMachineButtonStatusForSpin(false);

		// count how many spins done
		if (_model._isFreeSpinningOrWonFreeSpins)
			_totalFreeSpins++;

		// pay for spin from balance if needed
		SlotMachineModel.SpinType spinType = _model.PayCreditsToSpin();

		// Free spins add to the bonus game's free spin tally.
		if (spinType == SlotMachineModel.SpinType.FreeSpin)
			_bonusGameFreeSpinsDone += 1;

		if (!_simulatorSkipLogs)
		{
			if (spinType == SlotMachineModel.SpinType.Paid)
			{
				Debug.Log("SpinReels: Paid spin. bet=" + _model._lastBetAmount.ToString("N0") + " newBalance=" + DataPersister.instance._data.numCoins.ToString("N0") + " autospin=" + _isAutoSpinning + " theme=" + (_themeConfig == null ? "null" : _themeConfig._id));
			}
			else if (spinType == SlotMachineModel.SpinType.FreeSpin)
			{
				Debug.Log("SpinReels: Free spin. bet=" + _model._lastBetAmount.ToString("N0") + " freeSpinsLeft=" + _model._numFreeSpins + " theme=" + (_themeConfig == null ? "null" : _themeConfig._id));
			}
			else if (spinType == SlotMachineModel.SpinType.Special)
			{
				Debug.Log("SpinReels: Special spin. bet=" + _model._lastBetAmount.ToString("N0") + " specialSpinCount=" + _model._specialSpinCount + " theme=" + (_themeConfig == null ? "null" : _themeConfig._id));
			}
		}

		_model.ActivateOverridedForcedWin();
		// The spin counter returned here feeds the garbage-collection schedule below.
		int numSpins = _model.IncrementSpinCounter(spinType);

		//every ten paid spins clear out some memory to avoid unity crashing issues
		if (spinType == SlotMachineModel.SpinType.Paid)
		{
			// For example, paid spin number 20 on frame 500 schedules a collection for frame 510,
			// which `Update` then carries out.
			if (numSpins % 10 == 0)
				_gcFrame = Time.frameCount + 10;
		}

		// Reset for the new spin: stopping and quick-stop flags clear, `_isStarting` marks the
		// start-up phase for `DoQuickStop`, and bonus winnings return to zero.
		_spinStartTime = Time.time;
		_isStopping = false;
		_isStarting = true;
		_didQuickStop = false;
		_forcedQuickStop = false;
		_shouldStopAfterStart = false;
		_bonusGameWinnings = 0;

		// Payment has already happened when this wait starts; while it lasts, `SpinReels` turns
		// away new presses.
		while (_spinLockout > 0)
		{
			Debug.Log("spin lockout: " + _spinLockout);
			_isWaitingToSpinFromLockout = true;
			yield return 1;
		}

		_isWaitingToSpinFromLockout = false;

		// generate new results
		_model.GenerateAndApplyFinalBoard();

		// any generic objects that need to check stuff at the beginning of each spin
		_model.RunOnEndOfSpin();

		// The reels are set up with the spin data that the model just generated.
		ReelSpinManager.instance.SetupSpin(true, _model._currentSpinData);

		// invoke start free spins events
		bool freespinEnabled = EnableFreeSpinMode();
		// Only the gameplay simulator receives the spin data when free spin mode starts.
		if (freespinEnabled && _gameplaySimulator && OnStartFreeSpinsBlockingSimulator != null)
			OnStartFreeSpinsBlockingSimulator(_model._currentSpinData);

		// start spinning
		_numReelsSpinning = _model._reelsConfig._NumReels;

		// Force stops are disabled while the pre-spin hooks run, and the earlier setting is
		// restored afterwards.
		if (OnBeforeSpinReelsBlocking != null)
		{
			bool forceStop = _allowForceStop;
			_allowForceStop = false;
			foreach (Func<IEnumerator> cor in OnBeforeSpinReelsBlocking)
				yield return StartCoroutine(cor());
			_allowForceStop = forceStop;
		}

		if (OnBeforeSpinReels != null)
			OnBeforeSpinReels();

		// Moving this spin loop sound check here because card spin was fixed up for this type of behavior
		TryPlaySpinLoopSound();

		// block events for spin start
		WindowManager.instance.AddWindowBlock("Spin Start");

		// spin.
		ReelSpinManager.instance.Spin();

		// `OnSpinStart` handlers run before `OnSpinStarted` handlers.
		if (OnSpinStart != null)
			OnSpinStart();

		if (OnSpinStarted != null)
			OnSpinStarted();

		// Start-up ends here; a stop pressed during start-up is carried out now, if force stops
		// are allowed.
		_isStarting = false;

		// immediately stop if needed
		if (_shouldStopAfterStart && _allowForceStop)
			DoQuickStop();

		// TOURNAMENT
		// we do this here so that the num credits already have the bet subtracted
		if (TournamentDataManager.instance.GuamStyleTournamentPoints())
		{
			// Tournament points are spewed after payment, so the credits shown already have the
			// bet removed; during free spins they go to the free-spin balance.
			double points = TournamentDataManagerModel.GetNormalPointsForBet(_model._lastBetAmount);

			// free spins
			if (_model._isFreeSpinningOrWonFreeSpins && _totalFreeSpins != 0)
			{
				SpewManager.instance.SpewTournamentPoints(points, 0.1f, _spewCoinsTransform, CreditBalance.instanceFreeSpin._coinTarget, null, CreditBalance.instanceFreeSpin, 0, false, "<sprite=0>");
			}
			else // normal spin
			{
				SpewManager.instance.SpewTournamentPoints(points, 0.1f, _spewCoinsTransform, null, null, null, 0, GameLoadingManager._tabletSlotMachine ? false : true);
			}
		}
	}

	/// <summary>
	/// Normal paid spins record the full result; free or special spins record only win frequency.
	/// </summary>
	void AddSpinResult()
	{
		// normal spin
		if (!_model._isFreeSpinningOrWonFreeSpins && _model._specialSpinCount == 0 && _model._currentSpinResultSummary._specialSpins == 0)
		{
			_spinTracking.AddSpinResult((float)(double)_model._lastBetAmount, _model._currentSpinResultSummary);
		}
		else // free spin
		{
			_spinTracking.AddWinFrequency((float)(double)_model._lastBetAmount, _model._currentSpinResultSummary._totalPayout);
		}
	}

	/// <summary>
	/// Asks the model to enter free spin mode and, when it does, records the payout and resets the
	/// free spin count.
	/// </summary>
	bool EnableFreeSpinMode()
	{
		if (_model.EnableFreeSpinMode())
		{
			ActivateFreeSpinMode();
			return true;
		}

		return false;
	}

	public void ActivateFreeSpinMode()
	{
		_lastFreeSpinPayout = _model._freeSpinPayout;
		_totalFreeSpins = 0;
		_inFreeSpinModeOrWonFreeSpins = true;
	}

	public bool IsSpinningOrEndOfSpin { get { return _isSpinning || _isHandlingEndOfSpin; } }

	// the default reel spin loop gets played here. can be used by machines as an additional one-shot or as just the spin loop. note that if, say, the game is already at the start icon speed criteria,
	// the sound doesn't really play here
	void TryPlaySpinLoopSound()
	{
		// Picks one of the default reel spin loops at random. The source is kept so that a quick
		// stop can fade it out.
		FCSoundClip sound = null;

		FCSoundClip[] reelSpinLoops = null;
		if (AudioPlayer.instance._globalAudio != null)
			reelSpinLoops = AudioPlayer.instance._globalAudio._defaultReelSpinLoops;

		if (reelSpinLoops != null && reelSpinLoops.Length > 0)
			sound = reelSpinLoops[UnityEngine.Random.Range(0, reelSpinLoops.Length)];

		if (FCSoundClip.IsValid(sound))
		{
			float fadeInTime = 0;

			// The callback receives the AudioSource once playback starts, so
			// `_reelSpinSoundSource` is only set after that point.
			AudioPlayer.instance.PlaySoundEffect(sound, fadeInTime, 1, delegate (AudioSource src) {
				_reelSpinSoundSource = src; // save reference to spin audio so we can fade out if player stops early
			}, null,
			0,
			1,
			0,
			null,
			AudioPlayer.SoundGroup.Important,
			0f,
			false);
		}
	}

	/// <summary>
	/// Indexes the final board by reel, then by position within the reel.
	/// </summary>
	public SymbolSpriteData GetFinalBoardSymbolData(int reelId, int index)
	{
		return _model._symbolCollectionManagerModel._finalBoard[reelId][index];
	}

	//
	// threaded simulation
	//
	IEnumerator DoSpinSimulations()
	{
		// Runs _numberOfSimulations batches of 1000 result evaluations on the current final board,
		// on the main thread, after a one-second wait.
		yield return new WaitForSeconds(1.0f);

		Debug.Log("Doing " + _numberOfSimulations + " 1000 spin simulations.");

		for (int x = 0; x < _numberOfSimulations; x++)
		{
			for (int y = 0; y < 1000; y++)
			{
				_model._spinResolver.ProcessSpinResult(_model._symbolCollectionManagerModel._finalBoard);
			}
		}
	}

	void ShowPaytable()
	{
		UiManager.instance.ShowPaytable();
	}

	/// <summary>
	/// Stops the spin presentation once: it resets visuals, leaves end-of-spin handling and stops
	/// every coroutine on this component.
	/// </summary>
	public void StopTest()
	{
		if (!_stoppedAnimatingSymbols)
		{
			_stoppedAnimatingSymbols = true;
			ResetSymbolsAndPaylineForSpin();
			_isHandlingEndOfSpin = false;
			StopAllCoroutines();
		}
	}

	/// <summary>
	/// These button handlers forward to UiManager, so button presses follow the same path as other
	/// UI input.
	/// </summary>
	void ButtonSpinReels()
	{
		UiManager.instance.SpinReels();
	}

	void ButtonBetDecrease()
	{
		UiManager.instance.BetDecrease();
	}

	void ButtonBetIncrease()
	{
		UiManager.instance.BetIncrease();
	}

	/// <summary>
	/// Plays a clip in the important sound group, and does nothing for invalid or null clips.
	/// </summary>
	void PlaySound(FCSoundClip clip)
	{
		if (FCSoundClip.IsValid(clip))
		{
			AudioPlayer.instance.PlaySoundEffect(clip, 0, 1, null, null, 0, 1, 0, null, AudioPlayer.SoundGroup.Important);
		}
	}
}
