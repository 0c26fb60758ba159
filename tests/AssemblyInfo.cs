// The stand-in's scene is global, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
