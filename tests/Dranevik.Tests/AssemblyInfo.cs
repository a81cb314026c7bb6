// The engine stand-in is static like Unity: every test runs in one collection, one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
