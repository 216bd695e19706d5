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
        System.IO.Directory.Delete(Application.persistentDataPath, true);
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
                server.Draws = new System.Random(1);
                Scenes.Boot();
                Scenes.Run(() => GameLoadingManager._allLoadingDone && LoadingBackgroundController._instance == null, 30f);
                Assert.True(Scenes.Run(() => SlotMachine.instance != null && SlotMachine.instance._themeLoaded && UiManager.instance._slotMachineUi != null && UiManager.instance._slotMachineUi._slotMachineButtonStatus, 20f));
                _out.WriteLine("state " + UiManager.instance._state + " coins " + (double)DataPersister.instance._data.numCoins);
                log.Add("=== SPIN ===");
                UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
                ui.Handle_spinButtonButtonDownEvent();
                ui.Handle_spinButtonButtonUpEvent(null);
                Scenes.Run(() => false, 0.2f);
                _out.WriteLine("spinning " + SlotMachine.instance._isSpinning + " state " + SlotMachine.instance._state);
                bool done = Scenes.Run(() => SlotMachine.instance._state == SlotMachine.State.Idle && !SlotMachine.instance._isHandlingEndOfSpin, 20f);
                _out.WriteLine("done " + done + " state " + SlotMachine.instance._state + " coins " + (double)DataPersister.instance._data.numCoins + " win " + SlotMachine.instance._lastSpinResultSummary);
                log.Add("=== AUTO ===");
                SlotMachine.instance.SetAutoSpin(true);
                SlotMachine.instance.SpinReels(false);
                Scenes.Run(() => false, 120f);
                _out.WriteLine("after auto: state " + SlotMachine.instance._state + " coins " + (double)DataPersister.instance._data.numCoins + " spins " + DataPersister.instance._data.numSpins);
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
