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
        // The Facebook user that a test logged in, and the next login's time, as a new process
        // has them.
        if (Facebook.Unity.FB.IsLoggedIn)
        {
            Facebook.Unity.FB.LogOut();
        }
        SocialNetworkFacebook._nextLoginAllowed = 0f;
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

    // A payer (a purchase on the save, as the store records it) who connected Facebook opens the
    // pinata window: the glove and the bat show unlocked, the bat's unlock reads "Any Purchase" (the
    // Gold Pass is off) and the pinata breaks two seconds sooner than a new player's.
    [Fact]
    public void AFacebookConnectedPayersPinataHasTheGloveAndBatUnlocked()
    {
        Host.Reset();
        SocialNetworkFacebook._nextLoginAllowed = 0f;
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        DataPersister.instance._data.purchasedSkus = new System.Collections.Generic.Dictionary<string, int> { { "coins_1", 1 } };
        Facebook.Unity.FacebookStandIn.AnswerNextLogin(new Facebook.Unity.AccessToken("token", "fb-pinata"));
        SocialNetworkFacebook.FacebookLogin();
        Assert.True(Scenes.Run(() => DataPersister.instance._data.fbUserId == "fb-pinata", 5f));

        Bonus bonus = Bonus.instance;
        Assert.True(Scenes.Run(() => bonus._IsBonusReady, 3f));
        TestScene.Tap(bonus._displayButton);
        Assert.True(Scenes.Run(() => HourlyBonusPinataWindow.instance != null && HourlyBonusPinataWindow.instance._isShown, 5f));
        HourlyBonusPinataWindow window = HourlyBonusPinataWindow.instance;
        Assert.True(window._unlockGloveActive.activeSelf && !window._unlockGlove.activeSelf);
        Assert.True(window._unlockBatActive.activeSelf && !window._unlockBat.activeSelf);
        Assert.Equal("Any Purchase", window._batUnlockText.text);
        Assert.Equal(window._pinataTimeToBreak - 2, window.GetPinataBreakTime());
    }

    // The card collection's and the pinata window's buttons, tapped: the collection's star chest
    // page shows the recycled stars and a trophy's page goes back to the list; the tutorial turns
    // its pages; the recycle picks a duplicate (+, −, all) and adds both as 2 stars. The pinata's
    // upgrades open with the player's points, a row for the pinata, and close; the glove asks for
    // the Facebook login (the stand-in cancels it), and a login let through unlocks it.
    [Fact]
    public void TheCollectionsPagesAndRecycleAndThePinatasUpgradesAndGloveAnswerTheirTaps()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        var log = new System.Collections.Generic.List<string>();
        Application.logMessageReceived += (message, stack, type) => log.Add(type + " " + message);
        // The trophy cards and the pinata upgrades take the save and the tuning through callbacks
        // that their static constructors hook once a process (see QuestTests).
        foreach (var hook in new (Type, string, object)[] { (typeof(CardManagerModel), "GotPersistedData", DataPersister.instance._data), (typeof(CardManagerModel), "GotTuningData", TuningDataManager._data), (typeof(PinataUpgradeManager), "GotTuningData", TuningDataManager._data) })
        {
            hook.Item1.GetMethod(hook.Item2, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).Invoke(null, new[] { hook.Item3 });
        }
        PersistedData data = DataPersister.instance._data;
        data._collectedCards["0"] = 3;
        CollectableCardTrophyWindow cards = OpenCollection();
        TestScene.Tap(cards._trophiesRoot.GetComponentInChildren<TrophyPrefab>()._button);
        Assert.True(cards._trophiesPanel.activeSelf);
        TestScene.Tap(cards, "Back");
        Assert.True(cards._allTrophiesRoot.activeSelf && !cards._trophiesPanel.activeSelf);
        TestScene.Tap(cards, "AllTrophies/StarChest");
        Assert.True(cards._starChestRoot.activeSelf);
        Assert.EndsWith("0/10", cards._progressBarText.text);
        // The tutorial and the recycle are queued behind the open collection: they show once its
        // back closes it.
        TestScene.Tap(cards, "Tutorial");
        TestScene.Tap(cards, "Back");
        TrophyCardTutorialWindow tutorial = null;
        Assert.True(Scenes.Run(() => (tutorial = UnityEngine.Object.FindObjectOfType<TrophyCardTutorialWindow>()) != null && tutorial._isShown, 5f));
        TestScene.Tap(tutorial, "Next");
        TestScene.Tap(tutorial, "Next");
        Assert.True(tutorial._panels[2].activeSelf && !tutorial._rightArrow.activeSelf);
        TestScene.Tap(tutorial, "Last");
        Assert.True(tutorial._panels[1].activeSelf);
        TestScene.Tap(tutorial, "Close");
        Assert.True(Scenes.Run(() => tutorial == null, 5f));

        cards = OpenCollection();
        TestScene.Tap(cards, "Recycle");
        TestScene.Tap(cards, "Back");
        TrophyCardRecycleScreen recycle = null;
        Assert.True(Scenes.Run(() => (recycle = UnityEngine.Object.FindObjectOfType<TrophyCardRecycleScreen>()) != null && recycle._isShown, 5f));
        CardRecyclePrefab row = Assert.Single(recycle.GetComponentsInChildren<CardRecyclePrefab>());
        TestScene.Tap(row, "Plus");
        TestScene.Tap(row, "Minus");
        Assert.False(recycle._addButton.interactable);
        TestScene.Tap(row, "All");
        TestScene.Tap(recycle._addButton);
        Assert.Equal(2, data._recycleStarCount);
        Assert.Equal(1, data._collectedCards["0"]);
        Assert.False(row.gameObject.activeSelf);
        TestScene.Tap(recycle, "Close");
        Assert.True(Scenes.Run(() => recycle == null, 5f));

        Bonus bonus = Bonus.instance;
        Assert.True(Scenes.Run(() => bonus._IsBonusReady, 3f));
        TestScene.Tap(bonus._displayButton);
        Assert.True(Scenes.Run(() => HourlyBonusPinataWindow.instance != null && HourlyBonusPinataWindow.instance._isShown, 5f));
        HourlyBonusPinataWindow pinata = HourlyBonusPinataWindow.instance;
        DataPersister.instance._data.upgradePoints = 2;
        TestScene.Tap(pinata, "Upgrades");
        Assert.True(pinata._upgradeRoot.activeSelf);
        Assert.Equal("2", pinata._upgradeTotalText.text);
        Assert.Single(pinata._pinatasRoot.GetComponentsInChildren<PinataUpgradePrefab>());
        TestScene.Tap(pinata._upgradeRoot.transform, "Panel/Close");
        Assert.False(pinata._upgradeRoot.activeSelf);
        TestScene.Tap(pinata._unlockGlove.transform);
        Assert.Contains(log, line => line.Contains("login cancelled"));
        // A login let through unlocks the glove.
        SocialNetworkFacebook._nextLoginAllowed = 0f;
        Facebook.Unity.FacebookStandIn.AnswerNextLogin(new Facebook.Unity.AccessToken("token", "fb-glove"));
        TestScene.Tap(pinata._unlockGlove.transform);
        Assert.True(Scenes.Run(() => pinata._unlockGloveActive.activeSelf && !pinata._unlockGlove.activeSelf, 5f));
        Assert.DoesNotContain(log, line => line.StartsWith("Exception"));
    }

    // The collection, as the lobby's cards button opens it.
    static CollectableCardTrophyWindow OpenCollection()
    {
        UiManager.instance.ShowCollectableCardWindow(BusyBehaviour.Queue);
        CollectableCardTrophyWindow cards = null;
        Assert.True(Scenes.Run(() => (cards = CollectableCardTrophyWindow.instance) != null && cards._isShown, 5f));
        return cards;
    }
}
