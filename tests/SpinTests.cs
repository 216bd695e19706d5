using System.Reflection;
using UnityEngine;
using Xunit;

// A spin's payout: the "classic" theme's tuning (Resources/tuning - classic.txt) is loaded into the
// slot machine model as UiManager does when a theme opens, a board is made from its base reel strips
// at given stops, and the model evaluates it as a spin's mid outcome does
// (SymbolCollectionManagerModel.GetSpinResultSummaryForIndexes).
public class SpinTests
{
    const double BET = 100;

    // The prefabs' serialized private fields, set as the asset loader would.
    static void SetField(object target, string name, object value)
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

    static SlotMachineModel LoadClassicTheme()
    {
        new DataPersister();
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

        // internal, as UiManager (same assembly) calls it when the theme opens
        typeof(SlotMachineModel).GetMethod("SetupForTheme", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, new object[] { theme });
        model._symbolCollectionManagerModel.SetupForTheme(theme);
        model._symbolCollectionManagerModel.LoadSymbols(theme.GetSymbols(false));
        model._lastBetAmount = BET;
        model._spinType = SlotMachineModel.SpinType.Paid;
        return model;
    }

    [Fact]
    public void BoardFromTheReelsPaysWhatThePaytableSays()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicTheme();
        Assert.Equal(20, model._spinResolver._numPayLines);

        SymbolSpriteData[][] board;
        SpinResultSummary win = model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 2, 14, 13, 24, 6 }, out board);
        // The middle row (payline 1) is Low3 Low3 Low3 Low4 Low1: three Low3 pay 10 line bets of 20.
        Assert.Equal(new[] { SymbolValue.Low3, SymbolValue.Low3, SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Low1 },
            new[] { board[0][1]._symbolValue, board[1][1]._symbolValue, board[2][1]._symbolValue, board[3][1]._symbolValue, board[4][1]._symbolValue });
        Assert.Equal(10.0 / 20 * BET, win._totalPayout, 6);
        Assert.Equal(3, win._highestOak);
        Assert.Equal(0, win._freeSpins);

        SpinResultSummary nothing = model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 22, 16, 23, 21, 8 }, out board);
        Assert.Equal(0, nothing._totalPayout);
        Assert.False(nothing._containsAnyWin);
    }

    [Fact]
    public void WildStandsInForTheLineAndThreeScattersAwardFreeSpins()
    {
        Host.Reset();
        SlotMachineModel model = LoadClassicTheme();

        SymbolSpriteData[][] board;
        SpinResultSummary summary = model._symbolCollectionManagerModel.GetSpinResultSummaryForIndexes(new[] { 16, 7, 17, 9, 4 }, out board);
        // Payline 14 (rows 0 1 1 1 0) reads Low3 Low3 Hi_Wild Mid3 Mid1: the wild makes three Low3
        // (10 line bets). Three Hi_Scatter anywhere pay 40 line bets and award the free spins.
        Assert.Equal(SymbolValue.Hi_Wild, board[2][1]._symbolValue);
        Assert.Equal((10.0 + 40.0) / 20 * BET, summary._totalPayout, 6);
        Assert.Equal(SlotMachineModel.FREE_SPINS, summary._freeSpins);
        Assert.Single(summary._freeSpinsPaylines);
        Assert.Equal(3, summary._freeSpinsPaylines[0]._symbolPositions.Length);
    }
}
