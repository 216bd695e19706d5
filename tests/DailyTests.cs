using System;
using System.Linq;
using GamePlayer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

// The daily gift and the daily wheel, met in the lobby as the player meets them: the game boots as
// the Player starts it, with the Player's tuning holding the daily base and the test's the
// returning multiplier and the wheel's prizes; the lobby's daily gift button
// (DailyHourlyGiftController driving DailyGiftController, on the bottom bar) is pressed as its
// prefab's buttons press it.
public class DailyTests : IDisposable
{
    // The Player's tuning's dailyBase.
    const float DAILY_BASE = 5000f;
    const float RETURNING = 2f;
    // The wheel's prizes (multiples of the daily base), their weights, and the low-level rule:
    // players below level 100 only win a prize of 3x or more, and never the jackpot slice 0.
    static readonly float[] WHEEL = { 1, 2, 3, 4, 5, 6, 8, 10 };
    const string WHEEL_DATA = "1,2,3,4,5,6,8,10\n10,10,10,10,10,10,10,10\n100,3";

    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    void StartInLobby()
    {
        _server = TestScene.FirstStart(server =>
        {
            JObject tuning = JObject.Parse(server.TuningJson);
            tuning["dailyReturningMultiplier"] = RETURNING;
            tuning["_dailyWheelData"] = WHEEL_DATA;
            server.TuningJson = tuning.ToString();
        });
        Assert.True(TestScene.BackToLobby());
    }

    // A new player back from the first machine finds the gift ready; the press of the bar's On
    // button opens the daily bonus dialog, which pays the tuning's daily base times the streak
    // day's multiplier at once, stamps today, moves the next gift to the next midnight and counts
    // the day in the streak; a second press pays nothing; the dialog closes at its end, and the
    // button is then off and counts down to the next gift.
    [Fact]
    public void TheDailyGiftPaysTheDailyBaseOnceAndWaitsForTheNextDay()
    {
        Host.Reset();
        StartInLobby();
        DailyGiftController gift = DailyGiftController.instance;
        Assert.True(Scenes.Run(() => gift._currentState == DailyGiftController.State.On, 5f));
        PersistedData pd = DataPersister.instance._data;
        double coins = pd.numCoins;
        double shown = CreditBalance.instanceTotalCredits._actualCredits;
        int day = pd.daysPlayedInARow;
        double paid = DAILY_BASE * DailyBonusDialog._dayToMultplier[day];
        UnityEngine.UI.Button on = gift.transform.Find("On").GetComponent<UnityEngine.UI.Button>();

        on.onClick.Invoke();

        DailyBonusDialog dialog = DailyBonusDialog.instance;
        Assert.NotNull(dialog);
        Assert.Equal(paid, dialog.TotalBonus);
        Assert.Equal(coins + paid, (double)pd.numCoins);
        DateTime today = ServerTimeManager.instance.GetServerTimeLocal(false).Date;
        Assert.Equal(today, pd.lastDayPlayed);
        Assert.Equal(today.AddDays(1), gift._nextCollectionTime);
        Assert.Equal(day + 1, pd.daysPlayedInARow);
        on.onClick.Invoke();
        Assert.Equal(coins + paid, (double)pd.numCoins);

        Assert.True(Scenes.Run(() => dialog == null, 20f));
        Assert.True(Scenes.Run(() => !gift._CollectingGift && gift._currentState == DailyGiftController.State.Off, 5f));
        Assert.Equal(shown + paid, (double)CreditBalance.instanceTotalCredits._actualCredits);
        // The countdown is written once a second.
        TimeSpan left = gift.TimeToNextGift();
        Assert.InRange(left.TotalHours, 0, 24);
        Assert.Contains(gift._offText.text, new[] { left, left + TimeSpan.FromSeconds(1) }.Select(DailyGiftController.TimeSpanToString));
    }

    // A player who played yesterday opens the daily wheel from the lobby's daily button: the
    // prize drawn from the tuning's wheel is paid at once, doubled by the return bonus; the wheel
    // shows the prizes, multiplies them by the return bonus before the spin and offers the spin
    // with the winning slice showing what was paid. The gift is then taken for today: a second
    // press opens nothing and pays nothing.
    [Fact]
    public void TheDailyWheelPaysTheDrawnPrizeWithTheReturnBonus()
    {
        Host.Reset();
        StartInLobby();
        // The wheel game's footprint names the wheel as its daily bonus.
        GameSettings.instance._footprint.dailyBonus = Scenes.DAILY_WHEEL;
        DailyGiftController gift = DailyGiftController.instance;
        // Played yesterday, the gift ready now (as the gold pass purchase and the debug button
        // make it).
        gift.ResetCollectTime();
        Assert.True(Scenes.Run(() => gift._IsGiftReady, 5f));
        PersistedData pd = DataPersister.instance._data;
        pd.daysPlayedInARow = 2;
        double coins = pd.numCoins;

        DailyHourlyGiftController._instance.OpenDailyWheel();

        int index = gift._winningIndex;
        Assert.True(WHEEL[index] >= 3);
        double paid = WHEEL[index] * DAILY_BASE * RETURNING;
        Assert.True(gift._gotReturnBonus);
        Assert.Equal(paid, gift._totalBonus);
        Assert.Equal(coins + paid, (double)pd.numCoins);
        Assert.Equal(3, pd.daysPlayedInARow);
        Assert.Equal(ServerTimeManager.instance.GetServerTimeLocal(false).Date, pd.lastDayPlayed);

        DailyWheelWindow window = UnityEngine.Object.FindObjectOfType<DailyWheelWindow>();
        Assert.NotNull(window);
        BonusWheelSlice[] slices = window.GetComponentsInChildren<BonusWheelSlice>(true);
        Assert.Equal(WHEEL.Select(p => (double)(p * DAILY_BASE)), slices.Select(s => s._value));
        Assert.True(Scenes.Run(() => window._wheel._spinButtonShown && !window._multiplierTexts.gameObject.activeSelf, 20f));
        Assert.Equal(paid, slices[index]._value);
        Assert.Equal(paid.ToString("N0"), slices[index]._amountTextNormal.text);

        DailyHourlyGiftController._instance.OpenDailyWheel();
        Assert.Single(UnityEngine.Object.FindObjectsOfType<DailyWheelWindow>());
        Assert.Equal(coins + paid, (double)pd.numCoins);
    }

    // The daily challenges count a spin once, also after the tuning has come a second time: an
    // hour on, the next save asks for the tuning again and the challenges are read from it anew;
    // the next spin in the first machine moves the spin challenge by one.
    [Fact]
    public void ASpinMovesTheDailyChallengeByOneAfterTheTuningComesAgain()
    {
        Host.Reset();
        // Draws whose first spin wins no free spins.
        _server = TestScene.FirstStart(server => server.Draws = new System.Random(5));
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        var challenges = DailyChallengeManager._questDict;
        TuningDataManager.ResetCheckTime();
        DataPersister.instance.SaveData(true);
        Assert.True(Scenes.Run(() => DailyChallengeManager._questDict != challenges && TestScene.InFirstMachine(), 20f));
        Quest spinChallenge = DailyChallengeManager._questDict[Quest.Type.SpinX];
        double progress = spinChallenge._progress;
        int spins = SlotMachine.instance._model._numSpins;
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;

        ui.Handle_spinButtonButtonDownEvent();
        ui.Handle_spinButtonButtonUpEvent(null);

        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == spins + 1 && TestScene.InFirstMachine(), 20f));
        Assert.Equal(progress + 1, spinChallenge._progress);
    }
}
