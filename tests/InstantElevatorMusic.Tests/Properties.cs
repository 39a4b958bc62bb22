using Xunit;

// The program's parts are singletons that share Settings.Default, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: TestCollectionOrderer("InstantElevatorMusic.Tests.ExitLastOrderer", "InstantElevatorMusic.Tests")]
