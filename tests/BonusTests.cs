using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Jobs of the bonus games, pick screens and the key economy, run through the game's own components.
public class BonusTests
{
    // A pick FX prefab and the parent it spawns under, as the option pick screen's scene holds them.
    [Fact]
    public void PickingAnOptionSpawnsItsFxAndPlaysItsSymbolAnimationOncePerPick()
    {
        Host.Reset();
        var fxPrefab = new GameObject("PickFx").transform;
        var fxParent = new GameObject("FxRoot").transform;
        var symbol = new GameObject("Symbol").AddComponent<SymbolAnimation>();
        int plays = 0;
        symbol.OnPlay += (anim, reelSymbol, state) => plays++;

        var go = new GameObject("Option");
        go.SetActive(false);
        var button = go.AddComponent<OptionPickScreenButton>();
        var animator = go.AddComponent<OptionPickScreenButtonAnimator>();
        animator._pickFxPrefab = fxPrefab;
        animator._fxParent = fxParent;
        animator._animation = symbol;
        go.SetActive(true);
        Host.Frame();

        button.StartPick();
        button.OnClickEvent();
        Assert.Equal(1, fxParent.childCount);
        Assert.Equal(Vector3.zero, fxParent.GetChild(0).localPosition);
        Assert.Equal(1, plays);

        // A second click before the next StartPick is not a pick.
        button.OnClickEvent();
        Assert.Equal(1, fxParent.childCount);
        Assert.Equal(1, plays);
    }

    // Brain, its saved data and the theme's key price, as the loading scene and the settings asset
    // set them up.
    static KeyManager KeysFor(string themeId, int price, out PersistedData pd)
    {
        var asset = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        var theme = new GameObject(themeId).AddComponent<SlotMachineLobbyConfig>();
        theme._id = themeId;
        asset._themeSpecificSettings._value = new[] { new ThemeSpecificSettings { _theme = theme, _unlockKeys = price } };
        var settingsGo = new GameObject("GameSettings");
        settingsGo.SetActive(false);
        settingsGo.AddComponent<GameSettings>()._asset = asset;
        settingsGo.SetActive(true);

        var brain = new GameObject("Brain").AddComponent<Brain>();
        brain._gameConsts = new GameConsts();
        pd = new PersistedData { unlockedMachines = new HashSet<string>() };
        brain._pd = pd;
        new DataPersister()._data = pd;
        return new GameObject("KeyManager").AddComponent<KeyManager>();
    }

    [Fact]
    public void PayingKeysUnlocksAMachineOnceAndNeverChargesTwice()
    {
        Host.Reset();
        KeyManager keys = KeysFor("Dragons", 3, out PersistedData pd);
        keys.SetKeys(4);

        Assert.True(keys.PayAndUnlockTheme("Dragons"));
        Assert.Contains("Dragons", pd.unlockedMachines);
        Assert.Equal(1, keys._keys);

        // Already unlocked: the keys paid are given back.
        keys.SetKeys(5);
        Assert.False(keys.PayAndUnlockTheme("Dragons"));
        Assert.Equal(5, keys._keys);

        // Short of keys: nothing is paid and nothing unlocks.
        pd.unlockedMachines.Clear();
        keys.SetKeys(2);
        Assert.False(keys.PayAndUnlockTheme("Dragons"));
        Assert.Empty(pd.unlockedMachines);
        Assert.Equal(2, keys._keys);
    }
}
