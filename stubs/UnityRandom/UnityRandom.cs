// Stands in for the UnityRandom asset's UnityRandom class: a seeded random source over NPack's
// Mersenne Twister (_rand), with the draws the game calls. Range includes its upper bound, as its
// callers that pick a list's entry pass Count - 1.
using NPack;

public class UnityRandom
{
    public MersenneTwister _rand;

    public UnityRandom(int seed)
    {
        _rand = new MersenneTwister(seed);
    }

    /// <summary>A float in [0, 1).</summary>
    public float Value()
    {
        return _rand.NextSingle();
    }

    /// <summary>A whole number from minValue up to and including maxValue.</summary>
    public float Range(int minValue, int maxValue)
    {
        return _rand.Next(minValue, maxValue + 1);
    }
}
