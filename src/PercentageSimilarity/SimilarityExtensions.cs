/*
 * String extension methods that compute Levenshtein edit distance and turn it into a similarity
 * score between 0 and 1. CalculateSimilarity calls ComputeLevenshteinDistance and divides its
 * result by the longer length. Both methods treat null like an empty string.
 */
using System;

namespace PercentageSimilarity
{
    public static class SimilarityExtensions
    {
        public static int ComputeLevenshteinDistance(this string source, string target)
        {
            // With a null or empty source, the distance is the target's length, or 0 when both are
            // empty.
            if (String.IsNullOrEmpty(source))
            {
                if (String.IsNullOrEmpty(target)) return 0;
                return target.Length;
            }
            if (String.IsNullOrEmpty(target))
            {
                if (String.IsNullOrEmpty(source)) return 0;
                return source.Length;
            }

            int sourceLength = source.Length;
            int targetLength = target.Length;
            // distance[i, j] is the edit count between the first i source characters and the first
            // j target characters. Row 0 and column 0 hold their indexes, because matching an
            // empty prefix takes that many insertions or deletions.
            var distance = new int[sourceLength + 1, targetLength + 1];

            int i = 0;
            while (i <= sourceLength) distance[i, 0] = i++;

            int j = 0;
            while (j <= targetLength) distance[0, j] = j++;

            for (int sourceIndex = 1; sourceIndex <= sourceLength; sourceIndex++)
            {
                for (int targetIndex = 1; targetIndex <= targetLength; targetIndex++)
                {
                    int cost = (target[targetIndex - 1] == source[sourceIndex - 1]) ? 0 : 1;

                    distance[sourceIndex, targetIndex] = Math.Min(
                        Math.Min(distance[sourceIndex - 1, targetIndex] + 1, distance[sourceIndex, targetIndex - 1] + 1),
                        distance[sourceIndex - 1, targetIndex - 1] + cost);
                }
            }

            return distance[sourceLength, targetLength];
        }

        public static double CalculateSimilarity(this string source, string target)
        {
            // Both null or empty count as identical and score 1. If exactly one is empty, the
            // score is 0.
            if (String.IsNullOrEmpty(source))
            {
                if (String.IsNullOrEmpty(target)) return 1;
                return 0;
            }
            if (String.IsNullOrEmpty(target))
            {
                if (String.IsNullOrEmpty(source)) return 1;
                return 0;
            }

            double stepsToSame = ComputeLevenshteinDistance(source, target);
            // Example: "kitten" and "sitting" need 3 edits over a longer length of 7, giving about
            // 0.571.
            return (1.0 - (stepsToSame / (double)Math.Max(source.Length, target.Length)));
        }


    }
}
