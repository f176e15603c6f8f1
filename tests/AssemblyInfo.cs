using Xunit;

// The tests start stand-in peers on fixed loopback ports and set static settings: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
