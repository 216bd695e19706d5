/*
 * Replaces the spin resolver's substitution rules with a fixed set built in Init, discarding any
 * rules it held before.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomSubstitutions : CustomMechanics
{
    protected override void Init()
    {
        FC.Debug.LogError("CustomSubstitutions");
        SlotMachineSpinResolverModel.SubstitutionData newSubData = new SlotMachineSpinResolverModel.SubstitutionData();
        // Each entry names a symbol and a set of symbols listed as exceptions for it; each of Mid2
        // to Mid5 excepts the other three.
        newSubData.Add(new SlotMachineSpinResolverModel.SubstitutionInfo()
        {
            _symbol = SymbolValue.Mid2,
            _except = new HashSet<SymbolValue>()
            {
                SymbolValue.Mid3,
                SymbolValue.Mid4,
                SymbolValue.Mid5
            }
        });
        // Mid3, Mid4 and Mid5 each carry a reels list holding only reel 1; the Mid2 entry sets no
        // reels list.
        newSubData.Add(new SlotMachineSpinResolverModel.SubstitutionInfo()
        {
            _symbol = SymbolValue.Mid3,
            _except = new HashSet<SymbolValue>()
            {
                SymbolValue.Mid2,
                SymbolValue.Mid4,
                SymbolValue.Mid5
            },
            _reels = new List<int>(){1}
        });
        newSubData.Add(new SlotMachineSpinResolverModel.SubstitutionInfo()
        {
            _symbol = SymbolValue.Mid4,
            _except = new HashSet<SymbolValue>()
            {
                SymbolValue.Mid2,
                SymbolValue.Mid3,
                SymbolValue.Mid5
            },
            _reels = new List<int>(){1}
        });
        newSubData.Add(new SlotMachineSpinResolverModel.SubstitutionInfo()
        {
            _symbol = SymbolValue.Mid5,
            _except = new HashSet<SymbolValue>()
            {
                SymbolValue.Mid2,
                SymbolValue.Mid3,
                SymbolValue.Mid4
            },
            _reels = new List<int>(){1}
        });

        // Because the list is cleared before AddRange, any rules added to this resolver earlier
        // are lost.
        _model._spinResolver._substitutionData._symbols.Clear();
        _model._spinResolver._substitutionData._symbols.AddRange(newSubData._symbols);
    }
}
