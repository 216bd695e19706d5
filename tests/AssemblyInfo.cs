using Xunit;

// The engine stand-in is one per process: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
