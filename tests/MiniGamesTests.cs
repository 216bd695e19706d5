using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestScene;

// The bonus games, started the way their trigger starts them, played through their picks and spins,
// and paid the way the game pays: the model's coins when the game starts (HandlePrizes(Model)), the
// machine's bonus winnings when it ends (MiniGameBase.EndGame).
public class MiniGamesTests : System.IDisposable
{
    // The bonus games here draw from the game's own random source: the server's precomputed bonus
    // rounds (ServerSpinsManager) are the server's logic, out of reach here.
    public MiniGamesTests()
    {
        ServerSpinsManager._useServerSpinsOverride = false;
    }

    public void Dispose()
    {
        ServerSpinsManager._useServerSpinsOverride = true;
        MiniGameBase._blockMinigame = false;
        ReelSpinManager.instance = null;
        Core.ClearRaw();
    }

    // The machine scene a bonus game opens over: the classic theme in its machine, the player's
    // saved coins, and the scene's managers the bonus game calls (windows, UI, music, audio, coin
    // spews, quests, big-win banner, the coin balance view).
    internal static SlotMachineModel BonusScene()
    {
        Core.ClearRaw();
        SlotMachineModel model = LoadClassicTheme();
        Brain brain = Brain.instance;
        brain._rnd = new UnityRandom(7);
        brain._secureRnd = new UnityRandom(11);
        var pd = new PersistedData { numCoins = 0 };
        brain._pd = pd;
        DataPersister.instance._data = pd;
        DataPersister.instance._loadedData = true;
        // The persister's per-frame tick (Brain runs it) clears its count of load-callback
        // registrations, which is kept across persisters.
        DataPersister.instance.Update();
        brain._credits = new CreditBalanceModel(CreditBalanceModel.CreditType.Coins);
        brain._slotMachineModel = model;
        SlotMachine.instance._lastSpinResultSummary = new SpinResultSummary();
        model._currentSpinResultSummary = new SpinResultSummary();

        var asset = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        asset._animationSettings._value._hasCreditBalanceAnimations = false;
        var settingsGo = new GameObject("GameSettings");
        settingsGo.SetActive(false);
        settingsGo.AddComponent<GameSettings>()._asset = asset;
        settingsGo.SetActive(true);

        new GameObject("WindowManager").AddComponent<WindowManager>();
        var uiGo = new GameObject("UiManager");
        uiGo.SetActive(false);
        UiManager.instance = uiGo.AddComponent<UiManager>();
        UiManager.instance._state = UiState.SlotMachine;
        UiManager.instance._loaded = true;
        UiManager.instance._uiButtons = new List<tk2dFcButtonWrapper>();
        new GameObject("BrainForPausing").AddComponent<BrainForPausing>();
        new GameObject("MusicController").AddComponent<MusicController>();
        var audioGo = new GameObject("AudioPlayer");
        audioGo.SetActive(false);
        AudioPlayer audio = audioGo.AddComponent<AudioPlayer>();
        AudioPlayer.instance = audio;
        audio._globalAudio = audioGo.AddComponent<AudioPlayerGlobalAudio>();
        // A serialized asset holds empty lists, never none.
        foreach (var field in typeof(AudioPlayerGlobalAudio).GetFields())
        {
            if (field.FieldType == typeof(FCSoundClip[]))
            {
                field.SetValue(audio._globalAudio, new FCSoundClip[0]);
            }
        }
        // The coin spew, with a few pooled coins, and the player's coin balance it flies to.
        var spewGo = new GameObject("SpewManager");
        spewGo.SetActive(false);
        SpewManager spew = spewGo.AddComponent<SpewManager>();
        spew._coins = new TreasureCoin[20];
        for (int i = 0; i < spew._coins.Length; i++)
        {
            TreasureCoin coin = Part<TreasureCoin>("coin", spewGo.transform);
            coin._visualStyle = TreasureCoin.VisualStyle.Sprite;
            coin._topT = coin.transform;
            coin._art = Part<SpriteRenderer>("art", coin.transform);
            coin._sprites = new Sprite[1];
            spew._coins[i] = coin;
        }
        spew._stars = new TreasureCoin[0];
        spew._tournamentSymbols = new TreasureCoin[0];
        spewGo.SetActive(true);
        var totalGo = new GameObject("Total Credits");
        totalGo.SetActive(false);
        CreditBalance total = totalGo.AddComponent<CreditBalance>();
        total._type = CreditBalance.CreditBalanceType.TotalCredits;
        total._coinTarget = totalGo.transform;
        totalGo.SetActive(true);

        var bigWinGo = new GameObject("BigWinText");
        bigWinGo.SetActive(false);
        Core.Register(bigWinGo.AddComponent<BigWinText>());
        return model;
    }

    static double Coins()
    {
        return DataPersister.instance._data.numCoins;
    }

    // A part of a prefab: a prefab's own parts never wake (they sit under an inactive holder); the
    // game's copies of them do.
    static Transform _prefabs;

    internal static T Part<T>(string name, Transform parent = null) where T : Component
    {
        if (parent == null)
        {
            if (_prefabs == null)
            {
                _prefabs = new GameObject("prefabs").transform;
                _prefabs.gameObject.SetActive(false);
            }
            parent = _prefabs;
        }
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    // A bonus game prefab's root: the coin prize it pays through, and no congratulations banner of
    // its own (the banner is the big-win view's job).
    internal static T BonusGamePrefab<T>(string name) where T : MiniGameBase
    {
        T game = Part<T>(name);
        GameObject go = game.gameObject;
        game._genericCoinPrize = Part<TreasurePrize>("coin prize", go.transform);
        game._genericCoinPrize._type = TreasurePrizeType.CoinVariableAmount;
        game._showCongratsDialog = false;
        return game;
    }

    // The mini game top bar: the bonus game's own coin balance and hint line.
    static MiniGameTopBar TopBar()
    {
        var bar = Part<MiniGameTopBar>("top bar");
        bar._creditBalance = Part<CreditBalance>("bonus coins", bar.transform);
        bar._creditBalance._type = CreditBalance.CreditBalanceType.Other;
        bar._creditBalance._coinTarget = bar._creditBalance.transform;
        bar._hintText = Part<TextBoxProxy>("hint", bar.transform);
        return bar;
    }

    // The clue game's prefab: a panel per prize (four light positions each), a chest per pick
    // button, the bump sprite and the end screen with its collect button.
    static ClueBonusGame CluePrefab(string weights, int chests)
    {
        ClueBonusGame game = BonusGamePrefab<ClueBonusGame>("Clue Bonus Game");
        GameObject go = game.gameObject;
        game._configWeights = new TextAsset(weights);
        game._panelsRoot = Part<RectTransform>("panels", go.transform);
        var panel = Part<ClueBonusGamePanel>("panel prefab");
        panel._text = Part<TextBoxProxy>("text", panel.transform);
        panel._bumpPos = Part<Transform>("bump", panel.transform);
        panel._positions = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            panel._positions[i] = Part<Transform>("light " + i, panel.transform);
        }
        game._panelPrefab = panel;
        game._panelsSprite = new Sprite[5];
        game._panelsColors = new Color[5];
        game._trailVFX = new ParticleSystem[5];
        game._landVFX = new ParticleSystem[5];
        game._winVFX = new ParticleSystem[5];
        for (int i = 0; i < 5; i++)
        {
            game._trailVFX[i] = Part<ParticleSystem>("trail " + i);
            game._landVFX[i] = Part<ParticleSystem>("land " + i);
        }
        game._pickSVX = new FCSoundClip[5];
        game._bumpSprite = Part<Transform>("bump sprite", go.transform);
        var chest = Part<ProgressivePickChest>("chest prefab");
        chest._randomViews = new GameObject[0];
        game._chestPrefab = chest;
        game._pickButtons = new PickGameButton[chests];
        for (int i = 0; i < chests; i++)
        {
            var buttonGo = new GameObject("pick " + i);
            buttonGo.transform.SetParent(go.transform, false);
            buttonGo.AddComponent<Button>();
            game._pickButtons[i] = buttonGo.AddComponent<PickGameButton>();
        }
        game._pickButtonsTablet = new PickGameButton[0];
        game._prizeViewsRoot = Part<Transform>("prizes", go.transform);
        game._gameAreaRoot = Part<Transform>("game area", go.transform);
        game._introRoot = Part<Transform>("intro", go.transform);
        game._endScreenRoot = Part<Transform>("end screen", go.transform);
        game._endScreenRoot.gameObject.SetActive(false);
        game._endScreenCoins = Part<TextBoxProxy>("end coins", game._endScreenRoot);
        game._endScreenButton = new GameObject("collect");
        game._endScreenSound = new FCSoundClip();
        game._endScreenLongTune = new FCSoundClip();
        return game;
    }

    // The clue game: each pick lights one clue on its panel; the first panel to fill all its clues
    // pays its prize times the bet. The whole round is drawn when the game wakes, and the coins
    // reach the player's bank when it starts.
    [Fact]
    public void ClueGamePaysTheFirstPanelFilledTimesTheBet()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        ClueBonusGame game = Object.Instantiate(CluePrefab("weights 40 20 10 5\nnum_to_complete 3\nsecondprize 3\n", 6));
        Host.Run(1f);
        Assert.Equal(20 * BET, Coins());

        for (int i = 0; i < 3; i++)
        {
            game._pickButtons[i]._button.onClick.Invoke();
            Host.Run(0.5f);
        }
        Host.Run(5f);
        Assert.True(game._endScreenButton.activeSelf);
        Assert.Equal((20 * BET).ToString("N0"), game._endScreenCoins.text);

        game.CollectButtonPressed();
        Host.Run(5f);
        Assert.True(game == null);
        Assert.Equal(20 * BET, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(20 * BET, Coins());
    }

    // The pick-a-chest game's prefab: chest positions, a chest and a prize view (coins and skull),
    // one progress step per good pick, the top bar it opens under its UI root.
    static ProgressivePickGame ProgressivePickPrefab(string weights, int chests, int lives)
    {
        ProgressivePickGame game = BonusGamePrefab<ProgressivePickGame>("Progressive Pick Game");
        Transform root = game.transform;
        game._configWeights = new TextAsset(weights);
        game._livesInitial = lives;
        game._uiRoot = Part<RectTransform>("ui", root);
        game._topBarPrefab = TopBar();
        game._chestPositions = new Transform[chests];
        game._steps = new GameObject[chests];
        for (int i = 0; i < chests; i++)
        {
            game._chestPositions[i] = Part<Transform>("chest position " + i, root);
            game._steps[i] = new GameObject("step " + i);
            game._steps[i].transform.SetParent(root, false);
        }
        var chest = Part<ProgressivePickChest>("chest prefab");
        chest._randomViews = new GameObject[0];
        game._chestPrefab = chest;
        var prize = Part<ProgressivePickPrize>("prize prefab");
        foreach (ProgressivePick.PrizeType type in new[] { ProgressivePick.PrizeType.Coins, ProgressivePick.PrizeType.Skull })
        {
            prize._prizes.Add(new ProgressivePickPrize.PrizeEntry { _type = type, _prizeT = Part<Transform>(type.ToString(), prize.transform), _randomViews = new SpriteRenderer[0], _multipliers = new ProgressivePickPrize.MultiplierArtEntry[0] });
        }
        game._prizePrefab = prize;
        var stepVfx = Part<ProgressivePickStepVfx>("step vfx");
        stepVfx._t = stepVfx.transform;
        stepVfx._stepVfx = new GameObject[0];
        game._stepVfx = stepVfx;
        game._stepVfxRoot = Part<Transform>("step vfx root", root);
        game._livesViews = new Transform[0];
        game._multiplierViews = new Transform[0];
        game._uiToHide = new GameObject[0];
        return game;
    }

    // The pick-a-chest game: the whole round (prizes and the order they come out) is drawn when
    // the game wakes and its total reaches the bank at the start; each chest click reveals the next
    // prize, coins add to the game's balance, and a skull that takes the last life ends the game,
    // which then pays the total. The first pick never shows a skull.
    [Fact]
    public void PickGamePaysItsCoinsUntilASkullTakesTheLastLife()
    {
        Host.Reset();
        BonusScene();
        // One coin chest worth two bets among five skulls: the first pick must be the coins, the
        // second a skull.
        ProgressivePickGame game = Object.Instantiate(ProgressivePickPrefab("round\nc 2 1\ns 0 5\n", 6, 1));
        Host.Run(1f);
        Assert.Equal(2 * BET, Coins());
        Assert.Equal(6, game.Chests.Count);

        game.Chests[3].OnClickEvent();
        Host.Run(2f);
        Assert.Equal(2 * BET, game._totalCoinsCreditBalance.GetCredits());
        Assert.False(game._endingGame);

        game.Chests[0].OnClickEvent();
        Host.Run(6f);
        Assert.True(game == null);
        Assert.Equal(2 * BET, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(2 * BET, Coins());
    }

    // The pick game's prefab with the option that a count-up banner ends the game, and its normal
    // win banner (no intro and outro).
    static ProgressivePickGame CountUpBannerPickPrefab(string weights)
    {
        ProgressivePickGame game = ProgressivePickPrefab(weights, 6, 1);
        game._countUpBannerEndsGame = true;
        var skeleton = Part<Spine.Unity.SkeletonAnimation>("banner skeleton", game.transform);
        game._normalWinSpineBanner = Part<BonusGameSpineBanner>("normal win banner", game.transform);
        game._normalWinSpineBanner._skeleton = skeleton;
        game._normalWinSpineBanner._idleAnimName = "idle";
        game._normalWinSpineBanner._hideAnimName = "hide";
        return game;
    }

    // With the count-up banner option, the banner's close ends the game, also when no intro ran.
    [Fact]
    public void PickGamesCountUpBannerEndsTheGameWhenClosed()
    {
        Host.Reset();
        BonusScene();
        ProgressivePickGame game = Object.Instantiate(CountUpBannerPickPrefab("round\nc 2 1\ns 0 5\n"));
        Host.Run(1f);
        game.Chests[0].OnClickEvent();
        Host.Run(1f);
        game.Chests[1].OnClickEvent();
        Host.Run(3f);
        Assert.NotNull(game);
        game._normalWinSpineBanner.Close();
        Host.Run(2f);
        Assert.True(game == null);
        Assert.Equal(2 * BET, SlotMachine.instance._bonusGameWinnings);
    }

    // With the count-up banner option, a last round that ends without the jackpot banner ends the
    // game by itself.
    [Fact]
    public void PickGamesLastRoundWithoutAJackpotBannerEndsTheGame()
    {
        Host.Reset();
        BonusScene();
        ProgressivePickGame game = Object.Instantiate(CountUpBannerPickPrefab("round\npicks 1\nc 2 6\n"));
        Host.Run(1f);
        game.Chests[0].OnClickEvent();
        Host.Run(5f);
        Assert.True(game == null);
        Assert.Equal(2 * BET, SlotMachine.instance._bonusGameWinnings);
    }

    // A multiplier prize adds its coins, then multiplies the game's balance once they are in.
    [Fact]
    public void PickGamesMultiplierMultipliesTheBalance()
    {
        Host.Reset();
        BonusScene();
        ProgressivePickGame game = Object.Instantiate(ProgressivePickPrefab("round\nm 1 1 1 3 1\ns 0 5\n", 6, 1));
        Host.Run(1f);
        game.Chests[0].OnClickEvent();
        Host.Run(2f);
        Assert.Equal(3 * BET, game._totalCoinsCreditBalance.GetCredits());
    }

    // A reveal-all prize opens the round's coins not yet won and adds them to the game's balance;
    // the round's end shows what is left on the chests still closed.
    [Fact]
    public void PickGamesRevealAllOpensTheCoinsNotYetWon()
    {
        Host.Reset();
        BonusScene();
        // Four coin chests of two bets, a reveal-all and a skull: the draw gives two coins, then
        // the reveal-all.
        ProgressivePickGame game = Object.Instantiate(ProgressivePickPrefab("round\nc 2 4\nr 0 1\ns 0 1\n", 6, 1));
        Host.Run(1f);
        foreach (int chest in new[] { 1, 3, 5 })
        {
            game.Chests[chest].OnClickEvent();
            Host.Run(1.5f);
        }
        Assert.Equal(6, game.PrizeViews.Count);
        Assert.Equal(4 * 2 * BET, game._totalCoinsCreditBalance.GetCredits());
        Assert.Equal(4 * 2 * BET, (double)game._totalWinnings);
        Host.Run(5f);
        Assert.True(game == null);
    }

    // A spin that wins the bonus game: the machine's end-of-spin flow (SlotMachineFlow, with the
    // theme's MiniGameFlow step) opens the theme's bonus game, holds the machine in its bonus state
    // while the game plays and hands it back when the game closes.
    [Fact]
    public void WinningSpinOpensTheThemesBonusGameAndResumesWhenItCloses()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        model._themeConfig._genericMiniGamePrefab = ProgressivePickPrefab("round\nc 2 1\ns 0 5\n", 6, 1).gameObject;
        var flowGo = new GameObject("flow");
        flowGo.SetActive(false);
        SlotMachineFlow flow = flowGo.AddComponent<SlotMachineFlow>();
        var stepGo = new GameObject("bonus step");
        stepGo.transform.SetParent(flowGo.transform, false);
        MiniGameFlow step = stepGo.AddComponent<MiniGameFlow>();
        SetField(step, "_settings", new MiniGameFlow.Settings { _showPaylines = false });
        flowGo.SetActive(true);
        Host.Frame();
        Host.Frame();

        model._currentSpinResultSummary._minigamePlays = 1;
        bool done = false;
        flow.StartCoroutine(Run(flow.ReelsHaveStopped(), () => done = true));
        Host.Run(2f);
        var game = Object.FindObjectOfType<ProgressivePickGame>();
        Assert.NotNull(game);
        Assert.Equal(SlotMachine.State.MinigGame, SlotMachine.instance._state);
        Assert.Equal(2 * BET, Coins());

        game.Chests[0].OnClickEvent();
        Host.Run(1f);
        game.Chests[1].OnClickEvent();
        Host.Run(6f);
        Assert.True(done);
        Assert.True(game == null);
        Assert.Equal(SlotMachine.State.HandlingResults, SlotMachine.instance._state);
        Assert.Equal(2 * BET, SlotMachine.instance._bonusGameWinnings);

        // A spin with no bonus plays opens nothing.
        model._currentSpinResultSummary._minigamePlays = 0;
        done = false;
        flow.StartCoroutine(Run(flow.ReelsHaveStopped(), () => done = true));
        Host.Run(0.5f);
        Assert.True(done);
        Assert.Null(Object.FindObjectOfType<ProgressivePickGame>());
    }

    // The gameplay simulator (the debug tool that spins a machine many times) does not play a won
    // bonus game: the flow step credits what the theme's bonus game works out it would win, once a
    // play: the pick game draws a round as it would when shown, the wheel game lands on one of its
    // prizes (multiples of the bet) per play.
    [Fact]
    public void GameplaySimulatorCreditsTheBonusGamesWinWithoutShowingIt()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        SlotMachine.instance._gameplaySimulator = true;
        var trackerGo = new GameObject("DebugGameplayTracker");
        trackerGo.SetActive(false);
        DebugGameplayTracker.instance = trackerGo.AddComponent<DebugGameplayTracker>();
        var flowGo = new GameObject("flow");
        flowGo.SetActive(false);
        flowGo.AddComponent<SlotMachineFlow>();
        MiniGameFlow step = Part<MiniGameFlow>("bonus step", flowGo.transform);
        flowGo.SetActive(true);
        Host.Frame();
        Host.Frame();

        model._themeConfig._genericMiniGamePrefab = ProgressivePickPrefab("round\nc 2 1\ns 0 5\n", 6, 1).gameObject;
        model._currentSpinResultSummary._minigamePlays = 1;
        Assert.False(step.ShouldRun());
        Assert.Equal(2 * BET, Coins());
        Assert.Null(Object.FindObjectOfType<ProgressivePickGame>());

        BonusWheelGame wheel = Part<BonusWheelGame>("wheel bonus game");
        wheel._prizes = new double[] { 3 };
        model._themeConfig._genericMiniGamePrefab = wheel.gameObject;
        model._currentSpinResultSummary._minigamePlays = 2;
        Assert.False(step.ShouldRun());
        Assert.Equal((2 + 2 * 3) * BET, Coins());
        Assert.Equal((2 + 2 * 3) * BET, CreditBalance.instanceTotalCredits.GetCredits());
    }

    static System.Collections.IEnumerator Run(System.Collections.IEnumerator job, System.Action done)
    {
        yield return job;
        done();
    }

    // The prize wheel's prefab: slice texts and prize spots on the wheel, the flipper, the spin
    // button and the win dialog with its close button. The wheel speeds up over a second, turns at
    // least two full turns and eases into its slice over two seconds.
    static WheelSpinScreen WheelSpinPrefab(string weights, int slices)
    {
        WheelSpinScreen game = BonusGamePrefab<WheelSpinScreen>("Wheel Spin Screen");
        Transform root = game.transform;
        game._prizeWeights = new TextAsset(weights);
        game._numSlices = slices;
        game._textOrientation = WheelSpinScreen.TextOrientation.Horizontal;
        game._wheel = Part<Transform>("wheel", root);
        game._flipper = Part<Transform>("flipper", root);
        game._sliceTexts = new tk2dTextMesh[slices];
        game._prizeLocations = new Transform[slices];
        for (int i = 0; i < slices; i++)
        {
            game._sliceTexts[i] = Part<tk2dTextMesh>("slice text " + i, game._wheel);
            game._prizeLocations[i] = Part<Transform>("prize spot " + i, game._wheel);
        }
        game._coinSprite = Part<tk2dSprite>("coin sprite");
        game._cannonBallSprite = Part<tk2dSprite>("cannon ball sprite");
        game._spinButton = Part<tk2dButton>("spin", root);
        game._spinButtonArt = Part<tk2dSprite>("spin art", root);
        game._spinButtonText = Part<TextBoxProxy>("spin text", root);
        game._spinButtonFx = Part<ParticleSystem>("spin fx", root);
        game._winDialogRoot = Part<Transform>("win dialog", root);
        game._winDialog = game._winDialogRoot;
        game._winAmountText = Part<TextBoxProxy>("win amount", game._winDialogRoot);
        game._prizePosition = Part<Transform>("prize position", game._winDialogRoot);
        game._winDialogCloseButton = Part<tk2dButton>("close", game._winDialogRoot);
        game._sliceT = Part<Transform>("slice highlight", root);
        game._sliceSprite = Part<tk2dSprite>("slice sprite", game._sliceT);
        game._sliceGlowFx = Part<ParticleSystem>("glow", game._sliceT);
        game._sliceExplodeFx = Part<ParticleSystem>("explode", game._sliceT);
        game._accelerationCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        game._spinCurveEnd = new AnimationCurve(new Keyframe(0, 0, 2, 2), new Keyframe(1, 1, 0, 0));
        game._accelerationTime = 1;
        game._angularVelocityInputMiddle = 720;
        game._minAnglesToSpinMiddle = 720;
        game._timeToSpinEnd = 2;
        game._anglesToSpinEnd = 400;
        return game;
    }

    // The prize wheel: its slices are drawn from the weighted prize table at the start, a press of
    // the spin button turns the wheel onto a slice, and a coin slice pays that many bets. With the
    // win dialog the player reads the amount and closes it; without one the game ends by itself.
    [Fact]
    public void PrizeWheelPaysTheCoinSliceItLandsOn()
    {
        Host.Reset();
        BonusScene();
        foreach (bool winDialog in new[] { true, false })
        {
            WheelSpinScreen prefab = WheelSpinPrefab("3,1,coins", 12);
            prefab._useCustomWinDialog = winDialog;
            prefab._totalCoinsCreditBalance = TopBar()._creditBalance;
            WheelSpinScreen game = Object.Instantiate(prefab);
            Host.Run(1f);
            Assert.Equal((3 * BET).ToString("N0"), game._sliceTexts[5].text);
            double before = Coins();

            game.SpinButtonPressed();
            Host.Run(9f);
            if (winDialog)
            {
                Assert.True(game._winDialogRoot.gameObject.activeSelf);
                Assert.Equal((3 * BET).ToString("N0"), game._winAmountText.text);
                game.CloseButtonPressed();
                Host.Run(3f);
            }
            Assert.True(game == null);
            Assert.Equal(3 * BET, SlotMachine.instance._bonusGameWinnings);
            Assert.Equal(3 * BET, Coins() - before);
        }
    }

    // The bonus game chooser: a button per game; the chosen game opens over the chooser's hidden
    // panel and pays as it does alone, and the chooser closes once that game has closed.
    [Fact]
    public void ChooserOpensTheChosenGameAndClosesAfterIt()
    {
        Host.Reset();
        BonusScene();
        MiniGameSelector prefab = BonusGamePrefab<MiniGameSelector>("Mini Game Selector");
        prefab._mainPanel = new GameObject("panel");
        prefab._mainPanel.transform.SetParent(prefab.transform, false);
        var button = Part<MiniGameSelectorButton>("pick button", prefab._mainPanel.transform);
        button._gameName = "Chests";
        prefab._buttons = new List<MiniGameSelectorButton> { button };
        prefab._minigames = new List<MiniGameSelector.MinigameEntry>
        {
            new MiniGameSelector.MinigameEntry { _name = "Chests", _game = ProgressivePickPrefab("round\nc 2 1\ns 0 5\n", 6, 1).gameObject },
        };
        MiniGameSelector chooser = Object.Instantiate(prefab);
        Host.Run(1f);

        chooser._buttons[0].OnClickEvent();
        Host.Run(0.5f);
        Assert.False(chooser._mainPanel.activeSelf);
        var game = Object.FindObjectOfType<ProgressivePickGame>();
        Assert.Equal(2 * BET, Coins());
        // One game at a time.
        chooser._buttons[0].OnClickEvent();
        Assert.Single(Object.FindObjectsOfType<ProgressivePickGame>());

        game.Chests[0].OnClickEvent();
        Host.Run(1f);
        game.Chests[1].OnClickEvent();
        Host.Run(6f);
        Assert.True(game == null);
        Host.Run(2f);
        Assert.True(chooser == null);
        Assert.Equal(2 * BET, Coins());
    }

    // A coin balance inside a bonus game's prefab.
    internal static CreditBalance GameCoins(Transform root)
    {
        CreditBalance coins = Part<CreditBalance>("bonus coins", root);
        coins._type = CreditBalance.CreditBalanceType.Other;
        coins._coinTarget = coins.transform;
        return coins;
    }

    // The pachinko board's prefab: a bucket per multiplier of the bet, each with the trigger that
    // catches a ball, a floor trigger that catches a lost ball, and the ball.
    static PachinkoGame PachinkoPrefab(params float[] buckets)
    {
        PachinkoGame game = BonusGamePrefab<PachinkoGame>("Pachinko");
        Transform root = game.transform;
        game._totalCoinsCreditBalance = GameCoins(root);
        game._ballRoot = Part<Transform>("balls", root);
        game._ballsRemainingText = Part<TextBoxProxy>("balls left", root);
        game._pegs = new PachinkoPeg[0];
        game._buckets = new PachinkoBucket[buckets.Length];
        for (int i = 0; i < buckets.Length; i++)
        {
            PachinkoBucket bucket = Part<PachinkoBucket>("bucket " + i, root);
            bucket._coinValue = buckets[i];
            PachinkoTarget target = Part<PachinkoTarget>("catch", bucket.transform);
            target._giveCoins = true;
            target._bucket = bucket;
            target.gameObject.AddComponent<BoxCollider>();
            game._buckets[i] = bucket;
        }
        Part<PachinkoTarget>("floor", root).gameObject.AddComponent<BoxCollider>();
        PachinkoBall ball = Part<PachinkoBall>("ball");
        ball._t = ball.transform;
        ball._rb = ball.gameObject.AddComponent<Rigidbody>();
        Part<PachinkoBallCollider>("ball trigger", ball.transform)._ball = ball;
        game._ballPrefab = ball;
        game._ballInBucketParticlePrefab = Part<ParticleSystem>("ball in bucket fx").gameObject;
        return game;
    }

    // A tap on the board, as the touch screen reports it: released this frame.
    static void Tap()
    {
        Input.SetTouches(new Touch { position = new Vector2(Screen.width / 2f, Screen.height / 2f), phase = TouchPhase.Ended });
        Host.Frame();
        Input.SetTouches();
        Host.Run(0.5f);
    }

    // A ball of the board meets a trigger, as the physics engine reports it to the ball's trigger.
    static void Catch(PachinkoBall ball, Transform trigger)
    {
        ball.GetComponentInChildren<PachinkoBallCollider>().OnTriggerEnter(trigger.GetComponent<Collider>());
    }

    // Pachinko: each bucket pays its multiple of the bet (rounded to two places, at least one
    // coin); each tap drops one of the balls the game gave; a ball lost off the board is given
    // back; once the last ball is caught the game pays what its buckets caught. The balls' flight
    // is the physics engine's (none here): the test reports where each ball lands.
    [Fact]
    public void PachinkoPaysTheBucketsItsBallsLandIn()
    {
        Host.Reset();
        BonusScene();
        UiManager.instance._cameraUi = new GameObject("ui camera").AddComponent<Camera>();
        UiManager.instance._cameraUi.transform.position = new Vector3(512, 384, -1000);
        PachinkoGame prefab = PachinkoPrefab(0.5f, 3f);
        prefab._ballTotal = 2;
        PachinkoGame game = Object.Instantiate(prefab);
        Host.Run(3f);
        Assert.Equal(0.5 * BET, (double)game._buckets[0]._coinValueAfterMultiplier);
        Assert.Equal(3 * BET, (double)game._buckets[1]._coinValueAfterMultiplier);
        // The board's intro (PachinkoGameIntroOutro, over the theme's animated background) lets
        // the balls drop when it ends.
        game._allowDrop = true;

        Tap();
        Tap();
        Assert.Equal(0, game._ballsRemaining);
        var balls = new List<PachinkoBall>(game._balls);
        Assert.Equal(2, balls.Count);
        Catch(balls[0], game._buckets[1].transform.Find("catch"));
        Catch(balls[1], game.transform.Find("floor"));
        Host.Run(0.5f);
        Assert.Equal(1, game._ballsRemaining);

        Tap();
        var last = new List<PachinkoBall>(game._balls);
        Catch(last[0], game._buckets[0].transform.Find("catch"));
        Host.Run(3f);
        Assert.True(game == null);
        Assert.Equal(3.5 * BET, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(3.5 * BET, Coins());
    }

    // The roulette bonus's prefab: the wheel's slices (one tuning line each, round by round), the
    // player's ball and where it starts, the round and instruction texts and the reward screen.
    static RouletteBonus RoulettePrefab(string tuning, int rounds, int slices, Vector2 ballStart)
    {
        RouletteBonus game = BonusGamePrefab<RouletteBonus>("Roulette Bonus");
        Transform root = game.transform;
        game._totalCoinsCreditBalance = GameCoins(root);
        game._tmpTuning = new TextAsset(tuning);
        game._numBalls = 1;
        game._numRounds = rounds;
        game._numSlices = slices;
        game._textRadius = 4;
        game._ballRadius = 3;
        game._ballStartSpeed = 0.5f;
        game._ballStartMod = new[] { ballStart };
        game._ballStartVelocityMod = new[] { new Vector2(-ballStart.y, ballStart.x) };
        game._sliceRoot = Part<Transform>("slices", root);
        game._ballRoot = Part<Transform>("balls", root);
        game._roundText = Part<TextBoxProxy>("round", root);
        game._instructionText = Part<TextBoxProxy>("tap to drop", root);
        game._rewardScreen = new GameObject("reward screen");
        game._rewardScreen.transform.SetParent(root, false);
        game._rewardScreen.SetActive(false);
        game._rewardScreenWinnings = Part<TextBoxProxy>("reward", game._rewardScreen.transform);
        RouletteSlice slice = Part<RouletteSlice>("slice");
        slice._prizeText = Part<TextBoxProxy>("prize", slice.transform);
        slice._descriptionText = Part<TextBoxProxy>("description", slice.transform);
        game._slicePrefab = slice;
        RouletteBall ball = Part<RouletteBall>("ball");
        ball.gameObject.AddComponent<Rigidbody>();
        ball.gameObject.AddComponent<BoxCollider>();
        ball.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        ball._colors = new[] { Color.white };
        ball._playerTimeLimit = 2;
        ball._groundFriction = 0.2f;
        ball._collectEffect = new GameObject("collect");
        ball._collectEffect.transform.SetParent(ball.transform, false);
        game._ballPrefab = ball;
        return game;
    }

    // The player's ball comes to rest in the wheel's well, as the physics engine reports its
    // landing; resting, it stays where it dropped.
    static void Land(RouletteBonus game)
    {
        var ground = new GameObject("well") { tag = "Ground" };
        RouletteBall ball = game._ballRoot.GetComponentInChildren<RouletteBall>();
        ball.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = ground });
        Host.Run(2f);
    }

    // Roulette: each round the ball drops onto a slice of that round's wheel and wins its multiple
    // of the bonus base (1000); a "Progress" slice keeps the ball for the next round, any other
    // ends the game, which pays the rounds' sum. The ball's flight is the physics engine's: where
    // it drops is where it was launched from.
    [Fact]
    public void RoulettePaysEachRoundsSliceUntilTheBallFallsOnOneThatEndsIt()
    {
        Host.Reset();
        BonusScene();
        string tuning = string.Join("\n",
            "r1\ts0\t\t2\t1\tProgress", "r1\ts1\t\t1\t1\t", "r1\ts2\t\t1\t1\t", "r1\ts3\t\t1\t1\t",
            "r2\ts0\t\t5\t1\t", "r2\ts1\t\t1\t1\tProgress", "r2\ts2\t\t1\t1\t", "r2\ts3\t\t1\t1\t");
        // Launched at 45 degrees: the first quarter of the wheel, slice 0.
        RouletteBonus game = Object.Instantiate(RoulettePrefab(tuning, 2, 4, new Vector2(0.7071f, 0.7071f)));
        Host.Run(1f);
        Assert.Equal("Round 1", game._roundText.text);

        Land(game);
        Assert.Equal(2000, game._totalCoinsCreditBalance.GetCredits());
        Assert.Equal("Round 2", game._roundText.text);

        Host.Run(1f);
        Land(game);
        Assert.True(game._rewardScreen.activeSelf);
        Assert.Equal(7000.ToString("N0"), game._rewardScreenWinnings.text);
        Host.Run(6f);
        Assert.True(game == null);
        Assert.Equal(7000, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(7000, Coins());
    }

    // The survivors' wheel: its slices (one prize each), the survivors' portraits with their
    // arrows, the counters, and the spin: a second's speed-up to full speed, then an eased stop
    // over the last two slices.
    static SurvivorsBonusWheel SurvivorsWheelPrefab()
    {
        SurvivorsBonusWheel wheel = Part<SurvivorsBonusWheel>("Survivors Bonus Wheel");
        Transform root = wheel.transform;
        wheel._animator = wheel.gameObject.AddComponent<Animator>();
        wheel._spinRoot = Part<Rigidbody2D>("spin root", root);
        BonusWheelSlice slice = Part<BonusWheelSlice>("slice");
        slice._amountTextNormal = Part<TextBoxProxy>("amount", slice.transform);
        wheel._slicePrefab = slice;
        wheel._spinUpTime = new FloatRange(1, 1);
        wheel._speed = 720;
        wheel._minSpinTime = 1.5f;
        wheel._spinUp = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
        // Eased from full speed to a stop over a quarter second: 720 x 0.125 = 90 degrees, the two
        // slices of the spin-down offset.
        wheel._spinDown = new AnimationCurve(new Keyframe(0, 1, -4, -4), new Keyframe(0.25f, 0, -4, -4));
        wheel._spinDownOffset = 2;
        foreach (string text in new[] { "_txtWinningsCount", "_txtSpinsCount", "_txtBonusCount" })
        {
            SetField(wheel, text, Part<TextBoxProxy>(text, root));
        }
        var survivors = new Image[4];
        var arrows = new Image[4];
        for (int i = 0; i < 4; i++)
        {
            survivors[i] = Part<Image>("survivor " + i, root);
            arrows[i] = Part<Image>("arrow " + i, root);
        }
        SetField(wheel, "_imgSurvivors", survivors);
        SetField(wheel, "_imgArrows", arrows);
        return wheel;
    }

    // The survivors' bonus: when the spin that fills the bonus bar stops, the theme's wheel view
    // opens the wheel with three spins; each result is drawn and paid as the spin before it lands
    // (the bar's collected credits times the slice under each active survivor), the last spin
    // hides the wheel and the view lets the machine go on.
    [Fact]
    public void SurvivorsWheelPaysEachSpinTheSliceUnderThePlayersSurvivor()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        GameObject container = Part<Transform>("survivors mechanics").gameObject;
        CustomBonusPoints points = container.AddComponent<CustomBonusPoints>();
        container.AddComponent<SurvivorsBonusTrigger>()._cbp = points;
        SurvivorsBonusWheelMechanic mechanic = container.AddComponent<SurvivorsBonusWheelMechanic>();
        mechanic._slices = new SurvivorsBonusWheelMechanic.WheelSliceInfo[8];
        for (int i = 0; i < 8; i++)
        {
            mechanic._slices[i] = new SurvivorsBonusWheelMechanic.WheelSliceInfo { type = BonusWheelPrizeType.CoinValue, value = 2 };
        }
        LoadMechanics(model, container);
        // The machine's big-win tiers, which each wheel payout is checked against.
        var spinManagerGo = new GameObject("ReelSpinManager");
        spinManagerGo.SetActive(false);
        ReelSpinManager.instance = spinManagerGo.AddComponent<ReelSpinManager>();
        ReelSpinManager.instance._reelSpinList = spinManagerGo.AddComponent<ReelSpinList>();
        ReelSpinManager.instance._reelSpinList._bigWinAmount = 10;
        model._currentPaylineResults = new List<PaylineResult>();
        // The bar's credits, as the bonus points collected them over the spins.
        SurvivorsBonusTrigger.instance._cbp.GiveDebugCredits(1000);
        var triggerView = new GameObject("survivors trigger view");
        triggerView.SetActive(false);
        SurvivorsBonusTriggerView.instance = triggerView.AddComponent<SurvivorsBonusTriggerView>();

        var viewGo = new GameObject("survivors wheel view");
        viewGo.SetActive(false);
        SurvivorsBonusWheelMechanicView view = viewGo.AddComponent<SurvivorsBonusWheelMechanicView>();
        view._wheelPrefab = SurvivorsWheelPrefab();
        viewGo.SetActive(true);

        model._currentSpinResultSummary._minigamePlays = 1;
        Assert.True(view.ShouldRun());
        bool done = false;
        view.StartCoroutine(Run(view.RunView(), () => done = true));
        Host.Frame();
        var wheel = Object.FindObjectOfType<SurvivorsBonusWheel>();
        Assert.Equal(2000, Coins());
        Assert.Equal("3", wheel.transform.Find("_txtSpinsCount").GetComponent<TextBoxProxy>().text);

        var button = new GameObject("spin").AddComponent<Button>();
        var drawn = model.GetCustomMechanics<SurvivorsBonusWheelMechanic>();
        for (int spin = 1; spin <= 3; spin++)
        {
            // The wheel stops on the slice the spin's result was drawn for.
            int slice = drawn._currentDestination;
            wheel.Spin(button);
            Host.Run(8f);
            Assert.True(button.interactable);
            Assert.InRange(Mathf.DeltaAngle(wheel._spinRoot.rotation, -slice * 45f), -22.5f, 22.5f);
        }
        Assert.Equal(6000, Coins());
        Assert.Equal(6000.ToString("N0"), wheel.transform.Find("_txtWinningsCount").GetComponent<TextBoxProxy>().text);
        // The wheel's hide animation ends by calling DestroyAfterHide.
        wheel.DestroyAfterHide();
        Host.Frame();
        Host.Frame();
        Assert.True(done);
    }

    // The monkeys' pachinko prefab: two players' buckets, the spawn point, and the item prefabs
    // the waves drop (each with its points).
    static SuperMonkeyPachinko MonkeyPachinkoPrefab(params SuperMonkeyPachinko.ItemWave[] waves)
    {
        SuperMonkeyPachinko game = BonusGamePrefab<SuperMonkeyPachinko>("Super Monkey Pachinko");
        Transform root = game.transform;
        game._gameCamera = Part<Camera>("camera", root);
        game._playerIndicator = Part<Transform>("you", root);
        game._spawn = Part<Transform>("spawn", root);
        game._collectVfx = new GameObject("collect fx");
        game._collectVfx.transform.SetParent(root, false);
        game._timerText = Part<TextBoxProxy>("timer", root);
        game._tapText = Part<TextBoxProxy>("tap", root);
        game._countdown = new GameObject[0];
        game._players = new SuperMonkeyPachinkoPlayer[2];
        for (int i = 0; i < 2; i++)
        {
            SuperMonkeyPachinkoPlayer player = Part<SuperMonkeyPachinkoPlayer>("bucket " + i, root);
            player._bonus = game;
            player._pointsText = Part<TextBoxProxy>("points", player.transform);
            player._monkey = Part<Image>("monkey", player.transform);
            player._bucket = Part<SpriteRenderer>("bucket", player.transform);
            player.gameObject.AddComponent<BoxCollider2D>();
            game._players[i] = player;
        }
        foreach (string sounds in new[] { "_hitsSounds", "_bucketCollects", "_bucketBombs", "_bucketRevives", "_onTapSounds" })
        {
            SetField(game, sounds, new FCSoundClip[0]);
        }
        game._waves = waves;
        return game;
    }

    static SuperMonkeyPachinko.ItemWave Wave(SuperMonkeyPachinkoItem.Type type, int points, int count, int next)
    {
        SuperMonkeyPachinkoItem item = Part<SuperMonkeyPachinkoItem>(type.ToString());
        item._type = type;
        item.gameObject.AddComponent<Rigidbody2D>();
        return new SuperMonkeyPachinko.ItemWave
        {
            _numStartingObjs = new Vector2(count, count),
            _spawnIntervalRange = new Vector2(0.5f, 0.5f),
            _duration = 1,
            _waitForItems = true,
            _nextWaveId = next,
            _items = new[] { new SuperMonkeyPachinko.SpawnItem { _item = item, _weight = 1, _points = points } },
        };
    }

    // An item of the board falls into a bucket, as the physics engine reports it to the item.
    static void Drop(SuperMonkeyPachinkoItem item, SuperMonkeyPachinkoPlayer bucket)
    {
        item.gameObject.SendMessage("OnTriggerEnter2D", bucket.GetComponent<Collider2D>());
        Host.Frame();
    }

    // The monkeys' pachinko: waves of items fall; whatever an active player's bucket catches scores
    // its points for every player still in; a bomb knocks the catching player out, and when no
    // player is left in the game pays the local player's points times 100. The items' fall is the
    // physics engine's: the test reports which bucket each lands in.
    [Fact]
    public void MonkeyPachinkoPaysThePointsCaughtUntilBombsKnockEveryoneOut()
    {
        Host.Reset();
        BonusScene();
        SuperMonkeyPachinko game = Object.Instantiate(MonkeyPachinkoPrefab(
            Wave(SuperMonkeyPachinkoItem.Type.Banana, 5, 2, 1),
            Wave(SuperMonkeyPachinkoItem.Type.Bomb, 0, 2, -1)));
        Host.Run(2f);
        var bananas = Object.FindObjectsOfType<SuperMonkeyPachinkoItem>();
        Assert.Equal(2, bananas.Length);
        Drop(bananas[0], game._players[0]);
        Drop(bananas[1], game._players[1]);
        Assert.Equal(10, game._players[0]._points);
        Assert.Equal(10, game._players[1]._points);

        Host.Run(2f);
        var bombs = Object.FindObjectsOfType<SuperMonkeyPachinkoItem>();
        Assert.Equal(SuperMonkeyPachinkoItem.Type.Bomb, bombs[0]._type);
        Drop(bombs[0], game._players[1]);
        Assert.False(game._players[1]._active);
        Drop(bombs[1], game._players[0]);
        Host.Run(4f);
        Assert.True(game == null);
        Assert.Equal(10 * 100, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(10 * 100, Coins());
    }

    // The last wave of the chain (no next wave) ends the game too, with the players still in.
    [Fact]
    public void MonkeyPachinkoPaysThePointsCaughtWhenTheLastWaveEnds()
    {
        Host.Reset();
        BonusScene();
        SuperMonkeyPachinko game = Object.Instantiate(MonkeyPachinkoPrefab(Wave(SuperMonkeyPachinkoItem.Type.Banana, 5, 2, -1)));
        Host.Run(2f);
        var bananas = Object.FindObjectsOfType<SuperMonkeyPachinkoItem>();
        Drop(bananas[0], game._players[0]);
        Drop(bananas[1], game._players[1]);
        Host.Run(4f);
        Assert.True(game == null);
        Assert.Equal(10 * 100, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(10 * 100, Coins());
    }

    // A prefab component as the editor saves it: every view it names (objects, transforms, texts,
    // sprites, images, effects) is a child of its own, and its lists and sound settings are
    // empty rather than missing. Game components it names are left to the caller.
    internal static T Filled<T>(T part) where T : Component
    {
        Fill(part, part.transform);
        return part;
    }

    internal static void Fill(object part, Transform root)
    {
        for (System.Type type = part.GetType(); type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
        {
            foreach (var field in type.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
            {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                object value = field.GetValue(part);
                System.Type t = field.FieldType;
                if (serialized && value != null && t.IsClass && t.IsSerializable && t.Namespace == null && !typeof(Object).IsAssignableFrom(t))
                {
                    Fill(value, root);
                }
                if (!serialized || value != null)
                {
                    continue;
                }
                if (t == typeof(GameObject))
                {
                    field.SetValue(part, Part<Transform>(field.Name, root).gameObject);
                }
                else if (t == typeof(Transform))
                {
                    field.SetValue(part, Part<Transform>(field.Name, root));
                }
                else if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t.Namespace != null || t == typeof(TextBoxProxy)))
                {
                    field.SetValue(part, Part<Transform>(field.Name, root).gameObject.AddComponent(t));
                }
                else if (t.IsArray)
                {
                    field.SetValue(part, System.Array.CreateInstance(t.GetElementType(), 0));
                }
                else if (t == typeof(FCSoundClip) || t == typeof(FCMusicClip) || t == typeof(string))
                {
                    field.SetValue(part, t == typeof(string) ? "" : System.Activator.CreateInstance(t));
                }
            }
        }
    }

    // The lights' bonus prize selection window: a prize view per position on the ring, the
    // selection ray, the balance the won prizes fly into, the intro, spin and end texts.
    static LightsWheelSelection LightsWheelPrefab(string weights, int positions)
    {
        LightsWheelSelection window = Filled(Part<LightsWheelSelection>("Lights Wheel Selection"));
        Transform root = window.transform;
        window._weights = new TextAsset(weights);
        CreditBalance winnings = GameCoins(root);
        SetField(window, "_winnings", winnings);
        window._selectionRayParticle = Filled(Part<SelectionRayParticles>("selection ray"));
        window._selectionPrizePositions = new Transform[positions];
        for (int i = 0; i < positions; i++)
        {
            window._selectionPrizePositions[i] = Part<Transform>("position " + i, root);
        }
        foreach (string prize in new[] { "high", "medium", "low", "pink" })
        {
            SetField(window, "_" + prize + "PrizePrefab", Filled(Part<LightsSelectionPrize>(prize + " prize")));
        }
        return window;
    }

    // The lights' bonus prize selection: the free-spins start screen opens it when a spin wins the
    // feature; the scatter count gives the number of selections, each selection lights around the
    // ring of prizes and stops on a prize drawn from the weights (scaled from the theme's base bet
    // to the player's bet), the prizes add up in the window's balance, and the total is reported to
    // the start screen as soon as the window starts.
    [Fact]
    public void LightsSelectionCollectsEachDrawnPrize()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        model._themeConfig._usePaytableBet = true;
        model._themeConfig._paytableBet = 50;
        model._numFreeSpins = 7;
        model._currentSpinResultSummary._freeSpinsPaylines.Add(new PaylineResult(model, PaylineResultMatchType.Scatter, SymbolValue.Hi_Scatter, 3, false));
        AudioPlayer.instance._globalVo = Filled(Part<AudioVoPack>("vo", AudioPlayer.instance.transform));
        var reelsGo = new GameObject("reels");
        reelsGo.SetActive(false);
        ReelManagerView.instance = reelsGo.AddComponent<ReelManagerView>();
        SetField(ReelManagerView.instance, "_reelsRoot", Part<Transform>("reels root", reelsGo.transform));
        var machineUiGo = new GameObject("machine ui");
        machineUiGo.SetActive(false);
        SlotMachine.instance._uiManagerSlotMachine = machineUiGo.AddComponent<UiManagerSlotMachine>();

        // Three scatters give two selections; only the first prize (25 at the base bet of 50) has
        // weight.
        LightsWheelSelection window = Object.Instantiate(LightsWheelPrefab("25,50,75,100\n1,0,0,0\nhigh,medium,low,pink\n1,1,1,2\n", 4));
        double reported = -1;
        window.OnSpinResultsCalculated += total => reported = total;
        window.Show();
        Host.Frame();
        Assert.Equal(2 * 50, reported);

        Host.RunUntil(() => !window.gameObject.activeSelf, 120f);
        Assert.False(window.gameObject.activeSelf);
        Assert.Equal(2 * 50, ((CreditBalance)typeof(LightsWheelSelection).GetField("_winnings", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(window)).GetCredits());
    }

    // A prize of the pinball table: tagged as one, with what it pays.
    static PinballPrize TablePrize(Transform table, TreasurePrizeType type, float value)
    {
        PinballPrize prize = Part<PinballPrize>(type.ToString(), table);
        prize._prizeType = type;
        prize._value = value;
        prize.gameObject.AddComponent<CustomTag>()._tag = PinballGame.TAG_PRIZE;
        prize.gameObject.AddComponent<BoxCollider>();
        return prize;
    }

    // Pinball: the theme's pinball environment takes the machine's reels into its table and the
    // game puts a ball on the plunger; each prize the ball hits pays: coins (multiples of the
    // bet) into the game's balance, free spins and multipliers into its result. When the ball
    // drains, the machine gets the base free spins plus the won ones times the multiplier, the
    // results show, and closing them pays the coins. The ball's flight is the physics engine's:
    // the test reports what it hits and where it falls.
    [Fact]
    public void PinballPaysItsCoinsAndGivesItsFreeSpinsWhenTheBallDrains()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        SlotMachine.instance._reelsHolder = new GameObject("reels holder").transform;
        PinballObjects table = Filled(Part<PinballObjects>("table"));
        table._plunger = Part<PinballPlunger>("plunger", table.transform);
        table._trigger = Part<PinballPlungerTrigger>("plunger trigger", table.transform);
        table._groups = new List<PinballObjects.PrizeGroup>();
        TablePrize(table.transform, TreasurePrizeType.CoinVariableAmount, 2);
        TablePrize(table.transform, TreasurePrizeType.FreeSpins, 3);
        TablePrize(table.transform, TreasurePrizeType.Multiplier, 1);
        PinballEnvironment environment = Filled(Part<PinballEnvironment>("pinball environment"));
        SetField(environment, "_pinballPrefab", table.transform);
        SetField(environment, "_cam", Filled(Part<PinballCameraController>("cameras", environment.transform)));
        Object.Instantiate(environment);

        PinballGame prefab = BonusGamePrefab<PinballGame>("Pinball");
        PinballBall ball = Part<PinballBall>("ball");
        ball.gameObject.AddComponent<Rigidbody>();
        SetField(prefab, "_ballPrefab", ball.transform);
        PinballUI ui = Filled(Part<PinballUI>("pinball ui"));
        ui._creditBalance = GameCoins(ui.transform);
        SetField(prefab, "_uiPrefab", ui);
        SetField(prefab, "_resultsUiPrefab", Filled(Part<PinballResultsUI>("results")));
        SetField(prefab, "_scorePrefab", Filled(Part<ScoreAnimator>("score")));
        prefab._power = new FloatRange(1, 10);
        PinballGame game = Object.Instantiate(prefab);
        Host.Run(2f);

        PinballBall played = Object.FindObjectOfType<PinballBall>();
        foreach (PinballPrize prize in Object.FindObjectsOfType<PinballPrize>())
        {
            played.gameObject.SendMessage("OnTriggerEnter", prize.GetComponent<Collider>());
        }
        Assert.Equal(2 * BET, game._totalCoinsCreditBalance.GetCredits());
        played.transform.position = new Vector3(0, -30, 0);
        Host.Run(4f);
        Assert.Equal(game._baseFreeSpinsAmount + 3 * 2, model._numFreeSpins);

        game.GetComponentInChildren<PinballResultsUI>().transform.Find("_closeButton").GetComponent<Button>().onClick.Invoke();
        Host.Run(3f);
        Assert.True(game == null);
        Assert.Equal(2 * BET, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(2 * BET, Coins());
    }

    // The monkeys' peg board bonus prefab: its tuning (one round, on board 2), four boards (board
    // 2 holding one peg worth team and individual points), two balls with their cannons (the first
    // is the player's when no trigger view picks one), the texts and the end screen.
    static SuperMonkeyBonus MonkeyBonusPrefab(float teamPoints, float individualPoints)
    {
        SuperMonkeyBonus game = Filled(BonusGamePrefab<SuperMonkeyBonus>("Super Monkey Bonus"));
        Transform root = game.transform;
        game._tuning = ScriptableObject.CreateInstance<SuperMonkeyBallTuning>();
        game._tuning._numRounds = 1;
        game._tuning._pegTeamMod = 1;
        game._tuning._pegIndividualMod = 1;
        game._tuning._roundInfo = new[] { new SuperMonkeyBonusPeg.RoundInfo { _boardIndex = 2, _pegTeamMod = 1, _pegIndividualMod = 1 } };
        Part<TMPro.TextMeshProUGUI>("label", game._debugButton.transform);
        for (int i = 0; i < 4; i++)
        {
            Part<Transform>("board " + i, game._boardRoot);
        }
        SuperMonkeyBonusPeg peg = Filled(Part<SuperMonkeyBonusPeg>("peg", game._boardRoot.GetChild(2)));
        peg.gameObject.AddComponent<BoxCollider2D>();
        SuperMonkeyBonusPegConfig config = peg.gameObject.AddComponent<SuperMonkeyBonusPegConfig>();
        config._numHits = new[] { 1 };
        config._onHitTeamPoints = teamPoints;
        config._onHitIndiviualPoints = individualPoints;
        SetField(peg, "_baseConfig", config);
        SetField(peg, "_baseView", Filled(peg.gameObject.AddComponent<SuperMonkeyBonusPegView>()));
        game._balls = new SuperMonkeyBonusBall[2];
        for (int i = 0; i < 2; i++)
        {
            SuperMonkeyBonusBall ball = Filled(Part<SuperMonkeyBonusBall>("ball " + i, root));
            ball.gameObject.AddComponent<Rigidbody2D>();
            ball.gameObject.AddComponent<BoxCollider2D>();
            ball._despawnY = -10;
            game._balls[i] = ball;
        }
        game._endScreen = Filled(Part<SuperMonkeyBonusEndScreen>("end screen", root));
        game._endScreen.gameObject.SetActive(false);
        return game;
    }

    // The monkeys' peg board: after the round starts each ball is fired from its cannon (the
    // player's after five seconds unless tapped); a peg a ball hits adds its team points to the
    // team multiplier and its individual points to that ball; a ball that falls off the board is
    // out, and with every ball out the end screen shows; its click pays the player's ball
    // multiplier times the team multiplier times the credits the theme's bonus bar collected. The
    // balls' flight is the physics engine's: the test reports the peg hit and the falls.
    [Fact]
    public void MonkeyPegBoardPaysThePlayersMultiplierTimesTheTeams()
    {
        Host.Reset();
        SlotMachineModel model = BonusScene();
        // The theme's bonus bar, holding the credits the bonus points collected over the spins.
        GameObject container = Part<Transform>("monkey mechanics").gameObject;
        container.AddComponent<CustomBonusPoints>();
        LoadMechanics(model, container);
        model.GetCustomMechanics<CustomBonusPoints>().GiveDebugCredits(500);
        SuperMonkeyBonus game = Object.Instantiate(MonkeyBonusPrefab(1, 2));
        Host.Run(9f);
        SuperMonkeyBonusBall player = game._balls[0];
        Assert.True(player._isPlayer);
        Assert.True(player._isAlive);

        SuperMonkeyBonusPeg peg = Object.FindObjectOfType<SuperMonkeyBonusPeg>();
        peg.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = player.gameObject });
        Assert.Equal(2, player.GetMultiplier());
        Assert.Equal("2.0", game._teamMultiplierText.text);

        foreach (SuperMonkeyBonusBall ball in game._balls)
        {
            ball.GetComponent<Rigidbody2D>().position = new Vector2(0, -20);
        }
        Host.Run(1f);
        Assert.True(game._endScreen.gameObject.activeSelf);

        game.EndScreenClicked();
        Host.Run(3f);
        Assert.True(game == null);
        Assert.Equal(2 * 2 * 500, SlotMachine.instance._bonusGameWinnings);
        Assert.Equal(2 * 2 * 500, Coins());
    }
}
