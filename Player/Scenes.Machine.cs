// The host's part of playing a machine: the classic theme's machine, which the lobby loads by name
// when the theme is entered, and the reels layout it names, built as templates like the other
// prefabs, holding the game's own components and the fields the machine's load and spin read. Its
// tuning (reel strips, paytable, paylines) is Resources/tuning - classic.txt.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
	public static class ClassicMachine
	{
		public const string ID = "classic";
		public const ReelsConfig.ReelsConfiguration REELS = ReelsConfig.ReelsConfiguration.Config3x5;
		/// <summary>
		/// The symbols its tuning names.
		/// </summary>
		public static readonly SymbolValue[] SYMBOLS = { SymbolValue.Low1, SymbolValue.Low2, SymbolValue.Low3, SymbolValue.Low4, SymbolValue.Mid1, SymbolValue.Mid2, SymbolValue.Mid3, SymbolValue.Hi_Wild, SymbolValue.Hi_Scatter, SymbolValue.Hi_Bonus };
	}

	public static partial class Scenes
	{
		#region The classic machine

		static void RegisterClassicMachine(GameSettingsAsset settings, PrefabFootprintConfig footprint)
		{
			// Reels move by the spin sequence that the spin's outcome names, else the theme's plain one.
			settings._reelSpinManagerMode._value = ReelSpinManager.ReelSpinManagerMode.SetModeBasedOnServerSpins;
			footprint.reelsConfigData = "ReelsConfigData";
			footprint.genericBigWin = BigWinSkin();
			Register(ReelsConfigDataPrefab());
			footprint.paytable = Window(PaytablePrefab());
			ReelsConfigAsset reels = ReelsConfig3x5();
			Host.RegisterResource("reels config - 3x5", reels);

			GameObject go = Template("slot machine - " + ClassicMachine.ID);
			SlotMachineThemeConfig theme = go.AddComponent<SlotMachineThemeConfig>();
			theme._id = ClassicMachine.ID;
			theme._name = ClassicMachine.ID;
			theme._reelConfigId = ClassicMachine.REELS;
			theme._tuningConfig = Resources.Load<TextAsset>("tuning - " + ClassicMachine.ID);
			theme._symbols = Array.ConvertAll(ClassicMachine.SYMBOLS, value => SymbolPrefab(go, value));
			theme._reelSpinList = ReelSpinListPrefab();
			theme._themeSpecificUIObjectPrefab = FlowPrefab();
			// No voice-over pack: the theme's sounds are its own.
			theme._voPack = AudioPlayerGlobalAudio.VoPack.None;
			Register(go);
			// The game's server draws this theme's spins.
			_server.AddTheme(theme, reels._reelsConfig);
			// Its lobby card: a tile enters its theme once the card is shown.
			Register(Template(new LobbyConfig().GetLobbyCardResourceName(ClassicMachine.ID), typeof(RectTransform), typeof(ThemeSelectorCard)));
		}

		static GameObject ReelsConfigDataPrefab()
		{
			GameObject go = Template("ReelsConfigData");
			var entry = new PrefabFootprintConfig.CustomReelsConfigs();
			entry.configType = ClassicMachine.REELS;
			entry.reelsConfigResourcePath = "reels config - 3x5";
			Set(go.AddComponent<ReelsConfigData>(), "_defaultReelsConfigs", new[] { entry });
			return go;
		}

		/// <summary>
		/// Five reels of three rows, each with a symbol above and below the window.
		/// </summary>
		static ReelsConfigAsset ReelsConfig3x5()
		{
			var reels = new ReelsConfig.Reel[5];
			for (int i = 0; i < reels.Length; i++)
			{
				reels[i] = new ReelsConfig.Reel();
				Set(reels[i], "_numSymbolsVisible", 3);
				Set(reels[i], "_extraSymbolsTop", 1);
				Set(reels[i], "_extraSymbolsBot", 1);
			}
			var config = new ReelsConfig();
			Set(config, "_config", ClassicMachine.REELS);
			Set(config, "_reels", reels);
			Set(config, "_symbolWidth", 150f);
			Set(config, "_symbolHeight", 140f);
			Set(config, "_reelPadding", 10f);
			Set(config, "_maxSymbolsPerReel", 5);
			Set(config, "_reelPrefab", ReelPrefab());
			Set(config, "_symbolPrefab", ReelSymbolPrefab());
			Set(config, "_slotMachineExtras", SlotMachineExtrasPrefab());
			ReelsConfigAsset asset = ScriptableObject.CreateInstance<ReelsConfigAsset>();
			asset._reelsConfig = config;
			return asset;
		}

		/// <summary>
		/// A reel: its symbols' parent, mask, scrolling background and the collider that edits it.
		/// </summary>
		static ReelController2D ReelPrefab()
		{
			GameObject go = Template("Reel");
			ReelController2D reel = go.AddComponent<ReelController2D>();
			Set(reel, "_symbolRoot", Child(go, "Symbols").transform);
			Set(reel, "_reelMask", Child(go, "Mask", typeof(ReelMask)).GetComponent<ReelMask>());
			ScrollingSprite bg = Child(go, "Background", typeof(ScrollingSprite)).GetComponent<ScrollingSprite>();
			SpriteRenderer part = Child(bg.gameObject, "Part", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			part.sprite = Resources.Load<Sprite>("reel background");
			bg._parts = new[] { part };
			Set(reel, "_bg", bg);
			Set(reel, "_reelEditCollider", Child(go, "EditCollider", typeof(BoxCollider)).GetComponent<BoxCollider>());
			return reel;
		}

		/// <summary>
		/// The theme's own object: the steps that run in turn after the reels stop (SlotMachineFlow),
		/// which show the winning paylines, pay the win, add its tournament points to the overlay,
		/// show a big win, start and end free spins and make the machine ready again.
		/// </summary>
		static GameObject FlowPrefab()
		{
			GameObject go = Template("classic - flow", typeof(SlotMachineFlow));
			Child(go, "Paylines", typeof(PaylinesFlow)).GetComponent<FlowMechanics>().executionOrder = 10;
			Child(go, "Credits", typeof(CreditsFlow)).GetComponent<FlowMechanics>().executionOrder = 20;
			// The win's tournament points go to the tournament overlay's score as the win is paid.
			Child(go, "TournamentPoints", typeof(TournamentPointsFlow)).GetComponent<FlowMechanics>().executionOrder = 22;
			Child(go, "BigWin", typeof(BigWinFlow)).GetComponent<FlowMechanics>().executionOrder = 25;
			Child(go, "FreeSpinsStart", typeof(FreeSpinsStartFlow)).GetComponent<FlowMechanics>().executionOrder = 40;
			Child(go, "FreeSpinsEnd", typeof(FreeSpinsEndFlow)).GetComponent<FlowMechanics>().executionOrder = 50;
			Child(go, "AutoSpin", typeof(AutoSpinFlow)).GetComponent<FlowMechanics>().executionOrder = 100;
			// The views the steps find on the theme's object: the big-win sounds and the banner
			// that free spins start with.
			// A sound for each of a big, mega and epic win.
			go.AddComponent<GenericBigWinSounds>()._machineSpecialBigWinSounds = new GenericBigWinSounds.RangedSound[3];
			go.AddComponent<CustomFreeSpinsBanner>();
			return go;
		}

		/// <summary>
		/// A place for a symbol on a reel, holding the symbol's art.
		/// </summary>
		static ReelSymbol2D ReelSymbolPrefab()
		{
			GameObject go = Template("ReelSymbol");
			ReelSymbol2D symbol = go.AddComponent<ReelSymbol2D>();
			Set(symbol, "_symbolRoot", Child(go, "Symbol").transform);
			return symbol;
		}

		/// <summary>
		/// How the reels move: every reel spins forward at 20 symbols a second, the first for a
		/// second and each next one a quarter second longer; halfway it cuts to the strip position
		/// from which it lands on the outcome. A second press stops them in the same way, the
		/// first after a quarter second and each next one a tenth later, cutting at once, so that
		/// every symbol the reel shows comes in after the cut. A win of 10 times the
		/// bet is big, of 25 mega, of 50 epic.
		/// </summary>
		static ReelSpinList ReelSpinListPrefab()
		{
			GameObject go = Template("ReelSpinList");
			ReelSpinList list = go.AddComponent<ReelSpinList>();
			ReelSpinMovementConfiguration normal = Child(go, "Normal", typeof(ReelSpinMovementConfiguration)).GetComponent<ReelSpinMovementConfiguration>();
			normal._movement = ReelSpinMovement.Normal;
			normal._symbolsPerSecond = 20f;
			ReelSpinBlock block = Child(go, "NormalBlock", typeof(ReelSpinBlock)).GetComponent<ReelSpinBlock>();
			block._movementConfig = normal;
			list._normalSpinNoSuspense = SpinSequence(go, "NormalSpin", block, 1f, 0.25f, 0.5f);
			list._quickStop = SpinSequence(go, "QuickStop", block, 0.25f, 0.1f, 0f);
			list._quickStopFreeSpins = list._quickStop;
			list._bigWinAmount = 10f;
			list._megaWinAmount = 25f;
			list._epicWinAmount = 50f;
			return list;
		}

		static ReelSpinSequence SpinSequence(GameObject list, string name, ReelSpinBlock block, float firstTime, float step, float cutTime)
		{
			ReelSpinSequence sequence = Child(list, name, typeof(ReelSpinSequence)).GetComponent<ReelSpinSequence>();
			sequence._type = ReelSpinSequence.ReelSpinSequenceType.NormalSpin;
			sequence._reelSequences = new System.Collections.Generic.List<SingleReelSequence>();
			for (int reel = 0; reel < 5; reel++)
			{
				SingleReelSequence reelSequence = Child(sequence.gameObject, "Reel" + reel, typeof(SingleReelSequence)).GetComponent<SingleReelSequence>();
				var timed = new SingleReelSequence.TimedReelSpinBlock();
				timed._block = block;
				timed._time = firstTime + step * reel;
				timed._cut = true;
				timed._cutTime = cutTime;
				reelSequence._spinBlocks = new[] { timed };
				sequence._reelSequences.Add(reelSequence);
			}
			return sequence;
		}

		/// <summary>
		/// One symbol of the theme, with its static art as an animation prefab.
		/// </summary>
		static Symbol SymbolPrefab(GameObject theme, SymbolValue value)
		{
			Symbol symbol = Child(theme, value.ToString(), typeof(Symbol)).GetComponent<Symbol>();
			symbol._value = value;
			symbol._name = value.ToString();
			symbol._symbolAnimation = Template("symbol - " + value, typeof(SymbolAnimation)).GetComponent<SymbolAnimation>();
			return symbol;
		}

		/// <summary>
		/// The machine's own parts that playing it reads: its symbol collection, the spin button of
		/// the UiManagerSlotMachine it requires, the payline display and the off-screen cameras that
		/// winning symbols animate in.
		/// </summary>
		static void MachineParts(SlotMachine machine, UiManagerSlotMachine ui)
		{
			machine._symbolCollectionManagerPrefab = SymbolCollectionManagerPrefab();
			ui._spinButton = SpinButton(machine.gameObject, ui);
			Child(machine.gameObject, "Paylines", typeof(PaylineController));
			OffScreenCameras cameras = Child(machine.gameObject, "OffScreenCameras", typeof(OffScreenCameras)).GetComponent<OffScreenCameras>();
			cameras._animationsRoot = Child(cameras.gameObject, "Animations").transform;
			cameras._camerasRoot = Child(cameras.gameObject, "Cameras").transform;
			cameras._cameraPrefab = Template("OffScreenCamera", typeof(Camera), typeof(tk2dCamera)).GetComponent<tk2dCamera>();
		}

		/// <summary>
		/// What a spin's end reads in the top bar: the options button, usable again after the spin;
		/// and the quest bar, shown in the lobby and in a machine beside the timed event's quest
		/// bars, whose effects the bet buttons play.
		/// </summary>
		static void TopBarMachineParts(LobbyTopBar bar)
		{
			bar._optionsButton = UiButton(bar.gameObject, "Options");
			bar._optionsButton.onClick.AddPersistentListener(bar.OptionsButtonPressed);
			QuestBarParts(Child(bar.gameObject, "QuestBar").AddComponent<QuestBar>());
		}

		/// <summary>
		/// The quest bar: the level, the progress bar with its fill and the fill's effects, the
		/// quest's text, the text that asks for a higher bet, the bonus slider with its double XP
		/// and the effects of a completed level and of a bet raised or lowered (disabled, copied
		/// beside themselves). A tap on it opens the quest's overview.
		/// </summary>
		static void QuestBarParts(QuestBar questBar)
		{
			GameObject root = questBar._root = Child(questBar.gameObject, "Root", typeof(Image), typeof(Button));
			root.GetComponent<Button>().onClick.AddPersistentListener(questBar.OpenOverviewWindow);
			questBar._levelText = Text(root, "Level");
			questBar._normalBg = Child(root, "Background").GetComponent<RectTransform>();
			questBar._progressBarFillSizeRef = Child(root, "Progress").GetComponent<RectTransform>();
			questBar._progressBarFillSizeRef.sizeDelta = new Vector2(400f, 20f);
			questBar._progressBarFill = Child(root, "Fill").GetComponent<RectTransform>();
			questBar._progressBarFillFxScale = Child(questBar._progressBarFill.gameObject, "FillFx").transform;
			questBar._progressBarFillFXTip = Child(questBar._progressBarFillFxScale.gameObject, "Tip", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			questBar._description = Text(root, "Description");
			questBar._disabledOverlay = Child(root, "Disabled");
			questBar._disabledDescription = Text(questBar._disabledOverlay, "Text");
			questBar._debugText = Text(root, "Debug");
			questBar._bonusPercentRoot = Child(root, "Bonus").GetComponent<RectTransform>();
			questBar._bonusPercentText = Text(questBar._bonusPercentRoot.gameObject, "Text");
			questBar._doubleXpRoot = Child(questBar._bonusPercentRoot.gameObject, "DoubleXp").GetComponent<RectTransform>();
			foreach (string effect in new[] { "_levelCompletePrefab", "_betUpVfxPrefab", "_betUpVfxBigPrefab", "_betDownVfxPrefab", "_betDownVfxBigPrefab" })
			{
				GameObject fx = Child(root, effect.Substring(1));
				fx.SetActive(false);
				Set(questBar, effect, fx.transform);
			}
		}

		/// <summary>
		/// The symbols every machine has: the XP star.
		/// </summary>
		static SymbolCollectionManager SymbolCollectionManagerPrefab()
		{
			GameObject go = Template("SymbolCollectionManager");
			SymbolCollectionManager collection = go.AddComponent<SymbolCollectionManager>();
			collection._starSymbol = SymbolPrefab(go, SymbolValue.Xp_Star);
			return collection;
		}

		/// <summary>
		/// What the layout adds to the machine: its bottom bar (UiManagerSlotMachine) with the spin,
		/// bet, bet cycle and paytable buttons and the bet, last win and free spins balances; and the
		/// tournament overlay.
		/// </summary>
		static SlotMachineExtras SlotMachineExtrasPrefab()
		{
			GameObject go = Template("SlotMachineExtras - 3x5");
			SlotMachineExtras extras = go.AddComponent<SlotMachineExtras>();
			// The tournament overlay (Scenes.Tournaments.cs) is the layout's too.
			extras._objects = new[] { SlotMachineUiPrefab(), TournamentGameUiPrefab() };
			return extras;
		}

		static GameObject SlotMachineUiPrefab()
		{
			GameObject go = Template("SlotMachineUi", typeof(RectTransform));
			UiManagerSlotMachine ui = go.AddComponent<UiManagerSlotMachine>();
			ui._spinButton = SpinButton(go, ui);
			ui._betPlus = ButtonWrapper(go, "BetPlus");
			ui._betPlus.GetComponent<Button>().onClick.AddPersistentListener(ui.ButtonBetIncrease);
			ui._betMinus = ButtonWrapper(go, "BetMinus");
			ui._betMinus.GetComponent<Button>().onClick.AddPersistentListener(ui.ButtonBetDecrease);
			ui._maxBet = ButtonWrapper(go, "MaxBet");
			ui._maxBet.GetComponent<Button>().onClick.AddPersistentListener(ui.ButtonMaxBet);
			ui._betCycle = ButtonWrapper(go, "BetCycle");
			ui._betCycle.GetComponent<Button>().onClick.AddPersistentListener(ui.ButtonBetCycle);
			ui._payTable = ButtonWrapper(go, "Paytable");
			ui._payTable.GetComponent<Button>().onClick.AddPersistentListener(ui.ButtonPaytable);
			ui._blackLayers = Child(go, "BlackLayers", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			Balance(go, "Bet", CreditBalance.CreditBalanceType.BetAmount);
			Balance(go, "LastWin", CreditBalance.CreditBalanceType.LastWin);
			Balance(go, "FreeSpins", CreditBalance.CreditBalanceType.FreeSpin);
			ui._nextRewardSlider = NextRewardSlider(go);
			// Where the information messages show.
			ui._youWonX = Text(go, "YouWonX");
			ui._xPaysY = Text(go, "XPaysY");
			// The anchor of the winner bonus's bar in the machine.
			ui._winnerBonusInGamePos = Child(go, "WinnerBonus").transform;
			return go;
		}

		/// <summary>
		/// The slider that tells what the next level unlocks: it slides in from the right with its
		/// text and the reward's picture.
		/// </summary>
		static NextRewardSlider NextRewardSlider(GameObject ui)
		{
			GameObject go = Child(ui, "NextRewardSlider");
			NextRewardSlider slider = go.AddComponent<NextRewardSlider>();
			slider._root = Child(go, "Root").transform;
			slider._offScreenPos = 600f;
			slider._animInTime = 0.4f;
			slider._animOutTime = 0.4f;
			slider._holdTime = 3f;
			slider._freeMaxBetImage = Child(slider._root.gameObject, "FreeMaxBet");
			slider._pinataImage = Child(slider._root.gameObject, "Pinata", typeof(Image)).GetComponent<Image>();
			slider._themeRoot = Child(slider._root.gameObject, "Theme");
			slider._themeImage = Child(slider._themeRoot, "Image", typeof(RawImage)).GetComponent<RawImage>();
			slider._themeLoadingSpinner = Child(slider._themeRoot, "Spinner");
			slider._bottomText = Text(slider._root.gameObject, "Bottom");
			slider._topText = Text(slider._root.gameObject, "Top");
			slider._freeMaxBetUnlock = "LEVEL %LEVEL%: FREE MAX BET";
			slider._pinataUnlock = "LEVEL %LEVEL%: %REWARD%";
			slider._themeUnlock = "LEVEL %LEVEL%: %REWARD%";
			return slider;
		}

		/// <summary>
		/// The paytable window: its pages of symbols with their pays, of the special symbols with
		/// their rules, of the paylines, of the tournament (its prize pool, minimum bet and
		/// level) and of the progressive tournament, the caption, and the back and forward buttons.
		/// </summary>
		static GameObject PaytablePrefab()
		{
			GameObject go = Template("Paytable", typeof(RectTransform));
			Paytable paytable = go.AddComponent<Paytable>();
			paytable._rootPages = Child(go, "Pages").transform;
			paytable._caption = Text(go, "Caption");
			paytable._captionDetails = Text(go, "CaptionDetails");
			Button back = UiButton(go, "Back");
			back.onClick.AddPersistentListener(paytable.BackOnClick);
			paytable._backButton = back.transform;
			Button forward = UiButton(go, "Forward");
			forward.onClick.AddPersistentListener(paytable.ForwardOnClick);
			paytable._forwardButton = forward.transform;

			GameObject symbols = PaytablePageTemplate("paytable - symbols", PaytablePage.Layout.Symbols, typeof(LayoutSymbols));
			LayoutSymbols symbolsPage = symbols.GetComponent<LayoutSymbols>();
			symbolsPage._root = Child(symbols, "Symbols").transform;
			symbolsPage._caption = Text(symbols, "Caption");
			GameObject special = PaytablePageTemplate("paytable - symbol with description", PaytablePage.Layout.SymbolWithDescription, typeof(LayoutSymbolWithDescription));
			LayoutSymbolWithDescription specialPage = special.GetComponent<LayoutSymbolWithDescription>();
			specialPage._root = Child(special, "Symbol").transform;
			specialPage._caption = Text(special, "Caption");
			specialPage._text = Text(special, "Text");
			GameObject paylines = PaytablePageTemplate("paytable - paylines", PaytablePage.Layout.Paylines, typeof(LayoutPaylines));
			LayoutPaylines paylinesPage = paylines.GetComponent<LayoutPaylines>();
			paylinesPage._root = Child(paylines, "Paylines").transform;
			paylinesPage._caption = Text(paylines, "Caption");
			GameObject tournament = PaytablePageTemplate("paytable - tournament", PaytablePage.Layout.Tournament, typeof(LayoutTournament));
			LayoutTournament tournamentPage = tournament.GetComponent<LayoutTournament>();
			tournamentPage.jackPotValue = Text(tournament, "PrizePool");
			tournamentPage.betDetails = Text(tournament, "BetDetails");
			tournamentPage.betLevel = Text(tournament, "BetLevel");
			// The progressive tournament's page shows no more than its caption: the game has no
			// layout class of its own for it, and the page's SetData reads nothing.
			GameObject progressive = PaytablePageTemplate("paytable - progressive tournament", PaytablePage.Layout.ProgressiveTournament, typeof(PaytablePage));
			paytable._pagePrefabs = new[] { symbols.GetComponent<PaytablePage>(), special.GetComponent<PaytablePage>(), paylines.GetComponent<PaytablePage>(), tournamentPage, progressive.GetComponent<PaytablePage>() };

			GameObject symbol = Template("PaytableSymbol", typeof(RectTransform));
			PaytableSymbol paytableSymbol = symbol.AddComponent<PaytableSymbol>();
			paytableSymbol._symbolRoot = Child(symbol, "Root").transform;
			paytableSymbol._symbolPosition = Child(symbol, "Position").transform;
			paytableSymbol._background = Child(symbol, "Background", typeof(Image)).GetComponent<Image>();
			paytableSymbol._panelPayouts = Child(symbol, "Payouts").transform;
			paytableSymbol._payoutText = Text(paytableSymbol._panelPayouts.gameObject, "Text");
			paytableSymbol._panelText = Child(symbol, "Description").transform;
			paytableSymbol._descriptionText = Text(paytableSymbol._panelText.gameObject, "Text");
			paytableSymbol._symbolNameTextRoot = Child(symbol, "Name").transform;
			paytableSymbol._symbolNameText = Text(paytableSymbol._symbolNameTextRoot.gameObject, "Text");
			paytable._symbolPrefab = paytableSymbol;
			paytable._paylinePrefab = PaytablePaylinePrefab();
			return go;
		}

		static GameObject PaytablePageTemplate(string name, PaytablePage.Layout layout, Type page)
		{
			GameObject go = Template(name, typeof(RectTransform), page);
			PaytablePage paytablePage = go.GetComponent<PaytablePage>();
			paytablePage._layout = layout;
			paytablePage._page = go;
			return go;
		}

		/// <summary>
		/// A payline on the paytable: its number, and a cell for each row of each of the five
		/// reels, lit where the line crosses.
		/// </summary>
		static PaytablePayline PaytablePaylinePrefab()
		{
			GameObject go = Template("PaytablePayline", typeof(RectTransform));
			PaytablePayline payline = go.AddComponent<PaytablePayline>();
			payline._bg = go.AddComponent<Image>();
			payline._text = Text(go, "Number");
			var layout = new PaytablePayline.Layout();
			layout._config = ClassicMachine.REELS;
			layout._root = Child(go, "Cells").transform;
			layout._parts = new Image[15];
			for (int i = 0; i < layout._parts.Length; i++)
			{
				layout._parts[i] = Child(layout._root.gameObject, "Cell" + i, typeof(Image)).GetComponent<Image>();
			}
			payline._layouts = new[] { layout };
			payline._hideSlots = true;
			return payline;
		}

		/// <summary>
		/// The big-win text's skin: the same label for a big, mega and epic win, for free spins'
		/// summary and for a message (the free spins won), with the win's count-up and the message.
		/// </summary>
		static BigWinTextSkin BigWinSkin()
		{
			BigWinTextSkin skin = Template("BigWin - generic", typeof(BigWinTextSkin)).GetComponent<BigWinTextSkin>();
			GameObject go = Template("BigWin - label", typeof(BigWinTextSkin));
			BigWinTextSkin label = go.GetComponent<BigWinTextSkin>();
			label._creditText = Text(go, "Amount");
			label._messageBox = Text(go, "Message");
			Func<BigWinTextSkin.RangedLabel> ranged = () => new BigWinTextSkin.RangedLabel { _instantiatedObjectPrefab = go.transform, _centerOnReels = false };
			skin._labels = new[] { ranged(), ranged(), ranged() };
			skin._freeSpinsLabels = new[] { ranged(), ranged(), ranged() };
			skin._specificLabel = ranged();
			return skin;
		}

		/// <summary>
		/// What the big-win text shows and plays: the count-up and message texts, the faders, the
		/// block that takes the click, and the coin fountains of a big, mega and epic win.
		/// </summary>
		static void BigWinTextParts(GameObject bigTexts)
		{
			BigWinText text = bigTexts.GetComponent<BigWinText>();
			GameObject banner = text._customBigWin._t.gameObject;
			text._customBigWin._text = Text(banner, "Amount");
			text._customBigWin._messageBox = Text(banner, "Message");
			text._customBigWin._extraText = Text(banner, "Extra");
			text._customBigWin._fader = Child(banner, "Fader", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			text._customBigWin._customFader = Child(banner, "CustomFader", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
			// A screen-wide button: a tap anywhere goes on from a banner that waits for it.
			text._clickCaptureCanvas = Child(bigTexts, "ClickCapture", typeof(Canvas), typeof(Image), typeof(Button));
			text._clickCaptureCanvas.GetComponent<Button>().onClick.AddPersistentListener(text.CustomBigWinOnClick);
			text._clickCaptureCanvas.SetActive(false);
			PrefabFootprintConfig footprint = Resources.Load<GameObject>("game-settings").GetComponent<GameSettingsAsset>()._footprint._value;
			footprint.coinFountain = Window(Template("coin fountain", typeof(ParticleSystem)));
			footprint.coinFountainMega = Window(Template("coin fountain - mega", typeof(ParticleSystem)));
			footprint.coinFountainEpic = Window(Template("coin fountain - epic", typeof(ParticleSystem)));
		}

		static tk2dFcButtonWrapper ButtonWrapper(GameObject parent, string name)
		{
			return Child(parent, name, typeof(UnityEngine.UI.Button), typeof(tk2dFcButtonWrapper)).GetComponent<tk2dFcButtonWrapper>();
		}

		/// <summary>
		/// The spin button: its EventTrigger's pointer down and pointer up call the machine UI's
		/// handlers, as the prefab's entries do. A press and release spins; a hold past
		/// _holdTimeForAutoSpin turns auto-spin on, and a press then turns it off.
		/// </summary>
		static tk2dFcButtonWrapper SpinButton(GameObject parent, UiManagerSlotMachine ui)
		{
			tk2dFcButtonWrapper spin = ButtonWrapper(parent, "Spin");
			EventTrigger trigger = spin.gameObject.AddComponent<EventTrigger>();
			var down = new EventTrigger.Entry { eventID = EventTriggerType.PointerDown };
			down.callback.AddPersistentListener(ui.Handle_spinButtonButtonDownEvent);
			var up = new EventTrigger.Entry { eventID = EventTriggerType.PointerUp };
			up.callback.AddPersistentListener(ui.Handle_spinButtonButtonUpEvent);
			trigger.triggers.Add(down);
			trigger.triggers.Add(up);
			return spin;
		}

		#endregion
	}
}
