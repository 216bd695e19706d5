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

		static void RegisterClassicMachine(PrefabFootprintConfig footprint)
		{
			footprint.reelsConfigData = "ReelsConfigData";
			footprint.genericBigWin = Template("BigWin - generic", typeof(BigWinTextSkin)).GetComponent<BigWinTextSkin>();
			Register(ReelsConfigDataPrefab());
			Host.RegisterResource("reels config - 3x5", ReelsConfig3x5());

			GameObject go = Template("slot machine - " + ClassicMachine.ID);
			SlotMachineThemeConfig theme = go.AddComponent<SlotMachineThemeConfig>();
			theme._id = ClassicMachine.ID;
			theme._name = ClassicMachine.ID;
			theme._reelConfigId = ClassicMachine.REELS;
			theme._tuningConfig = Resources.Load<TextAsset>("tuning - " + ClassicMachine.ID);
			theme._symbols = Array.ConvertAll(ClassicMachine.SYMBOLS, value => SymbolPrefab(go, value));
			Register(go);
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
			Set(config, "_symbolPrefab", Template("ReelSymbol", typeof(ReelSymbol2D)).GetComponent<ReelSymbol2D>());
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
		/// button and the bet, last win and free spins balances.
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
