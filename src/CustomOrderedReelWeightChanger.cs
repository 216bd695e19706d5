/*
 * Chooses reel weight shuffle bags before each final board from three tab and comma separated text
 * tables. The choice is keyed by the current game type taken from CustomGameTypeWeights. Init
 * parses the tables and subscribes unless server spins are in use without _runWithServerSpins, and
 * Unload makes the same check before unsubscribing. At board time a weighted draw picks a row of
 * weight-set indices, one per reel, and each reel gets that set's bag.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomOrderedReelWeightChanger : CustomMechanics
{
    /// <summary>
    /// One line per game type; the tab-separated column j holds the weight of choosing row j of
    /// _weightTypePerReel.
    /// </summary>
    [TextArea]
    public string _weightTypePerGameType;
    /// <summary>
    /// Each line lists, tab-separated, the weight-set index for reel 0, 1, and so on.
    /// </summary>
    [TextArea]
    public string _weightTypePerReel;
    /// <summary>
    /// Each line is one comma-separated weight set; item j is a symbol index on the reel.
    /// </summary>
    [TextArea]
    public string _weightSets;

    public int _weightSetShiftWeight;

    public bool _runWithServerSpins;

    private WeightedItems<int>[] _weightIndexPerGameType;
    private List<int[]> _reelWeightsPerReel;
    /// <summary>
    /// All bags draw from Brain's shared random generator.
    /// </summary>
    private URandom.ShuffleBagCollection<int>[] _reelWeights;
    private CustomGameTypeWeights _gameTypes;

    protected override void Init()
    {
        base.Init();
        if (ServerSpinsManager.UseServerSpins && !_runWithServerSpins)
        {
            //Skip.
            return;
        }

        ParseData();

        _model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;

        _gameTypes = _model.GetCustomMechanics<CustomGameTypeWeights>();
        // OnBeforeFinalBoardGeneration reads GameType from this component on every board.
        if (_gameTypes == null)
        {
            FC.Debug.LogError("CustomOrderedReelWeightChanger.Init: Requires CustomGameTypeWeights, check priority if component is added.");
        }
    }

    public override void Unload()
    {
        base.Unload();
        if (ServerSpinsManager.UseServerSpins && !_runWithServerSpins)
        {
            //Skip.
            return;
        }

        _model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
    }

    private void ParseData()
    {
        //Read relations between named reels to weights.
        string[] temp = _weightTypePerGameType.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
        _weightIndexPerGameType = new WeightedItems<int>[temp.Length];
        for (int i = 0; i < temp.Length; i++)
        {
            string[] temp2 = temp[i].Split(HelperMethods.SPLIT_TAB, System.StringSplitOptions.None);
            _weightIndexPerGameType[i] = new WeightedItems<int>();
            for (int j = 0; j < temp2.Length; j++)
            {
                // Any cell that is not an integer makes int.Parse throw during Init.
                _weightIndexPerGameType[i].Add(j, int.Parse(temp2[j]));
            }
        }

        //Read relations between reels and weight set.
        temp = _weightTypePerReel.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
        _reelWeightsPerReel = new List<int[]>();
        for (int i = 0; i < temp.Length; i++)
        {
            string[] temp2 = temp[i].Split(HelperMethods.SPLIT_TAB, System.StringSplitOptions.None);
            int[] d = new int[temp2.Length];
            for (int j = 0; j < temp2.Length; j++)
            {
                d[j] = int.Parse(temp2[j]);
            }
            _reelWeightsPerReel.Add(d);
        }

        temp = _weightSets.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
        _reelWeights = new URandom.ShuffleBagCollection<int>[temp.Length];
        for (int i = 0; i < temp.Length; i++)
        {
            string[] temp2 = temp[i].Split(HelperMethods.SPLIT_COMMA, System.StringSplitOptions.None);
            var shuffleBagCollection = new URandom.ShuffleBagCollection<int>(Brain.instance._rnd._rand);
            for (int j = 0; j < temp2.Length; j++)
            {
                shuffleBagCollection.Add(j, int.Parse(temp2[(j + _weightSetShiftWeight) % temp2.Length]));
            }
            _reelWeights[i] = shuffleBagCollection;
        }
    }

    private void OnBeforeFinalBoardGeneration()
    {
        //Check if server sends structure.
        if (ServerSpinsManager.UseServerSpins)
        {
            // The per-spin check also skips when server spins are on, even if the handler was
            // subscribed.
            return;
        }

        var reelsConfig = _model._symbolCollectionManagerModel.GetReelsConfig();

        // For game type -1 or a type with no line in the table, weights are turned off on every
        // reel, leaving the board to unweighted reels.
        if (_gameTypes.GameType == -1 || _gameTypes.GameType >= _weightIndexPerGameType.Length)
        {
            for (int i = 0, n = reelsConfig._useWeights.Count; i < n; i++)
            {
                reelsConfig._useWeights[i] = false;
            }
            return;
        }

        // The drawn index selects a row of _reelWeightsPerReel, so each column count must not
        // exceed the number of rows.
        int weighType = _weightIndexPerGameType[_gameTypes.GameType].GetRandomItem();
        int[] typesPerReel = _reelWeightsPerReel[weighType];

        //Replace all shuffle bags in reel weights.
        for (int i = 0; i < typesPerReel.Length; i++)
        {
            // Only reels listed in the row are replaced; later reels keep their current bags.
            reelsConfig.ReplaceReelShuffleBag(i, _reelWeights[typesPerReel[i]]);
        }
    }
}
