/*
 * Survivor select screen. While it exists it blocks other windows and holds the UI in full-screen
 * state. OnSelect applies the chosen survivor: it swaps symbol skins, points the respin,
 * bonus-point and trigger logic at a fixed symbol, then destroys the screen. OnDestroy undoes the
 * UI changes and restarts auto spin if it was running.
 */
using UnityEngine;

public class SurvivorsIntro : MonoBehaviour
{
    const string TAG = "";

    bool _debug = false;

    [SerializeField] GameObject _skipButton;

    bool _selected = false;

    /// <summary>
    /// Set by the opener through SetSourceFromClick; OnDestroy uses it to decide whether to fade
    /// the slot machine UI back in.
    /// </summary>
    bool _fromClick;

    bool _skipped;

    int _selectedOption;

    void Awake()
    {
        WindowManager.instance.AddWindowBlock("Survivor select");
        if (UiManager.instance != null)
        {
            UiManager.instance._state = UiState.FullScreenWindow;
            UiManager.instance._lastState = UiState.SlotMachine;
        }
        else
        {
            _debug = true;
        }
    }

    void Start()
    {
        
    }

    void OnDestroy()
    {
        if (LobbyTopBar.instance != null)
        {
            LobbyTopBar.instance.SetUIAlpha(1f, 0f);
        }

        SlotMachine slotMachine = SlotMachine.instance;
        if (slotMachine != null)
        {
            if (_fromClick)
            {
                slotMachine._uiManagerSlotMachine.SetUIAlpha(1f, 0f);
            }

            // Auto spin resumes after a short delay rather than in the same frame as the teardown.
            if (slotMachine._isAutoSpinning)
            {
                slotMachine.StopCountUp();
                HelperMethods.CallAfterDelay(slotMachine.TrySpinAgain, 0.25f, false);
            }
        }

        if (UiManager.instance != null)
        {
            UiManager.instance._state = UiState.SlotMachine;
            UiManager.instance._lastState = UiState.SlotMachine;
        }

        WindowManager.instance.RemoveWindowBlock("Survivor select complete");
    }

    void Update()
    {
        // Re-applied every frame so the full-screen state holds while the screen is open.
        if (UiManager.instance != null)
        {
            UiManager.instance._state = UiState.FullScreenWindow;
            UiManager.instance._lastState = UiState.SlotMachine;
        }
    }

    public void OnSelect(int option)
    {
        _selectedOption = option;

        _skipButton.SetActive(true);
        // Called before any GetSkin or SetSkin below, so those read and change the skins it
        // leaves.
        SymbolAnimationSkinOverrides.instance.SetDefault();

        // et is always Mid7. pp is the chosen survivor's symbol: options 0, 1, 2 and 3 give Mid7,
        // Mid6, Mid5 and Mid4, and any other option keeps Mid7.
        var et = SymbolValue.Mid7;
        var pp = SymbolValue.Mid7;
        switch (_selectedOption)
        {
            case 0:
                pp = SymbolValue.Mid7;
                break;
            case 1:
                pp = SymbolValue.Mid6;
                break;
            case 2:
                pp = SymbolValue.Mid5;
                break;
            case 3:
                pp = SymbolValue.Mid4;
                break;
        }

        SlotMachine slotMachine = SlotMachine.instance;
        DarkSymbolsWhenNotInPaylines mechanicsView = slotMachine.GetMechanicsView<DarkSymbolsWhenNotInPaylines>();
        // Dark-symbol dimming is cleared on every visible symbol only when that view exists.
        if (mechanicsView != null)
        {
            for (int reelIndex = 0; reelIndex < ReelManagerView.instance._NumReels; reelIndex++)
            {
                ReelSymbol[] reelSymbols = ReelManagerView.instance.GetSymbols(reelIndex);
                for (int j = 0, n=reelSymbols.Length; j < n; j++)
                {
                    ReelSymbol reelSymbol = reelSymbols[j];
                    mechanicsView.ResetSymbol(reelSymbol);
                }
            }
        }

        CustomRespins respinMechanic = slotMachine._model.GetCustomMechanics<CustomRespins>();
        if (respinMechanic != null)
        {
            respinMechanic.SetSymbol(et);
        }

        CustomBonusPoints bonusPointsMechanic = slotMachine._model.GetCustomMechanics<CustomBonusPoints>();
        if (bonusPointsMechanic != null)
        {
            // The list is emptied rather than appended to, so et ends up as the only bonus-credit
            // symbol.
            bonusPointsMechanic._bonusCreditSymbols.Clear();
            bonusPointsMechanic._bonusCreditSymbols.Add(et);
        }

        SurvivorsBonusTriggerView surv = SurvivorsBonusTriggerView.instance;
        if (surv != null)
        {
            surv.SetSelection(pp);
        }

        // Flags every 2D symbol's skin components, and the special off-screen camera renders, as
        // dirty ahead of the skin changes below.
        MarkAllSymbolSkinsAsDirty();

        OffScreenCameras.instance.MarkDirty(_ => _._source == OffScreenCameras.AnimationSource.Special);

        SwapSymbols(pp, et);

        // This is read after the swap, so et now carries pp's names. Option 2 gives et Mid5's name
        // plus the suffix r, while option 0 leaves et's own name plus r.
        SymbolAnimationSkinOverrides.SkinSettings skinSettings = SymbolAnimationSkinOverrides.instance.GetSkin(et);
        string symName = skinSettings._name;
        string symSymbolName = skinSettings._symbolName;

        SymbolAnimationSkinOverrides.instance.SetSkin(et, symName + "r", string.Empty, symSymbolName);

        TrackingEngine.UploadEvent(new TrackingEvent(TrackingEventCategory.debug, TrackingEventType.info)
        {
            sub6 = "SurvivorsIntro.OnSelect",
            val = option,
            txt_val = pp.ToString()
        }, true);

        // Destroying the object triggers OnDestroy, which restores the UI state.
        Destroy(gameObject);
    }

    public void SkipAnimation()
    {

    }

    private void SwapSymbols(SymbolValue sv1, SymbolValue sv2)
    {
        // Equal values would swap a skin with itself, so nothing happens; this is the option 0
        // case.
        if (sv1 != sv2)
        {
            SymbolAnimationSkinOverrides.SkinSettings sp1 = SymbolAnimationSkinOverrides.instance.GetSkin(sv1);
            SymbolAnimationSkinOverrides.SkinSettings sp2 = SymbolAnimationSkinOverrides.instance.GetSkin(sv2);

            string sv1Name = sp1._name;
            string sv2Name = sp2._name;

            string sv1SymbolName = sp1._symbolName;
            string sv2SymbolName = sp2._symbolName;

            // Both skins are read before either is written, so the second SetSkin still uses sv1's
            // original names.
            SymbolAnimationSkinOverrides.instance.SetSkin(sv1, sv2Name, string.Empty, sv2SymbolName);
            SymbolAnimationSkinOverrides.instance.SetSkin(sv2, sv1Name, string.Empty, sv1SymbolName);
        }

    }

    private void MarkAllSymbolSkinsAsDirty()
    {
        for (int reelIndex = 0; reelIndex < ReelManagerView.instance._NumReels; reelIndex++)
        {
            ReelSymbol[] reelSymbols = ReelManagerView.instance.GetSymbols(reelIndex);
            for (int j = 0, n=reelSymbols.Length; j < n; j++)
            {
                ReelSymbol reelSymbol = reelSymbols[j];

                ReelSymbol2D reelSymbol2D = reelSymbol as ReelSymbol2D;
                // Only 2D reel symbols carry a SymbolAnimation; other kinds are skipped.
                if (reelSymbol2D != null)
                {
                    SymbolAnimation symbolAnimation = reelSymbol2D._symbolAnimation;
                    if (symbolAnimation != null)
                    {
                        SymbolAnimationSkin symbolAnimationSkin = symbolAnimation.GetComponent<SymbolAnimationSkin>();
                        if (symbolAnimationSkin != null)
                        {
                            symbolAnimationSkin.SetDirty();
                        }

                        SMBCustomSymbolAnimationSkin customSymbolAnimationSkin = symbolAnimation.GetComponent<SMBCustomSymbolAnimationSkin>();
                        if (customSymbolAnimationSkin != null)
                        {
                            customSymbolAnimationSkin.SetDirty();
                        }
                    }
                }
            }
        }
    }

    public void SetSourceFromClick(bool fromClick)
    {
        _fromClick = fromClick;
    }

    /// <summary>
    /// Chooses option 0, the survivor whose symbol is et itself.
    /// </summary>
    private void FcSimulateAllOnDialogCloseHandler()
    {
        OnSelect(0);
    }
}
