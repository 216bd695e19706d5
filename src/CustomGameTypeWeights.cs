/*
 * Picks a random game type on each spin, weighted by the current reel configuration. On Init,
 * weights are parsed from a text table into one weighted set per reel type. Before the final board
 * is generated, the reel name selects a set and GameType is drawn from it, or set to -1 when the
 * reel type is not listed.
 */
using System.Collections.Generic;
using UnityEngine;

public class CustomGameTypeWeights : CustomMechanics
{
	public SlotMachineSpinResolverModel.NamedReelsType[] _usedReelTypes;
	[TextArea]
	public string _gameTypeWeights;

	private Dictionary<SlotMachineSpinResolverModel.NamedReelsType, WeightedItems<int>> _gameTypesForReelTypes;

	protected override void Init()
	{
		base.Init();
		ParseData();
		_model.OnBeforeFinalBoardGeneration += OnBeforeFinalBoardGeneration;
	}

	public override void Unload()
	{
		base.Unload();
		_model.OnBeforeFinalBoardGeneration -= OnBeforeFinalBoardGeneration;
	}

	private void ParseData()
	{
		_gameTypesForReelTypes = new Dictionary<SlotMachineSpinResolverModel.NamedReelsType, WeightedItems<int>>();
		for (int i = 0, amount = _usedReelTypes.Length; i < amount; i++)
		{
			// A reel type listed twice in _usedReelTypes makes Add throw.
			_gameTypesForReelTypes.Add(_usedReelTypes[i], new WeightedItems<int>(_usedReelTypes[i].ToString()));
		}

		// Each non-empty line is one game type, numbered by its position, with tab-separated
		// weights in _usedReelTypes order. For example, the line "5\t0" gives game type 0 a weight
		// of 5 for the first reel type and 0 for the second. A line with too few columns, or a
		// non-numeric weight, throws.
		string[] types = _gameTypeWeights.Split(HelperMethods.SPLIT_NEWLINES, System.StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i < types.Length; i++)
		{
			string[] weights = types[i].Split(HelperMethods.SPLIT_TAB, System.StringSplitOptions.None);
			for (int j = 0, amount = _usedReelTypes.Length; j < amount; j++)
			{
				_gameTypesForReelTypes[_usedReelTypes[j]].Add(i, int.Parse(weights[j]));
			}
		}
	}

	private void OnBeforeFinalBoardGeneration()
	{
		var reelType = _model._symbolCollectionManagerModel.GetReelsConfig()._reelName;
		WeightedItems<int> items;
		if (_gameTypesForReelTypes.TryGetValue(reelType, out items))
		{
			GameType = items.GetRandomItem();
		}
		else
		{
			GameType = -1;
		}
	}

	public int GameType { get; private set; }
}
