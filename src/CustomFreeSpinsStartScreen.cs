/*
 * Shows a screen before free spins, chosen by `_type`, and applies what the player picked or won
 * to the free spins mechanics. `Awake` registers blocking callbacks on the slot machine, either at
 * free spins start or after paylines, and each runs `ScreenCor`. `ScreenCor` builds the screen,
 * blocks other windows, waits until the screen is no longer shown, runs `ProcessResults`, then
 * cleans up. Selection callbacks save the picked option and multiplier in fields that
 * `ProcessResults` reads later. Simulator callbacks skip the UI and set results directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CustomFreeSpinsStartScreen : MonoBehaviour
{
    /// <summary>
    /// `None` is rejected in `Awake`. `Multiplier` and `Generic` use the pick screen, `BonusPrize`
    /// the lights wheel, `StaticScreen` the static prefab, and `MiniGame` the theme's mini game
    /// prefab.
    /// </summary>
    public enum FreeSpinSelectionType
    {
        None,
        Multiplier,
        BonusPrize,
        StaticScreen,
        MiniGame,
        Generic
    }

    public FreeSpinSelectionType _type = FreeSpinSelectionType.None;

    [SerializeField]
    private OptionPickScreen _pickScreenPrefab;

    [SerializeField]
    private LightsWheelSelection _lightsWheelPrefab;

    [SerializeField]
    private StaticFeatureStartScreen _staticScreenPrefab;

    public string _defaultSkinName;
    /// <summary>
    /// Seconds `ProcessResults` waits for a `StaticScreen` before free spins continue.
    /// </summary>
    public float _startShowDelay = 2f;
    /// <summary>
    /// If true, the screen appears after payline results instead of at free spins start, and the
    /// free spin counter text is held back meanwhile.
    /// </summary>
    public bool _showAfterPaylines;
    /// <summary>
    /// Used only with `_showAfterPaylines`; it shows the screen again when free spins are
    /// retriggered.
    /// </summary>
    public bool _showOnRetrigger;
    public bool _playIntroMusic = true;

    /// <summary>
    /// The pick screen fills these fields through `OptionOnSelect`, and `ProcessResults` applies
    /// them once the window closes.
    /// </summary>
    private string _selectedOption;
    private FreeSpinsWithMultipliers.Multipliers _selectedMultiplier;

    private SlotMachine _slotMachine;
    private FreeSpinsWithMultipliers _freeSpinsWithMultipliers;
    private CustomFreeSpinSymbolReward _freeSpinSymbolReward;

    /// <summary>
    /// Raised only for `Generic` screens, passing the button the player chose on to outside
    /// listeners.
    /// </summary>
    public event Action<CustomFreeSpinsStartScreen, OptionPickScreenButton> OnOptionSelect;

    private void Awake()
    {
        // An unset type destroys the component before any subscription, so `OnDestroy` must not
        // assume `_slotMachine` was assigned in that case.
        if (_type == FreeSpinSelectionType.None)
        {
            FC.Debug.LogError("CustomFreeSpinsStartScreen: NO FreeSpinSelectionType SET! ABORT!");
            Destroy(gameObject);
            return;
        }

        _slotMachine = SlotMachine.instance;

        // Mechanics are looked up per type. A missing mechanic is only logged, so later uses of
        // these fields depend on it being configured.
        switch (_type)
        {
            case FreeSpinSelectionType.Multiplier:
                _freeSpinsWithMultipliers = _slotMachine._model.GetCustomMechanics<FreeSpinsWithMultipliers>();
                if (_freeSpinsWithMultipliers == null)
                {
                    FC.Debug.LogError("CustomFreeSpinsStartScreen: FreeSpinsWithMultipliers not set.");
                }

                _slotMachine.OnEndFreeSpins += OnEndFreeSpinsMultiplier;
                break;
            case FreeSpinSelectionType.BonusPrize:
                _freeSpinSymbolReward = _slotMachine._model.GetCustomMechanics<CustomFreeSpinSymbolReward>();
                if (_freeSpinSymbolReward == null)
                {
                    FC.Debug.LogError("CustomFreeSpinsStartScreen: CustomFreeSpinSymbolReward not set.");
                }

                break;
            case FreeSpinSelectionType.StaticScreen:
                _slotMachine.OnEndFreeSpins += OnEndFreeSpinsStatic;
                break;
        }

        if (_showAfterPaylines)
        {
            // The flag is cleared again in `OnDestroy`, which checks the same `_showAfterPaylines`
            // branch so both sides stay paired.
            _slotMachine._uiManagerSlotMachine._dontUpdateFreeSpinTextOnFreeSpinWon = true;
            _slotMachine.OnAfterShowPaylineResultsBlocking.Add(OnAfterShowPaylineResultsBlocking);
        }
        else
        {
            _slotMachine.OnStartFreeSpinsBlocking.Add(OnStartFreeSpinsBlocking);
        }

        // Simulator and model end-of-spin hooks are set for every type, so the results are applied
        // even when no screen is shown.
        _slotMachine.OnStartFreeSpinsBlockingSimulator += OnStartFreeSpinsBlockingSimulator;

        _slotMachine._model.OnEndOfSpin += ModelOnOnEndOfSpin;
    }

    private void OnDestroy()
    {
        _slotMachine.OnStartFreeSpinsBlockingSimulator -= OnStartFreeSpinsBlockingSimulator;

        _slotMachine._model.OnEndOfSpin -= ModelOnOnEndOfSpin;

        if (_showAfterPaylines)
        {
            _slotMachine._uiManagerSlotMachine._dontUpdateFreeSpinTextOnFreeSpinWon = false;
            _slotMachine.OnAfterShowPaylineResultsBlocking.Remove(OnAfterShowPaylineResultsBlocking);
        }
        else
        {
            _slotMachine.OnStartFreeSpinsBlocking.Remove(OnStartFreeSpinsBlocking);
        }

        // Unsubscribes only the `OnEndFreeSpins` handler that `Awake` added for this type.
        if (_type == FreeSpinSelectionType.Multiplier)
        {
            _slotMachine.OnEndFreeSpins -= OnEndFreeSpinsMultiplier;
        }
        else if (_type == FreeSpinSelectionType.StaticScreen)
        {
            _slotMachine.OnEndFreeSpins -= OnEndFreeSpinsStatic;
        }
    }

    /// <summary>
    /// In simulator runs, a paid spin that awards free spins makes a new wheel model from the
    /// prefab's weights text and stores its total winnings as the symbol reward.
    /// </summary>
    private void ModelOnOnEndOfSpin()
    {
        if (SlotMachine.instance._simulatorAnyRunning == true)
        {
            if (_slotMachine._model._currentSpinResultSummary._freeSpins > 0)
            {
                if (_slotMachine._model._spinType == SlotMachineModel.SpinType.Paid)
                {
                    if (_lightsWheelPrefab != null)
                    {
                        var temp = new LightsWheelSelectionModel(_lightsWheelPrefab._weights.text);
                        OnSpinResultsCalculated(temp._totalWinnings);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The simulator stands in for the screen. For `Multiplier` it sets a random starting option,
    /// and for `BonusPrize` it computes the wheel's winnings without showing the wheel.
    /// </summary>
    private void OnStartFreeSpinsBlockingSimulator(FullSpinData input)
    {
        if (_type == FreeSpinSelectionType.Multiplier)
        {
            _selectedMultiplier = FreeSpinsWithMultipliers.Multipliers.END;

            if (_selectedMultiplier == FreeSpinsWithMultipliers.Multipliers.END)
            {
                // The `END` assignment makes this branch run every time. The integer
                // `Random.Range` excludes 5, so one of enum values 0 to 4 is picked.
                _selectedMultiplier = (FreeSpinsWithMultipliers.Multipliers) UnityEngine.Random.Range(0,5);
            }

            _freeSpinsWithMultipliers.SetStartingOption(_selectedMultiplier);
        }
        else if (_type == FreeSpinSelectionType.BonusPrize)
        {
            if (SlotMachine.instance._gameplaySimulator)
            {
                var temp = new LightsWheelSelectionModel(_lightsWheelPrefab._weights.text);
                OnSpinResultsCalculated(temp._totalWinnings);
            }
        }
    }

    private IEnumerator OnStartFreeSpinsBlocking(int numFreeSpins)
    {
        yield return StartCoroutine(ScreenCor());
    }

    /// <summary>
    /// Shows the screen only on a first free spins win, or on a retrigger when `_showOnRetrigger`
    /// is set. Otherwise the blocking step ends at once.
    /// </summary>
    private IEnumerator OnAfterShowPaylineResultsBlocking()
    {
        if (_slotMachine.WonFreeSpins() || (_slotMachine.WonMoreFreeSpins() && _showOnRetrigger))
        {
            yield return StartCoroutine(ScreenCor());
        }
    }

    /// <summary>
    /// If `CreateScreen` returns null, the coroutine ends without blocking windows or processing
    /// results.
    /// </summary>
    private IEnumerator ScreenCor()
    {
        GameObject selectionScreen = CreateScreen();

        if (selectionScreen == null)
        {
            yield break;
        }

        WindowManager.instance.AddWindowBlock("CustomFreeSpinsStartScreen");

        iWindow selectionWindow = selectionScreen.GetComponent<iWindow>();

        // Waits one frame so the first `Shown()` check runs a frame after the screen was created
        // and shown.
        yield return 1;

        while (selectionWindow.Shown())
        {
            yield return 1;
        }

        // `MiniGame` screens are neither hidden nor destroyed here; only the other types are
        // cleaned up by this coroutine.
        if (_type != FreeSpinSelectionType.MiniGame)
            selectionWindow.Hide();

        // Results are applied after `Hide` but before `Destroy`, while the screen object still
        // exists.
        yield return StartCoroutine(ProcessResults());

        if (_type != FreeSpinSelectionType.MiniGame)
            Destroy(selectionScreen);

        // Removes the same block key added above, so other windows can open again.
        WindowManager.instance.RemoveWindowBlock("CustomFreeSpinsStartScreen");
    }

    /// <summary>
    /// Creates and shows the screen for `_type` and returns its GameObject. A missing prefab
    /// returns null after logging, and types with no case fall through to the null log.
    /// </summary>
    private GameObject CreateScreen()
    {
        GameObject screen = null;

        switch (_type)
        {
            case FreeSpinSelectionType.Multiplier:
            case FreeSpinSelectionType.Generic:
                if (_pickScreenPrefab == null)
                {
                    FC.Debug.LogError("Pick screen not set.");
                    return null;
                }

                // The winning free spins paylines are shown before the pick window opens.
                List<PaylineResult> freeSpinsResults = _slotMachine._model._currentSpinResultSummary._freeSpinsPaylines;
                PaylineController.instance.ShowPaylineResults(freeSpinsResults, false, false, false, true);

                OptionPickScreen pickWindow = Instantiate(_pickScreenPrefab);

                // `Multiplier` picks are stored for `ProcessResults`, while `Generic` picks are
                // only forwarded through `OnOptionSelect`.
                if (_type == FreeSpinSelectionType.Multiplier)
                {
                    pickWindow.OnOptionSelect += OptionOnSelect;
                }
                else if (_type == FreeSpinSelectionType.Generic)
                {
                    pickWindow.OnOptionSelect += GenericOptionOnSelect;
                }

                screen = pickWindow.gameObject;
                pickWindow.Show();

                break;
            case FreeSpinSelectionType.BonusPrize:
                if (_lightsWheelPrefab == null)
                {
                    FC.Debug.LogError("LightsWheelSelection not set.");
                    return null;
                }

                if (_playIntroMusic == true)
                {
                    // The callback stores the audio source in the wheel's static
                    // `_entranceBgmSource` field.
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bonusEntranceBgm, 0, 1, (src => { LightsWheelSelection._entranceBgmSource = src; }), null, 0, 1, 0,
                        null, AudioPlayer.SoundGroup.Important, 0, false);
                }

                LightsWheelSelection m = Instantiate(_lightsWheelPrefab);
                screen = m.gameObject;

                // The wheel reports its computed winnings through this event, which sets the
                // reward in `OnSpinResultsCalculated`.
                m.OnSpinResultsCalculated += OnSpinResultsCalculated;
                m.Show();
                break;
            case FreeSpinSelectionType.StaticScreen:
                if (_staticScreenPrefab == null)
                {
                    FC.Debug.LogError("StaticFreeSpinStartScreen not set.");
                    return null;
                }

                if (_playIntroMusic == true)
                {
                    AudioPlayer.instance.PlaySoundEffect(AudioPlayer.instance._globalAudio._bonusEntranceBgm, 0, 1);
                }

                var staticStartScreen = Instantiate(_staticScreenPrefab);
                screen = staticStartScreen.gameObject;

                staticStartScreen.Show(false);
                break;
            case FreeSpinSelectionType.MiniGame:
                var miniGame = Instantiate(_slotMachine._themeConfig._genericMiniGamePrefab);
                screen = miniGame.gameObject;
                break;
        }

        if (screen == null)
        {
            FC.Debug.LogError("Screen not created or not assigned.");
        }

        return screen;
    }

    /// <summary>
    /// Applies the outcome per type: `BonusPrize` signals that bonus spins are done, `Multiplier`
    /// saves and applies the choice and reskins the wild, and `StaticScreen` only waits
    /// `_startShowDelay`.
    /// </summary>
    private IEnumerator ProcessResults()
    {
        switch (_type)
        {
            case FreeSpinSelectionType.BonusPrize:
                _freeSpinSymbolReward.InvokeBonusSpinsDone();
                break;
            case FreeSpinSelectionType.Multiplier:
                // The chosen multiplier is saved to persisted data and set on the mechanics, then
                // the wild symbol's skin is switched to the picked option id.
                PersistedDataChangeInfoCustomFreeSpinsMultiplier.SetMultipliers(Brain.instance, _selectedMultiplier);
                _freeSpinsWithMultipliers.SetStartingOption(_selectedMultiplier);

                var wild = SymbolAnimationSkinOverrides.instance;
                wild.SetSkin(SymbolValue.Hi_Wild, _selectedOption, string.Empty, string.Empty);
                break;
            case FreeSpinSelectionType.StaticScreen:
                yield return new WaitForSeconds(_startShowDelay);
                break;
        }
    }

    /// <summary>
    /// Restores the wild skin to `_defaultSkinName` when free spins end, undoing the skin set in
    /// `ProcessResults`.
    /// </summary>
    private void OnEndFreeSpinsMultiplier(double freeSpinPayout)
    {
        var wild = SymbolAnimationSkinOverrides.instance;
        wild.SetSkin(SymbolValue.Hi_Wild, _defaultSkinName, string.Empty, string.Empty);
    }

    /// <summary>
    /// Restarts music track 0 after static screen free spins, but only when the theme has music
    /// configured.
    /// </summary>
    private void OnEndFreeSpinsStatic(double freeSpinPayout)
    {
        if (_slotMachine._themeConfig._music != null)
        {
            MusicController.instance.PlayMusic(0);
        }
    }

    /// <summary>
    /// Only stores the choice; nothing is applied until the window closes and `ProcessResults`
    /// runs.
    /// </summary>
    private void OptionOnSelect(OptionPickScreenButton option)
    {
        _selectedOption = option._pickOptionId;
        _selectedMultiplier = option._multiplier;
    }

    private void GenericOptionOnSelect(OptionPickScreenButton option)
    {
        if (OnOptionSelect != null)
        {
            OnOptionSelect(this, option);
        }
    }

    /// <summary>
    /// Shared by the wheel event and both simulator paths; each call overwrites the reward with the
    /// latest total.
    /// </summary>
    private void OnSpinResultsCalculated(double totalWinnings)
    {
        _freeSpinSymbolReward._coinRewardForSymbol = totalWinnings;
    }

    /// <summary>
    /// Maps a colour option id to a multiplier set, for example "red" gives `x3x5x8`. Any unknown
    /// id returns the lowest set, `x2x3x5`.
    /// </summary>
    private FreeSpinsWithMultipliers.Multipliers OptionToModel(string id)
    {
        switch (id)
        {
            case "white":
                return FreeSpinsWithMultipliers.Multipliers.x10x15x30;
            case "blue":
                return FreeSpinsWithMultipliers.Multipliers.x8x10x15;
            case "black":
                return FreeSpinsWithMultipliers.Multipliers.x5x8x10;
            case "red":
                return FreeSpinsWithMultipliers.Multipliers.x3x5x8;
            case "yellow":
                return FreeSpinsWithMultipliers.Multipliers.x2x3x5;
            default:
                return FreeSpinsWithMultipliers.Multipliers.x2x3x5;
        }
    }
}
