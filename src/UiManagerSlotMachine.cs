/*
 * Drives the slot machine's bottom-bar UI. Start subscribes to SlotMachine events and OnDestroy
 * unsubscribes them; these handlers update the payout caption and the free-spin counter and
 * cross-fade the bet and free-spin areas. Pressing the spin button spins at once and starts a
 * per-frame coroutine that adds up hold time, swapping art and playing effects at set thresholds
 * and turning auto-spin on at _holdTimeForAutoSpin; the release handler reads that same time to
 * decide whether auto-spin stays on. Free-spin fades run as DOTween tweens tagged "ui_fs", which
 * every new toggle kills first. The bet, max-bet, paytable and buy buttons record themselves in
 * _latestButtonPressed and call into UiManager.
 */
#pragma warning disable 0219,0162

using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using DG.Tweening;
using System;
using System.Collections;

public class UiManagerSlotMachine : MonoBehaviour
{
	public const float PAYLINE_WIDTH = 30f;
	public const float SIDEBAR_GAME_UI_WIDTH_WIDESCREEN = 0f;
	public const float SIDEBAR_GAME_UI_WIDTH = 146f;
	public const float WIDESCREEN_BOOST_BAR_WIDTH = 0f;
	public const float WIDESCREEN_SPIN_BAR_WIDTH = 350;
	/// <summary>
	/// Payout box captions: OnSpinStart sets LAST_WIN or TOTAL_WIN, and OnPayout may switch to
	/// WINNER_PAID or TOTAL_WIN.
	/// </summary>
	private const string LAST_WIN = "Last Win";
	private const string WINNER_PAID = "Winner Paid";
	private const string TOTAL_WIN = "Total Free Game Win";

	/// <summary>
	/// Last value SetSlotMachineButtonsStatus applied to every button in _slotMachineButtons.
	/// </summary>
	public bool _slotMachineButtonStatus;

	/// <summary>
	/// Awake points each of these anchors at the UI camera from CameraLocator.
	/// </summary>
	public tk2dCameraAnchor[] _anchors;
	public tk2dFcButtonWrapper _spinButton;
	public tk2dFcButtonWrapper _spinButtonBig;
	[SerializeField]
	private Animator _spinButtonAnimator;
	public Canvas _spinButtonCanvas;
	public TextBoxProxy _spinButtonText;
	public TextBoxProxy _spinButtonSubText;
	public TextBoxProxy _autospinLabel;
	public TextBoxProxy _freeSpinAmountText;
	public GameObject _freeSpinsText;
	public tk2dFcButtonWrapper[] _slotMachineButtons;
	public tk2dButton[] _reelBgButtons;
	public CanvasGroup _informationMessages;

	//Classic Only
	public TextBoxProxy _xPaysY;
	public TextBoxProxy _youWonX;
	public string _textHighlightColor;

	public CanvasGroup _rootCanvasGroup;
	public Transform _reelCanvas;
	/// <summary>
	/// Fade started by SetUIAlpha; each new call completes and drops it before starting another.
	/// </summary>
	Tweener _rootCanvasGroupAlphaTweener;

	[SerializeField]
	private CanvasGroup _betArea, _freeSpinArea;
	public CanvasGroup[] _normalSpinAreas;
	public CanvasGroup[] _freeSpinAreas;

	/// <summary>
	/// When false, ToggleFreeSpinsTexts returns at once and SetFSAreasAlpha leaves _freeSpinAreas
	/// untouched.
	/// </summary>
	public bool _useFreeSpinAreas = true;
	/// <summary>
	/// Set by SetFreeSpinUiEnabled; lets SetFreeSpinText refresh the counter even when the count
	/// has reached 0.
	/// </summary>
	bool _freeSpinAreaEnabled;
	/// <summary>
	/// Tracks whether the counter texts have replaced the spin texts, so SetSpinButtonText toggles
	/// them only on the first update.
	/// </summary>
	bool _freeSpinTextsEnabled;

	public tk2dFcButtonWrapper _betPlus;
	public tk2dFcButtonWrapper _betMinus;
	public tk2dFcButtonWrapper _betCycle;
	public tk2dFcButtonWrapper _maxBet;
	public tk2dFcButtonWrapper _buyCreditsNormalVersion;
	public tk2dFcButtonWrapper _buyCreditsSaleVersion;
	public CustomSlotMachineButtonSaleObjects _buyCreditsButtonSaleObjects;
	/// <summary>
	/// Chosen in OnMachineLoad between the normal and sale buttons; it stays null until a machine
	/// loads with _buyCreditsNormalVersion assigned.
	/// </summary>
	public tk2dFcButtonWrapper _buyCredits {get;set;}
	public tk2dFcButtonWrapper _payTable;

	//Classic Only
	public GameObject _betPlusFX;
	public GameObject _betPlusHighlight;
	public GameObject _betMaxFX;
	public GameObject _betMaxHighlight;
	public GameObject _newBetSlider;
	public NextRewardSlider _nextRewardSlider;

	public GameObject[] _reelsBackgrounds;
	public Transform _rootBet;
	public Transform _bottomBackground;
	public Transform[] _helpScreenHighlightedAreas;
	public tk2dButton[] _helpScreenButtons;

	/// <summary>
	/// Hold-tracking coroutine; stopped on release and on every new press, so only one ever adds to
	/// _spinButtonDownTime.
	/// </summary>
	public IEnumerator _spinButtonCor;
	public IEnumerator _maxBetButtonCor;

	public Transform[] _uiSlots;
	/// <summary>
	/// Seconds the spin button has been held: reset to 0 on press, increased each frame by the hold
	/// coroutine, and read on release.
	/// </summary>
	float _spinButtonDownTime;
	/// <summary>
	/// Time of the last reel stop, intro end or window close; it stays 0 until one of these
	/// happens, and Update shows no idle effect before then.
	/// </summary>
	float _lastSpinTime;

	/// <summary>
	/// With the initializer values, art swaps after 0.4 s of holding and auto-spin turns on at 1 s;
	/// _holdTimeForAutoSpinVfx starts at 0, so the charging effect begins on the first frame of a
	/// hold.
	/// </summary>
	public float _holdTimeForAutoSpin = 1f;
	public float _holdTimeForSpinButtonSwap = 0.4f;
	public float _holdTimeForAutoSpinVfx;
	public ParticleSystem _autoSpinFX;
	public GameObject _autoSpinEnabledFX;
	public Sprite _autoSpinSprite;
	public Sprite _pressedSpinSprite;
	public Color _autoSpinTextColor = Color.white;
	public bool _useAutoSpinTextColor;
	public bool _useAutoSpinTextColorWhenPressed;
	public Image _spinButtonArt;

	//Dorbetor only
	public GameObject _idleVfx;
	public float _idleVfxWait;
	public Transform _freeSpinEffectPrefab;

	//Dorbetor Slots Vacation Only
	public MessageBoxDialog _confirmMaxBetDialogPrefab;
	public Transform _maxBetToolTip;
	public Transform _maxBetToolTipRoot;
	private bool _toolTipShown;
	/// <summary>
	/// Max-bet tooltip, created once on first use and then reused; pressing spin or changing the
	/// bet hides it.
	/// </summary>
	private SlotMachineToolTip _instantiatedToolTip;
	private Coroutine _toolTipHideCor;
	
	//Dorbetor Slots Vacation Only - Payout
	public TextBoxProxy _debugText;

	//Classic Only - Payout
	public Transform _jackpotPos;
	/// <summary>
	/// Jackpot counter loaded by SetupProgressiveCounter and destroyed in OnBeforeDisable.
	/// </summary>
	private JackpotCounter _counter;
	public GameObject[] _midPanelBgImages;

	//New Bet
	public Transform _customBetAreaUiRoot;

	//Tablet Slots
	public GameObject _uiRoot;
	public Canvas _uiFrontRoot;
	public GameObject _uiBehindRoot;
    /// <summary>
    /// Layer saved by ChangeUiFrontLayer; ResetUiFrontLayer restores the layer that was active
    /// before the most recent change.
    /// </summary>
    private string _uiFrontOriginalLayer;

	public RectTransform _leftSideUi;
	public RectTransform _rightSideUi;

	//Dorbetor & Tablet Slots - Payout Bar
	public TextMeshProUGUI _payoutBoxLabel;
	public GameObject _payoutBox;

	//Classic - Payout Bar
	public Transform _winnerBonusInGamePos;
	public CanvasGroup _blackLayers;

	//Tablet slots - CASCS-8699
	public Transform _messageBarTopTarget;
	public RectTransform _messageBarLeftBg;
	public RectTransform _messageBarRightBg;
	/// <summary>
	/// Spin art captured in Awake, before anything can swap the sprite, and used whenever auto-spin
	/// art is removed.
	/// </summary>
	Sprite _defaultSpinSprite;

	//Classic | Dorbetor/SV | Tablet slots - CASCS-11642
	public SwappableBottomBarSprites _spriteSwapper;
	/// <summary>
	/// Read once in Awake from _spinButtonCanvas, or 0 when no canvas is assigned.
	/// </summary>
	public int _spinButtonSortingOrder { get; private set; }
	SlotMachine _slotMachine;
	GameSettings _gameSettings;
	#region PAW-2394 Buttons On The Side of the Slot
	/// <summary>
	/// When set, SetFreeSpinText leaves the counter alone on spins that won free spins.
	/// </summary>
	public bool _dontUpdateFreeSpinTextOnFreeSpinWon { get; set; }
	#endregion
	#region PAW-2322
	/// <summary>
	/// Button behind the latest spin, bet, paytable, buy or max-bet action.
	/// </summary>
	public tk2dFcButtonWrapper _latestButtonPressed { get; set; }
	/// <summary>
	/// Static, so it fires for any instance; LoadTheme raises it with the theme id.
	/// </summary>
	public static event Action<string> _onSlotMachinePlayed;
	#endregion

	#region CHB-6702
	/// <summary>
	/// Raised after OnMachineLoad picks which buy-credits button is live.
	/// </summary>
	public event Action _onBuyButtonUpdated;
	#endregion

	#region CSS-1592
	/// <summary>
	/// Raised with true when Update shows the idle effect, and with false on spin start or when a
	/// window opens.
	/// </summary>
	public event Action<bool> _onSpinIdleVfxToggled;
	#endregion

	/// <summary>
	/// Caches the singletons used by every handler here. A missing SlotMachine is only logged, and
	/// Start then dereferences it.
	/// </summary>
	void Awake()
	{
		_gameSettings = GameSettings.instance;
		_slotMachine = SlotMachine.instance;
		
		if (_slotMachine == null)
			FC.Debug.LogError( "Slot machine not set.");

		for (int i = 0; i < _anchors.Length; i++)
			_anchors[i].AnchorCamera = CameraLocator.instance._ui;

		if(_debugText != null)
		{
			_debugText.gameObject.SetActive(false);
			_debugText.text = string.Empty;
		}

		// Zero-length tween, so the black layers begin fully transparent.
		TurnOffBlackLayers(0);

		if (_spinButtonArt != null)
			_defaultSpinSprite = _spinButtonArt.sprite; //Fix for a bug that was causing the arc reactor button sprite to becomes the autospin button sprite

		//CASCS-11642
		_spinButtonSortingOrder = _spinButtonCanvas != null ? _spinButtonCanvas.sortingOrder : 0;
		// Subscribes to letterbox changes and applies the current size once, since the event only
		// reports later changes.
		if (LetterboxWidescreen.IsEnabled)
		{
			LetterboxWidescreen._instance._onChangeState += SetSize;
			SetSize(true);
		}
		FCUtils.SafeSetStatus(_idleVfx, false);
	}

	/// <summary>
	/// Copies LobbyTopBar's RectTransform position, size and scale so this UI lines up with it; a
	/// false state is ignored and nothing is restored.
	/// </summary>
	void SetSize(bool letterboxState)
	{
		if (!letterboxState)
			return;

		RectTransform selfTransform = GetComponent<RectTransform>();
		RectTransform correctTransform = LobbyTopBar.instance.GetComponent<RectTransform>();
		selfTransform.position = correctTransform.position;
		selfTransform.sizeDelta = correctTransform.sizeDelta;
		selfTransform.localScale = correctTransform.localScale;
	}

	/// <summary>
	/// Subscriptions are made here, after every Awake has run. The idle-timer hooks exist only when
	/// _idleVfx is assigned, and OnDestroy mirrors that same condition.
	/// </summary>
	void Start()
	{
		ExpManager.instance._starSpewOrigin = _spinButton.transform;
		_slotMachine.OnStartFreeSpins += OnStartFreeSpins;
		_slotMachine.OnSpinStart += OnSpinStart;
		_slotMachine.OnPayout += OnPayout;
		_slotMachine.OnLoad += OnMachineLoad;
		_slotMachine.OnBeforeDisable += OnBeforeDisable;

		if (_idleVfx != null)
		{
			_slotMachine.OnReelsStopped += ResetIdleVfxTimer;
			_slotMachine.OnIntroComplete += ResetIdleVfxTimer;
			WindowManager.instance._onWindowOpen += DisableIdleVfx;
			WindowManager.instance._onWindowClose += OnWindowClose;
		}
		// Starts in normal mode with the final alphas set at once, with no fade.
		SetFreeSpinUiEnabled(false, true);

		if (CreditBalance.instanceFreeSpin != null)
			CreditBalance.instanceFreeSpin.Reset();

		InitAutoSpinFX();
	}

	void Update()
	{
		// The idle effect appears only when it is hidden, a timer event has happened, no window is
		// open, and the machine is not spinning, auto-spinning or in free spins; with
		// _lastSpinTime 10 and _idleVfxWait 5, it shows on the first frame after 15.
		if(_idleVfx != null && !_idleVfx.activeSelf && _lastSpinTime > 0f && !WindowManager.instance.IsShowingWindow() && !_slotMachine.IsSpinningOrEndOfSpin && !_slotMachine._isAutoSpinning && !_slotMachine._inFreeSpinModeOrWonFreeSpins && Time.time > _lastSpinTime + _idleVfxWait)
		{
			_idleVfx.gameObject.SetActive(true);
			if (_onSpinIdleVfxToggled != null)
				_onSpinIdleVfxToggled(true);
		}
	}

	/// <summary>
	/// Unsubscribes exactly what Start and Awake subscribed, under the same conditions, so no
	/// handler keeps a destroyed component alive.
	/// </summary>
	void OnDestroy()
	{
		if (_slotMachine != null)
		{
			_slotMachine.OnStartFreeSpins -= OnStartFreeSpins;
			_slotMachine.OnSpinStart -= OnSpinStart;
			_slotMachine.OnPayout -= OnPayout;
			_slotMachine.OnLoad -= OnMachineLoad;
			_slotMachine.OnBeforeDisable -= OnBeforeDisable;
			if (_idleVfx != null)
			{
				_slotMachine.OnReelsStopped -= ResetIdleVfxTimer;
				_slotMachine.OnIntroComplete -= ResetIdleVfxTimer;
				WindowManager.instance._onWindowOpen -= DisableIdleVfx;
				WindowManager.instance._onWindowClose -= OnWindowClose;
			}
		}
		//CASCS-11642
		if (LetterboxWidescreen.IsEnabled)
			LetterboxWidescreen._instance._onChangeState -= SetSize;
	}

	/// <summary>
	/// Hides the idle effect whenever any window opens and raises the event even if the effect was
	/// already hidden.
	/// </summary>
	void DisableIdleVfx(WindowV2 window)
	{
		if (_idleVfx != null)
		{
			_idleVfx.gameObject.SetActive(false);
			if (_onSpinIdleVfxToggled != null)
				_onSpinIdleVfxToggled(false);
		}
	}

	/// <summary>
	/// Restarts the idle wait, so the effect needs a full _idleVfxWait after a window closes.
	/// </summary>
	void OnWindowClose(WindowV2 window)
	{
		ResetIdleVfxTimer();
	}

	void ResetIdleVfxTimer()
	{
		_lastSpinTime = Time.time;
	}

	/// <summary>
	/// Creates the auto-spin effects from the footprint only when none were assigned in the
	/// inspector, choosing the widescreen or tablet prefab. Both are placed at the spin button's
	/// origin with unit scale.
	/// </summary>
	void InitAutoSpinFX()
	{
		if (_autoSpinFX == null)
		{
			GameObject vfx = Brain._widescreen ? _gameSettings._footprint.fxAutoSpin : _gameSettings._footprint.fxAutoSpinTablet;
			if (vfx != null)
			{
				var go = Instantiate(vfx);
				go.transform.SetParent(_spinButton.transform, false);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;

				var pSystemWrapper = go.GetComponent<ParticleSystemWrapper>();
				if (pSystemWrapper != null)
				{
					_autoSpinFX = pSystemWrapper._particles;
					// PlayAutoSpinFX starts the effect only while emission is off, so it must
					// begin disabled.
					_autoSpinFX.enableEmission = false;
				}
			}
		}

		if (_autoSpinEnabledFX == null)
		{
			GameObject vfx = Brain._widescreen ? _gameSettings._footprint.fxAutoSpinEnabled : _gameSettings._footprint.fxAutoSpinEnabledTablet;
			if (vfx != null)
			{
				var go = Instantiate(vfx);
				go.transform.SetParent(_spinButton.transform, false);
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				_autoSpinEnabledFX = go;
				// Stays hidden until the hold coroutine turns auto-spin on.
				_autoSpinEnabledFX.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the payout box. The caption becomes TOTAL_WIN while free spins remain, or WINNER_PAID
	/// after a paying normal spin; otherwise it keeps the caption OnSpinStart set.
	/// </summary>
	void OnPayout ()
	{
		FCUtils.SafeSetStatus(_payoutBox, true);
		if(_payoutBoxLabel != null)
		{
			int numFreeSpins = _slotMachine._model._numFreeSpins;
			if(numFreeSpins > 0)
				_payoutBoxLabel.text = TOTAL_WIN;
			else if(_slotMachine._lastSpinResultSummary._totalPayout > 0)
				_payoutBoxLabel.text = WINNER_PAID;
		}
		SetFreeSpinText(_slotMachine._model._numFreeSpins);
	}

	/// <summary>
	/// Refreshes the counter only while the free-spin UI is on or spins remain, and skips spins
	/// that won free spins when _dontUpdateFreeSpinTextOnFreeSpinWon is set.
	/// </summary>
	void SetFreeSpinText(int freeSpins)
	{
		if(_freeSpinAreaEnabled || freeSpins > 0)
		{
			if (!_dontUpdateFreeSpinTextOnFreeSpinWon || !_slotMachine.WonFreeSpins())
				SetSpinButtonText(freeSpins);
		}
	}

	/// <summary>
	/// Resets the payout caption, hides the idle effect and, while the free-spin visuals are
	/// active, shows the remaining count.
	/// </summary>
	void OnSpinStart ()
	{
		if(_payoutBoxLabel != null)
		{
			string label = LAST_WIN;
			if(_slotMachine._model._isFreeSpinningOrWonFreeSpins && _slotMachine._prevNumFreeSpins != 0)
				label = TOTAL_WIN;

			_payoutBoxLabel.text = label;
		}

		FCUtils.SafeSetStatus(_idleVfx, false);
		if (_onSpinIdleVfxToggled != null)
			_onSpinIdleVfxToggled(false);

		if(_slotMachine._inFreeSpinModeVfx)
		{
			int numFreeSpins = _slotMachine._model._numFreeSpins;
			// On a retrigger, the spins this result awarded are subtracted so the counter shows
			// the earlier count until payout; with a model count of 12 and 5 retriggered spins it
			// shows 7, and OnPayout later shows 12.
			if(_slotMachine._model._gotFreeSpinRetrigger)
				numFreeSpins -= _slotMachine._model._currentSpinResultSummary._freeSpins;

			SetFreeSpinText(numFreeSpins);
		}
	}

	public void AnimateSpinButton()
	{
		if(_spinButtonAnimator != null)
			_spinButtonAnimator.SetTrigger("Pressed");
	}

	/// <summary>
	/// The nudge of 36 units inward from each side applies only to classic tablet machines in
	/// widescreen. After that, the UI root is shown again, the free-spin UI is reset at once and
	/// the caption returns to LAST_WIN.
	/// </summary>
	void OnMachineLoad(SlotMachineThemeConfig themeConfig)
	{
		if ((_gameSettings._isClassic && GameLoadingManager._tabletSlotMachine) && Brain._widescreen)
		{
			if (_leftSideUi != null)
				_leftSideUi.anchoredPosition = new Vector2(36, 0);

			if (_rightSideUi != null)
				_rightSideUi.anchoredPosition = new Vector2(-36, 0);
		}
		
		FCUtils.SafeSetStatus(_uiRoot, true);
		SetFreeSpinUiEnabled(false, true);

		if(_payoutBoxLabel != null)
			_payoutBoxLabel.text = LAST_WIN;
		
		if(_buyCreditsNormalVersion != null)
		{
			PromoInfo info = PromoManager.GetCoinStorePromo();
			// A sale counts only when a promo exists and its type is not Default; a sale with no
			// sale button assigned falls back to the normal button.
			bool saleActive = info != null && info._saleType != PromoInfo.SaleType.Default;

			if(saleActive && _buyCreditsSaleVersion != null)
			{
				_buyCredits = _buyCreditsSaleVersion;
				_buyCreditsButtonSaleObjects.SetUpSaleInfo(info);
				_buyCreditsNormalVersion.gameObject.SetActive(false);
				_buyCreditsSaleVersion.gameObject.SetActive(true);
			}
			else
			{
				_buyCredits = _buyCreditsNormalVersion;
				_buyCreditsNormalVersion.gameObject.SetActive(true);
				if(_buyCreditsSaleVersion != null)
					_buyCreditsSaleVersion.gameObject.SetActive(false);
			}
            
			// Raised only when a normal buy button is assigned, because only then was a choice
			// made.
			if (_onBuyButtonUpdated != null)
            {
				_onBuyButtonUpdated();
            }
		}
	}

	/// <summary>
	/// Drops the jackpot counter so the next machine loads its own, then hides the UI root.
	/// </summary>
	void OnBeforeDisable()
	{
		if (_counter != null)
		{
			Destroy(_counter.gameObject);
			_counter = null;
		}

		FCUtils.SafeSetStatus(_uiRoot, false);
	}

	/// <summary>
	/// Resets the free-spin balance before fading the free-spin area in; the spin count argument is
	/// not used here.
	/// </summary>
	void OnStartFreeSpins (int obj)
	{
		CreditBalance.instanceFreeSpin.Reset();
		SetFreeSpinUiEnabled(true);

		if(_payoutBoxLabel != null)
			_payoutBoxLabel.text = TOTAL_WIN;
	}

	/// <summary>
	/// Uses the dedicated counter objects when both exist; otherwise it writes into the spin texts
	/// with a plural-aware caption, so 1 gives "Free Spin Left" and 3 gives "Free Spins Left".
	/// </summary>
	public void SetSpinButtonText(int freeSpins)
	{
		if(_freeSpinAmountText != null && _freeSpinsText != null)
		{
			if(!_freeSpinTextsEnabled)
				ToggleFreeSpinsTexts(true);

			_freeSpinAmountText.text = freeSpins.ToString();
		}
		else
		{
			SetSpinButtonTexts(freeSpins.ToString(), string.Format("Free Spin{0} Left", freeSpins == 1 ? string.Empty : "s"));
		}
	}

	/// <summary>
	/// Turning on swaps the spin texts for the counter objects. Turning off swaps them back, or,
	/// when those objects are absent, rewrites the spin texts to "SPIN!" and the machine's sub
	/// text.
	/// </summary>
	public void ToggleFreeSpinsTexts(bool status)
	{
		if(!_useFreeSpinAreas)
			return;

		if(status)
		{
			if(_freeSpinAmountText != null && _freeSpinsText != null)
			{
				_freeSpinsText.gameObject.SetActive(true);
				_freeSpinAmountText.gameObject.SetActive(true);
				_spinButtonText.gameObject.SetActive(false);
				_spinButtonSubText.gameObject.SetActive(false);
			}

			_freeSpinTextsEnabled = true;
		}
		else
		{
			if(_freeSpinAmountText != null && _freeSpinsText != null)
			{
				_freeSpinsText.gameObject.SetActive(false);
				_freeSpinAmountText.gameObject.SetActive(false);
				_spinButtonText.gameObject.SetActive(true);
				_spinButtonSubText.gameObject.SetActive(true);
			}
			else
			{
				SetSpinButtonTexts("SPIN!", _slotMachine.GetSpinButtonSubText());
			}

			_freeSpinTextsEnabled = false;
		}
	}

	public void SetSpinButtonTexts(string mainText, string subText)
	{
		if(_spinButtonText != null)
			_spinButtonText.text = mainText;

		if(_spinButtonSubText != null)
			_spinButtonSubText.text = subText;
	}

	public void SetSpinSubText(string subText)
	{
		if (_autospinLabel != null)
			_autospinLabel.text = subText;
	}

	/// <summary>
	/// The sprite swap happens only when an auto-spin sprite exists, and the text color changes
	/// only when _useAutoSpinTextColor is set.
	/// </summary>
	public void SetSpinButtonAutoSpin(bool autoSpin)
	{
		if (_autoSpinSprite != null)
			SetSpinButtonArt(autoSpin ? _autoSpinSprite : _defaultSpinSprite);

		if (_useAutoSpinTextColor && _spinButtonText != null)
			_spinButtonText.color = autoSpin ? _autoSpinTextColor : Color.white;
	}
	
	/// <summary>
	/// True fades the free-spin area in and the bet area out; false does the reverse, reverts the
	/// spin texts and stops any win-area animation at once. Killing "ui_fs" first stops a previous
	/// toggle's tweens so two fades never fight over the same alphas.
	/// </summary>
	public void SetFreeSpinUiEnabled(bool status, bool immediate = false)
	{
		_freeSpinAreaEnabled = status;
		if(!status)
		{
			ToggleFreeSpinsTexts(status);

			WinAreaAnimator areaAnimator = gameObject.GetComponentInChildren<WinAreaAnimator>();
			if(areaAnimator != null)
				areaAnimator.StopInstant();
		}

		CanvasGroup fadeIn = status ? _freeSpinArea : _betArea;
		CanvasGroup fadeOut = status ? _betArea : _freeSpinArea;

		DOTween.Kill("ui_fs", false);

		if(immediate)
		{
			// Progress 1 jumps straight to the final alphas.
			SetFSAlpha(fadeIn, fadeOut, 1f, status);
		}
		else
		{
			float freeSpinAreaDelay = 0f;
			// On Dorbetor or Atlanta, leaving free spins fades the free-spin areas out over 1
			// second first. The bet and normal areas then fade in after a 2 second delay, and the
			// free-spin balance is reset only at the end, so it stays visible during the fade.
			if(_gameSettings._isSegaOrAtlanta && !status)
			{
				freeSpinAreaDelay = 2f;
				// Here status is false, so the areas get 1 - a and fade from 1 to 0 over the first
				// second.
				DOVirtual.Float(0, 1, 1f, (float a) => SetFSAreasAlpha(status ? a : 1 - a)).SetId("ui_fs");
			}
			
			// On the delayed path the free-spin areas are skipped; otherwise this tween would
			// reset them to 1 - a and fade them out a second time.
			DOVirtual.Float(0f, 1f, 1f, (float a) =>
			{
				if(_gameSettings._isSegaOrAtlanta && !status)
					SetFSAlpha(fadeIn, fadeOut, a, status, true);
				else
					SetFSAlpha(fadeIn, fadeOut, a, status);
			}).SetId("ui_fs").SetDelay(freeSpinAreaDelay).OnComplete(() =>
			{
				if(_gameSettings._isSegaOrAtlanta && !status)
					CreditBalance.instanceFreeSpin.Reset();
			});
		}
	}

	/// <summary>
	/// Every wrapper in _slotMachineButtons gets the same state.
	/// </summary>
	public void SetSlotMachineButtonsStatus(bool val)
	{
		_slotMachineButtonStatus = val;

		for (int i = 0, max = _slotMachineButtons.Length; i < max;  i ++)
		{
			tk2dFcButtonWrapper button = _slotMachineButtons[i];
			button.Enabled = val;
		}
	}

	public void SetReelBgButtonsStatus(bool val)
	{
		for (int i = 0, max = _reelBgButtons.Length; i < max;  i ++)
		{
			tk2dButton button = _reelBgButtons[i];
			button.enabled = val;
		}
	}

	/// <summary>
	/// a is fade progress from 0 to 1. Leaving free spins at a = 0.25 gives the bet area 0.25, the
	/// free-spin area 0.75, the normal areas 0.25 and the free-spin areas 0.75.
	/// </summary>
	private void SetFSAlpha(CanvasGroup fadeIn, CanvasGroup fadeOut, float a, bool status, bool skipFSAreas = false)
	{
		if(fadeIn != null)
			fadeIn.alpha = a;
		if(fadeOut != null)
			fadeOut.alpha = 1f - a;

		SetNormalAreasAlpha(status ? 1f - a : a);
		if(!skipFSAreas)
			SetFSAreasAlpha(status ? a : 1f - a);
	}

	/// <summary>
	/// Null entries in the array are skipped.
	/// </summary>
	private void SetFSAreasAlpha(float a)
	{
		if(_useFreeSpinAreas)
		{
			foreach(CanvasGroup cGroup in _freeSpinAreas)
			{
				if(cGroup == null)
					continue;

				cGroup.alpha = a;
			}
		}
	}

	private void SetNormalAreasAlpha(float a)
	{
		foreach(CanvasGroup cGroup in _normalSpinAreas)
		{
			if(cGroup == null)
				continue;

			cGroup.alpha = a;
		}
	}

	/// <summary>
	/// Only later fades use the new group; a running tween keeps the groups it captured when it
	/// started.
	/// </summary>
	public void SetBetArea(CanvasGroup val)
	{
		_betArea = val;
	}
	
	public void SetFSArea(CanvasGroup val)
	{
		_freeSpinArea = val;
	}

	public void SetFSAreaAlpha(float a)
	{
		if(_freeSpinArea != null)
			_freeSpinArea.alpha = a;
	}

	public void SetBetAreaAlpha(float a)
	{
		if(_betArea != null)
			_betArea.alpha = a;
	}

	/// <summary>
	/// Returns 1 when no group is assigned, treating a missing area as fully visible.
	/// </summary>
	public float GetFSAreaAlpha()
	{
		return _freeSpinArea != null ? _freeSpinArea.alpha : 1f;
	}

	public float GetBetAreaAlpha()
	{
		return _betArea != null ? _betArea.alpha : 1f;
	}
	
	/// <summary>
	/// Any running fade is completed to its end value first. A new tween starts only when animTime
	/// is positive and the alpha actually changes; otherwise the alpha is set directly.
	/// </summary>
	public void SetUIAlpha(float alpha, float animTime = 0.0f)
	{
		if(_rootCanvasGroup != null)
		{
			if(_rootCanvasGroupAlphaTweener != null)
			{
				_rootCanvasGroupAlphaTweener.Kill(true);
				_rootCanvasGroupAlphaTweener = null;
			}

			if(animTime > 0.0f && _rootCanvasGroup.alpha != alpha)
				_rootCanvasGroupAlphaTweener = _rootCanvasGroup.DOFade(alpha, animTime);
			else
				_rootCanvasGroup.alpha = alpha;
		}
	}

	/// <summary>
	/// When auto-spin is allowed, release stops the charging effect and the hold coroutine, then
	/// compares hold time with the threshold: with the default 1 s, releasing at 0.6 s turns
	/// auto-spin off and restores the art, while at 1.2 s the coroutine has already enabled it and
	/// the auto art stays.
	/// </summary>
	public void Handle_spinButtonButtonUpEvent(UnityEngine.EventSystems.BaseEventData data)
	{
		_latestButtonPressed = _spinButton;
		if (_slotMachine._allowAutoSpin)
		{
			StopAutoSpinFX(true);

			if (_spinButtonCor != null)
			{
				StopCoroutine(_spinButtonCor);
				_spinButtonCor = null;
			}

			if (_spinButtonDownTime < _holdTimeForAutoSpin)
			{
				_slotMachine.SetAutoSpin(false);
                
                FCUtils.SafeSetStatus(_autoSpinEnabledFX, false);
				if (_autoSpinSprite != null)
					SetSpinButtonArt(_defaultSpinSprite);
				if (_useAutoSpinTextColorWhenPressed && _spinButtonText != null)
					_spinButtonText.color = Color.white;
			}
			else if (_autoSpinSprite != null)
                SetSpinButtonArt(_autoSpinSprite);                
		}
		else
		{
            if (_autoSpinSprite != null)
                SetSpinButtonArt(_defaultSpinSprite);
			if (_useAutoSpinTextColorWhenPressed && _spinButtonText != null)
				_spinButtonText.color = Color.white;
		}

		if(_spinButtonAnimator != null)
			_spinButtonAnimator.SetTrigger("Normal");
	}

	void SetSpinButtonArt(Sprite sprite)
	{
		if (_spinButtonArt != null && sprite != null)
			_spinButtonArt.sprite = sprite;
	}

	/// <summary>
	/// Pressing spin also hides a visible max-bet tooltip.
	/// </summary>
	public void Handle_spinButtonButtonDownEvent()
	{
        Handle_spinButtonButtonDownEventInternal( true );
		if (_instantiatedToolTip != null && _instantiatedToolTip._Shown)
			_instantiatedToolTip.Hide();
	}

	/// <summary>
	/// Pressing during auto-spin only stops auto-spin and starts no hold tracking, so that tap does
	/// not spin. Otherwise the reels spin on press, and the hold coroutine runs only for presses
	/// from the spin button itself.
	/// </summary>
	public void Handle_spinButtonButtonDownEventInternal( bool fromSpinButton )
	{
		_spinButtonDownTime = 0f;
		if (_slotMachine._isAutoSpinning)
		{
			_slotMachine.SetAutoSpin(false);
            fromSpinButton = false;
		}
		else
		{
			_latestButtonPressed = _spinButton;
			_slotMachine._triedToSpin = true;
			UiManager.instance.SpinReels();
		}

		if (_spinButtonCor != null)
		{
			StopCoroutine(_spinButtonCor);
			_spinButtonCor = null;
		}

        if (_slotMachine._allowAutoSpin && fromSpinButton )
		{
			_spinButtonCor = Handle_spinButtonButtonAutoFireEvent();
			StartCoroutine(_spinButtonCor);
		}
	}

	/// <summary>
	/// Runs once per frame until auto-spin turns on or the spin button is disabled; in the second
	/// case the hold time stays at its last value for the release handler.
	/// </summary>
	IEnumerator Handle_spinButtonButtonAutoFireEvent()
	{
		_spinButtonDownTime = 0f;

		while (true)
		{
			if (!_spinButton.Enabled) 
			{
				FC.Debug.Log( "UIManagerSlotMachine.Handle_spinButtonButtonAutoFireEvent: Spin button disabled, breaking out of loop.");
				break;
			}

			_spinButtonDownTime += Time.deltaTime;

            // The charging effect is skipped in the _isSlotsVacation variant and once auto-spin is
            // already running.
            if (!_gameSettings._isSlotsVacation && _spinButtonDownTime > _holdTimeForAutoSpinVfx && !_slotMachine._isAutoSpinning)
                PlayAutoSpinFX();

            if (!_slotMachine._isAutoSpinning && _spinButtonDownTime >= _holdTimeForSpinButtonSwap && _autoSpinSprite != null)
            {
                SetSpinButtonArt(_pressedSpinSprite != null ? _pressedSpinSprite : _autoSpinSprite);
				if (_useAutoSpinTextColorWhenPressed && _spinButtonText != null)
					_spinButtonText.color = _autoSpinTextColor;
            }

            if (_spinButtonDownTime >= _holdTimeForAutoSpin)
            {
                FC.Debug.Log("UIManagerSlotMachine.Handle_spinButtonButtonAutoFireEvent: We got enough time to set autospin!");
                _slotMachine.SetAutoSpin(true);

                FCUtils.SafeSetStatus(_autoSpinEnabledFX, true);
                FCUtils.SafeSetStatus(_autoSpinFX, true);

                SetSpinButtonArt(_autoSpinSprite);
				// Stops the charging emission but leaves its object active, because immediate is
				// false.
				StopAutoSpinFX();
				break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Starts only while emission is off, so calling it every frame restarts the effect just once.
	/// </summary>
	void PlayAutoSpinFX()
	{
		if (!SlotMachine.instance._inFreeSpinModeVfx && !SlotMachine.instance._isAutoSpinning && _autoSpinFX != null && !_autoSpinFX.enableEmission)
		{
			if (!_autoSpinFX.gameObject.activeSelf)
				_autoSpinFX.gameObject.SetActive(true);
			_autoSpinFX.time = 0f;
			_autoSpinFX.enableEmission = true;
			_autoSpinFX.Play();
		}
	}
	/// <summary>
	/// immediate also deactivates the object, cutting visible particles; stopChilds clears and
	/// stops every child system too.
	/// </summary>
	void StopAutoSpinFX(bool immediate = false, bool stopChilds = false)
	{
		if (_autoSpinFX != null)
		{
			_autoSpinFX.enableEmission = false;
			_autoSpinFX.Stop();

			if(stopChilds)
			{
				var systems = _autoSpinFX.GetComponentsInChildren<ParticleSystem>();
				foreach(var s in systems)
				{
					s.Clear();
					s.Stop();
				}
			}
			if (immediate)
				_autoSpinFX.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Same spin request as a press, but without hold tracking or auto-spin handling.
	/// </summary>
	void ButtonSpinReels()
	{
		_slotMachine._triedToSpin = true;
		UiManager.instance.SpinReels();
	}

	/// <summary>
	/// The click sound plays only outside classic and the _isSegaOrAtlanta variant, which plays the
	/// quest bar effect instead.
	/// </summary>
	public void ButtonBetDecrease()
	{
		_latestButtonPressed = _betMinus;
		UiManager.instance.BetDecrease();
		if(!_gameSettings._isClassic && !_gameSettings._isSegaOrAtlanta)
			AudioPlayer.instance.PlaySoundEffect( AudioPlayer.instance._globalAudio._uiButtonClick, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false );
        
        if(_gameSettings._isSegaOrAtlanta)
            QuestBar.instance.PlayBetDownFx();
		
		if (_instantiatedToolTip != null && _instantiatedToolTip._Shown)
			_instantiatedToolTip.Hide();
	}

	public void ButtonBetIncrease()
	{
		_latestButtonPressed = _betPlus;
		UiManager.instance.BetIncrease();
		if(!_gameSettings._isClassic && !_gameSettings._isSegaOrAtlanta)
			AudioPlayer.instance.PlaySoundEffect( AudioPlayer.instance._globalAudio._uiButtonClick, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false );
        
        if(_gameSettings._isSegaOrAtlanta)
            QuestBar.instance.PlayBetUpFx();
		
		if (_instantiatedToolTip != null && _instantiatedToolTip._Shown)
			_instantiatedToolTip.Hide();
	}

	/// <summary>
	/// On classic, cycling is ignored while reels spin or a big-win display blocks the flow.
	/// </summary>
	public void ButtonBetCycle()
	{
		if (_gameSettings._isClassic)
		{
			if (_slotMachine._isSpinning)
				return;
			
			if (Core.Get<BigWinText>()._isBlockingFlow)
				return;
		}
		UiManager.instance.BetCycle();
		_latestButtonPressed = _betCycle;
	}

	/// <summary>
	/// Ignored while the end of a spin is being handled. Outside classic, a player eligible for a
	/// tournament gets the tournament layout, or its progressive form when that is active.
	/// </summary>
	public void ButtonPaytable()
	{
		if (_slotMachine._isHandlingEndOfSpin)
			return;

		_latestButtonPressed = _payTable;
		PaytablePage.Layout layout = PaytablePage.Layout.None;
		if(TournamentDataManager.instance.CanPlayInTournament(true) && !_gameSettings._isClassic)
			layout = TournamentDataManager.instance.ProgressiveTournamentActive() ? PaytablePage.Layout.ProgressiveTournament : PaytablePage.Layout.Tournament;
		UiManager.instance.ShowPaytable(layout, 0, false);
	}

	public void AddCreditsButton(Transform btn)
	{
		_latestButtonPressed = _buyCredits;
		UiManager.instance.AddCreditsButton( btn, false, false);
	}

	/// <summary>
	/// When the confirm prefab exists and confirmation is enabled, a dialog opens only while idle,
	/// and "ok" starts the delayed max-bet spin. Otherwise the bet goes to max at once and a
	/// tooltip shows the new bet with thousands separators, such as 1,000,000, for 5 seconds.
	/// </summary>
	public void ButtonMaxBet()
	{
		if(_gameSettings._isClassic)
		{
			if (_slotMachine._isSpinning)
				return;

			if (Core.Get<BigWinText>()._isBlockingFlow)
				return;
		}

		_latestButtonPressed = _maxBet;
		if(_confirmMaxBetDialogPrefab != null && _gameSettings._confirmMaxBet)
		{
			if(!_slotMachine.IsSpinningOrEndOfSpin)
			{
				MessageBoxDialog tempDialog = Instantiate(_confirmMaxBetDialogPrefab);
				tempDialog._expandFromPosition = _maxBet.transform;
				tempDialog.SetData(string.Empty, "Confirm Max Bet", (string s) =>
				{
					if (s == "ok")
					{
						if (_maxBetButtonCor != null)
						{
							StopCoroutine(_maxBetButtonCor);
							_maxBetButtonCor = null;
						}

						_maxBetButtonCor = MaxBetButtonCor();
						StartCoroutine(_maxBetButtonCor);
					}

					if(!_gameSettings._isClassic)
						AudioPlayer.instance.PlaySoundEffect( AudioPlayer.instance._globalAudio._uiButtonClick, 0f, 1f, null, null, 0f, 1f, 0f, null, AudioPlayer.SoundGroup.Important, 0f, false );
				});
			}
		}
		else
		{
			UiManager.instance.BetMax();
			if (_maxBetToolTip != null)
			{
				if (_instantiatedToolTip == null)
				{
					Transform tooltipTransform = FCUtils.InstantiateAsChild(_maxBetToolTip, _maxBetToolTipRoot, true);
					_instantiatedToolTip = tooltipTransform.GetComponent<SlotMachineToolTip>();
				}

				if (!_instantiatedToolTip._Shown)
				{
					_instantiatedToolTip.Show(CreditBalance.instanceBetAmount.GetCredits().ToString("N0"));
					// Stops the earlier hide timer so it cannot close the newly shown tooltip
					// early.
					if (_toolTipHideCor != null)
						StopCoroutine(_toolTipHideCor);
					_toolTipHideCor = StartCoroutine(CallWithDelay(_instantiatedToolTip.Hide, 5f));
				}
			}

            if(_gameSettings._isSegaOrAtlanta)
                QuestBar.instance.PlayBetUpFx();
		}
   	}

	public void ShowNewBetUnlocked()
	{
		if (_newBetSlider != null)
		{
			_newBetSlider.SetActive(true);
		}
	}

	public void ButtonWIP()
	{
		UiManager.instance.ShowWIPDialog();
	}

	/// <summary>
	/// Half a second after confirmation, sets the max bet and spins; a second confirmation within
	/// that time restarts the wait.
	/// </summary>
	IEnumerator MaxBetButtonCor()
	{
		yield return new WaitForSeconds(0.5f);
		_slotMachine._triedToSpin = true;
		UiManager.instance.BetMax();
		UiManager.instance.SpinReels();
	}

	/// <summary>
	/// Announces entry to the machine through the static event and two analytics events, then gives
	/// BigWinText the current theme's custom skin, or the generic one when the theme has none.
	/// </summary>
	public void LoadTheme(SlotMachineThemeConfig theme)
	{

		#region PAW-2322
		if (_onSlotMachinePlayed != null)
			_onSlotMachinePlayed(theme._id);
		#endregion

		TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.play){
			sub2 = TrackingEventSub2.enter_game, sub3 = theme._id, cnt = 1d
		}, true);

		AppsFlyerExtension.AppsFlyerTrackingEvent afEvent = new AppsFlyerExtension.AppsFlyerTrackingEvent("af_enter_machine");
		afEvent.Add("machine", theme._id);
		afEvent.Send();

		var bigwinSkin = _slotMachine._themeConfig._customBigWinSkin != null
									? _slotMachine._themeConfig._customBigWinSkin
									: _gameSettings._footprint.genericBigWin;
		Core.Get<BigWinText>().SetCustomBigWinSkin(bigwinSkin);
	}

	public void ShowReelsBackgrounds()
	{
		foreach (var bg in _reelsBackgrounds)
			FCUtils.SafeSetStatus(bg, true);
	}

	public void HideReelsBackgrounds()
	{
		foreach (var bg in _reelsBackgrounds)
			FCUtils.SafeSetStatus(bg, false);
	}

	/// <summary>
	/// Hides the bet root and the bottom background; ResetUIForFreeSpins shows them again.
	/// </summary>
	public void HideUIForFreeSpins()
	{
		FCUtils.SafeSetStatus(_rootBet, false);
		FCUtils.SafeSetStatus(_bottomBackground, false);
	}

	public void ResetUIForFreeSpins() 
	{
		FCUtils.SafeSetStatus(_rootBet, true);
		FCUtils.SafeSetStatus(_bottomBackground, true);
	}
	
	public void SetInformationMessagesAlpha(float alpha)
	{
		if(_informationMessages != null)
			_informationMessages.alpha = alpha;
	}

	/// <summary>
	/// Does nothing unless the footprint names a counter asset. The first call requests an
	/// asynchronous load; later calls just rebind the existing counter to the current tournament
	/// key.
	/// </summary>
	public void SetupProgressiveCounter()
	{
		if(!string.IsNullOrEmpty(_gameSettings._footprint.slotsProgressiveCounter))
		{
			if(_counter == null)
			{
                // Theme at request time, compared when the asset arrives so a counter is never
                // attached to a different machine.
                string expectedTheme = _slotMachine._themeId;

                AsynchronousLoadingManager._instance.RequestGameObjectLoad(_gameSettings._footprint.slotsProgressiveCounter, true, go =>
				{
					// Removes any counter created while this load was pending, so only one
					// remains.
					if (_counter != null)
						Destroy(_counter.gameObject);

					if (go != null)
					{
						_counter = go.GetComponent<JackpotCounter>();
						_counter.transform.SetParent(_jackpotPos, false);
						_counter.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
						JackpotCounterManager.instance.SetCounter(TournamentDataManager._data.key, _counter, -1d);
					}
				}, (UnityEngine.Object asset) => 
				{
                    // The asset is rejected if the player has left the slot machine, the theme has
                    // changed, or this component or _jackpotPos is gone.
                    if (!UiManager.instance.InSlotMachine)
                        return false;
                    if (expectedTheme != _slotMachine._themeId)
                        return false;
                    return this != null && transform != null && gameObject != null && _jackpotPos != null;
                }, true
                );
			}
			else
			{
				JackpotCounterManager.instance.SetCounter(TournamentDataManager._data.key, _counter, -1d);
			}
		}
	}

	/// <summary>
	/// Saves the current layer before switching, so ResetUiFrontLayer can go back to it.
	/// </summary>
	public void ChangeUiFrontLayer(string layer)
	{
		_uiFrontOriginalLayer = _uiFrontRoot.sortingLayerName;
		_uiFrontRoot.sortingLayerName = layer;
	}

	public void ResetUiFrontLayer()
	{
        // Restores only when a layer was saved; before any change it leaves the layer as is.
        if ( _uiFrontOriginalLayer.IsNotEmpty() )
		    _uiFrontRoot.sortingLayerName = _uiFrontOriginalLayer;
	}

	/// <summary>
	/// Tweens the black layers to opaque over time seconds; 0 sets it at once.
	/// </summary>
	public void TurnOnBlackLayers(float time)
	{
		DOTween.To(() => { return _blackLayers.alpha; }, x => _blackLayers.alpha = x, 1.0f, time);
	}

	public void TurnOffBlackLayers(float time)
	{
		DOTween.To(() => { return _blackLayers.alpha; }, x => _blackLayers.alpha = x, 0.0f, time);
	}

    /// <summary>
    /// Waits delay seconds, then invokes function; a null function only waits.
    /// </summary>
    public static IEnumerator CallWithDelay( System.Action function, float delay ) {
        yield return new WaitForSeconds( delay );
        if ( function != null ) {
            function();
        }
    }
}
