using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;

// The two bonus games that play in 3D over their machine: Sonic's capsule picks and the monkeys'
// ball race. Each is opened over the bonus scene of MiniGamesTests (the same machine, managers and
// prefab parts, reached through its own builders), started as the machine starts its bonus game,
// and played through the calls its animators' events make.
public class SonicBonusTests : System.IDisposable
{
    public SonicBonusTests()
    {
        ServerSpinsManager._useServerSpinsOverride = false;
    }

    public void Dispose()
    {
        ServerSpinsManager._useServerSpinsOverride = true;
        MiniGameBase._blockMinigame = false;
        Core.ClearRaw();
    }

    // MiniGamesTests' scene and prefab builders.
    static object Call(string name, System.Type part, params object[] args)
    {
        MethodInfo method = typeof(MiniGamesTests).GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
        if (part != null)
        {
            method = method.MakeGenericMethod(part);
        }
        return method.Invoke(null, args);
    }

    static SlotMachineModel BonusScene() => (SlotMachineModel)Call("BonusScene", null);

    static T Part<T>(string name, Transform parent = null) where T : Component => (T)Call("Part", typeof(T), name, parent);

    static T Filled<T>(T part) where T : Component => (T)Call("Filled", typeof(T), part);

    static T BonusGamePrefab<T>(string name) where T : MiniGameBase => (T)Call("BonusGamePrefab", typeof(T), name);

    static CreditBalance GameCoins(Transform root) => (CreditBalance)Call("GameCoins", null, root);

    static T Inactive<T>(string name) where T : Component
    {
        var go = new GameObject(name);
        go.SetActive(false);
        return go.AddComponent<T>();
    }

    // The Sonic machine's scene parts the bonus game borrows: the runner (Sonic and Eggman, the
    // ground tiles, the run speeds), the 3D cameras, the UI camera, the reel holder with its animal
    // capsules, the lobby's top bar and the reel holder's animator.
    static void SonicMachine(SlotMachineModel model)
    {
        RunningAnimationController rac = Filled(Inactive<RunningAnimationController>("RunningAnimationController"));
        rac._swapAssets = Filled(Part<SonicSwapBonusGameAssets>("swap assets", rac.transform));
        rac._skyDome = Part<SkyDomeController>("sky dome", rac.transform);
        rac._runnerWalkConfig = new RunningAnimationController.RunnerSpeedConfig();
        rac._jumpHeightFromTarget = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 0));
        SetField(rac, "_slotMachine", SlotMachine.instance);
        RunningAnimationController.instance = rac;
        Camera3DController cameras = Filled(Inactive<Camera3DController>("3D cameras"));
        Camera3DController.instance = cameras;
        CameraLocator.instance = Filled(Inactive<CameraLocator>("CameraLocator"));
        ReelHolderSonicMachine reelHolder = Filled(Inactive<ReelHolderSonicMachine>("reel holder"));
        SetField(reelHolder, "_slotMachine", SlotMachine.instance);
        BonusJackpotIncreaseSlider slider = Filled(Part<BonusJackpotIncreaseSlider>("bonus jackpot slider", reelHolder.transform));
        SetField(slider, "_jackpotValue", GameCoins(slider.transform));
        SetField(slider, "_animalValue", GameCoins(slider.transform));
        reelHolder._bonusJackpotIncreaseSlider = slider;
        ReelHolderSonicMachine.instance = reelHolder;
        // The lobby's top bar, awake since the game booted; the machine hides it under the bonus game.
        LobbyTopBar topBar = Inactive<LobbyTopBar>("LobbyTopBar");
        topBar.gameObject.AddComponent<RectTransform>();
        topBar.m_Awoken = true;
        topBar.m_Started = true;
        LobbyTopBar.instance = topBar;
        SlotMachine.instance._reelHolderAnimator = new GameObject("reel holder animator").AddComponent<Animator>();
        // The machine's UI (its prefab's extra), awake since the machine opened.
        UiManagerSlotMachine machineUi = Inactive<UiManagerSlotMachine>("machine ui");
        machineUi.m_Awoken = true;
        machineUi.m_Started = true;
        machineUi.gameObject.SetActive(true);
        SlotMachine.instance._uiManagerSlotMachine = machineUi;
        // The coin pile the prizes burst from, and the big-win view's skin.
        CoinPileController pile = Filled(Inactive<CoinPileController>("coin pile"));
        pile._explosionPower = new CoinPileController.Range();
        pile.gameObject.SetActive(true);
        BigWinText bigWin = Core.Get<BigWinText>();
        bigWin._customBigWinSkin = bigWin.gameObject.AddComponent<BigWinTextSkin>();
        bigWin._bigTextCamera = CameraLocator.instance._bigText;
        DataPersister.instance._log = new PersistedDataLog();
    }

    // The bonus game's prefab: the capsule and where each stands on the board, a prize view per
    // prize type, the coin balances, the lives, and the run speed of each round.
    static SonicBonusGame SonicBonusPrefab(int capsules)
    {
        SonicBonusGame game = Filled(BonusGamePrefab<SonicBonusGame>("Sonic Bonus Game"));
        Transform root = game.transform;
        game._runningCoinBalance = GameCoins(root);
        game._jackpotCoinBalance = GameCoins(root);
        game._totalCoinsCreditBalance = GameCoins(root);
        SonicBonusItem capsule = Filled(Part<SonicBonusItem>("capsule"));
        capsule._roundSprites = new Sprite[1];
        game._pickItem = capsule;
        game._spawnOffsets = new Vector3[capsules];
        for (int i = 0; i < capsules; i++)
        {
            game._spawnOffsets[i] = new Vector3(i * 2, 0, 0);
        }
        var types = new[] { SonicBonusGame.PrizeType.Rabbit, SonicBonusGame.PrizeType.Strike };
        game._prizes = new SonicBonusGame.Prize[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            SonicBonusPrize view = Filled(Part<SonicBonusPrize>(types[i] + " prize"));
            view._xScalePerChar = new[] { 1f, 1f, 1.5f, 2f, 2.5f };
            game._prizes[i] = new SonicBonusGame.Prize { _prizeType = types[i], _prize = view, _creditIndex = -1, _onOpenRandom = new FCSoundClip[0] };
        }
        game._livesObjects = new[] { new GameObject("life 0") };
        game._livesObjects[0].transform.SetParent(root, false);
        game._roundRunConfigs = new[] { new RunningAnimationController.RunnerSpeedConfig() };
        game._sonicCapsuleHit = new FCSoundClip[3];
        return game;
    }

    // Sonic's bonus: the animals captured over the spins set the prizes' worth (their average
    // value over the tuning's bet modifier, times each animal's modifier, to the nearest 10);
    // each round the player targets three capsules, Sonic spin-attacks them and each opens on a
    // prize: an animal pays its worth times the round's multiplier, a strike takes a life. The
    // rounds go on while lives last; the whole run is drawn when the game starts, and its coins
    // reach the bank then. The game's animator calls it on: SetupBoard when a board is due,
    // StartScoreTallyUp when the game is finished, EndGameTransition and EndGameComplete when it
    // has transitioned out.
    [Fact]
    public void SonicBonusPaysTheAnimalsInTheCapsulesSonicOpens()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        var tuning = ScriptableObject.CreateInstance<SonicTuning>();
        tuning._animalsNeededForBonus = 3;
        tuning._animalBetMod = 1;
        tuning._rabbitPrizeMod = 1.5;
        tuning._sonicLives = 1;
        tuning._hitsForJackpot = 5;
        tuning._roundMultipliers = new[] { 2f };
        // One board of three capsules: two rabbits and a strike, all three picked.
        tuning._rounds = new[]
        {
            new SonicTuning.BonusGameRound
            {
                _prizes = new[]
                {
                    new SonicTuning.BonusPrize { _type = SonicBonusGame.PrizeType.Rabbit, _numPrizes = 2 },
                    new SonicTuning.BonusPrize { _type = SonicBonusGame.PrizeType.Strike, _numPrizes = 1 },
                },
            },
        };
        tuning._shakeDuration = 0.2f;
        // The machine's own UI part, awake since the machine opened.
        var machinePart = model._view.GetComponent<UiManagerSlotMachine>();
        machinePart.m_Awoken = true;
        machinePart.m_Started = true;
        GameObject container = Part<Transform>("sonic mechanics").gameObject;
        container.AddComponent<CustomSonicSpins>()._tuning = tuning;
        LoadMechanics(model, container);
        // Three animals captured, worth 95 each: a rabbit is worth 95 x 1.5 = 142.5, shown as 140.
        foreach (AnimalData animal in model.GetCustomMechanics<CustomSonicSpins>().GetCapturedAnimals())
        {
            animal._symbolValue = SymbolValue.Mid1;
            animal._value = 95;
        }
        SonicMachine(model);

        SonicBonusGame game = Object.Instantiate(SonicBonusPrefab(3));
        Host.Run(1f);
        Assert.Equal(2 * 140 * 2, Coins());

        game.StartTransitionIn(false);
        game.SetupBoard();
        // The pick banner shows for two seconds after a second and a half.
        Host.Run(5f);
        var capsules = game.GetComponentsInChildren<SonicBonusItem>();
        Assert.Equal(3, capsules.Length);
        foreach (SonicBonusItem capsule in capsules)
        {
            capsule.SendMessage("OnMouseUpAsButton");
        }
        Host.Run(6f);
        Assert.Equal(2 * 140 * 2, game._runningCoinBalance.GetCredits());
        Assert.True(game._livesObjects[0].activeSelf);

        game.StartScoreTallyUp();
        Host.Run(tuning._endCountUpTime + tuning._endPauseTime + 1f);
        Assert.Equal(2 * 140 * 2, game._totalCoinsCreditBalance.GetCredits());
        game.EndGameTransition();
        game.EndGameComplete();
        Host.Run(3f);
        Assert.True(game == null);
        Assert.Equal(2 * 140 * 2, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(2 * 140 * 2, Coins());
    }

    static double Coins()
    {
        return DataPersister.instance._data.numCoins;
    }
}
