using Xunit;

// The tests share App.Database and the settings: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
