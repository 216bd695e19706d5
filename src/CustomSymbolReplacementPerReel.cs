/*
 * Turns the single replaceable special symbol into a per-reel choice. Before each board it fills
 * one override per reel from a debug-forced symbol, from the server spin, or from local randomness
 * (a global weighted pick, then chance-based multi-reel and per-reel overrides). The model's
 * special-symbol callback then swaps the symbol for its reel's value. Positions off the final
 * board can instead take a value pushed by the reel spin manager, and debug buttons let a tester
 * force a stacked symbol.
 */
using System;
using System.Collections.Generic;
using FC;
using URandom;
using UnityEngine;

public class CustomSymbolReplacementPerReel : CustomMechanics
{
    public const SymbolValue REPLACEABLE_SYMBOL_VALUE = SymbolValue.Hi_Special1;

    public SymbolValueWeightPair[] _globalWeights;
    public WeightsPerReel[] _weightsPerReel;
    public MultiReelOverride[] _multiReelOverrides;

    /// <summary>
    /// One replacement per reel, sized by the number of per-reel weight entries, which therefore
    /// sets the reel count used here.
    /// </summary>
    private SymbolValue[] _perReelOverrideSymbols;
    /// <summary>
    /// Values pushed by the reel spin manager; reallocated every board, so a zero entry means
    /// nothing was pushed for that reel.
    /// </summary>
    private SymbolValue[] _rsmOverrideSymbols;
    /// <summary>
    /// END_ENUM means no forced symbol; any other value overrides all reels.
    /// </summary>
    private SymbolValue _debugForceSymbol;


    private ShuffleBagCollection<SymbolValue> _globalShufflebag;
    private ShuffleBagCollection<SymbolValue>[] _perReelShuffleBags;

    [Serializable]
    public class WeightsPerReel
    {
        public float _chanceToOverride;
        public SymbolValueWeightPair[] _weights;
    }

    [Serializable]
    public class MultiReelOverride
    {
        public float _chanceToOverride;
        public int[] _reelIndexes;
        public SymbolValue _symbolValue;
    }


    protected override void Init()
    {
        // Built once from the inspector weights; each Next call draws from this bag.
        _globalShufflebag = new ShuffleBagCollection<SymbolValue>(_brain._rnd._rand);
        for (int i = 0, c = _globalWeights.Length; i < c; ++i) {
            _globalShufflebag.Add(_globalWeights[i]._symbolValue, _globalWeights[i]._weight);
        }

        int numReels = _weightsPerReel.Length;

        _perReelOverrideSymbols = new SymbolValue[numReels];

        _perReelShuffleBags = new ShuffleBagCollection<SymbolValue>[numReels];

        for (int i = 0; i < numReels; ++i) {
            // A reel with no weights gets no bag, and its entry stays null.
            if (_weightsPerReel[i]._weights.Length > 0) {
                _perReelShuffleBags[i] = new ShuffleBagCollection<SymbolValue>(_brain._rnd._rand);
                for (int j = 0, c = _weightsPerReel[i]._weights.Length; j < c; ++j) {
                    var sv = _weightsPerReel[i]._weights[j]._symbolValue;
                    var weight = _weightsPerReel[i]._weights[j]._weight;
                    _perReelShuffleBags[i].Add(sv, weight);
                }
            }
        }

        this._model.OnBeforeFinalBoardGeneration += ModelOnBoardGeneration;
        this._model.OnReelSpecialSymbol += this.OnReelSpecialSymbol;

        // Subscribed only when a reel spin manager exists; otherwise pushed values never arrive
        // and every position uses the per-reel value.
        if (ReelSpinManager.instance != null) {
            ReelSpinManager.instance.OnPerReelReplacement += SetRsmOverride;
        }
        OptionsScreenDebugButtons._debugButtonsSecondPageOverride += AddDebugButtons;

        _debugForceSymbol = SymbolValue.END_ENUM;
    }

    public override void Unload()
    {
        this._model.OnBeforeFinalBoardGeneration -= ModelOnBoardGeneration;
        this._model.OnReelSpecialSymbol -= this.OnReelSpecialSymbol;

        if (ReelSpinManager.instance != null) {
            ReelSpinManager.instance.OnPerReelReplacement -= SetRsmOverride;
        }
        OptionsScreenDebugButtons._debugButtonsSecondPageOverride -= AddDebugButtons;
    }

    private void AddDebugButtons(OptionsScreenDebugButtons debug, DebugButtonsHandler h, List<DebugButton> buttons)
    {
        SymbolCollectionManagerModel model = _model._symbolCollectionManagerModel;


        {
            // Each button only sets the forced symbol, which takes effect on the next board that
            // is not a replay.
            DebugButton btn = debug.AddButton("Set Stacked Symbol: " + model.GetNameForSymbolId(SymbolValue.Mid7), () =>
            {
                _debugForceSymbol = SymbolValue.Mid7;
            }, true, OptionsScreenDebugButtons.Visiblity.Both);

            buttons.Add(btn);
        }


        {
            DebugButton btn = debug.AddButton("Set Stacked Symbol: " + model.GetNameForSymbolId(SymbolValue.Mid6), () =>
            {
                _debugForceSymbol = SymbolValue.Mid6;
            }, true, OptionsScreenDebugButtons.Visiblity.Both);

            buttons.Add(btn);
        }


        {
            DebugButton btn = debug.AddButton("Set Stacked Symbol: " + model.GetNameForSymbolId(SymbolValue.Mid5), () =>
            {
                _debugForceSymbol = SymbolValue.Mid5;
            }, true, OptionsScreenDebugButtons.Visiblity.Both);

            buttons.Add(btn);
        }


        {
            DebugButton btn = debug.AddButton("Set Stacked Symbol: " + model.GetNameForSymbolId(SymbolValue.Mid4), () =>
            {
                _debugForceSymbol = SymbolValue.Mid4;
            }, true, OptionsScreenDebugButtons.Visiblity.Both);

            buttons.Add(btn);
        }


        {
            // END_ENUM restores normal generation.
            DebugButton btn = debug.AddButton("Reset Stacked Symbol", () =>
            {
                _debugForceSymbol = SymbolValue.END_ENUM;
            }, true, OptionsScreenDebugButtons.Visiblity.Both);

            buttons.Add(btn);
        }
    }


    public void SetRsmOverride(int reelId, SymbolValue sv)
    {
        _rsmOverrideSymbols[reelId] = sv;
    }

    private void OnReelSpecialSymbol(ref SymbolValue value, int reelId, int reelStripPos)
    {
        if (value == REPLACEABLE_SYMBOL_VALUE) {
            // Off the final board a pushed value wins when one is set; on the final board, or with
            // nothing pushed, the per-reel value is used.
            if (_rsmOverrideSymbols != null && !this._model._symbolCollectionManagerModel.IsPositionOnFinalBoard(reelId, reelStripPos) && _rsmOverrideSymbols[reelId] != 0) {
                value = _rsmOverrideSymbols[reelId];
            } else {
                value = this._perReelOverrideSymbols[reelId];
            }
        } else {
            // Other symbols are logged and left as they are.
            UnityEngine.Debug.LogError("CustomSymbolReplacementPerReel.OnReelSpecialSymbol: Symbol not supported:" + value);
        }
    }

    void ModelOnBoardGeneration()
    {
        // Sized from the reels config rather than from the per-reel weights.
        _rsmOverrideSymbols = new SymbolValue[_model._reelsConfig._NumReels];

        // On replay the overrides keep their previous values.
        if (!_model._symbolCollectionManagerModel._IsOrWillReplay) {
            GenerateNewMysts();
        }
    }

    public void GenerateNewMysts()
    {
        // Priority order: a forced debug symbol, then server values, then local draws.
        if (_debugForceSymbol != SymbolValue.END_ENUM) {
            for (int i = 0, c = _perReelOverrideSymbols.Length; i < c; ++i) {
                _perReelOverrideSymbols[i] = _debugForceSymbol;
            }
        } else if (ServerSpinsManager.UseServerSpins) {
            SymbolValue[] serverReplacements = ServerSpinsManager.GetCurrentSpin()._symbolReplacements;

            for (int i = 0, c = serverReplacements.Length; i < c; ++i) {
                // Server values are copied by position, entry i to reel i.
                _perReelOverrideSymbols[i] = serverReplacements[i];
            }
        } else {
            // One global draw seeds every reel, so without later overrides all reels show the same
            // symbol.
            SymbolValue globalSV = _globalShufflebag.Next();

            // Global weights
            for (int i = 0, c = _weightsPerReel.Length; i < c; ++i) {
                _perReelOverrideSymbols[i] = globalSV;
            }


            // Multi Reel overrides.
            for (int i = 0, c = _multiReelOverrides.Length; i < c; ++i) {
                MultiReelOverride reelOverride = _multiReelOverrides[i];

                // Random.value lies between 0 and 1, so a chance of 0.3 fires about three times in
                // ten; later entries overwrite earlier ones on reels they share.
                if (UnityEngine.Random.value < reelOverride._chanceToOverride) {
                    int[] reelIndexes = reelOverride._reelIndexes;

                    for (int j = 0, d = reelIndexes.Length; j < d; ++j) {
                        _perReelOverrideSymbols[reelIndexes[j]] = reelOverride._symbolValue;
                    }
                }
            }


            // per Reel weights
            for (int i = 0, c = _weightsPerReel.Length; i < c; ++i) {
                // Per-reel draws run last and overwrite both the global and the multi-reel values
                // for that reel.
                if (UnityEngine.Random.value < _weightsPerReel[i]._chanceToOverride) {
                    _perReelOverrideSymbols[i] = _perReelShuffleBags[i].Next();
                }
            }
        }
    }
}
