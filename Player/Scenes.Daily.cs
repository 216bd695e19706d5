// Part of the start: the lobby's daily gift and hourly bonus buttons, on the bottom bar as its
// prefab holds them (DailyHourlyGiftController driving a DailyGiftController with its loading, on,
// off and locked states, and the hourly Bonus), and the daily wheel window's prefab
// (DailyWheelWindow with its BonusWheel and the wheel's slice), which the lobby's daily button opens
// in a game whose footprint names it as its daily bonus, and the hourly bonus's pinata window
// (HourlyBonusPinataWindow with its pinata and its upgrade rows, under the name Bonus loads it by
// when the footprint names no hourly bonus window), and the daily bonus dialog (DailyBonusDialog,
// the footprint's dailyBonus), which the daily gift opens. Placeholders holding the game's own
// components and the fields those jobs read.
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Spine.Unity;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The daily wheel's prefab name, for a footprint's dailyBonus.
		public const string DAILY_WHEEL = "DailyWheel";

		// The name Bonus.ButtonClicked_On loads the pinata window by.
		const string PINATA_WINDOW = "Hourly Bonus Pinata Window";

		// The wheel's slices: its prefab is drawn for eight prizes.
		const int DAILY_WHEEL_SLICES = 8;

		/// <summary>
		/// The daily gift button, which opens the daily bonus dialog: one root for each of its
		/// states, the gift and its streak multiplier on the on and off states, and the coin source.
		/// </summary>
		static void DailyGiftButton(GameObject bar)
		{
			GameObject go = Child(bar, "DailyGift");
			DailyGiftController gift = go.AddComponent<DailyGiftController>();
			DailyHourlyGiftController daily = go.AddComponent<DailyHourlyGiftController>();
			Set(daily, "_dailyGiftController", gift);
			Set(gift, "_coinSource", Child(go, "CoinSource"));
			// This game's gift opens the daily bonus dialog (the footprint's dailyBonus).
			Set(gift, "_useDailyBonusWindow", true);
			Button on = UiButton(go, "On");
			Set(gift, "_onButton", on);
			on.onClick.AddPersistentListener(gift.ButtonClicked_On);
			Set(gift, "_onGiftAndMultiplier", GiftAndMultiplier(on.gameObject));
			Set(gift, "_onText", Text(on.gameObject, "Text"));
			Button off = UiButton(go, "Off");
			off.gameObject.AddComponent<CanvasGroup>();
			Set(gift, "_offButton", off);
			off.onClick.AddPersistentListener(gift.ButtonClicked_Off);
			gift._offGiftCg = off.GetComponent<CanvasGroup>();
			Set(gift, "_offGiftAndMultiplier", GiftAndMultiplier(off.gameObject));
			gift._offText = Text(off.gameObject, "Text");
			GameObject locked = Child(go, "Locked");
			Set(gift, "_lockedButton", locked);
			Set(gift, "_lockedText", Text(locked, "Text"));
			GameObject loading = Child(go, "Loading");
			Set(gift, "_loadingButton", loading);
			Set(gift, "_loadingText", Text(loading, "Text"));
			Set(daily, "_bonus", HourlyBonus(go));
		}

		/// <summary>
		/// The hourly bonus beside the daily gift, under the same controller: its on, additional
		/// on and off buttons, the amount and timer texts, the locked state with its lock, the
		/// tooltip's place and the coin source.
		/// </summary>
		static Bonus HourlyBonus(GameObject parent)
		{
			GameObject go = Child(parent, "HourlyBonus");
			Bonus bonus = go.AddComponent<Bonus>();
			bonus._displayButton = UiButton(go, "On");
			bonus._additionalOnButton = UiButton(go, "AdditionalOn");
			bonus._offButton = UiButton(go, "Off");
			bonus._displayTextBox = Text(go, "Display");
			bonus._timerTextBox = Text(go, "Timer");
			bonus._coinSource = Child(go, "CoinSource");
			bonus._lockedRoot = Child(go, "Locked");
			bonus._lockedText = Text(bonus._lockedRoot, "Text");
			Set(bonus, "_lockIcon", Child(bonus._lockedRoot, "Lock").transform);
			Set(bonus, "_tooltipParent", Child(go, "Tooltip").transform);
			bonus._displayButton.onClick.AddPersistentListener(bonus.ButtonClicked_On);
			bonus._additionalOnButton.onClick.AddPersistentListener(bonus.ButtonClicked_On);
			bonus._offButton.onClick.AddPersistentListener(bonus.ButtonClicked_Off);
			// The Facebook connect prompt, hidden until the bonus shows it.
			Button facebook = UiButton(go, "FacebookConnect");
			facebook.onClick.AddPersistentListener(bonus.ClickedFacebookButton);
			bonus._fbConnectObject = facebook.gameObject;
			bonus._fbConnectObject.SetActive(false);
			return bonus;
		}

		/// <summary>
		/// A sound a window plays unchecked: a blank tenth of a second.
		/// </summary>
		static FCSoundClip BlankSound(string name)
		{
			return new FCSoundClip { _audioClip = AudioClip.Create(name, 4410, 1, 44100, false) };
		}

		static DailyGiftAndMultiplier GiftAndMultiplier(GameObject parent)
		{
			GameObject go = Child(parent, "Gift", typeof(CanvasGroup));
			DailyGiftAndMultiplier gift = go.AddComponent<DailyGiftAndMultiplier>();
			gift._cg = go.GetComponent<CanvasGroup>();
			gift._gift = Child(go, "Image", typeof(Image)).GetComponent<Image>();
			gift._giftRt = gift._gift.GetComponent<RectTransform>();
			gift._multiplier = Text(go, "Multiplier");
			gift._multiplierRt = gift._multiplier.GetComponent<RectTransform>();
			return gift;
		}

		/// <summary>
		/// The daily wheel window: the wheel (its camera slides it in, its spin root turns, its
		/// spin button slides up), the return and VIP multiplier texts shown before the spin.
		/// </summary>
		static void RegisterDailyWheel()
		{
			GameObject go = Template(DAILY_WHEEL, typeof(RectTransform));
			DailyWheelWindow window = go.AddComponent<DailyWheelWindow>();
			window._inputCamera = Child(go, "InputCamera", typeof(Camera)).GetComponent<Camera>();
			window._black = UiButton(go, "Black");
			window._black.onClick.AddPersistentListener(window.GUIBlackOnClick);
			window._multiplierArea = Child(go, "MultiplierArea").transform;
			window._multiplierTexts = Child(go, "MultiplierTexts", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			GameObject texts = window._multiplierTexts.gameObject;
			window._multiplierValueText = Child(texts, "Value", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			window._multiplierNameText = Child(texts, "Name", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			window._multiplierValueGreyText = Child(texts, "ValueGrey", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			window._multiplierNameGreyText = Child(texts, "NameGrey", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
			window._xImage = Child(go, "X", typeof(Image)).GetComponent<Image>();
			window._vfx = Child(go, "Vfx").transform;
			window._multiplierArea.gameObject.SetActive(false);
			window._multiplierTexts.gameObject.SetActive(false);
			window._xImage.gameObject.SetActive(false);

			GameObject wheelGo = Child(go, "Wheel");
			BonusWheel wheel = wheelGo.AddComponent<BonusWheel>();
			window._wheel = wheel;
			wheel._cameraTransform = Child(wheelGo, "Camera", typeof(Camera)).transform;
			wheel._offscreenY = -1000f;
			wheel._showTime = 0.5f;
			wheel._spinRoot = Child(wheelGo, "SpinRoot", typeof(Rigidbody2D)).GetComponent<Rigidbody2D>();
			Button spin = UiButton(wheelGo, "Spin");
			spin.onClick.AddPersistentListener(wheel.Spin, spin);
			wheel._spinButton = spin.GetComponent<RectTransform>();
			wheel._spinButton.localPosition = new Vector3(0f, -300f, 0f);
			wheel._spinButtonY = 0f;
			// The window shows the spin button once its multipliers have been shown.
			wheel._showSpinButtonImmediately = false;
			wheel._preSpinVFX = Child(wheelGo, "PreSpinVfx");
			wheel._duringSpinVFX = Child(wheelGo, "DuringSpinVfx");
			wheel._postSpinVFX = Child(wheelGo, "PostSpinVfx");
			// The slices on each side of the pointer whose values count up: the visible arc.
			wheel._lastVisibleSliceCounterClockwise = 2;
			wheel._lastVisibleSliceClockwise = DAILY_WHEEL_SLICES - 2;
			wheel._spinSpeed = 720f;
			wheel._spinUp = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			wheel._spinDown = new[] { new AnimationCurve(new Keyframe(0f, 1f, -1f, -1f), new Keyframe(1f, 0f, -1f, -1f)) };
			wheel._stopOffsetMin = 2;
			wheel._stopOffsetMax = 4;
			wheel._spinHoldTime = 1f;
			wheel._slicePrefab = WheelSlicePrefab();
			Register(go);
		}

		static BonusWheelSlice WheelSlicePrefab()
		{
			GameObject go = Template("DailyWheelSlice", typeof(RectTransform));
			BonusWheelSlice slice = go.AddComponent<BonusWheelSlice>();
			slice._t = go.transform;
			slice._background = Child(go, "Background", typeof(Image)).GetComponent<Image>();
			slice._amountTextNormal = Text(go, "Amount");
			slice._amountTextGold = Text(go, "AmountGold");
			slice._jackpotRoot = Child(go, "Jackpot");
			slice._vfx = Child(go, "Vfx", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
			slice._vfx.gameObject.SetActive(false);
			slice._normalLandVFX = Child(go, "LandVfx");
			slice._jackpotVFX = Child(go, "JackpotVfx");
			return slice;
		}

		/// <summary>
		/// The hourly bonus's pinata window: the pinata it drops in (tapped until it breaks), the
		/// coin and gem balances, the win banner, the countdown to the next bonus with its gem
		/// reset, the close button, the tools and the upgrades, and the admin's buttons (reset,
		/// show the debug panel, add a point) and the sliders its Awake reads, each writing its text.
		/// </summary>
		static void RegisterPinataWindow()
		{
			GameObject go = Template(PINATA_WINDOW, typeof(RectTransform));
			HourlyBonusPinataWindow window = go.AddComponent<HourlyBonusPinataWindow>();
			window._pinataTimeToBreak = 10f;
			window._pinataTapDuration = 30f;
			window._tapsNeededMaxMultiplier = 1f;
			window._timeReductionMax = 0.3f;
			window._pinataOffScreenYPos = -1000f;
			window._coinTextPositionRangeX = new FloatRange { _min = -200f, _max = 200f };
			window._coinTextPositionRangeY = new FloatRange { _min = -100f, _max = 100f };
			window._pinataRoot = Child(go, "Pinatas").transform;
			window._pinataPrefabs = new[] { PinataPrefab() };
			window._epicExplosion = Child(go, "EpicExplosion", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
			window._epicExplosionAnimName = "explode";
			window._textRoot = Child(go, "Texts").transform;
			window._floatingTextEpicBreakPrefab = Template("PinataEpicText", typeof(RectTransform), typeof(TextMeshProUGUI), typeof(TextBoxProxy)).transform;
			window._currencyExplosions = new[] { Child(go, "CoinExplosion", typeof(ParticleSystem)).GetComponent<ParticleSystem>() };
			window._currencyExplosions[0].gameObject.SetActive(false);
			window._confettiVfx = Child(go, "Confetti").transform;
			window._confettiVfx.gameObject.SetActive(false);
			window._hitText = Child(go, "Hit", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._creditBalanceGroup = Child(go, "Balances").GetComponent<RectTransform>();
			window._coinsBalance = Balance(window._creditBalanceGroup.gameObject, "Coins", CreditBalance.CreditBalanceType.Other);
			window._gemsBalance = Balance(window._creditBalanceGroup.gameObject, "Gems", CreditBalance.CreditBalanceType.Other);
			window._winBannerGroup = Child(go, "WinBanner", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._winBannerBalance = Balance(window._winBannerGroup.gameObject, "Win", CreditBalance.CreditBalanceType.Other);
			window._winBannerGroup.gameObject.SetActive(false);
			window._bonusCountdownGroup = Child(go, "Countdown", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._resetGemAmount = Text(window._bonusCountdownGroup.gameObject, "Gems");
			UiButton(window._bonusCountdownGroup.gameObject, "Reset").onClick.AddPersistentListener(window.CompleteTimerForGems);
			window._bonusCountdownGroup.gameObject.SetActive(false);
			window._closeButtonGroup = Child(go, "Close", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			window._closeButton = UiButton(window._closeButtonGroup.gameObject, "Button");
			window._closeButton.onClick.AddPersistentListener(window.CloseButton);
			window._sfxBreak = BlankSound("PinataBreak");
			window._sfxFanfare = BlankSound("PinataFanfare");
			// Offered once the round is over.
			window._closeButton.interactable = false;
			PinataTools(go, window);
			PinataUpgrades(go, window);
			window._debugRoot = Child(go, "Debug");
			window._debugRoot.SetActive(false);
			window._debugResetButton = UiButton(go, "DebugReset").gameObject;
			window._debugResetButton.GetComponent<Button>().onClick.AddPersistentListener(window.DebugResetTimer);
			window._debugToggleButton = UiButton(go, "DebugToggle").gameObject;
			window._debugToggleButton.GetComponent<Button>().onClick.AddPersistentListener(window.ToggleDebugButtons);
			UiButton(window._debugRoot, "AddPoints").onClick.AddPersistentListener(window.DebugAddPoints);
			// Each slider's range holds the value its Awake sets; a change writes its text.
			window._timeToBreakSlider = PinataSlider(window._debugRoot, "TimeToBreak", 30f, window.OnBreakTimeSliderChange, out window._timeToBreakText);
			window._bonusTimeSlider = PinataSlider(window._debugRoot, "BonusTime", 120f, window.OnBonusTimeSliderChange, out window._bonusTimeText);
			window._tapsNeedMultiplierSlider = PinataSlider(window._debugRoot, "TapsNeedMultiplier", 5f, window.OnTapsNeededMultiplierChange, out window._tapsNeedMultiplierText);
			window._tapsNeedOverSlider = PinataSlider(window._debugRoot, "TapsNeedOver", 100f, window.OnTapsNeededOverChange, out window._tapsNeedOverText);
			window._timeReductionSlider = PinataSlider(window._debugRoot, "TimeReduction", 5f, window.OnTimeReductionAmountChange, out window._timeReductionText);
			window._maxTimeReductionSlider = PinataSlider(window._debugRoot, "MaxTimeReduction", 100f, window.OnTimeReductionMaxAmountChange, out window._maxTimeReductionText);
			Register(go);
		}

		/// <summary>
		/// An admin slider of the pinata window, its change handler and the text that it writes.
		/// </summary>
		static Slider PinataSlider(GameObject parent, string name, float max, UnityEngine.Events.UnityAction<float> onChange, out UnityEngine.UI.Text text)
		{
			Slider slider = Child(parent, name, typeof(Slider)).GetComponent<Slider>();
			slider.maxValue = max;
			slider.onValueChanged.AddPersistentListener(onChange);
			text = Child(slider.gameObject, "Text", typeof(UnityEngine.UI.Text)).GetComponent<UnityEngine.UI.Text>();
			return slider;
		}

		/// <summary>
		/// The pinata window's tools: the glove (unlocked by a Facebook login, which its press asks
		/// for), the bat (unlocked by a purchase or the Gold Pass) with its unlock text, their
		/// unlocked states, and the Facebook button.
		/// </summary>
		static void PinataTools(GameObject go, HourlyBonusPinataWindow window)
		{
			window._unlockGlove = UiButton(go, "Glove").gameObject;
			window._unlockGlove.GetComponent<Button>().onClick.AddPersistentListener(window.GloveButtonPressed);
			window._unlockGloveActive = UiButton(go, "GloveActive").gameObject;
			window._unlockGloveActive.GetComponent<Button>().onClick.AddPersistentListener(window.GloveButtonPressed);
			window._unlockGloveActive.SetActive(false);
			window._unlockBat = UiButton(go, "Bat").gameObject;
			window._unlockBat.GetComponent<Button>().onClick.AddPersistentListener(window.BatButtonPressed);
			window._batUnlockText = Text(window._unlockBat, "Unlock");
			window._unlockBatActive = UiButton(go, "BatActive").gameObject;
			window._unlockBatActive.GetComponent<Button>().onClick.AddPersistentListener(window.BatButtonPressed);
			window._unlockBatActive.SetActive(false);
			UiButton(go, "Facebook").onClick.AddPersistentListener(window.FacebookButtonPressed);
		}

		/// <summary>
		/// The pinata window's upgrades: the button that opens them, with the player's upgrade
		/// points and the progress to the next; the upgrade window (a row for each unlocked pinata,
		/// its points total and its close button) and the effects of a new upgrade point.
		/// </summary>
		static void PinataUpgrades(GameObject go, HourlyBonusPinataWindow window)
		{
			Button open = UiButton(go, "Upgrades");
			open.onClick.AddPersistentListener(window.ShowPinataUpgradeWindow);
			window._upgradesTotal = Text(open.gameObject, "Total");
			window._pointsToNextUpgrade = Text(open.gameObject, "ToNext");
			window._pointsToNextUpgradeProgressBar = ProgressBar(Child(open.gameObject, "Progress"));
			window._upgradeImage = Child(open.gameObject, "Image").transform;
			window._upgradeImageBottom = Child(open.gameObject, "ImageBottom").transform;
			window._upgradeVFXPrefab = Template("PinataUpgradeVfx", typeof(RectTransform)).transform;
			window._upgradeProjectilePrefab = Template("PinataUpgradeProjectile", typeof(RectTransform)).transform;
			window._upgradeVFXButtonPrefab = Template("PinataUpgradeButtonVfx", typeof(RectTransform)).transform;
			window._upgradeRoot = Child(go, "UpgradeWindow");
			window._upgradeRoot.SetActive(false);
			window._mainPanel = Child(window._upgradeRoot, "Panel").GetComponent<RectTransform>();
			window._pinatasRoot = Child(window._mainPanel.gameObject, "Pinatas").GetComponent<RectTransform>();
			window._pinataRootMinWidth = 800f;
			window._pinataPrefabMinWidth = 200f;
			window._upgradeTotalText = Text(window._mainPanel.gameObject, "Total");
			UiButton(window._mainPanel.gameObject, "Close").onClick.AddPersistentListener(window.CloseUpgradeWindow);

			GameObject row = Template("PinataUpgrade", typeof(RectTransform));
			PinataUpgradePrefab upgrade = row.AddComponent<PinataUpgradePrefab>();
			upgrade._pinataImage = Child(row, "Image", typeof(Image)).GetComponent<Image>();
			upgrade._levelText = Text(row, "Level");
			upgrade._progressText = Text(row, "Progress");
			upgrade._coinMaxText = Text(row, "CoinMax");
			upgrade._levelUpProgress = ProgressBar(Child(row, "ProgressBar"));
			upgrade._upgradeButton = UiButton(row, "Upgrade");
			upgrade._upgradeButton.onClick.AddPersistentListener(upgrade.AddPoint);
			window._pinataUpgradePrefab = row.transform;
			// The rows show each pinata's picture: one for each pinata the window drops in.
			PrefabFootprintConfig footprint = Resources.Load<GameObject>("game-settings").GetComponent<GameSettings>()._asset._footprint._value;
			footprint._pinataSprites = new Sprite[window._pinataPrefabs.Length];
			for (int i = 0; i < footprint._pinataSprites.Length; i++)
			{
				footprint._pinataSprites[i] = Resources.Load<Sprite>("Pinata" + i);
			}
			// Paired with the pictures.
			footprint._pinataNames = System.Array.ConvertAll(footprint._pinataSprites, sprite => "Pinata");
		}

		/// <summary>
		/// A pinata: its skeleton with a tap and a break animation, tapped through its button.
		/// </summary>
		static Transform PinataPrefab()
		{
			GameObject go = Template("Pinata", typeof(RectTransform), typeof(Image), typeof(Button));
			HourlyBonusPinata pinata = go.AddComponent<HourlyBonusPinata>();
			pinata._pinata = Child(go, "Skeleton", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
			pinata._tapEffects = new Transform[0];
			pinata._explosionEffects = new Transform[0];
			pinata._tapAnims = new[] { "tap" };
			pinata._breakAnim = "break";
			pinata._breakAnimEpic = "break_epic";
			go.GetComponent<Button>().onClick.AddPersistentListener(pinata.OnTap);
			return go.transform;
		}

		/// <summary>
		/// The daily bonus dialog, the generation's daily bonus: the gift with its base coins, the
		/// streak's multiplier and their total, the week's streak bar (a day for each multiplier),
		/// the gift's skeletons closing over the coins, and the copy of the bar's gift that flies
		/// back to it, and its sounds. Its timings are left at nought and its curves straight.
		/// </summary>
		static void RegisterDailyBonusDialog(PrefabFootprintConfig footprint)
		{
			GameObject go = Template("DailyBonusDialog", typeof(RectTransform), typeof(Canvas));
			DailyBonusDialog dialog = go.AddComponent<DailyBonusDialog>();
			AnimationCurve straight = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
			dialog._scaleUpOutOfBoxCurve = straight;
			dialog._coinsHittingBankScaleCurve = straight;
			dialog._progressionScaleUpCurve = straight;
			dialog._progressionCompleteDayScaleUpCurve = straight;
			dialog._progressionNextDayScaleUpCurve = straight;
			dialog._progressionMultiplierMoveToGiftScaleUpCurve = straight;
			dialog._progressionGiftMoveEase = straight;
			dialog._progressionGiftMoveFinalScaleCurve = straight;
			dialog._title = Child(go, "Title", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			dialog._coinBank = Text(go, "Bank");
			dialog._giftBox = Child(go, "Gift");
			dialog._giftBoxFallEndPos = Child(dialog._giftBox, "FallEnd").GetComponent<RectTransform>();
			dialog._giftBoxBaseCoinsHolder = Child(dialog._giftBox, "BaseCoins").GetComponent<RectTransform>();
			dialog._giftBoxBaseCoins = Text(dialog._giftBoxBaseCoinsHolder.gameObject, "Text");
			dialog._giftBoxMultiplySymbol = Text(dialog._giftBox, "Times");
			dialog._giftBoxMultiplier = Text(dialog._giftBox, "Multiplier");
			dialog._giftBoxEqualsSymbol = Text(dialog._giftBox, "Equals");
			dialog._giftBoxTotalCoinsCg = Child(dialog._giftBox, "Total", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
			dialog._giftBoxTotalCoins = Text(dialog._giftBoxTotalCoinsCg.gameObject, "Text");
			dialog._multiplierInGiftBox = Text(dialog._giftBox, "MultiplierInGift");
			dialog._giftBack = Child(dialog._giftBox, "Back", typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
			dialog._giftFront = Child(dialog._giftBox, "Front", typeof(MeshRenderer), typeof(SkeletonAnimation)).GetComponent<SkeletonAnimation>();
			dialog._coinExplosionSource = Child(dialog._giftBox, "CoinSource").transform;
			dialog._coinExplosionTarget = Child(dialog._giftBox, "CoinTarget").transform;
			dialog._dayProgression = Child(go, "Days", typeof(CanvasGroup), typeof(HorizontalLayoutGroup)).GetComponent<CanvasGroup>();
			dialog._progressionDays = new DailyBonusProgressionDay[DailyBonusDialog._dayToMultplier.Length];
			for (int i = 0; i < dialog._progressionDays.Length; i++)
			{
				GameObject dayGo = Child(dialog._dayProgression.gameObject, "Day" + (i + 1));
				DailyBonusProgressionDay day = dialog._progressionDays[i] = dayGo.AddComponent<DailyBonusProgressionDay>();
				day._circleCompleteImg = Child(dayGo, "Complete", typeof(Image)).GetComponent<Image>();
				day._circleComplete = day._circleCompleteImg.GetComponent<RectTransform>();
				day._circleIncompleteImg = Child(dayGo, "Incomplete", typeof(Image)).GetComponent<Image>();
				day._circleIncomplete = day._circleIncompleteImg.GetComponent<RectTransform>();
				day._multiplier = Text(dayGo, "Multiplier");
				day._dayText = Text(dayGo, "Day");
			}
			dialog._giftBoxInLobby = GiftAndMultiplier(go);
			dialog._giftHitDecor = new GameObject[0];
			// Its sounds, which it plays unchecked: a blank tenth of a second each.
			foreach (System.Reflection.FieldInfo sound in typeof(DailyBonusDialog).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
				if (sound.FieldType == typeof(FCSoundClip))
					sound.SetValue(dialog, BlankSound(sound.Name));
			footprint.dailyBonus = Window(go);
		}
	}
}
