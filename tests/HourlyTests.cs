using System;
using GamePlayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The hourly bonus, collected in the lobby as the player collects it: the game boots as the Player
// starts it, the lobby's hourly bonus button (Bonus, driven by DailyHourlyGiftController) is built
// as its prefab holds it, and the controller's collect is pressed.
public class HourlyTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    static Button UiButton(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.transform.SetParent(parent.transform, false);
        Button button = go.GetComponent<Button>();
        button.targetGraphic = go.GetComponent<Image>();
        return button;
    }

    static TextBoxProxy Text(GameObject parent, string name)
    {
        GameObject go = new GameObject(name, typeof(RectTransform), typeof(TextMeshProUGUI));
        go.transform.SetParent(parent.transform, false);
        TextBoxProxy text = go.AddComponent<TextBoxProxy>();
        text._tmProUGUI = go.GetComponent<TextMeshProUGUI>();
        return text;
    }

    // A ready bonus pays the tuning's hourly base once: the saved coins go up by it at the press,
    // the button shows it, the balance counts the spewed coins in, and the timer restarts for the
    // whole collect time; a second press while it is paid out collects nothing.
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

        GameObject go = new GameObject("HourlyBonus", typeof(RectTransform));
        go.SetActive(false);
        go.transform.SetParent(LobbyBottomBar.instance.transform, false);
        Bonus bonus = go.AddComponent<Bonus>();
        bonus._displayButton = UiButton(go, "On");
        bonus._additionalOnButton = UiButton(go, "AdditionalOn");
        bonus._offButton = UiButton(go, "Off");
        bonus._displayTextBox = Text(go, "Display");
        bonus._timerTextBox = Text(go, "Timer");
        bonus._coinSource = new GameObject("CoinSource", typeof(RectTransform));
        bonus._coinSource.transform.SetParent(go.transform, false);
        bonus._lockedRoot = new GameObject("Locked");
        bonus._lockedText = Text(go, "LockedText");
        DailyHourlyGiftController controller = go.AddComponent<DailyHourlyGiftController>();
        TestScene.SetField(controller, "_bonus", bonus);
        go.SetActive(true);
        Assert.True(Host.RunUntil(() => bonus._IsBonusReady, 3f));

        double coins = DataPersister.instance._data.numCoins;
        double shown = CreditBalance.instanceTotalCredits._actualCredits;
        controller.CollectBonuses();

        Assert.Equal(coins + 2500, (double)DataPersister.instance._data.numCoins);
        Assert.True(bonus._CollectingBonus);
        // A second press while it is paid out collects nothing.
        controller.CollectBonuses();
        Assert.Equal(coins + 2500, (double)DataPersister.instance._data.numCoins);
        // The button shows the amount while it is paid out.
        Host.RunUntil(() => false, 1.5f);
        Assert.Equal(2500f.ToString("N0"), bonus._timerTextBox.text);
        Assert.True(Host.RunUntil(() => !bonus._CollectingBonus && !bonus._showingBonus, 20f));
        Assert.Equal(shown + 2500, (double)CreditBalance.instanceTotalCredits._actualCredits);
        Assert.InRange(bonus.SecondsUntilNextBonus(), 3500, 3600);
    }
}
