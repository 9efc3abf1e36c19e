using Xunit;

// The tests share static state of the program: the engine field, the text provider and the
// registry key path.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
