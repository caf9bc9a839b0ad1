using Xunit;

// The libraries keep static state (one shared database connection, settings, program.ini beside
// the assembly), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
