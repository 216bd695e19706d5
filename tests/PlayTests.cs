using System;
using System.Collections.Generic;
using GamePlayer;
using UnityEngine;
using Xunit;

// Playing a machine: the game boots as the Player starts it, a new player is taken into the first
// theme of the lobby (the classic machine, Resources/tuning - classic.txt), and spins with the
// machine's spin button or the device's space key; the device's back key leaves it. Spin outcomes
// come from the stand-in server, drawn from a seeded source.
public class PlayTests
{
    // Boots a first start with the server's draws seeded, runs until the game has entered the
    // machine and it is ready to spin, runs the play, then leaves a game that has not loaded.
    static void Play(int seed, Action play)
    {
        Host.Reset();
        var errors = new List<string>();
        Application.LogCallback count = (message, stackTrace, type) =>
        {
            // An exception, or a spin whose win differs from what the server's outcome says.
            if (type == LogType.Exception || message.Contains("Mismatch"))
            {
                errors.Add(message);
            }
        };
        Application.logMessageReceived += count;
        ZENLANIX.Debug._handleLogCallback += count.Invoke;
        GameServer.Server server = null;
        try
        {
            server = TestScene.FirstStart(started => started.Draws = new System.Random(seed));
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
            play();
            Assert.Empty(errors);
        }
        finally
        {
            ZENLANIX.Debug._handleLogCallback -= count.Invoke;
            TestScene.Unload(server);
        }
    }

    static double Coins
    {
        get { return DataPersister.instance._data.numCoins; }
    }

    // A press and release of the machine's spin button, then frames until the spin's end has run.
    static SpinResultSummary Spin()
    {
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        ui.Handle_spinButtonButtonDownEvent();
        ui.Handle_spinButtonButtonUpEvent(null);
        Assert.True(SlotMachine.instance._isSpinning);
        Assert.True(RunUntil(TestScene.InFirstMachine, 20f));
        return SlotMachine.instance._lastSpinResultSummary;
    }

    // Frames until done(); the player taps the big-win text whenever it waits for a tap.
    static bool RunUntil(Func<bool> done, float seconds)
    {
        BigWinText bigWin = Core.Get<BigWinText>();
        return Host.RunUntil(() =>
        {
            if (bigWin._isWaitingForInput)
            {
                bigWin.CustomBigWinOnClick();
            }
            return done();
        }, seconds);
    }

    // The new player's first spin: each reel stops showing the board the spin's outcome made, the
    // win is what the paytable pays for that board (and what the server's outcome said), the
    // balance loses the bet and gains the win, and the machine is ready for the next spin.
    [Fact]
    public void ANewPlayerEntersTheClassicMachineAndASpinPaysWhatThePaytableSaysForTheBoardShown()
    {
        Play(23, () =>
        {
            SlotMachine machine = SlotMachine.instance;
            Assert.Equal(UiState.SlotMachine, UiManager.instance._state);
            Assert.Equal(ClassicMachine.ID, machine._themeId);
            double before = Coins;
            double bet = machine._model.GetBetAmount();

            SpinResultSummary summary = Spin();

            SymbolSpriteData[][] board = machine._model._symbolCollectionManagerModel._finalBoard;
            ReelController[] reels = ReelSpinManager.instance._reels;
            Assert.Equal(5, reels.Length);
            for (int reel = 0; reel < reels.Length; reel++)
            {
                Assert.Equal(3, reels[reel]._symbolsVisible.Length);
                for (int row = 0; row < 3; row++)
                {
                    Assert.Equal(board[reel][row]._symbolValue, reels[reel]._symbolsVisible[row]._SymbolValue);
                }
            }
            double lines = 0;
            foreach (PaylineResult result in machine._spinResolver.ProcessSpinResult(board))
            {
                lines += result._payOut;
            }
            Assert.True(lines > 0);
            Assert.Equal(lines * bet, summary._totalPayout, 6);
            Assert.Equal(ServerSpinsManager.GetCurrentSpin().GetRoundedWinRatio() * bet, summary._totalPayout, 6);
            Assert.Equal(before - bet + summary._totalPayout, Coins, 6);
            // The top bar's balance counts up to it.
            CreditBalance shown = CreditBalance.instanceTotalCredits;
            Assert.True(Host.RunUntil(() => shown._actualCredits == Coins && shown._displayedCredits == Coins, 10f));
            Assert.True(UiManager.instance._slotMachineUi._spinButton.Enabled);
        });
    }

    // Scatters award free spins: three pay and give five, each one more gives one more. The free
    // spins follow by themselves, cost no bet, and the spin after them is paid again.
    [Fact]
    public void ScattersAwardFreeSpinsOneMoreForEachScatterPastThreeAndTheyCostNoBet()
    {
        Play(22, () =>
        {
            SlotMachineModel model = SlotMachine.instance._model;
            double bet = model.GetBetAmount();
            double before = Coins;

            SpinResultSummary trigger = Spin();
            int scatters = SlotMachineSpinResolverModel.GetSymbolPositions(SymbolValue.Hi_Scatter, model._symbolCollectionManagerModel._finalBoard).Count;
            Assert.True(scatters >= 4);
            Assert.Equal(5 + scatters - 3, trigger._freeSpins);
            // The scatter win of the spin that won them is carried into the free spins' total.
            Assert.Equal(before - bet + trigger._freeSpinCarryOver, Coins, 6);

            for (int left = trigger._freeSpins - 1; left >= 0; left--)
            {
                double coins = Coins;
                Assert.True(RunUntil(() => SlotMachine.instance._isSpinning, 10f));
                Assert.Equal(SlotMachineModel.SpinType.FreeSpin, model._spinType);
                Assert.Equal(left, model._numFreeSpins);
                Assert.True(RunUntil(() => TestScene.InFirstMachine() || model._numFreeSpins < left, 20f));
                Assert.Equal(coins + model._currentSpinResultSummary._totalPayout, Coins, 6);
            }
            Assert.True(RunUntil(TestScene.InFirstMachine, 20f));

            double after = Coins;
            Spin();
            Assert.Equal(SlotMachineModel.SpinType.Paid, model._spinType);
            Assert.Equal(after - bet + SlotMachine.instance._lastSpinResultSummary._totalPayout, Coins, 6);
        });
    }

    // The host presses a device key for a frame and releases it.
    static void PressKey(KeyCode key)
    {
        Input.SetKey(key, true);
        Host.Frame();
        Input.SetKey(key, false);
        Host.Frame();
    }

    // The device's keys reach the game (Brain.Update): space spins in the machine; the back key
    // there asks whether to go back to the lobby, and a yes takes the player there; in the lobby,
    // with the HUD hidden by the admin panel's Hide HUD, the back key shows it again and asks
    // nothing.
    [Fact]
    public void TheDevicesSpaceKeySpinsAndItsBackKeyLeavesTheMachineOrShowsAHiddenHud()
    {
        Play(23, () =>
        {
            PressKey(KeyCode.Space);
            Assert.True(SlotMachine.instance._isSpinning);
            Assert.True(RunUntil(TestScene.InFirstMachine, 20f));

            PressKey(KeyCode.Escape);
            Assert.True(Scenes.Run(() => GenericDialog.instance != null && GenericDialog.instance._isShown, 5f));
            Assert.Equal("Are You Sure?", GenericDialog.instance._title1.text);
            TestScene.Tap(GenericDialog.instance, "Yes");
            Assert.True(Scenes.Run(() => UiManager.instance._state == UiState.Lobby && !UiManager.instance._inStateTransition, 20f));

            DebugButtonsHandler.SetHudVisible(false);
            PressKey(KeyCode.Escape);
            Assert.True(DebugButtonsHandler._visibleHud);
            Assert.Equal(1f, LobbyTopBar.instance._rootCanvasGroup.alpha);
            Assert.False(Scenes.Run(() => GenericDialog.instance != null, 1f));
        });
    }
}
