/*
 * Picks one symbol from a weighted shuffle bag when a spin wins free spins, and switches the reels
 * to the special strip tied to that symbol for the free spins. DeterminePickedSymbol sets the
 * shared _pickedSymbol. It takes the pick from the linked server spin, from a one-shot
 * debug-forced pick, or from the bag, and returns None when no free spins were won.
 * OnBeforeFinalBoardGeneration later reads _pickedSymbol to turn the special reels on. It keeps
 * them on through _active until the model no longer reports free spinning or won free spins. The
 * debug buttons hand a predicate to the debug handler, and a matching local pick is kept so the
 * next real pick returns the same symbol.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class CustomFreeSpinsReelStripPick : CustomMechanics
{

    /// <summary>
    /// Each entry's symbol goes into the bag with its weight; only Mid7, Mid6, Mid5 and Mid4 map to
    /// a special strip, and any other symbol logs an error and falls back to the normal reel set.
    /// </summary>
    public SymbolValueWeightPair[] _symbolWeights;
    /// <summary>
    /// Every draw, whether from DeterminePickedSymbol, GetRandomPickableSymbol or a debug check,
    /// advances this same bag.
    /// </summary>
    private URandom.ShuffleBagCollection<SymbolValue> _symbolShuffleBagCollection;
  
    /// <summary>
    /// The debug predicates read this field when they run, not when they were created, so the last
    /// pressed button decides which symbol is checked.
    /// </summary>
    private SymbolValue _debugForcedSymbol;
    /// <summary>
    /// Holds a locally picked symbol that matched a debug request; DeterminePickedSymbol uses it
    /// once and resets it to None.
    /// </summary>
    private SymbolValue _forcePickedSymbol;
    /// <summary>
    /// True from the board generation that switched the special reels on until the one that
    /// switches them off again.
    /// </summary>
    private bool _active;
    private bool _useNewFlow;

    /// <summary>
    /// None on any spin that did not win free spins.
    /// </summary>
    public SymbolValue _pickedSymbol { get; private set; }

    #region initialize and base functions

    protected override void Init()
    {
        base.Init();

        if (Core.Exists<SlotMachineFlow>())
        {
            _useNewFlow = true;
        }

        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;

        // The bag draws from the shared game random generator, so its sequence follows that
        // generator's state.
        _symbolShuffleBagCollection = new URandom.ShuffleBagCollection<SymbolValue>(Brain.instance._rnd._rand);

        for (int i = 0, n = _symbolWeights.Length; i < n; i++)
        {
            _symbolShuffleBagCollection.Add(_symbolWeights[i]._symbolValue, _symbolWeights[i]._weight);
        }
    }

    public override void Unload()
    {
        _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
        // Switches special reels off so the reel set is not left on a special strip after
        // unloading mid-feature.
        _model._symbolCollectionManagerModel.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    public SymbolValue GetRandomPickableSymbol()
    {
        // Draws from the same bag as the real pick, so calling this changes which symbol the next
        // real pick gets.
        return _symbolShuffleBagCollection.Next();
    }

    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        SymbolCollectionManagerModel symbolCollection = _model._symbolCollectionManagerModel;

        buttons.Add(debug.AddButton("Force " + symbolCollection.GetNameForSymbolId(SymbolValue.Mid7) + " Free Spins", () => {
            _debugForcedSymbol = SymbolValue.Mid7;
            h.ForceCustom(() => CheckForcedSymbol(_debugForcedSymbol));
        }));

        buttons.Add(debug.AddButton("Force " + symbolCollection.GetNameForSymbolId(SymbolValue.Mid6) + " Free Spins", () => {
            _debugForcedSymbol = SymbolValue.Mid6;
            h.ForceCustom(() => CheckForcedSymbol(_debugForcedSymbol));
        }));

        buttons.Add(debug.AddButton("Force " + symbolCollection.GetNameForSymbolId(SymbolValue.Mid5) + " Free Spins", () => {
            _debugForcedSymbol = SymbolValue.Mid5;
            h.ForceCustom(() => CheckForcedSymbol(_debugForcedSymbol));
        }));

        buttons.Add(debug.AddButton("Force " + symbolCollection.GetNameForSymbolId(SymbolValue.Mid4) + " Free Spins", () => {
            _debugForcedSymbol = SymbolValue.Mid4;
            h.ForceCustom(() => CheckForcedSymbol(_debugForcedSymbol));
        }));
    }

    /// <summary>
    /// With server spins this only compares against the linked next spin and stores nothing,
    /// returning false when no spin is linked. Otherwise it runs a full pick, which draws from the
    /// bag and overwrites _pickedSymbol. On a match it stores the symbol so the following
    /// DeterminePickedSymbol call returns it again instead of drawing anew.
    /// </summary>
    private bool CheckForcedSymbol(SymbolValue symbol)
    {
        if (_model._themeConfig._useServerSpins)
        {
            ServerSpin spin = ServerSpinsManager.GetLinkedNextSpin();
            if (spin != null)
            {
                return spin._freeSpinsReelStripPickSymbol == symbol;
            }
            
            return false;
        }

        SymbolValue pickedSymbol = DeterminePickedSymbol();

        if (pickedSymbol == symbol)
        {
            _forcePickedSymbol = symbol;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The priority is the server's linked next spin, then a stored debug pick, then a bag draw.
    /// For example, if a spin wins free spins with Mid5 stored as the forced pick, the result is
    /// Mid5 and the stored pick is cleared. A spin without free spins returns None and leaves any
    /// stored forced pick in place.
    /// </summary>
    public SymbolValue DeterminePickedSymbol()
    {
        SpinResultSummary summary = _model._currentSpinResultSummary;
        if (summary.WonFreeSpins())
        {
            if (ServerSpinsManager.UseServerSpins)
            {
                ServerSpin linkedGameData = ServerSpinsManager.GetLinkedNextSpin();
                if (linkedGameData != null)
                {
                    _pickedSymbol = linkedGameData._freeSpinsReelStripPickSymbol;
                }
                else
                {
                    FC.Debug.LogError("CustomFreeSpinsReelStripPick.OnReelsStopped:  This spin has no next spin linked in, something is wrong!");
                    // When no next spin is linked, a local draw still gives the feature a symbol
                    // to show.
                    _pickedSymbol = _symbolShuffleBagCollection.Next();
                }
            }
            else if (_forcePickedSymbol != SymbolValue.None)
            {
                _pickedSymbol = _forcePickedSymbol;
                _forcePickedSymbol = SymbolValue.None;
            }
            else
            {
                _pickedSymbol = _symbolShuffleBagCollection.Next();
            }
        }
        else
        {
            _pickedSymbol = SymbolValue.None;
        }

        return _pickedSymbol;
    }

    private void OnBeforeFinalBoardGeneration()
    {
        // In simulation with server spins, the pick comes straight from the current server spin,
        // because the blocking view coroutine that normally calls DeterminePickedSymbol may not
        // run.
        if (SlotMachine.instance._simulatorAnyRunning || SlotMachine.instance._gameplaySimulator)
        {
            if (ServerSpinsManager.UseServerSpins)
            {  
                _pickedSymbol = ServerSpinsManager.GetCurrentSpin()._freeSpinsReelStripPickSymbol;
            }
        }

        // While active, any new pick is dropped, so the strip chosen when the feature started
        // stays in use until the model no longer reports free spinning or won free spins.
        if (_active)
        {
            _pickedSymbol = SymbolValue.None;
            
            if (!_model._isFreeSpinningOrWonFreeSpins)
            {
                _model._symbolCollectionManagerModel.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
                _active = false;
            }
        }
        else if (_pickedSymbol != SymbolValue.None)
        {
            _model._symbolCollectionManagerModel.UseSpecialReels(true, GetSpecialReelIndexForSymbol(_pickedSymbol));
            _active = true;
        }
    }

    /// <summary>
    /// Maps each of the four supported symbols to its own named special reel set.
    /// </summary>
    private SlotMachineSpinResolverModel.NamedReelsType GetSpecialReelIndexForSymbol(SymbolValue symbol)
    {
        switch (symbol)
        {
            case SymbolValue.Mid7: return SlotMachineSpinResolverModel.NamedReelsType.special_reel;
            case SymbolValue.Mid6: return SlotMachineSpinResolverModel.NamedReelsType.special_reel_2;
            case SymbolValue.Mid5: return SlotMachineSpinResolverModel.NamedReelsType.special_reel_3;
            case SymbolValue.Mid4: return SlotMachineSpinResolverModel.NamedReelsType.special_reel_4;
            default:
                FC.Debug.LogError("CustomFreeSpinsReelStripPick.GetSpecialReelIndexForSymbol: SymbolValue not supported: " + symbol);
                return SlotMachineSpinResolverModel.NamedReelsType.reel;
        }
    }

    #endregion

}
