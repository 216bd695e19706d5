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
        Core.ClearRaw();
    }

    // The machine scene a bonus game opens over: the classic theme in its machine, the player's
    // saved coins, and the scene's managers the bonus game calls (windows, UI, music, audio, coin
    // spews, quests, big-win banner, the coin balance view).
    static SlotMachineModel BonusScene()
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
        audio._globalAudio._goodPickSounds = new FCSoundClip[0];
        audio._globalAudio._badPickSounds = new FCSoundClip[0];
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

    static T Part<T>(string name, Transform parent = null) where T : Component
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
    static T BonusGamePrefab<T>(string name) where T : MiniGameBase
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
}
