using System;
using System.Collections;
using System.IO;
using System.Reflection;
using GamePlayer;
using UnityEngine;

// What the tests build as the scene or the asset loader would: serialized private fields set by
// name, and the "classic" theme (Resources/tuning - classic.txt) loaded into the slot machine model as
// UiManager does when a theme opens.
static class TestScene
{
    public const double BET = 100;

    // The prefabs' serialized private fields, set as the asset loader would.
    public static void SetField(object target, string name, object value)
    {
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    static ReelsConfig FiveReelsOfThree()
    {
        var reels = new ReelsConfig.Reel[5];
        for (int i = 0; i < reels.Length; i++)
        {
            reels[i] = new ReelsConfig.Reel();
            SetField(reels[i], "_numSymbolsVisible", 3);
        }
        var config = new ReelsConfig();
        SetField(config, "_reels", reels);
        config.Init();
        return config;
    }

    public static SlotMachineModel LoadClassicTheme()
    {
        new DataPersister();
        // Brain.Update clears the persister's per-frame registration count; these models are built with no frame.
        DataPersister.instance.Update();
        var brainGo = new GameObject("Brain");
        brainGo.SetActive(false);
        Brain brain = brainGo.AddComponent<Brain>();
        Brain.instance = brain;
        brain._xp = new ExpManagerModel(null);
        var tdmGo = new GameObject("TournamentDataManager");
        tdmGo.SetActive(false);
        TournamentDataManager.instance = tdmGo.AddComponent<TournamentDataManager>();

        var machineGo = new GameObject("SlotMachine");
        machineGo.SetActive(false);
        SlotMachine machine = machineGo.AddComponent<SlotMachine>();
        // The machine's symbol collection (its prefab holds the XP star), as SlotMachine.Awake instantiates it.
        var collection = new GameObject("SymbolCollectionManager").AddComponent<SymbolCollectionManager>();
        collection._starSymbol = collection.gameObject.AddComponent<Symbol>();
        collection._starSymbol._value = SymbolValue.Xp_Star;
        machine._symbolCollectionManager = collection;
        var model = new SlotMachineModel(brain, machine);
        SlotMachine.instance = machine;
        machine._model = model;

        var themeGo = new GameObject("slot machine - classic");
        themeGo.SetActive(false);
        SlotMachineThemeConfig theme = themeGo.AddComponent<SlotMachineThemeConfig>();
        theme._id = "classic";
        theme._tuningConfig = Resources.Load<TextAsset>("tuning - classic");
        SetField(theme, "__reelsConfig", FiveReelsOfThree());
        SymbolValue[] values = { SymbolValue.Low1, SymbolValue.Low2, SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Mid1, SymbolValue.Mid2, SymbolValue.Mid3, SymbolValue.Hi_Wild, SymbolValue.Hi_Scatter, SymbolValue.Hi_Bonus };
        theme._symbols = new Symbol[values.Length];
        for (int i = 0; i < values.Length; i++)
        {
            theme._symbols[i] = themeGo.AddComponent<Symbol>();
            theme._symbols[i]._value = values[i];
        }

        model.SetupForTheme(theme);
        model._symbolCollectionManagerModel.SetupForTheme(theme);
        model._symbolCollectionManagerModel.LoadSymbols(theme.GetSymbols(false));
        model._lastBetAmount = BET;
        model._spinType = SlotMachineModel.SpinType.Paid;
        return model;
    }

    // The classic theme with a mechanics prefab loaded into the model, as UiManager does when a
    // theme opens: a new player's save is loaded; the game's random sources are seeded (Brain.Awake,
    // the tuning); the machine is active (the boot woke and started it, SlotMachine.Awake handed it
    // to Brain, SlotMachine.Start left it inactive in the lobby); its reels show one symbol below
    // the visible ones; the spins come from the theme's own reels (ServerSpinsManager.UseServerSpins
    // is off in the reel edit mode: the server's spin blocks are out of scope). A tuning text
    // replaces the classic theme's.
    public static SlotMachineModel LoadClassicThemeAndMechanics(GameObject mechanics, string tuning = null)
    {
        if (tuning != null)
        {
            Host.RegisterResource("tuning - classic", new TextAsset(tuning));
        }
        SlotMachineModel model = LoadClassicTheme();
        var save = new PersistedData { genericKeyValueCollection = new GenericKeyValueCollection() };
        DataPersister.instance._data = save;
        DataPersister.instance._log = new PersistedDataLog();
        DataPersister.instance._loadedData = true;
        model._brain._pd = save;
        model._data = save;
        model._brain._rnd = new UnityRandom(7);
        model._brain._secureRnd = new UnityRandom(11);
        foreach (ReelsConfig.Reel reel in model._reelsConfig._Reels)
        {
            SetField(reel, "_extraSymbolsBot", 1);
            reel.Init();
        }
        model._symbolCollectionManagerModel.InitReels();
        model._symbolCollectionManagerModel.LoadSymbols(model._themeConfig.GetSymbols(false));
        model._brain._slotMachine = model._view;
        foreach (MonoBehaviour part in model._view.GetComponents<MonoBehaviour>())
        {
            part.m_Awoken = true;
            part.m_Started = true;
        }
        model._view.gameObject.SetActive(true);
        model._inReelEditMode = true;
        model._themeConfig._customMechanicsContainer = mechanics;
        model.CustomMechanicsLoad();
        return model;
    }

    // A spin whose reels stop at the given strip positions: the final board is generated
    // (SlotMachineModel.GenerateFinalBoard) and evaluated as GenerateAndApplyFinalBoard does.
    public static SpinResultSummary SpinAt(SlotMachineModel model, int[] stops)
    {
        System.Action<System.Collections.Generic.List<int>, BoardGenerationPhase> at = (overrides, phase) =>
        {
            for (int i = 0; i < stops.Length; i++)
            {
                overrides[i] = stops[i];
            }
        };
        model._symbolCollectionManagerModel.OnBeforeBoardGeneration += at;
        model.GenerateFinalBoard();
        model._symbolCollectionManagerModel.OnBeforeBoardGeneration -= at;
        SymbolSpriteData[][] board = model._symbolCollectionManagerModel._finalBoard;
        model._currentPaylineResults = model.GetSpinResults(board);
        return model.GetSpinResultSummary(model._spinType, model._currentPaylineResults, board);
    }

    // The theme prefab's mechanics (the components on container), loaded as
    // SlotMachineModel.LoadSlotMachine loads them: instantiated under the machine, which is active
    // in the game by then. The machine's own Awake has run in the game; here it is marked so and the
    // machine stays disabled, so that nothing of the view runs.
    public static void LoadMechanics(SlotMachineModel model, GameObject container)
    {
        SlotMachine machine = model._view;
        machine.m_Awoken = true;
        machine.enabled = false;
        machine.gameObject.SetActive(true);
        model._themeConfig._customMechanicsContainer = container;
        model.CustomMechanicsLoad();
    }

    // A first start as the Player makes it, with the game's statics as a new process has them
    // (earlier boots in this process leave them set): no save on the device, the quest list and the
    // spins asked for with the first save, no spins held and no machine entry under way. The
    // server is given its data before the first save asks for it. It follows the test's Host.Reset.
    public static GameServer.Server FirstStart(Action<GameServer.Server> serverData = null)
    {
        ClearSaves();
        return Start(serverData);
    }

    // A start as FirstStart's, on a device that keeps the saves of an earlier start.
    public static GameServer.Server Start(Action<GameServer.Server> serverData = null)
    {
        Booted = true;
        BrainForPausing._appIsQuitting = false;
        Core.ClearRaw();
        RemoteSaves._firstSave = true;
        TuningDataManager._data = null;
        TuningDataManager.ResetCheckTime();
        QuestManager.GetDataNextSave();
        ServerSpinsManager.ResetNeedSpinsThemeId();
        foreach (string held in new[] { "_downloadedSpins", "_loadedSpins" })
        {
            ((IDictionary)typeof(ServerSpinsManager).GetField(held, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }
        typeof(UITileNew).GetField("_playButtonClickedDownloadCor", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        // An earlier boot's asset bundle unloads, ended with its host loop, its dynamic tuning and its
        // quest reward screen.
        DownloadRequest._unloadRefCount = 0;
        DynamicTuningManager._tuning = null;
        QuestRewardScreen._blocking = false;
        // The full-screen windows an earlier boot left (destroyed) on the window stacks, the clicks
        // it cached for its last full-screen window's hiding, and its store's billing listeners.
        foreach (string stack in new[] { "_windows", "_windowsForHiding" })
        {
            ((System.Collections.Generic.Stack<iWindow>)typeof(FullScreenWindow).GetField(stack, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        }
        FullScreenWindow._lastWindowHidingCallback = null;
        Prime31.GoogleIABStandIn.Reset();
        // The daily challenges read the day once a frame, and wait for a popup on its way: no
        // frame read and no popup before the boot.
        typeof(DailyChallengePopupWindow).GetProperty("_isBlocked").SetValue(null, false);
        typeof(DailyChallengeManager).GetField("_lastTimeUpdate", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0f);
        // No challenges read before the boot: an earlier boot's, done there, are not collected in
        // this save, and the new day would pay them as a gift in place of the server's.
        typeof(DailyChallengeManager).GetProperty("_questDict").SetValue(null, null);
        // The card grant an earlier boot left unshown (a level's tutorial cards would show their
        // window at this boot's first spin), and its completed trophies and season. The card model
        // is asked only once a lobby has set it up (its first use binds it to that boot's game).
        if ((object)LobbyBottomBar.instance != null && CardManagerModel.LastCardGrant != null)
        {
            CardManagerModel.ClearLastCardGrant();
            typeof(CardManagerModel).GetField("_lastTrophiesCompleted", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            CardManagerModel._justCompletedSeason = false;
        }
        // The promos' listeners of earlier boots' (and tests') top bars.
        typeof(PromoManager).GetField("_onCheckedForActivePromos", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        GameServer.Server server = Scenes.StartServer();
        if (serverData != null)
        {
            serverData(server);
        }
        Scenes.AgeGateAnswer = AgeGateAnswer;
        Scenes.Boot();
        return server;
    }

    // Whether a game has booted in this process.
    public static bool Booted;

    // A player's tap on a button (the one at path under root, or root's own): its pointer click,
    // which an inactive, non-interactable or blocked button ignores.
    public static void Tap(Component root, string path = null)
    {
        Transform button = path == null ? root.transform : root.transform.Find(path);
        button.GetComponent<UnityEngine.UI.Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
    }

    // The age that the new player gives the age gate, which the first start asks for (LobbyTopBar),
    // before anything else of the game goes on; null leaves the answer to the test.
    public static string AgeGateAnswer = "25";

    // A new player is taken into the lobby's first machine once the lobby has loaded: true when it
    // is in, the lobby's hiding has ended (a press during a transition waits for its end), the
    // server's spins for it are held and it is ready to spin.
    public static bool InFirstMachine()
    {
        SlotMachine machine = SlotMachine.instance;
        return machine != null && machine._themeLoaded && machine._state == SlotMachine.State.Idle
            && !machine._isHandlingEndOfSpin && UiManager.instance._slotMachineUi._slotMachineButtonStatus
            && !UiManager.instance._inStateTransition && (!ServerSpinsManager.UseServerSpins || ServerSpinsManager.HasSpinsForTheme);
    }

    // After a first start, the player leaves the first machine with the back button for the lobby.
    public static bool BackToLobby()
    {
        if (!Scenes.Run(InFirstMachine, 40f))
        {
            return false;
        }
        UiManager.instance.GoBack();
        return Scenes.Run(() => UiManager.instance._state == UiState.Lobby && !UiManager.instance._inStateTransition && !WindowManager.instance.IsBlocked(), 20f);
    }

    // Back to a game that has not loaded, with no save on the device, as the other tests expect.
    public static void Unload(GameServer.Server server)
    {
        if (server != null)
        {
            server.Dispose();
        }
        Core.ClearRaw();
        TuningDataManager._data = null;
        Brain._loaded = false;
        Brain._fullyLoaded = false;
        GameLoadingManager._loaded = false;
        GameLoadingManager._allLoadingDone = false;
        Host.Reset();
        ClearSaves();
    }

    // What a purchase needs of the scene, with one product in the store: a (fake) Brain, the
    // player's save, the UiManager (the purchase only reads its newer-save flag) and the tuning's
    // skus; IAPManager loaded as Brain loads it.
    public static IAPManager StoreWithOneProduct()
    {
        Prime31.GoogleIABStandIn.Reset();
        Prime31.GoogleIABStandIn.AddProduct("coins_099", "$0.99", "USD");
        var brain = new GameObject("Brain").AddComponent<Brain>();
        brain._fakeBrain = true;
        new DataPersister { _data = new PersistedData { guid = "player-guid" }, _log = new PersistedDataLog() };
        var ui = new GameObject("UiManager");
        ui.SetActive(false);
        UiManager.instance = ui.AddComponent<UiManager>();
        var tuning = new GameObject("TuningDataManager").AddComponent<TuningDataManager>();
        TuningDataManager._data = new TuningData { skus = "coins_099\t0.99" };
        tuning._tuningDataDownloaded = true;
        var iap = new IAPManager();
        iap.AfterLoaded();
        Host.Frame();
        return iap;
    }

    static void ClearSaves()
    {
        if (Directory.Exists(Application.persistentDataPath))
        {
            Directory.Delete(Application.persistentDataPath, true);
        }
    }
}
