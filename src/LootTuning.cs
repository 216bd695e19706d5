/*
 * Parses a tab-separated row of five integers into loot settings and turns them into a random set
 * of card drops. GetDrops rolls a rarity for each card against the weights on
 * CardManagerOLD.instance, moves cards from Common to meet the rare and epic minimums, and groups
 * the counts by rarity into DropData entries. It then splits entries at random until the stack
 * count reaches a random unique-card target or no entry can split.
 */
using FC;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LootTuning
{
    public int _numCards;
    public int _minRare;
    public int _minEpic;
    public int _minUniqueCards;
    public int _maxUniqueCards;

    private LootTuning()
    {
	}

	public static LootTuning Parse(string data)
	{
		try
		{
			// A non-integer field or fewer than five values throws and is caught below, so the
			// result is null rather than partly filled; extra fields are ignored.
			var nums = data.Split(HelperMethods.SPLIT_TAB, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray();
			return new LootTuning
			{
				_numCards = nums[0],
				_minRare = nums[1],
				_minEpic = nums[2],
				_minUniqueCards = nums[3],
				_maxUniqueCards = nums[4]
			};
		}
		catch (Exception e)
		{
			FC.Debug.LogError($"LootTuning.Parse error: {e.Message}, data: {data}");
			return null;
		}
	}

	public DropData[] GetDrops()
	{
		Dictionary<CollectableCardOLD.Rarity, int> probabilities = new Dictionary<CollectableCardOLD.Rarity, int>();
		for (int i = 0; i < 4; i++)
			probabilities.Add((CollectableCardOLD.Rarity)i, 0);

		int[] weights = CardManagerOLD.instance._dropWeights;
		for (int i = 0; i < _numCards; i++)
		{
			// Integer Range excludes the upper bound, so roll falls in [0, sum).
			int roll = UnityEngine.Random.Range(0, weights.Sum());
			for (int j = 0; j < weights.Length; j++)
			{
				int weight = weights[j];
				if (roll < weight)
				{
					var rarity = (CollectableCardOLD.Rarity)j;
					probabilities[rarity]++;
					break;
				}
				// With weights {70, 25, 5} and roll 80, index 0 fails, roll becomes 10, and index
				// 1 matches.
				roll -= weight;
			}
		}

		//make sure conditions are met
		int dif = Math.Min(_minRare - probabilities[CollectableCardOLD.Rarity.Rare], probabilities[CollectableCardOLD.Rarity.Common]);
		if (dif > 0)
		{
			// The shortfall is taken from Common, as far as it holds cards, so the card total stays
			// at _numCards.
			probabilities[CollectableCardOLD.Rarity.Common] -= dif;
			probabilities[CollectableCardOLD.Rarity.Rare] += dif;
		}

		// Runs after the Rare step, so Rare gets first claim when Common is short.
		dif = Math.Min(_minEpic - probabilities[CollectableCardOLD.Rarity.Epic], probabilities[CollectableCardOLD.Rarity.Common]);
		if (dif > 0)
		{
			probabilities[CollectableCardOLD.Rarity.Common] -= dif;
			probabilities[CollectableCardOLD.Rarity.Epic] += dif;
		}

		//construct a drop data list
		List<DropData> dropDatas = new List<DropData>();
		foreach (var q in probabilities)
		{
			if (q.Value > 0)
			{
                DropData dd = new DropData
                {
                    _numCards = new List<int> { q.Value },
                    _rarity = q.Key
                };
				dropDatas.Add(dd);
            }
		}

		//get unique card count
		int numDropDatas = UnityEngine.Random.Range(_minUniqueCards, _maxUniqueCards + 1);

		//split datas to achieve that amount
		while (dropDatas.Sum(d => d._numCards.Count) < numDropDatas && dropDatas.Any(d => d._numCards.Count < 2 && d._numCards[0] > 1))
		{
			// A pick that cannot split just makes TrySplit return false and the loop rolls again.
			int i = UnityEngine.Random.Range(0, dropDatas.Count);
			dropDatas[i].TrySplit();
		}

		return dropDatas.ToArray();
	}

	public class DropData
    {
        public CollectableCardOLD.Rarity _rarity;
        public List<int> _numCards;

        public DropData() { }

        public bool TrySplit()
        {
			if (_numCards.Count >= 2)
				return false;

			int i = UnityEngine.Random.Range(0, _numCards.Count);
			if (_numCards[i] > 1)
			{
				// For 5 cards, n is 1 to 4, so both stacks keep at least one card.
				int n = UnityEngine.Random.Range(1, _numCards[i]);
				_numCards[i] -= n;
				_numCards.Add(n);
				return true;
			}
			return false;
        }
    }

}
