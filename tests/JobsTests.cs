using System;
using GamePlayer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The jobs the game offers from its lobby, each reached as the player reaches it: the game boots
// as the Player starts it (stand-in server, first scene, host loop in real time), then the lobby's
// buttons call the game's own entry methods and the windows open through its WindowManager.
public class JobsTests : IDisposable
{
    GameServer.Server _server;

    // A first start, up to the lobby with the loading screen gone.
    void Boot()
    {
        Host.Reset();
        if (Environment.GetEnvironmentVariable("JOBS_LOG") != null) { Application.logMessageReceived += (m, st, t) => System.IO.File.AppendAllText("/tmp/jobs-test.log", "U" + t + ": " + m + (t == LogType.Exception ? st : "") + "\n"); ZENLANIX.Debug._handleLogCallback += (m, st, t) => System.IO.File.AppendAllText("/tmp/jobs-test.log", t + ": " + m + (t == LogType.Exception ? st : "") + "\n"); }
        Core.ClearRaw();
        RemoteSaves._firstSave = true;
        TuningDataManager._data = null;
        TuningDataManager.ResetCheckTime();
        _server = Scenes.StartServer();
        Scenes.Boot();
        Assert.True(Scenes.Run(() => GameLoadingManager._allLoadingDone && LoadingBackgroundController._instance == null, 30f));
    }

    // Back to a game that has not loaded, as the other tests expect.
    public void Dispose()
    {
        if (_server != null)
        {
            _server.Dispose();
        }
        Core.ClearRaw();
        TuningDataManager._data = null;
        Brain._loaded = false;
        Brain._fullyLoaded = false;
        GameLoadingManager._loaded = false;
        GameLoadingManager._allLoadingDone = false;
        Host.Reset();
    }

    static bool Run(Func<bool> done, float seconds = 5f)
    {
        return Scenes.Run(done, seconds);
    }

    static T Shown<T>() where T : WindowV2
    {
        T window = null;
        Run(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null && window._isShown);
        Assert.True(window != null && window._isShown, typeof(T).Name + " is not shown");
        return window;
    }

    static Button ButtonOf(WindowV2 window, string name)
    {
        return window.transform.Find(name).GetComponent<Button>();
    }

    // The top bar's options button opens the options; its sound switch turns the game's sound
    // effects off: the setting is saved and the mixer's effects level fades to silence.
    [Fact]
    public void OptionsSoundSwitchTurnsTheSoundEffectsOff()
    {
        Boot();
        Assert.True(DataPersister.instance._data.sounds);
        LobbyTopBar.instance.OptionsButtonPressed();
        OptionsScreen options = Shown<OptionsScreen>();

        ButtonOf(options, "Sound").onClick.Invoke();
        Run(() => false, 1.2f);

        Assert.False(DataPersister.instance._data.sounds);
        Assert.False(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Important));
        Assert.True(AudioPlayer.instance._masterMixer.GetFloat("sfxVolume", out float level));
        Assert.Equal(-80f, level);
        Assert.True(AudioPlayer.instance.GetGroupEnabled(AudioPlayer.SoundGroup.Music));
    }
}
