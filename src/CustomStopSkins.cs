/*
 * Applies a named animation skin to symbols on the reels that CustomRandomSymbolsWithConditions
 * lists as full, as each reel stops. It runs only from slot machine events: ShouldRun returns
 * false and it never blocks the flow. When _turnOffVfxOnSpin is set, skinned symbols are
 * collected. Their effects are hidden when payline results begin, then reparented and forgotten at
 * the next spin start.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CustomStopSkins : FlowMechanics, IRequireSlotMachine
{
    [System.Serializable]
    public class Skin
    {
        public SymbolValue _sym;
        public string _skin;
    }

    public SlotMachine _slotMachine { get; set; }
    public string _skinName = "triggered";

    public bool _turnOffVfxOnSpin;
    /// <summary>
    /// True once any skin has been applied since the last payline results; reel 4 is skinned only
    /// when this is already set.
    /// </summary>
    bool _firstSkinApplied;

    public override bool _blocksFlow
    {
        get { return false; }
    }

    List<CustomSymbolAnimationSkin> _activeSkins;
    CustomRandomSymbolsWithConditions _mech;
    public override void Init(SlotMachineFlow flow)
    {
        base.Init(flow);
        _slotMachine = SlotMachine.instance;
        _slotMachine.OnReelStop += OnReelStop;
        _activeSkins = new List<CustomSymbolAnimationSkin>();
        _slotMachine.OnBeforeShowPaylineResults += OnPaylinesStart;
        _slotMachine.OnSpinStart += OnSpinStart;
        _mech = _slotMachine._model.GetCustomMechanics<CustomRandomSymbolsWithConditions>();
    }

    public override void Unload()
    {
        _slotMachine.OnBeforeShowPaylineResults -= OnPaylinesStart;
        _slotMachine.OnReelStop -= OnReelStop;
        _slotMachine.OnSpinStart -= OnSpinStart;
    }

    public override bool ShouldRun()
    {
        return false;
    }

    void OnReelStop(int reel)
    {
        if (_mech._fullReels.Contains(reel))
        {
            // Reel 4 stays unskinned unless an earlier stop in this spin already applied a skin.
            if (!_firstSkinApplied && reel == 4)
            {
                return;
            }
            ReelSymbol[] symbols = ReelManagerView.instance.GetSymbols(reel, false);
            for (int i = 0, count = symbols.Length; i < count; i++)
            {
                ReelSymbol2D symbol = symbols[i] as ReelSymbol2D;
                // Symbols without an animation object, or without the skin component, are skipped.
                if (symbol._symbolAnimation == null)
                { continue; }

                CustomSymbolAnimationSkin skin = symbol._symbolAnimation
                    .GetComponent<CustomSymbolAnimationSkin>();


                if (skin == null)
                {
                    continue;
                }

                skin.ApplySkin(_skinName, false);
                _firstSkinApplied = true;
                if (_turnOffVfxOnSpin)
                {
                    // Skins are only collected when effects must be torn down; otherwise the list
                    // stays empty.
                    _activeSkins.Add(skin);
                }
            }
        }
    }

    private void OnPaylinesStart()
    {
        if (_turnOffVfxOnSpin)
        {
            for (int i = 0, count = _activeSkins.Count; i < count; i++)
            {
                _activeSkins[i].HideVfx(_skinName);
            }
        }
        // Reset here so the reel 4 rule starts over for the next spin.
        _firstSkinApplied = false;
    }

    private void OnSpinStart()
    {
        if (_turnOffVfxOnSpin)
        {
            for (int i = 0, count = _activeSkins.Count; i < count; i++)
            {
                _activeSkins[i].ReparentVfx(_skinName);
            }
            _activeSkins.Clear();
        }
    }
}
