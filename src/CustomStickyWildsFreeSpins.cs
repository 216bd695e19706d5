/*
 * Holds a growing set of reels in place during free spins. On each free spin after the first, the
 * code narrows a weighted table to rows whose reels include every reel already locked. It then
 * rolls against cumulative weights, forces the chosen reels to a fixed position and flags them in
 * the shared symbol collection model. Once the model is no longer in free spins, the next board
 * generation clears the locks and rebuilds the full table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public sealed class CustomStickyWildsFreeSpins : CustomMechanics
{
    /// <summary>
    /// A table row holding reels and a weight; Setup gives it a half-open roll range [min, max),
    /// which Contains tests.
    /// </summary>
    [System.Serializable]
    public class Weights
    {
        public int weight;
        public int[] reels;
        int min;
        int max;
        public void Setup(int minCount, int maxCount)
        {
            min = minCount;
            max = maxCount;
        }

        public bool Contains(long num)
        {
            return num >= min && num < max;
        }
    }
    public int _forcedReelPos;
    public Weights[] _weightsMap;

    [Range(0f, 1f)]
    public float _noChangeMod;
    public int _noChangeSpin;

    List<Weights> _weightList;
    int[] _lockedReels;
    SymbolCollectionManagerModel _scmm;
    int _maxWeight;

    protected override void Init()
    {
        _scmm = _model._symbolCollectionManagerModel;
        _weightList = new List<Weights>();
        _lockedReels = new int[0];
        BuildWeightsList(_weightsMap);
        _model.OnAfterFinalBoardGeneration += OnAfterFinalBoardGeneration;
        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
    }

    /// <summary>
    /// Lays the rows end to end as cumulative ranges and leaves the total in _maxWeight. Once spin
    /// reaches _noChangeSpin, row 0 is scaled by _noChangeMod. For example, weights 50, 30 and 20
    /// with a mod of 0.5 give ranges [0,25), [25,55) and [55,75) and a total of 75. The row objects
    /// are reused, so their ranges change in place.
    /// </summary>
    void BuildWeightsList(Weights[] list, int spin = 0)
    {
        _weightList.Clear();
        int minCount = 0;

        for (int i = 0, count = list.Length; i < count; i++)
        {
            Weights weights = list[i];
            int weight = weights.weight;
            if (i == 0 && spin >= _noChangeSpin)
            {
                weight = Mathf.RoundToInt(_noChangeMod * weight);
            }
            _maxWeight = minCount + weight;
            weights.Setup(minCount, _maxWeight);
            _weightList.Add(weights);
            minCount = _maxWeight;
        }
    }

    void OnBeforeFinalBoardGeneration()
    {
        if (_triggered && !_model._isFreeSpinningOrWonFreeSpins)
        {
            Reset();
        }
    }

    public override void Unload()
    {
        _model.OnAfterFinalBoardGeneration -= OnAfterFinalBoardGeneration;
        _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;

        for (int i = 0, count = _scmm._lockedReels.Length; i < count; i++)
        {
            _scmm._lockedReels[i] = false;
        }
    }

    void OnAfterFinalBoardGeneration()
    {
        // Only the second and later free spins pick reels.
        if (_model._isFreeSpinningOrWonFreeSpins && _model._freeSpinCnt > 1)
        {
            _triggered = true;
            // Starting at 1 keeps row 0 as the fallback. Any other row survives only if its reels
            // include every currently locked reel, so the locked set can only grow during a run.
            for (int i = 1; i < _weightList.Count; i++)
            {
                if (_lockedReels.Intersect(_weightList[i].reels).ToArray().Length != _lockedReels.Length)
                {
                    _weightList.RemoveAt(i);
                    i--;
                }
            }

            // Ranges are rebuilt after filtering so the roll covers only the surviving rows.
            BuildWeightsList(_weightList.ToArray(), _model._freeSpinCnt);
            int roll = UnityEngine.Random.Range(0, _maxWeight);
            // Row 0 is chosen whenever no later row contains the roll. A later row that is chosen
            // is removed, so it cannot be drawn again in this free-spin run.
            Weights selection = _weightList[0];
            for (int i = 1, count = _weightList.Count; i < count; i++)
            {
                if (_weightList[i].Contains(roll))
                {
                    selection = _weightList[i];
                    _weightList.RemoveAt(i);
                    break;
                }
            }

            _lockedReels = selection.reels;


            // Each chosen reel is moved to _forcedReelPos, regenerated and flagged as locked, so
            // both the next filter and the board generator see it.
            for (int i = 0, count = _lockedReels.Length; i < count; i++)
            {
                _scmm.SetReelPositionAndGenerateFinalBoardSymbols(_lockedReels[i], _forcedReelPos);
                _scmm._lockedReels[_lockedReels[i]] = true;
            }
        }
    }

    /// <summary>
    /// Clears both lock records, refreshes the reel view and restores the full table from
    /// _weightsMap with spin 0.
    /// </summary>
    private void Reset()
    {
        _triggered = false;
        _lockedReels = new int[0];
        for (int i = 0, count = _scmm._lockedReels.Length; i < count; i++)
        {
            _scmm._lockedReels[i] = false;
        }
        ReelManagerView.instance.UpdateReelLocks();
        BuildWeightsList(_weightsMap);
    }
}
