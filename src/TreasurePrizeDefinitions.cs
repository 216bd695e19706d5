/*
 * Builds a lookup from prize type to configured TreasurePrize. LoadPrizes sets the static
 * instance, adds the listed definitions, then adds any TreasurePrize under this object, inactive
 * ones included, whose type is not yet present.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreasurePrizeDefinitions : MonoBehaviour
{
    public static TreasurePrizeDefinitions instance;

    public TreasurePrize[] _prizeDefinitions;

    public Dictionary<TreasurePrizeType, TreasurePrize> _prizeDict = new Dictionary<TreasurePrizeType, TreasurePrize>();

    public void LoadPrizes()
    {
        instance = this;
        int i = 0;
        for (int prizeCount = _prizeDefinitions.Length; i < prizeCount; i++)
        {
            TreasurePrize treasurePrize = _prizeDefinitions[i];
            // Add throws on a repeated type, so the array must hold each type once, and LoadPrizes
            // can run only once per dictionary.
            _prizeDict.Add(treasurePrize._type, treasurePrize);
        }

        //also grab any level awards under this object
        var awards = GetComponentsInChildren<TreasurePrize>(true);
        for (int i2 = 0, count = awards.Length; i2 < count; i2++)
        {
            var award = awards[i2];
            // The check skips types already listed, including array entries that are also
            // children.
            if (!_prizeDict.ContainsKey(award._type))
            {
                _prizeDict.Add(award._type, award);
            }
        }

    }

}
