using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The classic machine played whole from the Player's start: a big win shows its text; scatters' free
// spins start, count down and end with their screens; and back in the lobby the classic tile opens
// the machine again.
public class MachineTests : IDisposable
{
    readonly List<string> _errors = new List<string>();
    GameServer.Server _server;

    public MachineTests()
    {
        Host.Reset();
        Application.logMessageReceived += Count;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Count;
        TestScene.Unload(_server);
    }

    void Count(string message, string stackTrace, LogType type)
    {
        if (type == LogType.Exception)
        {
            _errors.Add(message + "\n" + stackTrace);
        }
    }

    // A new player in the classic machine, whose server draws spins from the given seed.
    SlotMachineModel Start(int seed)
    {
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(seed));
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        return SlotMachine.instance._model;
    }

    // The player presses the spin button and plays until done() or the machine is ready again.
    static bool Spin(Func<bool> done = null)
    {
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        ui.Handle_spinButtonButtonDownEvent();
        ui.Handle_spinButtonButtonUpEvent(null);
        Host.RunUntil(() => !TestScene.InFirstMachine(), 5f);
        return Play(done);
    }

    // Frames (in game time: the spins are held) until done() or, with none, until the machine is
    // ready for a spin; the player taps the big-win text whenever it waits for a tap.
    static bool Play(Func<bool> done = null, float seconds = 30f)
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        return Host.RunUntil(() =>
        {
            if (done != null && done())
            {
                return true;
            }
            if (bigWin._isWaitingForInput)
            {
                bigWin.CustomBigWinOnClick();
            }
            return done == null && TestScene.InFirstMachine();
        }, seconds);
    }

    // The first spin wins more than ten times the bet: the big-win text counts up to the win.
    [Fact]
    public void ABigWinShowsItsText()
    {
        SlotMachineModel model = Start(29);
        BigWinText bigWin = Core.Get<BigWinText>();
        Assert.True(Spin(() => bigWin._isWaitingForInput));
        Assert.True(model._gotBigWin);
        Assert.True(bigWin._customBigWin._t.gameObject.activeSelf);
        string win = model._currentSpinResultSummary._totalPayout.ToString("N0");
        BigWinTextSkin label = bigWin._customBigWin._instantiatedObject.GetComponent<BigWinTextSkin>();
        Assert.True(Host.RunUntil(() => label._creditText.text == win, 20f));
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // The first spin's scatters win free spins: their start banner shows how many, they follow by
    // themselves counting down, and the last one shows their summary and ends them.
    [Fact]
    public void ScattersFreeSpinsStartCountDownAndEnd()
    {
        SlotMachineModel model = Start(22);
        BigWinText bigWin = Core.Get<BigWinText>();
        Assert.True(Spin(() => SlotMachine.instance._state == SlotMachine.State.FreeSpinsStartScreen && bigWin._isBlockingFlow));
        int won = model._numFreeSpins;
        Assert.True(won > 0);
        BigWinTextSkin label = bigWin._customBigWin._instantiatedObject.GetComponent<BigWinTextSkin>();
        Assert.True(Host.RunUntil(() => label._messageBox.text == won + " FREE SPINS WON!", 5f));
        // They follow by themselves, each one less, and the last shows their summary.
        var left = new List<int> { won };
        bool summary = false;
        Assert.True(Play(() =>
        {
            if (model._numFreeSpins != left[left.Count - 1])
            {
                left.Add(model._numFreeSpins);
            }
            summary |= SlotMachine.instance._state == SlotMachine.State.FreeSpinsSummary;
            return summary && !SlotMachine.instance._isFreeSpinningOrWonFreeSpins && TestScene.InFirstMachine();
        }, 60f));
        Assert.Equal(Enumerable.Range(0, won + 1).Reverse(), left);
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // Back in the lobby, a tap on the classic tile opens the classic machine again.
    [Fact]
    public void BackInTheLobbyTheClassicTileOpensTheMachine()
    {
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        UITileNew classic = Array.Find(UnityEngine.Object.FindObjectsOfType<UITileNew>(), tile => tile._theme != null && tile._theme._id == ClassicMachine.ID);
        Assert.NotNull(classic);
        classic.OnPointerClick(new PointerEventData { button = PointerEventData.InputButton.Left });
        Assert.True(Scenes.Run(() => UiManager.instance._state == UiState.SlotMachine && TestScene.InFirstMachine(), 30f));
        Assert.Equal(ClassicMachine.ID, SlotMachine.instance._themeConfig._id);
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }
}
