using Xunit;

// The game keeps static state everywhere, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
