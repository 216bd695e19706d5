using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Sets up brain to load lots of things that we definitely need, before the lobby and slots are created (and also probably before the main menu).
// Also loads in the lobby.
// Also is responsible for most of the stuff needed to go into the SS.

// Assumptions: Footprint has been loaded.

public class GameLoadingManager : MonoBehaviour
{
    public static GameLoadingManager instance = null;

    public GameObject _importantStuff;
    public GameObject _paylines;
    public ReelSpinManager _reelSpinManager;
    [HideInInspector] public GameObject _spewManager;
    public GameObject _uiManager;

    public GameSettings _gameSettings;
    public Transform _uiCanvas;

    public static bool _loaded = false;

    public static bool _tabletSlotMachine = false;

    public static bool _allLoadingDone = false;

    public TreasurePrizeDefinitions _prizeDef;    // Colossus + Lotm only; if this were standardized it probably wouldn't get the special treatment it gets here

    // these are just set in an editor, don't look to hard for where they're used!
    public TextAsset _defaultPaylineFile;
    public TextAsset _globalPaylineFile;

    /// <summary>
    /// Starts the loading chain. Lobby assets come first, then slot machine assets, then
    /// non-essential assets, each started at the end of the previous one.
    /// </summary>
    void Awake()
    {
        instance = this;
        StartCoroutine(LoadLobbyAssets());
    }

    IEnumerator LoadLobbyAssets()
    {
        // This is the stuff that's been watching initialization, but now shouldn't be (store etc)
        _gameSettings = GameSettings.instance;
        Brain brain = Brain.instance;
        brain._gameSettings = _gameSettings;
        brain._gameConsts = new GameConsts();
        new ServerTimeManager();
        DataPersister.instance.Start();

        // Load and initialize all the stuff protected by GameInitializer
        Instantiate(_importantStuff);
        _gameSettings.AddOnTuningDataLoadedCallback();

        brain.Init();

        // Waits one frame after brain.Init before the credit and gem models are created.
        yield return 1;

        brain._credits = new CreditBalanceModel(CreditBalanceModel.CreditType.Coins, false);
        brain._gems = new CreditBalanceModel(CreditBalanceModel.CreditType.Gems, false);

        _prizeDef.LoadPrizes();

        if (_gameSettings._usePiggyBank)
        {
            brain._piggyBankModel = new PiggyBankModel();
            yield return 1;
        }

        // Load and instantiate all the assets that the lobby needs
        PrefabFootprintConfig footprint = _gameSettings._footprint;
        if (footprint == null)
        {
            FC.Debug.LogError("no footprint set in game settings");
        }

        AsynchronousLoadingManager alm = AsynchronousLoadingManager._instance;

        // NOTE: this is a temp hack. This needs to get done in a more generic way across all resource configs....
        string topBarPrefabName = footprint.topBar;
        string bottomBarPrefabName = footprint.bottomBar;

        // An aspect ratio below 1.6 counts as tablet, e.g. 4:3 (1.33) but not 16:9 (1.78). Tablet
        // bar names replace the phone ones only when they are set.
        if (Brain._aspectRatio < 1.6f) // tablet format
        {
            if (StringExtensions.IsNotEmpty(footprint.topBarTablet))
            {
                topBarPrefabName = footprint.topBarTablet;
            }

            if (StringExtensions.IsNotEmpty(footprint.bottomBarTablet))
            {
                bottomBarPrefabName = footprint.bottomBarTablet;
            }
        }

        GameObjectLoadingRequest topBarRequest = alm.RequestGameObjectLoad(topBarPrefabName, true);
        // Each load is polled one frame at a time until _loading clears. LobbyTopBar.instance is
        // used right after this, so the top bar must finish loading first.
        while (topBarRequest._loading)
        {
            yield return 1;
        }
        topBarRequest = null;
        // Passing true keeps the world position while moving the bar under the camera root.
        LobbyTopBar.instance.transform.SetParent(CameraLocator.instance._root, true);
        yield return 1; // may or may not be necessary

        GameObjectLoadingRequest bottomBarRequest = alm.RequestGameObjectLoad(bottomBarPrefabName, true);
        while (bottomBarRequest._loading)
        {
            yield return 1;
        }
        bottomBarRequest = null;
        yield return 1; // Isn't strictly necessary but at least here the camera has been set for the loading screen to render to so we might as well.

        // Don't understand why this is the only element of the lobby that isn't fine being loaded after loading screen is removed
        if (StringExtensions.IsNotEmpty(footprint.winNotifications))
        {
            GameObjectLoadingRequest winNotifLoad = alm.RequestGameObjectLoad(footprint.winNotifications, true);
            while (winNotifLoad._loading)
            {
                yield return 1;
            }
            winNotifLoad = null;
            yield return 1;
        }

        // A zero anchoredPosition and sizeDelta make the lobby rect match the area between its
        // anchors on the canvas.
        GameObjectLoadingRequest lobby = alm.RequestGameObjectLoad(footprint.tiledLobby, true, (go) =>
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.SetParent(_uiCanvas);
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = Vector2.zero;
        });
        while (lobby._loading)
        {
            yield return 1;
        }
        lobby = null;

        // The map is loaded inline with no callback and finishes before the UI manager is created.
        yield return StartCoroutine(LoadLobbyMap(null));

        // NOTE: Remember that an object instantiated here will have all flying UI effects, but have nothing to destroy or move them on slotmachine entry
        if (_uiManager != null)
        {
            GameObject uiManager = Instantiate(_uiManager);
            uiManager.transform.SetParent(CameraLocator.instance._root, true);
            yield return 1;
        }
        else
        {
            FC.Debug.LogError("UIManager not set");
        }

        yield return 1;

        // should be after important stuff is loaded
        StartCoroutine(LoadSlotMachineAssets());
    }

    /// <summary>
    /// Loads the map later on request. The callback gets the UILobbyMap component after the map has
    /// been parented to the canvas.
    /// </summary>
    public void CreateLobbyMap(Action<UILobbyMap> loadedCb)
    {
        StartCoroutine(LoadLobbyMap(loadedCb));
    }

    IEnumerator LoadLobbyMap(Action<UILobbyMap> loadedCb = null)
    {
        PrefabFootprintConfig footprint = _gameSettings._footprint;

        // With no lobbyMap name this ends at once and loadedCb is never called.
        if (!string.IsNullOrEmpty(footprint.lobbyMap))
        {
            AsynchronousLoadingManager alm = AsynchronousLoadingManager._instance;

            GameObjectLoadingRequest mapLoadingRq = alm.RequestGameObjectLoad(footprint.lobbyMap, true, (go) =>
            {
                RectTransform rt = go.GetComponent<RectTransform>();
                rt.SetParent(_uiCanvas);
                rt.anchoredPosition = Vector2.zero;
                rt.sizeDelta = Vector2.zero;

                if (loadedCb != null)
                {
                    loadedCb(go.GetComponent<UILobbyMap>());
                }
            });
            while (mapLoadingRq._loading)
            {
                yield return 1;
            }
            mapLoadingRq = null;
        }
    }

    IEnumerator LoadNonEssentialAssets()
    {
        // Tracking is slow, so after we've loaded the lobby we want to load it
        // We've already got a spinning spinner so we're not delaying everything else all that much by slowing the firstSave down a bit...I think
        Tracking tracking = new Tracking(Brain.instance);
        // _loaded is set before tuning data or the save has arrived.
        _loaded = true;

        // Sets the global audio value so the game isn't playing on default volume
        if (AudioPlayer.instance != null)
        {
            AudioPlayer.instance.SetGlobalAudio(GameSettings.instance.GetGlobalAudio());
            UiManager.instance.PlayFirstMusic();
        }

        UILobby.instance._extraTimeToLoadTilesStart = Time.time;
        yield return StartCoroutine(Brain.instance.CheckFullyLoaded());

        float startTime = Time.time;

        //Hold huge loading sign on screen... because we don't have save data yet.
        TuningData tuning = TuningDataManager._data;
        // The loading sign is held when tuning, the save or its guid is missing. Otherwise it is
        // held only until the age gate has been seen.
        if (tuning == null || DataPersister.instance._data == null || StringExtensions.IsEmpty(DataPersister.instance._data.guid))
        {
            if (LoadingBackgroundController._instance != null)
                LoadingBackgroundController._instance.SetWaitingOnFirstSave(true);
        }
        else
        {
            // Prevents flashing of default social offers tile. Shows the corrent tiles even on first launch before saves have returned
            if (tuning != null && !DataPersister.instance._log.seenAgeGateScreen)
            {
                if (LoadingBackgroundController._instance != null)
                    LoadingBackgroundController._instance.SetWaitingOnFirstSave(true);
            }
        }

        while (TuningDataManager._data == null)
        {
            // Logs once every 500 frames, about every 8 seconds at 60 fps.
            if (Time.frameCount % 500 == 0) // force output once in a while
                FC.Debug.Log("waiting on tuning data");

            yield return 1;
            // After 60 seconds with no tuning data, the NoInternet dialog is shown unless it is
            // already up. Resetting startTime makes this check repeat at most once a minute.
            if (Time.time - startTime > 60.0f)
            {
                startTime = Time.time;
                if (DownloadingAndErrorDialog.instanceNoInternet == null)
                    Brain.instance.ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.NoInternet, "waiting on first save");
            }
        }

        // Tuning data has arrived, so the no-internet dialog is no longer needed.
        DownloadingAndErrorDialog dialogInst = DownloadingAndErrorDialog.GetInstance(DownloadingAndErrorDialog.DialogState.NoInternet);

        if (dialogInst != null)
        {
            dialogInst.HideImmediately();
        }

        // If the tuning file gets updated to include account blocking (Region Control) the app should wait until all the save data aligns with the 
        // system data. Then, it should show a loading spinner icon until the save data and other external data are retrieved.
        if (!DataPersister.IsAdmin && TuningDataManager._data.HasFlag("WA_BLOCKED"))
        {
            GameObject locationGate = Instantiate(Resources.Load(GameSettings.instance._footprint.locationGate)) as GameObject;
            while (true) // Location Blocked, we don't want anything to happen after this.
            {
                yield return 1;
            }
        }

        // Waits with no timeout for a save with a non-empty guid.
        while (DataPersister.instance._data == null || StringExtensions.IsEmpty(DataPersister.instance._data.guid))
        {
            if (Time.frameCount % 500 == 0) // force output once in a while
                FC.Debug.Log("waiting on save");

            yield return 1;
        }

        Brain._fullyLoadedTime = Time.time;
        TrackingEngine.UploadEvent(
            new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.client_perf)
            {
                sub1 = TrackingEventSub1.startup_time,
                val = Brain._startupTime,
                val2 = Brain._fullyLoadedTime,
                cnt = 1,
                AdjustDeviceId = AdjustExtension.AdvertisingId,
                AndroidId = AdjustExtension.AndroidId
            },
            true
        );

        //Waiting for IAP preinit to expire
        if (!IAPManager.instance._billingPreSupported)
        {
            FC.Debug.Log("GameLoadingManager: billing not supported");
            // Waits at most 3 seconds for billing preinit. If it is still unsupported after that,
            // the promo wait below is skipped entirely.
            float billingSupportedEnd = Time.time + 3; //3 seconds for timeout
            while (!IAPManager.instance._billingPreSupported && Time.time < billingSupportedEnd)
            {
                yield return 1;
            }
        }

        //Waiting on promos and lobby tiles
        while (IAPManager.instance._billingPreSupported
            && (PromoManager.IsWaitingForData || !UILobby.instance.AllPromoTilesLoaded()))
        {
            if (Time.frameCount % 500 == 0) // force output once in a while
                FC.Debug.Log("waiting on: gotSkus=" + !IAPManager.instance._billingSupported + " promos=" + PromoManager.IsWaitingForData + " promoTiles=" + !UILobby.instance.AllPromoTilesLoaded());

            yield return 1;
        }

        FC.Debug.Log("GameLoadingManager: done!");

        // Removes loading meter from bottom of screen, puts global singleton into waiting for user input state
        if (LoadingBackgroundController._instance != null)
            LoadingBackgroundController._instance.SetWaitingOnFirstSave(false);

        /// The entering lobby animation playing thing is to try to make our lobby animations (for the new flying assets) interruptible, so when we're checking if we should play the OLD
        /// loading screen animation we can cancel, or if you click on something while we're playing the animation we can stop and just go to the lobby.

        // Sets the loadingBackgroundController to a state where it can remove loading sprites.
        if (LoadingBackgroundController._instance != null)
        {
            UiManager.instance._enteringLobbyAnimationsPlaying = true;
            DataPersister.instance._log.llt = Time.time;

            LoadingBackgroundController._instance.LoadingComplete();

            if (!(GameSettings.instance._useInfiniteLobby || GameSettings.instance._lobby._noSlideInOnLoad))
            {
                UILobby.instance.GetVisibleTilesForSlideIn();
            }

            LobbyTopBar.instance.Hide(true);
        }

        // Set last, so it is true only once every wait above has passed.
        _allLoadingDone = true;
    }

    IEnumerator LoadSlotMachineAssets()
    {
        // load video canvas
        Instantiate(_spewManager);

        PrefabFootprintConfig footprint = _gameSettings._footprint;

        // Load minigame intro asset
        GameObjectLoadingRequest bigWinRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(footprint.bigTexts, true);
        while (bigWinRequest._loading)
        {
            yield return 1;
        }
        yield return 1;

        if (_gameSettings._isClassic)
        {
            if (_gameSettings._isLights)
            {
                // Classic Lights uses a wider tablet threshold than the other layouts. A 1.7 ratio
                // counts as tablet only here, while 16:9 (1.78) is never tablet.
                _tabletSlotMachine = (Brain._aspectRatio >= Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE_LIGHTS) ? false : true;
            }
            else
            {
                _tabletSlotMachine = (Brain._aspectRatio >= Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE) ? false : true;
            }
        }
        else
        {
            _tabletSlotMachine = (Brain._aspectRatio >= Brain.ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE) ? false : true;
        }

        // Load slot assets
        GameObjectLoadingRequest slotMachineRequest = AsynchronousLoadingManager._instance.RequestGameObjectLoad(footprint.slotMachine, true);
        while (slotMachineRequest._loading)
        {
            yield return 1;
        }

        // Jira SFCSG-13338 patchwork fix to the problem that nothing in the slotmachine is normalized to its parent but rather the parent is force set into the right wxh
        slotMachineRequest = null;
        // Moves the slot machine under the camera root and keeps its world position.
        Brain.instance._slotMachine._t.SetParent(CameraLocator.instance._root, true);
        yield return 1;

        if (StringExtensions.IsNotEmpty(GameSettings.instance._footprint.reelsConfigData))
        {
            GameObjectLoadingRequest reelsConfigReq = AsynchronousLoadingManager._instance.RequestGameObjectLoad(GameSettings.instance._footprint.reelsConfigData, true, null, null, false);

            while (reelsConfigReq._loading)
            {
                yield return 1;
            }
        }

        // Non-essential loading starts only after the slot machine and reel config have loaded.
        StartCoroutine(LoadNonEssentialAssets());
    }
}
