/*
 * Serializable float interval with public bounds that draws random values, tests membership
 * inclusively and reports its width.
 */
using UnityEngine;

[System.Serializable]
public class FloatRange
{
    public float _min;
    public float _max;

    public FloatRange() { }

    public FloatRange(float min, float max)
    {
        _min = min;
        _max = max;
    }

    public float GetRandomValue()
    {
        // Unity's float Random.Range can return either bound.
        return Random.Range(_min, _max);
    }

    public bool IsValueInRange(float value)
    {
        return value >= _min && value <= _max;
    }

    public float GetLength()
    {
        return _max - _min;
    }
}
