/*
 * UiManager is a scene-wide singleton that switches the game between the lobby, a loaded slot
 * machine and full-screen windows, and opens most of the game's dialogs. Awake builds a
 * lowercase-keyed table of lobby theme configs and collects the top and bottom bar buttons. The
 * first data-loaded callback starts WaitForLoaded, which shows the lobby. Entering a machine goes
 * from HideLobbyAndLoadSlotMachine through a download or a Resources load into
 * LoadSlotMachineAssetBundleCor and then HideLobby; leaving goes through GoBack or ShowLobby into
 * ShowLobbyCor. The shared fields _state, _parentState and _inStateTransition decide how clicks
 * are handled, and CacheSlotMachineButtonClick defers a click until a transition, spin or window
 * ends.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.Text;
using Holoville.HOTween.Core;
using JsonFx.Json;
using DG.Tweening.Core;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// Awake stores this component in the static instance field, and static helpers such as IsInLobby
/// and GetThemeLobbyConfig read through that field, so they depend on Awake having run.
/// </summary>
public class UiManager : MonoBehaviour
{
	public Canvas _canvas;
	/// <summary>
	/// Awake overwrites any inspector value with the UI camera from CameraLocator.
	/// </summary>
	public Camera _cameraUi;

	//curves for animations	
	public AnimationCurve _bounceCurve;
	public AnimationCurve _easeInOutCurve;
	public AnimationCurve _easeInCurve;
	public AnimationCurve _easeOutCurve;
	/// <summary>
	/// GenericMoveTransformInArcCor evaluates this curve to get the fraction of the straight
	/// start-to-end path covered at each normalized time.
	/// </summary>
	public AnimationCurve _prizeMoveCurve;
	/// <summary>
	/// GenericMoveTransformInArcCor evaluates this curve to get the fraction of the sideways arc
	/// offset to add at each normalized time, so a curve that rises and returns to zero makes a
	/// bow.
	/// </summary>
	public AnimationCurve _prizeMoveCurveUp;
	public AnimationCurve _prizeScaleCurve;
	public AnimationCurve _prizeTextScaleCurveIn;
	public AnimationCurve _prizeTextScaleCurveOut;
	public AnimationCurve _textComeInCurve;

	//ui buttons	
	public List<tk2dFcButtonWrapper> _uiButtons;
	public SlotMachine _slotMachine;
	public SlotMachineModel _slotMachineModel;
	/// <summary>
	/// When this is null, SetSlotMachineButtonStatus does nothing.
	/// </summary>
	public UiManagerSlotMachine _slotMachineUi;

	//spinner for downloading
	public GameObject _spinnerPrefab;

	//assets that need to be updated every time we update res folder
	public AssetBundleRemovedGlobalSprites _removedSprites;

	/// <summary>
	/// Used as the lobby whenever UILobby.instance is null: it is tweened to its _startPosition on
	/// the way in and out, and deactivated once the lobby is hidden.
	/// </summary>
	public UIComponent _mainScreenMiddle;
	/// <summary>
	/// GetBlackLayer returns the image of the first entry whose style matches, so only the first
	/// entry of each style is ever used.
	/// </summary>
	public BlackLayer[] _blackLayers;

	[Serializable]
	public class BlackLayer
	{
		public BlackLayer.Style _style;
		public Image _img;

		public enum Style
		{
			None,
			Black,
			White,
			Textured
		}
	}

	/// <summary>
	/// Counts nested AddBlackLayer requests. The overlay fades in only on the 0 to 1 step and fades
	/// out only on the 1 to 0 step, and RemoveBlackLayer clamps the count at zero.
	/// </summary>
	private int _numBlackLayers;
	/// <summary>
	/// The overlay image now on screen. While it is set, SetBlackLayer re-fades this image and
	/// ignores the requested style. It is cleared only after a fade to alpha 0 completes.
	/// </summary>
	private Image _currentBlackLayer;
	/// <summary>
	/// The running fade tween. SetBlackLayer completes it before starting another, so two fades
	/// never run on the overlay at once.
	/// </summary>
	private Tween _blackLayerTween;
	/// <summary>
	/// Awake saves the canvas sorting layer and order here so that RestoreBlackLayerOrder can undo
	/// an override made by SetBlackLayerOrder.
	/// </summary>
	private string _originalCanvasLayerName;
	private int _originalCanvasLayerOrder;

	public TMPro.TextMeshProUGUI _debugText;
	protected static Vector3 _youWonXSize = new Vector3(35, 35, 1);
	/// <summary>
	/// When true, TryShowEnteringHelp skips its once-a-day limit on the machine tutorial.
	/// </summary>
	public static bool _testTutorialMode = false;

	public GameObject _backToLobbyLoadingScreen;
	public CanvasGroup _backToLobbyLoadingBg;
	public TextBoxProxy _backToLobbyLoadingText;
	public LoadingScreenHintManager _hintManager;
	/// <summary>
	/// Handle of the BackToLobbyTimer watchdog. HideBackToLobbyLoading stops it once the screen
	/// starts to fade out.
	/// </summary>
	private Coroutine _loadingScreenWaitCor;
	/// <summary>
	/// Names of the callers that still need the back-to-lobby loading screen up. The set is created
	/// on first use, and the screen can close only when it is empty.
	/// </summary>
	private HashSet<string> _backToLobbyHideBlocks;

	#region State Variables

	/// <summary>
	/// True while the lobby or machine slides in or out. GoBack treats any back press as handled
	/// during it, CacheSlotMachineButtonClick defers clicks until it clears, and IsInLobby reports
	/// false. The tween completion callbacks and UnloadLobby clear it;
	/// PrepareShowingFullscreenWindow sets it.
	/// </summary>
	public bool _inStateTransition;
	/// <summary>
	/// When set, SetPhysicsSettings keeps the lobby timing values even inside a machine.
	/// </summary>
	public static bool _needsPhysics = false;

	/// <summary>
	/// _state is the screen in front, which can be FullScreenWindow.
	/// </summary>
	public UiState _state = UiState.Lobby;
	/// <summary>
	/// Set by OnOtherUiOpen to the _parentState in force when a window opened.
	/// </summary>
	public UiState _lastState = UiState.Lobby;
	/// <summary>
	/// _parentState is the screen underneath (Lobby or SlotMachine). OnOtherUiClosed restores
	/// _state to it, and the asset-bundle load aborts if it is no longer SlotMachine.
	/// </summary>
	public UiState _parentState = UiState.Lobby;
	/// <summary>
	/// While this is non-null, SetUiButtonsToProperStatus keeps the bar buttons off,
	/// EnterThemeDelayedCor waits, and ResetDataCor keeps closing windows.
	/// </summary>
	public iWindow _currentFullScreenWindow;

	//runs after windows and stuff are closed in GoBack
	public Action _pendingExpManagerStars;

	/// <summary>
	/// Keyed by lowercase theme id. When ids repeat, Awake keeps the first config, so lookups must
	/// lowercase the id first.
	/// </summary>
	public Dictionary<string, SlotMachineLobbyConfig> _themeConfigs = new Dictionary<string, SlotMachineLobbyConfig>();

	//used to force the IAP screen open when we are trying to play a spin but dont have enough coins
	public bool _tryingToShowCoinStore = false;

	/// <summary>
	/// Set by PlayGameLoadedAnimations to the theme a brand-new player is sent into.
	/// EnterThemeWhenReady consumes it.
	/// </summary>
	public string _loadThemeWhenReady;

	//used to delay a methods call into the next frame
	private bool _callAfterTransition = false;
	/// <summary>
	/// The pending deferred click. Keeping its callback lets a repeated click with an equal
	/// delegate reuse the running coroutine instead of starting another. CallAfterTransition sets
	/// it back to null after the callback runs.
	/// </summary>
	private CallAfterTransitionEntry _callAfterTransitionEntry;

	//used to cache a slot machine button after animations have finished
	private event System.Action _onSlotMachineButtonEnableCallback;

	//used to cache quest manager reset after making an action in the machine, as to not mess with leveling up info
	private event System.Action _onMakeAction;

	//reset data stuff
	private bool _isDataResetting = false;

	//tournament identity tracking
	private TournamentIdentityScreen _tournamentFacebookIdentityScreen;

	/// <summary>
	/// Time.time when the last machine load started, taken just before the load_theme start event
	/// is uploaded.
	/// </summary>
	public float _slotMachineLoadStartTime;

	/// <summary>
	/// Fired at the start of each SetBlackLayer call: true when a visible style is requested, false
	/// when the style is None.
	/// </summary>
	public event Action<bool> _onBlackScreenChanged;

	/// <summary>
	/// A deferred click: the coroutine that waits out the transition, plus the callback it will
	/// run.
	/// </summary>
	private class CallAfterTransitionEntry
	{
		public IEnumerator _cor;
		public Action _callback;
	}

	/// <summary>
	/// The theme component of the loaded machine prefab. LoadSlotMachineFromResources reuses it
	/// when it is still set, so it must be cleared whenever the chosen theme changes.
	/// </summary>
	public SlotMachineThemeConfig _themeConfig;
	/// <summary>
	/// The lobby entry the player picked last. The load steps compare downloaded bundles against
	/// its id.
	/// </summary>
	public SlotMachineLobbyConfig _themeConfigForLobby;

	/// <summary>
	/// The prefab loaded from Resources for the current non-download theme. It is dropped when a
	/// different theme is picked.
	/// </summary>
	private GameObject _lastSlotMachineResource;

	/// <summary>
	/// Set from the caller's request, and forced on when a progressive tournament exists for the
	/// theme.
	/// </summary>
	public bool _enterTournament;

	public event Action _onLobbyShow;

	//paytable state variables
	public event Action _onPaytableClosed;

	#endregion

	#region Misc Variables
	private float _screenRatio;

	//facebook    
	public static int _facebookConnectedCloudSync = 0;
	/// <summary>
	/// True while a cloud save is waiting to replace local data. It blocks CanLeaveLobby and
	/// PrepareShowingFullscreenWindow, and lets ShowLobbyCor leave a machine even with free spins
	/// left.
	/// </summary>
	public bool _getNewestSave;

	//lobby ambience
	[HideInInspector]
	public AudioSource _ambientMusic;
	[HideInInspector]
	public bool _ambientMusicStarted;

	/// <summary>
	/// GetLobbyHidePosition negates this y: with the default (0, -1000, 0) the hidden lobby scroll
	/// rect sits at y = 1000.
	/// </summary>
	public Vector3 _lobbyPositionOut = new Vector3(0, -1000, 0);

	//loading screen variables
	private bool _loadSlotMachineImmediately;
	public event Action<SlotMachineThemeConfig> _onSlotMachineChanged;

	//unloading
	private float _nextUnloadTime = 0;

	//bottom bar messaging vars
	private int _messageRotator = 0;
	/// <summary>
	/// The number of messages ShowMessageRotation cycles through; it must match the cases in its
	/// switch.
	/// </summary>
	private const int MAX_LINES_PLAYED_MESSAGES = 3;

	/// <summary>
	/// False while a spin runs. CacheSlotMachineButtonClick then caches the click until
	/// SetSlotMachineButtonStatusForSpin(true) re-enables the buttons.
	/// </summary>
	public bool _slotMachineButtonsEnabled = true;

	public event Action<float> _onFadeSlotMachineLoadingScreen;
	/// <summary>
	/// The block name ShowLobbyCor uses when it raises the loading screen on the way out of a
	/// machine. HideBackToLobbyLoading must receive the same string for the screen to close.
	/// </summary>
	public const string NORMAL_BLOCK = "UIManager: Normal Lobby Load";

	/// <summary>
	/// Set when options or the sidebar are pressed mid-spin. CheckForOptions opens options later
	/// and clears the flag.
	/// </summary>
	public bool _showOptionsAtEndOfSpin {
		get;
		set;
	}

	public event Action _onShowBackToLobbyLoadingScreen;

	/// <summary>
	/// True when either the front screen or the underlying screen is the machine, so a window
	/// opened over a machine still counts as in the machine.
	/// </summary>
	public bool InSlotMachine {
		get {
			if(_parentState == UiState.SlotMachine || _state == UiState.SlotMachine) {
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// When set, GoBack calls this instead of its state handling, but only after the transition
	/// check.
	/// </summary>
	public event Action _escapeKeyOverrideCb;

	#endregion

	/// <summary>
	/// Runs startup in order: publish the singleton, build the theme table, read the footprint and
	/// camera, save the canvas sort values, collect and disable the bar buttons in play mode, then
	/// apply the lobby timing.
	/// </summary>
	private void Awake()
	{
		_loaded = false;
		FC.Debug.Log("UiManager Awake: " + Time.realtimeSinceStartup);
		instance = this;
		_screenRatio = 768.0f / Brain._realScreenHeight;

		//	using this to make sure we are calculating the proper screen size
		Brain.instance.GetScreenSize();

		// Each theme id is lowercased before insertion. For example, "Gold" and "GOLD" share the
		// key "gold", and only the config met first is stored.
		SlotMachineLobbyConfig[] themes = GameSettings.instance._asset._themes._value;
		for(int i = 0, max = themes.Length; i < max; ++i) {
			SlotMachineLobbyConfig themeConfig = themes[i];
			string lowercaseId = themeConfig._id.ToLowerInvariant();
			if(_themeConfigs.ContainsKey(lowercaseId)) {
				// Multiple SlotMachineLobbyConfigs with the same ID. Ignore.
				continue;
			}
			_themeConfigs.Add(lowercaseId, themeConfig);
		}

		// Prefab names for every window this class opens. Most Show methods read it, so they
		// cannot run before Awake.
		_footprint = GameSettings.instance._footprint;

		_cameraUi = CameraLocator.instance._ui;
		// Saved before anything can override the sorting, so RestoreBlackLayerOrder returns to the
		// scene's own values.
		_originalCanvasLayerName = _canvas.sortingLayerName;
		_originalCanvasLayerOrder = _canvas.sortingOrder;
		//create a list of the ui buttons
		if(HelperMethods.IsApplicationPlaying()) {
			_uiButtons = new List<tk2dFcButtonWrapper>();
			for(int i = 0, max = LobbyTopBar.instance._buttons.Length; i < max; ++i) {
				_uiButtons.Add(LobbyTopBar.instance._buttons[i]);
			}
			for(int i = 0, max = LobbyBottomBar.instance._buttons.Length; i < max; ++i) {
				_uiButtons.Add(LobbyBottomBar.instance._buttons[i]);
			}
			// Buttons stay off until WaitForLoaded calls SetUiButtonsToProperStatus after the
			// server has answered.
			SetUiButtonStatus(false);

			if(GameSettings.instance._isSegaOrAtlanta) {
				_hintManager = gameObject.AddComponent<LoadingScreenHintManager>();
			}

			// Activating and then deactivating the screen lets its components run their activation
			// callbacks once, while it still starts hidden.
			_backToLobbyLoadingScreen.SetActive(true);
			_backToLobbyLoadingScreen.SetActive(false);
		}
		SetPhysicsSettings();
		_debugText.gameObject.SetActive(false);
	}

	private void Start()
	{
		FC.Debug.Log("UiManager Start: " + Time.realtimeSinceStartup);
		// Subscribes only in play mode. The callback applies the sound settings and starts
		// WaitForLoaded the first time data arrives.
		if(HelperMethods.IsApplicationPlaying()) {
			//register for the data loaded callback just for the loading text hiding
			DataPersister.instance.AddOnDataLoadedCallback(OnDataLoaded);
		}
	}

	/// <summary>
	/// Plays lobby music when the Music group is on, then starts the ambience loop on the secondary
	/// music mixer group. The ambience starts when its clip exists and either _ambientMusicStarted
	/// is false or no source has been stored yet; the source arrives through the PlaySoundEffect
	/// callback and is kept for StopLobbyAmbience.
	/// </summary>
	public void PlayFirstMusic()
	{
		if(AudioPlayer.instance._globalAudio == null) {
			return;
		}

		if(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music)) {
			AudioPlayer.instance.PlayLobbyMusic();
		}

		if(AudioPlayer.instance._globalAudio._lobbyAmbience._audioClip != null) {
			if(!_ambientMusicStarted
			   || _ambientMusic == null) {
				if(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music)) {					
					if(GameSettings.instance._isLights || GameSettings.instance._isClassic == false) {
						_ambientMusicStarted = true;

						AudioPlayer.instance._globalAudio._lobbyAmbience._mixer = AudioPlayer.instance._secondaryMusicMixerGroup;
						AudioPlayer.instance.PlaySoundEffect(
							AudioPlayer.instance._globalAudio._lobbyAmbience,
							0f,
							1f,
							(src) => {
								_ambientMusic = src;
							} );

						// In _isLights builds the Music group is switched on again after the
						// ambience starts.
						if(GameSettings.instance._isLights) {
							AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Music, true, true);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Fades the stored ambience source over one second and forgets it, so the next PlayFirstMusic
	/// can start a fresh loop.
	/// </summary>
	public void StopLobbyAmbience()
	{
		if(_ambientMusicStarted) {
			AudioPlayer.instance.FadeAudioSource(_ambientMusic, 1f, 0f);
			_ambientMusicStarted = false;
			_ambientMusic = null;
		}
	}

	/// <summary>
	/// Shows the lobby at once with buttons off, then polls every two frames until Brain reports
	/// fully loaded and FreeGiftManager exists. It then initializes gifts, creates the tuning
	/// managers if missing, and restores the buttons.
	/// </summary>
	private IEnumerator WaitForLoaded()
	{
		SetUiButtonStatus(false);
		ShowLobby(true, true);

		//do stuff that requires server to have responded
		while(!Brain.FullyLoaded) {
			yield return 1;
			yield return 1;
		}

		while(FreeGiftManager.instance == null) {
			yield return 1;
			yield return 1;
		}
		// Init runs only after FullyLoaded, and the tournament gift callback is hooked right after
		// it.
		FreeGiftManager.instance.Init();
		FreeGiftManager.instance.AddGotTournamentGiftsCallback(TournamentDataManager.instance.TournamentGiftsReceived);

		//check server for data updates so others can play
		if(Brain.instance._dtm == null) {
			// Each tuning manager is created only if it does not exist yet, so calling
			// WaitForLoaded again after a data reset does not create a second one.
			Brain.instance._dtm = new DynamicTuningManager(Brain.instance);
		}
		if(DynamicTuningFeatureManager.instance == null) {
			new DynamicTuningFeatureManager(Brain.instance);
		}

		//reactivate ui buttons
		SetUiButtonsToProperStatus();
	}

	/// <summary>
	/// The lobby cannot be left while a downloaded cloud save is waiting to be applied.
	/// </summary>
	public bool CanLeaveLobby()
	{
		return !_getNewestSave;
	}

	/// <summary>
	/// The checks run in order (data reset, gift box open, not in the Lobby state), and the first
	/// one that fails logs its reason and returns false.
	/// </summary>
	public bool ShouldLoadSlotMachine()
	{
		if(_isDataResetting) {
			FC.Debug.Log("ShouldLoadSlotMachine: not loading slot machine because we're reloading data.");
			return false;
		}
		if(GiftBoxWindow.instance != null) {
			FC.Debug.Log("ShouldLoadSlotMachine: not loading slot machine because we're in the gift box window");
			return false;
		}
		if(_state != UiState.Lobby) {
			FC.Debug.Log("ShouldLoadSlotMachine: not loading slot machine because we're not in UiState == Lobby. state(" + _state + ")");
			return false;
		}
		return true;
	}

	/// <summary>
	/// Switches state to SlotMachine before any loading starts, then takes one of three paths: load
	/// an already finished download, download the theme, or load the prefab from Resources. Each
	/// path ends in LoadSlotMachineAssetBundleCor.
	/// </summary>
	public void HideLobbyAndLoadSlotMachine(SlotMachineLobbyConfig theme, bool immediately = false, bool tryEnterTournament = false, DownloadRequest currentDownload = null)
	{
		PromoManager.SetTransitionState();
		BrainForPausing.instance.EndFpsTracking();
		if(GameSettings.instance._isSega)
			Bonus.instance.UnloadPinataAssets(null);
		// Picking a theme other than the last one drops the cached config and prefab and unloads
		// unused assets at once, so LoadSlotMachineFromResources has to load the new prefab.
		if(_themeConfigForLobby != null && _themeConfigForLobby._id != theme._id) {
			if(_themeConfig != null){
				_themeConfig = null;
			}
			if(_lastSlotMachineResource != null) {
				_lastSlotMachineResource = null;
			}
			UnloadAssets(0f);
		}

		_slotMachineLoadStartTime = Time.time;
		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.ftue, TrackingEventType.load_theme) { sub5 = theme._id, sub6 = TrackingEventSub1.start.ToString(), val = Time.time, cnt = 1 });

		UILobby.instance.SetLockStatus(true);
		_inStateTransition = true;
		FC.Debug.Log(string.Format("UiManager.HideLobbyAndLoadSlotMachine: {0}, newTheme={1}", GetCurrentStateDebugInfo(), theme._id));
		// The state is set before the load starts because LoadSlotMachineAssetBundle ignores
		// results unless _parentState is still SlotMachine. If the player returns to the lobby
		// first, the late result is dropped.
		_state = UiState.SlotMachine;
		_parentState = UiState.SlotMachine;
		SetPhysicsSettings();
		_themeConfigForLobby = theme;
		_loadSlotMachineImmediately = immediately;
		_enterTournament = tryEnterTournament;

		if(!theme._forceNoJackpot) {
			// Any progressive tournament for this theme forces tournament entry, unless the theme
			// is marked _forceNoJackpot.
			Tournament progTourney = TournamentDataManager.instance.TryGetProgressiveTournament(theme._id);
			if(progTourney != null) {
				//go play in the tournament
				_enterTournament = true;
			}
		}

		if(theme._DlSlot) {
			//set up callbacks for when the asset bundle gets here
			DownloadRequestCallbackGroup cbGroup = new DownloadRequestCallbackGroup();
			cbGroup._assetBundleLoadedCb = LoadSlotMachineAssetBundle;
			// A request that has already finished downloading gets the asset-bundle callback and
			// is loaded straight away. Otherwise a new download is started with a success callback
			// that ends up in LoadSlotMachine.
			if(currentDownload != null && currentDownload._isDownloading == false) {
				currentDownload._callbacks[DownloadRequestSource.SlotMachine] = cbGroup;
				LoadSlotMachine(currentDownload);
			}
			else {
				cbGroup._successCb = SlotMachineDownloaded;
				DownloadManager.instance.DownloadTheme(theme._id, DownloadRequestSource.SlotMachine, cbGroup);
			}
		}
		else {
			StartCoroutine(LoadSlotMachineFromResources(theme));
		}
	}

	/// <summary>
	/// Loads the machine prefab only when no config is cached yet. It waits for any asset bundle to
	/// finish unloading first. The resource name is "slot machine - " plus the lowercased id or
	/// override id; for example, id "Gold" gives "slot machine - gold".
	/// </summary>
	private IEnumerator LoadSlotMachineFromResources(SlotMachineLobbyConfig theme)
	{
		if(_themeConfig == null) {
			yield return StartCoroutine(DownloadManager.WaitForAssetBundleUnloaded());
			FC.Debug.Log("UiManager: loading slot machine from resources. " + theme._id.ToLower());
			string resourceName = "slot machine - " + theme._id.ToLowerInvariant();
			if(theme._overrideThemeId.IsNotEmpty()) {
				resourceName = "slot machine - " + theme._overrideThemeId.ToLowerInvariant();
				FC.Debug.Log("UiManager: Using override theme id: " + theme._overrideThemeId.ToLower());
			}

			ResourceRequest loadRequest = Resources.LoadAsync(resourceName);
			yield return loadRequest;

			_lastSlotMachineResource = loadRequest.asset as GameObject;

			FC.Debug.Log("UiManager: done loading slot machine from resources.");
			if(_lastSlotMachineResource == null) {
				FC.Debug.LogError("Theme not loaded " + resourceName);
			}
			else {
				_themeConfig = _lastSlotMachineResource.GetComponent<SlotMachineThemeConfig>();
				_themeConfig.Init();
			}
		}

		// Runs even after a failed load. With _themeConfig still null, the coroutine stops at its
		// null-config error.
		LoadSlotMachineAssetBundle(null);
	}

	/// <summary>
	/// Success callback for the download. Returning true reports the callback as handled.
	/// </summary>
	private bool SlotMachineDownloaded(DownloadRequest req)
	{
		LoadSlotMachine(req);
		return true;
	}

	/// <summary>
	/// Guards against a machine already enabled, a missing lobby config, a null request, and a
	/// request for another theme. Only a request matching the chosen theme gets its bundle loaded,
	/// which then calls LoadSlotMachineAssetBundle.
	/// </summary>
	private void LoadSlotMachine(DownloadRequest req)
	{
		//check to make sure we are not already playing anotherslot machine
		if(SlotMachine.instance != null && SlotMachine.instance.enabled) {
			FC.Debug.Log("not playing slot machine because we already have one enabled");
			return;
		}
		if(_themeConfigForLobby == null) {
			FC.Debug.LogError("ThemeConfig is null in UiManager.LoadSlotMachine!");
			return;
		}
		//check to make sure that the asset bundle we just got back is for this theme
		bool doneWithAssetBundle = false;
		if(req == null) {
			FC.Debug.LogError("LoadSlotMachine: DownloadRequest is null. this should not happen.");
			return;
		}
		else if(req._theme == _themeConfigForLobby._id) {
			doneWithAssetBundle = true;
		}

		if(doneWithAssetBundle == false) {
			FC.Debug.Log("not playing slot machine because we are trying to play " + _themeConfigForLobby._id + " but it isnt downloaded yet");
			return;
		}

		//load in the theme prefab
		req.LoadAssetBundle(DownloadRequestSource.SlotMachine);
	}

	/// <summary>
	/// Drops the result if the player has already gone back to the lobby.
	/// </summary>
	private void LoadSlotMachineAssetBundle(DownloadRequest req)
	{
		if(_parentState != UiState.SlotMachine) {
			return;
		}
		StartCoroutine(LoadSlotMachineAssetBundleCor(req));
	}

	/// <summary>
	/// Loads the theme prefab from the bundle, or uses the Resources-loaded config when req is
	/// null. It then builds the machine in order: the model gets the theme first, then the machine,
	/// the top bar, the reels and the UI are set up from it, and audio, symbols, bets and paylines
	/// follow.
	/// </summary>
	private IEnumerator LoadSlotMachineAssetBundleCor(DownloadRequest req)
	{
		if(req == null && _themeConfigForLobby._DlSlot) {
			FC.Debug.Log("LoadSlotMachineAssetBundle: DownloadRequest is null. this should not happen.");
			yield break;
		}

		if(req != null) {
			//check to make sure that the asset bundle we just got back is for this theme
			if(req._theme != _themeConfigForLobby._id) {
				req.DoneWithAssetBundle(DownloadRequestSource.SlotMachine);
				yield break;
			}
			else {
				string resourceName = "slot machine - " + req._theme.ToLowerInvariant();

				AssetBundleRequest loadRequest = req._assetBundle.LoadAssetAsync(resourceName);
				yield return loadRequest;

				GameObject slotMachine = loadRequest.asset as GameObject;

				_themeConfig = slotMachine.GetComponent<SlotMachineThemeConfig>();
				// The config keeps the bundle and request so the machine's assets stay tied to
				// this download.
				_themeConfig._assetBundle = req._assetBundle;
				_themeConfig._downloadReq = req;
				_themeConfig.Init();
			}
		}

		if(_themeConfig == null) {
			FC.Debug.LogError("LoadSlotMachineAssetBundle: _themeConfig is null!");
			yield break;
		}

		_slotMachineModel.SetupForTheme(_themeConfig);
		CameraLocator.instance.SetSlotMachineCameraStatus(true);
		_slotMachine.SetupForTheme();
		LobbyTopBar.instance.SetupForSlots(true);
		ReelManagerView.instance.CreateReels(_slotMachine, _themeConfig._reelsConfig);

		_slotMachineUi.LoadTheme(_themeConfig);

		//enable
		if(!_slotMachine.enabled || ! _slotMachine.gameObject.activeSelf) {
			_slotMachine.enabled = true;
			_slotMachine.gameObject.SetActive(true);
		}

		//if we have a lobby music playing, stop it
		StopLobbyAmbience();

		if(GameSettings.instance._isLights && _slotMachine._themeConfig != null && _slotMachine._themeConfig._music._audioClip != null) {
			MusicController.instance.Play(AudioPlayer.instance._globalAudio._inGameAmbience, false);
		}

		// Listeners hear about a theme change only when the id differs from the last machine
		// recorded in the log. The new id is stored right after.
		if(DataPersister.instance._log.lastSlotMachine != _themeConfig._id) {
			if(_onSlotMachineChanged != null) {
				_onSlotMachineChanged(_themeConfig);
			}
		}

		DataPersister.instance._log.lastSlotMachine = _themeConfig._id;

		//load the symbols from the symbol swapper
		_slotMachine._model._symbolCollectionManagerModel.LoadSymbols(_themeConfig.GetSymbols(false));

		//update bet amounts
		_slotMachine._model.UpdateBetAmounts(false, false);

		//paylines
		PaylineController.instance.gameObject.SetActive(true);
		PaylineController.instance.Hide();

		//reset credit counter last win
		CreditBalance.instanceLastWin.Reset();

		//set up music for dynamic tuning
		_slotMachine._music = _themeConfig._music;
		MusicController.instance.SetSlotMachineRef(_slotMachine);
		// The theme's own music plays when it has a clip. Otherwise, in non-classic builds, music
		// fades to zero and the shared music source reference is dropped.
		if(_themeConfig._music != null && _themeConfig._music._audioClip != null) {
			MusicController.instance.PlayMusic();
		}
		else if(GameSettings.instance._isClassic == false) {
			MusicController.instance.FadeMusic(0);
			if(AudioPlayer.instance._musicAudioSource != null) {
				AudioPlayer.instance._musicAudioSource = null;
			}
		}

		// Uses the immediately flag given to HideLobbyAndLoadSlotMachine: an animated hide, or an
		// instant swap.
		HideLobby(_loadSlotMachineImmediately);

		//load dynamic tuning
		_slotMachineModel.LoadSlotMachine();
	}

	/// <summary>
	/// Assigns rather than adds, so only the most recent cached click runs when the spin buttons
	/// come back.
	/// </summary>
	public void AddOnSlotMachineButtonEnableCallback(Action cb)
	{
		_onSlotMachineButtonEnableCallback = cb;
	}

	/// <summary>
	/// Subscribers run at each SpinReels call, before the spin starts.
	/// </summary>
	public void AddOnMakeActionCallback(Action cb)
	{
		_onMakeAction += cb;
	}

	public void RemoveOnMakeActionCallback(Action cb)
	{
		_onMakeAction -= cb;
	}

	/// <summary>
	/// Sets _callAfterTransition, which makes IsInLobby return false while waiting, polls every
	/// frame until the transition ends, then runs the callback and clears the pending entry.
	/// </summary>
	private IEnumerator CallAfterTransition(Action toCall)
	{
		_callAfterTransition = true;

		while(_inStateTransition) {
			yield return null;
		}
		_callAfterTransition = false;
		toCall.Invoke();
		_callAfterTransitionEntry = null;
	}

	/// <summary>
	/// Returns true when the click has been dropped or deferred, so the caller must stop. Returns
	/// false when the click can run now. Before full load the click is dropped. During a transition
	/// it is deferred until the transition ends. During a spin it runs when the buttons come back.
	/// In a full-screen window it runs when the last window hides.
	/// </summary>
	public bool CacheSlotMachineButtonClick(Action cb)
	{
		////if we are still loading the game up, just return 
		if(Brain.FullyLoaded == false) {
			FC.Debug.Log("CacheSlotMachineButtonClick: Brain.FullyLoaded == false, not doing anything!");
			return true;
		}

		if(_inStateTransition) {
			// An equal delegate (the same method on the same target) is not queued twice. A
			// different callback replaces the entry and starts a second coroutine, and the first
			// one keeps running. Lambdas created on each call, such as the one in
			// ShowPiggyBankWindow, are never equal to earlier ones.
			if(_callAfterTransitionEntry == null || (_callAfterTransitionEntry != null && _callAfterTransitionEntry._callback != cb)) {
				FC.Debug.Log("CacheSlotMachineButtonClick: _inStateTransition = true, caching click via CallAfterTransition");
				_callAfterTransitionEntry = new CallAfterTransitionEntry(){
					_cor = CallAfterTransition(cb),
					_callback = cb
				};
				StartCoroutine(_callAfterTransitionEntry._cor);
			}
			return true;
		}

		else if(_slotMachine.enabled && _slotMachine._loaded && _state == UiState.SlotMachine && _slotMachineButtonsEnabled == false) {
			FC.Debug.Log("CacheSlotMachineButtonClick: in slot machine while spinning and no other windows are up, caching click via AddOnSlotMachineButtonEnableCallback");
			AddOnSlotMachineButtonEnableCallback(cb);
			// SpinReels passes the machine's _allowForceStop flag along, so the same press also
			// acts on the running spin.
			SpinReels();
			return true;
		}

		else if(_state == UiState.FullScreenWindow) {
			FC.Debug.Log("CacheSlotMachineButtonClick: in FSW state, caching click via AddLastWindowHidingCallback");
			FullScreenWindow.AddLastWindowHidingCallback(cb);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns the coroutine so callers such as ResetDataAndLoadSaveCor can yield until the reset
	/// ends.
	/// </summary>
	public Coroutine ResetData(bool fromOptionsScreen = true, Action doneCb = null)
	{
		return StartCoroutine(ResetDataCor(fromOptionsScreen, doneCb));
	}

	/// <summary>
	/// Waits for full load, raises the loading screen, closes windows and machine states one by
	/// one, resets remote saves, lobby and purchases, optionally wipes all local data, then
	/// re-enables buttons in the Lobby state and calls doneCb.
	/// </summary>
	private IEnumerator ResetDataCor(bool fromOptionsScreen, System.Action doneCb)
	{
		// While this flag is set, ShouldLoadSlotMachine refuses, so no machine can start during
		// the reset.
		_isDataResetting = true;
		while(Brain.FullyLoaded == false) {
			yield return 1;
		}
		// The "CloudSync" block keeps the loading screen up until some caller removes that block
		// through HideBackToLobbyLoading.
		UiManager.instance.ShowBackToLobbyLoading("CloudSync");
		yield return 1;

		//case 600105 check if we are in the "we dont have this theme yet" window
		//this would be the case if they had "rewind to first time" turned on and tried to jump into
		//a locked machine.  we needed to block them from doing this so that we never could allow 
		//people to jump into locked machines

		//make sure we get out of all special states like the free theme window and all
		FC.Debug.Log("UiManager.ResetDataCor: checking window state");
		// Each pass closes one thing: first the no-internet dialog, then the tuning-data dialog,
		// then a machine (through ShowLobby), and otherwise the top window (through
		// BackButtonPressed). It then waits 0.3 s and checks again until no window, block or
		// transition is left and the state is Lobby.
		while(_currentFullScreenWindow != null || _state != UiState.Lobby || _inStateTransition || WindowManager.instance.IsBlocked()) {
			FC.Debug.Log("UiManager.ResetDataCor: returning to lobby / closing all windows...");
			while(_inStateTransition || WindowManager.instance.IsLoadingState()) {
				yield return 1;
			}
			DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.NoInternet);
			DownloadingAndErrorDialog dialogInst2 = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadingTuningData);
			if(dialogInst != null) {
				dialogInst.HideImmediately();//case 710086
			}
			else if(dialogInst2 != null) {
				dialogInst2.HideImmediately();
			}
			else if(_state == UiState.SlotMachine) {
				FC.Debug.Log("UiManager.ResetDataCor: ShowLobby");
				ShowLobby();
			}
			else {
				FC.Debug.Log("UiManager.ResetDataCor: BackButtonPressed");
				BackButtonPressed();
				while(_inStateTransition || WindowManager.instance.IsLoadingState()) {
					yield return 1;
				}
			}

			yield return new WaitForSeconds(0.3f);//allowing extra time for things to stop but not needed
		}

		FC.Debug.Log("UiManager.ResetDataCor: resetting data");
		//reset remote save stuff sot that its not doing anything when we reset the data
		RemoteSaves.instance.StopAllCoroutines();
		RemoteSaves.instance.ResetData();
		TuningDataManager.ResetCheckTime();

		if(GiftBoxWindow.instance != null) {
			GiftBoxWindow.instance.TryHide(false);
		}
		if(TournamentLobbySideBar.instance != null) {
			TournamentLobbySideBar.instance.HideImmediate();
			TournamentLobbySideBar.instance.Clear();
		}
		UILobby.instance.Reset();

		IAPManager.instance._unconsumedPurchases = new HashSet<string>();

		SetUiButtonStatus(false);

		//time to reset the data
		if(fromOptionsScreen) {
				yield return StartCoroutine(DownloadManager.WaitForAssetBundleUnloaded());
				DownloadManager.instance.Reset();
				_loaded = false;
				if(SocialNetworkFacebook._loggedIn) {
					SocialNetworkFacebook.Disconnect();
				}

				DataPersister.instance.SetupNewData();
				DataPersister.instance.OnDataLoaded(false);

				//turn this off so it doesnt check for updated themes right after we wiped the data
				TuningDataManager.instance._tuningDataDownloaded = false;

				//make sure we dont false report spins due to this
				ServerSpinsManager.ResetNeedSpinsThemeId();

				DataPersister.instance.SaveData(true);
		}

		//turn everything back on and make state correct
		_state = UiState.Lobby;
		_parentState = UiState.Lobby;
		SetUiButtonStatus(false);

		yield return new WaitForSeconds(0.1f);
		if(fromOptionsScreen) {
			// Clears Unity's asset bundle cache, so downloaded themes must be fetched again.
			Caching.CleanCache();
		}

		SetUiButtonStatus(true);
		_state = UiState.Lobby;
		_parentState = UiState.Lobby;
		_isDataResetting = false;
		FC.Debug.Log("UiManager.ResetDataCor: resetting data - done");
		if(doneCb != null) {
			doneCb();
		}
	}

	#region button functionality
	/// <summary>
	/// Action listeners, such as the quest manager reset, run before the machine starts the spin.
	/// </summary>
	public void SpinReels() {
		if(_onMakeAction != null) {
			_onMakeAction();
		}
		_slotMachine.SpinReels(_slotMachine._allowForceStop);
	}

	public void BetMax()
	{
		_slotMachine.BetMax();
	}

	public void BetIncrease()
	{
		_slotMachine.BetIncrease();
	}

	public void BetDecrease()
	{
		_slotMachine.BetDecrease();
	}

	public void BetCycle()
	{
		_slotMachine.BetCycle();
	}

	/// <summary>
	/// The transform and fromOutOfCoins are not read. Only showGems is stored for the store before
	/// the normal flow runs.
	/// </summary>
	public void AddCreditsButton(Transform windowOpenPosition, bool fromOutOfCoins = false, bool showGems = false)
	{
		IAPScreenV2._showGems = showGems;
		AddCreditsButton();
		return;
	}

	/// <summary>
	/// The first press shows the piggy bank, with this method as its close callback, and marks that
	/// the attempt was made. When that callback runs, a cancel flag set by the piggy bank window
	/// ends the flow; otherwise the flags are cleared and the store opens if it is not already
	/// open.
	/// </summary>
	public void AddCreditsButton()
	{
		FC.Debug.Log("Pressed add credits button");
		if(CacheSlotMachineButtonClick(AddCreditsButton)) {
			//we handled the click by caching it
			FC.Debug.Log("Cached button click, can't open coin store");
			return;
		}

		FC.Debug.Log("Trying to show coin store...");
		_tryingToShowCoinStore = true;

		if(Brain.instance._piggyBankModel != null && Brain.instance._piggyBankModel.IsPiggyBankDataReady && PiggyBankWindow.ShouldShowPiggyBankOnCreditButtonClick()) {
			if(PiggyBankWindow._triedShowingPiggyBankBeforeIapScreen) {
				if(PiggyBankWindow._cancelShowingCoinstore) {
					PiggyBankWindow._cancelShowingCoinstore = false;
					PiggyBankWindow._triedShowingPiggyBankBeforeIapScreen = false;
					_tryingToShowCoinStore = false;
					return;
				}
			}
			else {
				ShowPiggyBankWindow(AddCreditsButton);
				PiggyBankWindow._triedShowingPiggyBankBeforeIapScreen = true;
				return;
			}
		}

		_tryingToShowCoinStore = false;
		PiggyBankWindow._triedShowingPiggyBankBeforeIapScreen = false;

		if(IAPScreenV2.instance == null) {
			ShowIAPScreenInternal();
		}
	}

	public void ShowIAPScreen(bool fromOoc = false)
	{
		IAPScreenV2._fromOoc = fromOoc;
		IAPScreenV2._showGems = false;
		ShowIAPScreenInternal();
	}

	/// <summary>
	/// Without tuning data or either store promo, it shows the downloading dialog, resets the promo
	/// save timer and asks for a server save to fetch the data again. A store promo that has an
	/// asset bundle is shown through PromoManager; otherwise the regular coin store window opens.
	/// </summary>
	public void ShowIAPScreenInternal()
	{
		if(TuningDataManager.instance == null ||
		   TuningDataManager.instance._tuningDataDownloaded == false ||
		   PromoManager.GetGemStorePromo() == null ||
		   PromoManager.GetCoinStorePromo() == null) {
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadingTuningData, "trying to open coin store without tuning data", null);
			PromoManager.ResetSaveTimer();
			//try downloading data again
			DataPersister.instance.SaveToServer(true, true, true);
			return;
		}

		PromoInfo promoToOpen = IAPScreenV2._showGems ? PromoManager.GetGemStorePromo() : PromoManager.GetCoinStorePromo();
		//check to see if we have a coin store video ready to go
		if(promoToOpen.HasAssetBundle()) {
			PromoManager.DownloadAndShowPromo(promoToOpen);
			return;
		}

		IAPScreenV2._refer = "lobby";
		WindowManager.instance.TryShowWindow(_footprint.coinStore);
	}

	public void ShowIAPPostPurchase(double finalCoinAmount, float finalVipPoints, double gemAmount, double loyaltyStars, int numCards, double doubleXpMinutes, bool force = false, Action<WindowV2> onHideCb = null, Action<WindowV2> onShowCb = null)
	{
		// force picks ForceShow, otherwise the window is queued. The card flag passed to Set is
		// numCards > 0.
		WindowManager.instance.TryShowWindow(_footprint.coinStorePostPurchase, delegate(WindowV2 window) {
			window.AddOnHideCallback(onHideCb);
			PostPurchaseDialog ppd = window.GetComponent<PostPurchaseDialog>();
			ppd.Set(finalCoinAmount, finalVipPoints, gemAmount, loyaltyStars, numCards, numCards > 0, doubleXpMinutes);

			if(onShowCb != null) {
				onShowCb(window);
			}
		}, force ? BusyBehaviour.ForceShow : BusyBehaviour.Queue, -1);
	}

	/// <summary>
	/// The returned coroutine ends when the reward dialog hides.
	/// </summary>
	public Coroutine ShowRewardDialog(string windowTitle, double coins, bool immediate = true)
	{
		return StartCoroutine(ShowRewardDialogCor(windowTitle, coins, immediate));
	}

	/// <summary>
	/// A flag captured by the hide callback keeps this coroutine running until the window hides.
	/// The show callback gives DisableCloseButton a routine that sprays coins toward the credit
	/// counter and, one second later, allows closing and hides the dialog.
	/// </summary>
	private IEnumerator ShowRewardDialogCor(string windowTitle, double coins, bool immediate)
	{
		bool rewardDialogShown = true;

		ShowRewardDialogInternal(coins, immediate, delegate(WindowV2 window) {
			rewardDialogShown = false;
		}, delegate(WindowV2 window) {
			PostPurchaseDialog ppd = window.GetComponent<PostPurchaseDialog>();
			if(ppd != null) {
				ppd.DisableCloseButton(delegate() {
					// calculate which item is displayed
					// and create spewing vector from there
					Transform spewFrom = null;
					Vector3 spewInitialVelocity = Vector3.zero;
					// An inline graphic in the dialog means a coin amount is shown, so coins start
					// at that text's first character offset. Otherwise they start from the OK
					// button with zero initial velocity.
					if(ppd.GetComponentInChildren<TMPro.InlineGraphic>() != null) {
						// if coin is involved it'll start from there
						spewFrom = ppd._coinAmount.transform;
						spewInitialVelocity = ppd._coinAmount._tmProUGUI.GetOffsetForCharacter(0);
					} else {
						// if not start from "Ok" button
						spewFrom = ppd._buttonLabel.transform;
					}

					SpewManager.instance.SpewCoinsLoop(.75f, spewFrom, spewInitialVelocity, CreditBalance.instanceTotalCredits,
						Vector3.zero, coins);

						// The lobby coin loop plays only when there is no coin accent loop clip
						// and a lobby coin loop clip exists.
						if(AudioPlayer.instance._globalAudio._coinAccentLoop._audioClip == null
						   && AudioPlayer.instance._globalAudio._lobbyCoinLoop._audioClip != null)
							AudioPlayer.instance.PlayLobbyCoinLoop(1.4f);

					// enable close button
					HelperMethods.CallAfterDelay(delegate() {
						ppd._canClose = true;
						ppd.TryHide(true);
					}, 1f);
				});
				ppd.ShowVFX();
				ppd.SetTitle(windowTitle);
			}
		});

		while(rewardDialogShown) {
			yield return 0;
		}
	}

	/// <summary>
	/// Fills the post-purchase dialog with the coin amount only; every other reward field is zero
	/// and the card flag is false.
	/// </summary>
	private void ShowRewardDialogInternal(double coinAmount, bool force = false, Action<WindowV2> onHideCb = null, Action<WindowV2> onShowCb = null)
	{
		WindowManager.instance.TryShowWindow(_footprint.rewardDialog, delegate(WindowV2 window) {
			window.AddOnHideCallback(onHideCb);
			PostPurchaseDialog ppd = window.GetComponent<PostPurchaseDialog>();
			ppd.Set(coinAmount, 0, 0, 0, 0, false, 0);

			if(onShowCb != null) {
				onShowCb(window);
			}
		}, force ? BusyBehaviour.ForceShow : BusyBehaviour.Queue, -1);
	}

	/// <summary>
	/// Unpacks a purchase result into the detailed overload. Coins come from the result and the
	/// rest come from its package.
	/// </summary>
	public void ShowIAPPostPurchase(PurchaseResult purchaseResult, bool force = false, Action<WindowV2> onHideCb = null)
	{
		ShowIAPPostPurchase(
			purchaseResult._coinsAmount, purchaseResult._vipPoints._points, purchaseResult._package.gemAmount,
			purchaseResult._package.loyaltyStars, purchaseResult._package.numCards, purchaseResult._package._doubleXpMinutes,
			force, onHideCb: onHideCb);
	}

	/// <summary>
	/// NewGameUnlockedScreen._finished is reset before the window is filled. Classic and vacation
	/// builds pass an empty description and turn descriptions off.
	/// </summary>
	public void ShowNewGameUnlocked(SlotMachineLobbyConfig theme, bool removeButtons = false)
	{
		WindowManager.instance.TryShowWindow(_footprint.newGameUnlockedScreen, delegate(WindowV2 window) {
			NewGameUnlockedScreen._finished = false;
			NewGameUnlockedScreen unlockedScreen = window.GetComponent<NewGameUnlockedScreen>();
			if(unlockedScreen != null) {
				bool showDescriptions = true;
				string description = theme._name;
				if(GameSettings.instance._isClassic || GameSettings.instance._isSlotsVacation) {
					showDescriptions = false;
					description = string.Empty;
				}
				unlockedScreen.Set(theme._id, removeButtons, description, showDescriptions);
			}
		});
	}

	/// <summary>
	/// This and the next three methods reuse the same unlocked-screen prefab and differ only in the
	/// init call made on the created window.
	/// </summary>
	public void ShowNewPinataUnlocked(int pinataRank, bool removeButtons = false)
	{
		WindowManager.instance.TryShowWindow(_footprint.newGameUnlockedScreen, delegate(WindowV2 window) {
			NewGameUnlockedScreen._finished = false;
			NewGameUnlockedScreen unlockedScreen = window.GetComponent<NewGameUnlockedScreen>();
			if(unlockedScreen != null) {
				unlockedScreen.Set(pinataRank, removeButtons);
			}
		});
	}

	public void ShowChestUnlocked(QuestChestInfo chestInfo)
	{
		WindowManager.instance.TryShowWindow(_footprint.newGameUnlockedScreen, delegate(WindowV2 window) {
			NewGameUnlockedScreen._finished = false;
			NewGameUnlockedScreen unlockedScreen = window.GetComponent<NewGameUnlockedScreen>();
			if(unlockedScreen != null) {
				unlockedScreen.InitChestUnlock(chestInfo);
			}
		});
	}

	public void ShowTournamentsUnlocked(bool removeButtons = false)
	{
		WindowManager.instance.TryShowWindow(_footprint.newGameUnlockedScreen, delegate(WindowV2 window) {
			NewGameUnlockedScreen._finished = false;
			NewGameUnlockedScreen unlockedScreen = window.GetComponent<NewGameUnlockedScreen>();
			if(unlockedScreen != null) {
				unlockedScreen.InitTournamentsUnlocked(removeButtons);
			}
		});
	}

	public void ShowFreeMaxBetEarned()
	{
		WindowManager.instance.TryShowWindow(_footprint.newGameUnlockedScreen, delegate(WindowV2 window) {
			NewGameUnlockedScreen._finished = false;
			NewGameUnlockedScreen unlockedScreen = window.GetComponent<NewGameUnlockedScreen>();
			if(unlockedScreen != null) {
				unlockedScreen.InitFreeMaxBet();
			}
		});
	}

	/// <summary>
	/// Does nothing until tuning data has downloaded, then shows the window with priority 1.
	/// </summary>
	public void ShowCollectableCardWindow(BusyBehaviour busyBehaviour = BusyBehaviour.Queue)
	{
		if(TuningDataManager.instance == null || TuningDataManager.instance._tuningDataDownloaded == false) {
			return;
		}

		WindowManager.instance.TryShowWindow(_footprint.collectableCardWindow, null, busyBehaviour, 1);
	}

	public void ShowTrophyCardGrantWindow(TrophyCardGrantWindow.GrantType type, bool force = false, bool showCardPack = false, double coinAmount = 0, Action<WindowV2> onClose = null, int priority = 0)
	{
		if(TuningDataManager.instance == null || TuningDataManager.instance._tuningDataDownloaded == false) {
			return;
		}

		// The same busy behaviour goes to the window request and to the script, so the script
		// knows how it was shown.
		BusyBehaviour busyBehavior = force ? BusyBehaviour.ForceShow : BusyBehaviour.Queue;

		WindowManager.instance.TryShowWindow(_footprint.trophyCardGrantWindow, delegate(WindowV2 window) {
			TrophyCardGrantWindow script = window.GetComponent<TrophyCardGrantWindow>();
			if(script != null) {
				script._type = type;
				script._useCardPackButton = showCardPack;
				script._coinAmount = coinAmount;
				script._busyBehaviour = busyBehavior;

				if(onClose != null) {
					script.AddOnHideCallback(onClose);
				}
			}
		}, busyBehavior, priority);
	}

	public void ShowTrophyCardTutorialWindow(bool force = false, bool giveCardPack = false, string overrideBlackLayerName = "", int overrideBlackLayerOrder = -1)
	{
		if(TuningDataManager.instance == null || TuningDataManager.instance._tuningDataDownloaded == false) {
			return;
		}

		WindowManager.instance.TryShowWindow(_footprint.trophyCardTutorial, delegate(WindowV2 window) {
			TrophyCardTutorialWindow script = window.GetComponent<TrophyCardTutorialWindow>();
			if(script != null) {
				// The canvas sort override applies only when both a layer name and an order other
				// than -1 are given. RestoreBlackLayerOrder undoes it.
				if(overrideBlackLayerName.IsNotEmpty() && overrideBlackLayerOrder != -1) {
					script._onTop = true;
					SetBlackLayerOrder(overrideBlackLayerName, overrideBlackLayerOrder);
				}
				script._giveCards = giveCardPack;
			}
		}, force ? BusyBehaviour.ForceShow : BusyBehaviour.Queue, 0);
	}

	public void ShowTrophyCardRecycleWindow(bool force = false, string overrideBlackLayerName = "", int overrideBlackLayerOrder = -1)
	{
		if(TuningDataManager.instance == null || TuningDataManager.instance._tuningDataDownloaded == false) {
			return;
		}

		WindowManager.instance.TryShowWindow(_footprint.trophyCardRecycleWindow, delegate(WindowV2 window) {
			TrophyCardRecycleScreen script = window.GetComponent<TrophyCardRecycleScreen>();
			if(script != null) {
				if(overrideBlackLayerName.IsNotEmpty() && overrideBlackLayerOrder != -1) {
					script._onTop = true;
					SetBlackLayerOrder(overrideBlackLayerName, overrideBlackLayerOrder);
				}
			}
		}, force ? BusyBehaviour.ForceShow : BusyBehaviour.Queue, 0);
	}

	private void SetQuitButtonStatus(bool status, float animationTime = 0)
	{
		status = false;
	}

	/// <summary>
	/// The dialog has Quit and Cancel buttons and does not require a response.
	/// </summary>
	public void QuitButtonPressed()
	{
		FC.Debug.Log("UiManager.QuitButtonPressed");
		string bodyText = "Quit DORBETOR Slots?";
		instance.ShowGenericDialog("Quit?", bodyText, QuitResponseReturned, "Quit", "Cancel", false);
	}

	/// <summary>
	/// Quits only when the Quit button was pressed.
	/// </summary>
	private void QuitResponseReturned(bool response)
	{
		if(response) {
			Application.Quit();
		}
	}

	/// <summary>
	/// GoBack returns false only for a state other than Lobby, SlotMachine or FullScreenWindow, so
	/// the steps after it run only in such a state. They check for a deferred click, flush pending
	/// stars, close a window, or else show the lobby.
	/// </summary>
	public void BackButtonPressed()
	{
		SpewManager.instance.StopCoinLoopAudio();
		
		if (GoBack())
			return;

		//check to see if we are supposed to spin
		if(CacheSlotMachineButtonClick(BackButtonPressed)) {
			return;
		}

		// Pending experience-manager stars run here, after the window handling above.
		if(_pendingExpManagerStars != null) {
			_pendingExpManagerStars.Invoke();
		}

		if(WindowManager.instance.IsShowingWindow()) {
			WindowManager.instance.TryHideCurrentWindow();
			return;
		}

		ShowLobby();
	}

	/// <summary>
	/// Ignored while the machine is in a non-default state with a level-up pending. During a spin
	/// it acts on the spin and defers options to CheckForOptions. Otherwise it reuses an existing
	/// options screen or requests a new one at priority 100, and the request is thrown away if the
	/// manager is busy.
	/// </summary>
	public void OptionsButtonPressed()
	{
		//don't do things if we just leveled up and haven't been in the lobby yet
		if(_slotMachine._state != default(SlotMachine.State) && _slotMachine._model._xp.WillLevelUp()) {
			return;
		}

		if(WaitingOnSlotMachine) {
			SpinReels();
			_showOptionsAtEndOfSpin = true;
			return;
		}

		WindowRequest request = null;
		if(OptionsScreen.instance == null) {
			request = new WindowRequest(_footprint.options, 100, null);
		}
		else {
			request = new WindowRequest(OptionsScreen.instance, _footprint.options, 100, null);
		}
		WindowManager.instance.TryShowWindow(request, BusyBehaviour.ThrowAway);
	}

	/// <summary>
	/// Same gating as OptionsButtonPressed, plus a null check on the machine. SidebarSetup builds
	/// the sidebar in lobby mode when the player is not in a machine.
	/// </summary>
	public void SidebarButtonPressed()
	{
		if(_slotMachine != null && _slotMachine._state != default(SlotMachine.State) && _slotMachine._model._xp.WillLevelUp()) {
			return;
		}

		if(WaitingOnSlotMachine) {
			SpinReels();
			_showOptionsAtEndOfSpin = true;
			return;
		}

		WindowRequest request = null;
		if(Sidebar.instance == null) {
			request = new WindowRequest(_footprint.globalSidebar, 100, SidebarSetup);
		}
		else {
			request = new WindowRequest(Sidebar.instance, _footprint.globalSidebar, 100, SidebarSetup);
		}
		WindowManager.instance.TryShowWindow(request, BusyBehaviour.ThrowAway);
	}

	private void SidebarSetup(WindowV2 window)
	{
		Sidebar sidebar = window.GetComponent<Sidebar>();
		sidebar.Setup(!InSlotMachine);
	}

	/// <summary>
	/// Called once a spin ends, and opens options if a press arrived during the spin.
	/// </summary>
	public void CheckForOptions()
	{
		if(_showOptionsAtEndOfSpin) {
			_showOptionsAtEndOfSpin = false;
			OptionsButtonPressed();
		}
	}

	public void MysteryGiftButtonPressed()
	{
		if(CacheSlotMachineButtonClick(MysteryGiftButtonPressed)) {
			return;
		}
		// The footprint check comes first, so an empty window name does not set the transition
		// flag in PrepareShowingFullscreenWindow.
		if(!string.IsNullOrEmpty(_footprint.mysteryGiftWindow) && PrepareShowingFullscreenWindow()) {
			AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.mysteryGiftWindow);
		}
	}

	public void ShowQuestRewardScreen(Quest quest, bool popup)
	{
		// The same QuestRewardScreen init runs for both prefabs. popup picks the level-up popup.
		WindowManager.instance.TryShowWindow(popup ? _footprint.levelUpPopup : _footprint.questRewardScreen, delegate(WindowV2 window) {
			window.GetComponent<QuestRewardScreen>().Init(quest, popup);
		});
	}

	/// <summary>
	/// Returns true whenever the press was handled, so BackButtonPressed stops. It returns false
	/// only for states outside Lobby, SlotMachine and FullScreenWindow.
	/// </summary>
	public bool GoBack(bool lobbyFromFSW = false, bool fromHardwareButton = false)
	{
		if(_inStateTransition) {
			FC.Debug.Log("UiManager.GoBack - _inStateTransition");
			// VERY IMPORTANT: THIS MUST RETURN TRUE
			// OTHERWISE WE'LL START RUNNING OTHER STUFF
			return true;
		}

		if(_escapeKeyOverrideCb != null) {
			FC.Debug.Log("UiManager.Update: _escapeKeyOverrideCb");
			_escapeKeyOverrideCb();
			return true;
		}

		switch(_state) {
		case UiState.Lobby:
			FC.Debug.Log("UiManager.GoBack - Lobby");
			UiManager.instance.QuitButtonPressed();
			return true;
		// Inside a machine, a press during a spin, intro, bonus, transition or remaining special
		// spins acts on the spin. Otherwise all windows close and the lobby follows, but the
		// hardware back button asks for confirmation first.
		case UiState.SlotMachine: {
			// If the machine is spinning, don't handle the button click.
			// Otherwise we'll have too many windows open at once.
			if(WaitingOnSlotMachine 
			   || SlotMachine.instance._model._numSpecialSpins > 0
			  ) {
				SpinReels();
				return true;
			}

			if(!fromHardwareButton){
				// The lobby coroutine starts only when TryHideAllWindows succeeds, so a window
				// that refuses to close keeps the player in the machine.
				if (WindowManager.instance.TryHideAllWindows()) {
					StartCoroutine(ShowLobbyAfterAllWindowsClosedCor());
				}
			} else {
				ShowGenericDialog("Are You Sure?", "Close game and return to lobby?", delegate(bool wasYesButton) {
					if(wasYesButton) {
						if (WindowManager.instance.TryHideAllWindows()) {
							StartCoroutine(ShowLobbyAfterAllWindowsClosedCor());
						}
					}
				}, "Yes", "No", false);
			}
			return true;
		}
		case UiState.FullScreenWindow: {
			FC.Debug.Log("UiManager.GoBack - FullScreenWindow");
			// lobbyFromFSW closes every window and returns to the lobby. Without it, only the top
			// window closes.
			if (lobbyFromFSW) {
				if (WindowManager.instance.TryHideAllWindows()) {
					StartCoroutine(ShowLobbyAfterAllWindowsClosedCor());
				}
			} else {
				WindowManager.instance.TryHideCurrentWindow();
			}

			return true;
		}
		default:
			return false;
		}
	}

	/// <summary>
	/// Final step of an animated lobby hide. It turns the bar and machine buttons on, hides the
	/// lobby, map and fallback middle screen, clears the transition flag and unloads unused assets.
	/// </summary>
	public void UnloadLobby()
	{
			if(GameSettings.instance._isClassic && !GameSettings.instance._useInfiniteLobby) {
				//GameSettings.instance._useInfiniteLobby is no longer being changed dynamically
				//so this is a pointless check, but not sure how to easily delete this function without
				//affecting other stuff.
				UILobby.instance._scrollRectTransform.localPosition = GetLobbyHidePosition();
			}
			SetUiButtonStatus(true);
			SetSlotMachineButtonStatus(true);
			
			UILobby.instance.Hide();
			UILobbyMap.Hide();
			if(_mainScreenMiddle != null) {
				_mainScreenMiddle._go.SetActive(false);
			}
		_inStateTransition = false;
		instance.UnloadAssets(0f);
	}

	private Vector2 GetLobbyHidePosition()
	{
		// Keeps the shown x and moves y off-screen by the negated out offset.
		return new Vector2(UILobby.instance._scrollRectShownPos.x, -_lobbyPositionOut.y);
	}

	/// <summary>
	/// Hides the lobby bottom bar, immediately or after its hide animation.
	/// </summary>
	public void HideLobbyBottomBar(bool immediate = false)
	{
		// The animated path subscribes a handler that deactivates the bar and unsubscribes itself,
		// so it runs once. The local is declared first so the delegate can refer to itself.
		if(immediate) {
			LobbyBottomBar.instance.gameObject.SetActive(false);
		}
		else {
			System.Action lbbHideComplete = null;
			lbbHideComplete = delegate() {
				LobbyBottomBar.instance.gameObject.SetActive(false);
				LobbyBottomBar._onHideComplete -= lbbHideComplete;
			};
			LobbyBottomBar._onHideComplete += lbbHideComplete;
			LobbyBottomBar.instance.Hide();
		}
	}
	
	/// <summary>
	/// The animated path disables input and marks a transition, then hides the lobby in one of
	/// three ways. Each way ends by enabling buttons, clearing the transition and unloading assets.
	/// The immediate path does the same at once.
	/// </summary>
	public void HideLobby(bool immediately = false)
	{
		if(!immediately) {
			SetUiButtonStatus(false);
			SetSlotMachineButtonStatus(false);

			_inStateTransition = true;
		
			if(!GameSettings.instance._isSegaOrAtlanta) {
				HideLobbyBottomBar();
			}

			if(TournamentLobbySideBar.instance != null) {
				TournamentLobbySideBar.instance.Hide(true);
			}

			//hide the main lobby
			if(UILobby.instance == null) {
				// Without a UILobby, the fallback middle screen moves to its start position over
				// 0.5 s, then is deactivated.
				Vector3 startPos = _mainScreenMiddle._startPosition;
				_mainScreenMiddle._t.DOLocalMove(startPos, 0.5f).SetEase(Ease.InCubic).OnComplete(() => {
						SetUiButtonStatus(true);
						SetSlotMachineButtonStatus(true);
						_mainScreenMiddle._go.SetActive(false);
						_inStateTransition = false;
						instance.UnloadAssets(0f);
					});
			}
			else if (ThemeSelectorAnimation._runningInstance != null) {
				// A running theme-selector animation gets UnloadLobby to call when the machine
				// loads, instead of a tween here.
				ThemeSelectorAnimation._runningInstance.OnMachineLoad(UnloadLobby);
			}
			else {
				// The scroll rect slides to the hide position in 0.3 s, then UnloadLobby runs.
				float speed = 0.3f;
				UILobby.instance._scrollRectTransform.DOLocalMove(GetLobbyHidePosition(), speed).SetEase(Ease.InCubic).OnComplete(
					UnloadLobby
				);
			}

			tk2dFcButtonWrapper backButton = LobbyTopBar.instance._backButton;
			if(backButton != null) {
				backButton.Show();
				// Only the z of the back button changes, to -1, leaving x and y in place.
				backButton.transform.localPosition = new Vector3(backButton.transform.localPosition.x, backButton.transform.localPosition.y, -1);
			}

			tk2dFcButtonWrapper payButton = LobbyTopBar.instance._payButton;
			if(payButton != null) {
				payButton.Show();
			}
			SetQuitButtonStatus(false, 0.5f);
		}
		else {
			SetUiButtonStatus(true);
			SetSlotMachineButtonStatus(true);
			SetQuitButtonStatus(false);
			if(LobbyTopBar.instance._backButton != null) {
				LobbyTopBar.instance._backButton.Show();
			}
			if(LobbyTopBar.instance._payButton != null) {
				LobbyTopBar.instance._payButton.Show();
			}

			//hide the main lobby
			UILobby.instance.Hide();
			UILobbyMap.Hide();
			if(_mainScreenMiddle != null) {
				_mainScreenMiddle._go.SetActive(false);
			}

			instance.UnloadAssets(0f);
		}
		// Both paths stop the credit counter animation and turn the debug buttons off.
		CreditBalance.instanceTotalCredits.StopCreditsAnimation();

		//turn off debug buttons
		LobbyTopBar.instance.EnableDebugButtons(false);
	}

	/// <summary>
	/// Returns null once the component is destroyed. With ignoreTimer false, calls are throttled to
	/// one per 3 s: a call at 10 s runs and sets the next time to 13 s, so a call at 12 s is
	/// skipped. A positive delay returns the unloading coroutine; otherwise the work runs now and
	/// null is returned.
	/// </summary>
	public Coroutine UnloadAssets(float delay, bool ignoreTimer = true)
	{
		if(this == null || gameObject == null) {
			return null;
		}

		if(ignoreTimer || Time.time >= _nextUnloadTime) {
			_nextUnloadTime = Time.time + 3f;
			if(delay > 0) {
				return StartCoroutine(UnloadAssetsCor(delay));
			}
			else {
				FC.Debug.Log("UiManager: unloading assets!");
				Resources.UnloadUnusedAssets();
				System.GC.Collect();
			}
		}
		return null;
	}

	/// <summary>
	/// Waits for the asynchronous unload to finish and one more frame before forcing a garbage
	/// collection.
	/// </summary>
	private IEnumerator UnloadAssetsCor(float delay)
	{
		if(delay > 0) {
			yield return new WaitForSeconds(delay);
		}
		FC.Debug.Log("UiManager: unloading assets!");
		yield return Resources.UnloadUnusedAssets();
		yield return 1;
		System.GC.Collect();
	}

	private IEnumerator LoadSlotMachineAtStartup()
	{
		while(_slotMachineUi == null || !Brain.FullyLoaded) {
			yield return 1;
		}
	}

	/// <summary>
	/// Polls each frame until no window is current. The lobby is then shown only if the window
	/// manager is not blocked; if it is blocked, nothing happens and there is no retry.
	/// </summary>
	public IEnumerator ShowLobbyAfterAllWindowsClosedCor()
	{
		///We can have multiple windows open at the same time in an effort to give them a priority
		//so we just need to make certain that we are not trying to show a lobby when there is a window 
		//in the middle of transitioning
		while(WindowManager.instance.GetCurrentWindow() != null) {
			yield return null;
		}
		if(WindowManager.instance.IsBlocked() == false) {
			ShowLobby();
		}
	}

	/// <summary>
	/// Transition to the "lobby" state.
	/// </summary>
	public void ShowLobby()
	{
		// Animates the return unless the infinite lobby is in use, in which case the lobby appears
		// at once.
		ShowLobby(GameSettings.instance._useInfiniteLobby, false);
	}

	/// <summary>
	/// The work runs in a coroutine so the loading screen can render a frame before the heavy
	/// steps.
	/// </summary>
	public void ShowLobby(bool immediately, bool onFirstLoad = false)
	{
		StartCoroutine(ShowLobbyCor(immediately, onFirstLoad));
	}

	/// <summary>
	/// Leaves the machine or a window state for the lobby. It raises the loading screen if coming
	/// from a machine, turns off the machine cameras, saves data, switches state to Lobby, stops
	/// the machine, restores the lobby and bars, then either animates or snaps the lobby into
	/// place. It finally ends any tournament and reloads the sidebar.
	/// </summary>
	private IEnumerator ShowLobbyCor(bool immediately, bool onFirstLoad = false)
	{
		// A machine with free or special spins left cannot be left, unless a cloud save
		// replacement is pending.
		if(_slotMachine != null && _slotMachine._model._themeConfig != null) {
			if(_slotMachine._model._numFreeSpins > 0 ||
			   _slotMachine._model._numSpecialSpins > 0) {
				if(!_getNewestSave) {
					yield break;
				}
			}
		}

		FC.Debug.Log("UiManager.ShowLobby: immediately=" + immediately + ", " + GetCurrentStateDebugInfo());

		// Drops a click cached for the end of a spin, so it cannot fire in the lobby.
		_onSlotMachineButtonEnableCallback = null;
		/// don't remove these because they're meant to cancel all calbacks that were accidentally registered to fire after delay
		/// removing this breaks "Help" button which shows up with "Feature alert" tag.
			//stop everything
			if(_slotMachine != null && _slotMachine._callAfterDelay != null) {
				_slotMachine._callAfterDelay.StopAllCoroutines();
			}

		//transition to the lobby
		PromoManager.SetTransitionState();
		if(_state == UiState.SlotMachine || _parentState == UiState.SlotMachine) {
			ShowBackToLobbyLoading(NORMAL_BLOCK);
			// A one-frame wait lets the loading screen draw before the work below stalls the
			// frame.
			yield return 1; // Allow the back to lobby screen to render.
		}
		CameraLocator.instance._symbols.clearFlags = CameraClearFlags.SolidColor;
		CameraLocator.instance.SetSlotMachineCameraStatus(false);

		if(_state == UiState.SlotMachine || _parentState == UiState.SlotMachine) {
			BrainForPausing.instance.EndFpsTracking();
			BrainForPausing.instance.StartFpsTracking("Lobby", BrainForPausing.MachineFeature.None, 5f);
		}

		// A level-up in progress stops the return at this point. The loading screen and the
		// cleared callback above are left as they are.
		if(ExpManager.instance.IsLevelingUp()) {
			//don't return if we are leveling up...
			FC.Debug.LogError("Cannot return to the lobby because we are leveling up!");
			yield break;
		}

		// On the first load there is nothing new to save, so the save and the purchase refresh are
		// skipped.
		if (!onFirstLoad)
		{
			DataPersister.instance.SaveData(true);
			IAPManager.instance.RefreshPurchaseData(null);
		}

		LobbyTopBar.instance.EnableDebugButtons(true);
		LobbyTopBar.instance.SetupForLobby(immediately);

		CreditBalance.instanceTotalCredits.StopCreditsAnimation();

		// The state changes before the animation, so SetPhysicsSettings applies the lobby timing
		// right away.
		_state = UiState.Lobby;
		_parentState = UiState.Lobby;
		SetPhysicsSettings();

		/// Stop trying to spin if we're transitioning back to the lobby while the slot machine is still there.
		/// We're fading it out, but that doesn't mean that it isn't still trying to spin.
		/// If we don't so this, then we can have a stray spin running in the background.
		/// <see cref="SlotMachine.UpdateState"/>
		if(SlotMachine.instance != null) {
			SlotMachine.instance.BeforeDisable();
			if(PaylineController.instance != null) {
				PaylineController.instance.Hide();
			}
		}

		if(SliderFreeSpins.instance != null
			&& SliderFreeSpins.instance._go.activeInHierarchy) {
			SliderFreeSpins.instance.Hide();
		}

		UILobby lobby = UILobby.instance;
		if(lobby != null && lobby._instantShow) {
			UILobby.instance.Show();
		}

		if(UILobby.instance != null) {
			// the actual value doesn't matter since Show method should auto figure out it by GameSettings.instance._isClassic
			UILobbyMap.Show(UILobby.instance._hasThemeToPlay);
		}

		PlayFirstMusic();

		LobbyBottomBar.instance.gameObject.SetActive(true);
		// On first load the bar is activated without its show animation.
		if(!onFirstLoad) {
			LobbyBottomBar.instance.Show();
		}

		// In the animated path, input is off and the transition flag is set until the tween
		// completes. The completion disables the machine, restores the buttons, clears the flag
		// and unloads assets.
		if(!immediately) {
			//turn off inputs while we move stuff back to lobby
			SetSlotMachineButtonStatus(false);
			SetUiButtonStatus(false);
			
			// from this point until the end of the transition we don't want to allow any state transitions
			_inStateTransition = true;

			//play slide out sound
			FCSoundClip slideout = AudioPlayer.instance._globalAudio._menuSlideClosedOut;
			if(slideout != null && slideout._audioClip != null) {
				AudioPlayer.instance.PlaySoundEffect(slideout);
			}

			//clear out any spews
			if(SpewManager.instance != null) {
				SpewManager.instance.StartDisabling();
			}

			//move the uiManager's top bar up
			LobbyTopBar.instance.RunCollapseAnimation(0.5f);
			
			if(UILobby.instance == null) {
				// The fallback middle screen uses a 0.5 s HOTween move, while the lobby scroll
				// rect below uses a 1 s DOTween move.
				HOTween.To(_mainScreenMiddle._t, 0.5f, new TweenParms().Prop("localPosition", _mainScreenMiddle._startPosition).Ease(EaseType.EaseOutCubic).OnComplete(() => {
							if(SlotMachine.instance != null) {
								SlotMachine.instance.enabled = false;
								SlotMachine.instance.gameObject.SetActive(false);
							}
							//update the ui buttons to be in the proper status for the lobby
							SetUiButtonsToProperStatus();
							
							_inStateTransition = false;
							if(SpewManager.instance != null) {
								SpewManager.instance.DisableGameObject();
							}	
							UnloadAssets(0f);
						}));
			}
			else {
				DOTween.To(() => UILobby.instance._scrollRectTransform.localPosition, x => UILobby.instance._scrollRectTransform.localPosition = x, (Vector3)UILobby.instance._scrollRectShownPos, 1f).SetEase(Ease.InQuint).OnComplete(
					delegate() {
						if(SlotMachine.instance != null) {
							SlotMachine.instance.enabled = false;
							SlotMachine.instance.gameObject.SetActive(false);
						}
						//update the ui buttons to be in the proper status for the lobby
						SetUiButtonsToProperStatus();
						
						_inStateTransition = false;
						UILobby.instance.SetLockStatus(false);
						UILobby.instance.SetupMaskForDockedCard();
						if(SpewManager.instance != null) {
							SpewManager.instance.DisableGameObject();
						}	

						// The infinite lobby plays its intro only after the slide-in ends.
						if(GameSettings.instance._useInfiniteLobby) {
							UILobby.instance.InfiniteLobbyIntroAnimation();
						}

						instance.UnloadAssets(0f);
					});
			}

			//make back button and quit buttons clickable
			if(LobbyTopBar.instance._backButton != null) {
				LobbyTopBar.instance._backButton.SetStatus(false);
			}
			if(LobbyTopBar.instance._payButton != null) {
				LobbyTopBar.instance._payButton.SetStatus(false);
			}
			SetQuitButtonStatus(true, 0.5f);

			// Lobby-show listeners fire here, before the slide finishes, and tournaments are
			// loaded at the same time.
			if(_onLobbyShow != null) {
				_onLobbyShow();
			}

			TournamentDataManager.instance.LoadTournaments();
		}
		else {
			// The immediate path snaps everything into place, disables the machine buttons and
			// clears the transition in the same frame.
			LobbyTopBar.instance.RunCollapseAnimation(0);
			if(UILobby.instance != null) {
				UILobby.instance._scrollRectTransform.localPosition = UILobby.instance._scrollRectShownPos;
				UILobby.instance.SetLockStatus(false);
				UILobby.instance.SetupMaskForDockedCard();
			}
			else {
				_mainScreenMiddle._t.localPosition = _mainScreenMiddle._startPosition;
			}
			if(SlotMachine.instance != null) {
				SlotMachine.instance.enabled = false;
				SlotMachine.instance.gameObject.SetActive(false);
			}
			//update the ui buttons to be in the proper status for the lobby
			SetUiButtonsToProperStatus();

			_inStateTransition = false;
			SetSlotMachineButtonStatus(false);
			
			if(SpewManager.instance != null) {
				SpewManager.instance.DisableGameObject();
			}	

			//make back button and quit buttons clickable
			if(LobbyTopBar.instance._backButton != null) {
				LobbyTopBar.instance._backButton.SetStatus(false);
			}
			if(LobbyTopBar.instance._payButton != null) {
				LobbyTopBar.instance._payButton.SetStatus(false);
			}
			SetQuitButtonStatus(true, 0);

			// The intro animation is skipped on first load, because PlayGameLoadedAnimations plays
			// it then.
			if(GameSettings.instance._useInfiniteLobby && !onFirstLoad) {
				UILobby.instance.InfiniteLobbyIntroAnimation();
			}
			if(_onLobbyShow != null) {
				_onLobbyShow();
			}

			instance.UnloadAssets(0f);
		}
		LobbyTopBar.instance.UpdateCustomerSupportBadgeCount();

		// Any tournament ends here. The sidebar is requested only when no TournamentLobbySideBar
		// exists yet.
		TournamentDataManager.instance.EndTournament(false);
		if(GameSettings.instance._hasTournaments) {
			string sidebar = GameSettings.instance._footprint.sideBar;
			if(sidebar.IsNotEmpty()) {
				AsynchronousLoadingManager._instance.RequestGameObjectLoad(sidebar, true, null, (obj) => { return TournamentLobbySideBar.instance == null; }, true);
			}
		}

		//stop paylines
		if(PaylineController.instance != null) {
			PaylineController.instance.StopAfterNextAnimFinishes();
		}

		RemoteSaves.instance.CheckConnection();
	}

	/// <summary>
	/// Waits the given seconds before loading tournaments.
	/// </summary>
	private IEnumerator LoadTournamentsAfterDelay(float delay)
	{
		yield return new WaitForSeconds(delay);
		TournamentDataManager.instance.LoadTournaments();

	}

	// called when we get error from server "No such version 1.0.9.3"
	// neither in "app version mapping" nor in FTP folder's structure
	public void ShowNewVersionAvailableDialog(bool required = true)
	{
		// The guid conflict dialog is forced shut first, and nothing more happens if an update
		// dialog is already shown.
		if(PrepareShowingFullscreenWindow()) {
			if(DeviceGuidConflictDialog.instance != null) {
				DeviceGuidConflictDialog.instance.ForceHide();
			}
			if(UpdateDialog.instance != null && UpdateDialog.instance._isShown) {
				return;
			}
			ShowUpdateDialog(required ? UpdateDialog.Mode.Required : UpdateDialog.Mode.Optional);
		}
	}

	public void ShowCollectChestWindow()
	{
		if(string.IsNullOrEmpty(_footprint.hourlyBonusPopup)) {
			return;
		}

		// The popup is parented to this canvas once it has loaded, so it draws with the UI.
		AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.hourlyBonusPopup, true, delegate(GameObject go) {
			if(go != null) {
				go.transform.SetParent(_canvas.transform);
			}
		});
	}

	public void ShowFriendInvitedWindow()
	{
		Brain.instance.ShowGenericInfoMessage("Your friend bonus will be upgraded once your friend accepts your invite.", null, "OK", "WELL DONE!", false);
	}
	
	/// <summary>
	/// Nothing happens before both loaded flags are set, while another loading background exists,
	/// or when the screen is already up; in that last case the caller's block is not recorded.
	/// Otherwise all tweens are killed with completion, the screen and a hint appear, the block is
	/// added and the watchdog starts.
	/// </summary>
	public void ShowBackToLobbyLoading(string blockName)
	{
		if(!Brain._fullyLoaded || !_fullyLoaded || LoadingBackgroundController._instance != null || _backToLobbyLoadingScreen.activeSelf) {
			return;
		}

		// KillAll(true) completes each running tween, so any pending completion callbacks, such as
		// those of the lobby slides, run now.
		int tweensKilled = DOTween.KillAll(true);
		FC.Debug.Log("ShowBackToLobbyLoading: killed " + tweensKilled + " tweens.");
		
		_backToLobbyLoadingScreen.SetActive(true);
		_backToLobbyLoadingBg.alpha = 1;
		_backToLobbyLoadingText.text = _hintManager.GetHintString();
		AddHideBackToLobbyBlock(blockName);
		_loadingScreenWaitCor = StartCoroutine(BackToLobbyTimer());
		if(_onShowBackToLobbyLoadingScreen != null) {
			_onShowBackToLobbyLoadingScreen();
		}
	}

	/// <summary>
	/// The caller's block is removed even when the screen is hidden. The screen fades out over 0.3
	/// s only when no blocks remain. For example, "A" and "B" added: hiding "A" leaves the screen
	/// up, and hiding "B" closes it.
	/// </summary>
	public void HideBackToLobbyLoading(string blockInfo)
	{
		RemoveBackToLobbyBlock(blockInfo);
		if(_backToLobbyLoadingScreen.activeInHierarchy == false) {
			return;
		}

		if(_backToLobbyHideBlocks.Count > 0) {
			FC.Debug.Log("UIManager.HideBackToLobbyLoading: Can't close, remaining blocks (" + _backToLobbyHideBlocks.Count + "): item0=" + _backToLobbyHideBlocks.First());
			return;
		}

		FC.Debug.Log("UIManager.HideBackToLobbyLoading");
		_backToLobbyLoadingBg.DOFade(0f, .3f).OnComplete(() => {
			_backToLobbyLoadingScreen.SetActive(false);
		});
		if (_loadingScreenWaitCor != null) {
			StopCoroutine(_loadingScreenWaitCor);
			_loadingScreenWaitCor = null;
		}
	}

	public bool IsShowingBackToLobbyLoading()
	{
		return _backToLobbyLoadingScreen.activeInHierarchy;
	}

	/// <summary>
	/// Adding a name twice has no extra effect, so a single RemoveBackToLobbyBlock clears it.
	/// </summary>
	public void AddHideBackToLobbyBlock(string blockInfo)
	{
		if (_backToLobbyHideBlocks == null) {
			_backToLobbyHideBlocks = new HashSet<string>();
		}

		if (!_backToLobbyHideBlocks.Contains(blockInfo)) {
			_backToLobbyHideBlocks.Add(blockInfo);
			FC.Debug.Log("UIManager.AddHideBackToLobbyBlock: Added new block: " + blockInfo);
		}
	}

	public void RemoveBackToLobbyBlock(string blockInfo)
	{
		if (_backToLobbyHideBlocks == null)
			return;

		if (_backToLobbyHideBlocks.Contains(blockInfo)) {
			_backToLobbyHideBlocks.Remove(blockInfo);
			FC.Debug.Log("UIManager.RemoveBackToLobbyBlock: Removed block: " + blockInfo);
		}
	}
	
	/// <summary>
	/// After 10 s with the screen still up and a download running, the promo tiles block is dropped
	/// so the download cannot hold the screen. After 20 s more, 30 s in all, the remaining state is
	/// logged and a log dump is sent.
	/// </summary>
	private IEnumerator BackToLobbyTimer()
	{
		yield return new WaitForSeconds(10f);
		if(_backToLobbyLoadingScreen.activeInHierarchy && DownloadManager.instance._currentDownload != null) {
			FC.Debug.Log("UIManager.BackToLobbyTimer: removing promo tiles block because something is still downloading.");
			HideBackToLobbyLoading("UILobby.ShowPromoTiles");
		}
		yield return new WaitForSeconds(20f);

		if(_backToLobbyLoadingScreen.activeInHierarchy) {
			FC.Debug.Log("remaining blocks: cnt=" + _backToLobbyHideBlocks.Count + ", item0=" + _backToLobbyHideBlocks.First());
			FC.Debug.Log("download manager: currentDl=" + (DownloadManager.instance._currentDownload == null ? "null" : DownloadManager.instance._currentDownload._filename) +
				", queueCnt=" + DownloadManager.instance._queue.Count);
			FC.Debug.LogError("UIManager.BackToLobbyTimer: Loading screen still up after 30 seconds, may be stuck.");
			ConsoleLog.instance.SendLogDump(false, RemoteSaves.LogDumpType.GenericError);
		}
		_loadingScreenWaitCor = null;
	}

	private IEnumerator LoadingTextCor()
	{
		//fade out any message currently up
		yield return new WaitForSeconds(0.2f);
		while(true) {
			_backToLobbyLoadingText.text = _hintManager.GetHintString();
			//fade in
			_backToLobbyLoadingText.DOFade(1f, 0.2f);
			//wait
			yield return new WaitForSeconds(2f);
			//fade out
			_backToLobbyLoadingText.DOFade(0f, 0.2f);
		}
	}

	public void ShowIncentivizedPushWindow()
	{
	}

	/// <summary>
	/// Lowercases the id, so "Gold" and "gold" find the same entry. Returns null when it is absent.
	/// </summary>
	public SlotMachineLobbyConfig GetThemeConfig(string themeId)
	{
		return _themeConfigs.ContainsKey(themeId.ToLowerInvariant()) ? _themeConfigs[themeId.ToLowerInvariant()] : null;
	}

	public bool IsThemeValidForGame(string themeId)
	{
		// A theme counts as valid when it exists and is not tagged ComingSoon.
		return _themeConfigs != null 
			&&_themeConfigs.ContainsKey(themeId.ToLowerInvariant()) 
			&& _themeConfigs[themeId.ToLowerInvariant()]._TagType !=  ThemeSelectorTags.TagType.ComingSoon;
	}

	/// <summary>
	/// Counts entries not tagged ComingSoon. Repeated ids were dropped in Awake, so each id counts
	/// once.
	/// </summary>
	public int GetNumPlayableThemes()
	{
		int numPlayableThemes = 0;
		if(_themeConfigs != null && _themeConfigs.Count > 0) {
			Dictionary<string, SlotMachineLobbyConfig>.ValueCollection values = _themeConfigs.Values;
			foreach (var theme in values)
			{
				if(theme._TagType !=  ThemeSelectorTags.TagType.ComingSoon) {
					numPlayableThemes++;
				}
			}
		}

		return numPlayableThemes;
	}

	/// <summary>
	/// The state check passes when either _state or _parentState is Lobby, so a window open over
	/// the lobby still counts. A transition, a click cached for the spin buttons, or a pending
	/// after-transition call makes it false.
	/// </summary>
	public static bool IsInLobby()
	{
		if(instance == null) {
			return false;
		}

		if(instance._state != UiState.Lobby && instance._parentState != UiState.Lobby) {
			return false;
		}

		if(instance._inStateTransition == true) {
			return false;
		}

		if(instance._onSlotMachineButtonEnableCallback != null) {
			return false;
		}

		if(instance._callAfterTransition) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Does nothing while a generic dialog already exists, and in that case the callback is not
	/// invoked.
	/// </summary>
	public void ShowGenericDialog(string title, string bodyText, Action<bool> callback, string yesButtonText = "Yes", string noButtonText = "No", bool requireResponse = true)
	{
		if(GenericDialog.instance == null) {
			WindowRequest request = new WindowRequest(GameSettings.instance._footprint.generic, 0, delegate(WindowV2 window) {
				GenericDialog dialog = window.GetComponent<GenericDialog>();
				dialog.SetData(title, bodyText, callback, yesButtonText, noButtonText, requireResponse);
			});
			WindowManager.instance.TryShowWindow(request);
		}
	}

	/// <summary>
	/// Also skipped while a generic dialog exists.
	/// </summary>
	public void ShowUpdateDialog(UpdateDialog.Mode mode)
	{
		if(GenericDialog.instance == null) {
			WindowRequest request = new WindowRequest(GameSettings.instance._footprint.update, 0, delegate(WindowV2 window) {
				UpdateDialog dialog = window.GetComponent<UpdateDialog>();
				dialog.SetData(mode);
			});
			WindowManager.instance.TryShowWindow(request);
		}
	}

	/// <summary>
	/// Hides the ready-to-load dialog first. The sync dialog is force-shown only if none is open.
	/// </summary>
	public void ShowCloudSyncDialog(
		string bodyText1,
		string bodyText2,
		Action<CloudSyncDialog.CloudSyncData> callback,
		string newSaveJson,
		string newSaveGuid,
		int newSaveRid,
		int newSaveVersion)
	{
		DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad);
		if(dialogInst != null) {
			dialogInst.HideImmediately();
		}
		if(CloudSyncDialog.instance == null) {
			WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.cloudSync, window => {
					((CloudSyncDialog)window).SetData(bodyText1, bodyText2, callback, newSaveJson, newSaveGuid, newSaveRid, newSaveVersion);
				}, BusyBehaviour.ForceShow);
		}
	}

	/// <summary>
	/// Machine buttons are disabled only when a theme is loaded. _parentState is left as it was, so
	/// OnOtherUiClosed can return to it.
	/// </summary>
	public void OnOtherUiOpen()
	{
		if(_parentState == UiState.SlotMachine && _slotMachine != null && _slotMachine._themeLoaded == true) {
			SetSlotMachineButtonStatus(false);
		}

		_lastState = _parentState;
		_state = UiState.FullScreenWindow;
	}

	/// <summary>
	/// Only the bar buttons are turned off; the window argument is not read.
	/// </summary>
	public void UpdateUIButtonStatusToWindow(iWindow window)
	{
		SetUiButtonStatus(false);
	}

	/// <summary>
	/// Does nothing while any window is still shown. When the last one closes, a click cached for
	/// the spin buttons inside a machine is dropped, the buttons and the state go back to the
	/// underlying screen, and the timing is reapplied.
	/// </summary>
	public void OnOtherUiClosed()
	{
		if(WindowManager.instance.IsShowingWindow()) {
			return;
		}

		if(_parentState == UiState.SlotMachine && _slotMachine != null && _slotMachine._themeLoaded == true) {
			_onSlotMachineButtonEnableCallback = null;
		}
		SetUiButtonsToProperStatus();
		_state = _parentState;

		SetPhysicsSettings();

		// The last window's hiding: a full-screen window still up (a mystery gift under the
		// windows) keeps the buttons off above, and they are set again as the last full-screen
		// window hides, with the clicks cached while the windows were up
		// (CacheSlotMachineButtonClick); with none up, those clicks run now.
		if(_currentFullScreenWindow != null) {
			// Removing before adding keeps SetUiButtonsToProperStatus registered once, however
			// many windows close.
			FullScreenWindow._lastWindowHidingCallback -= SetUiButtonsToProperStatus;
			FullScreenWindow.AddLastWindowHidingCallback(SetUiButtonsToProperStatus);
		}
		else if(FullScreenWindow._lastWindowHidingCallback != null) {
			Action cached = FullScreenWindow._lastWindowHidingCallback;
			// The callback is cleared before it is invoked, so a callback that registers a new one
			// keeps it for the next hide.
			FullScreenWindow._lastWindowHidingCallback = null;
			cached();
		}
	}

	/// <summary>
	/// The callback is taken and cleared before it runs, so a click it re-caches is kept for the
	/// next enable.
	/// </summary>
	public void SetSlotMachineButtonStatusForSpin(bool status)
	{
		_slotMachineButtonsEnabled = status;
		if(status) {  
			if(_onSlotMachineButtonEnableCallback != null) {
				Action cb = _onSlotMachineButtonEnableCallback;
				_onSlotMachineButtonEnableCallback = null;
				FC.Debug.Log("running callback 1");
				cb();
			}
		}
	}

	/// <summary>
	/// Returns early when the status is unchanged, and enabling is refused while the machine intro
	/// plays. Enabling also prepares the next spin and either greys the bet buttons for a
	/// free-max-bet quest or resets them. Reel colliders follow the status.
	/// </summary>
	public void SetSlotMachineButtonStatus(bool status, bool hideBigWinMessage = true)
	{
		if(_slotMachineUi == null || _slotMachineUi._slotMachineButtonStatus == status) {
			return;
		}
		if(status && SlotMachine.instance._introPlaying) {
			return;
		}

		_slotMachineUi.SetSlotMachineButtonsStatus(status);
		_slotMachineUi.SetReelBgButtonsStatus(status);

		if(status) {
			_slotMachine.SpinAgain();
			if(QuestManager.instance.IsFreeMaxBetQuest()) {
				SetBetButtonsGrey(true);
			}
			else {
				_slotMachine.SetBetButtonsNormal();
			}
		}

		ReelManagerView.instance.ToggleReelColliders(status);
	}

	public bool GetUiButtonStatus()
	{
		// Reads the first button, which Awake places from the top bar.
		return _uiButtons[0].enabled;
	}

	public void SetUiButtonStatus(bool status)
	{
		// Null entries are skipped, so a destroyed bar button does not stop the rest.
		for(int i = 0; i < _uiButtons.Count; ++i) {
			if(_uiButtons[i] != null) {
				_uiButtons[i].Enabled = status;
			}
		}
	}

	/// <summary>
	/// Buttons are on only when no full-screen window is open. In the lobby they also need a loaded
	/// UILobby. The same value goes to the spin buttons when a machine is enabled with its theme
	/// loaded.
	/// </summary>
	public void SetUiButtonsToProperStatus()
	{
		bool status = _currentFullScreenWindow == null;

		if(_parentState == UiState.Lobby) {
			if(UILobby.instance == null || !UILobby.instance._loaded) {
				status = false;
			}
		}

		SetUiButtonStatus(status);
		if(_parentState == UiState.SlotMachine && _slotMachine != null && _slotMachine.enabled && _slotMachine._themeLoaded == true) {
			SetSlotMachineButtonStatusForSpin(status);
			SetSlotMachineButtonStatus(status);
		}
	}

	/// <summary>
	/// Fades the overlay out only when the count reaches zero. After Add(Black) and Add(White), the
	/// first Remove leaves the black overlay up and the second fades it. Extra removes keep the
	/// count at zero.
	/// </summary>
	public void RemoveBlackLayer(float duration = 0.2f, float delay = 0f)
	{
		--_numBlackLayers;
		if(_numBlackLayers < 0) {
			_numBlackLayers = 0;
		}

		if(_numBlackLayers == 0) {
			SetBlackLayer(BlackLayer.Style.None, duration, delay, 0);
		}
	}

	/// <summary>
	/// Only the first request chooses the style and alpha, and nested requests just raise the
	/// count.
	/// </summary>
	public void AddBlackLayer(BlackLayer.Style backStyle, float duration = 0.2f, float delay = 0f, float alpha = 0.88f)
	{
		if(_numBlackLayers == 0) {
			SetBlackLayer(backStyle, duration, delay, alpha);
		}
		++_numBlackLayers;
	}

	/// <summary>
	/// Completes any running fade first, which runs its completion and may deactivate the old
	/// image. It then fades the current image, or the image for the requested style when none is
	/// current, to alpha over duration after delay. A fade to 0 deactivates and forgets the image.
	/// </summary>
	private void SetBlackLayer(BlackLayer.Style style, float duration, float delay, float alpha)
	{
		if(_onBlackScreenChanged != null) {
			_onBlackScreenChanged(style != BlackLayer.Style.None);
		}

		if(_blackLayerTween != null) {
			_blackLayerTween.Complete();
		}

		bool ranOnComplete = false;
		TweenCallback onComplete = delegate() {
			if(ranOnComplete) {
				// This can be called multiple times, ignore the calls after the first.
				return;
			}

			ranOnComplete = true;
			_blackLayerTween = null;
			// Clearing _currentBlackLayer after a fade-out lets the next request pick a new style.
			// A quick remove then add completes the fade-out above, so the add gets the image for
			// its own style.
			if(alpha == 0 && _currentBlackLayer != null) {
				_currentBlackLayer.gameObject.SetActive(false);
				_currentBlackLayer = null;
			}
		};

		if(_currentBlackLayer != null) {
			if(alpha > 0) {
				_currentBlackLayer.gameObject.SetActive(true);
			}
			_blackLayerTween = _currentBlackLayer.DOFade(alpha, duration).SetDelay(delay).OnComplete(onComplete);
		}
		else {
			_currentBlackLayer = GetBlackLayer(style);
			if(_currentBlackLayer != null) {
				if(alpha > 0) {
					_currentBlackLayer.gameObject.SetActive(true);
				}
				_blackLayerTween = _currentBlackLayer.DOFade(alpha, duration).SetDelay(delay).OnComplete(onComplete);
			}
		}
	}

	/// <summary>
	/// Returns null when no entry has the style, and then no fade runs. Style None matches only an
	/// entry configured as None.
	/// </summary>
	private Image GetBlackLayer(BlackLayer.Style style)
	{
		for(int i = 0; i < _blackLayers.Length; i++) {
			BlackLayer layer = _blackLayers[i];
			if(layer._style == style) {
				return layer._img;
			}
		}
		return null;
	}

	public bool IsBlackLayerEnabled()
	{
		return _numBlackLayers > 0;
	}

	/// <summary>
	/// Moves this whole canvas to another sorting layer and order, not just the overlay image.
	/// </summary>
	public void SetBlackLayerOrder(string layerName, int order)
	{
		if(_canvas != null) {
			_canvas.sortingLayerName = layerName;
			_canvas.sortingOrder = order;
		}
	}

	public void RestoreBlackLayerOrder()
	{
		SetBlackLayerOrder(_originalCanvasLayerName, _originalCanvasLayerOrder);
	}

	public void SetTopBarCanGreyOut(bool status = true)
	{
		// true lets the top bar go grey under the overlay; false moves it above the overlay.
		LobbyTopBar.instance.MoveAboveBlack(!status, true);
	}

	/// <summary>
	/// For example "lobbyState=Lobby, gameState=Lobby, machineTheme=null, machineState=null,
	/// frame=1,234" when no machine exists.
	/// </summary>
	public string GetCurrentStateDebugInfo()
	{
		SlotMachine slot = SlotMachine.instance;
		return string.Format(
			"lobbyState={0}, gameState={1}, machineTheme={2}, machineState={3}, frame={4:N0}",
			instance._state,
			GetCurrentGameState(),
			slot != null && slot._themeConfig != null ? slot._themeConfig._id : "null",
			slot != null ? slot._state.ToString() : "null",
			Time.frameCount);
	}

	public GameState GetCurrentGameState()
	{
		// The game counts as in a machine only when a machine instance exists and is enabled.
		if(SlotMachine.instance != null && SlotMachine.instance.enabled) {
			return GameState.SlotMachine;
		}
		else {
			return GameState.Lobby;
		}
	}

	public string GetCurrentGameStateTheme()
	{
		// Returns the machine's theme id inside a machine, otherwise the text "Lobby".
		GameState state = GetCurrentGameState();
		if(state == GameState.SlotMachine) {
			return SlotMachine.instance._themeId;
		}
		else {
			return state.ToString();
		}
	}
	public void ShowFreeSpinsRemaining(int cnt)
	{
		// The bottom message area has two text lines, _xPaysY and _youWonX. Each of these methods
		// sets one and shows it while hiding the other.
		_slotMachineUi._xPaysY.text = string.Format("{0} free spins remaining.", cnt);
		_slotMachineUi._xPaysY.gameObject.SetActive(true);
		_slotMachineUi._youWonX.gameObject.SetActive(false);
	}

	public void ShowTextJackpotLevel()
	{
		_slotMachineUi._xPaysY.gameObject.SetActive(false);
		_slotMachineUi._youWonX.gameObject.SetActive(true);
	}

	public void ShowTextXPaysY(int cnt, string symbolName, double winAmount, int paylineId)
	{
		// For example, ShowTextXPaysY(3, "Cherry", 1500, 2) shows "3 x Cherry pays 1,500." with
		// group separators from the current culture; paylineId is not read.
		_slotMachineUi._xPaysY.text = string.Format("{0} x {1} pays {2:N0}.", cnt, symbolName, winAmount);
		_slotMachineUi._xPaysY.gameObject.SetActive(true);
		_slotMachineUi._youWonX.gameObject.SetActive(false);
	}

	public void ShowTextXPaylinesWinsY(int numPaylines, double winAmount)
	{
		// One payline reads "1 payline wins …" and any other count reads "N paylines wins …".
		if(numPaylines == 1) {
			_slotMachineUi._youWonX.text = string.Format("{0} payline wins {1:N0}!", numPaylines, winAmount);
		}
		else {
			_slotMachineUi._youWonX.text = string.Format("{0} paylines wins {1:N0}!", numPaylines, winAmount);
		}

		_slotMachineUi._xPaysY.gameObject.SetActive(false);
		_slotMachineUi._youWonX.gameObject.SetActive(true);
	}

	public void ShowTextYouWonX(string win)
	{
		_slotMachineUi._youWonX.text = string.Format("You won {0}!", win);
		_slotMachineUi._xPaysY.gameObject.SetActive(false);
		_slotMachineUi._youWonX.gameObject.SetActive(true);
	}

	public void ShowOutOfCoins()
	{
		Tracking.CompleteObjective(TrackingObjective.SawOutOfMoneyMessage);
		_slotMachineUi._youWonX.text = "You're out of coins. Get more now!";
		_slotMachineUi._xPaysY.gameObject.SetActive(false);
		_slotMachineUi._youWonX.gameObject.SetActive(true);
	}

	/// <summary>
	/// The counter only grows and the index wraps: calls 0, 1, 2 and 3 show the lines text, the
	/// level-up tip, the bigger-bets tip, and then the lines text again.
	/// </summary>
	public void ShowMessageRotation()
	{
		int messageIndex = _messageRotator % MAX_LINES_PLAYED_MESSAGES;
		++_messageRotator;

		switch(messageIndex) {
		case 0:
			ShowLinesPlayed();
			break;
		case 1:
			ShowLinesPlayed("Level up to unlock scene!");
			break;
		case 2:
			ShowLinesPlayed("Bigger bets level up faster!");
			break;
		}
	}

	public void ShowLinesPlayed(string otherMsg = null)
	{
		_slotMachineUi._xPaysY.gameObject.SetActive(false);
		_slotMachineUi._youWonX.gameObject.SetActive(true);

		// A null message shows the default lines text.
		if(otherMsg == null) {
			_slotMachineUi._youWonX.text = "Playing 30 lines - Good Luck!";	
		}
		else {
			_slotMachineUi._youWonX.text = otherMsg;
		}
	}

	/// <summary>
	/// Greying the plus button also hides the max-bet effect and the highlight objects, when
	/// present.
	/// </summary>
	public void SetBetPlusGrey(bool isGrey)
	{
		_slotMachineUi._betPlus.Interactable = !isGrey;
		if(_slotMachineUi._betPlusFX != null) {
			_slotMachineUi._betPlusFX.SetActive(!isGrey);
		}

		if(_slotMachineUi._betMaxFX != null) {
			_slotMachineUi._betMaxFX.SetActive(!isGrey);
		}

		if(_slotMachineUi._betPlusHighlight != null) {
			_slotMachineUi._betPlusHighlight.SetActive(!isGrey);
		}

		if(_slotMachineUi._betMaxHighlight != null) {
			_slotMachineUi._betMaxHighlight.SetActive(!isGrey);
		}
	}

	public void SetMaxBetGrey(bool isGrey)
	{
		_slotMachineUi._maxBet.Interactable = !isGrey;
		if(_slotMachineUi._betMaxHighlight != null) {
			_slotMachineUi._betMaxHighlight.SetActive(!isGrey);
		}
	}

	public void SetBetMinusGrey(bool isGrey)
	{
		_slotMachineUi._betMinus.Interactable = !isGrey;
	}

	public void SetBetButtonsGrey(bool isGrey)
	{
		SetBetMinusGrey(true);
		SetBetPlusGrey(true);
		SetMaxBetGrey(true);
	}
	#endregion

	#region helper functions
	public void SetInStateTransition(bool value)
	{
		_inStateTransition = value;
	}

	public void GenericMoveTransformInArc(Transform prize, Vector3 endPos, float totalTime, float arcAmount = 250, Action onDoneCb = null)
	{
		StartCoroutine(GenericMoveTransformInArcCor(prize, endPos, totalTime, arcAmount, onDoneCb));
	}

	/// <summary>
	/// Moves prize from its position to endPos along a bow. Both ends get z equal to the smaller z
	/// minus 100. The sideways vector is the path direction crossed with forward and scaled by
	/// arcAmount: going from (0,0) to (100,0) with arcAmount 250 gives (0,-250,0). Each frame
	/// advances t, and after the frame where t reaches 1 the loop stops and onDoneCb runs.
	/// </summary>
	private IEnumerator GenericMoveTransformInArcCor(Transform prize, Vector3 endPos, float totalTime, float arcAmount, Action onDoneCb)
	{
		Vector3 startPos = prize.position;
		float time = 0;
		startPos.z = Mathf.Min(endPos.z, startPos.z) - 100;	//move it back for now because we are going to keep things at z = 0
		endPos.z = startPos.z;
		prize.position = startPos;

		Vector3 diff = (endPos - startPos).normalized;
		Vector3 upVec = Vector3.Cross(diff, Vector3.forward) * arcAmount;
		upVec.z = 0;
		while(true) {
			yield return 1;
			time += Time.deltaTime;
			float t = time / totalTime;
			prize.position = Vector3.Lerp(startPos, endPos, _prizeMoveCurve.Evaluate(t)) + Vector3.Lerp(Vector3.zero, upVec, _prizeMoveCurveUp.Evaluate(t));
			
			if(t >= 1) {
				break;
			}
		}

		if(onDoneCb != null) {
			onDoneCb();
		}
	}

	public void ResetDataAndLoadSave(string json, string newGuid, int expectedRandomId)
	{
		StartCoroutine(ResetDataAndLoadSaveCor(json, newGuid, expectedRandomId));
	}

	/// <summary>
	/// Runs a reset without the options-screen wipe, then replaces the data with the downloaded
	/// save. It then hides the ready dialog, shows the lobby at once, clears _getNewestSave and
	/// records the new guid.
	/// </summary>
	private IEnumerator ResetDataAndLoadSaveCor(string json, string newGuid, int expectedRandomId)
	{
		FC.Debug.Log("ResetDataAndLoadSaveCor: start");
		yield return ResetData(false, () => {
			FC.Debug.Log("ResetDataAndLoadSaveCor: done with reset");
			SetUiButtonStatus(false);
			StartCoroutine(DataPersister.instance.ReplaceDataWithDownloadedSave(json, newGuid, expectedRandomId, () => {
				FC.Debug.Log("ResetDataAndLoadSaveCor: done loading save, now showing lobby");
				DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad);
				if(dialogInst != null) {
					dialogInst.HideImmediately();
				}
				UiManager.instance.ShowLobby(true);
				_getNewestSave = false;
				HelperMethods.LaunchedGameAndGuidHasBeenSet(newGuid);
			}));
		});
	}

	/// <summary>
	/// Waits for the theme selector animation and the machine intro. It then closes windows that
	/// allow it and leaves a machine through GoBack, 0.25 s apart, until the lobby is idle or the
	/// ready-to-load dialog is up. Finally it calls GotExistingGuidSoShowDialogAndLoadExistingSave
	/// again, which now reaches the dialog path.
	/// </summary>
	private IEnumerator WaitForLobbyToReloadSaveCor(string guid, string pdJson, int expectedRandomId)
	{
		FC.Debug.Log("WaitForLobbyToReloadSaveCor start");
		while(ThemeSelectorAnimation._runningInstance != null || (SlotMachine.instance != null && SlotMachine.instance._introPlaying)) {
			yield return 1;
		}
		while(_state != UiState.Lobby || _inStateTransition) {

			yield return 1;
			DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad);
			if(_state == UiState.FullScreenWindow && dialogInst != null) {
				FC.Debug.Log("WaitForLobbyToReloadSaveCor breaking out because we're looking at the downloading stuff dialog");
				break;
			}

			WindowV2 window = WindowManager.instance.GetCurrentWindow();
			if(window != null && window._isShown) {
				yield return new WaitForSeconds(0.25f);
				// The window is checked again after the wait, because it may have closed by
				// itself.
				if(window != null && window._isShown && window.CanCloseForCloudSync()) {
					window.TryHide(false);
					yield return new WaitForSeconds(0.25f);
					continue;
				}
			}

			if(_state == UiState.SlotMachine) {
				yield return new WaitForSeconds(0.25f);
				if(_state == UiState.SlotMachine) {
					UiManager.instance.GoBack();
					yield return new WaitForSeconds(0.25f);
				}
			}
		}

		FC.Debug.Log("WaitForLobbyToReloadSaveCor reloading save now");
		SetUiButtonStatus(false);
		yield return new WaitForSeconds(0.25f);
		UiManager.instance.GotExistingGuidSoShowDialogAndLoadExistingSave(guid, false, pdJson, expectedRandomId);
	}

	/// <summary>
	/// Marks a newer save as pending. If not in an idle lobby, it defers to
	/// WaitForLobbyToReloadSaveCor. With autoLoadSave it replaces the data directly. Otherwise it
	/// offers a choice in the cloud-sync dialog when _facebookConnectedCloudSync is 2, or shows the
	/// ready-to-load dialog whose callback resets and loads.
	/// </summary>
	public void GotExistingGuidSoShowDialogAndLoadExistingSave(string guid, bool autoLoadSave, string pdJson, int expectedRandomId)
	{
		FC.Debug.Log("GotExistingGuidSoShowDialogAndLoadExistingSave, autoLoadSave=" + autoLoadSave);
		_getNewestSave = true;
		DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.NoInternet);
		if(dialogInst != null) {
			dialogInst.HideImmediately();
		}

		if(autoLoadSave == false) {
			DownloadingAndErrorDialog dialogInst2 = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad);
			if(_state == UiState.FullScreenWindow && dialogInst2 != null) {
				FC.Debug.Log("GotExistingGuidSoShowDialogAndLoadExistingSave but Downloading save dialog already exists.  Returning!");
				return;
			}
			if(_state != UiState.Lobby || _inStateTransition) {
				_getNewestSave = true;
				StartCoroutine(UiManager.instance.WaitForLobbyToReloadSaveCor(guid, pdJson, expectedRandomId));
				return;
			}
		}

		if(autoLoadSave) {
			FC.Debug.Log("GotExistingGuidSoShowDialogAndLoadExistingSave: replacing save start");
			StartCoroutine(DataPersister.instance.ReplaceDataWithDownloadedSave(pdJson, guid, expectedRandomId, () => {
				FC.Debug.Log("GotExistingGuidSoShowDialogAndLoadExistingSave: replacing save done");
				DownloadingAndErrorDialog dialogInst3 = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad);
				if(dialogInst3 != null) {
					dialogInst3.HideImmediately();
				}
				UiManager.instance.ShowLobby(true);
				_getNewestSave = false;
			}));
			return;
		}

		// Only the paths that get this far set the counter back to 0; the early returns leave it
		// unchanged.
		if(_facebookConnectedCloudSync == 2) {
			PersistedData newData = null;
			try {
				newData = JsonReader.Deserialize<PersistedData>(pdJson.Substring(12));
			}
			catch(Exception e) {
				newData = null;
				FC.Debug.LogError("LoadNewData fail! failed parsing json: JsonFx exception: " + e.Message + ", " + pdJson);
			}
			if(newData != null) {
				// A missing update date on either save is shown as the current time. Each summary
				// lists the date, level and coin count.
				DateTime oldDate = DataPersister.instance._data.updateDate;
				if(!oldDate.IsSet()) {
					oldDate = DateTime.Now;
				}
				DateTime newDate = newData.updateDate;
				if(!newDate.IsSet()) {
					newDate = DateTime.Now;
				}
				string dataString1 = "Last Played: " + oldDate.ToString("MMMM dd, yyyy") + "\nLevel: " + DataPersister.instance._data.xpLevel + "\nCoins: " + DataPersister.instance._data.numCoins.ToString("N0");
				string dataString2 = "Last Played: " + newDate.ToString("MMMM dd, yyyy") + "\nLevel: " + newData.xpLevel + "\nCoins: " + newData.numCoins.ToString("N0");
				UiManager.instance.ShowCloudSyncDialog(dataString1, dataString2, LoadSaveCallback, pdJson, guid, expectedRandomId, newData.versionNumber);
			}
			else {
				FC.Debug.LogWarning("LoadNewData fail! deserialized object was null.");
			}
			DownloadingAndErrorDialog dialogInst4 = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad);
			if(dialogInst4 != null) {
				dialogInst4.HideImmediately();
			}
		}
		else {
			Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.DownloadedSaveReadyToLoad, GetCloudSyncSaveInfoString("loading save"), delegate() {
				FC.Debug.Log("GotExistingGuidSoShowDialogAndLoadExistingSave: _facebookConnectedCloudSync=" + _facebookConnectedCloudSync);
				ResetDataAndLoadSave(pdJson, guid, expectedRandomId);
			});
		}
		_facebookConnectedCloudSync = 0;
	}

	/// <summary>
	/// p1 true loads the remote save through a reset. Otherwise the local save is kept: the pending
	/// flag is cleared, the connect reward is given, the remote version number is copied in, tuning
	/// data is marked for refresh, and the data is written.
	/// </summary>
	private void LoadSaveCallback(CloudSyncDialog.CloudSyncData data)
	{
		if(data.p1) {
			FC.Debug.Log("CloudSync: loading remote save");
			StartCoroutine(ResetDataAndLoadSaveCor(data.newSaveJson, data.newSaveGuid, data.newSaveRid));
		}
		else {
			FC.Debug.Log("CloudSync: loading local save");
			_getNewestSave = false;
			SocialNetworkFacebook.GiveConnectReward();
			DataPersister.instance._data.versionNumber = data.newSaveVersion;

			//make sure we dont false report spins due to this
			ServerSpinsManager.ResetNeedSpinsThemeId();
			//force refresh from server
			TuningDataManager.instance._tuningDataDownloaded = false;

			DataPersister.instance.WriteData(true);
		}
	}

	/// <summary>
	/// For example, "loading save" with five days played in a row gives "loading save:
	/// daysPlayedInARow(5)", with two spaces after the colon.
	/// </summary>
	public string GetCloudSyncSaveInfoString(string txt)
	{
		StringBuilder sb = new StringBuilder();
		if(sb == null) {
			FC.Debug.LogError("SB is null in GetCloudSyncSaveInfoString!");
			return "Bad info";
		}
		sb.Append(txt + ": ");
		PersistedData data = Brain.instance._pd;
		sb.AppendFormat(" daysPlayedInARow({0})", data.daysPlayedInARow);
		return sb.ToString();
	}
	#endregion

	/// <summary>
	/// Sound and music settings are applied on every data load, but the remaining setup runs only
	/// while _loaded is false: on first load and after an options-screen reset.
	/// </summary>
	private void OnDataLoaded(PersistedData d)
	{
		FC.Debug.Log("UiManager.OnDataLoaded is called; _loaded = " + _loaded);
		AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Important, d.sounds, true);
		AudioPlayer.instance.SetGroupEnabled(AudioPlayer.SoundGroup.Music, d.music, true);
		PlayFirstMusic();

		if(_loaded) {
			return;
		}

		_themeConfig = null;
		if(d.guid.IsNotEmpty()) {
			HelperMethods.LaunchedGameAndGuidHasBeenSet(d.guid);
		}
		_loaded = true;
		StartCoroutine(WaitForLoaded());
	}

    #region billing stuff
    /// <summary>
    /// Window prefab names from the game settings. Awake assigns it, and most Show methods read it.
    /// </summary>
    private PrefabFootprintConfig _footprint;
	#endregion
	/// this code is to w/ piggy bank
	/// c/c from coin store
	private DownloadRequest _piggyBankRequest = null;

	/// <summary>
	/// Does nothing until piggy bank data is ready. If the click is deferred, the later call passes
	/// only onCloseCallback, so a custom status callback is lost.
	/// </summary>
	public void ShowPiggyBankWindow(System.Action onCloseCallback = null, System.Action<int> downloadStatusCb = null)
	{
		// no need to show piggy bank if tumbling coins chance is too small
		if(Brain.instance._piggyBankModel == null || Brain.instance._piggyBankModel.IsPiggyBankDataReady == false) {
			return;
		}

		if(CacheSlotMachineButtonClick(delegate() {
			ShowPiggyBankWindow(onCloseCallback);
		}) == true) {
				return;
		}


		LoadPiggyBank(downloadStatusCb != null ? downloadStatusCb : PiggyBankDownloadStatusUpdate);
	}

	public void LoadPiggyBank(Action<int> downloadStatusCb)
	{
		DownloadRequestCallbackGroup downloadCbGroup = new DownloadRequestCallbackGroup() {
			_successCb = PiggyBankDownloadComplete,
			_statusCb = downloadStatusCb,
			_errorCb = PiggyBankDownloadError,
			_assetBundleLoadedCb = PiggyBankAssetBundleLoadedCallback,
		};
		// The piggy bank is downloaded like a theme, under the "piggy-bank" id.
		DownloadManager.instance.DownloadTheme("piggy-bank", DownloadRequestSource.PiggyBank, downloadCbGroup);
	}

	/// <summary>
	/// Runs twice. The first success without a bundle asks to load it, and the bundle-loaded
	/// callback comes back here with the bundle. The fixed prefab name is then loaded and the
	/// request is kept so DoneWithPiggyBank can release it.
	/// </summary>
	bool PiggyBankDownloadComplete(DownloadRequest download)
	{
		if(download._assetBundle == null) {
			download.LoadAssetBundle(DownloadRequestSource.PiggyBank);
		}
		else {
			_piggyBankRequest = download;
			GameObject piggyBankPrefab = download._assetBundle.LoadAsset<GameObject>("PiggyBankWindow - mobius");
			WindowManager.instance.TryShowWindow(new WindowRequest(piggyBankPrefab, "piggybank", 0, null));
		}
		return true;
	}

	void PiggyBankDownloadError(DownloadRequest download)
	{
		FC.Debug.LogError("Bonus: Can't download piggy bank. " + download._error);
	}

	private void PiggyBankAssetBundleLoadedCallback(DownloadRequest download)
	{
		PiggyBankDownloadComplete(download);
	}

	void PiggyBankDownloadStatusUpdate(int status)
	{
		//does nothing
	}

	/// <summary>
	/// Releases the bundle once and unloads unused assets. A second call finds the request null and
	/// does nothing.
	/// </summary>
	public void DoneWithPiggyBank()
	{
		if(_piggyBankRequest != null) {
			_piggyBankRequest.DoneWithAssetBundle(DownloadRequestSource.PiggyBank);
			_piggyBankRequest = null;
			UnloadAssets(0f);
		}
	}
	public void ShowWinnerBonusRewardScreen()
	{
		if(CacheSlotMachineButtonClick(ShowWinnerBonusRewardScreen)) {
			return;
		}
		if(!string.IsNullOrEmpty(_footprint.winnerBonusWindow) && PrepareShowingFullscreenWindow()) {
			AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.winnerBonusWindow);
		}
	}

	public void ShowMasterStarsScreen()
	{
		//DON'T do things if we just leveled up and haven't been in the lobby yet
		if(_slotMachine._state != default(SlotMachine.State) && _slotMachine._model._xp.WillLevelUp()) {
			return;
		}

		if(_slotMachine._state == SlotMachine.State.MinigGame) {
			return;
		}

		if(CacheSlotMachineButtonClick(ShowMasterStarsScreen)) {
			return;
		}
		if(!string.IsNullOrEmpty(_footprint.masteryStarsWindow) && PrepareShowingFullscreenWindow()) {
			AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.masteryStarsWindow);
		}
	}
	public void ShowTournamentIsntOverScreen()
	{
		// Loaded and instantiated directly, so the window manager's queue and priorities do not
		// apply.
		GameObject tournamentIsntOverScreenPrefab = Resources.Load<GameObject>(_footprint.tournamentIsntOverScreen);
		Instantiate(tournamentIsntOverScreenPrefab);
	}


	public void ShowDailyStreakReward(ConsecPromoInfo consecInfo)
	{
		// A new lambda is made on each call, so repeated presses during a transition each start
		// their own deferred call.
		if(CacheSlotMachineButtonClick(delegate() {
			ShowDailyStreakReward(consecInfo);
		})) {
			return;
		}
		if(PrepareShowingFullscreenWindow()) {
			AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.dailyStreakReward, true, delegate(GameObject go) {
				DailyStreakReward streakReward = go.GetComponent<DailyStreakReward>();
				streakReward.Init(consecInfo);
			});
		}
	}

	public void ShowDeviceGuidConflictScreen()
	{
		// Forced to show at priority -1000.
		WindowManager.instance.TryShowWindow(_footprint.deviceGuidConflict, null, BusyBehaviour.ForceShow, -1000);
	}

	public void ShowWIPDialog()
	{
		if(string.IsNullOrEmpty(_footprint.workInProgress)) {
			return;
		}

		WindowManager.instance.TryShowWindow(_footprint.workInProgress, null, BusyBehaviour.ForceShow, 0);
	}
	public void ShowFaqDialog()
	{
		if(string.IsNullOrEmpty(_footprint.faq))
			return;

		WindowManager.instance.TryShowWindow(_footprint.faq);
	}

	public void ShowFaqDialogForced(string pageTag)
	{
		if(string.IsNullOrEmpty(_footprint.faq))
			return;
		WindowManager.instance.TryShowWindow(_footprint.faq, delegate(WindowV2 wnd) {
			if(!string.IsNullOrEmpty(pageTag)) {
				FaqWindow faqWindow = wnd.GetComponent<FaqWindow>();
				if(faqWindow != null) {
					faqWindow.ShowPageWithTag(pageTag);
				}
			}
		}, BusyBehaviour.ForceShow);
	}

	public void ShowAboutWindow()
	{
		if(string.IsNullOrEmpty(_footprint.about))
			return;

		WindowManager.instance.TryShowWindow(_footprint.about, null);
	}

	public void ShowAgeGateScreen(Action<WindowV2> onCreated = null)
	{
		if(AgeGateScreen.instance != null) {
			return;
		}

		string ageGate = _footprint.ageGate;
		// The age-range variant is used only when tuning data has downloaded and lists the
		// "ageGateRanges" flag.
		if(TuningDataManager.instance._tuningDataDownloaded && TuningDataManager._data._flags.Contains("ageGateRanges")) {
			ageGate = _footprint.ageGateRanges;
		}
		WindowManager.instance.TryShowWindow(ageGate, onCreated);
	}

	/// <summary>
	/// Skipped when a daily-hourly window or daily bonus dialog already exists. A footprint window
	/// takes precedence over the daily wheel, which takes precedence over the plain daily bonus.
	/// Builds with _isSegaOrAtlanta set skip PrepareShowingFullscreenWindow.
	/// </summary>
	public void ShowDailyBonusWindow()
	{
		if(DailyHourlyWindow.instance != null) {
			return;
		}
		if(DailyBonusDialog.instance != null) {
			return;
		}
		if(GameSettings.instance._isSegaOrAtlanta || PrepareShowingFullscreenWindow()) {
			if(_footprint.dailyBonus.IsNotEmpty()) {
				WindowManager.instance.TryShowWindow(_footprint.dailyBonus);
			}
			else if(GameSettings.instance._useDailyWheel) {
				DailyHourlyGiftController._instance.OpenDailyWheel();
			}
			else {
				DailyHourlyGiftController._instance.OpenDailyBonus();
			}
		}
	}

	public void ShowGiftBoxWindow()
	{
		WindowManager.instance.TryShowWindow(_footprint.giftBox, null, BusyBehaviour.ThrowAway, 0);
	}
	public void ShowJackpotWinnerWindow(double jackpotAmount)
	{
		// The tablet or phone prefab is picked by GameLoadingManager's tablet flag.
		string progressiveWinDialogToLoad = GameLoadingManager._tabletSlotMachine ? GameSettings.instance._footprint.progressiveWinDialogTablet : GameSettings.instance._footprint.progressiveWinDialogPhone;

		AsynchronousLoadingManager._instance.RequestGameObjectLoad(progressiveWinDialogToLoad, true, delegate(GameObject go) {
			if(go != null) {
				JackpotWinnerDialog dialog = go.GetComponent<JackpotWinnerDialog>();
				dialog._tournamentKey = TournamentDataManager._data.key;
				double wagerAmount = SlotMachine.instance._model._maxBetAmount;
				// In classic builds the coin audio loop lasts as long as the credit animation for
				// this jackpot at the machine's max bet, which is also passed as the wager. Other
				// builds pass zero as the wager and 30f as the last argument.
				if(GameSettings.instance._isClassic) {
					SpewManager.instance.LoopCoinAudio(CreditBalance.AnimationTimeForWinAmountSpew(jackpotAmount, wagerAmount));
					
					CreditBalance.instanceTotalCredits.AddCredits(jackpotAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, wagerAmount);
				} else {
					CreditBalance.instanceTotalCredits.AddCredits(jackpotAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, 30f);
				}
				
				
				JackpotCounterManager.instance.SetWin(TournamentDataManager._data.key, jackpotAmount);
			}
		});
	}

	public void ShowJackpotWinnerWindowFromBonusWheel(double jackpotAmount, System.Action onClose = null)
	{
		string progressiveWinDialogToLoad = GameLoadingManager._tabletSlotMachine ? GameSettings.instance._footprint.progressiveWinDialogTablet : GameSettings.instance._footprint.progressiveWinDialogPhone;
		
		AsynchronousLoadingManager._instance.RequestGameObjectLoad(progressiveWinDialogToLoad, true, delegate(GameObject go) {
			if(go != null) {
				JackpotWinnerDialog dialog = go.GetComponent<JackpotWinnerDialog>();
				dialog._isDailyWheel = true;
				// The cast to long drops any fraction. The classic wager is a tenth of the
				// jackpot: 1,000,000 gives 100,000.
				dialog._coinAmount = (long)jackpotAmount;
				dialog.AddOnCloseCallback(onClose);
				
				if(GameSettings.instance._isClassic) {
					SpewManager.instance.LoopCoinAudio(CreditBalance.AnimationTimeForWinAmountSpew(jackpotAmount, jackpotAmount / 10d));			
					CreditBalance.instanceTotalCredits.AddCredits(jackpotAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, jackpotAmount / 10d);
				} else {
					CreditBalance.instanceTotalCredits.AddCredits(jackpotAmount, false, false, CreditBalanceModel.Giver.SlotMachineWin, string.Empty, 0, 30f);
				}
			}
		});
	}

	public void ShowPaytable(PaytablePage.Layout startLayout = PaytablePage.Layout.None, int numPageSkips = 0, bool themeStart = false)
	{
		// Ignored while the machine is handling the end of a spin.
		if(SlotMachine.instance._isHandlingEndOfSpin) {
			return;
		}

		WindowRequest request = new WindowRequest(GameSettings.instance._footprint.paytable, 0, delegate(WindowV2 go) {
				Paytable paytable = go.GetComponent<Paytable>();
				paytable._themeStart = themeStart;
				if(startLayout != PaytablePage.Layout.None) {
					paytable.SetPageToLayout(startLayout, numPageSkips);
				}
		});
		WindowManager.instance.TryShowWindow(request);
	}

	public void PaytableClosed()
	{
		if(_onPaytableClosed != null) {
			_onPaytableClosed();
		}
	}

	public void ShowGoldPass()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.goldPass);
	}

	public void ShowVipPromoReward()
	{
		WindowManager.instance.TryShowWindow(GameSettings.instance._footprint.vipPromoReward);
	}

	public void ShowTournamentBetDialog()
	{
		if(TournamentBetInterstitial.instance == null) {
			if(CacheSlotMachineButtonClick(ShowTournamentBetDialog)) {
				return;
			}
			if(PrepareShowingFullscreenWindow()) {
				AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.betInterstitial);
			}
		}
	}

	/// <summary>
	/// Shows the theme tutorial when showTutorialOnFirstPlay is set or ThemePlayedFirstTime is
	/// false for the theme, and at most once per 24 hours. A theme never shown reads
	/// DateTime.MinValue and passes. The paytable can open afterwards, starting on a tournament
	/// page when the player can play in one.
	/// </summary>
	public void TryShowEnteringHelp()
	{
		if(_themeConfig == null) {
			return;
		}

		if(_themeConfig._tutorialWindow != null) {
			Dictionary<string, DateTime> showTimes = PersistedDataLog.GetLog()._symbolTutorialShownTimes;
			DateTime tutorialShowTime = DateTime.MinValue;
			showTimes.TryGetValue(_themeConfig._id, out tutorialShowTime);
			// Only show the first time.
			if(!_themeConfig.showTutorialOnFirstPlay && Brain.instance._pd.ThemePlayedFirstTime(_themeConfig._id)) {
				return;
			}
			// Then show it at most once a day.
			if(tutorialShowTime.AddDays(1) < DateTime.UtcNow || _testTutorialMode) {
				// Show times are stored in UTC and compared with UTC.
				showTimes[_themeConfig._id] = DateTime.UtcNow;
				WindowManager.instance.TryShowWindow(new WindowRequest(_themeConfig._tutorialWindow.gameObject, "machineTutorial", 0, null));
			}
		}

		if(_themeConfig._showPaytableOnStart){
			PaytablePage.Layout startLayout = PaytablePage.Layout.None;
			if(!GameSettings.instance._isClassic && TournamentDataManager.instance != null
				&& TournamentDataManager._data != null && TournamentDataManager.instance.CanPlayInTournament()) {
				startLayout = TournamentDataManager.instance.ProgressiveTournamentActive() ? PaytablePage.Layout.ProgressiveTournament : PaytablePage.Layout.Tournament;
			}
			ShowPaytable(startLayout, themeStart:true);
		}
	}

	public bool ShowTournamentUi()
	{
		return false;
	}
	public void ShowTournamentRankingScreen()
	{
		WindowManager.instance.TryShowWindow(_footprint.rankScreen, null, BusyBehaviour.ForceShow);
	}

	public void ShowTournamentFacebookIdentityScreen()
	{
		// Shown only when the player can play in a tournament and the state is not Lobby. The
		// created screen is kept in a field.
		if(TournamentDataManager.instance.CanPlayInTournament(false) && _state != UiState.Lobby)
			WindowManager.instance.TryShowWindow(_footprint.identityScreen, delegate(WindowV2 window) {
				_tournamentFacebookIdentityScreen = window.GetComponent<TournamentIdentityScreen>();
			});
	}

	public void ShowTournamentLobbyWindow()
	{
		WindowManager.instance.TryShowWindow(_footprint.tournamentLobbyWindow);
	}

	/// <summary>
	/// True during a transition, or while a machine is in a bonus game, spinning or ending a spin,
	/// or playing its intro.
	/// </summary>
	bool WaitingOnSlotMachine {
		get {
			return _inStateTransition ||
				(SlotMachine.instance != null && (SlotMachine.instance._inBonusGame || SlotMachine.instance.IsSpinningOrEndOfSpin || SlotMachine.instance._introPlaying));
		}
	}

	public void ShowTournamentResultsScreen(TournamentUserScore data = null)
	{
		WindowManager.instance.TryShowWindow(_footprint.resultsScreen, delegate(WindowV2 window) {
			TournamentResultsScreenFCE screen = window.GetComponent<TournamentResultsScreenFCE>();
			screen.SetData(data);
		}, BusyBehaviour.Queue, -1);
	}

	public bool ShowTournamentsUnlockedScreen()
	{
		return true;
	}

	public void ShowVipSubscriptionWindow(Action<VipSubscriptionWindow> onCreated = null)
	{
		WindowManager.instance.TryShowWindow(_footprint.vipSubscriptionWindow, delegate(WindowV2 w) {
			if(onCreated != null) {
				onCreated((VipSubscriptionWindow)w);
			}
		});
	}

	public void ShowVipSubscriptionReward(string subSku, bool coins)
	{
		GameObject rewardPrefab = Resources.Load<GameObject>(coins ? _footprint.vipSubscriptionCoinReward : _footprint.vipSubscriptionVipReward);
		// The window id is the subscription sku plus "-coins" or "-vip", and its priority is -100.
		WindowRequest request = new WindowRequest(rewardPrefab, subSku + (coins ? "-coins" : "-vip"), -100, delegate(WindowV2 window) {
				VipSubscriptionRewardWindow script = (VipSubscriptionRewardWindow)window;
				script.Init(subSku);
			});
		WindowManager.instance.TryShowWindow(request);
	}

	public void ShowVipPurchasePopup(VipLevelInfo vipLevel, PromoInfo.ComboInfo subData, TrackingEvent purchaseEvent, System.Action<bool> onClosePurchasesStatus)
	{
		VipSubscriptionPurchasePopup vipPopup = Resources.Load<VipSubscriptionPurchasePopup>(_footprint.vipSubscriptionPurchasePopup);
		// Instantiated directly from Resources, outside the window manager.
		VipSubscriptionPurchasePopup vipPopupInstance = Instantiate(vipPopup);
		vipPopupInstance.Init(vipLevel, subData, purchaseEvent, onClosePurchasesStatus);
	}

	/// <summary>
	/// Returns false before full load, while a cloud save is pending, or during a level-up outside
	/// the lobby. Pending stars are flushed before these checks. A true result leaves
	/// _inStateTransition set and nothing here clears it, so callers should use it only when they
	/// will open a window.
	/// </summary>
	public bool PrepareShowingFullscreenWindow()
	{
		if(Brain.FullyLoaded == false) {
			return false;
		}

		if(_pendingExpManagerStars != null) {
			_pendingExpManagerStars();
		}

		if(_getNewestSave) {
			return false;
		}
		if(IsInLobby() == false && ExpManager.instance.IsLevelingUp()) {
			return false;
		}

		_inStateTransition = true;
		return true;
	}

	/// <summary>
	/// Calls the Android review prompt with no cancel button.
	/// </summary>
	public void ShowReview()
	{	
		string title = "Like DORBETOR Slots?";
		string message = "Leave us a 5-star review!";
		bool cancelButton = false;

		EtceteraAndroid.askForReviewNow(title, message, cancelButton);
	}

	private IEnumerator PopUpReviewScreenCor(float delay)
	{
		yield return new WaitForSeconds(delay);
		PopUpReviewScreenImmediately();
	}

	private void PopUpReviewScreenImmediately()
	{
		// _finished starts as true, so that if nothing opens, anyone waiting on the review screen
		// sees it as done. It goes back to false only when the window load is requested.
		ReviewScreen._finished = true;
		if(_footprint.rateUs.IsNotEmpty() && PrepareShowingFullscreenWindow()) {
			ReviewScreen._finished = false;
			AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.rateUs);
		}
	}

	public void ShowReviewScreen(bool popUpReview, float delay = 0f)
	{
		if(popUpReview) {
			ReviewScreen._popUpReview = true;
			if(delay == 0f) {
				PopUpReviewScreenImmediately();
			}
			else {
				StartCoroutine(PopUpReviewScreenCor(delay));
			}
		}
		else {
			ShowNormalReviewScreen();
		}
	}

	private void ShowNormalReviewScreen()
	{
		if(string.IsNullOrEmpty(_footprint.rateUs) == false && PrepareShowingFullscreenWindow()) {
			AsynchronousLoadingManager._instance.RequestGameObjectLoad(_footprint.rateUs);
		}
	}

	public void ShowReviewQuestionnaireScreen()
	{
		WindowManager.instance.TryShowWindow(_footprint.rateUs);
	}

	/// <summary>
	/// Does nothing until the caller starts it as a coroutine.
	/// </summary>
	public IEnumerator RunAfterDelay(Action cb, float secondsDelay)
	{
		yield return new WaitForSeconds(secondsDelay);
		if(cb != null) {
			cb();
		} else {
			FC.Debug.LogError("UiManager.RunAfterDelay: you are trying to run null action");
		}
	}

	public void PlayButtonSound(float delay = 0f)
	{
		if(AudioPlayer.instance == null || AudioPlayer.instance._globalAudio == null)
			return;
		FCSoundClip sound = AudioPlayer.instance._globalAudio._uiButtonClick;
		if(FCSoundClip.IsValid(sound))
			AudioPlayer.instance.PlaySoundEffect(sound, delay);
	}

	public static string GetFirstTheme()
	{
		return GameSettings.instance._themes[0]._id;
	}

	/// <summary>
	/// Looks up the id exactly as given. Keys are lowercase, so an id with capitals returns null
	/// here, while GetThemeConfig would find it.
	/// </summary>
	public static SlotMachineLobbyConfig GetThemeLobbyConfig(string themeId)
	{
		SlotMachineLobbyConfig result = null;
		if(instance._themeConfigs.TryGetValue(themeId, out result)){
			return result;
		}
		else {
			return null;
		}
	}

	public static UiManager instance;

	/// <summary>
	/// _loaded is cleared by Awake and by an options reset, and set by the first data load.
	/// _fullyLoaded is set by PlayGameLoadedAnimations, and ShowBackToLobbyLoading requires it.
	/// </summary>
	public bool _loaded;
	public bool _fullyLoaded;
	public bool _enteringLobbyAnimationsPlaying = false;

	public void EnterThemeDelayed(UITileNew tile)
	{
		StartCoroutine(EnterThemeDelayedCor(tile));
	}

	/// <summary>
	/// Waits until no full-screen window is open, then simulates a tile click with null event data.
	/// </summary>
	private IEnumerator EnterThemeDelayedCor(UITileNew tile)
	{
		while(_currentFullScreenWindow != null) {
			yield return 1;
		}
		if(tile != null) {
			tile.OnPointerClick(null);
		}
	}

	/// <summary>
	/// Unsubscribes first, so one registration runs once. It selects the first tile whose theme id
	/// matches. When none matches, it logs each tile's id and an error, clears the pending theme
	/// and sends a log dump.
	/// </summary>
	private void EnterThemeWhenReady()
	{
		WindowManager.instance._onWindowCloseAndQueueEmpty -= EnterThemeWhenReady;
		if(_loadThemeWhenReady.IsNotEmpty() && UILobby.instance != null && UILobby.instance._tiles != null) {
			List<UITileNew> tiles = UILobby.instance._tiles;
			for(int i = 0, max = tiles.Count; i < max; ++i) {
				UITileNew tile = tiles[i];
				if(tile != null
					&& tile._theme != null
					&& tile._theme._id.IsNotEmpty()
					&& tile._theme._id == _loadThemeWhenReady) {
					///<see cref="UILobby.SelectTheme()"/>
					UILobby.instance.SelectTheme(_loadThemeWhenReady, true);
					return;
				}
			}
			for(int i = 0, max = tiles.Count; i < max; ++i) {
				UITileNew tile = tiles[i];
				if(tile != null
					&& tile._theme != null
					&& tile._theme._id.IsNotEmpty()) {
					FC.Debug.Log("tile " + i + ": " + tile._theme._id);
				}
			}
			FC.Debug.LogError("EnterThemeWhenReady: error! theme=" + _loadThemeWhenReady + ", tilesCnt=" + tiles.Count);
		}
		else {
			FC.Debug.LogError("EnterThemeWhenReady: error! theme=" + _loadThemeWhenReady + ", tiles=null");
		}
		_loadThemeWhenReady = null;
		ConsoleLog.instance.SendLogDump(true, RemoteSaves.LogDumpType.GenericError);
	}

	/// <summary>
	/// Marks the UI fully loaded, shows the bars and slides in the tiles. A player with no spins
	/// yet is sent into the first theme, at once or after the window queue empties.
	/// </summary>
	public void PlayGameLoadedAnimations()
	{
		FC.Debug.Log("UiManager.PlayGameLoadedAnimations");

		_fullyLoaded = true;

		LobbyBottomBar.instance.Show();
		LobbyTopBar.instance.Show(false);

		PromoManager.OnHideLoadingScreen();

		//time to slide in the tiles
		if(GameSettings.instance._useInfiniteLobby) {
			UILobby.instance.InfiniteLobbyIntroAnimation();
		}
		else if(!GameSettings.instance._lobby._noSlideInOnLoad) {
			UILobby.instance._tileSlideCor = StartCoroutine(UILobby.instance.SlideInVisibleTiles());
		}

		string losingThemeToEnter = string.Empty;
		if(DataPersister.instance._data.numSpins <= 0) {
			losingThemeToEnter = GetFirstTheme();
		}

		if(losingThemeToEnter.IsNotEmpty()) {
			_loadThemeWhenReady = losingThemeToEnter;
			FC.Debug.Log("UiManager: loading into " + _loadThemeWhenReady + " when loaded");
			if(WindowManager.instance.IsBlocked()){
				WindowManager.instance._onWindowCloseAndQueueEmpty += EnterThemeWhenReady;
			}else{
				EnterThemeWhenReady();
			}
		}
	}

	/// <summary>
	/// The fixed step is the same in both cases. Only the largest frame step Time accepts changes:
	/// 1 s in the lobby or when physics is needed, about a third of a second in a machine.
	/// </summary>
	public void SetPhysicsSettings()
	{
		if(_state == UiState.Lobby || _needsPhysics) {
			Time.maximumDeltaTime = 1f;
			Time.fixedDeltaTime = 0.0333f;
		}
		else {
			Time.maximumDeltaTime = 0.3333333f;
			Time.fixedDeltaTime = 0.0333f;
		}
	}

	/// <summary>
	/// Passes the fade time to listeners of the machine loading-screen fade.
	/// </summary>
	public void OnFadeSlotMachineLoadingScreen(float fadeTime)
	{
		if(_onFadeSlotMachineLoadingScreen != null) {
			_onFadeSlotMachineLoadingScreen(fadeTime);
		}
	}
}
