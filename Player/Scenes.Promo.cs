// The host's part of the promos: the stand-in server is handed the tuning file's promo list
// ("promos"), which it sends with the tuning data as the game's promo data, and each promo's popup
// (PromoV2), which the game loads from the promo's asset bundle, is registered for that bundle,
// built as a template like the other prefabs, with its loyalty card.
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

namespace GamePlayer
{
	public static partial class Scenes
	{
		#region Promos

		static void RegisterPromos()
		{
			JObject tuning = JObject.Parse(_server.TuningJson);
			JArray promos = (JArray)tuning["promos"];
			tuning.Remove("promos");
			_server.TuningJson = tuning.ToString();
			// After the promos that the server was already given.
			JArray all = string.IsNullOrEmpty(_server.PromosJson) ? new JArray() : JArray.Parse(_server.PromosJson);
			foreach (JToken promo in promos)
			{
				all.Add(promo);
				// The bundle's popup is asked for by the bundle's name (the subscriptions' data has none).
				string bundle = (string)promo["_url"];
				if (bundle == null)
				{
					continue;
				}
				Host.RegisterBundleAsset(bundle, bundle, LoyaltyCard(PromoPrefab(bundle), (int)tuning["_ls"], (int?)promo["_comboInfo"][0]["_stamps"] ?? 0));
			}
			_server.PromosJson = all.ToString();
			AddTimedEventTile();
		}

		/// <summary>
		/// A sale's popup: its first package's coins and price, and the button that buys it.
		/// </summary>
		static GameObject PromoPrefab(string name)
		{
			GameObject go = Template(name, typeof(RectTransform), typeof(PromoV2));
			DynamicPromoText package = Child(go, "Package", typeof(DynamicPromoText)).GetComponent<DynamicPromoText>();
			package._coinAmount = PromoText(package.gameObject, "Coins", "%NUM_COMMA%");
			package._price = PromoText(package.gameObject, "Price", "%NUM%");
			// The game's WindowButton, which the popup holds back while a purchase runs.
			WindowUiButton(package.gameObject, "Buy").onClick.AddPersistentListener(package.DoPurchase);
			return go;
		}

		/// <summary>
		/// A sale popup's loyalty card: a star for each of the card's stamps (the tuning's _ls), lit
		/// as purchases stamp it, the reward's amount and the button that collects it once full;
		/// and the package's stamps, which fly to the card when it is bought.
		/// </summary>
		static GameObject LoyaltyCard(GameObject go, int cardStamps, int packageStamps)
		{
			LoyaltyPanel panel = Child(go, "Loyalty", typeof(LoyaltyPanel)).GetComponent<LoyaltyPanel>();
			Set(panel, "_loyalRewardAmountText", Text(panel.gameObject, "Reward"));
			Set(panel, "_collectButton", UiButton(panel.gameObject, "Collect"));
			var stars = new System.Collections.Generic.List<LoyaltyPanel.Star>();
			for (int i = 0; i < cardStamps; i++)
			{
				GameObject star = Child(panel.gameObject, "Star" + i);
				stars.Add(new LoyaltyPanel.Star { _empty = Child(star, "Empty", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>(), _fill = Child(star, "Fill", typeof(UnityEngine.UI.Image)).GetComponent<UnityEngine.UI.Image>() });
			}
			Set(panel, "_stars", stars);
			go.GetComponent<PromoV2>()._loyaltyPanel = panel;
			DynamicPromoText package = go.GetComponentInChildren<DynamicPromoText>(true);
			GameObject stamps = Child(package.gameObject, "Stamps");
			for (int i = 0; i < packageStamps; i++)
			{
				Child(stamps, "Stamp" + i, typeof(UnityEngine.UI.Image));
			}
			package._loyaltyStars = new[] { new LoyaltyStar { _count = packageStamps, _root = stamps } };
			return go;
		}

		/// <summary>
		/// A text that the promo fills in: its inspector text holds where the value goes.
		/// </summary>
		static CustomFont PromoText(GameObject parent, string name, string text)
		{
			CustomFont font = Child(parent, name, typeof(TextMeshProUGUI), typeof(CustomFont)).GetComponent<CustomFont>();
			Set(font, "_text", text);
			return font;
		}

		#endregion
	}
}
