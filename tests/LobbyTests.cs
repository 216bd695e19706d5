using System;
using System.Linq;
using GamePlayer;
using UnityEngine;
using Xunit;

// The lobby's and events' screens, opened from the Player's start (TestScene.FirstStart) as a
// player opens them.
public class LobbyTests : IDisposable
{
    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    // Back in the lobby, the level map has loaded its zone and its node of the player's level is
    // the active one, showing the level. Its spin button opens the tiled lobby over the map, whose
    // close button hides it again.
    [Fact]
    public void TheLevelMapOpensAtThePlayersLevel()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        Assert.True(Scenes.Run(() => UILobbyMap.instance != null && UILobbyMap.instance._loaded, 10f));

        int level = (int)DataPersister.instance._data.xpLevel;
        UILobbyMapEvent node = UILobbyMap.instance._currentZone._eventPositions[level - 1].GetComponentInChildren<UILobbyMapEvent>();
        Assert.Equal(level.ToString(), node._levelText.text);
        Assert.True(node._activeState._spinButton.gameObject.activeInHierarchy);

        TestScene.Tap(node._activeState._spinButton);
        UILobbyContainer container = UILobby.instance._container;
        Assert.True(Scenes.Run(() => container._fader.gameObject.activeSelf && UILobby.instance.gameObject.activeSelf, 5f));
        TestScene.Tap(container, "Close");
        Assert.True(Scenes.Run(() => !container._fader.gameObject.activeSelf && !UILobby.instance.gameObject.activeSelf && !WindowManager.instance.IsBlocked(), 5f));
    }

    // A player at the map's last level (30, its three zones of 10) levels up past it: back in the
    // lobby the map loads at its last zone, the level-up animation ends on its last node, which is
    // active, and windows are no longer held back.
    [Fact]
    public void ALevelUpPastTheMapsLastLevelEndsOnItsLastNode()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server => server.QuestList = "classic\t30\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t1000\t1000\t1000\t\t1\n");
        Assert.True(TestScene.BackToLobby());
        Assert.True(Scenes.Run(() => UILobbyMap.instance != null && UILobbyMap.instance._loaded, 10f));
        PersistedData data = DataPersister.instance._data;
        data.xpLevel = 30;
        UILobbyMap.Hide();
        UILobbyMap.Show();
        Assert.True(Scenes.Run(() => UILobbyMap.instance != null && UILobbyMap.instance._loaded, 10f));

        // The level's quest completed, as QuestManager levels the player up and asks for the map's
        // level-up; the lobby's map loads again.
        data.xpLevel = 31;
        UILobbyMap._showLevelUp = true;
        UILobbyMap.Hide();
        UILobbyMap.Show();
        Assert.True(Scenes.Run(() => UILobbyMap.instance != null && UILobbyMap.instance._loaded, 10f));
        UILobbyMapEvent last = UILobbyMap.instance._currentZone._eventPositions[9].GetComponentInChildren<UILobbyMapEvent>();
        Assert.Equal("30", last._levelText.text);
        Assert.True(Scenes.Run(() => !WindowManager.instance.IsBlocked() && last._activeState._spinButton.gameObject.activeInHierarchy, 20f));
    }

    // A daily challenge of one spin: the first spin in the machine completes it and its popup
    // slides in with the challenge done; the machine is ready for the next spin, which runs; the
    // popup closes by itself and pays the challenge's 5000 coins once.
    [Fact]
    public void ACompletedDailyChallengeShowsItsPopupAndTheNextSpinRuns()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            // Draws whose first spin wins no free spins, which hold the popup back until they end.
            server.Draws = new System.Random(5);
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["_dc"] = "all\t1\tSpinX\t\tSpin\t1\t1\t1\t0\t0\t0\t5000\t5000\t5000\t\t0";
            server.TuningJson = tuning.ToString();
        });
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        MachineTests.PressSpin();

        DailyChallengePopupWindow popup = null;
        Assert.True(Scenes.Run(() => (popup = UnityEngine.Object.FindObjectOfType<DailyChallengePopupWindow>()) != null, 20f));
        PersistedData data = DataPersister.instance._data;
        double coins = data.numCoins;
        Assert.Equal("1/1", popup._progressCompleteText.text);
        Assert.Equal("1/1", popup._view._progressBarText.text);
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 20f));
        int spins = SlotMachine.instance._model._numSpins;
        MachineTests.PressSpin();
        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == spins + 1 && TestScene.InFirstMachine() && popup == null, 20f));
        Assert.Equal(coins - SlotMachine.instance._model.GetBetAmount() + SlotMachine.instance._model._currentSpinResultSummary._totalPayout + 5000, data.numCoins, 6);
    }

    // A gift of 25,000 coins that the server hands out is listed in the gift box; its collect
    // button pays it once, however often it is pressed, and the gift is claimed.
    [Fact]
    public void AGiftFromTheServerIsCollectedOnce()
    {
        Host.Reset();
        // The gifts wait for the save before they are taken, as in a new process.
        typeof(FreeGiftManager).GetField("_init", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, false);
        _server = TestScene.FirstStart(server => server.AddGift("gift-1", TreasurePrizeType.CoinVariableAmount, 25000, "A gift"));
        Assert.True(Scenes.Run(() => FreeGiftManager.instance != null && FreeGiftManager.instance._freeGifts.ContainsKey("gift-1"), 40f));
        // The box opens by itself when a window closes after the gift came; else the player
        // opens it with the bottom bar's gift button.
        if (!Scenes.Run(() => GiftBoxWindow.instance != null, 5f))
        {
            LobbyBottomBar.instance.transform.Find("Gifts").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }
        GiftBoxRow row = null;
        Assert.True(Scenes.Run(() => GiftBoxWindow.instance != null && (row = GiftBoxWindow.instance.GetComponentInChildren<GiftBoxRow>()) != null, 20f));
        Assert.Equal("25,000 coins", row._description.text);
        PersistedData data = DataPersister.instance._data;
        double coins = data.numCoins;
        UnityEngine.UI.Button collect = row.transform.Find("Collect").GetComponent<UnityEngine.UI.Button>();
        collect.onClick.Invoke();
        collect.onClick.Invoke();
        Assert.Equal(coins + 25000, (double)data.numCoins);
        Assert.True(Scenes.Run(() => row == null, 5f));
        Assert.Contains("gift-1", data.claimedGifts);
    }

    // A timed event of two levels paying 7000 and 9000 coins: once the event's manager is added
    // (as the event's promo adds it), its total counts both levels' rewards.
    [Fact]
    public void ATimedEventsTotalCountsEveryLevelsReward()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["_teq"] = "classic\t1\tSpinX\t\t\t2\t2\t2\t100\t100\t100\t0\t0\t0\t\t0\tevent1\t7000\t\n" +
                "classic\t2\tSpinX\t\t\t3\t3\t3\t100\t100\t100\t0\t0\t0\t\t0\tevent1\t9000\t";
            server.TuningJson = tuning.ToString();
        });
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        TimedEventQuestsManager manager = QuestManager.instance.gameObject.AddComponent<TimedEventQuestsManager>();
        Assert.Equal(16000, manager.GetEventPrizeTotal("event1"));
    }

    // The timed event's last level (the player at level 2 of 2, as the game stores it): its lobby
    // tile opens its window from the event's bundle; the map's node opens its quests' dialog, whose
    // button takes the player into the classic machine. A spin completes the level's one-spin
    // quest: the end of the spin shows the completed dialog from the event's in-game bundle, and
    // the machine is ready. Back in the lobby the event's map opens; its chest shows the
    // map-complete popup, whose button closes it, and then the level's reward popup shows, its
    // 9000 coins paid once.
    [Fact]
    public void ACompletedTimedEventShowsItsDialogThenTheMapCompleteAndTheReward()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            server.Draws = new System.Random(5);
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["_teq"] = "classic\t1\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t0\t0\t0\t\t0\t" + Scenes.TIMED_EVENT + "\t7000\t\n" +
                "classic\t2\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t0\t0\t0\t\t0\t" + Scenes.TIMED_EVENT + "\t9000\t";
            server.TuningJson = tuning.ToString();
        });
        Assert.True(TestScene.BackToLobby());
        UITileNew tile = null;
        Assert.True(Scenes.Run(() => (tile = Array.Find(UnityEngine.Object.FindObjectsOfType<UITileNew>(), t => t._timedEventPromo != null)) != null, 20f));
        DataPersister.instance._data.timedEventQuestLevel[Scenes.TIMED_EVENT] = 1;
        tile.OnPointerClick(null);
        TimedEventQuestEnterPromo promo = null;
        Assert.True(Scenes.Run(() => (promo = UnityEngine.Object.FindObjectOfType<TimedEventQuestEnterPromo>()) != null && promo._isShown, 20f));
        TestScene.Tap(promo, "Promo/Enter/Button");
        promo.GetComponentsInChildren<TimedEventQuestMapNode>()[1]._button.onClick.Invoke();
        Assert.True(Scenes.Run(() => TimedEventQuestDialog.instance != null && TimedEventQuestDialog.instance._isShown, 10f));
        TimedEventQuestDialog.instance.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        MachineTests.PressSpin();
        Assert.True(Scenes.Run(() => TimedEventQuestDialog.instance != null && TimedEventQuestDialog.instance._completeRoot.activeSelf && TimedEventQuestDialog.instance._isShown, 20f));
        Assert.True(Scenes.Run(() => SlotMachine.instance._state == SlotMachine.State.Idle && !SlotMachine.instance._isHandlingEndOfSpin, 5f));
        Assert.Equal(9000, TimedEventQuestsManager.instance.Reward._coinReward);
        TimedEventQuestDialog.instance.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

        // Back in the lobby, the event's window opens at its map, the level's chest ready.
        TimedEventQuestTreasureNode chest = null;
        Assert.True(Scenes.Run(() => (promo = UnityEngine.Object.FindObjectOfType<TimedEventQuestEnterPromo>()) != null && promo._isShown
            && (chest = promo.GetComponentsInChildren<TimedEventQuestTreasureNode>()[1])._button.interactable, 40f));
        PersistedData data = DataPersister.instance._data;
        double coins = data.numCoins;
        chest._button.onClick.Invoke();
        TimedEventQuestMapComplete complete = null;
        Assert.True(Scenes.Run(() => (complete = UnityEngine.Object.FindObjectOfType<TimedEventQuestMapComplete>()) != null && complete._isShown, 10f));
        complete.transform.Find("Button").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        PostPurchaseDialog reward = null;
        Assert.True(Scenes.Run(() => complete == null && (reward = UnityEngine.Object.FindObjectOfType<PostPurchaseDialog>()) != null && reward._isShown, 10f));
        Assert.Equal("<sprite=0> 9,000", reward._coinAmount.text);
        Assert.Equal(coins + 9000, (double)data.numCoins);
        // The event's window blocked the other promos; unblocked, as a new process has them.
        PromoManager.ToggleNoPromos(false);
    }

    // In the lobby, the top bar's menu button opens the side bar; once it has shown (its show
    // transition over, as a player sees it), its settings button hides it and opens the options.
    [Fact]
    public void TheSidebarsSettingsButtonOpensTheOptions()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        LobbyTopBar.instance.transform.Find("Menu").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Scenes.Run(() => Sidebar.instance != null && Sidebar.instance._isShown, 5f));

        Sidebar.instance.transform.Find("Scroll/Settings").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Scenes.Run(() => OptionsScreen.instance != null && OptionsScreen.instance._isShown, 5f));
        Assert.Null(Sidebar.instance);
    }

    // A window request whose prefab is no window (a piece another system runs) is let go once it
    // has loaded: the top bar's menu button still opens the side bar.
    [Fact]
    public void ARequestForAPrefabThatIsNoWindowDoesNotHoldBackTheNextWindow()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        WindowManager.instance.TryShowWindow(new WindowRequest(new GameObject("CustomPiece"), "CustomPiece"));

        LobbyTopBar.instance.transform.Find("Menu").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Scenes.Run(() => Sidebar.instance != null && Sidebar.instance._isShown, 5f));
    }

    // In a machine, the side bar's lobby button takes the player back to the lobby.
    [Fact]
    public void TheSidebarsLobbyButtonLeavesTheMachine()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        LobbyTopBar.instance.transform.Find("Menu").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Scenes.Run(() => Sidebar.instance != null && Sidebar.instance._isShown, 5f));

        Sidebar.instance._backButton.onClick.Invoke();
        Assert.True(Scenes.Run(() => UiManager.instance._state == UiState.Lobby && !UiManager.instance._inStateTransition, 20f));
    }

    // The classic machine, open to the player, is tagged Coming Soon by the tuning's tag overrides:
    // once the lobby's tags are reset its tile is locked, and a tap on it stays in the lobby.
    [Fact]
    public void AnOpenMachineTaggedComingSoonLocksItsTileAndATapStaysInTheLobby()
    {
        Host.Reset();
        _server = TestScene.FirstStart();
        Assert.True(TestScene.BackToLobby());
        UITileNew classic = Array.Find(UnityEngine.Object.FindObjectsOfType<UITileNew>(), tile => tile._theme != null && tile._theme._id == ClassicMachine.ID);
        Assert.False(classic._isLocked);

        TuningDataManager._data._overrideThemeTags = new System.Collections.Generic.Dictionary<string, ThemeTagData>
        {
            { ClassicMachine.ID, new ThemeTagData((int)ThemeSelectorTags.TagType.ComingSoon, (int)ThemeSelectorTags.TagType.None) }
        };
        UILobby.instance.ResetTags();
        Assert.True(classic._isLocked);
        classic.OnPointerClick(new UnityEngine.EventSystems.PointerEventData { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
        Assert.False(Scenes.Run(() => UiManager.instance._state == UiState.SlotMachine, 5f));
    }

    // The sample tuning's first cards are the card tutorial's, at level 2, where the collection
    // unlocks: a new player's one-spin quest levels it up to 2 and gives it the tutorial's two
    // cards; the bottom bar's card collection has lost its lock. Once the reward closes, the
    // tutorial shows; closed, its card pack, tapped open, shows the tutorial's cards; closed, level
    // 2's mystery gift (up under them) pays, and the Spin button spins again. Back in the lobby, its
    // button opens the collection, where a player who is not an admin has no free cards button.
    [Fact]
    public void LevelTwosTutorialCardsComeInTheTutorialsCardPackAndUnlockTheCardCollection()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            server.Draws = new System.Random(5);
            server.QuestList = "classic\t1\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t1000\t1000\t1000\t\t1\n";
        });
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        RewardsTests.HookModelsToThisBoot();
        Assert.True(CardManagerModel.IsLocked);
        MachineTests.PressSpin();
        QuestRewardScreen reward = Shown<QuestRewardScreen>();
        PersistedData data = DataPersister.instance._data;
        Assert.Equal(2, (int)data.xpLevel);
        Assert.Equal(2, data._collectedCards.Count);
        Assert.False(LobbyBottomBar.instance.transform.Find("CardCollection/Lock").gameObject.activeSelf);
        reward.CloseButton();

        TestScene.Tap(Shown<TrophyCardTutorialWindow>(), "Close");
        TrophyCardGrantWindow pack = Shown<TrophyCardGrantWindow>();
        Assert.True(Scenes.Run(() => pack._tapText.activeSelf, 5f));
        // The pack's sprite is the footprint's extra sprites'.
        Assert.NotNull(pack._cardPack.sprite);
        TestScene.Tap(pack, "Screen");
        Assert.True(Scenes.Run(() => pack._buttonsCanvasGroup.alpha == 1f, 10f));
        Assert.Equal(data._collectedCards.Keys.Select(card => CardManagerModel.AllCards[int.Parse(card)]._name).OrderBy(name => name),
            pack._cardsRoot.GetComponentsInChildren<CollectableCardPrefab>().Select(card => card._nameText.text).OrderBy(name => name));
        TestScene.Tap(pack, "Screen");
        Assert.True(Scenes.Run(() => pack == null, 5f));

        MysteryGiftWindow gift = null;
        Assert.True(Scenes.Run(() => (gift = UnityEngine.Object.FindObjectOfType<MysteryGiftWindow>()) != null && gift._shown && !gift._inStateTransition, 10f));
        double coins = data.numCoins;
        TestScene.Tap(gift, "Collect/CollectButton");
        Assert.Equal(coins + 50000, data.numCoins, 6);
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 10f));
        int spins = SlotMachine.instance._model._numSpins;
        MachineTests.PressSpin();
        Assert.Equal(spins + 1, SlotMachine.instance._model._numSpins);

        Assert.True(TestScene.BackToLobby());
        TestScene.Tap(LobbyBottomBar.instance, "CardCollection");
        CollectableCardTrophyWindow cards = Shown<CollectableCardTrophyWindow>();
        Assert.False(cards.transform.Find("DebugGetCards").gameObject.activeSelf);
    }

    // With the card tutorial at level 3, the one-spin quest's level 2 (a multiple of the level
    // grant's 2) gives no cards: the collection stays locked and empty for the tutorial.
    [Fact]
    public void ALevelUpBelowTheTutorialLevelGivesNoCards()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            server.Draws = new System.Random(5);
            server.QuestList = "classic\t1\tSpinX\t\t\t1\t1\t1\t100\t100\t100\t1000\t1000\t1000\t\t1\n";
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["_cgc"] = "3\t1\tcommon\t0\t2\t1\tcommon";
            server.TuningJson = tuning.ToString();
        });
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        RewardsTests.HookModelsToThisBoot();
        MachineTests.PressSpin();
        Shown<QuestRewardScreen>();
        PersistedData data = DataPersister.instance._data;
        Assert.Equal(2, (int)data.xpLevel);
        Assert.True(CardManagerModel.IsLocked);
        Assert.Empty(data._collectedCards);
    }

    // The player closes the card tutorial that level 2 shows in a machine, then taps its card pack
    // open and on until it closes.
    internal static void CloseTheCardTutorialAndItsPack()
    {
        TestScene.Tap(Shown<TrophyCardTutorialWindow>(), "Close");
        TrophyCardGrantWindow pack = Shown<TrophyCardGrantWindow>();
        Assert.True(HourlyTests.TapUntil(pack, () => pack == null));
    }

    // The window of type T, once it has shown.
    static T Shown<T>() where T : WindowV2
    {
        T window = null;
        Assert.True(Scenes.Run(() => (window = UnityEngine.Object.FindObjectOfType<T>()) != null && window._isShown, 10f), typeof(T).Name);
        return window;
    }

    // The buttons that only an inspector call reaches, from the Player's start. In the machine:
    // bet cycle moves the bet, the winner bonus's info pops its box, the quest bar opens the
    // quest's overview, whose row sets its bet and closes it, and the paytable button opens the
    // paytable. In the lobby: the machines button opens the tiled lobby, where a tile's mastery
    // stars open the mastery window; the locked card collection shows its tooltip; the VIP button
    // opens the VIP window, where the locked tier's subscribe shows a tooltip that a tap hides, the
    // unlocked tier's info opens its popup and its subscribe goes to billing, which answers unpaid.
    [Fact]
    public void TheMachinesAndLobbysButtonsOpenTheirScreens()
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            // Two bonus levels: the quest's overview shows its rows.
            tuning["_bpl"] = "0,1,0\n2,1.5,0";
            server.TuningJson = tuning.ToString();
        });
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 40f));
        // The winner bonus's model, loaded once a process, hooked to this boot, as RewardsTests does.
        RewardsTests.HookModelsToThisBoot();
        SlotMachineModel model = SlotMachine.instance._model;
        UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
        double bet = model._currentBetAmount;
        TestScene.Tap(ui._betCycle);
        Assert.NotEqual(bet, model._currentBetAmount);
        Assert.True(Scenes.Run(() => WinnerBonusView.instance != null && WinnerBonusView.instance._uiRoot.gameObject.activeInHierarchy, 5f));
        TestScene.Tap(WinnerBonusView.instance, "Root/Info");
        Assert.True(WinnerBonusView.instance._infoBox.gameObject.activeSelf);

        TestScene.Tap(QuestBar.instance, "Root");
        QuestOverviewScreen overview = Shown<QuestOverviewScreen>();
        QuestSelectBets rows = overview.GetComponentInChildren<QuestSelectBets>(true);
        Assert.True(Scenes.Run(() => rows.gameObject.activeInHierarchy, 5f));
        TestScene.Tap(rows, "Row");
        Assert.True(Scenes.Run(() => overview == null, 5f));
        Assert.Equal(model._betAmounts[rows._rows[0]._betIndex], model._currentBetAmount);

        TestScene.Tap(ui._payTable);
        Paytable paytable = Shown<Paytable>();
        TestScene.Tap(WindowManager.instance._backClickButton);
        Assert.True(Scenes.Run(() => paytable == null, 5f));
        UiManager.instance.GoBack();
        Assert.True(Scenes.Run(() => UiManager.instance._state == UiState.Lobby && !UiManager.instance._inStateTransition && !WindowManager.instance.IsBlocked(), 20f));
        TestScene.Tap(LobbyBottomBar.instance, "Machines");
        Assert.True(Scenes.Run(() => UILobby.instance.gameObject.activeSelf, 5f));
        MasteryStarsView stars = null;
        Assert.True(Scenes.Run(() => (stars = UnityEngine.Object.FindObjectOfType<MasteryStarsView>()) != null && stars._uiRoot.activeInHierarchy, 10f));
        TestScene.Tap(stars, "Root");
        MasteryStarsWindow mastery = null;
        Assert.True(Scenes.Run(() => (mastery = UnityEngine.Object.FindObjectOfType<MasteryStarsWindow>()) != null && mastery._shown && !UiManager.instance._inStateTransition, 10f));
        // The template's "%LEVEL%", kept in the copy, names the machine's level: the sample tuning's first.
        Assert.Equal("Bronze", mastery._masterLevelText.text);
        TestScene.Tap(mastery, "Close");
        Assert.True(Scenes.Run(() => mastery == null || !mastery.gameObject.activeSelf, 5f));
        TestScene.Tap(UILobby.instance._container, "Close");
        Assert.True(Scenes.Run(() => !UILobby.instance.gameObject.activeSelf && !WindowManager.instance.IsBlocked(), 5f));

        Transform tooltip = LobbyBottomBar.instance.transform.Find("CardCollection/Tooltip");
        Assert.True(CardManagerModel.IsLocked);
        TestScene.Tap(LobbyBottomBar.instance, "CardCollection");
        Assert.True(Scenes.Run(() => tooltip.GetComponentInChildren<SmallTooltipBox>() != null, 5f));

        TestScene.Tap(LobbyTopBar.instance._vipButton);
        VipSubscriptionWindow vip = Shown<VipSubscriptionWindow>();
        VipSubscriptionNode[] tiers = vip.GetComponentsInChildren<VipSubscriptionNode>();
        TestScene.Tap(tiers[1], "Subscribe");
        Assert.True(Scenes.Run(() => vip._tooltipRoot.gameObject.activeSelf && vip._tooltipRoot.localScale == Vector3.one, 5f));
        Assert.Equal("VIP Silver is required to subscribe", vip._tooltipText.text);
        TestScene.Tap(vip._tooltipRoot);
        Assert.True(Scenes.Run(() => !vip._tooltipRoot.gameObject.activeSelf, 5f));
        TestScene.Tap(tiers[0], "InfoButton");
        VipSubscriptionInfoPopUp info = UnityEngine.Object.FindObjectOfType<VipSubscriptionInfoPopUp>();
        Assert.Equal("50,000 coins every day\n500 VIP points every month", info._text.text);
        TestScene.Tap(info, "Close");
        Assert.False(info.gameObject.activeSelf);
        string billing = null;
        Application.LogCallback log = (message, stack, type) => billing = message.StartsWith("GoogleIAB stand-in: purchase") ? message : billing;
        Application.logMessageReceived += log;
        TestScene.Tap(tiers[0], "Subscribe");
        Application.logMessageReceived -= log;
        Assert.Equal("GoogleIAB stand-in: purchase of sub_bronze not paid: cancelled", billing);
        Assert.True(vip._isShown && !vip._spinner.activeSelf);
    }
}
