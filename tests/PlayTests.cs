using System;
using System.Collections.Generic;
using GamePlayer;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

// Playing a machine: the game boots as the Player starts it, enters the classic machine and spins.
public class PlayTests
{
    readonly ITestOutputHelper _out;

    public PlayTests(ITestOutputHelper output)
    {
        _out = output;
    }

    [Fact]
    public void Explore()
    {
        Host.Reset();
        Core.ClearRaw();
        RemoteSaves._firstSave = true;
        TuningDataManager._data = null;
        TuningDataManager.ResetCheckTime();
        var log = new List<string>();
        Application.LogCallback count = (message, stackTrace, type) =>
        {
            if (type != LogType.Log)
            {
                log.Add(type + ": " + message + "\n" + stackTrace);
            }
            else log.Add(message);
        };
        Application.logMessageReceived += count;
        ZENLANIX.Debug._handleLogCallback += count.Invoke;
        try
        {
            using (GameServer.Server server = Scenes.StartServer())
            {
                Scenes.Boot();
                Scenes.Run(() => GameLoadingManager._allLoadingDone && LoadingBackgroundController._instance == null, 30f);
                Scenes.Run(() => false, 5f);
                _out.WriteLine("state " + UiManager.instance._state);
            }
        }
        finally
        {
            foreach (var l in log) _out.WriteLine(l);
            ZENLANIX.Debug._handleLogCallback -= count.Invoke;
            Core.ClearRaw();
            TuningDataManager._data = null;
            Brain._loaded = false;
            Brain._fullyLoaded = false;
            GameLoadingManager._loaded = false;
            GameLoadingManager._allLoadingDone = false;
            Host.Reset();
        }
    }
}
