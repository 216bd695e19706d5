// Part of the start: the lobby's daily gift and hourly bonus buttons, on the bottom bar as its
// prefab holds them (DailyHourlyGiftController driving a DailyGiftController with its loading, on,
// off and locked states, and the hourly Bonus), and the daily wheel window's prefab
// (DailyWheelWindow with its BonusWheel and the wheel's slice), which the lobby's daily button opens
// in a game whose footprint names it as its daily bonus. Placeholders holding the game's own components and the fields those jobs read.
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace GamePlayer
{
	public static partial class Scenes
	{
		// The daily wheel's prefab name, for a footprint's dailyBonus.
		public const string DAILY_WHEEL = "DailyWheel";

		// The wheel's slices: its prefab is drawn for eight prizes.
		const int DAILY_WHEEL_SLICES = 8;

		/// <summary>
		/// The daily gift button: one root for each of its states, the gift and its streak
		/// multiplier on the on and off states, and the coin source the coins spew from.
		/// </summary>
		static void DailyGiftButton(GameObject bar)
		{
			GameObject go = Child(bar, "DailyGift");
			DailyGiftController gift = go.AddComponent<DailyGiftController>();
			DailyHourlyGiftController daily = go.AddComponent<DailyHourlyGiftController>();
			Set(daily, "_dailyGiftController", gift);
			Set(gift, "_coinSource", Child(go, "CoinSource"));
			Button on = UiButton(go, "On");
			Set(gift, "_onButton", on);
			Set(gift, "_onGiftAndMultiplier", GiftAndMultiplier(on.gameObject));
			Set(gift, "_onText", Text(on.gameObject, "Text"));
			Button off = UiButton(go, "Off");
			off.gameObject.AddComponent<CanvasGroup>();
			Set(gift, "_offButton", off);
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
		/// on and off buttons, the amount and timer texts, the locked state and the coin source.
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
			return bonus;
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
			wheel._spinButton = UiButton(wheelGo, "Spin").GetComponent<RectTransform>();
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
	}
}
