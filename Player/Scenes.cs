// The host's part of the start (the Player and the boot test share it): the game's two scenes as
// Unity would load them, built in code, and the prefabs that the game loads by name through
// Resources, built as templates (kept under an inactive holder, so that only their copies wake)
// holding the game's own components with the inspector fields that the boot reads. Art is left
// out: a sprite or texture that nothing set is a blank placeholder.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;
using TMPro;

namespace GamePlayer
{
	public static partial class Scenes
	{
		static GameObject _templates;
		static GameServer.Server _server;

		/// <summary>
		/// Starts the stand-in game server on this machine with the tuning data and the quest list it
		/// hands out (and, as the machines are built, the themes it draws spins for), and points the
		/// game's GAME_SERVER_URL setting at it.
		/// </summary>
		public static GameServer.Server StartServer()
		{
			GameServer.Server server = GameServer.Server.Start();
			server.TuningJson = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tuning.json"));
			_server = server;
			RegisterQuestList();
			Environment.SetEnvironmentVariable(RemoteSaves.SERVER_URL_SETTING, server.Url);
			return server;
		}

		/// <summary>
		/// Registers the resources and builds the first scene; its objects start the game. Scene 1
		/// is built when the game loads it.
		/// </summary>
		public static void Boot()
		{
			_templates = new GameObject("Prefabs");
			_templates.SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(_templates);
			UnityEngine.Object.DontDestroyOnLoad(new GameObject("AgeGatePlayer", typeof(AgeGatePlayer)));
			RegisterResources();
			Serialized.Fill(_templates);
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.buildIndex == 1)
				{
					BuildGameScene();
				}
			};
			BuildLoadingScene();
		}

		/// <summary>
		/// The host loop: frames at the game's frame rate in real time, as the engine runs them, so
		/// that the game's requests are answered between frames as on a device. Runs until done()
		/// or the given seconds have passed; says whether done.
		/// </summary>
		public static bool Run(Func<bool> done, float seconds)
		{
			Stopwatch clock = Stopwatch.StartNew();
			float start = Time.unscaledTime;
			while (!done())
			{
				if (Time.unscaledTime - start >= seconds)
				{
					return false;
				}
				Host.Frame();
				double ahead = Time.unscaledTime - start - clock.Elapsed.TotalSeconds;
				if (ahead > 0)
				{
					Thread.Sleep(TimeSpan.FromSeconds(ahead));
				}
			}
			return true;
		}

		#region Scene 0: the loading screen

		static void BuildLoadingScene()
		{
			GameObject root = SceneObject("LoadingBackground");
			root.AddComponent<RectTransform>();
			LoadingBackgroundController loading = root.AddComponent<LoadingBackgroundController>();
			loading._fadeCanvasGroup = root.AddComponent<CanvasGroup>();
			GameObject message = Child(root, "LoadingMessage", typeof(TextMeshProUGUI));
			message.SetActive(false);
			loading._loadingMessage = message.AddComponent<TextBoxProxy>();
			loading._dontDestroyOnLoad = new GameObject("LoadingCamera", typeof(Camera));
			LoadingBarRoot(loading);
			Activate(root);
		}

		#endregion

		#region Scene 1: the game

		static void BuildGameScene()
		{
			GameObject brain = SceneObject("Brain");
			brain.AddComponent<Brain>();
			brain.AddComponent<BrainForPausing>();
			brain.AddComponent<RemoteSaves>();
			brain.AddComponent<MusicController>();

			GameObject cameras = SceneObject("Cameras");
			CameraLocator locator = cameras.AddComponent<CameraLocator>();
			locator._root = cameras.transform;
			locator._bigText = Child(cameras, "BigTextCamera", typeof(Camera)).GetComponent<Camera>();
			locator._ui = Child(cameras, "UiCamera", typeof(Camera)).GetComponent<Camera>();
			locator._symbols = Child(cameras, "SymbolsCamera", typeof(Camera)).GetComponent<Camera>();
			locator._uiTk2d = Tk2dCamera(cameras, "UiTk2dCamera");

			GameObject canvas = SceneObject("UiCanvas");
			canvas.AddComponent<RectTransform>();

			GameObject loading = SceneObject("GameLoadingManager");
			GameLoadingManager manager = loading.AddComponent<GameLoadingManager>();
			manager._uiCanvas = canvas.transform;
			manager._prizeDef = PrizeDefinitions(loading);
			manager._importantStuff = ImportantStuffPrefab();
			manager._reelSpinManager = ReelSpinManagerPrefab();
			manager._spewManager = SpewManagerPrefab();
			manager._uiManager = UiManagerPrefab();

			Serialized.Fill(_templates);
			Activate(brain);
			Activate(cameras);
			Activate(canvas);
			Activate(loading);
		}

		static tk2dCamera Tk2dCamera(GameObject parent, string name)
		{
			return Child(parent, name, typeof(Camera), typeof(tk2dCamera)).GetComponent<tk2dCamera>();
		}

		/// <summary>
		/// What the loading chain instantiates first: the managers the rest of the game finds
		/// through their instances.
		/// </summary>
		static GameObject ImportantStuffPrefab()
		{
			return WindowBackClick(Template("ImportantStuff", typeof(TuningDataManager), typeof(ConsoleLog), typeof(WindowManager), typeof(FreeGiftManager), typeof(UaTrackerWrapper), typeof(DownloadManager), typeof(FCDownloadManagerSimple)));
		}

		static ReelSpinManager ReelSpinManagerPrefab()
		{
			ReelSpinManager spins = Template("ReelSpinManager", typeof(ReelSpinManager)).GetComponent<ReelSpinManager>();
			spins._reelSpinManagerMode = ReelSpinManager.ReelSpinManagerMode.UseModeFromGameSettings;
			return spins;
		}

		static GameObject SpewManagerPrefab()
		{
			GameObject go = Template("SpewManager");
			SpewManager spew = go.AddComponent<SpewManager>();
			spew._coinParent = Child(go, "Coins").transform;
			spew._coinPrefab = Template("Coin");
			TreasureCoin coin = spew._coinPrefab.AddComponent<TreasureCoin>();
			coin._topT = Child(spew._coinPrefab, "Top").transform;
			coin._middleT = Child(spew._coinPrefab, "Middle").transform;
			coin._bottomT = Child(spew._coinPrefab, "Bottom").transform;
			spew._coinHitFxPrefab = Template("CoinHit", typeof(CoinHitAnimation)).GetComponent<CoinHitAnimation>();
			CoinPile(go);
			return go;
		}

		static GameObject UiManagerPrefab()
		{
			GameObject go = Template("UiManager", typeof(RectTransform), typeof(Canvas));
			UiManager ui = go.AddComponent<UiManager>();
			ui._canvas = go.GetComponent<Canvas>();
			ui._debugText = Child(go, "DebugText", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			ui._backToLobbyLoadingScreen = Child(go, "BackToLobbyLoading", typeof(CanvasGroup));
			ui._backToLobbyLoadingBg = ui._backToLobbyLoadingScreen.GetComponent<CanvasGroup>();
			ui._backToLobbyLoadingText = Text(ui._backToLobbyLoadingScreen, "Hint");
			// Its hints are the tuning data's (_lt).
			ui._hintManager = ui._backToLobbyLoadingScreen.AddComponent<LoadingScreenHintManager>();
			ui._backToLobbyLoadingScreen.SetActive(false);
			return go;
		}

		#endregion

		#region Resources

		static void RegisterResources()
		{
			Register(GameSettingsPrefab());
			Register(AudioPlayerPrefab());
			RegisterPromos();
			GameObject globalAudio = Template("global-audio", typeof(AudioPlayerGlobalAudio));
			// The coin pile's burst, which the daily bonus dialog and a big prize play unchecked.
			globalAudio.GetComponent<AudioPlayerGlobalAudio>()._coinBurstSound = BlankSound("CoinBurst");
			Register(globalAudio);
			Register(TopBarPrefab());
			LobbyTopBarParts(Resources.Load<GameObject>("LobbyTopBar"));
			HudCanvasGroups();
			Register(BottomBarPrefab());
			Register(LobbyPrefab());
			LobbyContainer(Resources.Load<GameObject>("UILobby"));
			// The card of the promo tile that the lobby puts first.
			Register(Template("lobbycard-promos2", typeof(RectTransform), typeof(ThemeSelectorCard)));
			Register(Template("AppsFlyerTrackerCallbacks", typeof(AppsFlyerTrackerCallbacks)));
			Register(BigTextsPrefab());
			BigWinTextParts(Resources.Load<GameObject>("BigTexts"));
			Register(SlotMachinePrefab());
			RegisterDailyWheel();
			RegisterPinataWindow();
			RegisterCreditsCanvas();
		}

		static GameObject GameSettingsPrefab()
		{
			GameObject go = Template("game-settings");
			GameSettingsAsset asset = go.AddComponent<GameSettingsAsset>();
			// The product's own generation.
			asset._generation._value = GameGeneration.Sega;
			asset._usePiggyBank._value = true;
			PrefabFootprintConfig footprint = ScriptableObject.CreateInstance<PrefabFootprintConfig>();
			asset._lobbyConfig._value = new LobbyConfig();
			// The lobby's one theme: the classic machine.
			SlotMachineLobbyConfig theme = Template("theme-" + ClassicMachine.ID).AddComponent<SlotMachineLobbyConfig>();
			theme._id = ClassicMachine.ID;
			theme._name = ClassicMachine.ID;
			asset._themes._value = new[] { theme };
			asset._footprint._value = footprint;
			footprint.topBar = "LobbyTopBar";
			footprint.bottomBar = "LobbyBottomBar";
			footprint.tiledLobby = "UILobby";
			footprint.slotMachine = "SlotMachine";
			footprint.bigTexts = "BigTexts";
			RegisterLobbyWindows(footprint);
			RegisterTournaments(asset, footprint);
			RegisterClassicMachine(asset, footprint);
			RegisterQuests(footprint);
			RegisterWinNotifications(footprint);
			RegisterSettings(footprint);
			RegisterLevels(footprint);
			RegisterLobbyScreens(footprint);
			RegisterDailyBonusDialog(footprint);
			Serialized.Fill(footprint);
			go.AddComponent<GameSettings>()._asset = asset;
			return go;
		}

		static GameObject AudioPlayerPrefab()
		{
			GameObject go = Template("AudioPlayer");
			AudioPlayer audio = go.AddComponent<AudioPlayer>();
			// The mixer asset's exposed levels, at 0 dB.
			audio._masterMixer = new AudioMixer();
			audio._masterMixer.SetFloat("musicVolume", 0f);
			audio._masterMixer.SetFloat("sfxVolume", 0f);
			return go;
		}

		static GameObject TopBarPrefab()
		{
			GameObject go = Template("LobbyTopBar", typeof(RectTransform), typeof(uGUICanvasAutoScaler));
			LobbyTopBar bar = go.AddComponent<LobbyTopBar>();
			bar._mainScreenTop = Child(go, "Top", typeof(UIComponent)).GetComponent<UIComponent>();
			ExpManager exp = Child(go, "ExpBar", typeof(ExpManager), typeof(ProgressBarControlBase)).GetComponent<ExpManager>();
			exp._progressBar = exp.GetComponent<ProgressBarControlBase>();
			Child(go, "Keys", typeof(KeyManager));
			bar._creditBalance = Balance(go, "Coins", CreditBalance.CreditBalanceType.TotalCredits);
			Balance(go, "Gems", CreditBalance.CreditBalanceType.Gems);
			TopBarButtons(bar);
			TopBarMachineParts(bar);
			return go;
		}

		static CreditBalance Balance(GameObject parent, string name, CreditBalance.CreditBalanceType type)
		{
			GameObject go = Child(parent, name, typeof(TextMeshProUGUI));
			CreditBalance balance = go.AddComponent<CreditBalance>();
			balance._type = type;
			balance._textBox = go.AddComponent<TextBoxProxy>();
			balance._coinTarget = go.transform;
			return balance;
		}

		/// <summary>
		/// The lobby's bottom bar: its gift box and daily challenges buttons, the card collection
		/// button with its lock and the place of its locked tooltip, the machines button (the tiled
		/// lobby) and the daily gift.
		/// </summary>
		static GameObject BottomBarPrefab()
		{
			GameObject go = Template("LobbyBottomBar", typeof(RectTransform), typeof(uGUICanvasAutoScaler));
			LobbyBottomBar bar = go.AddComponent<LobbyBottomBar>();
			bar._goldPassRoot = Child(go, "GoldPass");
			UiButton(go, "Gifts").onClick.AddPersistentListener(bar.ShowGiftBoxPressed);
			UiButton(go, "DailyChallenges").onClick.AddPersistentListener(bar.ShowDailyChallenges);
			Button cards = UiButton(go, "CardCollection");
			cards.onClick.AddPersistentListener(bar.ShowCollectableCardWindow);
			Set(bar, "_cardCollectionLockIcon", Child(cards.gameObject, "Lock").transform);
			Set(bar, "_cardCollectionTooltipParent", Child(cards.gameObject, "Tooltip").transform);
			UiButton(go, "Machines").onClick.AddPersistentListener(bar.ShowSlotMachineSelection);
			DailyGiftButton(go);
			return go;
		}

		static GameObject LobbyPrefab()
		{
			GameObject go = Template("UILobby", typeof(RectTransform));
			UILobby lobby = go.AddComponent<UILobby>();
			lobby._backgroundImage = Child(go, "Background", typeof(Image)).GetComponent<Image>();
			lobby._loadingPanel = Child(go, "Loading");
			lobby._dockedTilesParent = Child(go, "DockedTiles").GetComponent<RectTransform>();
			lobby._scrollRect = Child(go, "Scroll", typeof(ScrollRect), typeof(CanvasGroup)).GetComponent<ScrollRect>();
			GameObject grid = Child(lobby._scrollRect.gameObject, "Tiles", typeof(GridLayoutGroup), typeof(ContentSizeFitter));
			lobby._scrollRect.content = grid.GetComponent<RectTransform>();
			lobby._tilesGrid = grid.GetComponent<GridLayoutGroup>();
			lobby._loadingTrigger = LoadingTrigger(go, "LoadingTrigger");
			lobby._secondaryLoadingTrigger = LoadingTrigger(go, "SecondaryLoadingTrigger");
			lobby._loadingTrigger.gameObject.SetActive(false);
			lobby._secondaryLoadingTrigger.gameObject.SetActive(false);
			lobby._animateLobbyCardTrigger = Child(go, "AnimateCardTrigger", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>();
			lobby._tagsProviderPrefab = Template("TagsProvider", typeof(ThemeTagsArtProvider));
			lobby._tagsProviderPrefab.GetComponent<ThemeTagsArtProvider>()._masterStarsPrefab = MasteryStarsTilePrefab();
			lobby._tilePrefab = LobbyTilePrefab();
			return go;
		}

		// A trigger area as wide as the screen: the tiles it touches load their card art.
		static TileLoadingTrigger LoadingTrigger(GameObject lobby, string name)
		{
			GameObject go = Child(lobby, name, typeof(TileLoadingTrigger), typeof(Rigidbody2D));
			go.GetComponent<BoxCollider2D>().isTrigger = true;
			go.GetComponent<BoxCollider2D>().size = new Vector2(Screen.width, Screen.height);
			go.GetComponent<Rigidbody2D>().isKinematic = true;
			return go.GetComponent<TileLoadingTrigger>();
		}

		static UITileNew LobbyTilePrefab()
		{
			GameObject go = Template("LobbyTile", typeof(RectTransform), typeof(BoxCollider2D));
			UITileNew tile = go.AddComponent<UITileNew>();
			tile._animationRoot = Child(go, "Animation").GetComponent<RectTransform>();
			tile._button = go.AddComponent<Button>();
			return tile;
		}

		static GameObject BigTextsPrefab()
		{
			GameObject go = Template("BigTexts");
			BigWinText bigWin = go.AddComponent<BigWinText>();
			bigWin._collectButton = Child(go, "Collect", typeof(RectTransform), typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			bigWin._customBigWin = new BigWinText.CustomBigWin();
			bigWin._customBigWin._t = Child(go, "CustomBigWin").transform;
			return go;
		}

		static GameObject SlotMachinePrefab()
		{
			GameObject go = Template("SlotMachine", typeof(RectTransform));
			SlotMachine machine = go.AddComponent<SlotMachine>();
			// The prefab lists the machine above the UiManagerSlotMachine it requires, whose Awake
			// reads SlotMachine.instance.
			UnityEngine.Object.DestroyImmediate(go.GetComponent<UiManagerSlotMachine>());
			UiManagerSlotMachine ui = go.AddComponent<UiManagerSlotMachine>();
			ui._blackLayers = Child(go, "BlackLayers", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			machine._reelsHolder = Child(go, "Reels").transform;
			MachineParts(machine, ui);
			return go;
		}

		#endregion

		#region The lobby's windows

		/// <summary>
		/// The windows that the lobby's jobs open by their footprint names, as placeholders holding
		/// the game's own components and the fields those jobs read.
		/// </summary>
		static void RegisterLobbyWindows(PrefabFootprintConfig footprint)
		{
			footprint.options = Window(OptionsPrefab());
			footprint.coinStore = Window(CoinStorePages(CoinStorePrefab()));
			footprint._vipLevelSettings = new PrefabFootprintConfig.VipLevelSettings[VIP_LEVELS];
			footprint.vipSubscriptionWindow = Window(VipSubscriptionPrefab());
			RegisterStoreWindows(footprint);
		}

		// The VIP tiers that the footprint and the VIP window hold art for.
		const int VIP_LEVELS = 8;

		/// <summary>
		/// The VIP window: a node for each VIP tier with its subscription, price and state, its
		/// subscribe and info buttons, the info popup that opens and the tooltip, which a tap hides.
		/// </summary>
		static GameObject VipSubscriptionPrefab()
		{
			GameObject go = Template("VipSubscription", typeof(RectTransform));
			VipSubscriptionWindow window = go.AddComponent<VipSubscriptionWindow>();
			window._vipAssets = new VipSubscriptionWindow.VipLevelAssets[VIP_LEVELS];
			window._nodeRoot = Child(go, "Nodes").transform;
			window._spinner = Child(go, "Spinner");
			window._spinner.SetActive(false);
			window._totalDailyCoins = Text(go, "TotalDailyCoins");
			window._totalMonthlyVip = Text(go, "TotalMonthlyVip");
			window._tooltipRoot = Child(go, "Tooltip", typeof(Image), typeof(Button)).GetComponent<RectTransform>();
			window._tooltipRoot.GetComponent<Button>().onClick.AddPersistentListener(window.HideTooltip);
			window._tooltipRoot.gameObject.SetActive(false);
			window._popUpPrefab = VipSubscriptionInfoPopUpPrefab();
			window._tooltipText = Text(window._tooltipRoot.gameObject, "Text");

			GameObject node = Template("VipSubscriptionNode", typeof(RectTransform));
			VipSubscriptionNode n = node.AddComponent<VipSubscriptionNode>();
			window._nodePrefab = n;
			n._bgLeft = Child(node, "BgLeft", typeof(Image)).GetComponent<Image>();
			n._bgRight = Child(node, "BgRight", typeof(Image)).GetComponent<Image>();
			n._badge = Child(node, "Badge", typeof(Image)).GetComponent<Image>();
			n._subBannerLeft = Child(node, "BannerLeft", typeof(Image)).GetComponent<Image>();
			n._subBannerRight = Child(node, "BannerRight", typeof(Image)).GetComponent<Image>();
			n._subMachineImage = Child(node, "Machine", typeof(Image)).GetComponent<Image>();
			n._spinnerRoot = Child(node, "SpinnerRoot").transform;
			n._titleText = Text(node, "Title");
			n._bonusCoinText = Text(node, "BonusCoins");
			n._bonusVipText = Text(node, "BonusVip");
			n._dailyBonusText = Text(node, "DailyBonus");
			n._unlockText = Text(node, "Unlock");
			n._vipRequiredText = Text(node, "VipRequired");
			n._subTitle = Text(node, "SubTitle");
			n._machineText = Text(node, "MachineText");
			n._dailyCointsText = Text(node, "DailyCoins");
			n._monthlyVipText = Text(node, "MonthlyVip");
			n._priceText = Text(node, "Price");
			// One root for each state: coming soon, locked, unlocked, active.
			n._stateRoots = new[] { Child(node, "ComingSoon"), Child(node, "Locked"), Child(node, "Unlocked"), Child(node, "Active") };
			n._infoRoot = Child(node, "Info");
			Button info = UiButton(node, "InfoButton");
			info.onClick.AddPersistentListener(n.InfoClicked);
			n._infoButtonRoot = info.gameObject;
			UiButton(node, "Subscribe").onClick.AddPersistentListener(n.SubscribeClicked);
			return go;
		}

		/// <summary>
		/// A VIP subscription's info: its text (the subscription's name, price, store, daily coins
		/// and monthly VIP points) and its close button.
		/// </summary>
		static VipSubscriptionInfoPopUp VipSubscriptionInfoPopUpPrefab()
		{
			GameObject go = Template("VipSubscriptionInfoPopUp", typeof(RectTransform));
			VipSubscriptionInfoPopUp popUp = go.AddComponent<VipSubscriptionInfoPopUp>();
			popUp._text = Text(go, "Text");
			popUp._baseText = "VIP %SUBNAME% SUBSCRIPTION\n%PRICE% a month, through the %PLATFORM%.\n%COINGIFT% coins every day\n%POINTSGIFT% VIP points every month";
			UiButton(go, "Close").onClick.AddPersistentListener(popUp.Hide);
			return popUp;
		}

		/// <summary>
		/// The coin store: its coin page builds a package for each of the coin store promo's
		/// packages, each with its coins and price.
		/// </summary>
		static GameObject CoinStorePrefab()
		{
			GameObject go = Template("CoinStore", typeof(RectTransform));
			IAPScreenV2 store = go.AddComponent<IAPScreenV2>();
			store._coinPackagesRoot = Child(go, "CoinPackages", typeof(IAPScreenPage)).transform;
			store._spinner = Child(go, "Spinner");
			store._spinner.SetActive(false);
			GameObject package = Template("CoinPackage", typeof(RectTransform));
			store._packagePrefab = package.AddComponent<IAPPackage>();
			Set(store._packagePrefab, "_totalCreditsText", Text(package, "TotalCoins"));
			Set(store._packagePrefab, "_dollarPriceText", Text(package, "Price"));
			Button buy = UiButton(package, "Buy");
			buy.onClick.AddPersistentListener(store._packagePrefab.BuyButtonClicked);
			Set(store._packagePrefab, "_buyButton", buy.transform);
			return go;
		}

		static TextMeshProUGUI Tmp(GameObject parent, string name)
		{
			return Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		}

		static TextBoxProxy Text(GameObject parent, string name)
		{
			return Child(parent, name, typeof(TextMeshProUGUI), typeof(TextBoxProxy)).GetComponent<TextBoxProxy>();
		}

		/// <summary>
		/// The top bar's buy button, shown as a single buy (it opens the coin store) or, while a sale
		/// runs, as a deal (it shows the sale); its gem button (the coin store's gem page); and its
		/// VIP button, shown in the lobby, which opens the VIP subscription window.
		/// </summary>
		static void TopBarButtons(LobbyTopBar bar)
		{
			bar._buyButtonSingleRoot = Child(bar.gameObject, "Buy");
			bar._buyButtonDealRoot = Child(bar.gameObject, "Deal");
			UiButton(bar._buyButtonSingleRoot, "Button").onClick.AddPersistentListener(bar.AddCreditsButton);
			UiButton(bar._buyButtonDealRoot, "Button").onClick.AddPersistentListener(bar.DealButton);
			UiButton(bar.gameObject, "AddGems").onClick.AddPersistentListener(bar.AddGemsButton);
			bar._vipButtonW = ButtonWrapper(bar.gameObject, "Vip");
			bar._vipButton = bar._vipButtonW.transform;
			Button vip = bar._vipButtonW.GetComponent<Button>();
			vip.onClick.AddPersistentListener<Button>(bar.VipButtonPressed, vip);
		}

		/// <summary>
		/// The options: the music, sound and notifications switches; the buttons of the paytable
		/// (shown in a machine), restore purchases, quit, Facebook connect (with its label), review,
		/// feedback, FAQ, contact us (shown to payers), age, rate us, fan page and the e-mail and
		/// text invites; the version text; and the holder of the admin panel that the window
		/// instantiates for an admin.
		/// </summary>
		static GameObject OptionsPrefab()
		{
			GameObject go = Template("Options", typeof(RectTransform));
			OptionsScreen options = go.AddComponent<OptionsScreen>();
			options._musicToggle = Child(go, "Music", typeof(Image), typeof(Button), typeof(SlideToggleControl)).GetComponent<SlideToggleControl>();
			options._soundEffectToggle = Child(go, "Sound", typeof(Image), typeof(Button), typeof(SlideToggleControl)).GetComponent<SlideToggleControl>();
			GameObject notifications = Child(go, "Notifications", typeof(ToggleButton), typeof(Image), typeof(Button));
			options._notificationsToggle = notifications.GetComponent<ToggleButton>();
			// The switch's press reaches its private handler by message, as an inspector call can send one.
			notifications.GetComponent<Button>().onClick.AddPersistentListener<string>(notifications.SendMessage, "ButtonPressed");
			options._notificationsToggle._onState = Child(options._notificationsToggle.gameObject, "On", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			options._notificationsToggle._offState = Child(options._notificationsToggle.gameObject, "Off", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
			options._paytableButton = OptionsButton(go, "Paytable", options.ShowPaytable);
			options._restorePurchasesButton = OptionsButton(go, "RestorePurchases", options.RestorePurchasesButtonPressed);
			options._closeGameButton = OptionsButton(go, "Quit", options.QuitButtonPressed);
			options._fbConnectButtonText = Text(OptionsButton(go, "Facebook", options.FacebookButtonPressed), "Text");
			options._reviewGameButton = OptionsButton(go, "Review", options.ReviewButtonPressed);
			options._feedbackButton = OptionsButton(go, "Feedback", options.FeedbackButtonPressed).transform;
			OptionsButton(go, "Faq", options.FaqButtonPressed);
			options._contactUsButton = OptionsButton(go, "ContactUs", options.Clicked_GetHelp);
			OptionsButton(go, "Age", options.Clicked_Age);
			OptionsButton(go, "RateUs", options.Clicked_RateUs);
			OptionsButton(go, "FanPage", options.FanPageButtonPressed);
			OptionsButton(go, "EmailFriend", options.EmailFriendButtonPressed);
			OptionsButton(go, "TextFriend", options.TextFriendButtonPressed);
			options._version = Text(go, "Version");
			options._debugButtons = Child(go, "DebugButtons");
			options._debugButtonsPrefab = DebugButtonsPrefab();
			return go;
		}

		/// <summary>
		/// The window manager's full-screen block under the open windows: a click on it closes the
		/// top window.
		/// </summary>
		static GameObject WindowBackClick(GameObject importantStuff)
		{
			WindowManager windows = importantStuff.GetComponent<WindowManager>();
			windows._backClickButton = UiButton(importantStuff, "BackClick");
			windows._backClickBlock = windows._backClickButton.GetComponent<Image>();
			windows._backClickBlock.gameObject.SetActive(false);
			windows._backClickButton.onClick.AddPersistentListener(windows.BlackLayerClicked);
			return importantStuff;
		}

		/// <summary>
		/// Registers a window's prefab under its name, which the footprint holds.
		/// </summary>
		static string Window(GameObject template)
		{
			Host.RegisterResource(template.name, template);
			return template.name;
		}

		/// <summary>
		/// A uGUI button with its image as the graphic it tints.
		/// </summary>
		static Button UiButton(GameObject parent, string name)
		{
			GameObject go = Child(parent, name, typeof(Image), typeof(Button));
			Button button = go.GetComponent<Button>();
			button.targetGraphic = go.GetComponent<Image>();
			return button;
		}

		/// <summary>
		/// A button of the game's WindowButton class, which its window holds back while the window
		/// is blocked.
		/// </summary>
		static WindowButton WindowUiButton(GameObject parent, string name)
		{
			GameObject go = Child(parent, name, typeof(Image), typeof(WindowButton));
			WindowButton button = go.GetComponent<WindowButton>();
			button.targetGraphic = go.GetComponent<Image>();
			return button;
		}

		/// <summary>
		/// A private [SerializeField] field, as the prefab's inspector sets it.
		/// </summary>
		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
		}

		#endregion

		#region Building

		/// <summary>
		/// A scene object, built inactive: it wakes when its fields are set (Activate).
		/// </summary>
		static GameObject SceneObject(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		static void Activate(GameObject go)
		{
			Serialized.Fill(go);
			go.SetActive(true);
		}

		/// <summary>
		/// A prefab: a root object under the inactive holder, copied when the game instantiates it.
		/// </summary>
		static GameObject Template(string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(_templates.transform, false);
			Add(go, components);
			return go;
		}

		static void Register(GameObject template)
		{
			Host.RegisterResource(template.name, template);
		}

		static GameObject Child(GameObject parent, string name, params Type[] components)
		{
			GameObject go = new GameObject(name);
			if (parent.GetComponent<RectTransform>() != null)
			{
				go.AddComponent<RectTransform>();
			}
			go.transform.SetParent(parent.transform, false);
			Add(go, components);
			return go;
		}

		static void Add(GameObject go, Type[] components)
		{
			foreach (Type type in components)
			{
				go.AddComponent(type);
			}
		}

		#endregion
	}
}
