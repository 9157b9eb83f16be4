using Xunit;

// The engine stand-in, the client library's session and clocks, and LANDETOR_DATA are process-wide, so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
