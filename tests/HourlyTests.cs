using System;
using GamePlayer;
using UnityEngine;
using Xunit;

// The hourly bonus, collected in the lobby as the player collects it: the game boots as the Player
// starts it, and the collect of the lobby's hourly bonus button (Bonus, driven by
// DailyHourlyGiftController on the bottom bar) is pressed.
public class HourlyTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    // A ready bonus pays the tuning's hourly base once: the saved coins go up by it at the press,
    // the balance counts the spewed coins in, and the timer restarts for the whole collect time,
    // which the button shows; a second press while it is paid out collects nothing.
    [Fact]
    public void AReadyHourlyBonusIsCollectedOnceAndItsTimerRestarts()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());

        TuningDataManager._data.hourlyBase = 2500f;
        TuningDataManager._data.hourlyCollectTime = 3600f;
        // Ready now, as the debug button "Allow Hourly Bonus" makes it.
        DataPersister.instance._data.cardCollectStartTime = 0L;
        // Where the coins fly to: the top bar's coin balance, as its prefab sets it.
        CreditBalance.instanceTotalCredits._coinTarget = CreditBalance.instanceTotalCredits.transform;

        Bonus bonus = Bonus.instance;
        DailyHourlyGiftController controller = DailyHourlyGiftController._instance;
        Assert.True(Host.RunUntil(() => bonus._IsBonusReady, 3f));

        double coins = DataPersister.instance._data.numCoins;
        double shown = CreditBalance.instanceTotalCredits._actualCredits;
        controller.CollectBonuses();

        Assert.Equal(coins + 2500, (double)DataPersister.instance._data.numCoins);
        Assert.True(bonus._CollectingBonus);
        // A second press while it is paid out collects nothing.
        controller.CollectBonuses();
        Assert.Equal(coins + 2500, (double)DataPersister.instance._data.numCoins);
        // The button shows the time to the next bonus while it is paid out.
        Host.RunUntil(() => false, 1.5f);
        Assert.Equal("0h 59m", bonus._timerTextBox.text);
        Assert.True(Host.RunUntil(() => !bonus._CollectingBonus && !bonus._showingBonus, 20f));
        Assert.Equal(shown + 2500, (double)CreditBalance.instanceTotalCredits._actualCredits);
        Assert.InRange(bonus.SecondsUntilNextBonus(), 3500, 3600);
    }

    // The game's own hourly bonus: the ready button's press opens the pinata window, whose pinata
    // breaks on the third tap and pays the tuning's coin total for its rank once (the epic total
    // for an epic pinata); the next bonus waits the collect time, so the closed window's button
    // opens nothing more.
    [Fact]
    public void TheReadyHourlyBonusOpensThePinataWhichPaysOnce()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Bonus bonus = Bonus.instance;
        Assert.True(Scenes.Run(() => bonus._IsBonusReady, 3f));

        bonus._displayButton.onClick.Invoke();
        Assert.True(Scenes.Run(() => HourlyBonusPinataWindow.instance != null && HourlyBonusPinataWindow.instance._isShown, 5f));
        HourlyBonusPinataWindow window = HourlyBonusPinataWindow.instance;
        HourlyBonusPinata pinata = window.GetComponentInChildren<HourlyBonusPinata>();
        double coins = DataPersister.instance._data.numCoins;
        for (int tap = 0; tap < 4; tap++)
        {
            pinata.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        Assert.Equal(coins + (pinata.Epic ? 50000 : 25000), (double)DataPersister.instance._data.numCoins);
        Assert.True(Scenes.Run(() => window._closeButton.interactable, 10f));
        window._closeButton.onClick.Invoke();
        Assert.True(Scenes.Run(() => window == null, 5f));
        Assert.InRange(bonus.SecondsUntilNextBonus(), 3500, 3600);
        bonus._displayButton.onClick.Invoke();
        Assert.False(Scenes.Run(() => HourlyBonusPinataWindow.instance != null, 2f));
        Assert.Equal(coins + (pinata.Epic ? 50000 : 25000), (double)DataPersister.instance._data.numCoins);
    }
}
