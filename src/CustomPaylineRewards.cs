/*
 * Before spin results are processed, overrides the payout of every payline result for one symbol,
 * using either a constant or a draw from a weighted shuffle bag. The replaced multipliers are
 * summed in _extraPayout and scaled by the last bet into _extraCoins. RewardLiteral formats that
 * total only when _triggered is set. Init and Unload add and remove the subscription to the
 * model's pre-process event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class CustomPaylineRewards : CustomMechanics {
    public double _extraPayout { get; private set; }
    public double _extraCoins { get; private set; }

    public PayoutDetectionMethod _payoutDetectionMethod;
    public SymbolEntry _symbol;

    public List<Weight> _weights; 

    public float _constantPayout;

    private URandom.ShuffleBagCollection<float> _weightsBag;

    public enum PayoutDetectionMethod {
        SimpleShuffleBag,
        ConstantPayout
    }

    [Serializable]
    public class SymbolEntry {
        public SymbolValue _symbol;
    }

    [Serializable]
    public class Weight {
        public float _payOut;
        public int _quantity;
    }

    public class SymbolPosition {
        public int _row = -1;
        public int _col = -1;
    }

    protected override void Init() {
        _model.OnPreProcessSpinResults += OnPreProcessSpinResults;
    }

    public override void Unload() {
        _model.OnPreProcessSpinResults -= OnPreProcessSpinResults;
    }

    public override string RewardLiteral() {
        if (_triggered) {
            return _extraCoins.ToString("N0");
        }

        return string.Empty;
    }

    /// <summary>
    /// State is reset first so a spin without the symbol reports nothing. Example: two matching
    /// results drawing 2 and 5 give _extraPayout 7, and with a bet of 100 _extraCoins is 700.
    /// </summary>
    private void OnPreProcessSpinResults(List<PaylineResult> results, SymbolSpriteData[][] board) {
        _triggered = false;
        _extraPayout = 0;
        _extraCoins = 0;

        for (int i = 0; i < results.Count; i++) {
            PaylineResult p = results[i];
            if (p._symbol == _symbol._symbol) {
                // Each matching result gets its own draw; the sum then reads _payOut after this
                // assignment.
                p._payOutUnsafe = GetPayout();
                _extraPayout += p._payOut;
                _triggered = true;
            }
        }

        _extraCoins = _extraPayout * _model._lastBetAmount;
    }

    private float GetPayout() {
        switch (_payoutDetectionMethod) {
            case PayoutDetectionMethod.SimpleShuffleBag:
                InitWeightsBag();
                return _weightsBag.Next();
            case PayoutDetectionMethod.ConstantPayout:
                return _constantPayout;
            default:
                // Any other method value falls back to the constant.
                return _constantPayout;
        }
    }

    /// <summary>
    /// The bag is rebuilt from _weights before every draw, so each value is picked with weight
    /// _quantity and draws never use up the bag across results or spins. It uses the brain's secure
    /// generator.
    /// </summary>
    private void InitWeightsBag() {
        var rand = _model._brain._secureRnd._rand;
        _weightsBag = new URandom.ShuffleBagCollection<float>(rand);
        foreach (Weight weight in _weights) {
            _weightsBag.Add(weight._payOut, weight._quantity);
        }
    }
}
