/*
 * Applies a server-decided wild feature to each newly generated board. After board generation it
 * reads the current server spin and takes the spin type from it. It sets every row of each listed
 * reel to Hi_Wild and sets each listed extra position to Hi_Wild. NumWildReels and NumExtraWilds
 * then report how many wilds the last spin had, depending on its type. Init subscribes the board
 * hook and the debug-button provider, and Unload removes both, so the two calls must come in
 * pairs. Without server spins, boards are left unchanged and no debug buttons are added.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Buffalo Wilds custom mechanic
/// </summary>
public class CustomBuffaloWilds : CustomMechanics
{
    /// <summary>
    /// Values are cast straight from a server integer, so the member order sets the mapping: 0
    /// None, 1 WildReels, 2 ExtraWilds, 3 Both, 4 ForcedOff.
    /// </summary>
    public enum SpinType
    {
        None,
        WildReels,
        ExtraWilds,
        Both,
        ForcedOff,
    }

    public SpinType _spinType { get; private set; }
    public SymbolPosition[] _extraWildPositions { get; private set; }
    public List<int> _wildReelIds { get; private set; }

    // cached configs
    SpinType[] _spinTypeConfigs;
    WeightedItems<int> _spinTypeBase;
    WeightedItems<int> _spinTypeFree;
    WeightedItems<int> _spinTypeSuperFree;

    bool[][] _wildReelConfigs;
    WeightedItems<int> _wildReelBase;
    WeightedItems<int> _wildReelFree;
    WeightedItems<int> _wildReelBoth;

    int[] _extraWildsConfigs;
    WeightedItems<int> _extraWildsBase;
    WeightedItems<int> _extraWildsFree;
    WeightedItems<int> _extraWildsBoth;

    bool[][] _indexSelectionConfigs;
    WeightedItems<int> _indexBaseNone;
    WeightedItems<int> _indexBaseWildReels;
    WeightedItems<int> _indexBaseExtraWilds;
    WeightedItems<int> _indexBaseBoth;
    WeightedItems<int> _indexFreeNone;
    WeightedItems<int> _indexFreeWildReels;
    WeightedItems<int> _indexFreeExtraWilds;
    WeightedItems<int> _indexFreeBoth;

    int _superFreeIndex;
    SpinType _forcedSpinType = SpinType.ForcedOff;

    bool _debugInfo;
    public static string _debugText;

    protected override void Init()
    {
        _triggered = false;
        _superFreeIndex = -1;

        _wildReelIds = new List<int>();

        _model._symbolCollectionManagerModel.OnAfterBoardGeneration += OnAfterBoardGeneration;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride += AddDebugButtons;
    }

    public override void Unload()
    {
        _model._symbolCollectionManagerModel.OnAfterBoardGeneration -= OnAfterBoardGeneration;

        OptionsScreenDebugButtons._debugButtonsFirstPageOverride -= AddDebugButtons;
    }

    void OnAfterBoardGeneration(SlotMachineModel.SpinType machineSpinType, SymbolSpriteData[][] board, BoardGenerationPhase phase)
    {

        // Without server spins there is no spin record to read, so the generated board stays as it
        // is.
        if (!ServerSpinsManager.UseServerSpins)
            return;

        // Check spin type
        ServerSpin spin = ServerSpinsManager.GetCurrentSpin();

        // The spin type comes from the reel-shift removed-reel field of the server spin; for
        // example, a value of 3 casts to Both.
        _spinType = (SpinType)spin._reelShiftRemovedReel;

        // The list is cleared on every board so the counts never include reels from an earlier
        // spin.
        _wildReelIds.Clear();
        if (spin._reelShiftNewReelSymbols != null)
        {
            for (int i = 0, len = spin._reelShiftNewReelSymbols.Length; i < len; i++)
            {
                // Each entry is a reel index, and every row of that reel becomes Hi_Wild. For
                // example, entry 2 turns all of board[2] wild.
                int wildReel = (int)spin._reelShiftNewReelSymbols[i];
                _wildReelIds.Add(wildReel);

                for (int j = 0; j < board[wildReel].Length; j++)
                    board[wildReel][j]._symbolValue = SymbolValue.Hi_Wild;
            }
        }

        // Holds the server's array directly; null means there are no extra wilds. Each position
        // indexes the board by reel, then by row.
        _extraWildPositions = spin._changedSymbols;
        if (_extraWildPositions != null)
        {
            for (int i = 0, len = _extraWildPositions.Length; i < len; i++)
            {
                SymbolPosition pos = _extraWildPositions[i];
                board[pos._reel][pos._position]._symbolValue = SymbolValue.Hi_Wild;
            }
        }
    }

    /// <summary>
    /// Fetch the number of wild reels in the last spin
    /// </summary>
    /// <returns></returns>
    public int NumWildReels()
    {
        // Counts the list only for the types that include wild reels; for ExtraWilds this returns
        // 0 even if the list has entries.
        if (_spinType == SpinType.WildReels || _spinType == SpinType.Both)
            return _wildReelIds.Count;

        return 0;
    }

    /// <summary>
    /// Fetch the number of extra wilds in the last spin
    /// </summary>
    /// <returns></returns>
    public int NumExtraWilds()
    {
        // For ExtraWilds or Both this reads the array length directly, so it relies on the server
        // having sent changed symbols for those types.
        if (_spinType == SpinType.ExtraWilds || _spinType == SpinType.Both)
            return _extraWildPositions.Length;

        return 0;
    }

    public void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        if (!ServerSpinsManager.UseServerSpins)
            return;    // this is an atypical slot not currently supported by this

        buttons.Add(debug.AddButton("Free Spins", h.ForceScatters));
        // Each Force button passes a predicate that reads _spinType, which OnAfterBoardGeneration
        // sets from each server spin.
        buttons.Add(debug.AddButton("Force None", () => { h.ForceCustom(() => _spinType == SpinType.None); }));
        buttons.Add(debug.AddButton("Force WildReels", () => { h.ForceCustom(() => _spinType == SpinType.WildReels); }));
        buttons.Add(debug.AddButton("Force ExtraWilds", () => { h.ForceCustom(() => _spinType == SpinType.ExtraWilds); }));
        buttons.Add(debug.AddButton("Force Both", () => { h.ForceCustom(() => _spinType == SpinType.Both); }));
    }
}
