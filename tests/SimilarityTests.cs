/*
 * Checks the PercentageSimilarity string extensions: Levenshtein edit counts, and a similarity the
 * expected values fit as one minus distance over the longer length, so abc against abd gives 1 -
 * 1/3 = 2/3.
 */
using PercentageSimilarity;
using Xunit;

public class SimilarityTests
{
    [Fact]
    public void DistanceAndSimilarityOfTwoStrings()
    {
        Assert.Equal(3, "kitten".ComputeLevenshteinDistance("sitting"));
        Assert.Equal(1, "abc".ComputeLevenshteinDistance("abd"));
        Assert.Equal(2.0 / 3.0, "abc".CalculateSimilarity("abd"), 3);
        Assert.Equal(1.0, "same".CalculateSimilarity("same"));

        Assert.Equal(5, "".ComputeLevenshteinDistance("hello"));
        Assert.Equal(0.0, "hello".CalculateSimilarity(""));
        // Empty against null counts as identical, while any text against empty scores 0.
        Assert.Equal(1.0, "".CalculateSimilarity(null));
    }
}
