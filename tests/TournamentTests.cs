using System;
using GamePlayer;
using UnityEngine;
using Xunit;

// A tournament as a player meets it: the game boots as the Player starts it with a tournament
// running on the classic machine on the stand-in server, the lobby's tournament side bar lists it,
// its node's enter button takes the player into the machine and the tournament, the machine's wins
// are posted as the player's score, and once it has ended the final score brings the results
// window, whose ranking shows the player's rank and whose collect pays the prize. The side bar's
// title expands it and its click block collapses it; its Leaderboards button opens the tournament
// lobby window, whose slot's enter button takes the player into the tournament. In the machine, a
// guest is asked for Facebook by the identity screen, and the tournament overlay shows the
// tournament, its leaderboard, the player's score and the prize pool slideout until it ends; the
// tuning's bet interstitial sets the tournament bet. The machine's and the overlay's paytable
// buttons open the paytable on its tournament page (in a progressive tournament, which the
// classic tile enters, on its progressive page), and in a tournament whose points are gems a bet
// change shows the gem area with the new bet's points.
public class TournamentTests : IDisposable
{
    const string KEY = "0001-classic";
    const ulong PRIZE = 5000;
    // The second of the sample tuning's bets (100, 200, 500, 1000): the identity screen and the bet
    // interstitial show only for a minimum bet found among them (one under them all is not), and
    // the interstitial also offers a bet under it.
    const double MIN_BET = 200;

    GameServer.Server _server;

    public void Dispose()
    {
        TestScene.Unload(_server);
    }

    // A new player back in the lobby from the first machine, where a tournament of the given
    // length, minimum bet and big win points starts on the classic machine (the server given the
    // test's data first): the lobby's refresh lists it in the side bar, which slides in. A
    // progressive tournament (its key holding "-pj-") the side bar does not list: the refresh
    // brings it to the classic theme.
    TournamentLobbySideBar InLobbyWithTournament(TimeSpan length, double minBet = 1, Action<GameServer.Server> serverData = null, float bigWinPoints = 0, string key = KEY)
    {
        Host.Reset();
        _server = TestScene.FirstStart(server =>
        {
            server.Draws = new System.Random(5);
            if (serverData != null)
            {
                serverData(server);
            }
        });
        // The lobby's side bar slides away as the first start enters the machine.
        Assert.True(Scenes.Run(() => TestScene.InFirstMachine() && TournamentLobbySideBar.instance == null, 40f));
        Assert.True(TestScene.BackToLobby());
        _server.AddTournament(key, ClassicMachine.ID, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow + length, minBet, 1, 100000,
            new TournamentPayoutLevel { p = new ulong[] { 1, 1 }, c = PRIZE, x = 100 }).bigWinPoints = bigWinPoints;
        if (key.Contains("-pj-"))
        {
            Assert.True(Scenes.Run(() => TournamentDataManager.instance.TryGetProgressiveTournament(ClassicMachine.ID) != null, 20f));
            return null;
        }
        Assert.True(Scenes.Run(() => TournamentLobbySideBar.instance != null && TournamentLobbySideBar.instance._collapsedList.ContainsKey(KEY) && !TournamentLobbySideBar.instance._locked, 20f));
        return TournamentLobbySideBar.instance;
    }

    [Fact]
    public void ATournamentEnteredFromTheSideBarScoresTheMachinesWinsAndItsResultsPayThePrize()
    {
        // Once the side bar has slid in, the node's enter button takes the player in.
        InLobbyWithTournament(TimeSpan.FromSeconds(30));
        TournamentSideBarNode node = TournamentLobbySideBar.instance._collapsedList[KEY];
        Assert.Equal(100000.ToString("N0"), node._prizePool.text);
        TestScene.Tap(node._enterButton);
        Assert.True(Scenes.Run(() => TestScene.InFirstMachine() && TournamentDataManager.instance.TournamentActive(), 40f));
        Assert.Equal(KEY, TournamentDataManager._data.key);

        // Spins until one wins; each is scored in the tournament.
        double points = 0;
        double bets = 0;
        for (int i = 0; i < 30 && points == 0; i++)
        {
            UiManagerSlotMachine ui = UiManager.instance._slotMachineUi;
            ui.Handle_spinButtonButtonDownEvent();
            ui.Handle_spinButtonButtonUpEvent(null);
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 20f));
            SpinResultSummary summary = SlotMachine.instance._lastSpinResultSummary;
            Assert.Equal(KEY, summary._tournamentKey);
            points += summary._totalPayout;
            bets += SlotMachine.instance._model._lastBetAmount;
        }
        Assert.True(points > 0);
        string guid = DataPersister.instance._data.guid;
        Assert.True(Scenes.Run(() => { double[] kept = _server.GetScore(KEY, guid); return kept != null && kept[0] == points; }, 10f));
        Assert.Equal(bets, _server.GetScore(KEY, guid)[1]);

        // Back in the lobby, the ended tournament's results come with the final score.
        UiManager.instance.GoBack();
        Assert.True(Scenes.Run(() => UiManager.instance._state == UiState.Lobby && !UiManager.instance._inStateTransition, 20f));
        double coins = DataPersister.instance._data.numCoins;
        Assert.True(Scenes.Run(() => TournamentResultsScreenFCE.instance != null && TournamentResultsScreenFCE.instance._dataLoadedSection.activeSelf, 60f));
        TournamentResultsScreenFCE screen = TournamentResultsScreenFCE.instance;
        Assert.Equal("#1", screen._rankText.text);
        Assert.Equal(points.ToString("N0"), screen._pointsText.text);
        Assert.Equal(PRIZE.ToString("N0"), screen._coinWinnings.text);

        // Its ranking button opens the ranking window with the server's ranks: the player's row
        // first; its close button closes it.
        TestScene.Tap(screen, "Loaded/Ranking");
        Assert.True(Scenes.Run(() => TournamentRankingScreenFCE.instance != null && TournamentRankingScreenFCE.instance._topSlots.Count == 1, 10f));
        TournamentRankSlot row = TournamentRankingScreenFCE.instance._topSlots[0];
        Assert.Equal(new[] { "#1", "YOU", HelperMethods.ConvertToShortNumberNotation3(points, false) }, new[] { row._rank.text, row._name.text, row._points.text });
        Assert.True(row._playerBg.activeSelf);
        TestScene.Tap(TournamentRankingScreenFCE.instance, "Close");
        Assert.True(Scenes.Run(() => TournamentRankingScreenFCE.instance == null, 10f));

        TestScene.Tap(screen, "Loaded/Collect");
        Assert.True(Scenes.Run(() => DataPersister.instance._data.numCoins == coins + PRIZE, 10f));
        Assert.Contains(Tournament.GetCoinGiftGuid(KEY), DataPersister.instance._data.claimedGifts);
    }

    // A leaderboard comes in the server's list with the tournaments, with no supported themes: the
    // list is still taken, the side bar lists the tournament and the game keeps the leaderboard.
    [Fact]
    public void ALeaderboardListedWithoutSupportedThemesLeavesTheTournamentListedInTheSideBar()
    {
        InLobbyWithTournament(TimeSpan.FromMinutes(5), serverData: server =>
            server.AddTournament("0002-GlobalV1", "GlobalV1", DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow.AddMinutes(5), 1, 1, 0).supportedThemes = null);
        Assert.Equal("GlobalV1", TournamentDataManager.instance._leaderboardTournament.theme);
    }

    [Fact]
    public void TheSideBarsLeaderboardsWindowListsTheTournamentAndItsEnterButtonEntersIt()
    {
        TournamentLobbySideBar bar = InLobbyWithTournament(TimeSpan.FromMinutes(5));

        // The title expands the bar; the click block, up while it is expanded, collapses it.
        TestScene.Tap(bar, "Panel/Collapsed/Title");
        Assert.True(Scenes.Run(() => !bar._locked && bar._expanded.interactable && bar._clickBlock.gameObject.activeSelf, 10f));
        TestScene.Tap(bar._clickBlock);
        Assert.True(Scenes.Run(() => !bar._locked && bar._collapsed.interactable && !bar._clickBlock.gameObject.activeSelf, 10f));

        // Expanded again, its Leaderboards button opens the window with the tournament's slot, whose
        // enter button takes the player into the machine and the tournament.
        TestScene.Tap(bar, "Panel/Collapsed/Title");
        Assert.True(Scenes.Run(() => !bar._locked && bar._expanded.interactable, 10f));
        TestScene.Tap(bar, "Panel/Expanded/Leaderboards");
        TournamentLobbyWindow window = null;
        Assert.True(Scenes.Run(() => (window = UnityEngine.Object.FindObjectOfType<TournamentLobbyWindow>()) != null && window._isShown && !window.IsBlocked() && window._slots.ContainsKey(ClassicMachine.ID), 10f));
        TestScene.Tap(window._slots[ClassicMachine.ID]._enterButton);
        Assert.True(Scenes.Run(() => TestScene.InFirstMachine() && TournamentDataManager.instance.TournamentActive(), 40f));
        Assert.Equal(KEY, TournamentDataManager._data.key);
    }

    // The player's slot in the tournament overlay's leaderboard, once it shows one.
    static TournamentSlotUi PlayerSlot(TournamentGameUiFCE ui)
    {
        return Array.Find(ui._rankingSection._slotsRoot.GetComponentsInChildren<TournamentSlotUi>(), slot => slot.IsCurrentPlayer());
    }

    // A guest entering a tournament from the side bar is shown the identity screen, whose Facebook
    // button asks for the login (which the stand-in answers cancelled) and closes it. Over the
    // machine, the tournament overlay shows the prize pool, the players, the time left with its
    // last seconds' warning and the leaderboard with the player; the prize pool bar opens the
    // prize pool slideout with the tournament's payouts and the info button closes it; a winning
    // spin adds its points to the player's shown score; and when the time is up the overlay's
    // tournament panel and the bar go.
    [Fact]
    public void AGuestsTournamentOverlayShowsTheTournamentScoresAWinAndGoesAtItsEnd()
    {
        InLobbyWithTournament(TimeSpan.FromSeconds(30), MIN_BET);
        var log = new System.Collections.Generic.List<string>();
        Application.LogCallback logged = (message, stack, type) => log.Add(message);
        TestScene.Tap(TournamentLobbySideBar.instance._collapsedList[KEY]._enterButton);
        TournamentIdentityScreen identity = null;
        Assert.True(Scenes.Run(() => (identity = TournamentIdentityScreen.instance) != null && identity._isShown && !identity.IsBlocked(), 40f));
        Application.logMessageReceived += logged;
        TestScene.Tap(identity, "Facebook");
        Application.logMessageReceived -= logged;
        Assert.Contains("Facebook stand-in: login cancelled (no one to sign in)", log);
        Assert.True(Scenes.Run(() => identity == null && TestScene.InFirstMachine(), 20f));

        TournamentGameUiFCE ui = TournamentGameUiFCE.instance;
        Assert.True(Scenes.Run(() => PlayerSlot(ui) != null, 20f));
        Assert.Equal(new[] { 100000.ToString("N0"), "1", "#1", "0" }, new[] { ui._tournamentPrizePool.text, ui._tournamentPlayers.text, PlayerSlot(ui)._rankText.text, PlayerSlot(ui)._coinsText.text });
        Assert.Matches(@"^00:00:[0-2]\d$", ui._tournamentTime._timerText.text);
        Assert.True(ui._extraTimerRoot.gameObject.activeSelf);

        TournamentBar bar = ui.GetComponentInChildren<TournamentBar>();
        TestScene.Tap(bar);
        Assert.True(Scenes.Run(() => ui._prizePoolSlideout.gameObject.activeSelf && ui._prizePoolSlideout._contentPanel.childCount == 1, 10f));
        Assert.Equal("<sprite=0> " + PRIZE.ToString("N0"), ui._prizePoolSlideout._contentPanel.GetComponentInChildren<PrizePoolRow>()._coins.text);
        TestScene.Tap(ui, "Tournament/Panel/Info");
        Assert.True(Scenes.Run(() => !ui._prizePoolSlideout.gameObject.activeSelf, 10f));

        double points = 0;
        for (int i = 0; i < 10 && points == 0; i++)
        {
            MachineTests.PressSpin();
            Assert.True(Scenes.Run(TestScene.InFirstMachine, 20f));
            points = SlotMachine.instance._lastSpinResultSummary._tournamentPoints;
        }
        Assert.True(points > 0);
        Assert.Equal(points.ToString("N0"), PlayerSlot(ui)._coinsText.text);
        // Its points are not gems: a bet change leaves the tournament's info area up.
        TestScene.Tap(UiManager.instance._slotMachineUi._betPlus);
        Assert.True(ui._tournamentInfoArea.activeSelf && !ui._gemInfoArea.activeSelf);

        Assert.True(Scenes.Run(() => !ui._tournamentPanel.activeSelf && !bar.gameObject.activeSelf, 40f));
    }

    // The overlay's leaderboard shows the ranks around the player. When the player falls to the
    // last of fewer ranks, a player who moves up from the old bottom row keeps a single row.
    [Fact]
    public void WhenTheLeaderboardAroundThePlayerShrinksEachPlayerKeepsASingleRow()
    {
        InLobbyWithTournament(TimeSpan.FromMinutes(5), MIN_BET);
        EnterAsGuest();
        TournamentGameUiFCE ui = TournamentGameUiFCE.instance;
        Assert.True(Scenes.Run(() => PlayerSlot(ui) != null, 20f));
        string guid = DataPersister.instance._data.guid;
        Func<string, long, LeaderboardRank> rank = (g, r) => new LeaderboardRank { g = g, r = r, s = 1000 - r };
        ui._rankingSection.UpdateUi(new System.Collections.Generic.List<LeaderboardRank> { rank("a", 1), rank(guid, 2), rank("b", 3), rank("c", 4), rank("d", 5) });
        ui._rankingSection.UpdateUi(new System.Collections.Generic.List<LeaderboardRank> { rank("b", 2), rank("c", 3), rank("d", 4), rank(guid, 5) });
        Host.Frame();
        Assert.Single(ui._rankingSection._slotsRoot.GetComponentsInChildren<TournamentSlotUi>(), slot => slot.Data().g == "d");
    }

    // With the tuning's bet interstitial on, a guest entering the tournament gets it once the
    // identity screen is closed: its buttons offer the max, mid and min tournament bets and one
    // under them, and the mid one sets the machine's bet.
    [Fact]
    public void TheBetInterstitialAfterTheIdentityScreenSetsTheMachinesBet()
    {
        InLobbyWithTournament(TimeSpan.FromMinutes(5), MIN_BET, server =>
        {
            var tuning = Newtonsoft.Json.Linq.JObject.Parse(server.TuningJson);
            tuning["showTourneyBetInterstitial"] = true;
            server.TuningJson = tuning.ToString();
        });
        TestScene.Tap(TournamentLobbySideBar.instance._collapsedList[KEY]._enterButton);
        TournamentIdentityScreen identity = null;
        Assert.True(Scenes.Run(() => (identity = TournamentIdentityScreen.instance) != null && identity._isShown && !identity.IsBlocked(), 40f));
        TestScene.Tap(identity, "Close");

        TournamentBetInterstitial interstitial = null;
        Assert.True(Scenes.Run(() => (interstitial = TournamentBetInterstitial.instance) != null && interstitial._shown && !UiManager.instance._inStateTransition, 20f));
        Assert.Equal(new[] { 1000.ToString("N0"), 500.ToString("N0"), 200.ToString("N0"), 100.ToString("N0") }, Array.ConvertAll(interstitial._betAmountsText, amount => amount.text));
        TestScene.Tap(interstitial, "Bet1");
        Assert.True(Scenes.Run(() => TournamentBetInterstitial.instance == null, 10f));
        Assert.Equal(500, SlotMachine.instance._model._currentBetAmount);
    }

    // A guest taps the tournament's enter button in the side bar and closes the identity screen.
    static void EnterAsGuest()
    {
        TestScene.Tap(TournamentLobbySideBar.instance._collapsedList[KEY]._enterButton);
        TournamentIdentityScreen identity = null;
        Assert.True(Scenes.Run(() => (identity = TournamentIdentityScreen.instance) != null && identity._isShown && !identity.IsBlocked(), 40f));
        TestScene.Tap(identity, "Close");
        Assert.True(Scenes.Run(() => identity == null && TestScene.InFirstMachine() && !WindowManager.instance.IsBlocked(), 20f));
    }

    // The tournament page of the paytable that a tap opened, once it shows that page alone.
    static LayoutTournament TournamentPageShown()
    {
        Paytable paytable = null;
        LayoutTournament page = null;
        Assert.True(Scenes.Run(() => (paytable = UnityEngine.Object.FindObjectOfType<Paytable>()) != null && paytable._isShown
            && paytable._caption.text == "TOURNAMENT BONUS!" && (page = paytable._rootPages.GetComponentInChildren<LayoutTournament>()) != null, 10f));
        Assert.Equal(new[] { page }, paytable._rootPages.GetComponentsInChildren<PaytablePage>());
        return page;
    }

    // In a tournament with a minimum bet of 200, the machine's paytable button opens the paytable
    // on its tournament page, with the prize pool, the minimum bet and the level to join; its
    // arrows page on to the other pages and back. The overlay's paytable button opens it there too.
    [Fact]
    public void InATournamentThePaytableButtonsOpenThePaytableOnItsTournamentPage()
    {
        InLobbyWithTournament(TimeSpan.FromMinutes(5), MIN_BET);
        EnterAsGuest();
        TestScene.Tap(UiManager.instance._slotMachineUi._payTable);
        LayoutTournament page = TournamentPageShown();
        Assert.Equal(new[] { 100000.ToString("N0"), "Bet 200 or higher to gain BONUS diamonds.", "Must be level 1 to join." },
            new[] { page.jackPotValue.text, page.betDetails.text, page.betLevel.text });
        Paytable paytable = Paytable.instance;
        TestScene.Tap(paytable._forwardButton);
        Assert.False(page._page.activeSelf);
        Assert.NotEqual("TOURNAMENT BONUS!", paytable._caption.text);
        TestScene.Tap(paytable._backButton);
        Assert.True(page._page.activeSelf);
        TestScene.Tap(WindowManager.instance._backClickButton);
        Assert.True(Scenes.Run(() => paytable == null && !WindowManager.instance.IsBlocked(), 10f));

        TestScene.Tap(TournamentGameUiFCE.instance, "Tournament/Panel/Paytable");
        TournamentPageShown();
    }

    // In a progressive tournament, which the classic tile enters, the machine's paytable button
    // opens the paytable on its progressive page; its arrows page on to the other pages and back,
    // and a tap beside it closes it, after which the machine spins again.
    [Fact]
    public void InAProgressiveTournamentThePaytableButtonOpensThePaytableOnItsProgressivePage()
    {
        InLobbyWithTournament(TimeSpan.FromMinutes(5), MIN_BET, key: "0005-pj-classic");
        UITileNew classic = Array.Find(UnityEngine.Object.FindObjectsOfType<UITileNew>(), tile => tile._theme != null && tile._theme._id == ClassicMachine.ID);
        classic.OnPointerClick(new UnityEngine.EventSystems.PointerEventData { button = UnityEngine.EventSystems.PointerEventData.InputButton.Left });
        Assert.True(Scenes.Run(() => TestScene.InFirstMachine() && TournamentDataManager.instance.ProgressiveTournamentActive() && !WindowManager.instance.IsBlocked(), 40f));

        TestScene.Tap(UiManager.instance._slotMachineUi._payTable);
        Paytable paytable = null;
        Assert.True(Scenes.Run(() => (paytable = Paytable.instance) != null && paytable._isShown && paytable._caption.text == "Progressive Jackpot", 10f));
        Assert.Equal("Massive JACKPOT! Bet BIG to Win!", paytable._captionDetails.text);
        PaytablePage page = Array.Find(paytable._rootPages.GetComponentsInChildren<PaytablePage>(), p => p._layout == PaytablePage.Layout.ProgressiveTournament);
        Assert.Equal(new[] { page }, paytable._rootPages.GetComponentsInChildren<PaytablePage>());
        TestScene.Tap(paytable._forwardButton);
        Assert.False(page._page.activeSelf);
        Assert.NotEqual("Progressive Jackpot", paytable._caption.text);
        TestScene.Tap(paytable._backButton);
        Assert.True(page._page.activeSelf);
        Assert.Equal("Progressive Jackpot", paytable._caption.text);
        TestScene.Tap(WindowManager.instance._backClickButton);
        Assert.True(Scenes.Run(() => paytable == null && !WindowManager.instance.IsBlocked(), 10f));

        int spins = SlotMachine.instance._model._numSpins;
        MachineTests.PressSpin();
        Assert.True(Scenes.Run(() => SlotMachine.instance._model._numSpins == spins + 1 && TestScene.InFirstMachine(), 20f));
    }

    // In a tournament whose points are gems (its big win points set), after a spin the bet +
    // button shows the gem area with the points for the new bet in place of the tournament's info.
    [Fact]
    public void InAGemsTournamentABetChangeShowsTheGemAreaWithTheNewBetsPoints()
    {
        InLobbyWithTournament(TimeSpan.FromMinutes(5), MIN_BET, bigWinPoints: 1);
        EnterAsGuest();
        TournamentGameUiFCE ui = TournamentGameUiFCE.instance;
        MachineTests.PressSpin();
        Assert.True(Scenes.Run(TestScene.InFirstMachine, 20f));
        TestScene.Tap(UiManager.instance._slotMachineUi._betPlus);
        Assert.Equal(500, SlotMachine.instance._model._currentBetAmount);
        Assert.True(ui._gemInfoArea.activeSelf && !ui._tournamentInfoArea.activeSelf);
        Assert.Equal(new[] { "4", "8", "50" }, new[] { ui._spinText.text, ui._bonusText.text, ui._bigWinText.text });
    }
}
