using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestScene;

// The reels' mechanics (F to S): each one is a component of the theme prefab's mechanics container,
// loaded into the classic theme's model as SlotMachineModel.LoadSlotMachine loads it, and a spin is
// processed as the model processes one (the final board generated at given reel stops, its results
// and summary, the end of the spin). The stops' boards are the classic base strips read downwards
// from the stop (Resources/tuning - classic.txt).
public class MechanicsBTests : IDisposable
{
    // A named reel set the classic tuning lacks, for the mechanics that switch to one.
    const string SPECIAL_REEL = "\n[special_reel]\n"
        + "Low1\tLow2\tLow3\tLow4\tMid1\tMid2\n"
        + "Low1\tLow2\tLow3\tLow4\tMid1\tMid2\n"
        + "Low1\tLow2\tLow3\tLow4\tMid1\tMid2\n"
        + "Mid3\tLow1\tLow2\tLow3\tLow4\tMid1\n"
        + "Low1\tLow2\tLow3\tLow4\tMid1\tMid2\n";

    SlotMachineModel _model;
    GameObject _prefab;
    // What a test makes the reels land besides the stops (a reel full of one symbol the strips
    // don't hold), applied before the mechanics see the board.
    Action<SymbolSpriteData[][]> _landing;

    // The static state the mechanics and these tests change, put back; and a frame of the Brain
    // passes (Brain.Update resets DataPersister's count of the callbacks registered in one frame,
    // which each model adds to).
    public void Dispose()
    {
        if (_model != null)
        {
            if (_model._customMechanics != null)
            {
                _model.CustomMechanicsUnload();
            }
            DataPersister.instance.Update();
        }
        ServerSpinsManager._useServerSpinsOverride = true;
        SonicTuning.instance = null;
        ReelSpinManager.instance = null;
        ReelManagerView.instance = null;
        GameSettings.instance = null;
        TuningDataManager.instance = null;
        TuningDataManager._data = null;
        ServerTimeManager.instance = null;
    }

    SlotMachineModel Machine(string extraTuning = null)
    {
        if (extraTuning != null)
        {
            Host.RegisterResource("tuning - classic", new TextAsset(Resources.Load<TextAsset>("tuning - classic").text + extraTuning));
        }
        // The reels land where the game's own random source stops them, not where a server's spin
        // list says.
        ServerSpinsManager._useServerSpinsOverride = false;
        if (DataPersister.instance != null)
        {
            DataPersister.instance.Update();
        }
        SlotMachineModel model = LoadClassicTheme();
        _model = model;
        model._brain._rnd = new UnityRandom(1);
        model._brain._secureRnd = new UnityRandom(2);
        model._brain._pd = new PersistedData();
        // A spin's final board also fills one symbol under each reel, as the themes' reels hold;
        // the reels are set up again with the random source the game's Brain has by then.
        foreach (ReelsConfig.Reel reel in model._reelsConfig._Reels)
        {
            SetField(reel, "_extraSymbolsBot", 1);
        }
        model._symbolCollectionManagerModel.LoadSymbols(model._themeConfig.GetSymbols(false));
        model._symbolCollectionManagerModel.InitReels();
        model._symbolCollectionManagerModel.OnAfterBoardGeneration += (spinType, board, phase) =>
        {
            if (_landing != null)
            {
                _landing(board);
            }
        };
        _prefab = new GameObject("mechanics");
        return model;
    }

    T Add<T>(Action<T> setup) where T : CustomMechanics
    {
        T mechanic = _prefab.AddComponent<T>();
        setup(mechanic);
        return mechanic;
    }

    T Load<T>(Action<T> setup) where T : CustomMechanics
    {
        Add(setup);
        LoadMechanics(_model, _prefab);
        return _model.GetCustomMechanics<T>();
    }

    // The model's part of a spin: the final board at the stops (none: where the reels' random
    // positions stop), its payline results and summary, the end of the spin.
    SpinResultSummary Spin(params int[] stops)
    {
        Action<List<int>, BoardGenerationPhase> at = (overrides, phase) =>
        {
            for (int i = 0; i < stops.Length; i++)
            {
                overrides[i] = stops[i];
            }
        };
        SymbolCollectionManagerModel scmm = _model._symbolCollectionManagerModel;
        scmm.OnBeforeBoardGeneration += at;
        _model.GenerateFinalBoard();
        scmm.OnBeforeBoardGeneration -= at;
        _model._currentPaylineResults = _model.GetSpinResults(scmm._finalBoard);
        SpinResultSummary summary = _model.GetSpinResultSummary(_model._spinType, _model._currentPaylineResults, scmm._finalBoard);
        _model.RunOnEndOfSpin();
        return summary;
    }

    SymbolSpriteData[][] Board
    {
        get { return _model._symbolCollectionManagerModel._finalBoard; }
    }

    static void Fill(SymbolSpriteData[] reel, SymbolValue value)
    {
        for (int i = 0; i < reel.Length; i++)
        {
            reel[i] = new SymbolSpriteData(value);
        }
    }

    static SymbolValue[] Values(SymbolSpriteData[] reel)
    {
        return reel.Select(s => s._symbolValue).ToArray();
    }

    static int Count(SymbolSpriteData[][] board, SymbolValue value)
    {
        return board.Sum(reel => reel.Count(s => s._symbolValue == value));
    }

    // A condition block of a prefab: with no conditions it passes, negated it fails.
    static ReelSpinConditionBlock Condition(bool passes)
    {
        var go = new GameObject("condition");
        go.SetActive(false);
        ReelSpinConditionBlock block = go.AddComponent<ReelSpinConditionBlock>();
        block._conditions = new ReelSpinConditionBlock.ReelSpinCondition[0];
        block._negate = !passes;
        return block;
    }

    static void ReelSpinManagerOfTheScene()
    {
        var go = new GameObject("ReelSpinManager");
        go.SetActive(false);
        ReelSpinManager.instance = go.AddComponent<ReelSpinManager>();
    }

    // CustomFullReelSymbolFreeSpins: reels entirely of its symbol (here the scatter) award its free
    // spins and pay by the number of full reels; scatters that don't fill reels pay and award
    // nothing.
    [Fact]
    public void FullReelsOfTheSymbolAwardTheFreeSpinsAndLooseScattersNothing()
    {
        Host.Reset();
        Machine();
        Load<CustomFullReelSymbolFreeSpins>(m =>
        {
            m._symbol = SymbolValue.Hi_Scatter;
            m._numReelsRequired = 3;
            m._freeSpinAmount = 8;
            m._payoutOn3x = 60;
        });

        // Three scatters on three reels, and the Low3 line (10 line bets).
        SpinResultSummary loose = Spin(16, 7, 17, 9, 4);
        Assert.Equal(3, Count(Board, SymbolValue.Hi_Scatter));
        Assert.Equal(0, loose._freeSpins);
        Assert.Equal(10.0 / 20 * BET, loose._totalPayout, 6);

        _landing = board =>
        {
            for (int reel = 0; reel < 3; reel++)
            {
                Fill(board[reel], SymbolValue.Hi_Scatter);
            }
        };
        SpinResultSummary full = Spin(2, 14, 13, 24, 6);
        Assert.Equal(8, full._freeSpins);
        PaylineResult scatter = _model._currentPaylineResults.Single(r => r._symbol == SymbolValue.Hi_Scatter);
        Assert.Equal(60.0 / 20, scatter._payOut, 6);
        Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2, 2, 2 }, scatter._reelPositions);
    }

    // CustomGameTypeWeights picks the spin's game type from the weights of the reel set in use, and
    // CustomOrderedReelWeightChanger gives each reel the weight set that game type draws, which
    // decides where the reels stop; a reel set with no game types turns the weights off.
    [Fact]
    public void GameTypeOfTheReelSetChoosesTheWeightsTheReelsStopBy()
    {
        Host.Reset();
        Machine();
        Add<CustomGameTypeWeights>(m =>
        {
            m._usedReelTypes = new[] { SlotMachineSpinResolverModel.NamedReelsType.base_reel };
            m._gameTypeWeights = "0\n5";
        });
        string stopAt2 = string.Join(",", Enumerable.Range(0, 25).Select(i => i == 2 ? "1000" : "0"));
        var changer = Load<CustomOrderedReelWeightChanger>(m =>
        {
            m.executionOrder = 1;
            m._weightTypePerGameType = "1\t0\n0\t1";
            m._weightTypePerReel = "0\t0\t0\t0\t0\n1\t1\t1\t1\t1";
            m._weightSets = string.Join(",", Enumerable.Repeat("1000", 25)) + "\n" + stopAt2;
        });
        var gameTypes = _model.GetCustomMechanics<CustomGameTypeWeights>();

        for (int spin = 0; spin < 3; spin++)
        {
            Spin();
            Assert.Equal(1, gameTypes.GameType);
            Assert.Equal(new[] { 2, 2, 2, 2, 2 }, _model._symbolCollectionManagerModel._lastFinalBoardPositions.Take(5));
        }

        // The free spins' reels have no game types.
        _model._numFreeSpins = 5;
        _model.EnableFreeSpinMode(true);
        _model.PayCreditsToSpin();
        Spin();
        Assert.Equal(-1, gameTypes.GameType);
        OrderedReels freeReels = _model._symbolCollectionManagerModel.GetReelsConfig();
        Assert.Equal(SlotMachineSpinResolverModel.NamedReelsType.free_reel, freeReels._reelName);
        Assert.All(freeReels._useWeights, useWeights => Assert.False(useWeights));
    }

    // CustomInstaPayRespins: a reel full of its symbol starts the respins; each round adds the
    // number of symbols its weights draw, the cells left over may hold jackpots, which pay their
    // base times the bet, and the board ends as the symbols and blanks. Two of the symbol start
    // nothing.
    [Fact]
    public void FullReelStartsInstaPayRespinsWhoseJackpotsPayTheirBase()
    {
        Host.Reset();
        Machine();
        UnityEngine.Random.InitState(7);
        var instaPay = Load<CustomInstaPayRespins>(m =>
        {
            m._symbol = SymbolValue.Mid3;
            m.FULL_REEL_INDEX = 0;
            // From 5 symbols a round makes 7, from 7 it adds none.
            m._respinData = "1\n1\n0\t0\t0\t0\t1\n1\n0\t0\t0\t0\t1";
            m._jackpotBase = "500,100,20";
            m._jackpotData = "0\t1\n0\t1\n1\t1\n12\t1";
        });

        // Reel 0 full of Mid3, and two more on reels 2 and 4.
        _landing = board => Fill(board[0], SymbolValue.Mid3);
        SpinResultSummary summary = Spin(2, 14, 13, 24, 6);
        Assert.Equal(2, instaPay._respinResults[0]);
        Assert.Equal(instaPay._jackpotResults.Count, instaPay._respinResults.Count);
        Assert.Equal(7, Count(Board, SymbolValue.Mid3));
        Assert.Equal(8, Count(Board, SymbolValue.None));
        int jackpots = instaPay._jackpotResults.Sum(round => round.Count);
        Assert.True(jackpots > 0);
        Assert.All(instaPay._jackpotResults.SelectMany(round => round), type => Assert.Equal(CustomInstaPayRespins.InstaPayJackpotTypes.Mini, type));
        double lines = _model._currentPaylineResults.Sum(r => r._payOut) * BET;
        Assert.Equal(lines + jackpots * 20 * BET, summary._totalPayout, 6);

        _landing = board => board[0][1] = new SymbolSpriteData(SymbolValue.Low1);
        Spin(2, 14, 13, 24, 6);
        Assert.Empty(instaPay._respinResults);
        Assert.Equal(0, Count(Board, SymbolValue.None));
    }

    // CustomLockedReelSymbolSwap (with CustomSonicSpins, whose tuning it reads): a swap symbol on a
    // reel that the tuning's chance picks turns the reel into the swap-to symbol, awards a respin
    // and locks the reel at the end of the spin; the locked reel stays so on the respin, and a
    // respin that locks no new reel unlocks them all.
    [Fact]
    public void SwapSymbolTurnsItsReelWildAndLocksItForTheRespin()
    {
        Host.Reset();
        Machine();
        var tuning = ScriptableObject.CreateInstance<SonicTuning>();
        tuning._animalSymbols = new SymbolValue[0];
        tuning._firstWildStackChance = new[] { 0f, 1f, 0f, 0f, 0f };
        tuning._secondWildStackChance = new[] { 0f, 0f, 0f, 0f, 0f };
        tuning._noRespinsOnWildStack = false;
        Add<CustomSonicSpins>(m => m._tuning = tuning);
        var swap = Load<CustomLockedReelSymbolSwap>(m =>
        {
            m._symbolsToSwap = new[] { SymbolValue.Mid2 };
            m._symbolToSwapTo = SymbolValue.Hi_Wild;
        });
        SymbolCollectionManagerModel scmm = _model._symbolCollectionManagerModel;

        // No win; reel 1 holds a Mid2.
        SpinResultSummary stacked = Spin(22, 16, 23, 21, 8);
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Values(Board[1]));
        Assert.Equal(1, stacked.GetMechanicData<int>(CustomLockedReelSymbolSwap.MECHANIC_DATA_KEY));
        Assert.Equal(1, stacked._specialSpins);
        Assert.Equal(new[] { false, true, false, false, false }, scmm._lockedReels);

        SpinResultSummary respin = Spin(2, 14, 13, 24, 6);
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Values(Board[1]));
        Assert.Equal(0, respin._specialSpins);
        Assert.True(swap._doneRespinning);
        Assert.DoesNotContain(true, scmm._lockedReels);
    }

    // CustomMulitpliers: an entry multiplies the wins of its symbol before each payline's best
    // result is chosen; an entry for the free spins leaves a paid spin's wins alone.
    [Fact]
    public void MultiplierEntryMultipliesItsSymbolsWinsInItsSpinMode()
    {
        Host.Reset();
        Machine();
        var multipliers = Load<CustomMulitpliers>(m => m._symbols.Add(new CustomMulitpliers.SymbolEntry { _symbol = SymbolValue.Low3, _payoutMultiplier = 3 }));

        // Three Low3 on the middle line: 10 line bets.
        SpinResultSummary multiplied = Spin(2, 14, 13, 24, 6);
        Assert.Equal(3 * 10.0 / 20 * BET, multiplied._totalPayout, 6);
        Assert.Equal(3, _model._currentPaylineResults.Single()._multiplier);

        multipliers._symbols[0]._spinMode = CustomMulitpliers.SpinMode.FreeSpins;
        SpinResultSummary paid = Spin(2, 14, 13, 24, 6);
        Assert.Equal(10.0 / 20 * BET, paid._totalPayout, 6);
        Assert.False(multipliers._triggered);
    }

    // CustomMultipleSymbolsScatterPayline: the symbols of its group count together as one scatter,
    // which awards the free spins from its minimum; below it, none.
    [Fact]
    public void SymbolsOfTheGroupTogetherAwardTheFreeSpins()
    {
        Host.Reset();
        Machine();
        var group = Load<CustomMultipleSymbolsScatterPayline>(m =>
        {
            m._symbols = new[] { SymbolValue.Hi_Scatter, SymbolValue.Hi_Bonus };
            m._groupName = "features";
            m._awardsFreeSpins = true;
            m._minimumSymbolsForPayout = 3;
            m._minimumSymbolsForFreeSpinsPayline = 3;
        });

        // Two Hi_Bonus and one Hi_Scatter: neither is a scatter win on its own.
        SpinResultSummary grouped = Spin(2, 14, 13, 24, 6);
        Assert.Equal(SlotMachineModel.FREE_SPINS, grouped._freeSpins);
        Assert.Equal(3, grouped._freeSpinsPaylines.Single()._symbolPositions.Length);

        group._minimumSymbolsForFreeSpinsPayline = 4;
        Assert.Equal(0, Spin(2, 14, 13, 24, 6)._freeSpins);
    }

    // CustomNamedReelsSwitcher: the option chosen (a prefab's button calls SetOption) sets its free
    // spins, which then spin on its named reels; an unknown option changes nothing.
    [Fact]
    public void ChosenOptionSpinsItsFreeSpinsOnItsNamedReels()
    {
        Host.Reset();
        Machine(SPECIAL_REEL);
        var uiGo = new GameObject("UiManagerSlotMachine");
        uiGo.SetActive(false);
        _model._view._uiManagerSlotMachine = uiGo.AddComponent<UiManagerSlotMachine>();
        var switcher = Load<CustomNamedReelsSwitcher>(m => m._optionToReels.Add(new CustomNamedReelsSwitcher.NamedReels { _option = "wilds", _reelsName = "special_reel", _freeSpinsCount = 7 }));
        Spin(22, 16, 23, 21, 8);

        switcher.SetOption("more");
        Assert.Equal(0, _model._numFreeSpins);

        switcher.SetOption("wilds");
        Assert.Equal(7, _model._numFreeSpins);
        Assert.Equal(7, _model._currentSpinResultSummary._freeSpins);
        _model.EnableFreeSpinMode(true);
        _model.PayCreditsToSpin();
        Spin(0, 0, 0, 3, 0);
        Assert.Equal(new[] { SymbolValue.Low1, SymbolValue.Low2, SymbolValue.Low3 }, Values(Board[0]));
        Assert.Equal(new[] { SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Mid1 }, Values(Board[3]));
    }

    // CustomOverlaySymbols: after each spin a number of XP stars drawn from its weights is laid over
    // the reels' free cells (not on special symbols, nor on a winning line while there is room),
    // anywhere on the board, and the stars pay XP on the bet; with the setting off, none.
    [Fact]
    public void XpStarsLandOnFreeCellsAnywhereOnTheReelsAndPayXp()
    {
        Host.Reset();
        Machine();
        var settings = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        settings._useCustomOverlayExpStars._value = true;
        new GameObject("GameSettings").AddComponent<GameSettings>()._asset = settings;
        // The tuning's VIP levels, which the XP multiplier is read from.
        var tuningGo = new GameObject("TuningDataManager");
        tuningGo.SetActive(false);
        TuningDataManager.instance = tuningGo.AddComponent<TuningDataManager>();
        TuningDataManager.instance._tuningDataDownloaded = true;
        TuningDataManager._data = new TuningData { _vipRawData = "Bronze,100,1.0,1.0,1.0," };
        DataPersister.instance._log = new PersistedDataLog();
        new ServerTimeManager().SetServerTime(new DateTime(2026, 1, 1, 12, 0, 0, DateTimeKind.Utc));
        new VipManagerModel(_model._brain);
        // The save's XP, as the XP bar hands it on when the save loads.
        _model._xp.RestoreFromDataPersister(_model._brain._pd);
        // The reels, as UiManager creates them when the theme opens.
        ReelSpinManagerOfTheScene();
        var reelsGo = new GameObject("ReelManagerView");
        reelsGo.SetActive(false);
        ReelManagerView.instance = reelsGo.AddComponent<ReelManagerView>();
        var reelPrefab = new GameObject("Reel");
        reelPrefab.SetActive(false);
        SetField(_model._reelsConfig, "_reelPrefab", reelPrefab.AddComponent<ReelController>());
        _model._reelsConfig.Init();
        _model._themeConfig.Init();
        ReelManagerView.instance.CreateReels(_model._view, _model._reelsConfig);
        Load<CustomOverlaySymbols>(m => { });

        // The middle line wins on reels 0-2; Hi_Bonus on reels 1 and 2 and Hi_Scatter on reel 4 are
        // special.
        var starred = new HashSet<(int, int)>();
        for (int spin = 0; spin < 20; spin++)
        {
            Spin(2, 14, 13, 24, 6);
            SymbolValue[][] overlays = ReelManagerView.instance._overlaySymbols;
            int stars = 0;
            for (int reel = 0; reel < 5; reel++)
            {
                for (int row = 0; row < 3; row++)
                {
                    if (overlays[reel][row] == SymbolValue.Xp_Star)
                    {
                        stars++;
                        starred.Add((reel, row));
                    }
                }
            }
            Assert.Equal(stars, _model._amountStarsXp);
            Assert.Equal(BET * 0.2 * stars, _model._lastBetAmountStarsXp, 6);
        }
        Assert.DoesNotContain((1, 0), starred);
        Assert.DoesNotContain((4, 0), starred);
        Assert.DoesNotContain((0, 1), starred);
        Assert.Contains(starred, cell => cell.Item1 == 4);
        Assert.Contains(starred, cell => cell.Item2 == 2);

        settings._useCustomOverlayExpStars._value = false;
        Spin(2, 14, 13, 24, 6);
        Assert.Equal(0, _model._amountStarsXp);
        Assert.All(ReelManagerView.instance._overlaySymbols, reel => Assert.All(reel, v => Assert.Equal(SymbolValue.None, v)));
    }

    // CustomPaylineRewards: each win of its symbol pays what the mechanic gives instead of the
    // paytable, a constant or a draw from its weights, and the spin tells the coins it added.
    [Fact]
    public void WinsOfTheSymbolPayTheRewardInsteadOfThePaytable()
    {
        Host.Reset();
        Machine();
        var rewards = Load<CustomPaylineRewards>(m =>
        {
            m._symbol = new CustomPaylineRewards.SymbolEntry { _symbol = SymbolValue.Low3 };
            m._payoutDetectionMethod = CustomPaylineRewards.PayoutDetectionMethod.ConstantPayout;
            m._constantPayout = 1.5f;
            m._weights = new List<CustomPaylineRewards.Weight> { new CustomPaylineRewards.Weight { _payOut = 4, _quantity = 3 } };
        });

        Assert.Equal(1.5 * BET, Spin(2, 14, 13, 24, 6)._totalPayout, 6);
        Assert.Equal((1.5 * BET).ToString("N0"), rewards.RewardLiteral());

        rewards._payoutDetectionMethod = CustomPaylineRewards.PayoutDetectionMethod.SimpleShuffleBag;
        Assert.Equal(4 * BET, Spin(2, 14, 13, 24, 6)._totalPayout, 6);
    }

    // CustomRandomSymbolClusters: when its chance and conditions let it, it lays clusters of one
    // symbol on the board (a cluster of four as a 2x2 square); a board that fails the post
    // condition is left as it landed.
    [Fact]
    public void ClusterOfFourLandsAsASquareUnlessTheBoardFailsTheCondition()
    {
        Host.Reset();
        Machine();
        ReelSpinManagerOfTheScene();
        UnityEngine.Random.InitState(3);
        ReelSpinConditionBlock post = Condition(true);
        var clusters = Load<CustomRandomSymbolClusters>(m =>
        {
            m._overridingMechanics = new CustomMechanics[0];
            m._preMechanicCheck = Condition(true);
            m._postConditionBlock = post;
            m._percentChance = 1f;
            m._weightPerTotalSymbols = new[] { 0, 0, 0, 0, 1 };
            m._weightPerReplacementSymbolValue = new[] { new SymbolValueWeightPair { _symbolValue = SymbolValue.Mid3, _weight = 1 } };
            m._clusterMin = 4;
            m._clusterMax = 4;
        });

        // The board holds two Mid3 (reels 2 and 4, bottom row).
        Spin(2, 14, 13, 24, 6);
        Assert.True(clusters._triggered);
        List<SymbolPosition> square = clusters._positionsPerCluster.Single();
        Assert.Equal(4, square.Count);
        Assert.Equal(2, square.Select(p => p._reel).Distinct().Count());
        Assert.Equal(2, square.Select(p => p._position).Distinct().Count());
        Assert.All(square, p => Assert.Equal(SymbolValue.Mid3, Board[p._reel][p._position]._symbolValue));

        post._negate = true;
        Spin(2, 14, 13, 24, 6);
        Assert.False(clusters._triggered);
        Assert.Equal(2, Count(Board, SymbolValue.Mid3));
    }

    // With server spins, the clusters the server's spin gives land as given (here three wilds down
    // reel 0), and the mechanic lays none of its own over them.
    [Fact]
    public void ServerSpinClustersLandAsTheServerGivesThem()
    {
        Host.Reset();
        Machine();
        ReelSpinManagerOfTheScene();
        UnityEngine.Random.InitState(3);
        var clusters = Load<CustomRandomSymbolClusters>(m =>
        {
            m._overridingMechanics = new CustomMechanics[0];
            m._preMechanicCheck = Condition(true);
            m._postConditionBlock = Condition(true);
            m._percentChance = 1f;
            m._weightPerTotalSymbols = new[] { 0, 0, 0, 0, 1 };
            m._weightPerReplacementSymbolValue = new[] { new SymbolValueWeightPair { _symbolValue = SymbolValue.Mid3, _weight = 1 } };
            m._clusterMin = 4;
            m._clusterMax = 4;
        });
        SymbolPosition[] wilds = { new SymbolPosition(0, 0), new SymbolPosition(0, 1), new SymbolPosition(0, 2) };
        var spins = new ServerSpinSet(null, "classic", ServerSpinsManager.ServerSpinsType.ServerFile);
        spins.SetSpins(new List<ServerSpin> { new ServerSpin { _clusterSymbol = SymbolValue.Hi_Wild, _clusters = new List<SymbolPosition[]> { wilds } } });
        spins.NextSpin(false);
        FieldInfo current = typeof(ServerSpinsManager).GetField("_currentThemeSpins", BindingFlags.Static | BindingFlags.NonPublic);
        object held = current.GetValue(null);
        current.SetValue(null, spins);
        ServerSpinsManager._useServerSpinsOverride = true;
        try
        {
            // The reels land at the stops of the board with two Mid3 (reels 2 and 4, bottom row).
            int[] stops = { 2, 14, 13, 24, 6 };
            Action<List<int>, BoardGenerationPhase> at = (overrides, phase) =>
            {
                for (int i = 0; i < stops.Length; i++)
                {
                    overrides[i] = stops[i];
                }
            };
            _model._symbolCollectionManagerModel.OnBeforeBoardGeneration += at;
            _model.GenerateFinalBoard();
            _model._symbolCollectionManagerModel.OnBeforeBoardGeneration -= at;
        }
        finally
        {
            current.SetValue(null, held);
        }

        Assert.All(wilds, p => Assert.Equal(SymbolValue.Hi_Wild, Board[p._reel][p._position]._symbolValue));
        Assert.Equal(2, Count(Board, SymbolValue.Mid3));
        Assert.True(clusters._triggered);
        Assert.Equal(wilds, clusters._positionsPerCluster.Single());
    }

    // CustomRandomSymbols: the middle reel full of its symbol (a wild) scatters as many more onto
    // each side of the board and records each change; otherwise the board stays.
    [Fact]
    public void FullMiddleReelOfWildsPutsWildsOnBothSides()
    {
        Host.Reset();
        Machine();
        UnityEngine.Random.InitState(5);
        var randomSymbols = Load<CustomRandomSymbols>(m => m._randomSymbol = SymbolValue.Hi_Wild);

        _landing = board => Fill(board[2], SymbolValue.Hi_Wild);
        Spin(22, 16, 23, 21, 8);
        Assert.True(randomSymbols._triggered);
        int left = randomSymbols._changedSymbols.Take(2).Sum(reel => reel.Count(c => c != null));
        int right = randomSymbols._changedSymbols.Skip(3).Sum(reel => reel.Count(c => c != null));
        Assert.InRange(left, 1, 2);
        Assert.Equal(left, right);
        for (int reel = 0; reel < 5; reel++)
        {
            for (int row = 0; row < 3; row++)
            {
                if (randomSymbols._changedSymbols[reel][row] != null)
                {
                    Assert.Equal(SymbolValue.Hi_Wild, Board[reel][row]._symbolValue);
                }
            }
        }
        Assert.Equal(3 + 1 + 2 * left, Count(Board, SymbolValue.Hi_Wild));

        _landing = null;
        Spin(22, 16, 23, 21, 8);
        Assert.False(randomSymbols._triggered);
        Assert.Equal(1, Count(Board, SymbolValue.Hi_Wild));
    }

    // The mechanics' draws from the game's generator, over many seeds: CustomRandomSymbols reaches
    // both reels of each side, and CustomWinStreak rerolls each reel before its own that landed its
    // wild stack's stop (0, where every reel stops here) to another stop on the 25-stop strip.
    [Fact]
    public void RandomSymbolsAndWinStreakRerollsDrawOverTheirWholeRange()
    {
        Host.Reset();
        Machine();
        UnityEngine.Random.InitState(5);
        Add<CustomWinStreak>(m => m._useSpecialReelStrips = false);
        var randomSymbols = Load<CustomRandomSymbols>(m => m._randomSymbol = SymbolValue.Hi_Wild);
        var streak = _model.GetCustomMechanics<CustomWinStreak>();
        _landing = board => Fill(board[2], SymbolValue.Hi_Wild);
        var reached = new HashSet<int>();
        for (int seed = 0; seed < 60; seed++)
        {
            _model._brain._secureRnd = new UnityRandom(seed);
            int streakReel = streak._currentReel;
            Spin(0, 0, 0, 0, 0);
            for (int reel = 0; reel < streakReel; reel++)
            {
                Assert.InRange(_model._symbolCollectionManagerModel._lastFinalBoardPositions[reel], 1, 24);
            }
            reached.UnionWith(Enumerable.Range(0, 5).Where(reel => randomSymbols._changedSymbols[reel].Any(c => c != null)));
        }
        Assert.Equal(new[] { 0, 1, 3, 4 }, reached.OrderBy(reel => reel));
    }

    // CustomReelReposition: in free spins, a reel that lands its symbol (a wild) is moved to the
    // mechanic's strip position; in paid spins it stays.
    [Fact]
    public void InFreeSpinsAReelWithTheSymbolMovesToItsPosition()
    {
        Host.Reset();
        Machine();
        Load<CustomReelReposition>(m =>
        {
            m._replaceValue = SymbolValue.Hi_Wild;
            m._newReelPosition = 0;
        });

        // Reel 2 shows Low1 Hi_Wild Low2.
        Spin(16, 7, 17, 9, 4);
        Assert.Equal(SymbolValue.Hi_Wild, Board[2][1]._symbolValue);

        _model._numFreeSpins = 5;
        _model.EnableFreeSpinMode(true);
        Spin(16, 7, 17, 9, 4);
        Assert.Equal(new[] { SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Mid3 }, Values(Board[2]));
        Assert.Equal(new[] { SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Mid2 }, Values(Board[0]));
    }

    // CustomReelShift: an edge reel drawn from its weights is removed, the others slide over and
    // the freed reel fills with wilds; a shifted board that fails the post condition is dropped.
    [Fact]
    public void RemovedFirstReelShiftsTheBoardAndWildsFillTheLast()
    {
        Host.Reset();
        Machine();
        ReelSpinManagerOfTheScene();
        ReelSpinConditionBlock post = Condition(true);
        var shift = Load<CustomReelShift>(m =>
        {
            m._preMechanicCheck = Condition(true);
            m._postConditionBlock = post;
            m._percentChance = 1f;
            m._eachReelWeight = new[] { 1, 0, 0, 0, 0 };
            m._reelReplacementType = CustomReelShiftReplacementType.Wilds;
        });

        Spin(2, 14, 13, 24, 6);
        Assert.True(shift._triggered);
        Assert.Equal(new[] { SymbolValue.Hi_Bonus, SymbolValue.Low3, SymbolValue.Mid2 }, Values(Board[0]));
        Assert.Equal(new[] { SymbolValue.Hi_Scatter, SymbolValue.Low1, SymbolValue.Mid3 }, Values(Board[3]));
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Values(Board[4]));

        post._negate = true;
        Spin(2, 14, 13, 24, 6);
        Assert.False(shift._triggered);
        Assert.Equal(new[] { SymbolValue.Mid1, SymbolValue.Low3, SymbolValue.Low4 }, Values(Board[0]));
    }

    // CustomRespins: the first reel full of its symbol starts the respins (no line wins, one special
    // spin) with every such symbol locked; the respins run on the special reels with the locked
    // cells kept, go on while new ones land and end on a respin that lands none.
    [Fact]
    public void FullFirstReelStartsRespinsThatLastWhileNewSymbolsLand()
    {
        Host.Reset();
        Machine(SPECIAL_REEL);
        var respins = Load<CustomRespins>(m => m._symbol = SymbolValue.Mid3);
        SymbolCollectionManagerModel scmm = _model._symbolCollectionManagerModel;

        // Reel 0 full of Mid3, and two more on reels 2 and 4; the Low3 line would pay.
        _landing = board => Fill(board[0], SymbolValue.Mid3);
        SpinResultSummary trigger = Spin(2, 14, 13, 24, 6);
        _landing = null;
        Assert.True(respins._startedRespins);
        Assert.Equal(5, respins._lockedPositions.Count);
        Assert.Equal(1, trigger._specialSpins);
        Assert.Equal(0, trigger._totalPayout);

        // The special reels land a new Mid3 on reel 3.
        SpinResultSummary more = Spin(0, 0, 0, 0, 0);
        Assert.True(scmm._useSpecialReels);
        Assert.Equal(new[] { SymbolValue.Mid3, SymbolValue.Mid3, SymbolValue.Mid3 }, Values(Board[0]));
        Assert.Equal(SymbolValue.Mid3, Board[4][2]._symbolValue);
        Assert.Equal(new[] { SymbolValue.Low1, SymbolValue.Low2 }, Values(Board[4]).Take(2));
        Assert.Equal(1, more._specialSpins);
        Assert.Equal(6, respins._lockedPositions.Count);

        SpinResultSummary last = Spin(0, 0, 0, 3, 0);
        Assert.Equal(0, last._specialSpins);
        Assert.True(respins._endedRespins);
        Spin(2, 14, 13, 24, 6);
        Assert.False(scmm._useSpecialReels);
        Assert.Equal(10.0 / 20 * BET, _model._currentSpinResultSummary._totalPayout, 6);
    }

    // CustomScatterPayout: its symbol's scatter pays the mechanic's multiple of the bet instead of
    // the paytable; set to prioritise, a line of the symbol paying less gives way to the scatter.
    [Fact]
    public void ScatterPaysTheMechanicsMultipleAndOutranksLesserLines()
    {
        Host.Reset();
        Machine();
        var scatterPayout = Load<CustomScatterPayout>(m =>
        {
            m._symbol = SymbolValue.Hi_Scatter;
            m._payoutMultiplier = 3;
        });

        // Three Hi_Scatter (40 line bets in the paytable) and the Low3 line (10 line bets).
        SpinResultSummary scatters = Spin(16, 7, 17, 9, 4);
        Assert.Equal((10.0 / 20 + 3) * BET, scatters._totalPayout, 6);
        Assert.Equal(3 * BET, scatterPayout._payout, 6);
        Assert.Equal(SlotMachineModel.FREE_SPINS, scatters._freeSpins);

        // Two Low3 on the board, one of them in the line.
        scatterPayout._symbol = SymbolValue.Low3;
        scatterPayout._payoutMultiplier = 1;
        scatterPayout._prioritiseByPayout = true;
        SpinResultSummary lines = Spin(16, 7, 17, 9, 4);
        Assert.DoesNotContain(_model._currentPaylineResults, r => r._symbol == SymbolValue.Low3 && r._match == PaylineResultMatchType.InARow);
        Assert.Equal(2, _model._currentPaylineResults.Single(r => r._symbol == SymbolValue.Low3)._count);
        Assert.Equal((1 + 40.0 / 20) * BET, lines._totalPayout, 6);
    }

    // CustomScatterPayout, normalising: a scatter the resolver did not report is weighed against
    // the lines of its symbol as one it did.
    [Fact]
    public void NormalisedScatterWithoutAResolverResultOutranksLesserLines()
    {
        Host.Reset();
        Machine();
        Load<CustomScatterPayout>(m =>
        {
            m._symbol = SymbolValue.Low3;
            m._payoutMultiplier = 20;
            m._prioritiseByPayout = true;
            m._normalizePayout = true;
        });

        // Two Low3 on the board, one of them in the line.
        SpinResultSummary lines = Spin(16, 7, 17, 9, 4);
        Assert.DoesNotContain(_model._currentPaylineResults, r => r._symbol == SymbolValue.Low3 && r._match == PaylineResultMatchType.InARow);
        Assert.Equal((1 + 40.0 / 20) * BET, lines._totalPayout, 6);
    }

    // CustomSonicSpins: three of an animal on the board fill the next capsule with it, worth the
    // bet times the tuning's mod, and tell the spin (quests read it) and the view; the last capsule
    // wins the bonus game, after which they empty. An animal is caught at the tuning's chance, and
    // one the tuning wants in one row is not caught across rows.
    [Fact]
    public void ThreeAnimalsFillACapsuleAndTheLastCapsuleWinsTheBonus()
    {
        Host.Reset();
        Machine();
        var tuning = ScriptableObject.CreateInstance<SonicTuning>();
        tuning._animalSymbols = new[] { SymbolValue.Mid1, SymbolValue.Low3 };
        tuning._animalBetMod = 2;
        tuning._captureAnimalChance = 1;
        var sonic = Load<CustomSonicSpins>(m => m._tuning = tuning);
        Assert.Same(tuning, SonicTuning.instance);
        var shown = new List<AnimalData>();
        sonic.OnNewAnimalCaptured += shown.Add;

        // Three Low3, one in each of the first three reels' middle row.
        for (int capsule = 0; capsule < 3; capsule++)
        {
            SpinResultSummary caught = Spin(2, 14, 13, 24, 6);
            AnimalData animal;
            Assert.True(caught.TryGetMechanicData("animalValue", out animal));
            Assert.Equal(capsule, animal._position);
            Assert.Equal(SymbolValue.Low3, animal._symbolValue);
            Assert.Equal(2 * BET, animal._value);
            Assert.Equal(capsule == 2 ? 1 : 0, caught._minigamePlays);
        }
        Assert.Equal(3, shown.Count);
        Assert.All(sonic.GetCapturedAnimals(), a => Assert.Equal(SymbolValue.Low3, a._symbolValue));
        Assert.Equal(2 * BET, sonic.GetAverageAnimalBonusValue());

        _model.OnBonusGamePlayed();
        Assert.All(sonic.GetCapturedAnimals(), a => Assert.Equal(SymbolValue.None, a._symbolValue));

        // Three Low3 that the capture chance lets go.
        tuning._captureAnimalChance = 0;
        Assert.False(Spin(2, 14, 13, 24, 6).HasMechanicData("animalValue"));
        tuning._captureAnimalChance = 1;

        // Three Low3, each in another row.
        tuning._animalsMustBeSameRow = true;
        Assert.False(Spin(3, 5, 20, 23, 9).HasMechanicData("animalValue"));
        Assert.False(sonic._triggered);
    }
}
