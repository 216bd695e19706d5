/*
 * Switches board generation to a named reel set chosen by an option, and sets the matching
 * free-spin count. SetOption records the choice. Before each final board the handler asks the
 * symbol collection manager to use the special reels. After the board, once play is no longer in
 * or entering free spins, it turns them off again. Unload also turns them off.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomNamedReelsSwitcher : CustomMechanics
{
    [Serializable]
    public class NamedReels
    {
        /// <summary>
        /// Option key matched by exact string comparison in SetOption; the first matching entry is
        /// used.
        /// </summary>
        public string _option;
        /// <summary>
        /// Must equal a NamedReelsType member name, because it is parsed with Enum.Parse.
        /// </summary>
        public string _reelsName;
        public int _freeSpinsCount;
    }

    public List<NamedReels> _optionToReels = new List<NamedReels>();

    private bool _useSpecialReels;
    private string _specialReelsName;

    private SymbolCollectionManagerModel _scmm;

    protected override void Init()
    {
        _scmm = _model._symbolCollectionManagerModel;

        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
        _model.OnAfterFinalBoardGeneration += OnAfterFinalBoardGeneration;

    }

    public override void Unload()
    {
        _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
        _model.OnAfterFinalBoardGeneration -= OnAfterFinalBoardGeneration;

        _scmm.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
    }

    /// <summary>
    /// An unknown option leaves _useSpecialReels false and only logs an error. A match sets free
    /// spins and, outside the simulator, updates the spin button text.
    /// </summary>
    public void SetOption(string option)
    {
        _specialReelsName = string.Empty;
        _useSpecialReels = false;
        int freeSpinsCount = 0;
        foreach (var opt in _optionToReels)
        {
            if (opt._option == option)
            {
                _specialReelsName = opt._reelsName;
                freeSpinsCount = opt._freeSpinsCount;
                break;
            }
        }
        if (_specialReelsName != string.Empty)
        {
            _useSpecialReels = true;
            _model.SetFreeSpins(freeSpinsCount);
            if (!_model.SimulatorRunning())
            {
                SlotMachine.instance._uiManagerSlotMachine.SetSpinButtonText(freeSpinsCount);
            }
        }
        else
        {
            Debug.LogError("Bad option value : " + option);
        }
    }

    private void OnBeforeFinalBoardGeneration()
    {
        if (_useSpecialReels)
        {
            Debug.LogError("To Morgan: Check reel names in prefab and tuning file.");
            try
            {
                // Enum.Parse throws for a name that is not a member, and the catch then switches
                // back off special reels for this board.
                var namedReelEnum = (SlotMachineSpinResolverModel.NamedReelsType)Enum.Parse(
                typeof(SlotMachineSpinResolverModel.NamedReelsType), _specialReelsName);

                _scmm.UseSpecialReels(true, namedReelEnum);
            }
            catch (Exception)
            {
                Debug.LogErrorFormat("Bad named reels input name: {0}", _specialReelsName);
                _scmm.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
            }
        }
    }

    private void OnAfterFinalBoardGeneration()
    {
        // The choice lasts through free spins and is cleared on the first board outside them.
        if (!_model._isFreeSpinningOrWonFreeSpins)
        {
            _scmm.UseSpecialReels(false, SlotMachineSpinResolverModel.NamedReelsType.special_reel);
            _useSpecialReels = false;
        }
    }
}
