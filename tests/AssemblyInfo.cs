using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using Xunit.Abstractions;

// The engine stand-in is one per process: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
// The game keeps some state in statics from one boot to the next, as one process would: the test
// classes run in the order of their names, the same on every run, not in xUnit's random order.
[assembly: TestCollectionOrderer("CollectionsByName", "Game.Tests")]

public class CollectionsByName : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> testCollections)
    {
        return testCollections.OrderBy(collection => collection.DisplayName, StringComparer.Ordinal);
    }
}
