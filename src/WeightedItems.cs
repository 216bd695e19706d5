/*
 * Two weighted random pickers. One is serializable over GameObjects with weights set per entry;
 * the other is generic and keeps summed weights in a dictionary. Both scale Random.value by the
 * total weight and walk the items with positive weight, returning the first whose running sum
 * exceeds the roll. If the roll reaches the total, the last positive-weight item is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


[Serializable]
public class WeightedItems
{
    [Serializable]
    public class Item
    {
        public GameObject _item;
        public double _weight;
    }
    
    public Item[] _items;
    double _totalWeight;
    /// <summary>
    /// The total is computed once on the first pick, so later changes to _items are not reflected
    /// in it.
    /// </summary>
    bool _setup;

    public GameObject GetRandomItem()
    {
        if (!_setup)
        {
            _totalWeight = _items.Sum(i => i._weight);
            _setup = true;

            if (_items.Length == 0 || _totalWeight <= 0)
                throw new Exception("Weighted Items: empty item list");
        }

        // Weights 1, 0, 3 give a total of 4. A roll of 2.5 passes item 0 (sum 1) and reaches item
        // 2 (sum 4), so item 2 is returned; the zero-weight item is never chosen.
        double randomRoll = UnityEngine.Random.value * _totalWeight;
        double measure = 0;

        GameObject last = null;

        for (int i = 0; i < _items.Length; i++)
        {
            Item item = _items[i];
            if (item._weight > 0)
            {
                last = item._item;
                measure += item._weight;

                if (randomRoll < measure)
                    return item._item;
            }
        }

        // Reached only when the roll equals the total, since Random.value can return 1.
        return last;
    }
}

public class WeightedItems<T>
{
    public Dictionary<T, double> _items;
    double _totalWeight;
    public string _debugName;
    double _lastPick;


    public WeightedItems(string debugName)
        : this()
    {
        _debugName = debugName;
    }

    public WeightedItems()
    {
        _items = new Dictionary<T, double>();
    }

    /// <summary>
    /// Adding the same item again adds to its weight: Add(x, 2) then Add(x, 3) gives x a weight of
    /// 5 and raises the total by 5.
    /// </summary>
    public void Add(T item, double weight)
    {
        if (!_items.ContainsKey(item))
            _items.Add(item, 0);

        _items[item] += weight;

        _totalWeight += weight;
    }

    public T GetRandomItem()
    {
        if (_items.Count == 0)
            throw new Exception ("Weighted Items: empty item list");

        double randomRoll = UnityEngine.Random.value * _totalWeight;  
        
        // Kept only for GetDebugText.
        _lastPick = randomRoll;

        double measure = 0;

        T last = default(T);

        // Walks in dictionary enumeration order; each item's chance is its weight over the total,
        // whatever the order.
        foreach (var item in _items)
        {
            double weight = item.Value;
            if (weight > 0)
            {
                last = item.Key;
                measure += weight;

                if (randomRoll < measure)
                    return last;
            }
        }

        return last;
    }

    public string GetDebugText()
    {
        // Example: a name "coins", last roll 1.25 and total 4 give "coins (1.25/4)".
        return string.Format("{0} ({1:N2}/{2})", _debugName, _lastPick, _totalWeight);
    }
}
