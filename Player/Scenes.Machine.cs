// The host's part of playing a machine: the classic theme's machine, which the lobby loads by name
// when the theme is entered, and the reels layout it names, built as templates like the other
// prefabs, holding the game's own components and the fields the machine's load and spin read. Its
// tuning (reel strips, paytable, paylines) is Resources/tuning - classic.txt.
using System;
using UnityEngine;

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
			footprint.genericBigWin = Template("BigWin - generic", typeof(BigWinTextSkin)).GetComponent<BigWinTextSkin>();
			Register(ReelsConfigDataPrefab());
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
		/// which show the winning paylines, pay the win and make the machine ready again.
		/// </summary>
		static GameObject FlowPrefab()
		{
			GameObject go = Template("classic - flow", typeof(SlotMachineFlow));
			Child(go, "Paylines", typeof(PaylinesFlow)).GetComponent<FlowMechanics>().executionOrder = 10;
			Child(go, "Credits", typeof(CreditsFlow)).GetComponent<FlowMechanics>().executionOrder = 20;
			Child(go, "AutoSpin", typeof(AutoSpinFlow)).GetComponent<FlowMechanics>().executionOrder = 100;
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
		/// from which it lands on the outcome.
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
			ReelSpinSequence sequence = Child(go, "NormalSpin", typeof(ReelSpinSequence)).GetComponent<ReelSpinSequence>();
			sequence._type = ReelSpinSequence.ReelSpinSequenceType.NormalSpin;
			sequence._reelSequences = new System.Collections.Generic.List<SingleReelSequence>();
			for (int reel = 0; reel < 5; reel++)
			{
				SingleReelSequence reelSequence = Child(sequence.gameObject, "Reel" + reel, typeof(SingleReelSequence)).GetComponent<SingleReelSequence>();
				var timed = new SingleReelSequence.TimedReelSpinBlock();
				timed._block = block;
				timed._time = 1f + 0.25f * reel;
				timed._cut = true;
				timed._cutTime = 0.5f;
				reelSequence._spinBlocks = new[] { timed };
				sequence._reelSequences.Add(reelSequence);
			}
			list._normalSpinNoSuspense = sequence;
			return list;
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
			ui._spinButton = ButtonWrapper(machine.gameObject, "Spin");
			Child(machine.gameObject, "Paylines", typeof(PaylineController));
			OffScreenCameras cameras = Child(machine.gameObject, "OffScreenCameras", typeof(OffScreenCameras)).GetComponent<OffScreenCameras>();
			cameras._animationsRoot = Child(cameras.gameObject, "Animations").transform;
			cameras._camerasRoot = Child(cameras.gameObject, "Cameras").transform;
			cameras._cameraPrefab = Template("OffScreenCamera", typeof(Camera), typeof(tk2dCamera)).GetComponent<tk2dCamera>();
		}

		/// <summary>
		/// What a spin's end reads in the top bar: the options button, usable again after the spin.
		/// </summary>
		static void TopBarMachineParts(LobbyTopBar bar)
		{
			bar._optionsButton = UiButton(bar.gameObject, "Options");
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
		/// What the layout adds to the machine: its bottom bar (UiManagerSlotMachine) with the spin
		/// and bet buttons and the bet, last win and free spins balances.
		/// </summary>
		static SlotMachineExtras SlotMachineExtrasPrefab()
		{
			GameObject go = Template("SlotMachineExtras - 3x5");
			SlotMachineExtras extras = go.AddComponent<SlotMachineExtras>();
			extras._objects = new[] { SlotMachineUiPrefab() };
			return extras;
		}

		static GameObject SlotMachineUiPrefab()
		{
			GameObject go = Template("SlotMachineUi", typeof(RectTransform));
			UiManagerSlotMachine ui = go.AddComponent<UiManagerSlotMachine>();
			ui._spinButton = ButtonWrapper(go, "Spin");
			ui._betPlus = ButtonWrapper(go, "BetPlus");
			ui._betMinus = ButtonWrapper(go, "BetMinus");
			ui._maxBet = ButtonWrapper(go, "MaxBet");
			ui._blackLayers = Child(go, "BlackLayers", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			Balance(go, "Bet", CreditBalance.CreditBalanceType.BetAmount);
			Balance(go, "LastWin", CreditBalance.CreditBalanceType.LastWin);
			Balance(go, "FreeSpins", CreditBalance.CreditBalanceType.FreeSpin);
			return go;
		}

		static tk2dFcButtonWrapper ButtonWrapper(GameObject parent, string name)
		{
			return Child(parent, name, typeof(UnityEngine.UI.Button), typeof(tk2dFcButtonWrapper)).GetComponent<tk2dFcButtonWrapper>();
		}

		#endregion
	}
}
