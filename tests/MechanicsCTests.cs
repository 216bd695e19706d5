using System;
using System.Collections.Generic;
using System.Linq;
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
    SlotMachineModel _model;

    // The statics the tests change, put back: the mechanics' hooks (unloaded as the machine
    // unloads them), the reels' view and spin manager, the settings, the server spins, and the
    // count of the save's callbacks registered this frame (each model registers one), which the
    // game's frame resets.
    public void Dispose()
    {
        if (_model != null && _model._customMechanics != null)
        {
            _model.CustomMechanicsUnload();
        }
        ReelManagerView.instance = null;
        ReelSpinManager.instance = null;
        GameSettings.instance = null;
        ServerSpinsManager._useServerSpinsOverride = true;
        DataPersister.instance.Update();
    }

    // The classic theme as its prefab holds it (one extra symbol below each reel, three symbols at
    // most on a reel), its tuning changed by tuning, its bonus symbol bonus, playing from its local
    // tuning (server spins off, as the game turns them off for a spin it decides itself), with a
    // player's save, the Brain's coins and random generators (seeded).
    SlotMachineModel Theme(Func<string, string> tuning = null, SymbolValue bonus = SymbolValue.Hi_Bonus)
    {
        SlotMachineModel model = LoadClassicTheme();
        _model = model;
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
        DataPersister.instance._loadedData = true;
        model._data = pd;
        model._brain._credits = new CreditBalanceModel(CreditBalanceModel.CreditType.Coins);
        model._creditBalance = model._brain._credits;
        ServerSpinsManager._useServerSpinsOverride = false;
        return model;
    }

    // The reels' view of the machine (its reels are built only while a machine is shown).
    static ReelManagerView NewReelsView()
    {
        var go = new GameObject("ReelManagerView");
        go.SetActive(false);
        return go.AddComponent<ReelManagerView>();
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

    // The tuning with a reel set of that name holding the base strips.
    static Func<string, string> BaseStripsAs(string name)
    {
        return text =>
        {
            int start = text.IndexOf("[base_reel]") + "[base_reel]".Length;
            return text + "\n[" + name + "]" + text.Substring(start, text.IndexOf("\n[", start) - start);
        };
    }

    // A spin's model part as SlotMachine.SpinReelsCor and SlotMachineModel.GenerateAndApplyFinalBoard
    // run it (a paid spin's payment, the XP and the coins won aside), the reels stopping where the
    // test bench forces them (the overrides of SymbolCollectionManagerModel.OnBeforeBoardGeneration).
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
    }

    // In a big bonus (started by MapProgressBonus) the reels are the bonus reel set, one reel stays
    // locked while free spins last, and wins with a wild take the multiplier drawn from the weights
    // of the win's range; the bonus ends with the free spins.
    [Fact]
    public void WildMultiplierBigBonusMultipliesWildWinsByTheirRangesMultiplier()
    {
        Host.Reset();
        SlotMachineModel model = Theme(BaseStripsAs("special_reel"));
        ReelManagerView.instance = NewReelsView();
        GameObject prefab = Prefab();
        var bonus = prefab.AddComponent<CustomWildMultiplierBigBonus>();
        // Wins under 5 bets draw x2, others x3.
        bonus._winRanges = new[] { 5f, 1000f };
        bonus._weightsPerWinRangeRaw = new[] { "1\n0", "0\n1" };
        bonus._multiplierValuesRaw = "2,3";
        bonus._namedReel = SlotMachineSpinResolverModel.NamedReelsType.special_reel;
        bonus._lockedReel = 4;
        Load(model, prefab);
        bonus = model.GetCustomMechanics<CustomWildMultiplierBigBonus>();

        StartFreeSpins(model, 1);
        bonus.StartBigBonus(0);
        // Payline 11's three Low4 with a wild: 10 line bets (half a bet).
        SpinResultSummary summary = Spin(model, 11, 9, 18, 17, 3);
        Assert.Equal(2 * 10.0 / 20 * BET, summary._totalPayout, 6);
        Assert.Equal(2f, summary.GetMechanicData<float>(CustomWildMultiplierBigBonus.WILD_MULT));
        Assert.True(model._symbolCollectionManagerModel.IsReelLocked(4));

        summary = Spin(model, 11, 9, 18, 17, 3);
        Assert.False(bonus._active);
        Assert.False(model._symbolCollectionManagerModel.IsReelLocked(4));
        Assert.Equal(10.0 / 20 * BET, summary._totalPayout, 6);
    }

    // In free spins the collectible symbols add up over the spins; from the first threshold reel
    // 4 locks filled with the swap symbol, until the free spins end.
    [Fact]
    public void SymbolsLockingReelsLockTheLastReelOnceEnoughSymbolsAreCollected()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var locking = prefab.AddComponent<CustomSymbolsLockingReels>();
        locking._collectibleSymbol = SymbolValue.Low1;
        locking._symbolToSwapTo = SymbolValue.Hi_Wild;
        locking._reel5LockSymbolCount = 2;
        locking._reel4LockSymbolCount = 100;
        locking._reel3LockSymbolCount = 200;
        Load(model, prefab);
        locking = model.GetCustomMechanics<CustomSymbolsLockingReels>();

        // The free reels at their first stops show three Low1.
        StartFreeSpins(model, 2);
        Spin(model, 0, 0, 0, 0, 0);
        Assert.Equal(3, locking._result._numSymbols);
        Assert.True(locking._lockedReel5ThisSpin);
        Assert.True(model._symbolCollectionManagerModel.IsReelLocked(4));

        Spin(model, 0, 0, 0, 0, 0);
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Reel(model, 4));
        Assert.True(locking._result._lockReel5);
        Assert.False(model._symbolCollectionManagerModel.IsReelLocked(4));
    }

    // From the second free spin a weighted set of reels stops at the wild position and stays
    // locked; the locks go when the free spins are over.
    [Fact]
    public void StickyWildsLockTheirReelsOnTheWildsDuringFreeSpins()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        ReelManagerView.instance = NewReelsView();
        GameObject prefab = Prefab();
        var sticky = prefab.AddComponent<CustomStickyWildsFreeSpins>();
        // Row 0 of free reels 1 and 3 holds a wild at stop 3; the first set (no reels) weighs nothing.
        sticky._forcedReelPos = 3;
        sticky._weightsMap = new[] { new CustomStickyWildsFreeSpins.Weights { weight = 0, reels = new int[0] }, new CustomStickyWildsFreeSpins.Weights { weight = 1, reels = new[] { 1, 3 } } };
        Load(model, prefab);
        SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;

        StartFreeSpins(model, 2);
        Spin(model, 0, 0, 0, 0, 0);
        Assert.False(scmm.HasLockedReels());

        Spin(model, 0, 0, 0, 0, 0);
        Assert.Equal(SymbolValue.Hi_Wild, Reel(model, 1)[0]);
        Assert.Equal(SymbolValue.Hi_Wild, Reel(model, 3)[0]);
        Assert.True(scmm.IsReelLocked(1) && scmm.IsReelLocked(3));

        Spin(model, 0, 0, 0, 0, 0);
        Assert.False(scmm.HasLockedReels());
    }

    // The reels' mystery symbols (SP1, here in place of the base strips' Low4) show what the
    // replacement bags draw: one bag per mystery symbol, or a group that fills SP1, SP2, ...
    [Fact]
    public void SymbolReplacementShowsTheDrawnSymbolInPlaceOfTheMystery()
    {
        Host.Reset();
        SlotMachineModel model = Theme(InSection("base_reel", "Low4", "SP1"));
        GameObject prefab = Prefab();
        prefab.AddComponent<CustomSymbolReplacement>()._globalWeights = new[] { new CustomSymbolReplacement.SymbolReplacementWeight { _specialSymbolToReplace = SymbolValue.Hi_Special1, _replacementSymbol = SymbolValue.Mid1, _weight = 1 } };
        Load(model, prefab);

        // Reel 3 at stop 24 shows Low2 SP1 Low1.
        Spin(model, 2, 14, 13, 24, 6);
        Assert.Equal(new[] { SymbolValue.Low2, SymbolValue.Mid1, SymbolValue.Low1 }, Reel(model, 3));

        model.CustomMechanicsUnload();
        var replacement = prefab.GetComponent<CustomSymbolReplacement>();
        replacement._useGroupWeights = true;
        replacement._groupWeights = new[] { new CustomSymbolReplacement.Weights { weight = 1, replacements = new[] { SymbolValue.Mid2 } } };
        Load(model, prefab);
        Spin(model, 2, 14, 13, 24, 6);
        Assert.Equal(SymbolValue.Mid2, Reel(model, 3)[1]);
    }

    // The mystery's symbol is drawn for the reel set's game type (CustomGameTypeWeights).
    [Fact]
    public void SymbolReplacementByGameTypeShowsTheGameTypesSymbol()
    {
        Host.Reset();
        SlotMachineModel model = Theme(InSection("base_reel", "Low4", "SP1"));
        GameObject prefab = Prefab();
        var types = prefab.AddComponent<CustomGameTypeWeights>();
        // The base reels always play game type 1.
        types._usedReelTypes = new[] { SlotMachineSpinResolverModel.NamedReelsType.base_reel };
        types._gameTypeWeights = "0\n1";
        var replacement = prefab.AddComponent<CustomSymbolReplacementByGameType>();
        replacement.executionOrder = 1;
        replacement._gameModeReplacementData = new[] { new CustomSymbolReplacementByGameType.GameModeReplacementData { _gameMode = SlotMachineSpinResolverModel.NamedReelsType.base_reel, _mysterySymbols = new[] { SymbolValue.Hi_Special1 }, _oneValuePerGameType = true, _symbolValuePerGameTypeRaw = "Mid1\nMid2" } };
        Load(model, prefab);

        Spin(model, 2, 14, 13, 24, 6);
        Assert.Equal(new[] { SymbolValue.Low2, SymbolValue.Mid2, SymbolValue.Low1 }, Reel(model, 3));
    }

    // One symbol for the mystery on every reel, unless a reel's own draw overrides it.
    [Fact]
    public void SymbolReplacementPerReelLetsAReelDrawItsOwnSymbol()
    {
        Host.Reset();
        SlotMachineModel model = Theme(InSection("base_reel", "Low4", "SP1"));
        GameObject prefab = Prefab();
        var replacement = prefab.AddComponent<CustomSymbolReplacementPerReel>();
        replacement._globalWeights = new[] { new SymbolValueWeightPair { _symbolValue = SymbolValue.Mid1, _weight = 1 } };
        replacement._weightsPerReel = new CustomSymbolReplacementPerReel.WeightsPerReel[5];
        for (int i = 0; i < 5; i++)
        {
            replacement._weightsPerReel[i] = new CustomSymbolReplacementPerReel.WeightsPerReel { _weights = new SymbolValueWeightPair[0] };
        }
        replacement._weightsPerReel[3] = new CustomSymbolReplacementPerReel.WeightsPerReel { _chanceToOverride = 1, _weights = new[] { new SymbolValueWeightPair { _symbolValue = SymbolValue.Mid3, _weight = 1 } } };
        replacement._multiReelOverrides = new CustomSymbolReplacementPerReel.MultiReelOverride[0];
        Load(model, prefab);

        // SP1 stands at the foot of reel 0 and in the middle of reel 3.
        Spin(model, 2, 14, 13, 24, 6);
        Assert.Equal(SymbolValue.Mid1, Reel(model, 0)[2]);
        Assert.Equal(SymbolValue.Mid3, Reel(model, 3)[1]);
    }

    // Each progress symbol at the end of a spin fills the map's bar; a full bar moves the map a
    // step and gives the step's feature: the wheel pays its coins at once. While free spins are on
    // the bar keeps filling without a step.
    [Fact]
    public void MapProgressBonusStepsOnAndPaysTheWheelWhenTheBarFills()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var map = prefab.AddComponent<MapProgressBonus>();
        map._progressBarSymbol = SymbolValue.Hi_Wild;
        // Step 0 gives the wheel, step 1 nothing; two symbols fill each step's bar; the wheel's one
        // slice is 3 line bets in coins.
        map._featurePerMapStepRaw = "0\n5";
        map._progressBarSymbolsForMapStepRaw = "2\t2\n2\t2";
        map._wheelWeightsRaw = "0\t3\t1";
        map._progressBarPointsKey = "map_points";
        map._mapStepKey = "map_step";
        map._allMapBetsKey = "map_bets";
        map._allMapBetsCountKey = "map_bet_count";
        map._prevStepBetsKey = "step_bets";
        map._prevStepBetsCountKey = "step_bet_count";
        Load(model, prefab);
        map = model.GetCustomMechanics<MapProgressBonus>();

        // Two wilds.
        Spin(model, 11, 9, 2, 5, 5);
        Assert.True(map._gotStepIncrease);
        Assert.Equal(MapProgressBonus.MapProgressBonusType.Wheel, map._currentMapStepPrize);
        Assert.Equal(1, map.MapStep);
        Assert.Equal(0, map._currentPoints);
        Assert.Equal(3 * BET / 20, model._data.numCoins, 6);
        Assert.Equal(1, model._data.bonusGamesPlayed);

        StartFreeSpins(model, 1);
        Spin(model, 11, 9, 2, 5, 5);
        Assert.False(map._gotStepIncrease);
        Assert.Equal(2, map._currentPoints);
        Assert.Equal(1, map.MapStep);
    }

    // A machine whose bonus trigger T fills its meter of 3 from the bonus points of Hi_Scatter
    // (CustomBonusPoints), with bonus credits from Hi_Wild; setTrigger hands T the points and its
    // meter size. The spin lands three Hi_Scatter (a full meter) and a wild's credits.
    SpinResultSummary SpinAFullMeter<T>(out SlotMachineModel model, Action<T, CustomBonusPoints> setTrigger) where T : CustomMechanics
    {
        Host.Reset();
        model = Theme();
        GameObject prefab = Prefab();
        var points = prefab.AddComponent<CustomBonusPoints>();
        points._bonusPointsSymbol = SymbolValue.Hi_Scatter;
        points._bonusCreditSymbols.Add(SymbolValue.Hi_Wild);
        setTrigger(prefab.AddComponent<T>(), points);
        Load(model, prefab);
        return Spin(model, 16, 7, 17, 9, 4);
    }

    // The bonus points of a spin (CustomBonusPoints) fill the meter; a full meter plays the bonus
    // game on that spin, or without bonus credits empties and skips it.
    [Fact]
    public void SuperMonkeyBonusTriggerStartsTheBonusGameWhenTheMeterFills()
    {
        SpinResultSummary summary = SpinAFullMeter<SuperMonkeyBonusTrigger>(out SlotMachineModel model, (trigger, points) => { trigger._cbp = points; trigger._pointsForTrigger = 3; });
        Assert.Equal(1, summary._minigamePlays);
        Assert.Equal(0, SuperMonkeyBonusTrigger._currentPoints);
        Assert.False(SuperMonkeyBonusTrigger._skipBonus);

        model.GetCustomMechanics<CustomBonusPoints>().ResetBonusCredits();
        // Three Hi_Scatter, no wild.
        summary = Spin(model, 5, 8, 9, 0, 4);
        Assert.Equal(0, summary._minigamePlays);
        Assert.Equal(0, SuperMonkeyBonusTrigger._currentPoints);
        Assert.True(SuperMonkeyBonusTrigger._skipBonus);
    }

    // Survivors' meter: a full meter with bonus credits plays the bonus game, and the trigger is the
    // one its wheel reads the credits through.
    [Fact]
    public void SurvivorsBonusTriggerStartsTheBonusGameWhenTheMeterFills()
    {
        SpinResultSummary summary = SpinAFullMeter<SurvivorsBonusTrigger>(out SlotMachineModel model, (trigger, points) => { trigger._cbp = points; trigger._pointsForTrigger = 3; });
        Assert.Equal(1, summary._minigamePlays);
        Assert.Equal(0, SurvivorsBonusTrigger._currentPoints);
        Assert.Same(model.GetCustomMechanics<SurvivorsBonusTrigger>(), SurvivorsBonusTrigger.instance);
    }

    // Each wheel spin (as SurvivorsBonusWheelMechanicView runs it) pays the slice under each active
    // survivor: coins are the slice's value times the bonus credits; a team-up brings in the next
    // survivor.
    [Fact]
    public void SurvivorsBonusWheelPaysTheSlicesUnderTheActiveSurvivors()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        GameObject prefab = Prefab();
        var slice = new SurvivorsBonusWheelMechanic.WheelSliceInfo { type = BonusWheelPrizeType.CoinValue, value = 2 };
        prefab.AddComponent<SurvivorsBonusWheelMechanic>()._slices = new[] { slice, slice, slice, slice };
        Load(model, prefab);
        var wheel = model.GetCustomMechanics<SurvivorsBonusWheelMechanic>();
        // The machine's spin list: a big win is 20 bets.
        var spins = new GameObject("ReelSpinManager");
        spins.SetActive(false);
        ReelSpinManager.instance = spins.AddComponent<ReelSpinManager>();
        ReelSpinManager.instance._reelSpinList = spins.AddComponent<ReelSpinList>();
        ReelSpinManager.instance._reelSpinList._bigWinAmount = 20;
        Spin(model, 2, 14, 13, 24, 6);

        wheel._credits = 100;
        wheel._survivorsActivated = new[] { true, false, false, false };
        wheel.RandomizePrizes();
        Assert.Single(wheel._winningPrizes);
        Assert.Equal(200, wheel._winnings);
        Assert.Equal(200, model._data.numCoins);
        Assert.Equal(200, model._currentSpinResultSummary._totalPayout);

        foreach (BonusWheelPrize prize in wheel._slicePrizes)
        {
            prize._type = BonusWheelPrizeType.Teamup;
        }
        wheel._playerSurvivorId = 1;
        wheel.RandomizePrizes();
        Assert.Equal(new[] { true, true, false, false }, wheel._survivorsActivated);
        Assert.Equal(200, wheel._winnings);
    }

    // The survivor picked in the machine's survivor select (SurvivorsIntro, which
    // SurvivorsBonusTriggerView opens under the machine) stands in for Mid7: Mid7 takes the
    // survivor's skin, as its "r" variant, and the survivor's name, which the game's messages show
    // for the symbol.
    [Fact]
    public void SurvivorPickedInTheIntroGivesMid7ItsSkinAndName()
    {
        Host.Reset();
        GameServer.Server server = FirstStart();
        try
        {
            Assert.True(GamePlayer.Scenes.Run(InFirstMachine, 40f));
            var skinsGo = new GameObject("SymbolAnimationSkinOverrides");
            skinsGo.SetActive(false);
            skinsGo.AddComponent<SymbolAnimationSkinOverrides>()._defaultAnimations = new List<SymbolAnimationSkinOverrides.SkinSettings>
            {
                new SymbolAnimationSkinOverrides.SkinSettings { _symbol = SymbolValue.Mid7, _name = "aiai", _symbolName = "AiAi" },
                new SymbolAnimationSkinOverrides.SkinSettings { _symbol = SymbolValue.Mid6, _name = "meemee", _symbolName = "MeeMee" },
            };
            skinsGo.SetActive(true);
            var introGo = new GameObject("SurvivorsIntro");
            introGo.SetActive(false);
            SurvivorsIntro intro = introGo.AddComponent<SurvivorsIntro>();
            SetField(intro, "_skipButton", new GameObject("Skip"));
            introGo.transform.SetParent(SlotMachine.instance.transform);
            introGo.SetActive(true);
            intro.SetSourceFromClick(true);

            intro.OnSelect(1);
            SymbolAnimationSkinOverrides.SkinSettings mid7 = SymbolAnimationSkinOverrides.instance.GetSkin(SymbolValue.Mid7);
            Assert.Equal("meemeer", mid7._name);
            Assert.Equal("MeeMee", mid7._symbolName);
        }
        finally
        {
            SymbolAnimationSkinOverrides.instance = null;
            Unload(server);
        }
    }

    // Three jackpot symbols start the respins: each respin adds symbols from its row of weights,
    // and they go on until one adds none; each jackpot symbol's prize is paid as the jackpot
    // scatter's payout, and a full board wins the grand.
    [Fact]
    public void JackpotRespinsAddJackpotSymbolsAndAFullBoardWinsTheGrand()
    {
        Host.Reset();
        // The theme's bonus symbol is the jackpot symbol (a scatter from three); the respins fill
        // the other cells from the jackpot reel set.
        SlotMachineModel model = Theme(text => BaseStripsAs("jackpot_replace_grand")(text.Replace("Hi_Bonus", "Jackpot_Symbol")), SymbolValue.Jackpot_Symbol);
        GameObject prefab = Prefab();
        var respins = prefab.AddComponent<CustomSingleSymbolReelJackpotRespins>();
        // Every jackpot symbol's prize is 50 line bets in coins.
        respins._prizeData = "50\t1\t1\t1";
        respins._jackpotBase = "1000\n500\n100";
        respins._respinTriggerAmount = 3;
        respins._respinResetAmount = 1;
        // Row i weighs the count a respin ends with from 3 + i symbols, column j for 3 + j: from
        // three a respin ends with five, from five with five.
        respins._respinData = "0\t0\t1\n0\t0\t1\n0\t0\t1";
        respins._respinDataBonus = "";
        Load(model, prefab);
        respins = model.GetCustomMechanics<CustomSingleSymbolReelJackpotRespins>();

        // Row 0 of reels 0 to 2 holds the jackpot symbol.
        SpinResultSummary summary = Spin(model, 11, 12, 12, 19, 0);
        Assert.True(respins._triggered);
        Assert.Equal(new[] { 2, 0 }, respins._respinResults);
        Assert.Equal(2, respins._respinPositions.Count);
        Assert.Equal(5, model._symbolCollectionManagerModel.NumFinalBoardSymbols(SymbolValue.Jackpot_Symbol, model._symbolCollectionManagerModel._finalBoard));
        PaylineResult jackpot = model._currentPaylineResults.Find(r => r._symbol == SymbolValue.Jackpot_Symbol);
        Assert.Equal(5 * 50.0 / 20, jackpot._payOut, 6);
        Assert.False(summary.GetMechanicData<bool>("DP_JACKPOT"));

        // Every respin ends with fifteen symbols: the board is full.
        model.CustomMechanicsUnload();
        prefab.GetComponent<CustomSingleSymbolReelJackpotRespins>()._respinData = string.Join("\n", Enumerable.Repeat(string.Concat(Enumerable.Repeat("0\t", 12)) + "1", 13));
        Load(model, prefab);
        summary = Spin(model, 11, 12, 12, 19, 0);
        Assert.True(summary.GetMechanicData<bool>("DP_JACKPOT"));
        Assert.Equal(15, model._symbolCollectionManagerModel.NumFinalBoardSymbols(SymbolValue.Jackpot_Symbol, model._symbolCollectionManagerModel._finalBoard));
    }

    // DragonsPearlMechanic with one prize, one respin and one wild multiplier, x2, in every band.
    static void LoadPearlWithWildMultiplier(SlotMachineModel model)
    {
        GameObject prefab = Prefab();
        var pearl = prefab.AddComponent<DragonsPearlMechanic>();
        pearl._prizeData = "50\t1\t1\t1\t1\t1";
        pearl._multiplierData = "2\t1\t1";
        pearl._respinData = "1";
        pearl._respinDataBonus = "1";
        pearl._wildMultiplierData = "2\t1\t1\t1\t1\t1";
        Load(model, prefab);
    }

    // Outside respins, wins with a wild take the multiplier of their payout's band: in free spins
    // always, on paid spins by the band's chance (none for wins under one bet).
    [Fact]
    public void DragonsPearlMultipliesWildWinsInFreeSpins()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        LoadPearlWithWildMultiplier(model);

        // Payline 11's three Low4 with a wild: 10 line bets.
        SpinResultSummary summary = Spin(model, 11, 9, 18, 17, 3);
        Assert.Equal(10.0 / 20 * BET, summary._totalPayout, 6);
        Assert.False(summary.HasMechanicData(DragonsPearlMechanic.WILD_MULTIPLIER_KEY));

        // The free reels: payline 18's two Mid3 with a wild, 5 line bets.
        StartFreeSpins(model, 2);
        summary = Spin(model, 0, 13, 4, 5, 11);
        Assert.Equal(2 * 5.0 / 20 * BET, summary._totalPayout, 6);
        Assert.Equal(2f, summary.GetMechanicData<float>(DragonsPearlMechanic.WILD_MULTIPLIER_KEY));
    }

    // A spin whose jackpot symbols pay skips the wild multiplier: none is reported, even after a
    // free spin whose wild win was multiplied.
    [Fact]
    public void DragonsPearlReportsNoWildMultiplierOnAJackpotSpin()
    {
        Host.Reset();
        SlotMachineModel model = Theme(text => text.Replace("Hi_Bonus", "Jackpot_Symbol"), SymbolValue.Jackpot_Symbol);
        LoadPearlWithWildMultiplier(model);

        StartFreeSpins(model, 1);
        SpinResultSummary summary = Spin(model, 0, 13, 4, 5, 11);
        Assert.Equal(2f, summary.GetMechanicData<float>(DragonsPearlMechanic.WILD_MULTIPLIER_KEY));

        // Row 0 of reels 0 to 2 holds the jackpot symbol.
        summary = Spin(model, 11, 12, 12, 19, 0);
        Assert.Contains(model._currentPaylineResults, r => r._symbol == SymbolValue.Jackpot_Symbol && r._payOut > 0);
        Assert.False(summary.HasMechanicData(DragonsPearlMechanic.WILD_MULTIPLIER_KEY));
    }

    // The win streak starts on reel 4: landing its wild stack position is a free first step, then
    // each paying spin with the streak's reel on the stack locks it and moves one reel left, where
    // the bonus reels land the wild stack; a spin that doesn't go on resets the streak.
    [Fact]
    public void WinStreakMovesLeftOnEachWinAndResetsOnALoss()
    {
        Host.Reset();
        const string strip = "Hi_Wild\tHi_Wild\tHi_Wild\tLow1\tLow2\tLow3\tMid1\tMid2\tMid3\n";
        SlotMachineModel model = Theme(text => text + "\n[special_reel]\n" + string.Concat(Enumerable.Repeat(strip, 5)));
        GameObject prefab = Prefab();
        prefab.AddComponent<CustomWinStreak>();
        Load(model, prefab);
        var streak = model.GetCustomMechanics<CustomWinStreak>();
        bool reset = false;
        streak.OnReset += () => reset = true;
        SymbolCollectionManagerModel scmm = model._symbolCollectionManagerModel;

        // Reel 4 stops at the wild stack's position (0): the free first step.
        Spin(model, 8, 10, 6, 19, 0);
        Assert.True(streak._freebie);
        Assert.Equal(4, streak._currentReel);
        Assert.True(scmm.IsReelLocked(4));

        // The middle row's three Low3 pay.
        Spin(model, 2, 14, 13, 24, 0);
        Assert.Equal(3, streak._currentReel);

        // The bonus reels: reel 3 lands its wild stack, the others pay nothing.
        Spin(model, 3, 3, 6, 6, 6);
        Assert.Equal(new[] { SymbolValue.Hi_Wild, SymbolValue.Hi_Wild, SymbolValue.Hi_Wild }, Reel(model, 3));
        Assert.True(reset);
        Assert.Equal(4, streak._currentReel);
        Assert.False(scmm.HasLockedReels());
    }

    // Each spin the theme's persistent jackpot tracks (SlotMachineModel.OnSpinReels) adds its bet
    // to the jackpot and counts a trigger when a tracked symbol shows; enough triggers win it.
    // Here free spins (their XP off, as the settings say), which it may leave untracked.
    [Fact]
    public void PersistentJackpotTracksTheSpinsAndTheirTriggers()
    {
        Host.Reset();
        SlotMachineModel model = Theme();
        var settings = new GameObject("GameSettings");
        settings.SetActive(false);
        GameSettings.instance = settings.AddComponent<GameSettings>();
        GameSettings.instance._asset = settings.AddComponent<GameSettingsAsset>();
        GameSettings.instance._asset._giveXpInFreeSpins = new BoolOvr(false);
        var spins = new GameObject("ReelSpinManager");
        spins.SetActive(false);
        ReelSpinManager.instance = spins.AddComponent<ReelSpinManager>();
        ReelSpinManager.instance._reelSpinList = spins.AddComponent<ReelSpinList>();
        GameObject prefab = Prefab();
        prefab.AddComponent<PresistentJackpotMechanics>()._trackedSymbols.Add(SymbolValue.Hi_Scatter);
        Load(model, prefab);
        var jackpot = model.GetCustomMechanics<PresistentJackpotMechanics>();
        PresistentJackpotModel.Data data = jackpot._data;
        double start = data._jackpotValue;
        data._maxTriggerCount = 1;
        // The free reels at stop 6 of reel 0 show a Hi_Scatter.
        model._symbolCollectionManagerModel.OnBeforeBoardGeneration += (overrides, phase) => overrides[0] = 6;

        StartFreeSpins(model, 2);
        model.PayCreditsToSpin();
        model.GenerateAndApplyFinalBoard();
        Assert.Equal(1, data._numSpins);
        Assert.Equal(start + BET / 10, data._jackpotValue, 6);
        Assert.Equal(1, data._triggerCount);
        Assert.True(jackpot._triggered);
        Assert.Equal(SymbolValue.Hi_Scatter, jackpot._symbolPositions[0]._symbolValue);

        jackpot._trackSymbolsDuringFreeSpins = false;
        model.PayCreditsToSpin();
        model.GenerateAndApplyFinalBoard();
        Assert.Equal(1, data._numSpins);
        Assert.False(jackpot._triggered);
    }
}
