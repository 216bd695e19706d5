// The host's part for the tournaments: the game settings turn them on, and the prefabs that the
// lobby and the game load by their footprint names are built as templates: the lobby's tournament
// side bar (a node for each listed tournament, collapsed and expanded, whose enter button takes
// the player into the tournament's machine: its EnterButtonClicked; the collapsed view's title and,
// while expanded, the click block: ToggleExpanded; the expanded view's Leaderboards button:
// LeaderboardsClicked), the tournament lobby window that button opens (a slot for each listed
// tournament with its enter button: TournamentClicked; the leaderboard's rows, the player's name,
// rank and points and its timer), the tournament results
// window (its collect button: ClaimRewards; its ranking button: ShowRankingScreen), and the ranking
// window that button opens (its close button: CloseButton). In a machine: the tournament overlay
// (TournamentGameUiFCE), one of the machine layout's objects, with its ranking section's slots,
// the prize pool, players and time left with the last seconds' warning, the info areas, the
// paytable button (TryShowPaytablePage), the info button and the prize pool bar (TournamentBar),
// which open and close the prize pool slideout (its Facebook button: OnFbButtonPressed), and the
// progressive panel; the identity screen that the overlay asks a guest to see (its Facebook
// button: OnFbButtonPressed; its close button: CloseButton) and the bet interstitial (its bet
// buttons: BetButtonClicked with their index).
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;

namespace GamePlayer
{
	public static partial class Scenes
	{
		static void RegisterTournaments(GameSettingsAsset asset, PrefabFootprintConfig footprint)
		{
			asset._hasTournaments._value = true;
			footprint.sideBar = Window(SideBarPrefab());
			footprint.resultsScreen = Window(TournamentResultsPrefab());
			footprint.rankScreen = Window(TournamentRankingPrefab());
			footprint.tournamentLobbyWindow = Window(TournamentLobbyWindowPrefab());
			footprint.identityScreen = Window(TournamentIdentityPrefab());
			footprint.betInterstitial = Window(TournamentBetInterstitialPrefab());
		}

		/// <summary>
		/// The side bar: its panel holds a collapsed and an expanded view, each with a title and a
		/// content panel for the nodes. A tap on the collapsed view's title expands it, and one on the
		/// click block under the panel (up while expanded) collapses it; the expanded view's
		/// Leaderboards button opens the tournament lobby window.
		/// </summary>
		static GameObject SideBarPrefab()
		{
			GameObject go = Template("TournamentSideBar", typeof(RectTransform));
			TournamentLobbySideBar bar = go.AddComponent<TournamentLobbySideBar>();
			Button clickBlock = UiButton(go, "ClickBlock");
			clickBlock.onClick.AddPersistentListener(bar.ToggleExpanded);
			bar._clickBlock = clickBlock.GetComponent<RectTransform>();
			GameObject panel = Child(go, "Panel");
			bar._panel = panel.GetComponent<RectTransform>();
			bar._collapsed = Child(panel, "Collapsed", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			bar._expanded = Child(panel, "Expanded", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			Button title = UiButton(bar._collapsed.gameObject, "Title");
			title.onClick.AddPersistentListener(bar.ToggleExpanded);
			bar._collapsedTitle = title.GetComponent<RectTransform>();
			bar._expandedTitle = Child(bar._expanded.gameObject, "Title").GetComponent<RectTransform>();
			bar._collapsedContentPanel = Child(bar._collapsed.gameObject, "Content", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
			bar._expandedContentPanel = Child(bar._expanded.gameObject, "Content", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
			bar._animTimeExpanded = 0.5f;
			bar._animTimeCollapsed = 0.5f;
			bar._xHidden = -400f;
			bar._collapsedPrefab = SideBarNodePrefab("TournamentNodeCollapsed");
			bar._expandedPrefab = SideBarNodePrefab("TournamentNodeExpanded");
			UiButton(bar._expanded.gameObject, "Leaderboards").onClick.AddPersistentListener(bar.LeaderboardsClicked);
			return go;
		}

		/// <summary>
		/// A tournament's node: its theme, prize pool, players, time left and lock level, and the
		/// enter button.
		/// </summary>
		static TournamentSideBarNode SideBarNodePrefab(string name)
		{
			GameObject go = Template(name, typeof(RectTransform));
			TournamentSideBarNode node = go.AddComponent<TournamentSideBarNode>();
			node._themeName = Text(go, "ThemeName");
			node._prizePool = Text(go, "PrizePool");
			node._timeLeftText = Text(go, "TimeLeft");
			node._userCount = Text(go, "Players");
			node._unlockLevel = Text(go, "UnlockLevel");
			node._justStartedTag = Child(go, "JustStarted").GetComponent<RectTransform>();
			node._justStartedTag.gameObject.SetActive(false);
			node._bgImage = Child(go, "Background", typeof(Image)).GetComponent<Image>();
			node._themeImage = Child(go, "ThemeImage", typeof(RawImage)).GetComponent<RawImage>();
			node._lockedArea = Child(go, "Locked").GetComponent<RectTransform>();
			node._enterButton = UiButton(go, "Enter");
			node._enterButtonImage = node._enterButton.GetComponent<Image>();
			node._enterButton.onClick.AddPersistentListener(node.EnterButtonClicked);
			return node;
		}

		/// <summary>
		/// The tournament lobby window: the root of its tournaments' slots, the leaderboard's rows, the
		/// player's picture (a guest's or Facebook's), name, rank and points, and the leaderboard's
		/// timer.
		/// </summary>
		static GameObject TournamentLobbyWindowPrefab()
		{
			GameObject go = Template("TournamentLobbyWindow", typeof(RectTransform));
			TournamentLobbyWindow window = go.AddComponent<TournamentLobbyWindow>();
			window._slotRoot = Child(go, "Slots", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
			window._tournamentSlotPrefab = LobbyWindowSlotPrefab();
			GameObject rows = Child(go, "Rows", typeof(VerticalLayoutGroup));
			window._rows = new TournamentRankSlot[3];
			for (int i = 0; i < window._rows.Length; i++)
			{
				window._rows[i] = RankSlotPrefab();
				window._rows[i].transform.SetParent(rows.transform, false);
			}
			window._guestImage = Child(go, "GuestImage", typeof(Image)).GetComponent<Image>();
			window._fbImage = Child(go, "FacebookImage", typeof(RawImage)).GetComponent<RawImage>();
			window._playerName = Text(go, "PlayerName");
			window._playerRank = Text(go, "PlayerRank");
			window._playerLeaderboardPoints = Text(go, "PlayerPoints");
			window._leaderboardTimer = Timer(go, "LeaderboardTimer");
			return go;
		}

		/// <summary>
		/// A tournament's slot in the lobby window: its prize pool, players, timer, theme image (a
		/// spinner until it has loaded), starting-soon marker and the enter button.
		/// </summary>
		static TournamentLobbyWindowSlot LobbyWindowSlotPrefab()
		{
			GameObject go = Template("TournamentLobbyWindowSlot", typeof(RectTransform));
			TournamentLobbyWindowSlot slot = go.AddComponent<TournamentLobbyWindowSlot>();
			slot._prizePool = Balance(go, "PrizePool", CreditBalance.CreditBalanceType.Other);
			slot._players = Text(go, "Players");
			slot._timer = Timer(go, "Timer");
			slot._themeImage = Child(go, "ThemeImage", typeof(RawImage)).GetComponent<RawImage>();
			slot._spinnerRoot = Child(go, "Spinner");
			slot._startingSoon = Child(go, "StartingSoon");
			slot._startingSoon.SetActive(false);
			slot._enterButton = UiButton(go, "Enter");
			slot._enterButton.onClick.AddPersistentListener(slot.TournamentClicked);
			return slot;
		}

		static CountdownTimer Timer(GameObject parent, string name)
		{
			CountdownTimer timer = Child(parent, name, typeof(CountdownTimer)).GetComponent<CountdownTimer>();
			timer._timerText = Text(timer.gameObject, "Text");
			return timer;
		}

		/// <summary>
		/// The results window: a loading part while the final score is awaited, then the player's
		/// rank, points and prize, and the button that collects it.
		/// </summary>
		static GameObject TournamentResultsPrefab()
		{
			GameObject go = Template("TournamentResults", typeof(RectTransform));
			TournamentResultsScreenFCE screen = go.AddComponent<TournamentResultsScreenFCE>();
			screen._debugText = Text(go, "Debug");
			screen._dataLoadingSection = Child(go, "Loading", typeof(CanvasGroup));
			screen._dataLoadingCg = screen._dataLoadingSection.GetComponent<CanvasGroup>();
			screen._calculatingResultsText = Child(screen._dataLoadingSection, "Calculating");
			screen._checkLaterText = Child(screen._dataLoadingSection, "CheckLater");
			screen._checkLaterText.SetActive(false);
			screen._waitingForResults = Child(screen._dataLoadingSection, "Waiting", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			screen._waitingForResultsText = Text(screen._waitingForResults.gameObject, "Seconds");
			screen._closeButton = UiButton(go, "Close").gameObject;
			screen._closeButton.GetComponent<Button>().onClick.AddPersistentListener(screen.CloseButton);
			GameObject loaded = Child(go, "Loaded");
			screen._dataLoadedSection = loaded;
			screen._playerName = Text(loaded, "PlayerName");
			screen._coinWinnings = Text(loaded, "CoinWinnings");
			screen._coinWinningsDescription = Text(loaded, "CoinWinningsDescription");
			screen._pointsText = Text(loaded, "Points");
			screen._trophies = Text(loaded, "Trophies");
			screen._rankText = Text(loaded, "Rank");
			screen._themeImage = Child(loaded, "ThemeImage", typeof(RawImage)).GetComponent<RawImage>();
			screen._themeName = Text(loaded, "ThemeName");
			screen._guestImage = Child(loaded, "GuestImage", typeof(Image)).GetComponent<Image>();
			screen._fbImage = Child(loaded, "FacebookImage", typeof(RawImage)).GetComponent<RawImage>();
			Button collect = UiButton(loaded, "Collect");
			collect.onClick.AddPersistentListener(screen.ClaimRewards);
			screen._continueButtonText = Text(collect.gameObject, "Text");
			Button ranking = UiButton(loaded, "Ranking");
			ranking.onClick.AddPersistentListener(screen.ShowRankingScreen);
			screen._rankingButtonText = Text(ranking.gameObject, "Text");
			return go;
		}

		/// <summary>
		/// The ranking window: a list that gets a title, then a row for each of the top ranks and
		/// for each of the rest, with a divider between rows; and its close button.
		/// </summary>
		static GameObject TournamentRankingPrefab()
		{
			GameObject go = Template("TournamentRanking", typeof(RectTransform));
			TournamentRankingScreenFCE screen = go.AddComponent<TournamentRankingScreenFCE>();
			screen._contentPanel = Child(go, "Content", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
			screen._titleSlot = Template("TournamentRankTitle", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(TextBoxProxy)).GetComponent<TextBoxProxy>();
			screen._rankSlot = RankSlotPrefab();
			screen._divider = Template("TournamentRankDivider", typeof(RectTransform), typeof(Image));
			screen._numTopSlots = 3;
			screen._numAllSlots = 7;
			UiButton(go, "Close").onClick.AddPersistentListener(screen.CloseButton);
			return go;
		}

		/// <summary>
		/// A rank's row: its place, name, points, winnings and trophies, the guest's or Facebook
		/// picture, and the background that marks the player's own row.
		/// </summary>
		static TournamentRankSlot RankSlotPrefab()
		{
			GameObject go = Template("TournamentRankSlot", typeof(RectTransform));
			TournamentRankSlot slot = go.AddComponent<TournamentRankSlot>();
			slot._playerBg = Child(go, "PlayerBackground", typeof(Image));
			slot._playerBg.SetActive(false);
			slot._rank = Text(go, "Rank");
			slot._name = Text(go, "Name");
			slot._points = Text(go, "Points");
			slot._winnings = Text(go, "Winnings");
			slot._trophies = Text(go, "Trophies");
			slot._icon = Child(go, "GuestImage", typeof(Image)).GetComponent<Image>();
			slot._fbImage = Child(go, "FacebookImage", typeof(RawImage)).GetComponent<RawImage>();
			return slot;
		}

		/// <summary>
		/// The overlay over a machine in a tournament: under its tournament part (shown while the
		/// machine's tournament runs) the information panel with the players, prize pool, time
		/// left and its last seconds' warning (hidden), the ranking section, the tournament's and
		/// the gem's info areas (the gem's hidden), the paytable and info buttons and the prize
		/// pool slideout; the prize pool bar; and the progressive tournament's panel with its
		/// counter (hidden).
		/// </summary>
		static GameObject TournamentGameUiPrefab()
		{
			GameObject go = Template("TournamentGameUi", typeof(RectTransform));
			TournamentGameUiFCE ui = go.AddComponent<TournamentGameUiFCE>();
			GameObject parent = Child(go, "Tournament");
			ui._tournamentParent = parent.GetComponent<RectTransform>();
			GameObject panel = ui._tournamentPanel = Child(parent, "Panel");
			ui._tournamentPlayers = Text(panel, "Players");
			ui._tournamentPrizePool = Text(panel, "PrizePool");
			ui._tournamentTime = Timer(panel, "Time");
			ui._extraTimerRoot = Child(panel, "ExtraTimer", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			ui._extraTimerText = Text(ui._extraTimerRoot.gameObject, "Text");
			ui._extraTimerRoot.gameObject.SetActive(false);
			ui._rankingSection = RankingSection(panel);
			ui._tournamentInfoArea = Child(panel, "TournamentInfo");
			ui._gemInfoArea = Child(panel, "GemInfo");
			ui._spinText = Text(ui._gemInfoArea, "Spin");
			ui._bonusText = Text(ui._gemInfoArea, "Bonus");
			ui._bigWinText = Text(ui._gemInfoArea, "BigWin");
			ui._gemInfoArea.SetActive(false);
			UiButton(panel, "Info").onClick.AddPersistentListener(ui.InfoButtonPressed);
			UiButton(panel, "Paytable").onClick.AddPersistentListener(ui.TryShowPaytablePage);
			ui._prizePoolSlideout = PrizePoolSlideoutChild(panel);
			Button barButton = UiButton(parent, "PrizePoolBar");
			TournamentBar bar = barButton.gameObject.AddComponent<TournamentBar>();
			bar._prizePool = Text(bar.gameObject, "Text");
			barButton.onClick.AddPersistentListener(bar.BarClicked);
			ui._progressivePanel = Child(go, "Progressive");
			ui._progressiveCounter = Child(ui._progressivePanel, "Counter", typeof(JackpotCounter)).GetComponent<JackpotCounter>();
			ui._progressiveCounter._description = Text(ui._progressiveCounter.gameObject, "Description");
			ui._progressiveCounter._creditBalance = Balance(ui._progressiveCounter.gameObject, "Amount", CreditBalance.CreditBalanceType.Other);
			ui._progressivePanel.SetActive(false);
			return go;
		}

		/// <summary>
		/// The leaderboard strip: the slots' root and the top slot's place, the place points fly
		/// to, the slot that stands for the player while the ranks load (hidden), and the slots it
		/// makes for the ranks: one for a rank, another for the player's rank-up, which plays the
		/// move up animation.
		/// </summary>
		static TournamentGameUiRankingSection RankingSection(GameObject panel)
		{
			GameObject go = Child(panel, "Ranking");
			TournamentGameUiRankingSection section = go.AddComponent<TournamentGameUiRankingSection>();
			section._slotsRoot = Child(go, "Slots").transform;
			section._topSlotPosition = Child(go, "TopSlot").transform;
			section._pointsHitTransform = Child(go, "PointsHit").transform;
			GameObject loading = Child(go, "LoadingSlot");
			section._loadingSlot = TournamentSlotParts(loading);
			loading.SetActive(false);
			section._slotPrefab = TournamentSlotParts(Template("TournamentSlot", typeof(RectTransform)));
			section._slotPrefabPlayer = TournamentSlotParts(Template("TournamentSlotPlayer", typeof(RectTransform)));
			section._slotPrefabPlayer._moveUpAnim = Child(section._slotPrefabPlayer.gameObject, "MoveUp", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
			return section;
		}

		/// <summary>
		/// A leaderboard slot: its rank, points, the avatar with the guest's or Facebook picture,
		/// the background that marks the player's slot and the big win animations of another
		/// player's slot and of the player's (hidden).
		/// </summary>
		static TournamentSlotUi TournamentSlotParts(GameObject go)
		{
			TournamentSlotUi slot = go.AddComponent<TournamentSlotUi>();
			slot._playerBg = Child(go, "PlayerBackground", typeof(Image)).GetComponent<Image>();
			slot._playerBg.gameObject.SetActive(false);
			slot._rankRoot = Child(go, "Rank").transform;
			slot._rankText = Text(slot._rankRoot.gameObject, "Text");
			slot._coinsRoot = Child(go, "Points").transform;
			slot._coinsText = Text(slot._coinsRoot.gameObject, "Text");
			slot._avatarRoot = Child(go, "Avatar").transform;
			slot._avatar = Child(slot._avatarRoot.gameObject, "Frame", typeof(Image)).GetComponent<Image>();
			slot._playerPicture = Child(slot._avatarRoot.gameObject, "GuestImage", typeof(Image)).GetComponent<Image>();
			slot._fbPicture = Child(slot._avatarRoot.gameObject, "FacebookImage", typeof(RawImage)).GetComponent<RawImage>();
			slot._fbPicture.gameObject.SetActive(false);
			slot._bigWinAnimation = Child(go, "BigWin");
			slot._bigWinAnimation.SetActive(false);
			slot._bigWinAnimationPlayer = Child(go, "BigWinPlayer");
			slot._bigWinAnimationPlayer.SetActive(false);
			return slot;
		}

		/// <summary>
		/// The prize pool slideout (shown until the overlay starts): a scroll area whose content
		/// gets a row for each payout level with a divider between rows, and its Facebook button.
		/// </summary>
		static PrizePoolSlideout PrizePoolSlideoutChild(GameObject panel)
		{
			GameObject go = Child(panel, "PrizePoolSlideout");
			PrizePoolSlideout slideout = go.AddComponent<PrizePoolSlideout>();
			slideout._scrollArea = Child(go, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
			slideout._contentPanel = Child(slideout._scrollArea.gameObject, "Content", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
			slideout._scrollArea.content = slideout._contentPanel;
			GameObject row = Template("PrizePoolRow", typeof(RectTransform));
			PrizePoolRow rowParts = row.AddComponent<PrizePoolRow>();
			rowParts._rank = Text(row, "Rank");
			rowParts._coins = Text(row, "Coins");
			rowParts._xp = Text(row, "Xp");
			rowParts._trophies = Text(row, "Trophies");
			slideout._rowPrefab = row;
			slideout._divider = Template("PrizePoolDivider", typeof(RectTransform), typeof(Image));
			Button facebook = UiButton(go, "Facebook");
			facebook.onClick.AddPersistentListener(slideout.OnFbButtonPressed);
			slideout._fbButton = facebook.GetComponent<RectTransform>();
			return slideout;
		}

		/// <summary>
		/// The identity screen that asks a guest to connect Facebook: the guest's name and picture,
		/// the Facebook button and the close button.
		/// </summary>
		static GameObject TournamentIdentityPrefab()
		{
			GameObject go = Template("TournamentIdentityScreen", typeof(RectTransform));
			TournamentIdentityScreen screen = go.AddComponent<TournamentIdentityScreen>();
			screen._guestText = Text(go, "GuestName");
			screen._guestImage = Child(go, "GuestImage", typeof(Image)).GetComponent<Image>();
			UiButton(go, "Facebook").onClick.AddPersistentListener(screen.OnFbButtonPressed);
			UiButton(go, "Close").onClick.AddPersistentListener(screen.CloseButton);
			return go;
		}

		/// <summary>
		/// The bet interstitial: the prize pool and four bet buttons with their amounts (the max,
		/// mid and min tournament bets and one under it).
		/// </summary>
		static GameObject TournamentBetInterstitialPrefab()
		{
			GameObject go = Template("TournamentBetInterstitial", typeof(RectTransform));
			TournamentBetInterstitial window = go.AddComponent<TournamentBetInterstitial>();
			window._prizePool = Text(go, "PrizePool");
			window._betAmountsText = new TextBoxProxy[4];
			window._betButtons = new GameObject[4];
			for (int i = 0; i < window._betButtons.Length; i++)
			{
				Button bet = UiButton(go, "Bet" + i);
				bet.onClick.AddPersistentListener(window.BetButtonClicked, i);
				window._betButtons[i] = bet.gameObject;
				window._betAmountsText[i] = Text(bet.gameObject, "Amount");
			}
			return go;
		}
	}
}
