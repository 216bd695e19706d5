using System.Reflection;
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
}
