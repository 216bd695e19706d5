// Part of the start: the lobby's screens that the game loads by their footprint names, as
// templates holding the game's own components and the fields their code reads, no art: the level
// map (UILobbyMap with its zone prefabs, each a ZoneMap whose nodes are UILobbyMapEvent copies),
// the global side bar, the new game unlocked screen, the tooltip, the download and theme loading
// animations, the work in progress screen, the daily and hourly windows, the daily challenges, the
// quests' windows, the gift box and the winner bonus and mystery gift notices.
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The map's zones and the levels each holds.
		static readonly int[] MAP_ZONES = { 10, 10, 10 };

		static void RegisterLobbyScreens(PrefabFootprintConfig footprint)
		{
			footprint.lobbyMap = Window(LobbyMapPrefab());
			footprint.dailyChallengeWindow = Window(DailyChallengeWindowPrefab());
			footprint.dailyChallengePopup = Window(DailyChallengePopupPrefab());
			footprint.giftBox = Window(GiftBoxPrefab());
			footprint.newGameUnlockedScreen = Window(NewGameUnlockedPrefab());
			footprint.workInProgress = Window(Template("WorkInProgress", typeof(RectTransform), typeof(WindowV2)));
			footprint.tournamentIsntOverScreen = Window(TournamentIsntOverPrefab());
			footprint.timedQuestStartScreen = Window(TimedQuestStartPrefab());
			footprint.freeMaxBetCountUpScreen = Window(FreeMaxBetCountUpPrefab());
			footprint.dailyStreakReward = Window(DailyStreakRewardPrefab());
			footprint.mysteryGiftNotif = Window(MysteryGiftNotifPrefab());
			footprint.tooltip = Window(TooltipPrefab());
			footprint.downloadingAnimation = Window(DownloadingAnimationPrefab());
			footprint.themeLoadingAnimation = Window(Template("ThemeLoadingAnimation", typeof(RectTransform), typeof(ThemeSelectorAnimation)));
			footprint.dailyWheelPostWinPopup = Window(DailyWheelPostWinPrefab());
			footprint.questDifficultyWindow = Window(QuestDifficultyPrefab());
			footprint.globalSidebar = Window(SidebarPrefab());
			footprint.questOverviewScreen = Window(QuestOverviewPrefab());
			RegisterTimedEvent();
			footprint.winnerBonusProgressBar = Window(WinnerBonusBarPrefab());
		}

		/// <summary>
		/// The winner bonus's bar: its level, goal and spins, the progress bar with its sparkles
		/// and fire, and the info and goal met boxes (hidden; its info button pops the info box).
		/// Its content (the view's root) is hidden until the winner bonus's data loads; the top
		/// bar holds it under its winner bonus root in the lobby (hidden) and the machine's
		/// in-game anchor in a machine.
		/// </summary>
		static GameObject WinnerBonusBarPrefab()
		{
			GameObject go = Template("WinnerBonusBar", typeof(RectTransform));
			WinnerBonusView view = go.AddComponent<WinnerBonusView>();
			GameObject root = Child(go, "Root");
			view._uiRoot = root.GetComponent<RectTransform>();
			view._levelText = Tmp(root, "Level");
			view._goalText = Tmp(root, "Goal");
			view._spinsText = Tmp(root, "Spins");
			view._progressBarImage = Child(root, "Progress").GetComponent<RectTransform>();
			view._progressBarImage.sizeDelta = new Vector2(400f, 20f);
			view._progressBarSparkleVfx = Child(root, "Sparkle");
			view._progressBarSparkleOnFireVfx = Child(root, "SparkleOnFire");
			view._levelUpVfx = Child(root, "LevelUp", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			view._fireVfx = new ParticleSystem[0];
			view._normalVfx = new GameObject[0];
			view._infoBox = Child(root, "InfoBox").GetComponent<RectTransform>();
			view._infoBox.gameObject.SetActive(false);
			view._infoBoxText = Tmp(view._infoBox.gameObject, "Text");
			UiButton(root, "Info").onClick.AddPersistentListener(view.PopInfoBoxOnClick);
			view._goalMetBox = Child(root, "GoalMetBox").GetComponent<RectTransform>();
			view._goalMetBox.gameObject.SetActive(false);
			view._goalMetBoxlevelText = Tmp(view._goalMetBox.gameObject, "Level");
			view._goalMetInfoText = Tmp(view._goalMetBox.gameObject, "Text");
			view._encourageSlider = Child(root, "Encourage").GetComponent<RectTransform>();
			return go;
		}

		/// <summary>
		/// The top bar's menu button, which opens the side bar, the root of a timed event's quest
		/// bars in a machine and the lobby's root of the winner bonus's bar.
		/// </summary>
		static void LobbyTopBarParts(GameObject topBar)
		{
			LobbyTopBar bar = topBar.GetComponent<LobbyTopBar>();
			UiButton(topBar, "Menu").onClick.AddPersistentListener(bar.SidebarButtonPressed);
			bar._timedEventQuestViewRoot = Child(topBar, "TimedEventQuests").transform;
			bar._winnerBonusRoot = Child(topBar, "WinnerBonus").transform;
		}

		/// <summary>
		/// The side bar: its scroll view's height, the settings, help (the FAQ), about, rate us,
		/// Facebook connect (with its label), fan page and exit buttons in the lobby and in a
		/// machine, and the lobby and paytable buttons in a machine; the age button that it shows
		/// in both, and the version text.
		/// </summary>
		static GameObject SidebarPrefab()
		{
			GameObject go = Template("Sidebar", typeof(RectTransform));
			Sidebar sidebar = go.AddComponent<Sidebar>();
			sidebar._scrollRectHeight = Child(go, "Scroll", typeof(ScrollRect)).GetComponent<RectTransform>();
			sidebar._lobbyHeight = 600f;
			sidebar._inGameHeight = 700f;
			GameObject scroll = sidebar._scrollRectHeight.gameObject;
			Button settings = UiButton(scroll, "Settings");
			settings.onClick.AddPersistentListener(sidebar.SettingsButtonPressed);
			Button help = UiButton(scroll, "Help");
			help.onClick.AddPersistentListener(sidebar.Clicked_GetHelp);
			Button about = UiButton(scroll, "About");
			about.onClick.AddPersistentListener(sidebar.Clicked_About);
			Button rate = UiButton(scroll, "RateUs");
			rate.onClick.AddPersistentListener(sidebar.Clicked_RateUs);
			sidebar._fbConnectButton = UiButton(scroll, "Facebook");
			sidebar._fbConnectButton.onClick.AddPersistentListener(sidebar.FacebookButtonPressed);
			sidebar._fbConnectButtonText = Text(sidebar._fbConnectButton.gameObject, "Text");
			Button fanPage = UiButton(scroll, "FanPage");
			fanPage.onClick.AddPersistentListener(sidebar.FanPageButtonPressed);
			sidebar._exitButton = UiButton(scroll, "Exit");
			sidebar._exitButton.onClick.AddPersistentListener(sidebar.Clicked_Exit);
			sidebar._backButton = UiButton(scroll, "Lobby");
			foreach (Button button in new[] { settings, help, about, rate, sidebar._fbConnectButton, fanPage, sidebar._exitButton })
			{
				sidebar._lobbyButtons.Add(button);
				sidebar._inGameButtons.Add(button);
			}
			sidebar._inGameButtons.Add(sidebar._backButton);
			sidebar._paytableButton = UiButton(scroll, "Paytable");
			sidebar._inGameButtons.Add(sidebar._paytableButton);
			sidebar._ageGateButton = UiButton(scroll, "Age");
			sidebar._ageGateButton.onClick.AddPersistentListener(sidebar.Clicked_Age);
			sidebar._version = Tmp(go, "Version");
			return go;
		}

		#region The level map

		/// <summary>
		/// With the map, the tiled lobby opens over it as a window from the map's nodes: the
		/// lobby's container, with its fader, panel and close button.
		/// </summary>
		static void LobbyContainer(GameObject lobby)
		{
			UILobbyContainer container = lobby.AddComponent<UILobbyContainer>();
			container._fader = Child(lobby, "Fader", typeof(Image)).GetComponent<Image>();
			container._fader.gameObject.SetActive(false);
			container._mainPanel = Child(lobby, "MainPanel").GetComponent<RectTransform>();
			container._tabletSizeDelta = new Vector2(Screen.width, Screen.height);
			container._closeButton = UiButton(lobby, "Close").gameObject;
			container._closeButton.GetComponent<Button>().onClick.AddPersistentListener(lobby.GetComponent<UILobby>().Hide);
			lobby.GetComponent<UILobby>()._container = container;
		}

		/// <summary>
		/// The map: the node prefab its zones are filled with, the tooltips, and a zone prefab for
		/// each zone, registered under the name the map loads it by.
		/// </summary>
		static GameObject LobbyMapPrefab()
		{
			GameObject go = Template("LobbyMap", typeof(RectTransform));
			UILobbyMap map = go.AddComponent<UILobbyMap>();
			map._t = go.transform;
			map._eventPrefab = MapNodePrefab();
			map._noQuestButtonPrefab = UiButton(Template("NoQuestButton", typeof(RectTransform)), "Button");
			map._bossToolTip = Template("BossToolTip", typeof(RectTransform)).transform;
			map._questToolTip = Template("QuestToolTip", typeof(RectTransform)).transform;
			map._zoneData = MAP_ZONES;
			map._zoneNames = new string[MAP_ZONES.Length];
			for (int i = 0; i < MAP_ZONES.Length; i++)
			{
				map._zoneNames[i] = Window(ZonePrefab("LobbyMapZone" + (i + 1), MAP_ZONES[i]));
			}
			map._allowUserScroll = true;
			map._spacingAfterNextButton = 200f;
			map._spacingAfterFinalNode = 200f;
			map._delayBetweenCompleteAnimations = 0.3f;
			map._tweenToNodeTime = 0.3f;
			return go;
		}

		/// <summary>
		/// A zone: its scroll view, whose content holds a position for each node in a row, the
		/// previous and next zone buttons, and the path the nodes are bent onto.
		/// </summary>
		static GameObject ZonePrefab(string name, int nodes)
		{
			GameObject go = Template(name, typeof(RectTransform));
			ZoneMap zone = go.AddComponent<ZoneMap>();
			zone._rT = go.GetComponent<RectTransform>();
			zone._scrollRect = Child(go, "Scroll", typeof(ScrollRect)).GetComponent<ScrollRect>();
			GameObject events = Child(zone._scrollRect.gameObject, "Events", typeof(HorizontalLayoutGroup));
			zone._scrollRect.content = events.GetComponent<RectTransform>();
			zone._eventsRoot = events.transform;
			zone._layoutGroup = events.GetComponent<HorizontalLayoutGroup>();
			zone._eventPositions = new Transform[nodes];
			for (int i = 0; i < nodes; i++)
			{
				zone._eventPositions[i] = Child(events, "Position" + (i + 1)).transform;
			}
			zone._noQuestButtonPos = Child(events, "NoQuestButton").transform;
			zone._prevZoneButtonParent = Child(events, "Previous").transform;
			zone._prevZoneButton = UiButton(zone._prevZoneButtonParent.gameObject, "Button");
			zone._nextZoneButtonParent = Child(events, "Next").transform;
			zone._nextZoneButton = UiButton(zone._nextZoneButtonParent.gameObject, "Button");
			zone._prevZoneButtonParent.gameObject.SetActive(false);
			zone._nextZoneButtonParent.gameObject.SetActive(false);
			DOTweenPath path = Child(go, "NodePath").AddComponent<DOTweenPath>();
			path.wps.Add(new Vector3(0f, 0f, 0f));
			path.wps.Add(new Vector3(Screen.width, 0f, 0f));
			path.isLocal = true;
			path.autoPlay = false;
			path.autoKill = false;
			zone._nodePath = path;
			return go;
		}

		/// <summary>
		/// A level's node: a root for each of its states (locked, complete, active, boss), its
		/// reward and its level text.
		/// </summary>
		static UILobbyMapEvent MapNodePrefab()
		{
			GameObject go = Template("LobbyMapNode", typeof(RectTransform));
			UILobbyMapEvent node = go.AddComponent<UILobbyMapEvent>();
			GameObject normal = Child(go, "Normal");
			Set(node, "_normalRoot", normal);
			Set(node, "_lockedStateRoot", Child(normal, "Locked"));
			GameObject complete = Child(normal, "Complete");
			Set(node, "_completeStateRoot", complete);
			GameObject active = Child(normal, "Active");
			Set(node, "_activeStateRoot", active);
			Set(node, "_bossNodeRoot", Child(normal, "Boss"));
			GameObject reward = Child(go, "Reward");
			Set(node, "_unlockedRewardRoot", reward);
			node._levelText = Text(go, "Level");
			node._toolTipPos = Child(go, "ToolTipPos").transform;

			node._activeState = new UILobbyMapEvent.ActiveState();
			node._activeState._spinButton = UiButton(active, "Spin");
			node._activeState._avatar = Child(active, "Avatar", typeof(FCQuadSpriteDownload)).GetComponent<FCQuadSpriteDownload>();
			node._activeState._activeNode = Child(active, "Node");
			node._activeState._activeBossNode = Child(active, "BossNode");
			node._activeState._activeAnimation = Child(active, "Animation");
			node._activeState._activeIdleAnimation = Child(active, "IdleAnimation");
			node._activeState._activeBossAnimation = Child(active, "BossAnimation");
			node._activeState._activeIdleBossAnimation = Child(active, "IdleBossAnimation");
			node._activeState._waitForIdle = 0.5f;

			node._completeState = new UILobbyMapEvent.CompleteState();
			node._completeState._partialComplete = Child(complete, "Partial");
			node._completeState._totalComplete = Child(complete, "Total");
			node._completeState._completeAnimation = Child(complete, "Animation");

			UILobbyMapEvent.RewardState r = new UILobbyMapEvent.RewardState();
			node._rewardState = r;
			r._pinataRoot = Child(reward, "Pinata");
			r._pinataImage = Child(r._pinataRoot, "Image", typeof(Image)).GetComponent<Image>();
			r._pinataMaskImage = Child(r._pinataRoot, "Mask", typeof(Image)).GetComponent<Image>();
			r._lobbycardRoot = Child(reward, "LobbyCard");
			r._lobbyCardImage = Child(r._lobbycardRoot, "Image", typeof(Image)).GetComponent<Image>();
			r._maskImage = Child(r._lobbycardRoot, "Mask", typeof(Image)).GetComponent<Image>();
			r._lobbyCardTm = Child(r._lobbycardRoot, "TradeMark").transform;
			r._lobbyCardButton = UiButton(reward, "Button");
			r._themeNameText = Text(reward, "ThemeName");
			r._treasureRoot = Child(reward, "Treasure");
			r._tournamentRoot = Child(reward, "Tournament");
			r._lockedObjects = new GameObject[0];
			r._unlockedObjects = new GameObject[0];
			return node;
		}

		#endregion
	
		#region Daily challenges

		// The challenges that the tuning's daily challenge list (_dc) holds, each with a view in the
		// window and an icon in the popup; CompleteOthers is the window's vault.
		static readonly Quest.Type[] DAILY_CHALLENGES = { Quest.Type.SpinX, Quest.Type.BigWinX, Quest.Type.FreeSpinXTriggers, Quest.Type.PinataX };

		/// <summary>
		/// The daily challenges' window: a view for each challenge, the timer, the vault's prize,
		/// chest and collect button, and a claimed marker for each challenge.
		/// </summary>
		static GameObject DailyChallengeWindowPrefab()
		{
			GameObject go = Template("DailyChallengeWindow", typeof(RectTransform), typeof(Canvas));
			DailyChallengeWindow window = go.AddComponent<DailyChallengeWindow>();
			window._views = new DailyChallengeView[DAILY_CHALLENGES.Length];
			window._claimedPrizeImages = new GameObject[DAILY_CHALLENGES.Length];
			for (int i = 0; i < DAILY_CHALLENGES.Length; i++)
			{
				window._views[i] = DailyChallengeViewChild(go, DAILY_CHALLENGES[i].ToString());
				window._views[i]._questType = DAILY_CHALLENGES[i];
				window._claimedPrizeImages[i] = Child(go, "Claimed" + (i + 1));
				window._claimedPrizeImages[i].SetActive(false);
			}
			window._timerText = Text(go, "Timer");
			window._vaultPrizeText = Text(go, "VaultPrize");
			window._collectAllPrizeButton = UiButton(go, "CollectAll").gameObject;
			window._collectAllPrizeButton.GetComponent<Button>().onClick.AddPersistentListener(window.CollectAllCompleteReward);
			window._collectAllPrizeButton.SetActive(false);
			window._closedChest = Child(go, "ClosedChest");
			window._openedChest = Child(go, "OpenedChest");
			window._openedChest.SetActive(false);
			return go;
		}

		/// <summary>
		/// A challenge's view: its description, progress bar and text, reward and collect button.
		/// </summary>
		static DailyChallengeView DailyChallengeViewChild(GameObject parent, string name)
		{
			GameObject go = Child(parent, name);
			DailyChallengeView view = go.AddComponent<DailyChallengeView>();
			view._descriptionText = Text(go, "Description");
			view._progressBarFill = Child(go, "ProgressFill").GetComponent<RectTransform>();
			view._progressBarFill.sizeDelta = new Vector2(200f, 20f);
			view._progressBarText = Text(go, "Progress");
			view._progressBarTextCollected = Text(go, "ProgressCollected");
			view._rewardText = Text(go, "Reward");
			view._rewardCollected = Child(go, "RewardCollected");
			view._collectButton = UiButton(go, "Collect");
			view._buttonText = Text(view._collectButton.gameObject, "Text");
			view._spewStartT = view._collectButton.transform;
			view._icon = Child(go, "Icon", typeof(Image)).GetComponent<Image>();
			return view;
		}

		/// <summary>
		/// The popup of a completed challenge: it slides in under the top bar with the challenge's
		/// view and the count of completed challenges, closes by itself and pays the challenge
		/// with the coins it emits.
		/// </summary>
		static GameObject DailyChallengePopupPrefab()
		{
			GameObject go = Template("DailyChallengePopup", typeof(RectTransform));
			DailyChallengePopupWindow popup = go.AddComponent<DailyChallengePopupWindow>();
			popup._root = Child(go, "Root").GetComponent<RectTransform>();
			popup._view = DailyChallengeViewChild(popup._root.gameObject, "View");
			popup._view._collectButton.gameObject.SetActive(false);
			popup._questTypes = new DailyChallengePopupWindow.QuestTypes[DAILY_CHALLENGES.Length];
			for (int i = 0; i < DAILY_CHALLENGES.Length; i++)
			{
				popup._questTypes[i] = new DailyChallengePopupWindow.QuestTypes { _questType = DAILY_CHALLENGES[i] };
			}
			popup._hideOffset = new Vector2(0f, 300f);
			popup._animTime = 0.3f;
			popup._autoCloseSeconds = 3f;
			popup._coinEmit = Child(popup._root.gameObject, "CoinEmit").transform;
			popup._coins = Child(go, "Coins", typeof(Projectiles)).GetComponent<Projectiles>();
			popup._coins._projectileParams = new Projectiles.ProjectileParams { _prefab = Template("DailyChallengeCoin").transform };
			popup._progressText = Text(popup._root.gameObject, "Progress");
			popup._progressCompleteText = Text(popup._root.gameObject, "ProgressComplete");
			Button open = UiButton(popup._root.gameObject, "Open");
			open.onClick.AddPersistentListener(popup.ShowDailyChallengeWindow);
			return go;
		}

		#endregion
	
		#region Gifts

		/// <summary>
		/// The gift box: a row for each gift the server handed out, with its title, description and
		/// collect button.
		/// </summary>
		static GameObject GiftBoxPrefab()
		{
			GameObject go = Template("GiftBox", typeof(RectTransform));
			GiftBoxWindow window = go.AddComponent<GiftBoxWindow>();
			window._viewContent = Child(go, "Content", typeof(VerticalLayoutGroup)).GetComponent<RectTransform>();
			GameObject rowGo = Template("GiftBoxRow", typeof(RectTransform));
			GiftBoxRow row = rowGo.AddComponent<GiftBoxRow>();
			row._prizeImage = Child(rowGo, "Prize", typeof(Image)).GetComponent<Image>();
			row._title = Text(rowGo, "Title");
			row._description = Text(rowGo, "Description");
			UiButton(rowGo, "Collect").onClick.AddPersistentListener(row.CollectOnClick);
			window._rowPrefab = row;
			return go;
		}

		#endregion
	
		#region Windows and notices

		/// <summary>
		/// What was unlocked (a game, a pinata, a chest, tournaments, a free max bet): its title,
		/// description, the theme's title art, the chest's prizes and the buttons.
		/// </summary>
		static GameObject NewGameUnlockedPrefab()
		{
			GameObject go = Template("NewGameUnlocked", typeof(RectTransform));
			NewGameUnlockedScreen screen = go.AddComponent<NewGameUnlockedScreen>();
			screen._title = Text(go, "Title");
			screen._description = Text(go, "Description");
			screen._themeTitle = Child(go, "ThemeTitle", typeof(Image)).GetComponent<Image>();
			screen._buttons = Child(go, "Buttons");
			screen._chestRoot = Child(go, "Chest");
			screen._chestView = new QuestChestInfo.View();
			screen._chestView._coins = Text(screen._chestRoot, "Coins");
			screen._chestView._gems = Text(screen._chestRoot, "Gems");
			screen._chestView._cards = Text(screen._chestRoot, "Cards");
			screen._chestView._extraText = Text(screen._chestRoot, "Extra");
			screen._chestView._chests = new GameObject[0];
			return go;
		}

		/// <summary>
		/// The tournament's standing when the player leaves its machine early: rank and coins, and
		/// the buttons to play on or go to the lobby.
		/// </summary>
		static GameObject TournamentIsntOverPrefab()
		{
			GameObject go = Template("TournamentIsntOver", typeof(RectTransform));
			TournamentIsntOverScreen screen = go.AddComponent<TournamentIsntOverScreen>();
			screen._rankText = Tmp(go, "Rank");
			screen._coinText = Tmp(go, "Coins");
			UiButton(go, "Play").onClick.AddPersistentListener(screen.PlayButtonClick);
			UiButton(go, "Lobby").onClick.AddPersistentListener(screen.LobbyButtonClick);
			return go;
		}

		/// <summary>
		/// A timed quest's start: its seconds, and the countdown its continue button starts.
		/// </summary>
		static GameObject TimedQuestStartPrefab()
		{
			GameObject go = Template("TimedQuestStart", typeof(RectTransform));
			TimedQuestStartScreen screen = go.AddComponent<TimedQuestStartScreen>();
			screen._startTexts = Child(go, "StartTexts", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			screen._secondsText = Text(screen._startTexts.gameObject, "Seconds");
			screen._threeText = Text(go, "Three");
			screen._twoText = Text(go, "Two");
			screen._oneText = Text(go, "One");
			screen._spinText = Text(go, "Spin");
			Button start = UiButton(go, "Continue");
			start.onClick.AddPersistentListener(screen.StartCountdown);
			screen._continueButton = start.gameObject;
			return go;
		}

		/// <summary>
		/// The free max bet's winnings counting up, and the screen-wide button that closes it.
		/// </summary>
		static GameObject FreeMaxBetCountUpPrefab()
		{
			GameObject go = Template("FreeMaxBetCountUp", typeof(RectTransform));
			FreeMaxBetCountUpScreen screen = go.AddComponent<FreeMaxBetCountUpScreen>();
			screen._congratsTexts = Child(go, "Congrats", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			GameObject countUp = Child(go, "CountUp", typeof(TextMeshProUGUI), typeof(TextBoxProxy));
			screen._countUp = countUp.AddComponent<CreditBalance>();
			screen._countUp._type = CreditBalance.CreditBalanceType.Other;
			screen._countUp._textBox = countUp.GetComponent<TextBoxProxy>();
			screen._screenButton = WindowUiButton(go, "Screen");
			screen._screenButton.onClick.AddPersistentListener(screen.ScreenClicked);
			return go;
		}

		/// <summary>
		/// The daily streak's reward: a prize for each of the day's prizes, and the streak's
		/// progress.
		/// </summary>
		static GameObject DailyStreakRewardPrefab()
		{
			GameObject go = Template("DailyStreakReward", typeof(RectTransform));
			DailyStreakReward reward = go.AddComponent<DailyStreakReward>();
			reward._prizeRoot = Child(go, "Prizes", typeof(HorizontalLayoutGroup)).transform;
			reward._progressText = Tmp(go, "Progress");
			reward._progressBar = Child(go, "ProgressBar").GetComponent<RectTransform>();
			reward._progressBar.sizeDelta = new Vector2(400f, 20f);
			UiButton(go, "Claim").onClick.AddPersistentListener(reward.ClaimPrizes);
			GameObject prize = Template("DailyStreakPrize", typeof(RectTransform));
			reward._prizePrefab = prize.AddComponent<TreasurePrizeUguiLayout>();
			reward._prizePrefab._prizeAmount = Tmp(prize, "Amount");
			reward._prizePrefab._prizeImage = Child(prize, "Image", typeof(Image)).GetComponent<Image>();
			return go;
		}

		/// <summary>
		/// The notice of the level that gives the next mystery gift, sliding in from the side.
		/// </summary>
		static GameObject MysteryGiftNotifPrefab()
		{
			GameObject go = Template("MysteryGiftNotif", typeof(RectTransform));
			MysteryGiftNotification notif = go.AddComponent<MysteryGiftNotification>();
			notif._rootPanel = Child(go, "Panel").GetComponent<RectTransform>();
			notif._lvlText = Child(notif._rootPanel.gameObject, "Level", typeof(TextMeshPro)).GetComponent<TextMeshPro>();
			notif._mainText = Tmp(notif._rootPanel.gameObject, "Text");
			notif._offScreenXPos = -600f;
			notif._onScreenTime = 3f;
			notif._showTime = 0.5f;
			notif._hideTime = 0.5f;
			UiButton(notif._rootPanel.gameObject, "Button").onClick.AddPersistentListener(notif.OnButtonPressed);
			return go;
		}

		/// <summary>
		/// A small tooltip box: its text, and a click that closes it.
		/// </summary>
		static GameObject TooltipPrefab()
		{
			GameObject go = Template("Tooltip", typeof(RectTransform));
			SmallTooltipBox box = go.AddComponent<SmallTooltipBox>();
			box._t = go.transform;
			box._txt = Text(go, "Text");
			UiButton(go, "Button").onClick.AddPersistentListener(box.OnClick);
			return go;
		}

		/// <summary>
		/// The download progress over a lobby tile: the key hole, the edge that rises with the
		/// progress, the water and the shadow.
		/// </summary>
		static GameObject DownloadingAnimationPrefab()
		{
			GameObject go = Template("DownloadingAnimation", typeof(RectTransform));
			DownloadAnimationController animation = go.AddComponent<DownloadAnimationController>();
			animation._keyHole = Child(go, "KeyHole").transform;
			animation._edge = Child(go, "Edge").transform;
			animation._water1 = Child(go, "Water1").transform;
			animation._water2 = Child(go, "Water2").transform;
			animation._shadow = Child(go, "Shadow").transform;
			return go;
		}

		/// <summary>
		/// The daily wheel's win: the popup and congratulations that slide in, the coins, base
		/// amount and multipliers, and the collect button, on its own input canvas.
		/// </summary>
		static GameObject DailyWheelPostWinPrefab()
		{
			GameObject go = Template("DailyWheelPostWin", typeof(RectTransform));
			DailyWheelPopup popup = go.AddComponent<DailyWheelPopup>();
			popup._inputCanvas = Child(go, "InputCanvas", typeof(Canvas)).GetComponent<Canvas>();
			popup._blackHaze = Child(go, "BlackHaze", typeof(Image)).GetComponent<Image>();
			popup._congratsTexts = Child(go, "Congrats").transform;
			popup._popUp = Child(go, "Popup").transform;
			GameObject panel = popup._popUp.gameObject;
			popup._coinAmountText = Text(panel, "Coins");
			popup._baseAmountText = Text(panel, "Base");
			popup._vipMultplier = Text(panel, "VipMultiplier");
			popup._returnMultplier = Text(panel, "ReturnMultiplier");
			popup._vipMultplierTitle = Text(panel, "VipMultiplierTitle");
			popup._returnMultplierTitle = Text(panel, "ReturnMultiplierTitle");
			popup._collectButton = UiButton(panel, "Collect");
			popup._collectButton.onClick.AddPersistentListener(popup.CollectButtonOnClick);
			return go;
		}

		/// <summary>
		/// The quest's difficulty: a choice for each star with its bet and state, the confirm popup
		/// and the reward chest's popup.
		/// </summary>
		static GameObject QuestDifficultyPrefab()
		{
			GameObject go = Template("QuestDifficulty", typeof(RectTransform));
			QuestDifficultyWindow window = go.AddComponent<QuestDifficultyWindow>();
			window._questInfo = new QuestDifficultyWindow.QuestInfo[3];
			for (int i = 0; i < window._questInfo.Length; i++)
			{
				GameObject star = Child(go, "Star" + (i + 1));
				window._questInfo[i] = new QuestDifficultyWindow.QuestInfo
				{
					_diffictultyText = Text(star, "Difficulty"),
					_betText = Text(star, "Bet"),
					_selectable = Child(star, "Selectable"),
					_selected = Child(star, "Selected"),
					_locked = Child(star, "Locked"),
				};
			}
			window._confirmPopup = Child(go, "Confirm");
			UiButton(window._confirmPopup, "Yes").onClick.AddPersistentListener(window.ConfirmDifficultyChange);
			window._rewardPopup = Child(go, "Reward");
			window._rewardTitle = Text(window._rewardPopup, "Title");
			window._rewardInfo = new QuestChestInfo.View
			{
				_coins = Text(window._rewardPopup, "Coins"),
				_gems = Text(window._rewardPopup, "Gems"),
				_cards = Text(window._rewardPopup, "Cards"),
				_extraText = Text(window._rewardPopup, "Extra"),
				_chests = new GameObject[0],
			};
			window._unlock2 = Text(go, "Unlock2");
			window._unlock3 = Text(go, "Unlock3");
			return go;
		}

		/// <summary>
		/// The quest's overview: the levels' timeline, the single difficulty's info with the
		/// quest's description and minimum bet, its bet row (a tap selects its bet), the bet
		/// buttons and the overlay that closes it.
		/// </summary>
		static GameObject QuestOverviewPrefab()
		{
			GameObject go = Template("QuestOverview", typeof(RectTransform));
			QuestOverviewScreen screen = go.AddComponent<QuestOverviewScreen>();
			GenericAnimation animation = Child(go, "Animation", typeof(Animator)).AddComponent<GenericAnimation>();
			animation._animator = animation.GetComponent<Animator>();
			Set(screen, "_animator", animation);
			Set(screen, "_levelsAlpha", Child(go, "Levels", typeof(CanvasGroup)).GetComponent<CanvasGroup>());
			foreach (string level in new[] { "_prevPrevLevel", "_prevLevel", "_currLevel", "_nextLevel" })
			{
				GameObject root = Child(go, level.TrimStart('_'));
				Set(screen, level, new QuestOverviewScreen.LevelButton { _root = root.transform, _level = Text(root, "Level") });
			}
			GameObject single = Child(go, "SingleInfo");
			Set(screen, "_singleInfo", single);
			Set(screen, "_title", Text(single, "Title"));
			Set(screen, "_questDescription2", Text(single, "Description"));
			Set(screen, "_minBet", Text(single, "MinBet"));
			Set(screen, "_dividerImage", Child(single, "Divider"));
			Set(screen, "_symbolImage", Child(single, "Symbol", typeof(Image)).GetComponent<Image>());
			Set(screen, "_freeMaxBetImage", Child(single, "FreeMaxBet"));
			GameObject bets = Child(single, "BetButtons");
			Set(screen, "_betButtons", bets);
			UiButton(bets, "Increase").onClick.AddPersistentListener(screen.IncreaseBetButton);
			UiButton(bets, "Keep").onClick.AddPersistentListener(screen.KeepBetButton);
			Button overlay = UiButton(go, "Overlay");
			overlay.onClick.AddPersistentListener(screen.OnCloseClick);
			Set(screen, "_overlayButton", overlay.gameObject);
			// The multi-row layout: one row, at the player's bet or the quest's minimum.
			GameObject multiRow = Child(go, "MultiRow");
			Set(screen, "_multiRowBonusPercent", multiRow);
			Set(screen, "_questDescriptionMultiRow", Text(multiRow, "Description"));
			QuestSelectBets select = multiRow.AddComponent<QuestSelectBets>();
			select._questLevel = Text(multiRow, "Level");
			select._questTitle = Text(multiRow, "Title");
			GameObject row = Child(multiRow, "Row", typeof(Image), typeof(Button));
			row.GetComponent<Button>().onClick.AddPersistentListener<int>(select.RowSelected, 0);
			select._rows = new[] { new QuestSelectBets.Row { _root = row, _quest = Text(row, "Quest"), _bonusPercent = Text(row, "BonusPercent"), _minBet = Text(row, "MinBet"), _symbolImage = Child(Child(row, "Symbol"), "Image", typeof(Image)).GetComponent<Image>() } };
			Set(screen, "_questSelectBets", select);
			Set(screen, "_multiRowChests", Child(go, "MultiRowChests"));
			GameObject confirm = Child(go, "Confirm");
			confirm.SetActive(false);
			Set(screen, "_confirmPopupRoot", confirm);
			Set(screen, "_confirmPopupText", Text(confirm, "Text"));
			Set(screen, "_questDescription", Text(go, "Description"));
			return go;
		}

		#endregion
	}
}
