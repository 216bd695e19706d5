using System;
using GamePlayer;
using UnityEngine;
using Xunit;

// The hourly bonus, collected in the lobby as the player collects it: the game boots as the Player
// starts it, and the collect of the lobby's hourly bonus button (Bonus, driven by
// DailyHourlyGiftController on the bottom bar) is pressed. Also the trophy card collection's
// windows: its pages, the recycle and the card grant window.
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
        // The trophies that the last card grant completed, which the game keeps until its next
        // grant: none, as in a new process.
        typeof(CardManagerModel).GetField("_lastTrophiesCompleted", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, null);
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

    // A new player's lobby with the hourly bonus ready: its button's press opens the pinata window.
    HourlyBonusPinataWindow OpenTheReadyPinata(out Bonus bonus)
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Bonus ready = bonus = Bonus.instance;
        Assert.True(Scenes.Run(() => ready._IsBonusReady, 3f));
        bonus._displayButton.onClick.Invoke();
        Assert.True(Scenes.Run(() => HourlyBonusPinataWindow.instance != null && HourlyBonusPinataWindow.instance._isShown, 5f));
        return HourlyBonusPinataWindow.instance;
    }

    // The game's own hourly bonus: the ready button's press opens the pinata window, whose pinata
    // breaks on the third tap and pays the tuning's coin total for its rank once (the epic total
    // for an epic pinata); the next bonus waits the collect time, so the closed window's button
    // opens nothing more.
    [Fact]
    public void TheReadyHourlyBonusOpensThePinataWhichPaysOnce()
    {
        HourlyBonusPinataWindow window = OpenTheReadyPinata(out Bonus bonus);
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

    // The pinata's cooldown skip, tapped with fewer gems than it costs, takes nothing; tapped again
    // once the player has the gems, it takes them and clears the cooldown.
    [Fact]
    public void ThePinataCooldownSkipRefusedForTooFewGemsWorksOnceThePlayerHasThem()
    {
        HourlyBonusPinataWindow window = OpenTheReadyPinata(out Bonus bonus);
        HourlyBonusPinata pinata = window.GetComponentInChildren<HourlyBonusPinata>();
        for (int tap = 0; tap < 3; tap++)
        {
            pinata.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        Assert.True(Scenes.Run(() => window._closeButton.interactable, 10f));
        Brain.instance._gems.AddCredits(50 - DataPersister.instance._data.numGems, true, CreditBalanceModel.Giver.Other);

        TestScene.Tap(window._bonusCountdownGroup, "Reset");
        Assert.Equal(50, (double)DataPersister.instance._data.numGems);
        Assert.NotEqual(0L, (long)DataPersister.instance._data.cardCollectStartTime);

        Brain.instance._gems.AddCredits(100, true, CreditBalanceModel.Giver.Other);
        TestScene.Tap(window._bonusCountdownGroup, "Reset");
        Assert.Equal(50, (double)DataPersister.instance._data.numGems);
        Assert.Equal(0L, (long)DataPersister.instance._data.cardCollectStartTime);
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

    // A gift of three cards from the server, collected in the gift box (closed with a tap beside
    // it), draws all three and so completes the sample tuning's first trophy and its season, each
    // paid once (100,000 and 500,000). The grant window shows the cards, then the trophy, whose
    // prize the balance shown counts in, then the season with its prize, and the last tap closes
    // it, paying nothing more.
    [Fact]
    public void AGrantCompletingTheTrophyShowsItThenTheSeasonPayingEachOnce()
    {
        Host.Reset();
        // The gifts wait for the save before they are taken, as in a new process (LobbyTests).
        typeof(FreeGiftManager).GetField("_init", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        _server = TestScene.FirstStart(server =>
        {
            server.AddGift("cards", TreasurePrizeType.Cards, 3, "Three cards");
            // A gift's cards come from the drop table "default", here the first trophy's three only.
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["_dcd"] = "DropRarity\tcommon\tdefault\n1\t1\t1\n2\t0\t0";
            server.TuningJson = tuning.ToString();
        });
        // The box opens by itself as the gift comes.
        GiftBoxRow row = null;
        Assert.True(Scenes.Run(() => GiftBoxWindow.instance != null && !GiftBoxWindow.instance.IsBlocked() && (row = GiftBoxWindow.instance.GetComponentInChildren<GiftBoxRow>()) != null, 40f));
        RewardsTests.HookModelsToThisBoot();
        PersistedData data = DataPersister.instance._data;
        double coins = data.numCoins;
        TestScene.Tap(row, "Collect");
        Assert.Equal(coins + 600000, (double)data.numCoins);
        Assert.True(Scenes.Run(() => row == null, 5f));
        TestScene.Tap(WindowManager.instance._backClickButton);

        TrophyCardGrantWindow grant = null;
        Assert.True(Scenes.Run(() => (grant = UnityEngine.Object.FindObjectOfType<TrophyCardGrantWindow>()) != null && grant._isShown, 10f));
        double shown = CreditBalance.instanceTotalCredits._actualCredits;
        Assert.True(Scenes.Run(() => grant._buttonsCanvasGroup.alpha == 1f, 20f));
        Assert.Equal("You got 3 cards!", grant._cardGetText.text);
        TrophyThenSeason(grant, shown);
        Assert.Equal(coins + 600000, (double)data.numCoins);
    }

    // A player past the tutorial (level 2, its two cards) with ten spare copies of a one-star card
    // recycles them all from the collection's Recycle: the 10 stars fill the star chest, which
    // shows over the recycle and opens with a tap. Its three cards come out (2 and 1, then 0):
    // its first draw completes the trophy, and so the season, which still shows after its second
    // draw; the window then closes. An earlier grant's trophy (the second, of cards 3 and 4) is not
    // shown again.
    [Fact]
    public void ARecycleThatFillsTheStarChestOpensItAndItsCardsCompleteTheSeason()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        PersistedData data = DataPersister.instance._data;
        data.xpLevel = 2;
        data._collectedCards = new System.Collections.Generic.Dictionary<string, int> { { "0", 11 }, { "1", 1 } };
        RewardsTests.HookModelsToThisBoot();
        CardManagerModel.GetRandomCards(0, "common", true, new System.Collections.Generic.List<int> { 3, 4 });
        TestScene.Tap(LobbyBottomBar.instance, "CardCollection");
        CollectableCardTrophyWindow cards = null;
        Assert.True(Scenes.Run(() => (cards = CollectableCardTrophyWindow.instance) != null && cards._isShown, 5f));
        TestScene.Tap(cards, "Recycle");
        TestScene.Tap(cards, "Back");
        TrophyCardRecycleScreen recycle = null;
        Assert.True(Scenes.Run(() => (recycle = UnityEngine.Object.FindObjectOfType<TrophyCardRecycleScreen>()) != null && recycle._isShown, 5f));
        // The seed the chest draws its cards by.
        UnityEngine.Random.InitState(2);
        TestScene.Tap(recycle, "AddAll");
        // One copy of each card kept, and the chest's three.
        Assert.Equal(4 + 3, System.Linq.Enumerable.Sum(data._collectedCards.Values));
        Assert.Contains(0, data._collectedTrophies);

        TrophyCardGrantWindow grant = null;
        Assert.True(Scenes.Run(() => (grant = UnityEngine.Object.FindObjectOfType<TrophyCardGrantWindow>()) != null && grant._isShown, 10f));
        double shown = CreditBalance.instanceTotalCredits._actualCredits;
        Assert.True(Scenes.Run(() => grant._tapText.activeSelf, 10f));
        StarChestPrefab chest = grant._starChestRoot.GetComponentInChildren<StarChestPrefab>();
        TestScene.Tap(grant, "Screen");
        Assert.True(Scenes.Run(() => chest._topOpen.activeSelf && !chest._topClosed.activeSelf, 5f));
        Assert.True(Scenes.Run(() => grant._continueText.activeSelf, 20f));
        Assert.Equal(3, grant._cardsRoot.GetComponentsInChildren<CollectableCardPrefab>().Length);
        TrophyThenSeason(grant, shown);
        TestScene.Tap(recycle, "Close");
        Assert.True(Scenes.Run(() => recycle == null, 5f));
    }

    // The completed trophy, then the season, as the player taps the grant window's screen on (a
    // tap while it animates only hurries it): each adds its prize to the balance shown, once, and
    // the last tap closes the window.
    static void TrophyThenSeason(TrophyCardGrantWindow grant, double shown)
    {
        TestScene.Tap(grant, "Screen");
        Assert.True(grant._trophyPanel.activeSelf);
        Assert.Equal("First Trophy", grant._trophyName.text);
        Assert.Equal(shown + 100000, (double)CreditBalance.instanceTotalCredits._actualCredits);
        Assert.True(TapUntil(grant, () => grant._seasonPanel.activeSelf));
        Assert.Equal(100000, grant._prizeAmount._actualCredits);
        Assert.Equal(shown + 600000, (double)CreditBalance.instanceTotalCredits._actualCredits);
        Assert.True(TapUntil(grant, () => !grant._isShown));
        Assert.Equal(500000, grant._megaPrizeAmount._actualCredits);
        Assert.True(Scenes.Run(() => grant == null, 5f));
        Assert.Equal(shown + 600000, (double)CreditBalance.instanceTotalCredits._actualCredits);
    }

    // Taps the grant window's screen each frame until done holds, as an eager player does.
    internal static bool TapUntil(TrophyCardGrantWindow grant, Func<bool> done)
    {
        return Scenes.Run(() =>
        {
            if (!done())
            {
                TestScene.Tap(grant, "Screen");
            }
            return done();
        }, 20f);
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
