using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jobs of the UI: the window manager and the lobby's UiManager.
public class UiTests
{
    // The scene's UI objects as the loading scene holds them: settings, Brain and its cameras, the
    // lobby's bars, UiManager with its dimming layer, and the window manager.
    static UiManager Scene(PrefabFootprintConfig footprint, out Image dim)
    {
        var asset = new GameObject("GameSettingsAsset").AddComponent<GameSettingsAsset>();
        asset._footprint._value = footprint;
        asset._themes._value = new SlotMachineLobbyConfig[0];
        new GameObject("GameSettings").AddComponent<GameSettings>()._asset = asset;

        var cameras = new GameObject("Cameras").AddComponent<CameraLocator>();
        cameras._ui = new GameObject("UiCamera").AddComponent<Camera>();
        cameras._uiTk2d = new GameObject("UiTk2d").AddComponent<tk2dCamera>();
        new GameObject("Brain").AddComponent<Brain>();
        new DataPersister();
        new GameObject("Loading").AddComponent<AsynchronousLoadingManager>();
        new GameObject("TuningData").AddComponent<TuningDataManager>();
        var top = new GameObject("TopBar", typeof(uGUICanvasAutoScaler)).AddComponent<LobbyTopBar>();
        top._buttons = new tk2dFcButtonWrapper[0];
        top._mainScreenTop = top.gameObject.AddComponent<UIComponent>();
        new GameObject("BottomBar", typeof(RectTransform), typeof(uGUICanvasAutoScaler)).AddComponent<LobbyBottomBar>()._buttons = new tk2dFcButtonWrapper[0];

        var uiGo = new GameObject("UiManager");
        uiGo.SetActive(false);
        var ui = uiGo.AddComponent<UiManager>();
        ui._canvas = uiGo.AddComponent<Canvas>();
        ui._debugText = new GameObject("Debug").AddComponent<TMPro.TextMeshProUGUI>();
        ui._backToLobbyLoadingScreen = new GameObject("BackToLobby");
        dim = new GameObject("Dim").AddComponent<Image>();
        dim.gameObject.SetActive(false);
        ui._blackLayers = new[] { new UiManager.BlackLayer { _style = UiManager.BlackLayer.Style.Textured, _img = dim } };
        uiGo.SetActive(true);

        var windows = new GameObject("WindowManager").AddComponent<WindowManager>();
        windows._backClickButton = new GameObject("BackClick").AddComponent<Button>();
        windows._backClickBlock = windows._backClickButton.gameObject.AddComponent<Image>();
        Host.Frame();
        return ui;
    }

    static GameObject WindowPrefab(string name)
    {
        var prefab = new GameObject(name, typeof(WindowV2));
        Host.RegisterResource(name, prefab);
        return prefab;
    }

    // While the game loads, the window manager holds requests back; the device conflict screen is
    // forced through, dims what is under it, and takes the dim with it when it closes. The gold
    // pass request asked for meanwhile still waits for the game to finish loading.
    [Fact]
    public void AForcedWindowOpensOverTheDimWhileLoadingAndQueuedOnesWait()
    {
        Host.Reset();
        var footprint = ScriptableObject.CreateInstance<PrefabFootprintConfig>();
        footprint.deviceGuidConflict = "DeviceGuidConflict";
        footprint.goldPass = "GoldPass";
        WindowPrefab(footprint.deviceGuidConflict);
        WindowPrefab(footprint.goldPass);
        UiManager ui = Scene(footprint, out Image dim);

        ui.ShowGoldPass();
        ui.ShowDeviceGuidConflictScreen();
        Assert.Single(WindowManager.instance._currentWindows);
        WindowV2 window = WindowManager.instance._currentWindows[0];
        Assert.Equal("DeviceGuidConflict(Clone)", window.name);
        Assert.Equal(UiState.FullScreenWindow, ui._state);
        Assert.True(dim.gameObject.activeSelf);
        Host.Run(0.5f);
        Assert.True(window._isShown);
        Assert.Equal(0.88f, dim.color.a, 2);

        Assert.True(window.TryHide());
        Host.Run(0.5f);
        Assert.True(window == null);
        Assert.Empty(WindowManager.instance._currentWindows);
        Assert.False(dim.gameObject.activeSelf);
        Assert.Equal(UiState.Lobby, ui._state);
        Assert.False(WindowManager.instance.IsShowingWindow());
    }
}
