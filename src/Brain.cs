/*
 * Central scene object that sets up shared game state. Awake stores itself in the static instance,
 * seeds _rnd from the device id and clock, and sets the anti-cheat keys. Init creates the managers
 * and tween defaults, and Start measures the screen unless _fakeBrain is set. The FullyLoaded
 * getter completes startup: the first time every listed system is present, it latches a static
 * flag and runs a one-time chain of after-load calls, including registering GotTuningData, which
 * creates the secure generator. Update then handles keys and periodic saves, and the remaining
 * methods route memory warnings, alerts, dialogs and purchase timeouts through coroutines on this
 * object.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Holoville.HOTween;
using Sirenix.OdinInspector;
using Vectrosity;
using CodeStage.AntiCheat.ObscuredTypes;
using Debug = ZENLANIX.Debug;

public class Brain : MonoBehaviour
{
    public const float PHYSICS_TIMESTEP_DISABLED = 0.0333f;
    public const float PHYSICS_TIMESTEP_ENABLED = 0.0333f;
    public const float PHYSICS_MAXDELTA_DISABLED = 0.3333333f;
    public const float PHYSICS_MAXDELTA_ENABLED = 1.0f;
    public const float ASPECT_RATIO_FOR_WIDESCREEN = 1.5f;
    public const float ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE = 1.6f;
    public const float ASPECT_RATIO_FOR_IPAD = 1.33333337f;
    public const float ASPECT_RATIO_FOR_PHONE_X = 2.1653333f;
    public const float ASPECT_RATIO_FOR_IPHONE5 = 1.775f;
    public const float ASPECT_RATIO_FOR_WIDESCREEN_SLOTMACHINE_LIGHTS = 1.7377778f;

    private const float MIN_SAVE_SECONDS = 120f;
    private const float FAST_SAVE_DELAY = 0.25f;

    /// <summary>
    /// Applied to Application.targetFrameRate only in Awake, so changing it later has no effect
    /// unless targetFrameRate is set again.
    /// </summary>
    public static int CURRENT_TARGET_FPS = 30;

    public Transform _offscreenCoinSpewLoc;

    public BrainPrefab _brainPrefab;

    public int _scaleFactor;

    public float _normalizeFactor;

    public UnityRandom _rnd;

    UnityRandom m_secureRnd;
    public bool _debugSecureRnd = false;
    public bool _lockSecureRndUsage = false;
    /// <summary>
    /// Both the getter and setter throw while _lockSecureRndUsage is true. That includes the
    /// assignment in GotTuningData, so the lock must be off when tuning data arrives.
    /// </summary>
    public UnityRandom _secureRnd
    {
        get
        {
            if (_debugSecureRnd)
            {
                Debug.Log("_secureRnd: someone gets me");
            }
            if (_lockSecureRndUsage)
            {
                throw new Exception("_secureRnd is locked, but someone tries to get it!");
            }
            return m_secureRnd;
        }
        set
        {
            if (_debugSecureRnd)
            {
                Debug.Log("_secureRnd: someone sets me");
            }
            if (_lockSecureRndUsage)
            {
                throw new Exception("_secureRnd is locked, but someone tries to set it!");
            }
            m_secureRnd = value;
        }
    }
    public SlotMachineModel _slotMachineModel;

    public SlotMachineSpinResolverModel _slotMachineSpinResolverModel;

    public PersistedData _pd;

    public ExpManagerModel _xp;

    public TuningData _tuningData;

    public CreditBalanceModel _credits;

    public CreditBalanceModel _gems;

    public BonusModel _bonusModel;

    public VipManagerModel _vipManagerModel;

    public TournamentDataManager _tdm;

    public ReelSpinManager _rsm;

    public DynamicTuningManager _dtm;

    public QuestManager _qm;

    public GameSettings _gameSettings;

    public GameConsts _gameConsts;

    public KeyManager _keyManager;

    public PiggyBankModel _piggyBankModel;

    public LevelUpModel _levelUpModel;

    public SlotMachine _slotMachine;

    /// <summary>
    /// Raised by CreatedSlotMachineModel. Having no subscribers is allowed, because of the null
    /// check there.
    /// </summary>
    public event Action<SlotMachineModel> OnCreatedSlotMachineModel;

    public static float _startupTime;

    public static bool _slowDevice;

    public static int _origScreenWidth;

    public static int _origScreenHeight;

    public static bool _widescreen;

    public static float _aspectRatio;

    public static float _screenWidth;

    /// <summary>
    /// Equals 1 on widescreen screens; otherwise it is the aspect ratio divided by
    /// ASPECT_RATIO_FOR_WIDESCREEN, as computed in GetScreenSize.
    /// </summary>
    public static float _aspectRatioMultiplierToWidescreen;

    public static float _realScreenHeight;

    public static float _realScreenWidth;

    /// <summary>
    /// Ratio of the 1024x768 reference size to the real screen size, set in Init. For a 2048x1536
    /// screen it is (0.5, 0.5).
    /// </summary>
    public static Vector2 _normalizePixelFactor;

    /// <summary>
    /// Set by GetScreenSize to 420 on widescreen screens and 512 otherwise.
    /// </summary>
    public static float _slotMachineMiddle;

    public static bool _loaded;

    bool _awake;

    public bool _fakeBrain;

    public static bool _trackEverySpin = false;

    public static Shader _blendShader;

    public static Shader _premulShader;

    static Shader _premulHueShiftShader;

    static Shader _blendHueShiftShader;

    /// <summary>
    /// Runs from Init, so all four shader fields stay null until Init has been called. Shader.Find
    /// also yields null for a shader that is not in the build.
    /// </summary>
    static void FindShaders()
    {
        _blendShader = Shader.Find("tk2d/BlendVertexColor");
        _premulShader = Shader.Find("tk2d/PremulVertexColor");
        _premulHueShiftShader = Shader.Find("tk2d/PremulVertexColorHueShift");
        _blendHueShiftShader = Shader.Find("tk2d/BlendVertexColorHueShift");
    }

    public static Shader _PremulHueShiftShader
    {
        get { return _premulHueShiftShader; }
    }

    public static Shader _BlendHueShiftShader
    {
        get { return _blendHueShiftShader; }
    }

    public void CreatedSlotMachineModel(SlotMachineModel obj)
    {
        if (OnCreatedSlotMachineModel != null)
        {
            OnCreatedSlotMachineModel(obj);
        }
    }

    /// <summary>
    /// If the debug server is not yet running, it waits the optional delay and then makes up to 10
    /// start attempts. Each attempt yields one frame, adds a CUDLR.Server component to go, and
    /// waits 1 s. After a failed attempt it picks a random port from 55000 to 55999, since the int
    /// Range excludes its upper bound. The address line is logged whether or not the server
    /// started.
    /// </summary>
    public static System.Collections.IEnumerator SetupCudlr(float delay, GameObject go)
    {
        if (!CUDLR.Server.Enabled)
        {
            // Wait before init;
            if (delay > 0.0f)
            {
                yield return new WaitForSeconds(delay);
            }

            int retries = 0;
            while (retries < 10 && !CUDLR.Server.Enabled)
            {
                retries++;

                // Let behavior run.
                yield return 1;

                go.AddComponent<CUDLR.Server>();

                yield return new WaitForSeconds(1.0f);

                if (!CUDLR.Server.Enabled)
                {
                    Debug.LogWarning(string.Format("Error: CUDLR couldn't start on port {0}, so trying a new random port.", CUDLR.Server.Port));
                    CUDLR.Server.Port = UnityEngine.Random.Range(55000, 56000);
                }
                else
                    break;
            }

            if (CUDLR.Server.Enabled)
            {
                Debug.Log("CUDLR: Started!");
            }
            else
            {
                Debug.LogWarning("Error: CUDLR couldn't start!");
            }
        }

        Debug.Log(string.Format("CUDLR IP: {0}:{1}", Network.player.ipAddress, CUDLR.Server.Port));
        yield return 1;
        yield break;
    }

    void Awake()
    {
        // Set before anything else, so code reached from the rest of Awake can use Brain.instance.
        instance = this;

        int h = HelperMethods.DeviceId.GetHashCode();
        // The tick count is cast to int, which keeps its low 32 bits. The sum wraps on overflow in
        // the default unchecked context rather than throwing, so any device id and clock produce a
        // valid seed.
        long rndSeed = DateTime.UtcNow.Ticks;
        int newHashCode = h + (int)rndSeed + 146 + 1;
        _rnd = new UnityRandom(newHashCode);

        // Initialize the anticheat crypto keys.
        ObscuredDouble.SetNewCryptoKey((long)(_rnd._rand.NextDouble() * long.MaxValue));
        ObscuredLong.SetNewCryptoKey((long)(_rnd._rand.NextDouble() * long.MaxValue));
        ObscuredULong.SetNewCryptoKey((ulong)(_rnd._rand.NextDouble() * ulong.MaxValue));
        ObscuredFloat.SetNewCryptoKey(_rnd._rand.Next());
        ObscuredInt.SetNewCryptoKey(_rnd._rand.Next());
        ObscuredString.SetNewCryptoKey(_rnd.Value().ToString());

        FCSymbolMask.CacheShaderProperties();

        Application.targetFrameRate = CURRENT_TARGET_FPS;
        // Starts with the DISABLED timing constants, so both the frame-time cap and the physics
        // step use their disabled values from the first frame.
        Time.maximumDeltaTime = PHYSICS_MAXDELTA_DISABLED;
        Time.fixedDeltaTime = PHYSICS_TIMESTEP_DISABLED;

        Screen.autorotateToLandscapeLeft = true;
        Screen.autorotateToLandscapeRight = true;
    }
    /// <summary>
    /// Everything before the _awake/_loaded check runs on each call: shaders, managers, scale
    /// factors and the "2x" tk2d platform. Only the HOTween setup after the check is limited to the
    /// first call made before Start sets _loaded.
    /// </summary>
    public void Init()
    {
        FindShaders();
        CollectMemoryStats(true);
        StartCoroutine(PendingIapTrackingEventsTick());

        new IAPManager();
        new VipManagerModel(this);
        new LevelUpModel(this);
        GameObject tdmGameObject = new GameObject("Tournament Manager");
        _tdm = tdmGameObject.AddComponent<TournamentDataManager>();
        _rsm = Instantiate(GameLoadingManager.instance._reelSpinManager);
        _rsm.gameObject.AddComponent<ReelManagerView>();
        _qm = new GameObject("Quest Manager").AddComponent<QuestManager>();

        // Integer reference size over real size. For example, a 1024x768 screen gives (1, 1) and a
        // 2048x1536 screen gives (0.5, 0.5).
        _normalizePixelFactor = new Vector2(
            (float)1024 / Screen.width,
            (float)768 / Screen.height);
        _scaleFactor = 2;
        _normalizeFactor = 1f;
        tk2dSystem.CurrentPlatform = _scaleFactor + "x";

        if (_awake || _loaded)
            return;
        _awake = true;

        HOTween.Init(false, false, true);
        HOTween.defEaseType = EaseType.EaseInOutCubic;
        HOTween.defUpdateType = UpdateType.Update;
        HOTween.EnableOverwriteManager(true);

    }

    void Start()
    {
        // A fake brain skips screen measurement and the native alert hookups, but still sets
        // _loaded below, so FullyLoaded can still pass.
        if (!_fakeBrain)
        {
            GetScreenSize();

            EtceteraAndroidManager.askForReviewWillOpenMarketEvent += AskForReviewYes;
            EtceteraAndroidManager.alertButtonClickedEvent += AlertButtonClickedEvent;
            EtceteraAndroidManager.alertCancelledEvent += AlertCancelledEvent;
        }

        _loaded = true;
    }

    static bool IsHalfRenderSizeDevice()
    {
        // iPad mini
        if (_origScreenWidth == 1024 && _origScreenHeight == 600 && Screen.dpi == 168)
        {
            return true;
        }
        // iPad 3
        else if (_origScreenWidth == 1280 && _origScreenHeight == 800 && Screen.dpi == 213)
        {
            return true;
        }
        return false;
    }

    static bool IsSlowDevice()
    {
        return false;
    }

    /// <summary>
    /// SystemInfo.systemMemorySize is in megabytes, so devices reporting 550 MB or less count as
    /// low memory. The boundary is inclusive.
    /// </summary>
    static bool IsLowMemoryDevice()
    {
        int systemMemorySize = SystemInfo.systemMemorySize;
        bool isLow = (systemMemorySize <= 550);
        return isLow;
    }

    /// <summary>
    /// On the first run, a missing "sd" preference is written as 1 and saved, which selects the
    /// reduced mode. With sd 1, the resolution is halved by integer division (2048x1536 becomes
    /// 1024x768, and an odd 1125 becomes 562) and quality level 3 is applied. Full resolution and
    /// level 0 are applied only when force is true and sd is not 1. Any other case leaves
    /// _slowDevice unchanged.
    /// </summary>
    public static void SetDevicePerfState(bool force, bool doResolution = true, bool doQualitySetting = true)
    {
        int sd = PlayerPrefs.GetInt("sd", 0);
        if (sd == 0)
        {
            sd = 1;
            PlayerPrefs.SetInt("sd", sd);
            PlayerPrefs.Save();
        }

        int realScreenHeight = _origScreenHeight;
        if (sd == 1)
        {
            Debug.Log("SetDevicePerfState: sd=" + sd + ", setting SD");
            _slowDevice = true;
            if (doResolution)
            {
                Screen.SetResolution(_origScreenWidth / 2, _origScreenHeight / 2, true);
            }
            if (doQualitySetting)
            {
                QualitySettings.SetQualityLevel(3, true);
            }

            realScreenHeight = _origScreenHeight / 2;
        }
        else if (force)
        {
            Debug.Log("SetDevicePerfState: sd=" + sd + ", setting HD");
            _slowDevice = false;
            if (doResolution)
            {
                Screen.SetResolution(_origScreenWidth, _origScreenHeight, true);
            }
            if (doQualitySetting)
            {
                QualitySettings.SetQualityLevel(0, true);
            }
        }

        // The payline is resized even when doResolution is false. It uses the halved height in
        // reduced mode and the original height otherwise.
        if (PaylineController.instance != null)
        {
            PaylineController.instance.UpdatePaylineSize(realScreenHeight);
        }
    }

    /// <summary>
    /// Reads the tk2d UI camera extents and always divides the longer side by the shorter, so
    /// _aspectRatio is at least 1 in either orientation. In portrait, the real width and height are
    /// swapped so that they describe landscape values.
    /// </summary>
    public void GetScreenSize()
    {
        Rect uiTk2dScreenExtents = CameraLocator.instance._uiTk2d.ScreenExtents;

        if (uiTk2dScreenExtents.width > uiTk2dScreenExtents.height)
        {
            _aspectRatio = uiTk2dScreenExtents.width / uiTk2dScreenExtents.height;
            _screenWidth = uiTk2dScreenExtents.width;
            _realScreenHeight = Screen.height;
            _realScreenWidth = Screen.width;
        }
        else
        {
            _aspectRatio = uiTk2dScreenExtents.height / uiTk2dScreenExtents.width;
            _screenWidth = uiTk2dScreenExtents.height;
            _realScreenHeight = Screen.width;
            _realScreenWidth = Screen.height;
        }

        // Example: 1136x640 extents give 1.775, which is widescreen, so the middle is 420 and the
        // multiplier is 1. 1024x768 gives 1.333, which is not, so the middle is 512 and the
        // multiplier is 1.333/1.5 ≈ 0.889.
        if (_aspectRatio >= ASPECT_RATIO_FOR_WIDESCREEN)
        {
            _widescreen = true;
            _slotMachineMiddle = 420f;
            _aspectRatioMultiplierToWidescreen = 1f;
        }
        else
        {
            _widescreen = false;
            _slotMachineMiddle = 512f;
            _aspectRatioMultiplierToWidescreen = _aspectRatio / ASPECT_RATIO_FOR_WIDESCREEN;
        }
    }

    public static Brain instance;

    /// <summary>
    /// Optional handlers that other code assigns to receive native alert results. They are
    /// forwarded by the two event methods below and skipped while null.
    /// </summary>
    public Action<string> _alertButtonClicked = null;
    public Action _alertCancelled = null;

    void AlertButtonClickedEvent(string buttonText)
    {
        Debug.Log("Alert button clicked: " + buttonText);

        if (_alertButtonClicked != null)
        {
            _alertButtonClicked(buttonText);
        }
    }

    void AlertCancelledEvent()
    {
        Debug.Log("Alert button cancelled");

        if (_alertCancelled != null)
        {
            _alertCancelled();
        }
    }

    public static bool _fullyLoaded;
    public static float _fullyLoadedTime;
    /// <summary>
    /// Polls FullyLoaded once per frame. Reading that getter is what triggers the one-time
    /// after-load calls, so this loop is one of the paths that completes startup. Afterwards it
    /// instantiates any custom objects listed in GameSettings.
    /// </summary>
    public IEnumerator CheckFullyLoaded()
    {
        while (!FullyLoaded)
        {
            yield return 1;
        }

        GameObject[] customGameObjects = GameSettings.instance._customGameObjects;
        if (customGameObjects != null)
        {
            for (int i = 0, n = customGameObjects.Length; i < n; ++i)
            {
                GameObject go = customGameObjects[i];
                Instantiate(go);
            }
        }

        Debug.Log(string.Format("FULLY LOADED: time({0:N2}) realTime({1:N2}) frame({2:N0})",
            Time.time,
            Time.realtimeSinceStartup,
            Time.frameCount));
    }
    public static float TimeSinceFullyLoaded
    {
        get
        {
            return Time.time - _fullyLoadedTime;
        }
    }
    /// <summary>
    /// The checks run in order, and the first missing system returns false. Because _loaded is set
    /// only in Start, this can never pass before Start. After the first pass, the flag
    /// short-circuits every later read, so the after-load calls below run exactly once.
    /// </summary>
    public static bool FullyLoaded
    {
        get
        {
            if (_fullyLoaded)
            {
                return true;
            }
            else if (instance == null)
            {
                return false;
            }
            else if (UiManager.instance == null || !UiManager.instance._loaded)
            {
                return false;
            }
            else if (LobbyTopBar.instance == null)
            {
                return false;
            }
            else if (!GameLoadingManager._loaded)
            {
                return false;
            }
            else if (ConsoleLog.instance == null)
            {
                return false;
            }
            else if (DataPersister.instance == null || !DataPersister.instance._loadedData ||
                DataPersister.instance._data == null)
            {
                return false;
            }
            else if (AudioPlayer.instance == null)
            {
                return false;
            }
            else if (IAPManager.instance == null)
            {
                return false;
            }
            else if (instance._vipManagerModel == null)
            {
                return false;
            }
            else if (SpewManager.instance == null)
            {
                return false;
            }
            else if (FreeGiftManager.instance == null)
            {
                return false;
            }
            else if (CreditBalance.instanceTotalCredits == null)
            {
                return false;
            }
            else if (CreditBalance.instanceGems == null)
            {
                return false;
            }
            else if (WindowManager.instance == null)
            {
                return false;
            }
            else if (instance._xp == null)
            {
                return false;
            }
            else if (!_loaded)
            {
                return false;
            }

            _fullyLoaded = true;
            Debug.Log("Brain._fullyLoaded true");
            // Registers GotTuningData, which builds the secure generator from tuning data and
            // starts the tracking, challenge and subscription systems.
            TuningDataManager.instance.AddOnGotTuningDataCallback(GotTuningData);

            BrainForPausing.instance.AfterLoaded();
            IAPManager.instance.AfterLoaded();
            BackgroundThemeDownloader.Start();
            CreditBalance.OnFullyLoaded();
            FlexibleUICamera.ForceUpdateAll();
            // Saves right away once loading completes. Periodic saves in Update start only after
            // this point, because Update returns early until _fullyLoaded is set.
            DataPersister.instance.SaveData();
            BrainForPausing.instance.StartFpsTracking("Lobby", BrainForPausing.MachineFeature.None, 5f);
            return true;
        }
    }

    /// <summary>
    /// Creates _secureRnd from the tuning data's rng value. The setter throws if
    /// _lockSecureRndUsage is set at that moment.
    /// </summary>
    static void GotTuningData(TuningData tuningData)
    {
        instance._secureRnd = new UnityRandom(tuningData.rng);
        TrackingEventManager.OnFullyLoaded();
        DailyChallengeManager.Init();
        SubscriptionManager.Init();
    }

    /// <summary>
    /// Counts as a payer when at least one purchased SKU is recorded. Missing persisted data or a
    /// null SKU list both give false.
    /// </summary>
    public bool IsPayer()
    {
        if (_pd == null || _pd.purchasedSkus == null)
        {
            return false;
        }
        return _pd.purchasedSkus.Count > 0;
    }

    /// <summary>
    /// Creates the collection on first use and stores it on _pd, so later calls return the same
    /// instance. Returns null while _pd is not set.
    /// </summary>
    public GenericKeyValueCollection GetGenericKeyValueCollection()
    {
        if (_pd == null)
        {
            return null;
        }
        if (_pd.genericKeyValueCollection == null)
        {
            _pd.genericKeyValueCollection = new GenericKeyValueCollection();
        }
        return _pd.genericKeyValueCollection;
    }

    /// <summary>
    /// The centre of the 1024x768 reference space used by _normalizePixelFactor: 1024/2 and 768/2.
    /// </summary>
    public static Vector3 GetMiddleScreenPosition()
    {
        return new Vector3(512f, 384f, 0f);
    }

    void LateUpdate()
    {
    }

    bool _memoryReset;
    float _nextMemoryWarning;
    float _resetMemoryWarningTime;
    void Update()
    {
        // Input and saving wait for both flags. _fullyLoaded is set only by the FullyLoaded
        // getter, not by this method.
        if (!_loaded || !_fullyLoaded)
        {
            return;
        }

        // hitting esc
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            if (!DebugButtonsHandler._visibleHud)
            {
                DebugButtonsHandler.SetHudVisible(true);
            }
            else
            {
                // UI BACK BUTTON HERE
                if (UiManager.instance != null && UiManager.instance._inStateTransition)
                {
                    Debug.Log("Brain.Update.BackButton: UiManager._inStateTransition");
                }
                else if (WindowManager.instance.IsLoadingState())
                {
                    Debug.Log("Brain.Update.BackButton: WindowManager.instance.IsLoadingState()");
                }
                else if (UiManager.instance != null)
                {
                    Debug.Log("Brain.Update.BackButton: UiManager.GoBack");
                    UiManager.instance.GoBack(false, true);
                }
                else
                {
                    Debug.Log("Brain.Update.BackButton: UiManager is null");
                }
            }
        }

        //spacebar for slots spin
        if (Input.GetKeyUp(KeyCode.Space) &&
            UiManager.instance != null && UiManager.instance._state == UiState.SlotMachine &&
            SlotMachine.instance != null && SlotMachine.instance.gameObject != null &&
            SlotMachine.instance.gameObject.activeInHierarchy)
        {
            UiManager.instance.SpinReels();
        }

        // _nextSaveTime starts at 0, so the first eligible frame saves immediately. Each save then
        // pushes the next one 120 s out, unless SaveSoon pulls it to 0.25 s from the current time.
        // No save happens while the stats check returns true.
        if (!DebugGameplayTracker.StatsRun(true) && Time.realtimeSinceStartup >= _nextSaveTime)
        {
            _nextSaveTime = Time.realtimeSinceStartup + MIN_SAVE_SECONDS;
            DataPersister.instance.SaveData();
        }

        // Runs every frame after loading, whether or not a save fired above.
        DataPersister.instance.Update();
    }

    float[] _startMemory = new float[3];
    float[] _currentMemory = new float[3];
    public void CollectMemoryStats(bool startup = false)
    {
        Debug.Log(string.Format("Memory startup stats: {0}", GetMemoryDebugMessage()));
    }

    public string GetMemoryDebugMessage()
    {
        return string.Format("warnings={0:N0}, secondsSinceGameStart={1:N0}, systemMemorySize={2:N0}",
            DataPersister.instance != null ? DataPersister.instance._log.memoryWarnings : 0,
            Time.realtimeSinceStartup,
            SystemInfo.systemMemorySize
        );
    }

    /// <summary>
    /// Waits until _resetMemoryWarningTime has passed. Because each new warning pushes that time
    /// another 30 s out, the loop keeps waiting, and the count is reset only 30 s after the last
    /// warning. Example: warnings at t=10 and t=25 move the time to 40 and then 55. The coroutine
    /// wakes at 40, waits 15 s more, and resets at 55.
    /// </summary>
    IEnumerator ResetMemoryWarning()
    {
        _memoryReset = true;
        while (_resetMemoryWarningTime > 0f && _resetMemoryWarningTime > Time.time)
        {
            yield return new WaitForSeconds(_resetMemoryWarningTime - Time.time);
        }

        if (Time.time >= _resetMemoryWarningTime)
        {
            Debug.Log("ResetMemoryWarning: reset.");
            DataPersister.instance._log.memoryWarnings = 0;
        }
        _memoryReset = false;
    }

    /// <summary>
    /// Ignored until loading completes. Every accepted warning counts toward the total and unloads
    /// assets. The log, tracking upload and console clear are limited to one per 30 s by
    /// _nextMemoryWarning.
    /// </summary>
    public void ReceivedMemoryWarning(string message)
    {
        if (!FullyLoaded)
        {
            return;
        }

        ++DataPersister.instance._log.memoryWarnings;
        _resetMemoryWarningTime = Time.time + 30f;
        // _memoryReset keeps a single ResetMemoryWarning coroutine running; later warnings only
        // extend its deadline.
        if (!_memoryReset)
        {
            StartCoroutine(ResetMemoryWarning());
        }

        UiManager.instance.UnloadAssets(0f, false);

        if (Time.time < _nextMemoryWarning)
        {
            Debug.Log("ReceivedMemoryWarning: need to wait");
            return;
        }

        _nextMemoryWarning = Time.time + 30f;
        CollectMemoryStats();

        string memoryWarningString = null;
        string memoryInfo = GetMemoryDebugMessage();

        memoryWarningString = string.Format("ReceivedMemoryWarning !!!!!!!!!!!!!!!: {0}", memoryInfo);
        Debug.LogWarning(memoryWarningString);

        TrackingEvent te = new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.warning);
        te.sub1 = TrackingEventSub1.memory_warning;
        te.cnt = DataPersister.instance._log.memoryWarnings;
        te.txt_val = memoryInfo;
        te.val = _currentMemory[1] - _startMemory[1];
        TrackingEngine.UploadEvent(te, true);

        ConsoleLog.instance.Clear();
    }

    void AskForReviewYes()
    {
    }

    /// <summary>
    /// The dialog is dropped, and its callback never runs, only when a full-screen window is open
    /// and either the spew is shown or the machine is spinning or ending a spin. In all other cases
    /// it is shown.
    /// </summary>
    public void ShowDownloadingAndErrorDialog(
        DownloadingAndErrorDialog.DialogState dialogState,
        string internalError,
        Action onOneButtonCb = null,
        string oneButtonText = null,
        string genericError = null,
        string customTitle = null,
        bool stillShowTopBar = false,
        bool closeFromBlack = false
       )
    {
        Debug.Log("ShowDownloadingAndErrorDialog: " + dialogState + ", " + internalError);
        if (UiManager.instance != null && UiManager.instance._currentFullScreenWindow != null)
        {
            if (SpewManager.instance != null)
            {
                if (SpewManager.instance.Shown())
                {
                    return;
                }
            }
            if (SlotMachine.instance != null)
            {
                if (SlotMachine.instance.IsSpinningOrEndOfSpin)
                {
                    return;
                }
            }
        }

        DownloadingAndErrorDialog.ShowDialog(dialogState, internalError, onOneButtonCb, oneButtonText, genericError, customTitle, stillShowTopBar, closeFromBlack);
    }

    public void ShowGenericErrorMessage(string txt, Action cb = null, string buttonText = "Retry")
    {
        // The same text is passed as both the internal and the generic error.
        ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.GenericError, txt, cb, buttonText, txt);
    }

    public void ShowGenericInfoMessage(string txt, Action cb = null, string buttonText = "OK", string customTitle = "Lucky Reels", bool stillShowTopBar = false)
    {
        ShowDownloadingAndErrorDialog(DownloadingAndErrorDialog.DialogState.Info, txt, cb, buttonText, txt, customTitle, stillShowTopBar, true);
    }

    Coroutine _iapStoreWaiter;
    Coroutine _iapQueryInvWaiter;
    Coroutine _iapFailWaiter;
    /// <summary>
    /// The three Run/Cancel pairs each stop the previous coroutine of their kind before starting a
    /// new one, so only the most recent timer of each kind can fire.
    /// </summary>
    public void CancelIapFailWaiter()
    {
        if (_iapFailWaiter != null)
        {
            StopCoroutine(_iapFailWaiter);
        }
    }

    public void RunIapFailWaiter(string error)
    {
        CancelIapFailWaiter();
        _iapFailWaiter = StartCoroutine(IapFailWaiter(error));
    }

    /// <summary>
    /// Hands the error back to IAPManager after a fixed 2 s delay.
    /// </summary>
    IEnumerator IapFailWaiter(string error)
    {
        yield return new WaitForSeconds(2f);
        IAPManager.instance.AfterFailWait(error);
    }

    public void CancelIapQueryInventoryWaiter()
    {
        if (_iapQueryInvWaiter != null)
        {
            StopCoroutine(_iapQueryInvWaiter);
        }
    }

    public void RunIapQueryInventoryWaiter()
    {
        CancelIapQueryInventoryWaiter();
        _iapQueryInvWaiter = StartCoroutine(IapQueryInventoryWaiter());
    }

    /// <summary>
    /// If not cancelled within 30 s, reports an inventory query failure to IAPManager. The store
    /// waiter below works the same way for purchases.
    /// </summary>
    IEnumerator IapQueryInventoryWaiter()
    {
        yield return new WaitForSeconds(30f);
        IAPManager.instance.QueryInventoryFailedEvent("Query Inventory timeout.");
    }

    public void CancelIapStoreWaiter()
    {
        if (_iapStoreWaiter != null)
        {
            StopCoroutine(_iapStoreWaiter);
        }
    }

    public void RunIapStoreWaiter()
    {
        CancelIapStoreWaiter();
        _iapStoreWaiter = StartCoroutine(IapStoreWaiter());
    }

    IEnumerator IapStoreWaiter()
    {
        yield return new WaitForSeconds(30f);
        IAPManager.instance.PurchaseFailedEvent("Store timeout.");
    }

    /// <summary>
    /// Runs once, 330 s after Init starts it. It does not repeat.
    /// </summary>
    IEnumerator PendingIapTrackingEventsTick()
    {
        yield return new WaitForSeconds(330f);
        PurchaseTrackingEventStorageManager.PurchaseTracking_ClearOld();
    }

    /// <summary>
    /// Uses the string forms of StopCoroutine and StartCoroutine. A coroutine started by name can
    /// be stopped by name this way, which cancels any earlier pending run.
    /// </summary>
    public void RunSetPromoWaitForBilling(PromoResponse promo)
    {
        StopCoroutine("SetPromoWaitForBilling");
        StartCoroutine("SetPromoWaitForBilling", promo);
    }

    IEnumerator SetPromoWaitForBilling(PromoResponse promo)
    {
        yield return 0;
    }

    /// <summary>
    /// Tests the condition before the first yield and then once per frame. If the condition is
    /// already true, the function runs during the coroutine's first step.
    /// </summary>
    public static IEnumerator CallAfterCondition(Action function, Func<bool> condition)
    {
        while (!condition())
        {
            yield return null;
        }
        function();
    }

    /// <summary>
    /// A null function is allowed and is simply skipped after the delay.
    /// </summary>
    public static IEnumerator CallWithDelay(Action function, float delay)
    {
        yield return new WaitForSeconds(delay);
        if (function != null)
        {
            function();
        }
    }

    float _nextSaveTime;
    /// <summary>
    /// Only moves _nextSaveTime; the actual save happens in Update on the first frame at or after
    /// that time. Example: at time 100 with a save due at 200 and a server save 5 s away, min(200,
    /// 100.25) gives a save at 100.25.
    /// </summary>
    internal void SaveSoon()
    {
        float secondsUntilNextServerSave = DataPersister.instance.SecondsUntilNextServerSave();

        // If a server save is due within 0.25 s, the local save is scheduled 0.25 s from now.
        // Otherwise the save is pulled to 0.25 s from now, unless it is already due sooner.
        if (secondsUntilNextServerSave <= FAST_SAVE_DELAY)
        {
            _nextSaveTime = Time.realtimeSinceStartup + FAST_SAVE_DELAY;
        }
        else
        {
            _nextSaveTime = Mathf.Min(_nextSaveTime, Time.realtimeSinceStartup + FAST_SAVE_DELAY);
        }
    }
}
