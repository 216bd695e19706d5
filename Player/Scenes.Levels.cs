// Part of the start: what levelling up, the store and the machine's effects load, built as
// templates like the other prefabs. The level-up screens (footprint levelUp: the chests to pick;
// levelUpSlider: the banner that slides in with the reward; levelUpPopup: the level-up popup of a
// completed quest) and the prizes that a level-up gives (TreasurePrizeDefinitions); the generic
// dialog (footprint generic); the billing catalog, which holds the tuning's skus at their prices,
// and the coin and gem stores' packages of them that the server hands out (unless the host gave it
// its own); the auto-spin and coin effects, the spew manager's coin pile and the machine's default
// information messages.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

namespace GamePlayer
{
	public static partial class Scenes
	{
		#region Levels, store and effects

		static void RegisterLevels(PrefabFootprintConfig footprint)
		{
			footprint.levelUp = Window(LevelUpChestsPrefab());
			footprint.levelUpSlider = Window(LevelUpSliderPrefab());
			footprint.levelUpPopup = Window(LevelUpPopupPrefab());
			footprint.generic = Window(GenericDialogPrefab());
			footprint.fxAutoSpin = Template("fx - auto spin", typeof(ParticleSystem), typeof(ParticleSystemWrapper));
			footprint.fxAutoSpin.GetComponent<ParticleSystemWrapper>()._particles = footprint.fxAutoSpin.GetComponent<ParticleSystem>();
			footprint.fxAutoSpinEnabled = Template("fx - auto spin enabled");
			footprint.fxCoin = CoinPrefab("fx - coin");
			DefaultInformationMessages messages = ScriptableObject.CreateInstance<DefaultInformationMessages>();
			messages.name = "default information messages";
			messages._defaultMessages = new System.Collections.Generic.List<InformationMessage> { new InformationMessage { _text = "Good luck!" } };
			Serialized.Fill(messages);
			Host.RegisterResource(messages.name, messages);
			footprint.defaultInformationMessages = messages.name;
			RegisterCatalog();
		}

		/// <summary>
		/// The prizes a level-up gives, as the loading manager's children: coins.
		/// </summary>
		static TreasurePrizeDefinitions PrizeDefinitions(GameObject loading)
		{
			TreasurePrize coins = Child(loading, "Coins", typeof(TreasurePrize)).GetComponent<TreasurePrize>();
			coins._type = TreasurePrizeType.CoinVariableAmount;
			coins._giveCoinPrize = true;
			return loading.AddComponent<TreasurePrizeDefinitions>();
		}

		/// <summary>
		/// A prize's view: its amount.
		/// </summary>
		static TreasurePrizeAnimator PrizeView(TreasurePrizeType type)
		{
			GameObject go = Template("prize - " + type, typeof(RectTransform));
			TreasurePrizeAnimator view = go.AddComponent<TreasurePrizeAnimator>();
			view._type = type;
			view._amount = Text(go, "Amount");
			return view;
		}

		/// <summary>
		/// The banner that slides in with the level's reward.
		/// </summary>
		static GameObject LevelUpSliderPrefab()
		{
			GameObject go = Template("LevelUpSlider", typeof(RectTransform));
			LevelUpAnimationSilent slider = go.AddComponent<LevelUpAnimationSilent>();
			slider._root = Child(go, "Root").GetComponent<RectTransform>();
			slider._chestsRoot = Child(slider._root.gameObject, "Prizes").GetComponent<RectTransform>();
			slider._prizeViewPrefabs = new System.Collections.Generic.List<TreasurePrizeAnimator> { PrizeView(TreasurePrizeType.CoinVariableAmount) };
			return go;
		}

		/// <summary>
		/// The chests the player picks the level's prizes from.
		/// </summary>
		static GameObject LevelUpChestsPrefab()
		{
			GameObject go = Template("LevelUp", typeof(RectTransform));
			LevelUpAnimationNew levelUp = go.AddComponent<LevelUpAnimationNew>();
			levelUp._levelLabel = Text(go, "Level");
			levelUp._acceptButtonLabel = Text(go, "Accept");
			levelUp._chestsRoot = Child(go, "Chests");
			levelUp._userInputListener = Child(go, "UserInput");
			// A chest for each prize the player picks.
			levelUp._chests = new TreasureChestButton[2];
			for (int i = 0; i < levelUp._chests.Length; i++)
			{
				levelUp._chests[i] = Child(levelUp._chestsRoot, "Chest" + i, typeof(Image), typeof(Button), typeof(SpriteRenderer), typeof(TreasureChestButton)).GetComponent<TreasureChestButton>();
				levelUp._chests[i]._sprite = levelUp._chests[i].GetComponent<SpriteRenderer>();
				levelUp._chests[i].GetComponent<Button>().onClick.AddPersistentListener(levelUp._chests[i].OnClickEvent);
			}
			levelUp._prizeViewPrefabs = new System.Collections.Generic.List<TreasurePrizeAnimator> { PrizeView(TreasurePrizeType.CoinVariableAmount), PrizeView(TreasurePrizeType.MaxBet) };
			return go;
		}

		/// <summary>
		/// The popup that a completed quest's level-up shows: its title, coins and gems.
		/// </summary>
		static GameObject LevelUpPopupPrefab()
		{
			GameObject go = Template("LevelUpPopup", typeof(RectTransform));
			QuestRewardScreen screen = go.AddComponent<QuestRewardScreen>();
			screen._title = Text(go, "Title");
			screen._coins = Text(go, "Coins");
			screen._gems = Text(go, "Gems");
			return go;
		}

		/// <summary>
		/// The generic dialog: a title, a body and yes, no and close buttons.
		/// </summary>
		static GameObject GenericDialogPrefab()
		{
			GameObject go = Template("GenericDialog", typeof(RectTransform));
			GenericDialog dialog = go.AddComponent<GenericDialog>();
			dialog._title1 = Text(go, "Title");
			dialog._bodyText = Text(go, "Body");
			dialog._yesButton = UiButton(go, "Yes").gameObject;
			dialog._noButton = UiButton(go, "No").gameObject;
			dialog._closeButton = UiButton(go, "Close").gameObject;
			dialog._yesButton.GetComponent<Button>().onClick.AddPersistentListener(dialog.YesButtonClicked);
			dialog._noButton.GetComponent<Button>().onClick.AddPersistentListener(dialog.NoButtonClicked);
			dialog._closeButton.GetComponent<Button>().onClick.AddPersistentListener(dialog.CloseButton);
			dialog._yesButtonText = Text(dialog._yesButton, "Text");
			dialog._noButtonText = Text(dialog._noButton, "Text");
			return go;
		}

		/// <summary>
		/// A coin that flies to a balance: its top, middle and bottom parts.
		/// </summary>
		static GameObject CoinPrefab(string name)
		{
			GameObject go = Template(name);
			TreasureCoin coin = go.AddComponent<TreasureCoin>();
			coin._topT = Child(go, "Top").transform;
			coin._middleT = Child(go, "Middle").transform;
			coin._bottomT = Child(go, "Bottom").transform;
			return go;
		}

		// What the store's packages give: the coin store's coins, the gem store's gems, and the VIP
		// points of each; the VIP promo's data (vip_data), its daily coins and VIP points at its price.
		static readonly (string sku, string type, string amount, int value, int vipPoints)[] PACKAGES =
		{
			("coins_199", "coin_store", "_coinAmount", 20000, 200),
			("coins_499", "coin_store", "_coinAmount", 60000, 500),
			("coins_999", "coin_store", "_coinAmount", 150000, 1000),
			("gems_199", "gem_store", "_gemAmount", 50, 200),
			("coins_499", "vip_data", "_coinAmount", 10000, 100),
		};

		/// <summary>
		/// The store's products, as the billing stand-in's catalog: each of the tuning's skus
		/// ("sku&lt;tab&gt;US dollars" a line) at its price; and the coin and gem stores' packages
		/// of them and the VIP promo's data, as the server's promo data brings them.
		/// </summary>
		static void RegisterCatalog()
		{
			var tuning = Newtonsoft.Json.Linq.JObject.Parse(_server.TuningJson);
			foreach (string line in ((string)tuning["skus"] ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] cells = line.Split('\t');
				double usd = double.Parse(cells[1], CultureInfo.InvariantCulture);
				Prime31.GoogleIABStandIn.AddProduct(IAPManager.SKU_PREFIX + cells[0], "$" + usd.ToString("0.00", CultureInfo.InvariantCulture), "USD");
			}
			var promos = new Newtonsoft.Json.Linq.JArray();
			foreach (string type in new[] { "coin_store", "gem_store", "vip_data" })
			{
				var packages = new Newtonsoft.Json.Linq.JArray();
				foreach (var package in PACKAGES)
				{
					if (package.type == type)
					{
						packages.Add(new Newtonsoft.Json.Linq.JObject { ["_sku"] = package.sku, [package.amount] = package.value, ["_vipPoints"] = package.vipPoints, ["_actions"] = "" });
					}
				}
				promos.Add(new Newtonsoft.Json.Linq.JObject { ["_id"] = type, ["_type"] = type, ["_trigger"] = "manual", ["_startDateUTC"] = "2020-01-01T00:00:00Z", ["_endDateUTC"] = "2099-01-01T00:00:00Z", ["_comboInfo"] = packages });
			}
			if (string.IsNullOrEmpty(_server.PromosJson))
			{
				_server.PromosJson = promos.ToString();
			}
		}

		/// <summary>
		/// The spew manager's coin pile: the coins that burst and rain on a big prize, blown by
		/// its wind.
		/// </summary>
		static void CoinPile(GameObject spew)
		{
			GameObject go = Child(spew, "CoinPile");
			CoinPileController pile = go.AddComponent<CoinPileController>();
			pile._explosionEmitter = Child(go, "Explosion", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			pile._topEmitter = Child(go, "Top", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			pile._defaultExplosionPos = Child(go, "ExplosionPos").transform;
			pile._target = Child(go, "Target").transform;
			pile._windZone = Child(go, "Wind", typeof(WindZone)).GetComponent<WindZone>();
			pile._emitPrefab = Template("coin pile - emit", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
		}

		#endregion
	}
}
