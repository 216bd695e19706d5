// Part of the start: the store's and the rewards' windows that the game opens by their footprint
// names: the post-purchase and reward dialogs (PostPurchaseDialog), the VIP windows (the main
// window with its tier boxes, the VIP pop-up, the subscription rewards, the subscription purchase
// pop-up, the VIP promo reward), the trophy card windows (the collection and the card grant), the
// winner bonus reward, the mystery gift, the mastery stars and the piggy bank; and the top bar's
// coin balance canvas that those dialogs raise. Placeholders holding the game's own components and
// the fields those jobs read.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The mastery levels the tuning gives (its _masteryStarsData), with three stars each.
		const int MASTERY_LEVELS = 3;
		const int MASTERY_STARS = 3;

		static void RegisterStoreWindows(PrefabFootprintConfig footprint)
		{
			footprint.coinStorePostPurchase = Window(PostPurchasePrefab("CoinStorePostPurchase"));
			footprint.rewardDialog = Window(PostPurchasePrefab("RewardDialog"));
			footprint.vipSubscriptionCoinReward = Window(VipSubscriptionRewardPrefab("VipSubscriptionCoinReward", true));
			footprint.vipSubscriptionVipReward = Window(VipSubscriptionRewardPrefab("VipSubscriptionVipReward", false));
			footprint.winnerBonusWindow = Window(WinnerBonusRewardPrefab());
			footprint.mysteryGiftWindow = Window(MysteryGiftPrefab());
			footprint.masteryStarsWindow = Window(MasteryStarsPrefab());
		}

		/// <summary>
		/// The top bar's coin balance on its own canvas, which a purchase's or a gift's dialog raises
		/// above itself while it shows.
		/// </summary>
		static void RegisterCreditsCanvas()
		{
			LobbyTopBar bar = Resources.Load<GameObject>("LobbyTopBar").GetComponent<LobbyTopBar>();
			bar._creditBalanceCanvas = bar._creditBalance.gameObject.AddComponent<Canvas>();
		}

		static TextMeshProUGUI Tmp(GameObject parent, string name)
		{
			return Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
		}

		/// <summary>
		/// A purchase's or a gift's dialog: its coins and gems, its OK and collect buttons.
		/// </summary>
		static GameObject PostPurchasePrefab(string name)
		{
			GameObject go = Template(name, typeof(RectTransform), typeof(Canvas));
			PostPurchaseDialog dialog = go.AddComponent<PostPurchaseDialog>();
			dialog._title = Text(go, "Title");
			// A gift's dialog hides its OK button and pays on its collect button.
			dialog._closeButton = UiButton(go, "Ok").gameObject;
			dialog._buttonLabel = Text(UiButton(go, "Collect").gameObject, "Label");
			dialog._coinAmount = Text(go, "Coins");
			dialog._gemAmount = Text(go, "Gems");
			Set(dialog, "_vfx", Child(go, "Vfx"));
			// The VIP status needs the lobby's VIP badge (VipManagerView), which the Player has not.
			dialog._showVipStatus = false;
			return go;
		}

		/// <summary>
		/// A subscription's daily coins or monthly VIP points, as collected.
		/// </summary>
		static GameObject VipSubscriptionRewardPrefab(string name, bool coins)
		{
			GameObject go = Template(name, typeof(RectTransform));
			VipSubscriptionRewardWindow window = go.AddComponent<VipSubscriptionRewardWindow>();
			window._coins = coins;
			window._preText = "+";
			window._amountText = Text(go, "Amount");
			UiButton(go, "Collect");
			return go;
		}

		/// <summary>
		/// The winner bonus's reward: the levels gained and the coins they pay, counted up; its
		/// collect button hides the window, which pays.
		/// </summary>
		static GameObject WinnerBonusRewardPrefab()
		{
			GameObject go = Template("WinnerBonusReward", typeof(RectTransform));
			WinnerBonusRewardScreen screen = go.AddComponent<WinnerBonusRewardScreen>();
			screen._coinAmountText = Tmp(go, "Coins");
			screen._oldLevelText = Tmp(go, "OldLevel");
			screen._newLevelText = Tmp(go, "NewLevel");
			screen._collectButtonTransform = UiButton(go, "Collect").transform;
			return go;
		}

		/// <summary>
		/// The mystery gift: in its collect state the gift's coins and a collect button, else the
		/// level that opens the next gift.
		/// </summary>
		static GameObject MysteryGiftPrefab()
		{
			GameObject go = Template("MysteryGift", typeof(RectTransform));
			MysteryGiftWindow window = go.AddComponent<MysteryGiftWindow>();
			// It shows once it has started: its code has no loading of its own to wait for.
			window._autoShow = true;
			window._titleText = Tmp(go, "Title");
			GameObject mystery = Child(go, "Mystery");
			window._giftLevelTxt = Tmp(mystery, "GiftLevel");
			window._instructionsTxt = Tmp(mystery, "Instructions");
			window._mysteryStateGos = new[] { mystery };
			GameObject collect = Child(go, "Collect");
			window._coinAmtTxt = Tmp(collect, "Coins");
			window._startCoinsTransform = UiButton(collect, "CollectButton").transform;
			window._collectStateGos = new[] { collect };
			window._coinPrize = Child(go, "CoinPrize", typeof(TreasurePrize)).GetComponent<TreasurePrize>();
			return go;
		}

		/// <summary>
		/// The machine's mastery: its level's name, the three stars' win amounts and the stars won,
		/// and the best win so far.
		/// </summary>
		static GameObject MasteryStarsPrefab()
		{
			GameObject go = Template("MasteryStars", typeof(RectTransform));
			MasteryStarsWindow window = go.AddComponent<MasteryStarsWindow>();
			window._themeNameText = Tmp(go, "ThemeName");
			window._masterLevelText = Tmp(go, "Level");
			window._masterLevelText.text = "%LEVEL%";
			window._masterLevelCompletedText = Tmp(go, "LevelCompleted");
			window._masterLevelCompletedText.text = "%LEVEL%";
			window._masterLevelCompletedInlineGraphicManager = window._masterLevelCompletedText.gameObject.AddComponent<InlineGraphicManager>();
			window._starImages = new Image[MASTERY_STARS];
			window._vfxPerStar = new GameObject[MASTERY_STARS];
			window._winAmountTexts = new TextMeshProUGUI[MASTERY_STARS];
			for (int i = 0; i < MASTERY_STARS; i++)
			{
				GameObject star = Child(go, "Star" + i);
				window._starImages[i] = Child(star, "Image", typeof(Image)).GetComponent<Image>();
				window._starImages[i].gameObject.SetActive(false);
				window._vfxPerStar[i] = Child(star, "Vfx");
				window._vfxPerStar[i].SetActive(false);
				window._winAmountTexts[i] = Tmp(star, "WinAmount");
			}
			window._noWinYetText = Child(go, "NoWinYet");
			window._winRecordTexts = Child(go, "WinRecord");
			window._winRecordText = Tmp(window._winRecordTexts, "Amount");
			window._delayBetweenAnimations = 0.2f;
			window._animTime = 0.3f;
			window._starsSpritePerLevel = new Sprite[MASTERY_LEVELS];
			window._textColorForLevel = new[] { Color.white, Color.white, Color.white };
			window._spriteAssetsPerLevel = new SpriteAsset[MASTERY_LEVELS];
			UiButton(go, "Close");
			return go;
		}
	}
}
