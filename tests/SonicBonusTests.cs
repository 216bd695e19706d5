using System.Reflection;
using UnityEngine;
using Xunit;
using static TestScene;

// The two bonus games that play in 3D over their machine: Sonic's capsule picks and the monkeys'
// ball race. Each is opened over the bonus scene of MiniGamesTests (the same machine, managers and
// prefab parts, reached through its own builders), started as the machine starts its bonus game,
// and played through the calls its animators' events make.
public class SonicBonusTests : System.IDisposable
{
    readonly TuningData _tuning = TuningDataManager._data;

    public SonicBonusTests()
    {
        ServerSpinsManager._useServerSpinsOverride = false;
    }

    // The machines' scene parts set here are gone with the test.
    public void Dispose()
    {
        ServerSpinsManager._useServerSpinsOverride = true;
        MiniGameBase._blockMinigame = false;
        Core.ClearRaw();
        TuningDataManager._data = _tuning;
        RunningAnimationController.instance = null;
        Camera3DController.instance = null;
        CameraLocator.instance = null;
        ReelHolderSonicMachine.instance = null;
        LobbyTopBar.instance = null;
        SuperMonkeyBonusTriggerView.instance = null;
        FakeSocialSlotsParty._instance = null;
    }

    // MiniGamesTests' scene and prefab builders.
    static SlotMachineModel BonusScene() => MiniGamesTests.BonusScene();

    static T Part<T>(string name, Transform parent = null) where T : Component => MiniGamesTests.Part<T>(name, parent);

    static T Filled<T>(T part) where T : Component => MiniGamesTests.Filled(part);

    static T BonusGamePrefab<T>(string name) where T : MiniGameBase => MiniGamesTests.BonusGamePrefab<T>(name);

    static CreditBalance GameCoins(Transform root) => MiniGamesTests.GameCoins(root);

    // The machine's own UI part, awake since the machine opened (the mechanics wake the machine).
    static void MachineUiAwake(SlotMachineModel model)
    {
        var machinePart = model._view.GetComponent<UiManagerSlotMachine>();
        machinePart.m_Awoken = true;
        machinePart.m_Started = true;
    }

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
        MachineUiAwake(model);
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

    // The prefab parts' value ranges, as the editor saves them (a missing one is an empty range).
    static T Ranged<T>(T part) where T : Component
    {
        foreach (FieldInfo field in part.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            if (field.FieldType == typeof(FloatRange) && field.GetValue(part) == null)
            {
                field.SetValue(part, new FloatRange());
            }
        }
        return part;
    }

    // A block of the race course: a model ending in the point where the next block starts, a
    // straight path per ball lane and one for the camera, each the given length.
    static SuperMonkeyBonus3dLevelBlock CourseBlock(string name, float length, string model = "model")
    {
        SuperMonkeyBonus3dLevelBlock block = Ranged(Filled(Part<SuperMonkeyBonus3dLevelBlock>(name)));
        Transform prefab = Part<Transform>(model);
        Part<Transform>("endPoint", prefab).localPosition = new Vector3(0, 0, length);
        if (model == "DiscoBall")
        {
            prefab.gameObject.AddComponent<Animator>();
        }
        block._models = new[] { new SuperMonkeyBonus3dLevelBlock.ModelInfo { _prefab = prefab.gameObject } };
        var paths = new DG.Tweening.DOTweenPath[4];
        for (int i = 0; i <= paths.Length; i++)
        {
            DG.Tweening.DOTweenPath path = Part<DG.Tweening.DOTweenPath>("path " + i, block.transform);
            path.isLocal = true;
            path.wps.Add(new Vector3(i - 2, 0, length));
            if (i < paths.Length)
            {
                paths[i] = path;
            }
            else
            {
                SetField(block, "_cameraPath", path);
            }
        }
        SetField(block, "_paths", paths);
        return block;
    }

    // The monkeys' race prefab: four balls (one per lane, the monkey riding each), the course
    // (start, one round of four blocks: plain, bananas, big bananas, hammers; the goal with its
    // disco ball), the banana, the camera rig, the transitions in and out, the UI texts, panels
    // and the end screen with a ribbon per player.
    static SuperMonkeyBonus3d MonkeyRacePrefab(string tuning)
    {
        SuperMonkeyBonus3d game = Ranged(Filled(BonusGamePrefab<SuperMonkeyBonus3d>("Super Monkey Bonus 3d")));
        Transform root = game.transform;
        game._tuningFile = new TextAsset(tuning);
        SuperMonkeyBonus3dTransitions transitions = Filled(game.gameObject.AddComponent<SuperMonkeyBonus3dTransitions>());
        transitions._uiRoot = Part<RectTransform>("ui root", root).gameObject;
        game._camera = Filled(Part<SuperMonkeyBonus3dCamera>("camera rig", root));
        game._camera._speed = 10;
        foreach (object panel in new object[] { new SuperMonkeyBonus3d.EndScreen(), new SuperMonkeyBonus3d.EndRoundPanel() })
        {
            MiniGamesTests.Fill(panel, root);
            SetField(game, panel is SuperMonkeyBonus3d.EndScreen ? "_endScreenPanel" : "_endRoundPanel", panel);
        }
        game._endBgmIntro._audioClip = AudioClip.Create("end intro", 4410, 1, 44100, false);
        game._floatingTextPictures = new FCQuadSpriteDownload[4];
        for (int i = 0; i < 4; i++)
        {
            Transform frame = Part<Transform>("picture frame " + i, Part<Transform>("picture " + i, root));
            game._floatingTextPictures[i] = Part<FCQuadSpriteDownload>("picture", frame);
        }
        game._banana = Filled(Part<SuperMonkeyBonus3dCollectable>("banana"));
        game._banana._points = 1;

        game._balls = new SuperMonkeyBonus3dBall[4];
        for (int i = 0; i < 4; i++)
        {
            SuperMonkeyBonus3dBall ball = Ranged(Filled(Part<SuperMonkeyBonus3dBall>("ball " + i, game._ballRoot.transform)));
            ball._id = i;
            ball._speed = 20;
            ball.gameObject.AddComponent<Rigidbody>();
            ball._shadow.sharedMaterial = new Material((Shader)null);
            ball._monkeyAnim = Filled(Part<HeroMonkeyController>("monkey " + i));
            ball._bumpHitVo = new FCSoundClip[1];
            game._balls[i] = ball;
        }

        SuperMonkeyBonus3dLevel level = Part<SuperMonkeyBonus3dLevel>("course", root);
        level._startBlock = CourseBlock("start", 10);
        level._endBlock = CourseBlock("goal", 10, "DiscoBall");
        level._pattern = new[] { 0, 1, 2, 3 };
        level._levelBlocks = new WeightedItems[4];
        for (int i = 0; i < 4; i++)
        {
            SuperMonkeyBonus3dLevelBlock block = CourseBlock("block " + i, 10);
            if (i == 3)
            {
                SuperMonkeyBonus3dHammer hammer = Ranged(Filled(Part<SuperMonkeyBonus3dHammer>("hammer", block.transform)));
                hammer._curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
                hammer._safePositions = new[] { 0.25f };
                hammer._animTime = new FloatRange(1, 1);
                block._hammers = new[] { hammer };
            }
            level._levelBlocks[i] = new WeightedItems { _items = new[] { new WeightedItems.Item { _item = block.gameObject, _weight = 1 } } };
        }
        game._level = level;

        game._endScreen = Filled(Part<SuperMonkeyBonusEndScreen>("end screen", root));
        game._endScreen._endTotalBalance = GameCoins(game._endScreen.transform);
        game._endScreen._ribbons = new SuperMonkeyBonusEndScreenMonkey[4];
        for (int i = 0; i < 4; i++)
        {
            SuperMonkeyBonusEndScreenMonkey ribbon = Filled(Part<SuperMonkeyBonusEndScreenMonkey>("ribbon " + i, game._endScreen.transform));
            ribbon._fbPic = Part<FCQuadSpriteDownload>("picture", ribbon.transform);
            game._endScreen._ribbons[i] = ribbon;
        }
        return game;
    }

    // The monkeys' race: when the machine's banana bar fills, the player's monkey (picked on the
    // machine's trigger view) and three others race on balls down a course of one block pattern
    // per round. The whole race is drawn when the game starts and its coins reach the bank then:
    // each ball's fall round is rolled against the rounds' death chances; the player's ball earns
    // the survivor bonus of the last round it finishes, and every banana on the lane of a monkey
    // still running in its round adds its points to the team; the bar's collected credits times
    // the sum is the win. The balls run by themselves; the first to reach the goal ends the race,
    // the end screen shows and its click takes the monkey back to the machine and pays.
    [Fact]
    public void MonkeyRacePaysTheSurvivorBonusAndTheTeamsBananasTimesTheBarsCredits()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        MachineUiAwake(model);
        GameObject container = Part<Transform>("monkey mechanics").gameObject;
        CustomBonusPoints points = container.AddComponent<CustomBonusPoints>();
        container.AddComponent<SuperMonkeyBonusTrigger>()._cbp = points;
        LoadMechanics(model, container);
        model.GetCustomMechanics<CustomBonusPoints>().GiveDebugCredits(500);

        // The machine's trigger view, with the player's monkey and the party of players on it. It
        // stays asleep here: its waking and teardown are the machine's reels' (their scale and
        // place, the respins, tournaments), so the hint it shows after the race is not started.
        TuningDataManager._data = new TuningData { fst = new int[0] };
        SuperMonkeyBonusTriggerView view = Filled(Inactive<SuperMonkeyBonusTriggerView>("trigger view"));
        SetField(view, "<_model>k__BackingField", model.GetCustomMechanics<SuperMonkeyBonusTrigger>());
        SetField(view, "_monkey", Filled(Part<HeroMonkeyController>("hero monkey", view.transform)));
        view._bonusProgressBar = Filled(Part<ProgressBarWithGameObjects>("bonus bar", view.transform));
        FakeSocialSlotsParty party = view.gameObject.AddComponent<FakeSocialSlotsParty>();
        var players = new FakeSocialSlotsPartyModel();
        for (int i = 0; i < 3; i++)
        {
            players.AddPlayer(new FakeSocialSlotsPartyModel.Player(new SocialSlotsPlayer(), true));
        }
        SetField(party, "<_model>k__BackingField", players);
        SuperMonkeyBonusTriggerView.instance = view;
        FakeSocialSlotsParty._instance = party;

        // One round: no ball falls, the survivors earn 100, two bananas and no big ones.
        SuperMonkeyBonus3d game = Object.Instantiate(MonkeyRacePrefab("r1\t0\tround 1\t100\t2\t2\t0\t0\n"));
        Host.Run(1f);
        Assert.Equal((100 + 2) * 500, Coins());

        Host.RunUntil(() => game._endScreen.gameObject.activeSelf, 120f);
        // The trigger view's first monkey rides the last ball.
        Assert.True(game._balls[3]._reachedGoal);
        game.EndScreenClicked();
        Host.Run(10f);
        Assert.True(game == null);
        Assert.Equal((100 + 2) * 500, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal((100 + 2) * 500, Coins());
    }

    static double Coins()
    {
        return DataPersister.instance._data.numCoins;
    }
}
