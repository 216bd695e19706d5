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

    // A version that the server requires is above the app's: once the player has answered the age
    // gate the update dialog says so with no close or no-thanks button, and closing it is refused.
    [Fact]
    public void TheRequiredUpdateDialogCannotBeClosed()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server => server.RequiredVersion = AppVersion._VersionNumber + 1);
        Assert.True(Scenes.Run(() => Shown(UpdateDialog.instance), 40f));
        UpdateDialog dialog = UpdateDialog.instance;
        Assert.Equal(UpdateDialog.Mode.Required, dialog._mode);
        Assert.False(dialog._closeButton.activeSelf);
        Assert.False(dialog._noThanksButton.activeSelf);

        dialog.CloseButton();
        Scenes.Run(() => false, 2f);
        Assert.True(Shown(UpdateDialog.instance));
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

    static OptionsScreen OpenOptions()
    {
        LobbyTopBar.instance.OptionsButtonPressed();
        Assert.True(Scenes.Run(() => Shown(OptionsScreen.instance), 5f));
        return OptionsScreen.instance;
    }
}
