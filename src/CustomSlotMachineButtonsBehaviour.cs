/*
 * Drives the highlight and blink state of the slot machine's custom buttons from slot machine
 * events. Awake subscribes to load, spin and payout events. When the UI loads, each button
 * wrapper's CustomSlotMachineButton is cached and its clicks are routed to ButtonClicked. Starting
 * a spin dims everything. A payout either handles the buy button on its own (no win) or starts a
 * count-up timer; Update waits out that timer before relighting the buttons, and a click during
 * the count-up cuts it short. SetAll applies one highlight value to every cached button, with
 * flags that skip the buy button or light bet plus and minus according to the bet limits instead.
 */
using UnityEngine;

public class CustomSlotMachineButtonsBehaviour : MonoBehaviour
{
	/// <summary>
	/// Low-balance threshold in bets: the buy button blinks when the balance covers fewer than this
	/// many bets at the current bet amount (see DoBlinkBuyButton).
	/// </summary>
	private const int _BUY_BUTTON_BLINK_WAGER = 10;
	/// <summary>
	/// On and off durations passed to StartBlinking for the buy button.
	/// </summary>
	private const float _BUY_BUTTON_ON_TIME = 1.5f;
	private const float _BUY_BUTTON_OFF_TIME = 0.5f;
	private const float _SPIN_BUTTON_AUTOSPIN_ON_TIME = 1f;
	private const float _SPIN_BUTTON_AUTOSPIN_OFF_TIME = 1f;
	private const float _SPIN_BUTTONS_ON_TIME = 0.4f;
	private const float _SPIN_BUTTONS_OFF_TIME = 0.6f;

	private CustomSlotMachineButton _spin;
	private CustomSlotMachineButton _maxBet;
	private CustomSlotMachineButton _buyCoins;
	private CustomSlotMachineButton _payTable;
	private CustomSlotMachineButton _betCycle;
	private CustomSlotMachineButton _betPlus;
	private CustomSlotMachineButton _betMinus;
	private SlotMachine _slotMachine;

	/// <summary>
	/// Count-up state. PayoutAnimation sets it for a win, Update adds frame time until
	/// _winCountUpTime reaches _winCountUpTimeTotal, and ButtonClicked can end it early.
	/// </summary>
	private bool _winCountUp;
	private float _winCountUpTime;
	private float _winCountUpTimeTotal;

	private bool _prevAutoSpin;

	private void Awake()
	{
		_slotMachine = SlotMachine.instance;
		_slotMachine.OnEarlyLoad += OnEnterSlotMachine;
		_slotMachine.OnSpinStarted += OnSpinStarted;
		_slotMachine.OnReelsStopped += OnReelsStopped;
		_slotMachine.OnPayout += OnPayout;
		_slotMachine.OnBeforeFreeSpinsSummary += OnBeforeFreeSpinsSummary;
		UiManager.instance._onPaytableClosed += OnCloseHelpScreen;

		// arm the callback when our slot machine UI gets loaded
		SlotMachine.instance.AddOnUiLoadCallback(OnLoadUi);
	}

	private void OnDestroy()
	{
		_slotMachine.OnEarlyLoad -= OnEnterSlotMachine;
		_slotMachine.OnSpinStarted -= OnSpinStarted;
		_slotMachine.OnReelsStopped -= OnReelsStopped;
		_slotMachine.OnPayout -= OnPayout;
		_slotMachine.OnBeforeFreeSpinsSummary -= OnBeforeFreeSpinsSummary;
		UiManager.instance._onPaytableClosed -= OnCloseHelpScreen;

		SlotMachine.instance.OnLoadUi -= OnLoadUi;  // disarm the callback
	}

	/// <summary>
	/// Any wrapper that is missing, or that has no CustomSlotMachineButton, leaves its field null,
	/// so every other method null-checks before use. Bet-change and buy-button-replacement
	/// subscriptions are made here because they need the loaded UI.
	/// </summary>
	private void OnLoadUi(UiManagerSlotMachine uiManagerSlotMachine)
	{
		UiManagerSlotMachine ui = uiManagerSlotMachine;
		SetupButton(out _spin,    ui._spinButton);
		SetupButton(out _maxBet,  ui._maxBet);
		SetupButton(out _buyCoins, ui._buyCredits);
		SetupButton(out _payTable, ui._payTable);
		SetupButton(out _betCycle, ui._betCycle);
		SetupButton(out _betPlus, ui._betPlus); 
		SetupButton(out _betMinus, ui._betMinus); 
		_slotMachine.OnBetChange += OnBetChange;
		uiManagerSlotMachine._onBuyButtonUpdated += OnBuyButtonUpdated;
	}

	/// <summary>
	/// The out parameter is always assigned: null for a null wrapper, otherwise the GetComponent
	/// result, which may itself be null.
	/// </summary>
	private void SetupButton(out CustomSlotMachineButton customButton, tk2dFcButtonWrapper uiButton)
	{
		if (uiButton == null) {
			customButton = null;
			return;
		}
		customButton = uiButton.GetComponent<CustomSlotMachineButton>();
		if (customButton != null) {
			customButton.OnClick += ButtonClicked;  // internal callback
		}
	}

	private void OnBuyButtonUpdated()
	{
		// The UI manager swapped its buy button, so this re-fetches it and later blinking and
		// highlighting target the new one.
		SetupButton(out _buyCoins, SlotMachine.instance._uiManagerSlotMachine._buyCredits);
	}

	private void OnBetChange()
	{
		// Only refreshes while results are being handled with reels stopped; in any other state
		// the bet buttons keep whatever SetAll last gave them.
		if (_slotMachine._state != SlotMachine.State.HandlingResults || _slotMachine._isSpinning) {
			return;
		}
		if (_betPlus != null) {
			// Plus lights only while a higher bet index exists; minus lights only above index 0.
			if (_slotMachine._model.IsMaxBetIndex()) {
				_betPlus.SetHighlighted(false);
			}
			else {
				_betPlus.SetHighlighted(true);
			}
		}
		if (_betMinus != null) {
			if (_slotMachine._model._currentBetAmountIndex == 0) {
				_betMinus.SetHighlighted(false);
			}
			else {
				_betMinus.SetHighlighted(true);
			}
		}
	}

	private void Update()
	{
		// Example: a spew time of 3 means that after about 3 seconds of accumulated frame time the
		// count-up ends and the buttons relight.
		if (_winCountUp) {
			_winCountUpTime += Time.deltaTime;
			if (_winCountUpTime >= _winCountUpTimeTotal) {
				_winCountUp = false;
				// Spin start doesn't clear _winCountUp, so this state check keeps a late timer
				// from relighting buttons during a spin.
				if (_slotMachine._state == SlotMachine.State.HandlingResults) {
					SetAll(true, false, false);
					// Highlighting is skipped while the button blinks, so an active blink isn't
					// overridden.
					if (_buyCoins != null && !_buyCoins._blinking) {
						_buyCoins.SetHighlighted(true);
					}
				}
			}
		}
		if (_spin != null) {
			// Re-evaluated every frame, so the spin button looks pressed exactly while autospin
			// runs.
			if (_slotMachine._isAutoSpinning) {
				_spin.SetPressedOverride(true);
			}
			else {
				_spin.SetPressedOverride(false);
			}
		}
	}

	private void OnEnterSlotMachine()
	{
		SetAll(GameSettings.instance._isLights ? true : false, true, true);
	}

	private void OnCloseHelpScreen()
	{
		SetAll(true, true, true);
		if (_buyCoins != null && DoBlinkBuyButton()) {
			_buyCoins.StartBlinking(_BUY_BUTTON_ON_TIME, _BUY_BUTTON_OFF_TIME);
		}
	}

	private void OnSpinStarted()
	{
		SetAll(false, true, true);
	}

	private void OnReelsStopped()
	{
	}

	private void OnPayout()
	{
		PayoutAnimation(_slotMachine._model._currentSpinResultSummary._totalPayout);
	}

	private void OnBeforeFreeSpinsSummary(double po)
	{
		PayoutAnimation(po);
	}

	/// <summary>
	/// On a payout of zero or less, the buy button is handled on its own: it blinks if the balance
	/// is low, otherwise it is highlighted, and SetAll then leaves it alone while bet buttons
	/// follow their limits. On a win, everything lights at once and the count-up starts.
	/// </summary>
	private void PayoutAnimation(double totalPayout)
	{
		bool buyButtonAlone = false;

		if (totalPayout <= 0.0) {
			if (_buyCoins != null) {
				buyButtonAlone = true;
				if (DoBlinkBuyButton()) {
					_buyCoins.StartBlinking(_BUY_BUTTON_ON_TIME, _BUY_BUTTON_OFF_TIME);
				}
				else {
					_buyCoins.SetHighlighted(true);
				}
			}
		}
		else {
			_winCountUp = true;
			_winCountUpTime = 0f;
			// The spew duration is computed from the payout alone; the other arguments are fixed.
			_winCountUpTimeTotal = CreditBalance.AnimationTimeForWinAmountSpew(totalPayout, 0, "", BigWinText.BigWinType.None);
		}

		bool alwaysSetBetButton = false;
		if (totalPayout > 0.0) {
			alwaysSetBetButton = true;
		}

		if (buyButtonAlone) {
			SetAll(true, false, alwaysSetBetButton);
		}
		else {
			SetAll(true, true, alwaysSetBetButton);
		}
	}

	/// <summary>
	/// Any custom button click during a count-up stops it at once and relights like Update's
	/// timeout, except that the bet buttons are lit unconditionally.
	/// </summary>
	private void ButtonClicked(CustomSlotMachineButton btn)
	{
		if (_winCountUp) {
			_winCountUp = false;
			_slotMachine.StopCountUp();
			if (_slotMachine._state == SlotMachine.State.HandlingResults) {
				SetAll(true, false, true);
				if (_buyCoins != null && !_buyCoins._blinking) {
					_buyCoins.SetHighlighted(true);
				}
			}
		}
	}

	private void SetAll(bool val, bool effectBuyButton = true, bool effectBetButton = true)
	{
		if (_spin != null) {
			_spin.SetHighlighted(val);
		}
		if (_maxBet != null) {
			_maxBet.SetHighlighted(val);
		}
		if (_payTable != null) {
			_payTable.SetHighlighted(val);
		}
		if (_betCycle != null) {
			_betCycle.SetHighlighted(val);
		}
		if (_betPlus != null) {
			if (effectBetButton) {
				_betPlus.SetHighlighted(val);
			}
			else {
				if (_slotMachine._model.IsMaxBetIndex()) {
					_betPlus.SetHighlighted(false);
				}
				else {
					_betPlus.SetHighlighted(true);
				}
			}
		}
		if (_betMinus != null) {
			if (effectBetButton) {
				_betMinus.SetHighlighted(val);
			}
			else {
				if (_slotMachine._model._currentBetAmountIndex == 0) {
					_betMinus.SetHighlighted(false);
				}
				else {
					_betMinus.SetHighlighted(true);
				}
			}
		}
		if (effectBuyButton && _buyCoins != null) {
			_buyCoins.SetHighlighted(val);
		}
	}

	/// <summary>
	/// Example: 50 credits at a bet of 10 gives 5 bets, which is under 10, so it blinks; 200
	/// credits gives 20, so it doesn't. A bet amount of zero or less returns true without dividing.
	/// </summary>
	private bool DoBlinkBuyButton()
	{
		double amount = _slotMachine._model.GetBetAmount(false);
		if (amount > 0.0) {
			double wager = (double)CreditBalance.instanceTotalCredits._actualCredits / amount;
			return wager < _BUY_BUTTON_BLINK_WAGER;
		}
		return true;
	}
}
