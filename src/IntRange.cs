/*
 * Serializable integer interval with public bounds that draws random values and tests membership
 * inclusively.
 */
using UnityEngine;

[System.Serializable]
public class IntRange
{
    public int _min;
    public int _max;

    public IntRange() { }

    public IntRange(int min, int max)
    {
        _min = min;
        _max = max;
    }

    public int GetRandomValue(bool endInclusive = true)
    {
        // Unity's integer Random.Range excludes its upper bound, so adding 1 lets _max be drawn.
        // Example: with 1 and 3 it yields 1, 2 or 3.
        return Random.Range(_min, _max + (endInclusive ? 1 : 0));
    }

    public bool IsValueInRange(int value)
    {
        return value >= _min && value <= _max;
    }
}
