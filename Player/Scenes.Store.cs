// Part of the start: the store's and the rewards' windows that the game opens by their footprint
// names: the post-purchase and reward dialogs (PostPurchaseDialog), the VIP windows (the main
// window with its tier boxes, the VIP pop-up, the subscription rewards, the subscription purchase
// pop-up, the VIP promo reward), the trophy card windows (the collection and the card grant; the
// tutorial and the recycle in Scenes.Cards.cs), the winner bonus reward, the mystery gift, the
// mastery stars (and a lobby tile's) and the piggy bank; the coin store's gem page and watch-to-earn
// panel; and the top bar's coin balance canvas that those dialogs raise. Placeholders holding the
// game's own components and the fields those jobs read.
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
		// A trophy card's most stars, and its rarities.
		const int CARD_STARS = 5;

		static void RegisterStoreWindows(PrefabFootprintConfig footprint)
		{
			footprint.coinStorePostPurchase = Window(PostPurchasePrefab("CoinStorePostPurchase"));
			footprint.rewardDialog = Window(PostPurchasePrefab("RewardDialog"));
			footprint.vipSubscriptionCoinReward = Window(VipSubscriptionRewardPrefab("VipSubscriptionCoinReward", true));
			footprint.vipSubscriptionVipReward = Window(VipSubscriptionRewardPrefab("VipSubscriptionVipReward", false));
			footprint.winnerBonusWindow = Window(WinnerBonusRewardPrefab());
			footprint.mysteryGiftWindow = Window(MysteryGiftPrefab());
			footprint.masteryStarsWindow = Window(MasteryStarsPrefab());
			footprint.vipPromoReward = Window(VipPromoRewardPrefab());
			footprint.vipSubscriptionPurchasePopup = Window(VipSubscriptionPurchasePopupPrefab());
			footprint.vipPopUp = Window(VipPopUpPrefab());
			footprint.vipMain = Window(VipMainPrefab());
			footprint.vipLevelInfoPrefab = Window(VipLevelInfoTemplate());
			CollectableCardPrefab card = CollectableCardTemplate();
			GameObject collection = CollectableCardWindowPrefab(card);
			footprint.collectableCardWindow = Window(collection);
			footprint.trophyCardGrantWindow = Window(TrophyCardGrantPrefab(card));
			footprint.trophyCardTutorial = Window(TrophyCardTutorialPrefab());
			footprint.trophyCardRecycleWindow = Window(TrophyCardRecyclePrefab(card));
			// The grant window loads by name the trophy that the collection holds.
			footprint.trophyCardTrophyPrefab = Window(collection.GetComponent<CollectableCardTrophyWindow>()._trophyPrefab.gameObject);
			footprint.trophyCardExtraSprites = Window(TrophyCardsExtraSpritesPrefab());
			footprint.starChestPrefab = Window(StarChestTemplate());
			// The game loads the piggy bank's window by its name from its downloaded bundle.
			GameObject piggyBank = PiggyBankPrefab();
			Host.RegisterBundleAsset("piggy-bank", piggyBank.name, piggyBank);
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
			dialog._closeButton.GetComponent<Button>().onClick.AddPersistentListener(dialog.CloseButton);
			Button collect = UiButton(go, "Collect");
			collect.onClick.AddPersistentListener(dialog.OnButtonClicked);
			dialog._buttonLabel = Text(collect.gameObject, "Label");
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
			UiButton(go, "Collect").onClick.AddPersistentListener(window.CloseButton);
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
			screen._collectButtonTransform.GetComponent<Button>().onClick.AddPersistentListener(screen.Hide);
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
			window._startCoinsTransform.GetComponent<Button>().onClick.AddPersistentListener(window.CollectButtonPressed);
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
			UiButton(go, "Close").onClick.AddPersistentListener(window.Hide);
			return go;
		}

		/// <summary>
		/// A lobby tile's mastery stars: the stars that its machine's best win has reached, in the
		/// level's sprite.
		/// </summary>
		static MasteryStarsView MasteryStarsTilePrefab()
		{
			GameObject go = Template("MasteryStarsTile", typeof(RectTransform));
			MasteryStarsView view = go.AddComponent<MasteryStarsView>();
			view._isLobbyCardVersion = true;
			// A tap on the stars opens the mastery window.
			view._uiRoot = Child(go, "Root", typeof(Image), typeof(Button));
			view._uiRoot.GetComponent<Button>().onClick.AddPersistentListener(view.OpenMasterStarsWindow);
			view._starImages = new Image[MASTERY_STARS];
			for (int i = 0; i < MASTERY_STARS; i++)
			{
				view._starImages[i] = Child(view._uiRoot, "Star" + i, typeof(Image)).GetComponent<Image>();
			}
			view._starsSpritePerLevel = new Sprite[MASTERY_LEVELS];
			return view;
		}

		/// <summary>
		/// The coin store's gem page beside its coin page, its tabs showing the page the store was
		/// opened for (coins or gems), a package's gems, and the store's watch-to-earn panel: the
		/// rewarded video's button with the coins it pays.
		/// </summary>
		static GameObject CoinStorePages(GameObject go)
		{
			IAPScreenV2 store = go.GetComponent<IAPScreenV2>();
			GameObject gems = Child(go, "GemPackages", typeof(IAPScreenPage));
			gems.GetComponent<IAPScreenPage>()._pageType = IAPScreenPage.PageType.Gems;
			store._gemPackagesRoot = gems.transform;
			Set(store._packagePrefab, "_gemAmountText", Text(store._packagePrefab.gameObject, "Gems"));
			IAPScreenTabs tabs = go.AddComponent<IAPScreenTabs>();
			tabs._pages = new[]
			{
				new IAPScreenTabs.Page { _root = store._coinPackagesRoot.gameObject, _buttonImage = Child(go, "CoinsTab", typeof(Image), typeof(Button)).GetComponent<Image>() },
				new IAPScreenTabs.Page { _root = gems, _buttonImage = Child(go, "GemsTab", typeof(Image), typeof(Button)).GetComponent<Image>() },
			};
			for (int i = 0; i < tabs._pages.Length; i++)
			{
				tabs._pages[i]._buttonImage.GetComponent<Button>().onClick.AddPersistentListener<int>(tabs.ShowTab, i);
			}
			WatchToEarnPanel video = Child(go, "WatchToEarn", typeof(WatchToEarnPanel)).GetComponent<WatchToEarnPanel>();
			Button watch = UiButton(video.gameObject, "Watch");
			watch.onClick.AddPersistentListener(video.WatchToEarnClicked);
			video._watchToEarnRoot = watch.gameObject;
			video._watchToEarnButtonText = Text(watch.gameObject, "Coins");
			return go;
		}

		/// <summary>
		/// The VIP promo's reward: a view for each kind of prize the promo gives (coins, VIP
		/// points) with its amount, the days left and the claim button.
		/// </summary>
		static GameObject VipPromoRewardPrefab()
		{
			GameObject go = Template("VipPromoReward", typeof(RectTransform));
			VipPromoRewardDialog dialog = go.AddComponent<VipPromoRewardDialog>();
			dialog._claimReward = UiButton(go, "Claim");
			dialog._daysLeft = Text(go, "DaysLeft");
			foreach (TreasurePrizeType type in new[] { TreasurePrizeType.CoinVariableAmount, TreasurePrizeType.VIPPoints })
			{
				GameObject root = Child(go, type.ToString());
				dialog._rewards.Add(new VipPromoRewardDialog.Reward
				{
					_type = type, _root = root, _amount = Text(root, "Amount"), _icon = Child(root, "Icon", typeof(Image)).GetComponent<Image>(),
					_projectiles = Child(root, "Projectiles", typeof(Projectiles)).GetComponent<Projectiles>(), _diePrefab = Template(type + "Die").transform
				});
			}
			return go;
		}

		/// <summary>
		/// A VIP tier's subscription offer: its machine, daily coins, monthly VIP points and price,
		/// with a spinner while the purchase runs.
		/// </summary>
		static GameObject VipSubscriptionPurchasePopupPrefab()
		{
			GameObject go = Template("VipSubscriptionPurchasePopup", typeof(RectTransform));
			VipSubscriptionPurchasePopup popup = go.AddComponent<VipSubscriptionPurchasePopup>();
			popup._windowRoot = Child(go, "Window").transform;
			popup._subMachineImage = Child(popup._windowRoot.gameObject, "Machine", typeof(Image)).GetComponent<Image>();
			popup._subTitle = Text(popup._windowRoot.gameObject, "Title");
			popup._machineText = Text(popup._windowRoot.gameObject, "MachineText");
			popup._dailyCointsText = Text(popup._windowRoot.gameObject, "DailyCoins");
			popup._monthlyVipText = Text(popup._windowRoot.gameObject, "MonthlyVip");
			popup._priceText = Text(popup._windowRoot.gameObject, "Price");
			popup._spinner = Child(popup._windowRoot.gameObject, "Spinner");
			popup._spinner.SetActive(false);
			return go;
		}

		/// <summary>
		/// The VIP pop-up: a tier reached (its name, badge and what it unlocks), or the information
		/// of points gained, a Facebook connect or the tier's decay.
		/// </summary>
		static GameObject VipPopUpPrefab()
		{
			GameObject go = Template("VipPopUp", typeof(RectTransform));
			VipPopUpWindow window = go.AddComponent<VipPopUpWindow>();
			GameObject levelUp = Child(go, "LevelUp");
			window._levelUpPanel = new VipPopUpWindow.LevelUpPanel
			{
				_root = levelUp, _title = Text(levelUp, "Title"), _description = Text(levelUp, "Description"), _details = Text(levelUp, "Details"),
				_vipLevelName = Text(levelUp, "VipLevelName"), _unlockedForPanel = Child(levelUp, "UnlockedFor"), _vipImage = Child(levelUp, "Badge", typeof(Image)).GetComponent<Image>()
			};
			window._levelUpPanel._unlockedFor = Text(window._levelUpPanel._unlockedForPanel, "Text");
			GameObject info = Child(go, "Info");
			window._infoPanel = new VipPopUpWindow.InfoPanel
			{
				_root = info, _subText = Text(info, "SubText"), _mainText = Text(info, "MainText"), _mainImage = Child(info, "Image", typeof(Image)).GetComponent<Image>(), _acceptButton = UiButton(info, "Accept")
			};
			window._infoPanel._acceptButton.onClick.AddPersistentListener(window.Hide);
			window._panelMain = Child(go, "Main").GetComponent<RectTransform>();
			window._mainText = Tmp(window._panelMain.gameObject, "MainText");
			window._subText = Tmp(window._panelMain.gameObject, "SubText");
			window._mainImage = Child(window._panelMain.gameObject, "Image", typeof(Image)).GetComponent<Image>();
			window._coins = new[] { Child(go, "Coins") };
			window._box = Child(go, "VipPointsBox");
			window._boxText = Text(window._box, "Text");
			window._glowEffect = Child(go, "Glow");
			window._keyImages = new[] { Child(go, "Key", typeof(Image)).GetComponent<Image>() };
			window._congratsText = Child(go, "Congrats");
			window._youWonText = Child(go, "YouWon");
			window._facebookButton = UiButton(go, "Facebook");
			window._greenButton = UiButton(go, "Green");
			window._greenButtonText = Text(window._greenButton.gameObject, "Label");
			return go;
		}

		/// <summary>
		/// The VIP main window: the player's tier (name, badge, points and the bar to the next tier)
		/// above a row for each tier in a scroll list.
		/// </summary>
		static GameObject VipMainPrefab()
		{
			GameObject go = Template("VipMain", typeof(RectTransform));
			VipMainWindow window = go.AddComponent<VipMainWindow>();
			window._vipLevelName = Text(go, "LevelName");
			window._vipBadge = Child(go, "Badge", typeof(Image)).GetComponent<Image>();
			window._vipCurrentPoints = Text(go, "CurrentPoints");
			window._vipPointsAmount = Text(go, "PointsToNext");
			window._vipPointsPercent = Text(go, "Percent");
			window._progressBarFill = Child(go, "ProgressBar", typeof(Image)).GetComponent<Image>();
			window._vipLevelInfoScrollRect = Child(go, "Levels", typeof(ScrollRect)).GetComponent<ScrollRect>();
			window._vipLevelInfoLayoutGroup = Child(window._vipLevelInfoScrollRect.gameObject, "Rows", typeof(VerticalLayoutGroup)).GetComponent<VerticalLayoutGroup>();
			window._vipLevelInfoScrollRect.content = window._vipLevelInfoLayoutGroup.GetComponent<RectTransform>();
			UiButton(go, "Close").onClick.AddPersistentListener(window.Hide);
			return go;
		}

		/// <summary>
		/// A tier's row in the VIP main window: its crown, name and multipliers, and the current or
		/// next tier's label and background.
		/// </summary>
		static GameObject VipLevelInfoTemplate()
		{
			GameObject go = Template("VipLevelInfo", typeof(RectTransform));
			VipLevelInfoPrefab row = go.AddComponent<VipLevelInfoPrefab>();
			row._crownImage = Child(go, "Crown", typeof(Image)).GetComponent<Image>();
			row._levelNameText = Text(go, "Name");
			row._coinPackageMultiplierText = Text(go, "CoinPackage");
			row._dailyGiftMultiplierText = Text(go, "DailyGift");
			row._vipPointMultiplierText = Text(go, "VipPoints");
			row._xpPointMultiplierText = Text(go, "Xp");
			row._bonusKeysUnlockedText = Text(go, "BonusKeys");
			row._vipSupportText = Text(go, "Support");
			row._currentOrNextVipLevelText = Text(go, "CurrentOrNext");
			row._currentOrNextVipLevelText.gameObject.SetActive(false);
			row._currentVipLevelBackground = Child(go, "CurrentBackground");
			row._currentVipLevelBackground.SetActive(false);
			row._nextVipLevelBackground = Child(go, "NextBackground");
			row._nextVipLevelBackground.SetActive(false);
			return go;
		}

		/// <summary>
		/// The piggy bank: the coins it holds, the VIP points and the price that break it open, its
		/// value, and a spinner while the purchase runs.
		/// </summary>
		static GameObject PiggyBankPrefab()
		{
			GameObject go = Template("PiggyBankWindow - mobius", typeof(RectTransform));
			PiggyBankWindow window = go.AddComponent<PiggyBankWindow>();
			window._coinText = Text(go, "Coins");
			window._vipPointsText = Text(go, "VipPoints");
			Button breakOpen = UiButton(go, "Break");
			breakOpen.onClick.AddPersistentListener(window.PurchaseToBreakPiggyBank);
			window._breakOpenForSkuText = Text(breakOpen.gameObject, "Label");
			window._valueRoot = Child(go, "Value");
			window._valueText = Text(window._valueRoot, "Text");
			window._piggyImage = Child(go, "Piggy", typeof(Image)).transform;
			window._coinParticleSystem = Child(window._piggyImage.gameObject, "Coins", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			window._waitTimeForIdleAnim = 5f;
			window._piggyAnimTime = 0.5f;
			window._piggyShakeStrength = 10f;
			window._piggyShakeElasticity = 0.5f;
			window._piggyShakeVibrato = 10;
			window._purchaseSpinner = Child(go, "Spinner");
			window._purchaseSpinner.SetActive(false);
			return go;
		}

		/// <summary>
		/// A trophy card: its name, stars and count, its art (loaded when shown) and its new tag.
		/// </summary>
		static CollectableCardPrefab CollectableCardTemplate()
		{
			return CardParts(Template("CollectableCard", typeof(RectTransform), typeof(CanvasGroup)));
		}

		static CollectableCardPrefab CardParts(GameObject go)
		{
			CollectableCardPrefab card = go.AddComponent<CollectableCardPrefab>();
			card._t = go.transform;
			card._canvasGroup = go.GetComponent<CanvasGroup>();
			card._countRoot = Child(go, "Count");
			card._countText = Text(card._countRoot, "Text");
			card._nameBg = Child(go, "NameBackground", typeof(Image)).GetComponent<Image>();
			card._nameText = Text(card._nameBg.gameObject, "Name");
			card._bgImages = new[] { Child(go, "Background", typeof(Image)).GetComponent<Image>() };
			card._stars = new Image[CARD_STARS];
			for (int i = 0; i < CARD_STARS; i++)
			{
				card._stars[i] = Child(go, "Star" + i, typeof(Image)).GetComponent<Image>();
			}
			card._cardImage = Child(go, "Art", typeof(RawImage)).GetComponent<RawImage>();
			card._cardLoadingSpinner = Child(go, "Spinner");
			card._inactiveCardImage = Child(go, "Inactive");
			card._glares = new[] { Child(go, "Glare") };
			card._newTag = Child(go, "New");
			card._backgroundSprites = new Sprite[CARD_STARS];
			card._nameBackgroundInactiveSprites = new Sprite[CARD_STARS];
			card._starSprites = new Sprite[CARD_STARS];
			card._animator = go.AddComponent<Animator>();
			return card;
		}

		static TrophyPrefab TrophyTemplate()
		{
			GameObject go = Template("Trophy", typeof(RectTransform));
			TrophyPrefab trophy = go.AddComponent<TrophyPrefab>();
			trophy._buttonRoot = Child(go, "ButtonRoot");
			trophy._button = UiButton(trophy._buttonRoot, "Button");
			trophy._button.onClick.AddPersistentListener(trophy.TrophyClicked);
			trophy._trophyImage = Child(go, "Art", typeof(RawImage)).GetComponent<RawImage>();
			trophy._loadingSpinner = Child(go, "Spinner");
			trophy._completedObjects = new[] { Child(go, "Completed") };
			trophy._incompletedObjects = new[] { Child(go, "Incomplete") };
			trophy._countRoot = Child(go, "Count", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			// Where the count sits on the trophy, which the grant window's count follows.
			trophy._countPosition = Child(go, "CountPosition").transform;
			trophy._completedCountText = Text(trophy._countRoot.gameObject, "Completed");
			trophy._incompletedCountText = Text(trophy._countRoot.gameObject, "Incomplete");
			trophy._vfxRoot = Child(go, "VfxRoot").transform;
			trophy._vfx = Child(go, "Vfx").transform;
			trophy._nameRoot = Child(go, "Name");
			trophy._nameText = Text(trophy._nameRoot, "Text");
			trophy._countRootScale = 1f;
			trophy._countRootAnimTime = 0.3f;
			return trophy;
		}

		/// <summary>
		/// The trophy card collection: the season's trophies and prize, a trophy's needed cards and
		/// reward, and the star chest's progress; its buttons (Scenes.Cards.cs).
		/// </summary>
		static GameObject CollectableCardWindowPrefab(CollectableCardPrefab card)
		{
			GameObject go = Template("CollectableCardWindow", typeof(RectTransform));
			CollectableCardTrophyWindow window = go.AddComponent<CollectableCardTrophyWindow>();
			window._trophyPrefab = TrophyTemplate();
			window._cardPrefab = card;
			window._bgVfx = Template("CardsBackgroundVfx").transform;
			window._bgVfxRoot = Child(go, "BackgroundVfx").transform;
			window._allTrophiesRoot = Child(go, "AllTrophies");
			window._starCount = Text(window._allTrophiesRoot, "Stars");
			window._scrollRect = Child(window._allTrophiesRoot, "Scroll").GetComponent<RectTransform>();
			window._trophiesRoot = Child(window._scrollRect.gameObject, "Trophies").transform;
			window._seasonPrizeText = Text(window._allTrophiesRoot, "SeasonPrize");
			window._timerRoot = Child(window._allTrophiesRoot, "Timer");
			window._seasonTimerText = Text(window._timerRoot, "Text");
			window._trophiesPanel = Child(go, "Trophy");
			window._displayedTrophyRoot = Child(window._trophiesPanel, "Displayed").transform;
			window._cardsNeededRoot = Child(window._trophiesPanel, "CardsNeeded").transform;
			window._trophyIncompleteRoot = Child(window._trophiesPanel, "Incomplete");
			window._trophyRewardText = Text(window._trophyIncompleteRoot, "Reward");
			window._trophyNameText = Text(window._trophiesPanel, "Name");
			window._trophyCompleteRoot = Child(window._trophiesPanel, "Complete");
			window._leftArrow = Child(window._trophiesPanel, "Left");
			window._rightArrow = Child(window._trophiesPanel, "Right");
			window._swipeListener = window._trophiesPanel.AddComponent<SwipeListener>();
			window._starChestRoot = Child(go, "StarChest");
			GameObject bar = Child(window._starChestRoot, "ProgressBar");
			window._progressBar = ProgressBar(bar);
			window._progressBarText = Text(bar, "Text");
			window._starChestPageDisabledObjects = new GameObject[0];
			CollectionButtons(go, window);
			return go;
		}

		static ProgressBarControl ProgressBar(GameObject go)
		{
			ProgressBarControl bar = go.AddComponent<ProgressBarControl>();
			bar._track = go.GetComponent<RectTransform>();
			bar._fillBar = Child(go, "Fill", typeof(Image)).GetComponent<RectTransform>();
			return bar;
		}

		// The host's part: the trophy panel's animation has no clip here, so this plays its clip's
		// events (TrophyAnimationEvents) each time the panel shows a trophy (its name set): the
		// trophy's count comes in, its prize counts up, and the animation ends, which lets the
		// window go on.
		class TrophyPanelAnimation : MonoBehaviour
		{
			public TrophyAnimationEvents _events;
			string _shown;

			void Update()
			{
				string trophy = _events._window._trophyName.text;
				if (trophy != _shown)
				{
					_shown = trophy;
					StartCoroutine(Play());
				}
			}

			System.Collections.IEnumerator Play()
			{
				_events.ShowTrophyAnimations();
				yield return new WaitForSeconds(0.3f);
				_events.ShowCountUp();
				yield return new WaitForSeconds(_events._window._creditsAnimTime);
				_events.AnimationFinished();
			}
		}

		/// <summary>
		/// The cards granted (after a spin, a level-up, a purchase or a star chest) shown one by
		/// one, then a trophy or the season they complete with its prize.
		/// </summary>
		static GameObject TrophyCardGrantPrefab(CollectableCardPrefab card)
		{
			GameObject go = Template("TrophyCardGrant", typeof(RectTransform));
			TrophyCardGrantWindow window = go.AddComponent<TrophyCardGrantWindow>();
			window._cardPrefab = card;
			window._bgVfx = Template("CardGrantBackgroundVfx").transform;
			window._bgVfxRoot = Child(go, "BackgroundVfx").transform;
			window._explodeVfx = Child(go, "Explode", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			window._congratsRoot = Child(go, "Congrats").transform;
			window._congratsText = Child(window._congratsRoot.gameObject, "Text");
			window._congratsCanvasGroup = window._congratsRoot.gameObject.AddComponent<CanvasGroup>();
			window._cardPanel = Child(go, "Cards");
			window._cardsRoot = Child(window._cardPanel, "Root").GetComponent<RectTransform>();
			window._cardGetText = Text(window._cardPanel, "CardGet");
			window._buttonsCanvasGroup = Child(window._cardPanel, "Buttons", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._cardShowCaseButton = UiButton(window._buttonsCanvasGroup.gameObject, "ShowCase").gameObject;
			window._cardShowCaseButton.GetComponent<Button>().onClick.AddPersistentListener(window.ShowCardWindow);
			window._cardPack = Child(window._cardPanel, "CardPack", typeof(Image)).GetComponent<Image>();
			window._tapText = Child(window._cardPanel, "Tap");
			window._howToWinText = Text(window._cardPanel, "HowToWin");
			window._starChestRoot = Child(window._cardPanel, "StarChest").transform;
			window._screenButton = UiButton(go, "Screen").gameObject;
			window._screenButton.GetComponent<Button>().onClick.AddPersistentListener(window.ScreenClicked);
			window._continueText = Child(go, "Continue");
			window._progressBarCanvasGroup = Child(window._cardPanel, "ProgressBar", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._progressBar = ProgressBar(window._progressBarCanvasGroup.gameObject);
			window._progressBarText = Text(window._progressBarCanvasGroup.gameObject, "Text");
			window._starChestCoins = Balance(window._cardPanel, "StarChestCoins", CreditBalance.CreditBalanceType.Other);
			window._starChestCoinsCanvasGroup = window._starChestCoins.gameObject.AddComponent<CanvasGroup>();
			window._trophyPanel = Child(go, "Trophy");
			window._trophyRoot = Child(window._trophyPanel, "Root").transform;
			window._trophyName = Text(window._trophyPanel, "Name");
			window._prizeAmount = Balance(window._trophyPanel, "Prize", CreditBalance.CreditBalanceType.Other);
			window._trophyShowCaseButton = UiButton(window._trophyPanel, "ShowCase").gameObject;
			window._trophyShowCaseButton.GetComponent<Button>().onClick.AddPersistentListener(window.ShowCardWindow);
			window._trophyAnimator = window._trophyPanel.AddComponent<Animator>();
			TrophyPanelAnimation animation = window._trophyPanel.AddComponent<TrophyPanelAnimation>();
			animation._events = window._trophyPanel.AddComponent<TrophyAnimationEvents>();
			animation._events._window = window;
			window._follower = Child(window._trophyPanel, "Follower", typeof(FollowPosition)).GetComponent<FollowPosition>();
			window._completeBackground = Child(window._trophyPanel, "CompleteBackground", typeof(Image)).GetComponent<Image>();
			window._seasonPanel = Child(go, "Season");
			window._trophiesRoot = Child(window._seasonPanel, "Trophies").transform;
			window._megaPrizeAmount = Balance(window._seasonPanel, "MegaPrize", CreditBalance.CreditBalanceType.Other);
			window._completeText = Child(window._seasonPanel, "Complete");
			window._logoImage = Child(window._seasonPanel, "Logo", typeof(Image)).GetComponent<Image>();
			window._checkmarkImage = Child(window._seasonPanel, "Checkmark", typeof(Image)).GetComponent<Image>();
			window._prizeRoot = Child(window._seasonPanel, "Prize", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._buttons = Child(window._seasonPanel, "Buttons", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._confettiVfx = Child(window._seasonPanel, "Confetti");
			window._lowerBackground = Child(go, "LowerBackground", typeof(Image)).GetComponent<Image>();
			window._cardPanel.SetActive(false);
			window._trophyPanel.SetActive(false);
			window._seasonPanel.SetActive(false);
			// The tap and continue prompts and the star chest show as the window asks for them.
			window._tapText.SetActive(false);
			window._continueText.SetActive(false);
			window._starChestRoot.gameObject.SetActive(false);
			window._congratsTextAnim = 0.3f;
			window._congratsTextHold = 1f;
			window._cardSpacingX = 220f;
			window._cardWidth = 200f;
			window._cardShowTime = 0.3f;
			window._vfxDelay = 0.1f;
			window._cardHoldTime = 1f;
			window._cardShiftTime = 0.3f;
			window._creditsAnimTime = 1f;
			window._logoShowTime = 0.3f;
			window._logoHoldTime = 1f;
			window._checkMarkShowTime = 0.3f;
			window._checkMarkHoldTime = 1f;
			window._trophySpacing = 220f;
			window._firstTrophyShowTime = 0.3f;
			window._trophyShiftTime = 0.3f;
			window._trophyHoldTime = 1f;
			window._lastTrophyHideTime = 0.3f;
			window._prizeShowTime = 0.3f;
			window._countUpTime = 1f;
			window._cardGetTexts = new[] { "You got %NUM% cards!" };
			window._cardRevealSound = BlankSound("CardReveal");
			window._trophyGetSound = BlankSound("TrophyGet");
			window._countUpSound = BlankSound("CountUp");
			return go;
		}
	}
}
