using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static TestScene;

// The reels' mechanics (CustomMechanics on the theme prefab's mechanics container) on the "classic"
// theme: loaded as SlotMachineModel.LoadSlotMachine loads them, then a board evaluated as a spin's
// mid outcome does (SymbolCollectionManagerModel.GetSpinResultSummaryForIndexes) or a spin's model
// part run with the reels stopping at given positions. Boards are given by the stop of each reel
// (row r of a reel shows its strip at stop + r, Resources/tuning - classic.txt).
public class MechanicsCTests : IDisposable
{
    // The statics the tests change, put back: the server spins, and the count of the save's
    // callbacks registered this frame (each model registers one), which the game's frame resets.
    public void Dispose()
    {
        ServerSpinsManager._useServerSpinsOverride = true;
        DataPersister.instance.Update();
    }

    // The classic theme as its prefab holds it (one extra symbol below each reel, three symbols at
    // most on a reel), its tuning changed by tuning, its bonus symbol bonus, playing from its local tuning (server spins
    // off, as the game turns them off for a spin it decides itself), with a player's save and the
    // Brain's random generators, seeded.
    static SlotMachineModel Theme(Func<string, string> tuning = null, SymbolValue bonus = SymbolValue.Hi_Bonus)
    {
        SlotMachineModel model = LoadClassicTheme();
        SlotMachineThemeConfig theme = model._themeConfig;
        SetField(theme._reelsConfig, "_maxSymbolsPerReel", 3);
        foreach (ReelsConfig.Reel reel in theme._reelsConfig._Reels)
        {
            SetField(reel, "_extraSymbolsBot", 1);
            reel.Init();
        }
        Array.Find(theme._symbols, symbol => symbol._value == SymbolValue.Hi_Bonus)._value = bonus;
        if (tuning != null)
        {
            theme._tuningConfig = new TextAsset(tuning(theme._tuningConfig.text));
        }
        model._brain._rnd = new UnityRandom(1);
        model._brain._secureRnd = new UnityRandom(2);
        model.SetupForTheme(theme);
        model._symbolCollectionManagerModel.LoadSymbols(theme.GetSymbols(false));
        var pd = new PersistedData();
        model._brain._pd = pd;
        DataPersister.instance._data = pd;
        model._data = pd;
        ServerSpinsManager._useServerSpinsOverride = false;
        return model;
    }

    // A theme prefab's mechanics container: a prefab, not live in the scene.
    static GameObject Prefab()
    {
        var prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        var container = new GameObject("mechanics");
        container.transform.SetParent(prefabs.transform, false);
        return container;
    }

    // The theme's mechanics as SlotMachineModel.LoadSlotMachine loads them: the container
    // instantiated under the machine, whose object is active in the scene once a theme opens (its
    // Awake, which builds the machine's view, is not run here), each mechanic's Init and LateInit
    // run.
    static void Load(SlotMachineModel model, GameObject container)
    {
        model._view.gameObject.m_Active = true;
        model._themeConfig._customMechanicsContainer = container;
        model.CustomMechanicsLoad();
    }

    // Free spins won, as the machine starts them (SlotMachineModel.EnableFreeSpinMode).
    static void StartFreeSpins(SlotMachineModel model, int spins)
    {
        model._numFreeSpins = spins;
        model.EnableFreeSpinMode(true);
    }

    // The tuning with from replaced by to in one section.
    static Func<string, string> InSection(string section, string from, string to)
    {
        return text =>
        {
            int start = text.IndexOf("[" + section + "]");
            int end = text.IndexOf("\n[", start + 1);
            end = end < 0 ? text.Length : end;
            return text.Substring(0, start) + text.Substring(start, end - start).Replace(from, to) + text.Substring(end);
        };
    }

    // A spin's model part as SlotMachine.SpinReelsCor and SlotMachineModel.GenerateAndApplyFinalBoard
    // run it (a paid spin's payment, the XP and the coins won aside), the reels stopping where the test bench forces them
    // (the overrides of SymbolCollectionManagerModel.OnBeforeBoardGeneration).
    static SpinResultSummary Spin(SlotMachineModel model, params int[] stops)
    {
        SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;
        Action<List<int>, BoardGenerationPhase> force = (overrides, phase) =>
        {
            for (int i = 0; i < stops.Length; i++)
            {
                overrides[i] = stops[i];
            }
        };
        scmm.OnBeforeBoardGeneration += force;
        try
        {
            model.InvokeOnBeforeSpinStart();
            model.InitSpin();
            model.DisableFreeSpinMode();
            if (model._isFreeSpinningOrWonFreeSpins)
            {
                model.PayCreditsToSpin();
            }
            else
            {
                model._spinType = SlotMachineModel.SpinType.Paid;
            }
            model.GenerateFinalBoard();
            SymbolSpriteData[][] board = scmm._finalBoard;
            model._currentPaylineResults = model.GetSpinResults(board);
            model.GetSpinResultSummary(model._spinType, model._currentPaylineResults, board);
            model.RunOnEndOfSpin();
            return model._currentSpinResultSummary;
        }
        finally
        {
            scmm.OnBeforeBoardGeneration -= force;
        }
    }

    static SpinResultSummary Evaluate(SlotMachineModel model, params int[] stops)
    {
        SymbolSpriteData[][] board;
        return model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(stops, out board);
    }

    static SymbolValue[] Reel(SlotMachineModel model, int reel)
    {
        return Array.ConvertAll(model._symbolCollectionManagerModel._finalBoard[reel], s => s._symbolValue);
    }

    // A wild standing in on a line multiplies its win: stacked, once for each wild; else once.
    [Fact]
    public void SubstitutionMultiplierMultipliesWinsByTheWildsOnTheLine()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        prefab.AddComponent<CustomSubstitutionMultiplier>()._multipliers.Add(new CustomSubstitutionMultiplier.Multiplier { _symbol = SymbolValue.Hi_Wild, _multiplier = 2 });
        Load(model, prefab);

        // Payline 3 reads Low4 Low4 Hi_Wild Hi_Wild Low4: five Low4 (200 line bets) with two wilds.
        Assert.Equal(200.0 / 20 * BET * 4, Evaluate(model, 11, 9, 2, 5, 5)._totalPayout, 6);
        model.GetCustomMechanics<CustomSubstitutionMultiplier>()._multipliers[0]._stack = false;
        Assert.Equal(200.0 / 20 * BET * 2, Evaluate(model, 11, 9, 2, 5, 5)._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    // The theme's substitutions become Mid2 on every reel and Mid3 on reel 1 only; the wild no
    // longer stands in.
    [Fact]
    public void CustomSubstitutionsReplaceTheThemesSubstitutes()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        prefab.AddComponent<CustomSubstitutions>();
        Load(model, prefab);

        // Payline 18 reads Mid1 Mid2 Hi_Wild: two Mid1 (2 line bets).
        Assert.Equal(2.0 / 20 * BET, Evaluate(model, 13, 2, 2, 21, 20)._totalPayout, 6);
        // Payline 14 reads Low3 Mid3 Low3 Low4: three Low3 (10 line bets).
        Assert.Equal(10.0 / 20 * BET, Evaluate(model, 7, 23, 24, 13, 0)._totalPayout, 6);
        // Payline 6 reads Low1 Mid2 Low1 Mid3 Mid2: three Low1 (5 line bets), Mid3 off reel 1.
        Assert.Equal(5.0 / 20 * BET, Evaluate(model, 10, 14, 16, 22, 14)._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    // Each reel showing the symbol the required number of times gives its free spins, which
    // replace the spin's own award; with _freeSpinsOnly, paid spins give none.
    [Fact]
    public void SymbolFreeSpinsAwardFreeSpinsForEachReelShowingTheSymbol()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var mechanic = prefab.AddComponent<CustomSymbolFreeSpins>();
        mechanic._symbol = SymbolValue.Hi_Scatter;
        mechanic._numberPerReelRequired = 1;
        mechanic._freeSpinsPerSymbol = 3;
        Load(model, prefab);

        // Reels 1, 3 and 4 show one Hi_Scatter each.
        SpinResultSummary summary = Evaluate(model, 16, 7, 17, 9, 4);
        Assert.Equal(9, summary._freeSpins);
        Assert.True(model.GetCustomMechanics<CustomSymbolFreeSpins>()._triggered);

        model.GetCustomMechanics<CustomSymbolFreeSpins>()._freeSpinsOnly = true;
        Assert.Equal(SlotMachineModel.FREE_SPINS, Evaluate(model, 16, 7, 17, 9, 4)._freeSpins);
        model.CustomMechanicsUnload();
    }

    // Three wheel symbols spin the wheels: an upgrade moves to the next wheel, one on the last wheel
    // pays the jackpot; the scatter pays the prize in bets. A spin without them has no prize.
    [Fact]
    public void UpgradeWheelPaysTheJackpotWhenEveryWheelUpgrades()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var wheel = prefab.AddComponent<CustomUpgradeWheel>();
        wheel._wheelSymbolValue = SymbolValue.Hi_Bonus;
        wheel._triggerCount = 3;
        // No prizes on either wheel: each spin lands on the upgrade.
        wheel._wheelData = new[] { new CustomUpgradeWheel.WheelInfo { _multipliers = new double[0] }, new CustomUpgradeWheel.WheelInfo { _multipliers = new double[0] } };
        wheel._jackpotMultiplier = 50;
        Load(model, prefab);
        wheel = model.GetCustomMechanics<CustomUpgradeWheel>();

        // Row 0 of reels 0 to 2 holds Hi_Bonus; nothing else pays.
        SpinResultSummary summary = Evaluate(model, 11, 12, 12, 19, 0);
        Assert.Equal(new[] { 0, 0 }, wheel._wheelPicks);
        Assert.Equal(50, wheel._prizeMultiplier);
        Assert.Equal(50 * BET, summary._totalPayout, 6);

        Evaluate(model, 2, 14, 13, 24, 6);
        Assert.Equal(0, wheel._prizeMultiplier);
        Assert.Empty(wheel._wheelPicks);
        model.CustomMechanicsUnload();
    }

    // A reel landing an expanding symbol turns all of it into that symbol when the roll allows.
    [Fact]
    public void ExpandingSymbolsFillTheirReel()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var expanding = prefab.AddComponent<ExpandingSymbols>();
        expanding._expandingSymbols = new[] { SymbolValue.Hi_Wild };
        expanding._expandProbabilityNormal = 1;
        Load(model, prefab);
        expanding = model.GetCustomMechanics<ExpandingSymbols>();

        // Reel 2 shows Hi_Wild in its middle row: the whole reel turns wild, and paylines 3 and 11
        // join payline 13's three Low3 (3 x 10 line bets and the 40 of three Hi_Scatter).
        SpinResultSummary summary = Spin(model, 16, 7, 17, 9, 4);
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Reel(model, 2));
        Assert.True(expanding._symbolsToExpand[2][1]._willExpand);
        Assert.Equal(70.0 / 20 * BET, summary._totalPayout, 6);

        expanding._expandProbabilityNormal = 0;
        summary = Spin(model, 16, 7, 17, 9, 4);
        Assert.Equal(SymbolValue.Low1, Reel(model, 2)[0]);
        Assert.False(expanding._symbolsToExpand[2][1]._willExpand);
        Assert.Equal(50.0 / 20 * BET, summary._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    // In free spins each scatter turns its reel wild; on paid spins the board stays.
    [Fact]
    public void FreeSpinScattersTurnTheirReelWild()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        prefab.AddComponent<CustomFsIntoWild>();
        Load(model, prefab);
        var mechanic = model.GetCustomMechanics<CustomFsIntoWild>();

        Assert.Equal(0, Spin(model, 15, 10, 6, 4, 23)._totalPayout);
        Assert.Empty(mechanic._swapReels);

        // The free reels: Hi_Scatter at the foot of reel 2; payline 17 then reads Low3 Low3 Hi_Wild.
        StartFreeSpins(model, 6);
        SpinResultSummary summary = Spin(model, 14, 0, 4, 14, 11);
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Reel(model, 2));
        Assert.Equal(new[] { 2 }, mechanic._swapReels);
        Assert.Equal(new[] { 2 }, mechanic._startSwapSymbols);
        Assert.Equal(10.0 / 20 * BET, summary._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    // The jackpot scatter pays the multiplier of its count above the trigger, capped at the highest
    // one the bet unlocks; a capped jackpot skips the win ratio check.
    [Fact]
    public void ScatterJackpotsPayTheJackpotTheBetUnlocks()
    {
        Host.Reset();
        // The theme's bonus symbol is the jackpot symbol (a scatter from three).
        SlotMachineModel model = Theme(text => text.Replace("Hi_Bonus", "Jackpot_Symbol"), SymbolValue.Jackpot_Symbol);
        GameObject prefab = Prefab();
        var jackpots = prefab.AddComponent<CustomScatterJackpots>();
        jackpots._triggerCount = 3;
        jackpots._jackpotMultipliers = new double[] { 10, 20, 30 };
        jackpots._minBetUnlock = new[] { 0, 1000 };
        Load(model, prefab);
        jackpots = model.GetCustomMechanics<CustomScatterJackpots>();

        // Five jackpot symbols, two above the trigger: the bet of 100 unlocks the first jackpot only.
        model._currentBetAmount = BET;
        SpinResultSummary summary = Evaluate(model, 11, 12, 12, 11, 11);
        Assert.Equal(10 * BET, summary._totalPayout, 6);
        Assert.True(summary.GetMechanicData<bool>("SKIP_RATIO_VERIFY"));

        model._currentBetAmount = 1000;
        summary = Evaluate(model, 11, 12, 12, 11, 11);
        Assert.Equal(1, jackpots._maxUnlocked);
        Assert.Equal(20 * BET, summary._totalPayout, 6);
        model.CustomMechanicsUnload();
    }

    // During free spins the wilds' multiplier is the one drawn for the number of free spins left;
    // paid spins are not multiplied.
    [Fact]
    public void FreeSpinsMultipliersMultiplyWildWinsByTheSpinsLeft()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        prefab.AddComponent<WildsMultiplier>()._configWeights = new TextAsset("# spins left: multiplier-weight\n5:3-1\n4:2-1");
        prefab.AddComponent<FreeSpinsMultipliers>();
        Load(model, prefab);
        var wilds = model.GetCustomMechanics<WildsMultiplier>();

        // Payline 11 reads Low4 Low4 Hi_Wild: three Low4 (10 line bets).
        Assert.Equal(10.0 / 20 * BET, Spin(model, 11, 9, 18, 17, 3)._totalPayout, 6);

        // The free reels: payline 18 reads Mid3 Hi_Wild, two Mid3 (5 line bets), with 5 spins left.
        StartFreeSpins(model, 6);
        Assert.Equal(3 * 5.0 / 20 * BET, Spin(model, 0, 13, 4, 5, 11)._totalPayout, 6);
        Assert.True(wilds._triggered);
        Assert.Single(wilds._wilds);
        Assert.Equal(3, wilds._wilds[0]._multiplier);
        model.CustomMechanicsUnload();
    }

    // The chosen option fixes the wilds' multiplier key and the count of a retrigger.
    [Fact]
    public void FreeSpinsWithMultipliersRetriggerTheChosenOptionsSpins()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var wilds = prefab.AddComponent<WildsMultiplier>();
        wilds._multiplierLogic = WildsMultiplier.MultiplierLogic.ConstantMultiplier;
        wilds._constantMulitplier = 3;
        prefab.AddComponent<FreeSpinsWithMultipliers>();
        Load(model, prefab);
        model.GetCustomMechanics<FreeSpinsWithMultipliers>().SetContinuousOption(FreeSpinsWithMultipliers.Multipliers.x3x5x8);

        // The free reels: payline 18's three Low4 with a wild (10 line bets, tripled) and three
        // Hi_Scatter (40 line bets, no wild): the retrigger gives the option's 20 spins.
        StartFreeSpins(model, 6);
        SpinResultSummary summary = Spin(model, 6, 5, 0, 11, 6);
        Assert.Equal((3 * 10.0 + 40.0) / 20 * BET, summary._totalPayout, 6);
        Assert.Equal(20, summary._freeSpins);
        model.CustomMechanicsUnload();
    }

    // The wilds' multiplier on every spin, and in free spins the extra multiplier on every win,
    // scatters too.
    [Fact]
    public void ConsistentWildMultipliersAddTheFreeSpinsMultiplier()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var wilds = prefab.AddComponent<WildsMultiplier>();
        wilds._multiplierLogic = WildsMultiplier.MultiplierLogic.SimpleShuffleBag;
        wilds._configWeights = new TextAsset("-1:2-1");
        prefab.AddComponent<ConsistentWildMultipliers>()._extraFreeSpinsMultiplier = 2;
        Load(model, prefab);

        Assert.Equal(2 * 10.0 / 20 * BET, Spin(model, 11, 9, 18, 17, 3)._totalPayout, 6);

        StartFreeSpins(model, 6);
        Assert.Equal((2 * 2 * 10.0 + 2 * 40.0) / 20 * BET, Spin(model, 6, 5, 0, 11, 6)._totalPayout, 6);
        model.CustomMechanicsUnload();
    }
}
