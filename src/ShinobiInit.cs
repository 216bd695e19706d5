/*
 * Drives scatter landing effects and the wild duel bonus hooks for the Shinobi slot. Start
 * registers the spin, reel-stop and symbol-recycle callbacks and the debug buttons, and OnDestroy
 * removes them, splitting on _debugButtonsOnly in the same way. When a reel stops with an
 * important Hi_Scatter landing, symbols on that reel that have a landing animation get it switched
 * on, and their scatter script and mask are recorded. A single PulseCor then pulses the recorded
 * scatters every _scatterPulseInterval until reel 4 has stopped. DisableScatterVfx then fades the
 * rings, hides the masks and empties both lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ShinobiInit : MonoBehaviour
{
    [SerializeField]
    public StringReference _keyWin = null;
    [SerializeField]
    private bool _disableCoinAddAnimationForLastWin = false;
    [SerializeField]
    private float _scatterPulseInterval;
    [SerializeField]
    private bool _ignoreLandAnimationOnQuickStop = false;
    [SerializeField]
    private bool _debugButtonsOnly = false;

    /// <summary>
    /// Filled by OnReelStop and emptied by DisableScatterVfx. Both stay null when _debugButtonsOnly
    /// is set, because Start returns before creating them.
    /// </summary>
    private List<ShinobiScatter> _scatters;
    private List<GameObject> _masks;
    private Coroutine _pulseCor = null;
    /// <summary>
    /// _endPulse is true only after reel 4 stops. _forcePulse asks for one more pulse after a new
    /// landing, even if reel 4 has already stopped.
    /// </summary>
    private bool _endPulse = false;
    private bool _forcePulse = false;

    private CustomRandomSymbolsWithConditions _wildDuel = null;
    private SlotMachine _slotMachine;
    [SerializeField]
    public string _wildDuelName = "Wild Duel";

    private void Start()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        _slotMachine = SlotMachine.instance;
        _slotMachine._model.OnSpinReels += OnSpinReels;

        _wildDuel = _slotMachine._model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();

        // A forced Bonus win counts as achieved once the wild duel mechanic has triggered.
        Brain.instance._slotMachineModel._symbolCollectionManagerModel._forcedWinMechanic.Add(ForcedWinType.Bonus, () =>
        {
            return _wildDuel._triggered;
        });

        // In debug-only mode the scatter effects and the last-win animation change are skipped.
        // OnDestroy returns at the same point, so it only undoes what was set up.
        if (_debugButtonsOnly)
        {
            return;
        }

        if (_disableCoinAddAnimationForLastWin && CreditBalance.instanceLastWin != null)
        {
            // Set back to true in OnDestroy under the same condition.
            CreditBalance.instanceLastWin._useAddAnimation = false;
        }

        _scatters = new List<ShinobiScatter>();
        _masks = new List<GameObject>();
        _slotMachine.OnReelStop += OnReelStop;
        ReelManagerView.instance.AddOnCycleSymbolCallback(OnCycleSymbol);
    }

    private void OnDestroy()
    {
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
        _slotMachine._model.OnSpinReels -= OnSpinReels;
        Brain.instance._slotMachineModel._symbolCollectionManagerModel._forcedWinMechanic.Remove(ForcedWinType.Bonus);

        if (_debugButtonsOnly)
        {
            return;
        }

        StopAllCoroutines();

        if (_disableCoinAddAnimationForLastWin && CreditBalance.instanceLastWin != null)
        {
            CreditBalance.instanceLastWin._useAddAnimation = true;
        }

        _slotMachine.OnReelStop -= OnReelStop;
        ReelManagerView.instance.RemoveOnCycleSymbolCallback(OnCycleSymbol);
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        buttons.Add(debug.AddButton(_wildDuelName, () =>
        {
            // With server spins the bonus is forced through the server path; otherwise the wild
            // duel mechanic is triggered locally.
            if(ServerSpinsManager.UseServerSpins)
            {
                h.ForceBonusGame();
            }
            else
            {
                h.MechanicsTriggered<CustomRandomSymbolsWithConditions>();
            }
            
        }));

        buttons.Add(debug.AddButton("Free Spins", h.ForceScatters));

        buttons.Add(debug.AddButton("Key Win", () =>
        {
            CudlrMelroNor.ReplaySpin(new string[] { _keyWin.Value });
        }));
    }

    private void OnSpinReels()
    {
        // A triggered wild duel is reported to the model as a played bonus game when the reels
        // spin.
        if (_wildDuel._triggered)
        {
            _slotMachine._model.OnBonusGamePlayed(true);
        }
    }

    private void OnCycleSymbol(int reelId, ReelSymbol symbol, SymbolSpriteData spriteData)
    {
        ReelSymbol2D sym = symbol as ReelSymbol2D;
        if (sym != null)
        {
            // disable mask again on recycle
            SymbolAnimation animationController = sym._symbolAnimation;
            // Masks switched on by OnReelStop would otherwise stay visible on recycled symbols.
            if (animationController != null && animationController._mask != null)    // for currently active, the script will enable it
            {
                animationController._mask.gameObject.SetActive(false);
            }
        }
    }

    private void OnReelStop(int reelId)
    {
        // Any reel other than 4 clears the flag, so pulsing continues until the reel with id 4
        // stops.
        _endPulse = reelId == 4;
        bool forwardOnly = _slotMachine._model.HasImportantLandingSymbol(reelId, SymbolValue.Hi_Scatter);
        if (!forwardOnly)
        {
            return;
        }

        ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(reelId, false);
        bool shouldRunPulse = false;
        for (int i = 0; i < symbols.Length; ++i)
        {
            // With this option set and a quick stop, every symbol is skipped, so no landing
            // animation plays and no pulse starts.
            if (_ignoreLandAnimationOnQuickStop && _slotMachine._didQuickStop)
            {
                continue;
            }

            // find scatters
            ReelSymbol2D sym = symbols[i] as ReelSymbol2D;
            SymbolAnimation animationController = sym._symbolAnimation;
            if (animationController != null)
            {
                // play land animation
                GameObject landAnim = animationController._landingAnimation;
                if (landAnim != null)
                {
                    shouldRunPulse = true;
                    // Makes PulseCor run at least one more pulse even when _endPulse is already
                    // true, for example for a scatter landing on reel 4.
                    _forcePulse = true;
                    landAnim.SetActive(true);

                    // this script holds pulse wave and ring fade functionality
                    ShinobiScatter comp = landAnim.GetComponent<ShinobiScatter>();
                    if (comp != null)
                    {
                        _scatters.Add(comp);
                    }

                    // enable the mask
                    FCSymbolMask mask = animationController._mask;
                    if (mask != null)
                    {
                        _masks.Add(mask.gameObject);
                        mask.gameObject.SetActive(true);
                        // Centred between the symbols at indices 1 and 2 of this reel; for
                        // example, positions at y=0 and y=-2 give y=-1.
                        Vector3 lastPos = symbols[1].transform.position;
                        Vector3 firstPos = symbols[2].transform.position;
                        Vector3 middlePos = (lastPos + firstPos) / 2F;
                        mask.transform.position = middlePos;    // position it between rows 1 and 2
                    }
                }
            }
        }

        // Only one pulse coroutine runs at a time. Later landings add to _scatters and are picked
        // up by the running loop.
        if (shouldRunPulse && _pulseCor == null)
        {
            _pulseCor = StartCoroutine(PulseCor());

        }
    }

    private void DisableScatterVfx()
    {
        for (int i = 0; i < _scatters.Count; ++i)
        {
            if (_scatters[i] == null)
            {
                Debug.LogError("ShinobiInit.DisableScatterVfx: _scatters[" + i + "] is null");
            }
            _scatters[i].FadeRing(0F);
        }
        for (int i = 0; i < _masks.Count; ++i)
        {
            if (_masks[i] == null)
            {
                Debug.LogError("ShinobiInit.DisableScatterVfx: _masks[" + i + "] is null");
            }
            _masks[i].SetActive(false);
        }
        _masks.Clear();
        _scatters.Clear();
    }

    private void PulseScatters()
    {
        for (int i = 0; i < _scatters.Count; ++i)
        {
            _scatters[i].PulseWave();
        }
    }

    private IEnumerator PulseCor()
    {
        // Example: reels 0-3 stop with scatters and the pulses repeat. Reel 4 then stops without
        // one, so after the current wait the loop exits and the effects are removed.
        while (!_endPulse || _forcePulse)
        {
            _forcePulse = false;
            PulseScatters();
            yield return new WaitForSeconds(_scatterPulseInterval);
        }

        DisableScatterVfx();
        // Cleared so the next scatter landing can start a new coroutine.
        _pulseCor = null;
    }
}
