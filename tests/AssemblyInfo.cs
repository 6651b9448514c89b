// The stand-in engine is one static world, as Unity's is: tests run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
