using Xunit;

// The game keeps its state in singletons (Game.Instance, the GUI manager...), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
