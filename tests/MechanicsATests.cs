using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestScene;

// The reels' mechanics (part A): each is a CustomMechanics on the theme's mechanics prefab, which
// SlotMachineModel.CustomMechanicsLoad instantiates under the machine and initialises
// (TestScene.LoadClassicThemeAndMechanics); a spin's board is generated at given stops of the classic theme's reels
// and evaluated as SlotMachineModel.GenerateAndApplyFinalBoard does (TestScene.SpinAt).
// Boards used (reel by reel from reel 0, rows top to bottom):
//   A = stops 2 14 13 24 6:  Mid1 Low3 Low4 | Hi_Bonus Low3 Mid2 | Hi_Bonus Low3 Mid3 | Low2 Low4 Low1 | Hi_Scatter Low1 Mid3
//       (the middle row pays three Low3: 10 line bets of 20)
//   N = stops 22 16 23 21 8: Low3 Mid3 Low4 | Mid2 Low4 Low1 | Mid2 Low1 Low3 | Low4 Mid3 Low1 | Mid3 Low2 Hi_Wild (no win)
//   S = stops 16 7 17 9 4:   Low3 Low4 Mid2 | Mid1 Low3 Hi_Scatter | Low1 Hi_Wild Low2 | Hi_Scatter Mid3 Low2 | Mid1 Low4 Hi_Scatter
//       (three scatters; line 14 pays three Low3 with the wild)
public class MechanicsATests
{
    static readonly int[] A = { 2, 14, 13, 24, 6 };
    static readonly int[] N = { 22, 16, 23, 21, 8 };
    static readonly int[] S = { 16, 7, 17, 9, 4 };

    // The theme's mechanics prefab holding one mechanic.
    static T Prefab<T>(System.Action<T> setup = null) where T : CustomMechanics
    {
        T m = new GameObject("mechanics").AddComponent<T>();
        if (setup != null)
        {
            setup(m);
        }
        return m;
    }

    static SymbolValue Cell(SlotMachineModel model, int reel, int row)
    {
        return model._symbolCollectionManagerModel._finalBoard[reel][row]._symbolValue;
    }

    static void StartFreeSpins(SlotMachineModel model, int count)
    {
        model._numFreeSpins = count;
        model.EnableFreeSpinMode(true);
    }

    [Fact]
    public void AlteredBeastTransformsTheSymbolWhenTheTriggerLands()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<AlteredBeastMechanic>(m =>
        {
            m._symbol = SymbolValue.Low3;
            m._replaceSymbol = SymbolValue.Mid3;
        }).gameObject);
        var beast = model.GetCustomMechanics<AlteredBeastMechanic>();

        // Board A holds the trigger (Hi_Bonus): its three Low3 become Mid3 before the spin is
        // evaluated, so lines 1 and 17 pay three Mid3 (40 line bets each) and line 16 two (5).
        SpinResultSummary summary = SpinAt(model, A);
        Assert.True(beast._triggered);
        Assert.Equal(3, beast._swapPositions.Count);
        Assert.All(new[] { 0, 1, 2 }, reel => Assert.Equal(SymbolValue.Mid3, Cell(model, reel, 1)));
        Assert.Equal(85.0 / 20 * BET, summary._totalPayout, 6);

        // Board N has Low3 but no trigger: nothing changes.
        summary = SpinAt(model, N);
        Assert.False(beast._triggered);
        Assert.Equal(SymbolValue.Low3, Cell(model, 0, 0));
        Assert.Equal(0, summary._totalPayout);
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void AlternatingBonusGameStartsTheBonusOrFreeSpinsOfTheSymbolBesideTwoWildBonuses()
    {
        Host.Reset();
        var prefab = Prefab<AlternatingBonusGame>(m =>
        {
            m._lastWildBonusReel = 2;
            m._bonus1Symbol = SymbolValue.Mid1;
            m._bonus1Reel = 0;
            m._bonus1Type = SlotMachineBonusGameType.Pachinko;
            m._bonus1Prefab = new GameObject("pachinko");
            m._bonus2Symbol = SymbolValue.Low2;
            m._bonus2Reel = 3;
            m._bonus2Type = SlotMachineBonusGameType.ProgressivePick;
            m._bonus2Prefab = new GameObject("pick");
            m._scatterSymbol = SymbolValue.Hi_Scatter;
            m._scatterReel = 1;
        });
        SlotMachineModel model = LoadClassicThemeAndMechanics(prefab.gameObject);
        var bonus = model.GetCustomMechanics<AlternatingBonusGame>();

        // Board A: two Hi_Bonus and, on reel 3, Low2 (bonus 2): its bonus game is played once,
        // paid on a result of the two wild bonuses and the Low2.
        SpinResultSummary summary = SpinAt(model, A);
        Assert.Equal(SymbolValue.Low2, bonus._triggeredSymbol);
        Assert.Equal(1, summary._minigamePlays);
        Assert.Equal(SlotMachineBonusGameType.ProgressivePick, bonus._bonusType);
        Assert.Same(prefab._bonus2Prefab, model._themeConfig._genericMiniGamePrefab);
        PaylineResult trigger = Assert.Single(summary._minigamePaylines);
        Assert.Same(trigger, model._currentPaylineResults[0]);
        Assert.Equal(new[] { 1, 2, 3 }, trigger._reelPositions);

        // The flow, when the reels stop, hands the bonus game of the triggering symbol on.
        var flowGo = new GameObject("flow");
        flowGo.SetActive(false);
        flowGo.AddComponent<SlotMachineFlow>();
        var step = flowGo.AddComponent<AlternatingBonusGameFlow>();
        var flowBonus2 = new GameObject("pick (flow)");
        SetField(step, "_bonus1", new GameObject("pachinko (flow)"));
        SetField(step, "_bonus2", flowBonus2);
        flowGo.SetActive(true);
        Host.Frame();
        Host.Frame();
        IEnumerator run = step.ReelsHaveStopped();
        while (run.MoveNext()) { }
        Assert.Same(flowBonus2, model._themeConfig._genericMiniGamePrefab);

        // With the scatter on its reel instead, the two wild bonuses award 7 free spins.
        bonus._bonus2Reel = 4;
        bonus._scatterReel = 4;
        bonus._bonus2Symbol = SymbolValue.Low4;
        summary = SpinAt(model, A);
        Assert.Equal(SymbolValue.Hi_Scatter, bonus._triggeredSymbol);
        Assert.Equal(7, summary._freeSpins);
        Assert.Equal(0, summary._minigamePlays);
        Assert.Single(summary._freeSpinsPaylines);
        model.CustomMechanicsUnload();
        Object.Destroy(flowGo);
    }

    [Fact]
    public void AllSymbolTypeReplaceTurnsALosingBoardsLowSymbolsIntoOne()
    {
        Host.Reset();
        var prefab = Prefab<CustomAllSymbolTypeReplace>(m =>
        {
            m._typeToReplace = SymbolType.Low;
            m._triggerChance = 1f;
            m._preCheckReelSpinConditionBlock = m.gameObject.AddComponent<ReelSpinConditionBlock>();
            m._preCheckReelSpinConditionBlock._conditions = new ReelSpinConditionBlock.ReelSpinCondition[0];
        });
        // The theme's respins, which the replacement waits out.
        prefab.gameObject.AddComponent<CustomRespins>()._symbol = SymbolValue.Hi_Bonus;
        var spinManagerGo = new GameObject("ReelSpinManager");
        spinManagerGo.SetActive(false);
        ReelSpinManager.instance = spinManagerGo.AddComponent<ReelSpinManager>();
        try
        {
            SlotMachineModel model = LoadClassicThemeAndMechanics(prefab.gameObject);
            var replace = model.GetCustomMechanics<CustomAllSymbolTypeReplace>();

            // Board N wins nothing: every low symbol becomes one of them, and the bottom row (Low4
            // Low1 Low3 Low1 Hi_Wild) now pays five of a kind.
            SpinResultSummary summary = SpinAt(model, N);
            Assert.NotNull(replace._currentReplacement);
            SymbolValue low = replace._currentReplacement._value;
            Assert.True(Symbol.IsLowSymbol(low));
            Assert.All(new[] { 0, 1, 2, 3 }, reel => Assert.Equal(low, Cell(model, reel, 2)));
            // Board N has nine low cells; those that were already that symbol did not change.
            SymbolSpriteData[][] before = model._symbolCollectionManagerModel._initialBoard;
            Assert.Equal(9 - before.Sum(reel => reel.Count(c => c._symbolValue == low)), replace._triggeredPositions.Count);
            Assert.Equal(5, summary._highestOak);

            // Board A wins already: it stays as it is.
            summary = SpinAt(model, A);
            Assert.Null(replace._currentReplacement);
            Assert.Equal(SymbolValue.Mid1, Cell(model, 0, 0));
            Assert.Equal(10.0 / 20 * BET, summary._totalPayout, 6);
            model.CustomMechanicsUnload();
        }
        finally
        {
            ReelSpinManager.instance = null;
        }
    }

    [Fact]
    public void AnimationsBoardStateMarksWinningAndSpecialCells()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomAnimationsBoardState>().gameObject);
        var state = model.GetCustomMechanics<CustomAnimationsBoardState>();

        // Board S: the three Low3 of line 14 (the wild among them) are a win, the three scatters
        // a special win; the rest of the line (Mid3 Mid1) and the other cells are no win.
        SpinAt(model, S);
        var expected = new[]
        {
            new[] { 1, 0, 0 },
            new[] { 0, 1, 2 },
            new[] { 0, 1, 0 },
            new[] { 2, 0, 0 },
            new[] { 0, 0, 2 },
        };
        Assert.Equal(expected, state._state);
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void BetAnteChargesItsShareOfTheBetOnTopWhileOn()
    {
        // The winner bonus's model loads once a process, with the settings of the first game that
        // touches it: where no game has booted yet, the game boots first, so that the settings
        // below, which leave it out, don't turn it off for the later boots.
        if (!TestScene.Booted)
        {
            GameServer.Server server = TestScene.FirstStart();
            GamePlayer.Scenes.Run(TestScene.InFirstMachine, 40f);
            TestScene.Unload(server);
        }
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomBetAnte>(m => m._betMultiplierForAnte = 0.5f).gameObject);
        var ante = model.GetCustomMechanics<CustomBetAnte>();
        // The player's coins, as the loading makes them; no quest runs; the game's settings leave
        // the winner bonus out.
        model._creditBalance = model._brain._credits = new CreditBalanceModel(CreditBalanceModel.CreditType.Coins);
        PersistedData save = DataPersister.instance._data;
        save.numCoins = 10000;
        var questGo = new GameObject("QuestManager");
        questGo.SetActive(false);
        QuestManager.instance = questGo.AddComponent<QuestManager>();
        var settingsGo = new GameObject("GameSettings");
        settingsGo.SetActive(false);
        GameSettings.instance = settingsGo.AddComponent<GameSettings>();
        GameSettings.instance._asset = settingsGo.AddComponent<GameSettingsAsset>();
        GameSettings.instance._asset._useWinnerBonus = new BoolOvr(false);
        bool winnerBonusOff = WinnerBonusModel._bonusOff;
        WinnerBonusModel._bonusOff = true;
        try
        {
            double bet = model.GetBetAmount();

            // Off, a paid spin costs the bet.
            model.PayCreditsToSpin();
            Assert.Equal(10000 - bet, (double)save.numCoins, 6);

            // On, it costs half a bet more; the spin's bet (what it pays on) stays the bet.
            ante.SetAnteStatus(true);
            model.PayCreditsToSpin();
            Assert.Equal(10000 - 2.5 * bet, (double)save.numCoins, 6);
            Assert.Equal(bet, (double)model._lastBetAmount, 6);
            model.CustomMechanicsUnload();
        }
        finally
        {
            QuestManager.instance = null;
            WinnerBonusModel._bonusOff = winnerBonusOff;
            GameSettings.instance = null;
        }
    }

    [Fact]
    public void BonusFromSymbolsFillsItsMeterAndPotAndStartsTheBonusWhenFull()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomBonusFromSymbols>(m =>
        {
            m._collectibleSymbol = SymbolValue.Hi_Bonus;
            m._pointsForTrigger = 3;
            m._pointsKey = "clue_points";
            m._bonusAmountKey = "clue_pot";
        }).gameObject);
        var bonus = model.GetCustomMechanics<CustomBonusFromSymbols>();
        GenericKeyValueCollection save = DataPersister.instance._data.genericKeyValueCollection;

        // Board A lands two Hi_Bonus: two points of three, and two thirds of a bet in the pot.
        SpinResultSummary summary = SpinAt(model, A);
        model.RunOnEndOfSpin();
        Assert.Equal(2, save.GetIntOrDefault("clue_points", 0));
        Assert.Equal(2 * BET / 3, save.GetDoubleOrDefault("clue_pot", 0), 6);
        Assert.Equal(0, summary._minigamePlays);

        // Two more fill the meter: the bonus game is played and the meter starts over; the pot
        // stays for it.
        summary = SpinAt(model, A);
        model.RunOnEndOfSpin();
        Assert.Equal(1, summary._minigamePlays);
        Assert.Equal(0, bonus._currentPoints);
        Assert.Equal(4 * BET / 3, (double)bonus._bonusAmount, 6);
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void BonusGamePlaysGivesThePlaysOfTheBonusSymbolCount()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomBonusGamePlays>(m => m._playsMap = new[]
        {
            new CustomBonusGamePlays.ScatterPlaysPair { scatters = 3, plays = 2 },
            new CustomBonusGamePlays.ScatterPlaysPair { scatters = 4, plays = 3 },
        }).gameObject);

        // Three Hi_Bonus on the top row (one bonus game by the paytable) give two plays.
        SpinResultSummary summary = SpinAt(model, new[] { 13, 14, 13, 0, 0 });
        Assert.Equal(3, Assert.Single(summary._minigamePaylines)._count);
        Assert.Equal(2, summary._minigamePlays);
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void BonusPointsFillTheBonusMeterAndItsCredits()
    {
        Host.Reset();
        var points = Prefab<CustomBonusPoints>(m =>
        {
            m._bonusPointsSymbol = SymbolValue.Hi_Bonus;
            m._bonusCreditSymbols.Add(SymbolValue.Mid2);
            m._pointsPerSymbol = new double[] { 1, 2, 3, 4, 5 };
        });
        // The theme's bonus meter, which takes the points and starts the bonus game.
        var meter = points.gameObject.AddComponent<SuperMonkeyBonusTrigger>();
        meter._cbp = points;
        meter._pointsForTrigger = 100;
        SlotMachineModel model = LoadClassicThemeAndMechanics(points.gameObject);
        var bonusPoints = model.GetCustomMechanics<CustomBonusPoints>();
        meter = model.GetCustomMechanics<SuperMonkeyBonusTrigger>();
        // What the meter's view (SuperMonkeyBonusTriggerView) is told of idle points.
        int idlePoints = 0;
        bool popup = false;
        meter._onGiveIdleSocialPoints += (player, given, popupNow, reset) => { idlePoints += given; popup = popupNow; };
        int start = SuperMonkeyBonusTrigger._currentPoints;

        // Board A: two Hi_Bonus are two points for the meter; the Mid2 on reel 1 adds the bet times
        // that reel's 2 to the bonus game's credits. The views read both, and the symbols, from
        // the summary.
        SpinResultSummary summary = SpinAt(model, A);
        Assert.True(bonusPoints._triggered);
        Assert.Equal(2, summary.GetMechanicData<int>(CustomBonusPoints.POINTS_KEY));
        Assert.Equal(3, summary.GetMechanicData<Dictionary<int, CustomBonusProgressSymbol>>(CustomBonusPoints.SYMBOLS_KEY).Count);
        Assert.Equal(2 * BET, summary.GetMechanicData<double>("SMB_BONUS_CREDITS"), 6);
        Assert.Equal(2 * BET, bonusPoints._credits, 6);
        model.RunOnEndOfSpin();
        Assert.Equal(start + 2, SuperMonkeyBonusTrigger._currentPoints);

        // A full meter with credits starts the bonus game.
        meter._pointsForTrigger = start + 4;
        summary = SpinAt(model, A);
        model.RunOnEndOfSpin();
        Assert.Equal(1, summary._minigamePlays);
        Assert.Equal(4 * BET, bonusPoints._credits, 6);

        // Idle at the machine, the party's other players now and then give points, never more
        // than the meter still takes.
        int before = SuperMonkeyBonusTrigger._currentPoints;
        meter._pointsForTrigger = before + 3;
        Host.Run(bonusPoints._idlePointsMaxTime + 1);
        Assert.InRange(idlePoints, 1, 3);
        Assert.Equal(before + idlePoints, SuperMonkeyBonusTrigger._currentPoints);
        Assert.Equal(idlePoints == 3, popup);
        meter.ResetCurrentPoints();
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void CoinRewardsPayADrawnMultipleOfTheBetInFreeSpinsWhenEveryCoinReelShowsItsCoin()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomCoinRewards>(m =>
        {
            m._symbols = new List<CustomCoinRewards.SymbolEntry>
            {
                new CustomCoinRewards.SymbolEntry { _symbol = SymbolValue.Hi_Bonus, _reelId = 1 },
                new CustomCoinRewards.SymbolEntry { _symbol = SymbolValue.Hi_Bonus, _reelId = 2 },
            };
            m._weights = new List<CustomCoinRewards.Weight> { new CustomCoinRewards.Weight { _quantity = 1, _multiplier = 5 } };
        }).gameObject);
        var coins = model.GetCustomMechanics<CustomCoinRewards>();

        // Board A has Hi_Bonus on reels 1 and 2, but a paid spin gets no reward.
        SpinResultSummary summary = SpinAt(model, A);
        Assert.False(coins._triggered);
        Assert.Equal(10.0 / 20 * BET, summary._totalPayout, 6);

        // In free spins it pays 5 bets on top of the line win.
        StartFreeSpins(model, 5);
        summary = SpinAt(model, A);
        Assert.True(coins._triggered);
        Assert.Equal(2, coins._symbolPositions.Count);
        Assert.Equal(10.0 / 20 * BET + 5 * BET, summary._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void CombinationPayoutsPayTheirOwnLinesAndAndCombinations()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomCombinationPayouts>(m =>
        {
            m._combinations.Add(new CustomCombinationPayouts.Combination
            {
                _name = "low run",
                _payouts = new CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] { 0, 0, 0, 0, 1000 },
                _symbols = new[]
                {
                    new[] { SymbolValue.Low3 }, new[] { SymbolValue.Low3 }, new[] { SymbolValue.Low3 },
                    new[] { SymbolValue.Low4 }, new[] { SymbolValue.Low1, SymbolValue.Low2 },
                }.Select(g => new CustomCombinationPayouts.Combination.SymbolGroup { _s = g.ToList() }).ToList(),
            });
            m._andCombinations.Add(new CustomCombinationPayouts.AndCombination
            {
                _name = "two bonus and a scatter",
                _payouts = new CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] { 0, 0, 100 },
                _leftPart = new CustomCombinationPayouts.AndCombination.ConditionPart
                {
                    _count = 2,
                    _symbols = new List<SymbolValue> { SymbolValue.Hi_Bonus },
                },
                _rightPart = new CustomCombinationPayouts.AndCombination.ConditionPart
                {
                    _count = 1,
                    _symbols = new List<SymbolValue> { SymbolValue.Hi_Scatter },
                },
            });
        }).gameObject);

        // Board A: the middle row (Low3 Low3 Low3 Low4 Low1) is the run, paid for five instead of
        // its three Low3; the top row (Mid1 Hi_Bonus Hi_Bonus Low2 Hi_Scatter) holds two Hi_Bonus
        // and a Hi_Scatter, paid for three.
        SpinResultSummary summary = SpinAt(model, A);
        PaylineResult run = model._currentPaylineResults.Single(r => r._tag == "combo:low run");
        Assert.Equal(5, run._count);
        Assert.Equal(new[] { 1, 1, 1, 1, 1 }, run._symbolPositions);
        Assert.Contains(model._currentPaylineResults, r => r._tag == "combo:two bonus and a scatter");
        Assert.Equal((1000.0 + 100.0) / 20 * BET, summary._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    // A wild that can stand for several symbols of its group counts as one wild, so a line with one
    // wild is not taken for a line of wilds.
    [Fact]
    public void CombinationCountsAWildOnceHoweverManySymbolsItCanStandFor()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomCombinationPayouts>(m =>
        {
            m._combinations.Add(new CustomCombinationPayouts.Combination
            {
                _name = "wild run",
                _payouts = new CodeStage.AntiCheat.ObscuredTypes.ObscuredDouble[] { 0, 0, 0, 0, 1000 },
                _symbols = new[]
                {
                    new[] { SymbolValue.Low3 }, new[] { SymbolValue.Low3 },
                    new[] { SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Mid1, SymbolValue.Mid2, SymbolValue.Mid3 },
                    new[] { SymbolValue.Mid3 }, new[] { SymbolValue.Mid1 },
                }.Select(g => new CustomCombinationPayouts.Combination.SymbolGroup { _s = g.ToList() }).ToList(),
            });
        }).gameObject);

        // Board S, line 14: Low3 Low3 Hi_Wild Mid3 Mid1, the wild standing for five symbols.
        SpinAt(model, S);
        Assert.Contains(model._currentPaylineResults, r => r._tag == "combo:wild run");
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void FreeSpinSymbolRewardPaysItsSymbolsInFreeSpinsAndItsViewCountsThemUp()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomFreeSpinSymbolReward>(m => m._rewardSymbol = SymbolValue.Mid3).gameObject);
        var reward = model.GetCustomMechanics<CustomFreeSpinSymbolReward>();
        SlotMachine machine = model._view;
        // The reel spin manager, and the lobby's lights bar with its bonus area.
        var spinManagerGo = new GameObject("ReelSpinManager");
        spinManagerGo.SetActive(false);
        ReelSpinManager.instance = spinManagerGo.AddComponent<ReelSpinManager>();
        var lightsGo = new GameObject("UiManagerLights");
        lightsGo.SetActive(false);
        var lights = lightsGo.AddComponent<UiManagerLights>();
        lights._otherGlows = new GameObject[0];
        lights._bonusRoot = new GameObject("bonus");
        lights._bonusRoot.SetActive(false);
        lights._bonusCredits = new GameObject("credits", typeof(TMPro.TextMeshProUGUI)).AddComponent<TextBoxProxy>();
        lights._bonusMultiplier = new GameObject("multiplier", typeof(TMPro.TextMeshProUGUI)).AddComponent<TextBoxProxy>();
        lights._bonusTotal = new GameObject("total", typeof(TMPro.TextMeshProUGUI)).AddComponent<TextBoxProxy>();
        lights._bonusImageVfx = new ParticleSystem[0];
        lightsGo.SetActive(true);
        // The machine's UI as SlotMachine.Awake and SetupForTheme leave it, and the theme's UI
        // object with the view.
        machine._uiManagerSlotMachine = machine.GetComponent<UiManagerSlotMachine>();
        machine.OnReelsStopBlocking = new HashSet<System.Func<IEnumerator>>();
        new GameObject("theme ui").AddComponent<CustomFreeSpinSymbolRewardView>();
        try
        {
            // Board A shows two Mid3 (reels 2 and 4): nothing outside free spins.
            SpinResultSummary summary = SpinAt(model, A);
            Assert.Equal(0, reward._symbolsThisSpin);
            Assert.Equal(10.0 / 20 * BET, summary._totalPayout, 6);

            // The bonus wheel sets the prize of each symbol and, when it is done, the bonus area
            // shows it.
            reward._coinRewardForSymbol = 300;
            reward.InvokeBonusSpinsDone();
            Assert.True(lights._bonusRoot.activeSelf);
            Assert.Equal("300", lights._bonusCredits.text);

            // In free spins each symbol pays the prize, which a big win leaves out.
            StartFreeSpins(model, 5);
            summary = SpinAt(model, A);
            Assert.Equal(2, reward._symbolsThisSpin);
            Assert.Equal(10.0 / 20 * BET + 600, summary._totalPayout, 6);
            Assert.Equal(600, summary._bigWinIgnoredPayout, 6);

            // As the reels stop, the bonus area counts the symbols up to the spin's total.
            for (int reel = 0; reel < 5; reel++)
            {
                machine.ReelHasStopped(reel);
            }
            Host.Run(1.5f);
            Assert.Equal("2", lights._bonusMultiplier.text);
            Assert.Equal("600", lights._bonusTotal.text);
            model.CustomMechanicsUnload();
        }
        finally
        {
            Object.DestroyImmediate(lightsGo);
            ReelSpinManager.instance = null;
        }
    }

    [Fact]
    public void CustomFreeSpinsAwardsItsAmountForTheScatterCount()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomFreeSpins>(m =>
        {
            m._on3Amount = 12;
            m._retriggerAmount = 4;
        }).gameObject);

        // Board S: three scatters award 12 free spins instead of the paytable's 5, and the reels
        // whose scatter lands while a trigger can still be made (1, 3, 4) are marked for it.
        SpinResultSummary summary = SpinAt(model, S);
        Assert.Equal(12, summary._freeSpins);
        Assert.Equal(new[] { false, true, false, true, true }, Enumerable.Range(0, 5).Select(reel => model.HasImportantLandingSymbol(reel, SymbolValue.Hi_Scatter)));

        // A retrigger in free spins awards the retrigger amount.
        StartFreeSpins(model, 3);
        summary = SpinAt(model, S);
        Assert.Equal(4, summary._freeSpins);
        model.CustomMechanicsUnload();
    }

    [Fact]
    public void FreeSpinsSimpleAwardsFromTheTableOfItsGame()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomFreeSpinsSimple>(m =>
        {
            m._baseGame = new[] { new CustomFreeSpinsSimple.FreeSpinConfig { _scatterCount = 3, _freeSpins = 8 } };
            m._freeGame = new[] { new CustomFreeSpinsSimple.FreeSpinConfig { _scatterCount = 3, _freeSpins = 2 } };
            m._useFreeGameConfig = true;
        }).gameObject);
        // The machine's reels, as ReelManagerView.CreateReels built them.
        var reelsGo = new GameObject("ReelManager");
        reelsGo.SetActive(false);
        ReelManagerView.instance = reelsGo.AddComponent<ReelManagerView>();
        typeof(ReelManagerView).GetProperty("_NumReels").SetValue(ReelManagerView.instance, 5);
        try
        {
            // Board S: three scatters award the base game's 8.
            SpinResultSummary summary = SpinAt(model, S);
            Assert.Equal(8, summary._freeSpins);
            Assert.True(model.GetCustomMechanics<CustomFreeSpinsSimple>()._triggered);

            // In free spins, the free game's 2.
            StartFreeSpins(model, 3);
            summary = SpinAt(model, S);
            Assert.Equal(2, summary._freeSpins);
            model.CustomMechanicsUnload();
        }
        finally
        {
            ReelManagerView.instance = null;
        }
    }

    [Fact]
    public void FreeSpinsReelStripPickPlaysTheFreeSpinsOnThePickedSymbolsReels()
    {
        Host.Reset();
        // The theme's tuning holds a reel set for each symbol that can be picked: Mid5's is all Mid3.
        string strip = string.Join("\t", Enumerable.Repeat("Mid3", 8));
        string tuning = Resources.Load<TextAsset>("tuning - classic").text
            + "\n[special_reel_3]\n" + string.Join("\n", Enumerable.Repeat(strip, 5)) + "\n";
        SlotMachineModel model = LoadClassicThemeAndMechanics(Prefab<CustomFreeSpinsReelStripPick>(m =>
        {
            m._symbolWeights = new[] { new SymbolValueWeightPair { _symbolValue = SymbolValue.Mid5, _weight = 1 } };
        }).gameObject, tuning);
        var pick = model.GetCustomMechanics<CustomFreeSpinsReelStripPick>();

        // Board S wins free spins; when the reels stop, the flow settles the pick.
        SpinAt(model, S);
        Assert.Equal(SymbolValue.Mid5, pick.DeterminePickedSymbol());

        // The free spins land on Mid5's reels.
        StartFreeSpins(model, 2);
        SpinAt(model, A);
        Assert.All(model._symbolCollectionManagerModel._finalBoard,
            reel => Assert.All(reel, cell => Assert.Equal(SymbolValue.Mid3, cell._symbolValue)));

        // Once they are over, the base reels are back.
        model._numFreeSpins = 0;
        model.DisableFreeSpinMode();
        SpinAt(model, A);
        Assert.Equal(SymbolValue.Mid1, Cell(model, 0, 0));
        model.CustomMechanicsUnload();
    }
}
