// The game and the engine stand-in keep static state (App, the player loop), so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
