/*
 * Serializable description of a slot layout: per-reel symbol counts, symbol size and padding, and
 * phone and tablet prefabs. Init must run before the derived properties are read. It sets up each
 * reel and computes the reel count, the ways-to-pay count and the visible symbol total, then picks
 * the prefabs for the device type. SetOverrideSymbolPrefab replaces the chosen symbol prefab until
 * Init runs again.
 */
using System;
using UnityEngine;

[Serializable]
public class ReelsConfig
{
    public enum ReelsConfiguration
    {
        Config3x5,
        Config4x5,
        Config23432,
        Config3x3,
        Config3x5_3D,
        Config3x5_FerrisWheel,
        Config3x5_Mobius_Stencil,
        Config4x4,
        Config1x1
    }
    
    /// <summary>
    /// Counts for one reel: visible rows plus extra hidden symbols above and below; Init derives
    /// the rest.
    /// </summary>
    [Serializable]
    public class Reel
    {
        [SerializeField] private int _numSymbolsVisible;
        [SerializeField] private int _extraSymbolsTop;
        [SerializeField] private int _extraSymbolsBot;

        public int _NumSymbolsVisible => _numSymbolsVisible;
        public int _ExtraSymbolsTop => _extraSymbolsTop;
        public int _ExtraSymbolsBot => _extraSymbolsBot;
        public int _NumTotalSymbols { get; private set; }
        public float _CenterOffset { get; private set; }

        public void Init()
        {
            // Example: 3 visible, 1 top and 1 bottom gives a total of 5 and a centre offset of 3 ×
            // 0.5 + 1 = 2.5.
            _NumTotalSymbols = _NumSymbolsVisible + _ExtraSymbolsTop + _ExtraSymbolsBot;
            _CenterOffset = _NumSymbolsVisible * 0.5f + _ExtraSymbolsTop;
        }
    }

    [SerializeField] private ReelsConfiguration _config;
    [SerializeField] private ReelSpinMovementConfiguration[] _overrideMovementConfigs;
    [SerializeField] private ReelController _reelPrefab;
    [SerializeField] private ReelSymbol _symbolPrefab;
    [SerializeField] private ReelController _reelPrefabTablet;
    [SerializeField] private ReelSymbol _symbolPrefabTablet;
    [SerializeField] private float _symbolWidth;
    [SerializeField] private float _symbolHeight;
    [SerializeField] private float _reelPadding;
    [SerializeField] private int _maxSymbolsPerReel;
    [SerializeField] private Reel[] _reels;
    [SerializeField] private SlotMachineExtras _slotMachineExtras;
    [SerializeField] private SlotMachineExtras _slotMachineExtrasTablet;
    [SerializeField] private Vector3 _reelsOffset = Vector3.zero;
    
    public ReelsConfiguration _Config => _config;
    public ReelSpinMovementConfiguration[] _OverrideMovementConfigs => _overrideMovementConfigs;
    public float _SymbolWidth => _symbolWidth;
    public float _SymbolHeight => _symbolHeight;
    public float _ReelPadding => _reelPadding;
    public int _MaxSymbolsPerReel => _maxSymbolsPerReel;
    public int _NumReels { get; private set; }
    public int _WaysToPayLineCount { get; private set; }
    public Reel[] _Reels => _reels;
    public Vector3 _ReelsOffset => _reelsOffset;
    public ReelController _ReelPrefab { get; private set; }
    public ReelSymbol _SymbolPrefab { get; private set; }
    public SlotMachineExtras _SlotMachineExtras { get; private set; }
    public int _NumSymbols { get; private set; }

    public void Init()
    {
        // An empty reel array gives 0 reels, 1 way and 0 symbols.
        _NumReels = _Reels.Length;
        _WaysToPayLineCount = 1;
        _NumSymbols = 0;
        for (int i = 0; i < _NumReels; i++)
        {
            _Reels[i].Init();
            // Ways are the product of the visible counts: five reels of 3 give 3^5 = 243. Any reel
            // with 0 visible makes it 0.
            _WaysToPayLineCount *= _Reels[i]._NumSymbolsVisible;
            // _NumSymbols sums the visible symbols of every reel.
            _NumSymbols += _Reels[i]._NumSymbolsVisible;
        }

        if (GameLoadingManager._tabletSlotMachine)
        {
            // On tablet, each tablet asset is used when assigned, otherwise the phone asset,
            // chosen separately for each field.
            _ReelPrefab = _reelPrefabTablet != null ? _reelPrefabTablet : _reelPrefab;
            _SymbolPrefab = _symbolPrefabTablet != null ? _symbolPrefabTablet : _symbolPrefab;
            _SlotMachineExtras = _slotMachineExtrasTablet != null ? _slotMachineExtrasTablet : _slotMachineExtras;
        }
        else
        {
            _ReelPrefab = _reelPrefab;
            _SymbolPrefab = _symbolPrefab;
            _SlotMachineExtras = _slotMachineExtras;
        }
    }

    public void SetOverrideSymbolPrefab(ReelSymbol symbol)
    {
        // Lasts until the next Init, which picks the prefab again.
        _SymbolPrefab = symbol;
    }
}
