using System;
using GamePlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The settings and system dialogs, met as a new player meets them: the game boots as the Player
// starts it; the age gate asks for the player's age at the first start (LobbyTopBar), the version
// check offers the update (RemoteSaves.CheckVersion), and the options window holds the admin panel
// for an admin. Buttons are pressed as their prefabs' buttons press them.
public class SettingsTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        DataPersister.IsAdmin = false;
        DebugButtonsHandler._visibleHud = true;
        TestScene.AgeGateAnswer = "25";
        TestScene.Unload(_server);
    }

    static bool Shown(WindowV2 window)
    {
        return window != null && window._isShown;
    }

    static void Press(Component window, string button)
    {
        window.transform.Find(button).GetComponent<Button>().onClick.Invoke();
    }

    // An age typed on the age gate's keypad, then OK.
    static void EnterAge(AgeGateScreen gate, string age)
    {
        foreach (char digit in age)
        {
            Press(gate, "Digit" + digit);
        }
        Press(gate, "Ok");
        Scenes.Run(() => false, 0.5f);
    }

    // A new player is asked for their age: an age under 13 is refused, a second one locks the gate
    // for four hours, in which even an age over the limit is refused; once the lock has passed
    // (the server's clock moved on through the game's own time command) an age over it is taken
    // and the gate closes.
    [Fact]
    public void TheAgeGateRefusesAnAgeUnderTheLimitAndAcceptsOneOverItOnceTheLockHasPassed()
    {
        Host.Reset();
        TestScene.AgeGateAnswer = null;
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(() => Shown(AgeGateScreen.instance), 40f));
        AgeGateScreen gate = AgeGateScreen.instance;
        PersistedDataLog log = DataPersister.instance._log;

        EnterAge(gate, "12");
        Assert.True(gate.transform.Find("Error").gameObject.activeSelf);
        EnterAge(gate, "12");
        EnterAge(gate, "25");
        Assert.True(Shown(gate));
        Assert.False(log.seenAgeGateScreen);

        CudlrMelroNor.ChangeServerTime(new[] { "4.1" });
        Scenes.Run(() => false, 0.2f);
        EnterAge(gate, "25");
        Assert.True(log.seenAgeGateScreen);
        Assert.True(Scenes.Run(() => AgeGateScreen.instance == null, 5f));
    }

    // A first start whose server has the version given; the update dialog that shows once the
    // player has answered the age gate.
    UpdateDialog UpdateOffered(Action<GameServer.Server> version)
    {
        Host.Reset();
        _server = TestScene.FirstStart(version);
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 40f));
        return UpdateDialog.instance;
    }

    // A version that the server requires is above the app's: once the player has answered the age
    // gate the update dialog says so with no close or no-thanks button, and closing it is refused.
    [Fact]
    public void TheRequiredUpdateDialogCannotBeClosed()
    {
        UpdateDialog dialog = UpdateOffered(server => server.RequiredVersion = AppVersion._VersionNumber + 1);
        Assert.Equal(UpdateDialog.Mode.Required, dialog._mode);
        Assert.False(dialog._closeButton.activeSelf);
        Assert.False(dialog._noThanksButton.activeSelf);

        dialog.CloseButton();
        Scenes.Run(() => false, 2f);
        Assert.True(Shown(UpdateDialog.instance));
    }

    // A version that the server offers, above the app's, shows the update dialog that can be
    // closed; once the player says no thanks, the version check offers it no more, until the
    // server offers a newer one.
    [Fact]
    public void AnOptionalUpdateIsOfferedOnceAVersion()
    {
        UpdateDialog dialog = UpdateOffered(server => server.OptionalVersion = AppVersion._VersionNumber + 1);
        Assert.Equal(UpdateDialog.Mode.Optional, dialog._mode);
        Assert.True(dialog._closeButton.activeSelf);
        TestScene.Tap(dialog._noThanksButton.transform);
        Assert.True(Scenes.Run(() => UpdateDialog.instance == null, 5f));

        RemoteSaves.instance.CheckVersion();
        Assert.False(Scenes.Run(() => UpdateDialog.instance != null, 3f));
        _server.OptionalVersion++;
        RemoteSaves.instance.CheckVersion();
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 5f));
    }

    // An optional update closed with its Close button is not offered at the next start on the
    // device, and is offered again once the server offers a newer version.
    [Fact]
    public void AnOptionalUpdateClosedIsNotOfferedAtTheNextStart()
    {
        int version = AppVersion._VersionNumber + 1;
        UpdateDialog dialog = UpdateOffered(server => server.OptionalVersion = version);
        TestScene.Tap(dialog._closeButton.transform);
        Assert.True(Scenes.Run(() => UpdateDialog.instance == null, 5f));
        Host.Pause(true);
        Host.Quit();
        _server.Dispose();

        Host.Reset();
        _server = TestScene.Start(server => server.OptionalVersion = version);
        Assert.True(Scenes.Run(() => Brain._fullyLoaded, 40f));
        Assert.False(Scenes.Run(() => UpdateDialog.instance != null, 5f));
        _server.OptionalVersion++;
        RemoteSaves.instance.CheckVersion();
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 5f));
    }

    // The options' notifications switch shows the saved setting: on for a new player, off once
    // the player has turned notifications off. When the game goes to the background the tuning's
    // reminders are scheduled a day apart, and none once notifications are off.
    [Fact]
    public void TheNotificationsSwitchShowsTheSettingAndTheRemindersAreScheduledInTheBackground()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        OptionsScreen options = OpenOptions();
        Assert.True(options._notificationsToggle._state);
        GCM.calls.Clear();
        Host.Pause(true);
        Assert.Contains(GCM.calls, call => call.Contains("Free coins!") && call.EndsWith(" in 86400 s"));
        Assert.Contains(GCM.calls, call => call.Contains("We miss you!") && call.EndsWith(" in 172800 s"));
        Host.Pause(false);

        TestScene.Tap(options._notificationsToggle);
        options.CloseButton();
        Assert.True(Scenes.Run(() => OptionsScreen.instance == null, 5f));
        Assert.False(OpenOptions()._notificationsToggle._state);
        GCM.calls.Clear();
        Host.Pause(true);
        Assert.DoesNotContain(GCM.calls, call => call.StartsWith("ScheduleLocalNotif"));
    }

    // The Player's end is the player leaving the game and quitting it: the next start on the
    // device loads what the first one saved then, so it asks no age and finds no crash.
    [Fact]
    public void TheNextStartAfterThePlayersEndLoadsTheFirstStartsAnswers()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        Host.Pause(true);
        Host.Quit();
        _server.Dispose();

        Host.Reset();
        TestScene.AgeGateAnswer = null;
        _server = TestScene.Start();
        Assert.True(Scenes.Run(() => Brain._fullyLoaded, 40f));
        Assert.False(Scenes.Run(() => AgeGateScreen.instance != null, 5f));
        Assert.True(DataPersister.instance._log.seenAgeGateScreen);
        Assert.Equal(0, DataPersister.instance._log.crashes);
    }

    // A player who is not an admin opens the options and finds no admin panel; an admin (the
    // flag set as the game's admin check sets it) finds the panel, and its console button starts
    // the CUDLR console.
    [Fact]
    public void AnAdminsOptionsShowThePanelWhoseConsoleButtonStartsTheConsole()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));

        OptionsScreen options = OpenOptions();
        Assert.False(options._debugButtons.activeSelf);
        Assert.Null(options.GetComponentInChildren<OptionsScreenDebugButtons>(true));
        options.CloseButton();
        Assert.True(Scenes.Run(() => OptionsScreen.instance == null, 5f));

        DataPersister.IsAdmin = true;
        options = OpenOptions();
        Assert.True(options._debugButtons.activeSelf);
        OptionsScreenDebugButtons panel = options.GetComponentInChildren<OptionsScreenDebugButtons>();
        Assert.False(CUDLR.Server.Enabled);
        panel._cudlr._button.onClick.Invoke();
        Assert.True(Scenes.Run(() => CUDLR.Server.Enabled, 5f));
    }

    // The options, opened unless they are open.
    static OptionsScreen Options()
    {
        return Shown(OptionsScreen.instance) ? OptionsScreen.instance : OpenOptions();
    }

    // The admin panel's page arrow of this name.
    static void TurnPage(string arrow)
    {
        TestScene.Tap(Options().GetComponentInChildren<OptionsScreenDebugButtons>(), arrow);
    }

    // The admin panel's button of this label, on the page shown.
    static void TapAdmin(string label)
    {
        TestScene.Tap(Array.Find(Options().GetComponentsInChildren<DebugButton>(), b => b._text.text == label)._button);
        Scenes.Run(() => OptionsScreen.instance == null, 2f);
    }

    // An admin in the first machine turns the panel's four pages with its arrows, round between
    // the first and the last: Hide HUD fades the top bar and the machine's bar; the save game
    // manager (whose save lists the game), the memory panel, the gameplay tracker (on the UI
    // canvas, counting a spin) and the final board open; DC: Pinata +1 counts a pinata for the
    // daily challenge; nothing throws.
    [Fact]
    public void AnAdminTurnsThePanelsPagesAndItsButtonsOpenWhatTheyName()
    {
        Host.Reset();
        // Seeded draws: the first spin wins no free spins.
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(5));
        int exceptions = 0;
        Application.logMessageReceived += (message, stack, type) => exceptions += type == LogType.Exception ? 1 : 0;
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        DataPersister.IsAdmin = true;
        OptionsScreenDebugButtons panel = OpenOptions().GetComponentInChildren<OptionsScreenDebugButtons>();
        Scenes.Run(() => false, 0.2f);
        DebugPage[] pages = panel.GetComponentsInChildren<DebugPage>(true);
        Assert.Equal(4, pages.Length);
        Assert.True(pages[0].gameObject.activeSelf);
        TurnPage("PreviousPage");
        Assert.True(pages[3].gameObject.activeSelf && !pages[0].gameObject.activeSelf);
        TapAdmin("Hide HUD");
        Assert.Equal(0f, LobbyTopBar.instance._rootCanvasGroup.alpha);
        Assert.Equal(0f, UiManager.instance._slotMachineUi._rootCanvasGroup.alpha);

        TurnPage("PreviousPage");
        TapAdmin("Save Game\nManager");
        TestScene.Tap(SaveGameWindow.instance, "Save");
        Assert.True(Scenes.Run(() => SaveGameWindow.instance.GetComponentInChildren<SaveGameNode>() != null, 2f));
        TestScene.Tap(SaveGameWindow.instance, "Close");
        Assert.True(Scenes.Run(() => SaveGameWindow.instance == null, 2f));
        TapAdmin("Show Debug UI");
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<DebugUI>());
        TapAdmin("Gameplay Tracker");
        Assert.Equal(GameLoadingManager.instance._uiCanvas, DebugGameplayTracker.instance.transform.parent);
        string output = DebugGameplayTracker.instance._outputText.text;
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        ui.Handle_spinButtonButtonDownEvent();
        ui.Handle_spinButtonButtonUpEvent(null);
        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == 1 && TestScene.InFirstMachine(), 20f));
        Assert.NotEqual(output, DebugGameplayTracker.instance._outputText.text);
        TapAdmin("Debug\nFinal Board");
        Assert.Equal(5, UnityEngine.Object.FindObjectOfType<FinalBoardDebug>()._contentRoot.childCount);

        TurnPage("NextPage");
        TapAdmin("DC: Pinata +1");
        Assert.Equal(1, DailyChallengeManager._questDict[Quest.Type.PinataX]._progress);
        Assert.Equal(0, exceptions);
    }

    static OptionsScreen OpenOptions()
    {
        LobbyTopBar.instance.OptionsButtonPressed();
        Assert.True(Scenes.Run(() => Shown(OptionsScreen.instance), 5f));
        return OptionsScreen.instance;
    }
}
