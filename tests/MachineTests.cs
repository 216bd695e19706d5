using System;
using System.Collections.Generic;
using System.Linq;
using GamePlayer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// The classic machine played whole from the Player's start: a big win shows its text until a tap;
// scatters' free spins start, count down and end with their screens; back in the lobby the classic
// tile opens the machine again; the bet buttons move the bet; a quick stop lands on the paid board;
// the side bar's paytable button opens the paytable, which pages.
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
        PressSpin();
        Host.RunUntil(() => !TestScene.InFirstMachine(), 5f);
        return Play(done);
    }

    // The player's finger on the machine's spin button (its EventTrigger): down, held for the
    // given seconds of game time, and up.
    internal static void PressSpin(float hold = 0f)
    {
        EventTrigger spin = UiManager.instance._slotMachineUi._spinButton.GetComponent<EventTrigger>();
        var finger = new PointerEventData { button = PointerEventData.InputButton.Left };
        spin.OnPointerDown(finger);
        Host.Run(hold);
        spin.OnPointerUp(finger);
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
                TestScene.Tap(bigWin._clickCaptureCanvas.GetComponent<Button>());
            }
            return done == null && TestScene.InFirstMachine();
        }, seconds);
    }

    // The first spin wins more than ten times the bet: the big-win text counts up to the win, and
    // a tap on the screen ends it and the machine is ready again.
    [Fact]
    public void ABigWinShowsItsTextUntilATap()
    {
        SlotMachineModel model = Start(29);
        BigWinText bigWin = Core.Get<BigWinText>();
        Assert.True(Spin(() => bigWin._isWaitingForInput));
        Assert.True(model._gotBigWin);
        Assert.True(bigWin._customBigWin._t.gameObject.activeSelf);
        string win = model._currentSpinResultSummary._totalPayout.ToString("N0");
        BigWinTextSkin label = bigWin._customBigWin._instantiatedObject.GetComponent<BigWinTextSkin>();
        Assert.True(Host.RunUntil(() => label._creditText.text == win, 20f));
        Assert.False(Host.RunUntil(() => !bigWin._isBlockingFlow, 5f));
        Assert.True(Play());
        Assert.False(bigWin._isBlockingFlow);
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // The free spins' summary banner shows its label alone: the start banner's label is gone.
    [Fact]
    public void FreeSpinsSummaryShowsOnlyItsOwnLabel()
    {
        Start(22);
        BigWinText bigWin = Core.Get<BigWinText>();
        Assert.True(Spin(() => SlotMachine.instance._state == SlotMachine.State.FreeSpinsStartScreen && bigWin._isBlockingFlow));
        Assert.True(Play(() => SlotMachine.instance._state == SlotMachine.State.FreeSpinsSummary && bigWin._customBigWin._t.gameObject.activeSelf, 60f));
        Assert.Single(bigWin._customBigWin._t.GetComponentsInChildren<BigWinTextSkin>().Where(skin => skin._creditText != null));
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

    // A press and release of the spin button spins once and charges the bet; a hold past the
    // auto-spin time turns auto-spin on, which spins on by itself until a tap turns it off.
    [Fact]
    public void TheSpinButtonSpinsAndAHoldAutoSpinsUntilATap()
    {
        SlotMachineModel model = Start(5);
        PersistedData save = DataPersister.instance._data;
        double coins = save.numCoins;
        Assert.True(Spin());
        Assert.Equal(1, model._numSpins);
        Assert.Equal(coins - model.GetBetAmount() + model._currentSpinResultSummary._totalPayout, save.numCoins, 6);
        PressSpin(UiManager.instance._slotMachineUi._holdTimeForAutoSpin + 0.1f);
        Assert.True(SlotMachine.instance._isAutoSpinning);
        Assert.True(Play(() => model._numSpins >= 4));
        PressSpin();
        Assert.False(SlotMachine.instance._isAutoSpinning);
        Assert.True(Play());
        int spins = model._numSpins;
        Assert.False(Host.RunUntil(() => model._numSpins > spins, 5f));
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // The bet buttons, tapped in the machine: max bet raises the bet to the highest, bet - lowers
    // it a step and bet + raises it again but no higher, with the quest bar playing their effects;
    // the bet cycle goes round the ladder, top bet included.
    [Fact]
    public void TheBetButtonsMoveTheBet()
    {
        SlotMachineModel model = Start(5);
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        double first = model._currentBetAmount;
        TestScene.Tap(ui._maxBet.GetComponent<Button>());
        double max = model._currentBetAmount;
        Assert.True(max > first);
        TestScene.Tap(ui._betMinus.GetComponent<Button>());
        Assert.True(model._currentBetAmount < max);
        TestScene.Tap(ui._betPlus.GetComponent<Button>());
        Assert.Equal(max, model._currentBetAmount);
        TestScene.Tap(ui._betPlus.GetComponent<Button>());
        Assert.Equal(max, model._currentBetAmount);
        // The bet cycle drops from the top bet to the lowest, then climbs the whole ladder.
        var cycled = new List<double>();
        for (int i = 0; i <= model._betAmounts.Length; i++)
        {
            TestScene.Tap(ui._betCycle);
            cycled.Add(model._currentBetAmount);
        }
        Assert.Equal(model._betAmounts.Append(model._betAmounts[0]), cycled);
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // A second press of the spin button, early or late in the spin, stops the reels on the board
    // that was paid, spin after spin.
    [Fact]
    public void AQuickStopLandsOnThePaidBoard()
    {
        SlotMachineModel model = Start(7);
        int quickStops = 0;
        ReelSpinManager.instance.OnQuickStop += () => quickStops++;
        for (int spin = 0; spin < 12; spin++)
        {
            PressSpin();
            Host.Run(spin % 2 == 0 ? 0.3f : 0.7f);
            PressSpin();
            Assert.True(Play());
            Assert.Equal(spin + 1, quickStops);
            SymbolSpriteData[][] board = model._symbolCollectionManagerModel._finalBoard;
            ReelController[] reels = ReelSpinManager.instance._reels;
            for (int reel = 0; reel < reels.Length; reel++)
            {
                for (int row = 0; row < 3; row++)
                {
                    Assert.Equal(board[reel][row]._symbolValue, reels[reel]._symbolsVisible[row]._SymbolValue);
                }
            }
        }
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // A win's paylines shown without looping, as auto-spin shows them: all wins pulse together,
    // then each win in turn, and then the paylines report that they are done.
    [Fact]
    public void PaylinesShownWithoutLoopingReportDone()
    {
        SlotMachineModel model = Start(5);
        for (int spin = 0; spin < 20 && (spin == 0 || model._currentPaylineResults.Count == 0); spin++)
        {
            Assert.True(Spin());
        }
        Assert.NotEmpty(model._currentPaylineResults);
        bool done = false;
        PaylineController.instance.ResetForSpin();
        PaylineController.instance.AddDoneShowingResultsCallback(() => done = true, true);
        PaylineController.instance.ShowPaylineResults(model._currentPaylineResults, false, false, true);
        Assert.True(Host.RunUntil(() => done, 20f));
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }

    // In the machine, the side bar's paytable button opens the paytable on its first page; its
    // forward and back buttons page through it.
    [Fact]
    public void TheSidebarsPaytableButtonOpensThePaytableWhichPages()
    {
        Start(5);
        TestScene.Tap(LobbyTopBar.instance.transform.Find("Menu").GetComponent<Button>());
        Assert.True(Scenes.Run(() => Sidebar.instance != null && Sidebar.instance._isShown, 5f));
        TestScene.Tap(Sidebar.instance._paytableButton);
        Paytable paytable = null;
        Assert.True(Scenes.Run(() => (paytable = UnityEngine.Object.FindObjectOfType<Paytable>()) != null && paytable._isShown, 5f));
        // The pages shown.
        Transform pages = paytable._rootPages;
        Func<int[]> shown = () => Enumerable.Range(0, pages.childCount).Where(page => pages.GetChild(page).gameObject.activeSelf).ToArray();
        Assert.True(Host.RunUntil(() => pages.childCount > 1 && shown().SequenceEqual(new[] { 0 }), 5f));
        // Outside a tournament it has no tournament page.
        Assert.Null(pages.GetComponentInChildren<LayoutTournament>(true));
        TestScene.Tap(paytable._forwardButton.GetComponent<Button>());
        Assert.Equal(new[] { 1 }, shown());
        TestScene.Tap(paytable._backButton.GetComponent<Button>());
        Assert.Equal(new[] { 0 }, shown());
        Assert.True(_errors.Count == 0, string.Join("\n", _errors));
    }
}
