using Xunit;

// The programs under test keep state in static fields and in files beside the test assembly, and
// several tests redirect the console: run them one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
